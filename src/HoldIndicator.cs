/*
 * Shows a ring for a held note: Show stores start s and length l in seconds and makes every sprite
 * transparent, then Update turns the pointer by the elapsed fraction, fading in below 1 and out
 * after.
 */
using UnityEngine;

public class HoldIndicator : BaseClass
{
	public BaseClass pointer;
	public BaseClass label;

	public float s, l;

	public float val;

	void Start()
	{
		gc.SetActive(false);
	}

	public void Show(float s, float l)
	{
		gc.SetActive(true);

		this.s = s; this.l = l;

		Color c = new Color(1, 1, 1, 0);
		sc.color = c;
		
		sc.color = c;
		pointer.sc.color = c;
		label.sc.color = c;

	}

	// Update is called once per frame
	void Update ()
	{
		// s of 10, l of 2 and time 11 give 0.5, a half turn.
		val = (Game.instance.time - s) / l;
		pointer.tc.eulerAngles = new Vector3(0, 0, val * 360);
		if (val < 1)
		{
			pointer.sc.color = Color.Lerp(pointer.sc.color, Color.white, Time.deltaTime * 10);
			Color c = pointer.sc.color;
			
			sc.color = c;
			label.sc.color = c;
		}
		else
		{
			pointer.sc.color = Color.Lerp(pointer.sc.color, new Color(1, 1, 1, 0), Time.deltaTime * 10);
			Color c = pointer.sc.color;
			
			sc.color = c;
			label.sc.color = c;
		}
	}
}
