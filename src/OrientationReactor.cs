using UnityEngine;

public class OrientationReactor : BaseClass {
	[System.Serializable]
	public class OrientationInfo {
		public bool requirePortrait;
		public bool requireLandscape;
		public BaseClass target;
	}
	
	int prevScreenHeight = 0;
	int prevScreenWidth = 0;
	public OrientationInfo[] elements;
	
	void OnEnable() {
		Update();
	}
	
	/// <summary>
	/// Elements with neither flag are never touched, and requirePortrait wins over
	/// requireLandscape. Runs once from OnEnable so a re-enabled object matches the current
	/// orientation.
	/// </summary>
	void Update() {
		if(prevScreenWidth != Screen.width || prevScreenHeight != Screen.height) {
			for(int i = 0; i < elements.Length; i++) { //Go through all elements.
				if(Screen.width > Screen.height) { //Landscape!
					if(elements[i].requirePortrait) { //In portrait mode it's required.
						elements[i].target.gc.SetActive(false); //DISAPPEAR!
					} else if(elements[i].requireLandscape) { //In landscape it's required.
						elements[i].target.gc.SetActive(true); //SHOW!
					}
				} else { //Portrait!!!
					if(elements[i].requirePortrait) {
						elements[i].target.gc.SetActive(true);
					} else if(elements[i].requireLandscape) {
						elements[i].target.gc.SetActive(false);
					}
				}
			}
			
			//Just some preparing for next frame. 
			prevScreenWidth = Screen.width;
			prevScreenHeight = Screen.height;
		}
	}
}
