using UnityEngine;

public class OrientationHider : BaseClass {
	
	public bool hidePortrait; //True if this element is hidden in portrait.
	int prevScreenHeight = 0;
	int prevScreenWidth = 0;
	
	/// <summary>
	/// Visibility is recomputed only when the screen size changes. Width greater than height counts
	/// as landscape, so a square screen counts as portrait.
	/// </summary>
	void Update () {
		if(prevScreenWidth != Screen.width || prevScreenHeight != Screen.height) {
			//Check if a texture should be visible only on portrait or landscape.
			if(Screen.width > Screen.height) {
				if(!hidePortrait) {
					sc.enabled = false;
				} else { 
					sc.enabled = true;
				}
			} else {
				if(!hidePortrait) {
					sc.enabled = true;
				} else {
					sc.enabled = false;
				}
			}
			prevScreenWidth = Screen.width;
			prevScreenHeight = Screen.height;
		}
	}
}
