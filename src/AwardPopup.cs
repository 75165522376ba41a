/*
 * Shows one award in a popup. Awake registers the static instance and hides the object, and Show
 * fills in the sprite, title and description for an award id and then activates it. Close hides
 * the popup again one frame later through a coroutine.
 */
using UnityEngine;
using System.Collections;

public class AwardPopup : BaseClass {

	//==========================================
	//
	//  Public Member Variables
	//
	//==========================================

	public static AwardPopup instance;
	public SpriteRenderer sprite;
	public SmartTextMesh title;
	public SmartTextMesh description;

	void Awake() {
		instance = this;
		gc.SetActive(false);
	}



	//==========================================
	//
	//  Other Methods
	//
	//==========================================

	public void Show(string id, bool sound) {
		// The award sprites are searched by name. If none matches, the sprite from the previous
		// Show stays on screen.
		for(int i = 0; i < DataManager.instance.awards.Length; i ++) {
			if(DataManager.instance.awards[i].name == id) {
				sprite.sprite = DataManager.instance.awards[i];
				break;
			}
		}
		title.UnwrappedText = DataManager.instance.awardLookup[id].name;
		title.NeedsLayout = true;
		description.UnwrappedText = DataManager.instance.awardLookup[id].description;
		description.NeedsLayout = true;
		gc.SetActive(true);
		if(sound) {
			SfxManager.Play(SfxType.AWARD_POPUP);
		}
	}

	public void Close() {
		StartCoroutine(CoClose());
	}

	private IEnumerator CoClose() {
		yield return 0;
		gc.SetActive(false);
	}
}
