/*
 * Drives a three-lamp light where each lamp has an unlit sprite at index 0 and a lit one at index
 * 1. Each Show method lights exactly one lamp and records which one is on, and Update eases the
 * lit lamp's tint toward white and the others toward grey.
 */
using UnityEngine;

public class TrafficLights : BaseClass
{
	public BaseClass red,yellow,green;
	public Sprite[] redSprites;
	public Sprite[] yellowSprites;
	public Sprite[] greenSprites;

	bool redOn;
	bool yellowOn;
	bool greenOn;

	public void ShowRed () {
		// Each sprite array needs at least two entries: 0 unlit, 1 lit.
		red.sc.sprite = redSprites[1];
		yellow.sc.sprite = yellowSprites[0];
		green.sc.sprite = greenSprites[0];
		redOn = true;
		yellowOn = false;
		greenOn = false;
	}
	
	public void ShowYellow () {
		red.sc.sprite = redSprites[0];
		yellow.sc.sprite = yellowSprites[1];
		green.sc.sprite = greenSprites[0];
		redOn = false;
		yellowOn = true;
		greenOn = false;
	}
	
	public void ShowGreen () {
		red.sc.sprite = redSprites[0];
		yellow.sc.sprite = yellowSprites[0];
		green.sc.sprite = greenSprites[1];
		redOn = false;
		yellowOn = false;
		greenOn = true;
	}

	void Update() {
		// With a factor of deltaTime*5, the tint fades over several frames instead of switching at
		// once.
		red.sc.color = Color.Lerp(red.sc.color,redOn ? new Color(1,1,1,1) : new Color(0.5f,0.5f,0.5f,1),Time.deltaTime*5);
		yellow.sc.color = Color.Lerp(yellow.sc.color,yellowOn ? new Color(1,1,1,1) : new Color(0.5f,0.5f,0.5f,1),Time.deltaTime*5);
		green.sc.color = Color.Lerp(green.sc.color,greenOn ? new Color(1,1,1,1) : new Color(0.5f,0.5f,0.5f,1),Time.deltaTime*5);
	}
}
