/*
 * Each LateUpdate stretches the fill piece horizontally to span the world x distance between the
 * two caps; for example, caps 2.4 units apart give the fill an x scale of 2.4 / 0.48 = 5.
 */
using UnityEngine;

public class AwardScreenHeader : BaseClass {

	//==========================================
	//
	//  Public Member Variables
	//
	//==========================================

	public TextMesh label;
	public BaseClass capLeft;
	public BaseClass capRight;
	public BaseClass fill;



	//==========================================
	//
	//  Other Methods
	//
	//==========================================

	void LateUpdate() {
		fill.tc.localScale = new Vector3((capRight.tc.position.x - capLeft.tc.position.x) / 0.48f, 1, 1);
	}
}
