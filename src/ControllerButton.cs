/*
 * Handles one directional button's timing and scoring. ControllerCollider calls Down and Up on
 * press and release, Check and UnCheck are called with timed events, and Update animates the light
 * and cap, applies misses and pays hold checkpoints. The press and the event may arrive in either
 * order. Down stores downTime and clears wasUsed when no event is pending, and Check stores
 * checkDownTime when no press is pending. Whichever arrives second calls GetPoints with the signed
 * difference, and up to two waiting events are kept through checkDown2.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControllerButton : BaseClass
{
	public BaseClass light;
	public BaseClass button;
	
	public bool on;
	public bool down;
	/// <summary>
	/// Light intensity captured in Awake as the lit target, after which the light starts at zero.
	/// </summary>
	public float intensity;
    private float downTime;
    /// <summary>
    /// Set when an event arrived before any press, with checkDownTime as its time; checkDown2 and
    /// checkDownTime2 hold a second such event that becomes current once the first is scored.
    /// </summary>
    private bool checkDown;
    private float checkDownTime;
    private bool checkDown2;
    private float checkDownTime2;
    /// <summary>
    /// Remaining quarter-beat checkpoints of a held note, and the time of the next one.
    /// </summary>
    private int checkpointsAmount;
    private float checkpointTime;
	
	public Type type;
	
	public HoldIndicator hold;
	public SequencerNote note;

	private float upTime;

	/// <summary>
	/// False while a press waits for an event to score it; it starts true so no miss is counted
	/// before the first press.
	/// </summary>
	private bool wasUsed = true;

    //swipe
    public BaseClass hand;
	
	private struct AwardPoints
	{
		public int points;
		public float delay;
		
		public AwardPoints(int points, float delay)
		{
			this.points = points;
			this.delay = delay;
		}
	}
	
	List<AwardPoints> awardPoints = new List<AwardPoints>();

	void Awake()
	{
		intensity = light.lc.intensity;
		light.lc.intensity = 0;
        //hand
        hand.gc.SetActive(false);
	}

	void Update()
	{
		Vector3 buttonPos = button.tc.localPosition;
		// In learning mode the light follows on, otherwise the physical press; Lerp with deltaTime
		// times 40 eases both light and cap toward their targets each frame.
		if((Game.instance.learning && on) || (!Game.instance.learning && down))
		{
			light.lc.intensity = Mathf.Lerp(light.lc.intensity, intensity, Time.deltaTime * 40);
			buttonPos.y = Mathf.Lerp(buttonPos.y, 0.75f, Time.deltaTime * 40);
		}
		else
		{
			light.lc.intensity = Mathf.Lerp(light.lc.intensity, 0, Time.deltaTime * 40);
			buttonPos.y = Mathf.Lerp(buttonPos.y, 0.88f, Time.deltaTime * 40);
		}
		button.tc.localPosition = buttonPos;

        //missed
		if(!wasUsed)
		{
			// A press with no matching event becomes a miss once it is more than noteWindowMax
			// old; during learning or waiting this is only tested up to one beat after
			// progressBeatStart.
			if((!Game.instance.learning && !Game.instance.waiting) || Game.instance.sequencer.currentBeat <= Game.instance.progressBeatStart + 1)
			{
                if(Mathf.Abs(downTime - Game.instance.time) > Settings.noteWindowMax)
				{
                    if (Game.instance.powerUp != Game.PowerUp.ENDLESS_COMBO)
                    {
                        Combo.instance.val = 0;
                    }
					Game.instance.lives--;
					note = null;
					wasUsed = true;
				}
			}
		}
		
		// Once released and the audio clock has passed the release time, the sequencer note is
		// dropped.
		if(upTime >= downTime && Game.instance.ac.time >= upTime)
		{
			note = null;
		}

        //check
        if (checkDown && Game.instance.timeDisplay - checkDownTime > Settings.noteWindowMax)
        {
            // An event waited longer than noteWindowMax with no press, so it counts as a miss;
            // under REDEEMER it is still scored through GetPoints as if hit 0.06 s late.
            checkDown = false;
            if (Game.instance.powerUp != Game.PowerUp.ENDLESS_COMBO)
            {
                Combo.instance.val = 0;
            }
            Game.instance.lives--;

            //no misses powerup
            if (Game.instance.powerUp == Game.PowerUp.REDEEMER)
            {
                GetPoints(0.06f);
            }
        }
        if (checkpointsAmount > 0)
        {
            // A checkpoint pays 4 points, scaled by 33, if the button was held since before its
            // window opened or released no earlier than that; one whose window closes unpaid is
            // dropped. Either way the next one is a quarter beat later, e.g. 60 / 120 / 4 = 0.125
            // s at 120 bpm.
            if (Game.instance.timeDisplay >= checkpointTime - Settings.checkpointWindow &&
                (upTime < downTime && downTime <= checkpointTime - Settings.checkpointWindow ||
                upTime > downTime && upTime >= checkpointTime - Settings.checkpointWindow))
            {
                GetPointsCheckpoint(4);
                checkpointsAmount--;
                checkpointTime += 60 / Game.instance.sequencer.bpm / 4;
            }
            else if (Game.instance.timeDisplay >= checkpointTime + Settings.checkpointWindow)
            {
                checkpointsAmount--;
                checkpointTime += 60 / Game.instance.sequencer.bpm / 4;
            }
        }
        if (checkpointsAmount > 0)
        {
            // The same test again, so up to two checkpoints can resolve in one frame.
            if (Game.instance.timeDisplay >= checkpointTime - Settings.checkpointWindow &&
                (upTime < downTime && downTime <= checkpointTime - Settings.checkpointWindow ||
                upTime > downTime && upTime >= checkpointTime - Settings.checkpointWindow))
            {
                GetPointsCheckpoint(4);
                checkpointsAmount--;
                checkpointTime += 60 / Game.instance.sequencer.bpm / 4;
            }
            else if (Game.instance.timeDisplay >= checkpointTime + Settings.checkpointWindow)
            {
                checkpointsAmount--;
                checkpointTime += 60 / Game.instance.sequencer.bpm / 4;
            }
        }

        //if has note
        if (note != null && !Game.instance.learning && !Game.instance.waiting)
        {
            // Notes added while learning or waiting were hidden; they are shown and positioned
            // once play resumes.
            if (!note.gc.activeSelf)
            {
  				note.gc.SetActive(true);
                Game.instance.seq.PositionNote(note);
            }
            // While held the note keeps updating; after release this button lets go of it.
            if (upTime <= downTime)
            {
                Game.instance.seq.UpdateNote(note);
            }
            if (upTime > downTime)
            {
                note = null;
            }
        }
	}

	public void Down()
	{
		if(Game.instance.learning || Game.instance.waiting)
		{
			// During learning or waiting a press counts only near a Do event: within 0.1 beat
			// before progressBeatEnd when the next event is Do, or within 0.1 beat after
			// progressBeatStart when the previous one is.
			if(Game.instance.nextEvent != null && Game.instance.nextEvent.type == TimedEvent.Type.Do && Game.instance.sequencer.currentBeat >= Game.instance.progressBeatEnd - 0.1f)
			{}
			else if(Game.instance.prevEvent != null && Game.instance.prevEvent.type == TimedEvent.Type.Do && Game.instance.sequencer.currentBeat <= Game.instance.progressBeatStart + 0.1f)
			{}
			else
			{
				return;
			}
		}
		
		// Only the change into pressed can score; further Down calls while held skip this but
		// still add a note.
		if(!down)
		{
			//check event received
            if (checkDown)
            {
                downTime = Game.instance.timeDisplay;
                // The event came first, so the offset is positive, meaning late; a queued second
                // event then becomes current.
                GetPoints(Game.instance.timeDisplay - checkDownTime);
                if (checkDown2)
                {
                    checkDown = checkDown2;
                    checkDownTime = checkDownTime2;
                    checkDown2 = false;
                }
                else
                {
                    checkDown = false;
                }
            }
            //no event received
            else
            {
                downTime = Game.instance.timeDisplay;
                // No event yet, so Check or the miss test in Update resolves this press.
                wasUsed = false;
            }
        }
        down = true;
		
		if(Game.instance.started)
		{
			note = Game.instance.seq.AddNote(type);

			// While learning or waiting, the note stays hidden and takes its offset from the
			// display beat; Update shows it later.
			if(note != null && (Game.instance.learning || Game.instance.waiting))
			{
				note.gc.SetActive(false);
				note.offset = Game.instance.sequencer.currentBeatDisplay;
			}
		}
	}

	public void Up()
	{
		down = false;
		upTime = Game.instance.timeDisplay;
	}

	public void Check(TimedEvent e)
	{
        //swipe
        if (Game.instance.tutorialMode)
        {
            hand.gc.SetActive(true);
            hand.anim.Play("HandClick");
            hand.tc.position = tc.position;
        }

		float eTime = e.time;
		// A pending press within noteWindowMax is scored now with a negative, early offset;
		// otherwise the event waits, in the second slot if one is already waiting.
		if(Mathf.Abs(downTime - eTime) <= Settings.noteWindowMax && !wasUsed)
		{
			GetPoints(downTime - eTime);
		}
		else if(checkDown)
		{
            checkDown2 = true;
            checkDownTime2 = eTime;
        }
		else
		{
            checkDown2 = false;
			checkDown = true;
            checkDownTime = eTime;
        }

        //tally combo max, totalpoints, and checkpoint
		Game.instance.comboMax++;
        // Each event raises the reachable maximum by the top tier, Round(16.25 * 33) = 536.
        Game.instance.totalPoints += (int)Mathf.Round(16.25f * 33);

        if (e.lengthBeats > 0.5f)
        {
            // Holds longer than half a beat get one checkpoint per quarter beat, e.g. 1.6 beats
            // gives Floor(6.4) = 6 checkpoints and 6 * 4 * 33 = 792 more totalPoints; the first
            // falls a quarter beat after the event.
            checkpointsAmount = (int)Mathf.Floor(e.lengthBeats * 4);
            Game.instance.totalPoints += checkpointsAmount * 4 * 33;
            checkpointTime = eTime + 60 / Game.instance.sequencer.bpm / 4;
        }
	}

    public void UnCheck(float time)
    {
        //swipe
        if (Game.instance.tutorialMode)
        {
            hand.gc.SetActive(false);
        }

        Combo.instance.firstNote = false;

        //end check - do nothing because timing attached to events is reliable
    }

	//Timing Values:
	//36:	Perfect
	//43:	Excellent
	//55:	Good
	//66:	Normal
	//90:	Miss
	//180:	Very Early/Late
	//350:	MAX MISS
	
	public void GetPoints(float timing)
	{
        // A negative offset means the press came before the event; tiers use only the magnitude.
        bool early = timing < 0;
        timing = Mathf.Abs(timing);


		int tier = 0;
		// Tiers run from 0 below noteWindowMin through fixed thresholds to 7 at or past
		// noteWindowMax, e.g. 0.05 s is tier 2 when it is at least noteWindowMin.
		if(timing < Settings.noteWindowMin)
		{
			tier = 0;
		}
		else if(timing < 0.043f)
		{
			tier = 1;
		}
		else if(timing < 0.055f)
		{
			tier = 2;
		}
		else if(timing < 0.066f)
		{
			tier = 3;
		}
		else if(timing < 0.090f)
		{
			tier = 4;
		}
		else if(timing < 0.180f)
		{
			tier = 5;
		}
        else if (timing < Settings.noteWindowMax)
        {
			tier = 6;
		}
		else
		{
			tier = 7;
		}

        //no good notes for combo stats
        if(tier != 0 && tier != 1)
        {   
            // Tier 2 or worse clears the all-good flag for whichever half of the clip is playing;
            // tier 3 or worse also counts toward veryEarly or veryLate.
            if (Game.instance.ac.time < Game.instance.ac.clip.length / 2.0f)
            {
                Game.instance.allGoodFirstHalf = false;
            }
            else
            {
                Game.instance.allGoodSecondHalf = false;
            }

            if(tier >= 3)
            {
                if (early)
                {
                    Game.instance.veryEarly++;
                }
                else
                {
                    Game.instance.veryLate++;
                }
            }
        }

        //no score for miss
		if(tier == 7)
		{
			// Tier 7 returns before setting wasUsed or adding to the combo.
			return;
		}

        //enhancement powerup
        if (Game.instance.powerUp == Game.PowerUp.ENHANCEMENT && tier > 2)
        {
            // ENHANCEMENT lifts tiers 3 to 6 by one step for scoring only, since the stats above
            // already used the unlifted tier.
            tier--;
        }

		// E.g. tier 2 adds Round(14 * 33) = 462.
		Game.instance.score += (int)Mathf.Round(GetScorePoints(tier) * 33);
		
		wasUsed = true;

        //combo
        Combo.instance.val++;
	}

    //score
    public static float GetScorePoints(int tier)
    {
        //perfect
        if (tier == 0) { return 16.25f; }
        //excellent
        if (tier == 1) { return 15.0f; }
        //good
        if (tier == 2) { return 14.0f; }
        //normal
        if (tier == 3) { return 12.0f; }
        //miss
        if (tier == 4) { return 10.0f; }
        //very early/late
        if (tier == 5) { return 8.0f; }
        //max miss
        if (tier == 6) { return 5.0f; }

        // Tiers outside 0 to 6 are worth nothing.
        return 0;
    }
    public void GetPointsCheckpoint(int points)
    {
        // Uses the same 33 scale as GetPoints.
        Game.instance.score += points * 33;
    }

	public enum Type {UP, DOWN, LEFT, RIGHT}

}
