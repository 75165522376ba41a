/*
 * Pool member: Init sets gc active and unparents tc, and Retire moves tc under the spawner's tc
 * and deactivates gc.
 */
using UnityEngine;

public class Spawnable : BaseClass
{
	public Spawner spawner;

	public virtual void Init()
	{
		gc.SetActive(true);
		tc.parent = null;
	}

	public virtual void Retire()
	{
		tc.parent = spawner.tc;
		gc.SetActive(false);
	}
}
