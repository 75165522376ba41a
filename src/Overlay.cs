/*
 * Singleton overlay shown and hidden by toggling its game object; Start registers the instance,
 * then deactivates it until Show is called.
 */
using UnityEngine;

public class Overlay : BaseClass {

	public static Overlay instance;

	void Start()
	{
		instance = this;
		
		sc.enabled = bcc2d.enabled = true;
		gc.SetActive(false);
	}
	
	public void Show(bool spinner = true) {
		
		gc.SetActive(true);
	}
	
	public void Hide(bool spinner = true) {
		
		gc.SetActive(false);
	}
}
