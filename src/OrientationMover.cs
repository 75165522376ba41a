using UnityEngine;

public class OrientationMover : BaseClass {
	public Transform target; //Object to copy.
	public bool local = false; //Using local positions?
	public bool localTarget = false; //Object to copy is using local positions?
	public bool scale = true; //Should the object be scaled too?
	
	public Vector3 posL, scaleL; //Original pos and scale.
	
	int prevScreenHeight = 0;
	int prevScreenWidth = 0;
	
	bool needsLayout = true;
	
	void Start () {
		if(local) {
			posL = tc.localPosition;
		} else {
			posL = tc.position;
		}
		scaleL = tc.localScale;
	}
	
	/// <summary>
	/// Position is reapplied every frame, after Update, so the target's latest pose wins in
	/// portrait. Landscape restores the pose captured in Start.
	/// </summary>
	void LateUpdate() {
		if(Screen.width > Screen.height) { //Landscape
			if(local) {
				tc.localPosition = posL;
			} else {
				tc.position = posL;
			}
			if(scale) {
				tc.localScale = scaleL;
			}
		} else { //Portrait
			// localTarget decides how the target is read, while portrait always writes to this
			// object's own local or world position accordingly.
			if(localTarget) {
				tc.localPosition = target.localPosition;
			} else {
				tc.position = target.position;
			}
			if(scale) {
				tc.localScale = target.localScale;
			}
		}
	}
}
