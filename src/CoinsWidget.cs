/*
 * Copies the user's coin count into the sprite label every frame, and the label eases its
 * displayed digits toward that count.
 */
using UnityEngine;

public class CoinsWidget : BaseClass {

	//==========================================
	//
	//  Public Member Variables
	//
	//==========================================
	
	public SpriteLabel lbl;



	//==========================================
	//
	//  Other Methods
	//
	//==========================================

	void Update() {
		lbl.val = User.coins;
	}
}
