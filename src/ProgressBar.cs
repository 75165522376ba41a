/*
 * Draws a horizontal bar from left, mid and right sprites over a background whose width follows
 * the distance to bgRight. valueDisplayed eases toward value, which is capped at 1, and all three
 * pieces are hidden once the bar is effectively empty.
 */
using UnityEngine;

public class ProgressBar : BaseClass {
	public float value;
	public float valueDisplayed;

	public BaseClass left;
	public BaseClass mid;
	public BaseClass right;
	public BaseClass bgMid;
	public BaseClass bgRight;

	public Color color = Color.white;

	float full;
	float prevWidth;

	// Use this for initialization
	void Start () {
		full = mid.tc.localScale.x;
	}
	
	// Update is called once per frame
	void Update () {
		if (value > 1)
			value = 1;
		// After a change in screen width the bar jumps straight to value instead of animating.
		if (prevWidth != Screen.width) {
			prevWidth = Screen.width;
			valueDisplayed = value;
		}
		// Turns world distance into mid scale at 100 scale units per 16 world units; a distance of
		// 8 gives full = 50.
		full = (bgRight.tc.position.x - tc.position.x) / 16f*100f;
		bgMid.tc.localScale = new Vector3(full,1,1);
		valueDisplayed = Mathf.Lerp(valueDisplayed,value,MenuManager.deltaTime*5);
		left.sc.color = right.sc.color = mid.sc.color = color;
		// Pieces hide only when the target is exactly 0 and the eased value has dropped to 0.01 or
		// below.
		if (valueDisplayed <= 0.01 && value == 0) {
			left.gc.SetActive(false);
			right.gc.SetActive(false);
			mid.gc.SetActive(false);
		}
		else {
			left.gc.SetActive(true);
			right.gc.SetActive(true);
			mid.gc.SetActive(true);
			mid.tc.localScale = new Vector3(full*valueDisplayed,1,1);
			// Puts the right cap at the end of mid, turning scale back into distance with the same
			// 16/100 factor.
			right.tc.localPosition = mid.tc.localPosition + new Vector3(full*valueDisplayed*(16f/100f),0,0);
		}
	}
}
