/*
 * Pools copies of one Spawnable. Setup, run from Awake, parks original under this spawner and
 * stores amount retired copies. Spawn pops the last one, instantiating with a warning when the
 * list is empty, and Retire pushes objects back.
 */
using UnityEngine;
using System.Collections.Generic;

public class Spawner : BaseClass
{
	public Spawnable original;
	public List<Spawnable> list = new List<Spawnable>();
	public bool initialized;

	public int amount = 50;

	void Awake()
	{
		Setup();
	}

	public void Setup()
	{
		// Repeated calls, such as one made before Awake, do nothing, and so does a missing
		// original.
		if(original == null || initialized)
		{
			return;
		}

		original.spawner = this;
		original.gc.SetActive(false);
		original.tc.parent = tc;

		for(int i = 0; i < amount; i++)
		{
			Spawnable item = (Spawnable)Instantiate(original);
			item.Retire();
			list.Add(item);
		}

		initialized = true;
	}

	public Spawnable Spawn()
	{
		return Spawn<Spawnable>();
	}

	public T Spawn<T>() where T : Spawnable
	{
		T o;

		int count = list.Count;
		if(count > 0)
		{
			// The cast throws if the pooled object is not a T.
			o = (T)list[count - 1];
			list.RemoveAt(count - 1);
		}
		else
		{
			Debug.LogWarning("INSTANTIATING " + original.name);
			o = (T)Instantiate(original);
		}

		o.Init();
		return o;
	}

	public void Retire(Spawnable o)
	{
		o.Retire();
		list.Add(o);
	}
}
