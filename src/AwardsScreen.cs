/*
 * Builds a scrollable grid of award buttons grouped under category headers. Show records the
 * screen width and starts the Display coroutine. Display clears clones from any earlier build,
 * then for each category places a header and wraps that category's buttons into rows, yielding a
 * frame after each button gets its sprite. Update restarts the whole build when the screen width
 * changes. Each button's action parameter routes to ShowAward, which opens the popup without
 * sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AwardsScreen : MenuScreen {

	//==========================================
	//
	//  Public Member Variables
	//
	//==========================================

	public BaseClass headerTemplate;
	public MyButton template;
	public Scroller scroller;
	public Transform anchorLeft, anchorRight;

	float prevWidth;



	//==========================================
	//
	//  Initialization
	//
	//==========================================

	public override void Show() {
		base.Show();
		prevWidth = Screen.width;
		StartCoroutine(Display());
	}

	IEnumerator Display() {
		// Every sibling of the two templates is a clone from an earlier build. Unity defers
		// Destroy to the end of the frame, so the child count and indexes stay valid during this
		// loop.
		int cnt = template.tc.parent.childCount;
		for(int i = 0; i < cnt; i ++) {
			if(template.tc.parent.GetChild(i) != template.tc && template.tc.parent.GetChild(i) != headerTemplate.tc) {
				Destroy(template.tc.parent.GetChild(i).gameObject);
			}
		}
		template.gc.SetActive(false);
		headerTemplate.gc.SetActive(false);
		float y = 0;
		float x = anchorLeft.position.x;
		foreach(KeyValuePair<string, DataManager.AwardCategory> entry in DataManager.instance.awardCategories) {
			AwardScreenHeader header = (AwardScreenHeader)Instantiate(headerTemplate);
			header.label.text = entry.Key;
			header.gc.SetActive(true);
			header.tc.parent = template.tc.parent;
			header.tc.localPosition = new Vector3(header.tc.localPosition.x, y, 0);
			y -= 1.3f;
			x = 1.82f;
			for(int i = 0; i < entry.Value.awards.Count; i ++) {
				MyButton go = (MyButton)Instantiate(template);
				go.tc.parent = template.tc.parent;
				go.tc.localPosition = new Vector3(x, y - 0.64f, 0);
				// A button whose world x passes anchorRight minus 1.82 wraps to x = 1.82 on a row
				// 2.66 lower.
				if(go.tc.position.x > anchorRight.position.x - 1.82f) {
					x = 1.82f;
					y -= 2.66f;
					go.tc.localPosition = new Vector3(x, y - 0.64f, 0);
				}
				for(int j = 0; j < DataManager.instance.awards.Length; j ++) {
					if(DataManager.instance.awards[j].name == entry.Value.awards[i].id) {
						go.sc.sprite = DataManager.instance.awards[j];
						go.gc.SetActive(true);
						yield return 0;
						break;
					}
				}
				// Awards the user has not earned are drawn grey, at 0.4 normally and 0.6 on hover.
				if(!User.achievements.Contains(entry.Value.awards[i].id)) {
					go.sc.color = go.normalColor = new Color(0.4f, 0.4f, 0.4f, 1);
					go.overColor = new Color(0.6f, 0.6f, 0.6f, 1);
				}
				go.actions[0].parameter = "ShowAward," + entry.Value.awards[i].id;
				x += 2.66f;
			}
			if(entry.Value.awards.Count > 0) {
				y -= 2.66f;
			}
		}
		// The scroll height is the total downward extent plus 11; for example, y = -20 gives 31.
		scroller.height = -y + 3 + 8;
	}

	void ShowAward(string id) {
		AwardPopup.instance.Show(id, false);
	}
	
	void Update() {
		if(prevWidth != Screen.width) {
			prevWidth = Screen.width;
			StopAllCoroutines();
			StartCoroutine(Display());
		}
	}
}
