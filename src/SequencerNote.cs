/*
 * Drives a note graphic: it swaps sc.sprite to highlight while the sequencer's currentBeat is near
 * startBeatReal, and off's sprite near startBeatReal plus length, otherwise using ds. The tint
 * eases back to white each frame.
 */
using UnityEngine;

public class SequencerNote : Spawnable
{
	public Sprite highlight;
	public BaseClass off;
	public BaseClass bg;

	public float startBeat;
	public float offset;
	public float startBeatReal;

	public bool doHighlight;
	public float length;

	public Sprite ds;

	public override void Retire()
	{
		base.Retire();
		sc.sprite = ds;
		off.sc.sprite = ds;
	}

	public void Update()
	{
		sc.color = Color.Lerp(sc.color, Color.white, Time.deltaTime * 8);

		// The window runs from 0.125 beats before to 0.25 after, so startBeatReal 8 highlights
		// from beat 7.875 to 8.25.
		if(doHighlight && Game.instance.sequencer.currentBeat >= startBeatReal - .125f && Game.instance.sequencer.currentBeat <= startBeatReal + .25f)
		{
			sc.sprite = highlight;
		}
		else
		{
			sc.sprite = ds;
		}

		if(doHighlight && Game.instance.sequencer.currentBeat >= startBeatReal + length - .125f && Game.instance.sequencer.currentBeat <= startBeatReal + length + .25f)
		{
			off.sc.sprite = highlight;
		}
		else
		{
			off.sc.sprite = ds;
		}
	}
}
