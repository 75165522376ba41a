/*
 * Runs one play session of a rhythm game. Play resets score, combo and lives, asks the song for
 * its audio clip and, once the clip arrives, starts playback and sets started; it also builds a
 * Sequencer that calls HandleEvent back. Each frame Update passes the song time to sequencer.Run,
 * so Learn, Wait and Do events set the learning and waiting flags and progress ranges that Update
 * reads to place both indicators and preload the next section. Reaching zero lives or the clip's
 * end leads to GameOver or End, which save playtime and show a screen one second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;


public class Game : BaseClass
{
	/// <summary>
	/// Set in both Awake and Play; the lives setter, HoldIndicator and PauseScreen reach the
	/// running session through it.
	/// </summary>
	public static Game instance;
	public Sequencer sequencer;
	/// <summary>
	/// Becomes true only inside the clip callback in Play, after the clip is assigned and playing;
	/// Update's per-frame work and its end check both wait for it.
	/// </summary>
	public bool started = false;
	/// <summary>
	/// Together with waiting this encodes the section kind: Learn gives learning true and waiting
	/// false, Wait gives both true, Do gives both false.
	/// </summary>
	public bool learning = false;
	public bool waiting = true;
	public BaseClass highlightRed;
	public BaseClass highlightGreen;
	public BaseClass timerBar;
	public BaseClass bottomRight;
	public ControllerButton buttonLeft, buttonRight, buttonUp, buttonDown;

	/// <summary>
	/// Start and end of the current section in song seconds and in beats, copied from each Learn,
	/// Wait or Do event; Update uses the beat pair to place the indicators.
	/// </summary>
	public float progressTimerStart;
	public float progressTimerEnd;
	public float progressBeatStart;
	public float progressBeatEnd;

    public Sprite endGreen;
    public Sprite midGreen;
    public Sprite endYellow;
    public Sprite midYellow;
    public Sprite endRed;
    public Sprite midRed;

	public PauseScreen pauseScreen;

	public bool gameOver = false;

	public int totalPoints = 0;

    public TopSequencer seq;
    public TopSequencerGrid grid;

    public BaseClass indicator1, indicator2;

    public TextMesh beat;

    public float startSection = 0;

    /// <summary>
    /// Cleared in Awake; nothing else in this class reads or writes it.
    /// </summary>
    public static ScoreItem? opponent;

	public BaseClass[] tutorial;
	/// <summary>
	/// Reset by Play and set on the first accepted life loss, so lostLifeEnd is raised only once
	/// per session.
	/// </summary>
	bool hasLostLife = false;

	public bool quickLifeLoss = false;
	public bool lateLifeLoss = false;
	/// <summary>
	/// Raised on the first life loss of a session and cleared again by every Learn event.
	/// </summary>
	public bool lostLifeEnd = false;
	/// <summary>
	/// Cleared when a life is lost, by comparing ac.time with half the clip length.
	/// </summary>
	public bool allGoodFirstHalf = true;
	public bool allGoodSecondHalf = true;
	public bool usedPowerUp = false;

	public bool tutorialMode = false;

	public int veryEarly = 0;
	public int veryLate = 0;
	
	public SpriteLabel scoreLabel;

	public Hearts hearts;

	public float startTime;

	CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _score = 0;
	/// <summary>
	/// Each assignment also pushes the value to scoreLabel, so setting score keeps the displayed
	/// number in step.
	/// </summary>
	public ObscuredInt score 
	{
		get { return _score; }
		set { 
			_score = value;
            scoreLabel.val = value;
		}
	}
	public ObscuredInt combo = 0;
	public ObscuredInt comboMax = 0;
	/// <summary>
	/// Gate for losing lives: the lives setter clears it on any accepted change and only a Do event
	/// sets it again, so at most one life can be lost per Do section.
	/// </summary>
	ObscuredBool canLoseLife = true;
	ObscuredInt _lives = 3;

    /// <summary>
    /// In this class LIFE starts the session with four lives, ENDLESS_COMBO keeps the combo on a
    /// loss and IMMUNITY blocks losses; the choice is reset to NONE when a session's end screen
    /// appears.
    /// </summary>
    public enum PowerUp {NONE, LIFE, REDEEMER, ENDLESS_COMBO, ENHANCEMENT, IMMUNITY};
    public PowerUp powerUp = PowerUp.NONE;

	/// <summary>
	/// Forwards to DataManager.instance.song, so the current song is held outside this component.
	/// </summary>
	public Song song
	{
		get
		{
			return DataManager.instance.song;

		}
		set
		{
			DataManager.instance.song = value;
		}
	}

	/// <summary>
	/// Song time in seconds: ac.time minus the audio offset setting and the song's own offset. For
	/// example ac.time 2.0, audioOffset 0.1 and offset 0.5 give 1.4; the value is negative before
	/// the song's offset is reached, and Update waits until it is at least zero.
	/// </summary>
	public float time
	{
		get
		{

			return ac.time - Settings.audioOffset - song.offset;
		}
	}

	/// <summary>
	/// Unlike time it adds the display offset and does not subtract the song offset; it is not read
	/// in this class.
	/// </summary>
	public float timeDisplay
	{
		get
		{
			// just dont think about this, it works okay?
			return ac.time - Settings.audioOffset + Settings.displayOffset;
		}
	}

	public int lives
	{
		get
		{
			return _lives;
		}
		set
		{

			// A change is accepted when losing is allowed and IMMUNITY is off, or when the new
			// value is not lower than the current one. Play's lives = 3 takes the second branch
			// and also clears canLoseLife, so losses are ignored until the first Do event.
			// Example: with 3 lives and canLoseLife true, setting 2 runs the loss path; a second
			// set to 1 in the same Do section is dropped.
			if ((canLoseLife && powerUp != PowerUp.IMMUNITY) || value >= _lives)
			{
				
				canLoseLife = false;

				// lost a life
				if (_lives > value)
				{
					SfxManager.Play(SfxType.LOST_LIFE);

					// Records which half of the clip the loss fell in; with a 180 second clip a
					// loss at 60 seconds clears allGoodFirstHalf.
					if (instance.ac.time < instance.ac.clip.length / 2)
					{
						instance.allGoodFirstHalf = false;
					}
					else
					{
						instance.allGoodSecondHalf = false;
					}

					// Both checks use raw ac.time, not song time, so the first and last 15 seconds
					// of the clip count; on a clip under 30 seconds one loss can set both flags.
					if (ac.time <= 15)
					{
						quickLifeLoss = true;
					}
					
					if (ac.time >= ac.clip.length - 15)
					{
						lateLifeLoss = true;
					}

                
					LostLife.instance.Show();

                    // ENDLESS_COMBO keeps the combo value, but the label below is still shown with
                    // 0.
                    if (instance.powerUp != PowerUp.ENDLESS_COMBO)
                    {
                        Combo.instance.val = 0;
                    }
					
					if (!hasLostLife)
					{
						lostLifeEnd = true;
					}
					
					hasLostLife = true;
					
					Combo.instance.ShowLabel(0);
				}

				// The new count is stored and drawn even when it rises, which is how Play sets 3
				// or 4 lives.
				_lives = value;
				hearts.SetHearts(value);

				// game over
				if (_lives == 0)
				{
					// hack for orientation flip
					Screen.orientation = ScreenOrientation.AutoRotation;
					Screen.autorotateToLandscapeLeft = true;
					Screen.autorotateToLandscapeRight = false;
					Screen.autorotateToPortrait = true;
					Screen.autorotateToPortraitUpsideDown = false;
					
					if (Application.isEditor)
					{
						End(); // for testing results
					}
					else
					{
						GameOver();
					}
				}
			}
		}
	}

    public BaseClass cam3D;

	/// <summary>
	/// Runs before Play: zeroes the timer bar width, registers the instance and turns off the
	/// highlights, both indicators and every non-null tutorial entry. The component's own gc is
	/// switched off unless a session has already started.
	/// </summary>
	void Awake()
	{
		timerBar.tc.localScale = new Vector3(0, 1, 1);
		instance = this;
		
		highlightRed.gc.SetActive(false);
		highlightGreen.gc.SetActive(false);

        opponent = null;

		if (!started)
		{
			gc.SetActive(false);
		}

        indicator1.gc.SetActive(false);
        indicator2.gc.SetActive(false);

		for (int a = 0; a < tutorial.Length; a ++)
		{
			if (tutorial[a] != null)
				tutorial[a].gc.SetActive(false);
		}
	}

	/// <summary>
	/// Starts a session for the current song. Lives are assigned through the setter, so canLoseLife
	/// ends up false until the first Do event. The clip arrives through a callback; until it does,
	/// started stays false and Update does nothing, while the Sequencer is created at once.
	/// </summary>
	public void Play()
	{

        // hack for orientation
        if (MenuManager.orientation == ScreenOrientation.LandscapeLeft)
        {
            Screen.orientation = MenuManager.orientation;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
        }

        if (MenuManager.orientation == ScreenOrientation.Portrait)
        {
            Screen.orientation = MenuManager.orientation;
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = false;
        }

        MusicManager.Stop();
			
		gameOver = false;
		
		MenuManager.instance.Hide();
		gc.SetActive(true);
		Combo.instance.Reset();
		
		totalPoints = 0;
		comboMax = 0;
		
		if (powerUp == PowerUp.LIFE)
		{
			lives = 4;
		}
		else
		{
			lives = 3;
		}

		instance = this;
		
		ac.Stop();
		// The old clip and started are cleared first so that Update's end check does not fire
		// before the new clip has loaded.
		ac.time = 0;
		ac.clip = null;
		started = false;
		hasLostLife = false;
		score = 0;
		combo = comboMax = 0;

		// Only a song whose internalName is exactly Tutorial makes CoEnd return to the Home screen
		// instead of Results.
		tutorialMode = song.internalName == "Tutorial";
        song.GetAudioClip((c) =>
        {
	        // A clip of zero length aborts the session and goes back in the menu; otherwise
	        // playback starts from zero at the music volume setting and startTime marks the start
	        // for playtime tracking.
	        if (c.length == 0)
	        {
		        gc.SetActive(false);
		        MenuManager.instance.Back();
	        }
	        else
	        {
		        ac.clip = c;
		        ac.time = 0;
		        ac.volume = Settings.music;
		        ac.Play();
		        started = true;
		        Screen.sleepTimeout = SleepTimeout.NeverSleep;
				
				usedPowerUp = powerUp != PowerUp.NONE;

                startTime = Time.time;
	        }
        });		

		// The sequencer calls HandleEvent for each timed event as sequencer.Run advances in
		// Update.
		sequencer = new Sequencer(song, HandleEvent);

		// With three lives the fourth heart is hidden and the rest are centred at x of -1, 0 and
		// 1; with four lives the heart positions are left unchanged.
		if (lives == 3)
		{
			hearts.hearts[3].gc.SetActive(false);
			hearts.hearts[0].tc.localPosition = new Vector3(-1, 0, 0);
			hearts.hearts[1].tc.localPosition = new Vector3(0, 0, 0);
			hearts.hearts[2].tc.localPosition = new Vector3(1, 0, 0);
		}
	}

	/// <summary>
	/// Handles one event from the sequencer. Learn, Wait and Do events open a section: they move
	/// prevEvent and currentEvent along, set highlights, flags and progress ranges and prepare grid
	/// and seq. Button events switch, check or uncheck the matching ControllerButton, and tutorial
	/// events swap which tutorial entry is shown, so tutorial needs at least seven slots, though
	/// any slot may be null.
	/// </summary>
	public void HandleEvent(TimedEvent e)
	{

		if (e.type == TimedEvent.Type.Learn)
		{
			highlightRed.gc.SetActive(true);
			highlightGreen.gc.SetActive(false);
			// Random.Range with int bounds returns 0 to 4, so there is a one in five chance of
			// label 1 when the section just ended was a Do section (neither flag set) in which no
			// life was lost.
			if (!learning && !waiting && UnityEngine.Random.Range(0, 5) == 0 && canLoseLife)
			{
				Combo.instance.ShowLabel(1);
			}

            prevEvent = currentEvent;
            currentEvent = e;
            
			startSection = e.beat;
            grid.Setup(e);
            grid.SetupBottom(e);

			learning = true;
			waiting = false;

            seq.Init(e, true, true);

            progressTimerStart = e.time;
            progressTimerEnd = e.time + e.lengthTime;

            progressBeatStart = e.beat;
            progressBeatEnd = e.beat + e.lengthBeats;

            nextEvent = e.nextEvent;

            seq.container.gc.SetActive(true);

            Combo.instance.firstNote = true;

            lostLifeEnd = false;
		}
		
		if (e.type == TimedEvent.Type.Wait)
		{
			highlightRed.gc.SetActive(false);
			highlightGreen.gc.SetActive(false);
			if (!learning && !waiting && UnityEngine.Random.Range(0, 5) == 0 && canLoseLife)
			{
				Combo.instance.ShowLabel(1);
			}

            prevEvent = currentEvent;
            currentEvent = e;
            

			startSection = e.beat;
            grid.Setup(e);
            grid.SetupBottom(e);
			// seq is cleared only when coming from a Do section; after a Learn section its content
			// is kept but its container is deactivated below.
			if (!learning)
			{
				seq.Clear();
			}
			learning = true;
			waiting = true;

            progressTimerStart = e.time;
			progressTimerEnd = e.time + e.lengthTime;

            progressBeatStart = e.beat;
			progressBeatEnd = e.beat + e.lengthBeats;

            nextEvent = e.nextEvent;

            seq.container.gc.SetActive(false);
		}
		
		if (e.type == TimedEvent.Type.Do)
		{
			highlightRed.gc.SetActive(false);
			highlightGreen.gc.SetActive(true);

            prevEvent = currentEvent;
            currentEvent = e;
            startSection = e.beat;
            grid.Setup(e);
            grid.SetupBottom(e);

			// Each Do section re-arms life loss, allowing one loss in it.
			canLoseLife = true;
			learning = false;
			waiting = false;
			seq.StartDo(e);

            progressTimerStart = e.time;
            progressTimerEnd = e.time + e.lengthTime;

            progressBeatStart = e.beat;
            progressBeatEnd = e.beat + e.lengthBeats;
            
            nextEvent = e.nextEvent;

            seq.container.gc.SetActive(true);
		}


		if (e.type == TimedEvent.Type.LearnLeft)
		{
			// The hold ring appears only for notes longer than half a beat, timed from the event's
			// start over its length in seconds.
			if (e.lengthBeats > 0.5f)
			{
				buttonLeft.hold.Show(e.time, e.lengthTime);
			}
			buttonLeft.on = true;
		}
		if (e.type == TimedEvent.Type.LearnRight)
		{
			if (e.lengthBeats > 0.5f)
			{
				buttonRight.hold.Show(e.time, e.lengthTime);
			}
			buttonRight.on = true;
		}
		if (e.type == TimedEvent.Type.LearnUp)
		{
			if (e.lengthBeats > 0.5f)
			{
				buttonUp.hold.Show(e.time, e.lengthTime);
			}
			buttonUp.on = true;
		}
		if (e.type == TimedEvent.Type.LearnDown)
		{
			if (e.lengthBeats > 0.5f)
			{
				buttonDown.hold.Show(e.time, e.lengthTime);
			}
			buttonDown.on = true;
		}
		
		if (e.type == TimedEvent.Type.LearnLeftDone)
		{
			buttonLeft.on = false;
		}
		if (e.type == TimedEvent.Type.LearnRightDone)
		{
			buttonRight.on = false;
		}
		if (e.type == TimedEvent.Type.LearnUpDone)
		{
			buttonUp.on = false;
		}
		if (e.type == TimedEvent.Type.LearnDownDone)
		{
			buttonDown.on = false;
		}
		
		// Do events hand the whole event to the button to judge; the matching Done events pass
		// only their time.
		if (e.type == TimedEvent.Type.DoLeft)
		{
			buttonLeft.Check(e);
		}
		if (e.type == TimedEvent.Type.DoRight)
		{
			buttonRight.Check(e);
		}
		if (e.type == TimedEvent.Type.DoUp)
		{
			buttonUp.Check(e);
		}
		if (e.type == TimedEvent.Type.DoDown)
		{
			buttonDown.Check(e);
		}

		if (e.type == TimedEvent.Type.DoLeftDone)
		{
			buttonLeft.UnCheck(e.time);
		}
		if (e.type == TimedEvent.Type.DoRightDone)
		{
			buttonRight.UnCheck(e.time);
		}
		if (e.type == TimedEvent.Type.DoUpDone)
		{
			buttonUp.UnCheck(e.time);
		}
		if (e.type == TimedEvent.Type.DoDownDone)
		{
			buttonDown.UnCheck(e.time);
		}


		if (e.type == TimedEvent.Type.TutorialHowToPlay)
		{
			if (tutorial[0] != null)
			{
				tutorial[0].gc.SetActive(true);
			}
		}

		if (e.type == TimedEvent.Type.TutorialText1)
		{
			if (tutorial[0] != null)
			{
				tutorial[0].gc.SetActive(false);
			}
			if (tutorial[1] != null)
			{
				tutorial[1].gc.SetActive(true);
			}
		}

		if (e.type == TimedEvent.Type.TutorialText2)
		{
			if (tutorial[1] != null)
			{
				tutorial[1].gc.SetActive(false);
			}
			if (tutorial[2] != null)
			{
				tutorial[2].gc.SetActive(true);
			}
		}

		if (e.type == TimedEvent.Type.TutorialText3)
		{
			if (tutorial[2] != null)
			{
				tutorial[2].gc.SetActive(false);
			}
			if (tutorial[3] != null)
			{
				tutorial[3].gc.SetActive(true);
			}
		}

		// The watch text replaces entries 3 and 5; the repeat and ready texts follow the same
		// show-one, hide-the-previous pattern.
		if (e.type == TimedEvent.Type.TutorialTextWatch)
		{
			if (tutorial[5] != null)
			{
				tutorial[5].gc.SetActive(false);
			}
			if (tutorial[3] != null)
			{
				tutorial[3].gc.SetActive(false);
			}
			if (tutorial[4] != null)
			{
				tutorial[4].gc.SetActive(true);
			}
		}
		if (e.type == TimedEvent.Type.TutorialTextWatchOff)
		{
			if (tutorial[4] != null)
			{
				tutorial[4].gc.SetActive(false);
			}
		}
		
		if (e.type == TimedEvent.Type.TutorialTextRepeat)
		{
			if (tutorial[4] != null)
			{
				tutorial[4].gc.SetActive(false);
			}
			if (tutorial[5] != null)
			{
				tutorial[5].gc.SetActive(true);
			}
		}
		if (e.type == TimedEvent.Type.TutorialTextRepeatOff)
		{
			if (tutorial[5] != null)
			{
				tutorial[5].gc.SetActive(false);
			}
		}

		if (e.type == TimedEvent.Type.TutorialTextReady)
		{
			if (tutorial[5] != null)
			{
				tutorial[5].gc.SetActive(false);
			}
			if (tutorial[6] != null)
			{
				tutorial[6].gc.SetActive(true);
			}
		}
		if (e.type == TimedEvent.Type.TutorialTextReadyOff)
		{
			if (tutorial[6] != null)
			{
				tutorial[6].gc.SetActive(false);
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{

        // Camera height depends only on whether the screen is taller than wide, and is set every
        // frame so a rotation takes effect at once.
        if (UnityEngine.Screen.width < UnityEngine.Screen.height)
        {
            cam3D.GetComponent<Transform>().position = new Vector3(100, 7.33f, -5.3f);
        }
        else
        {
            cam3D.GetComponent<Transform>().position = new Vector3(100, 5.6f, -4.8f);
        }

		if (started && !gameOver)
        {

			// Nothing moves until the song time passes the song's offset.
			if (time >= 0)
			{

                indicator2.sc.color = indicator1.sc.color = new Color(1, 1, 1, sequencer.wave / 2 + 0.5f);


				// The hearts and score digits pulse with sequencer.wave: a wave of 1 gives scale 1
				// and a wave of 0 gives 0.9375; hearts must hold four entries.
				hearts.hearts[0].tc.localScale = Vector3.one * (sequencer.wave / 16 + 0.9375f);
				hearts.hearts[1].tc.localScale = Vector3.one * (sequencer.wave / 16 + 0.9375f);
				hearts.hearts[2].tc.localScale = Vector3.one * (sequencer.wave / 16 + 0.9375f);
				hearts.hearts[3].tc.localScale = Vector3.one * (sequencer.wave / 16 + 0.9375f);
				
				for (int a = 0; a < scoreLabel.sprites.Length; a ++)
				{
					scoreLabel.sprites[a].tc.localScale = Vector3.one * (sequencer.wave / 16 + 0.9375f);
				}
				
                sequencer.Run(time);

                cam3D.tc.eulerAngles = Vector3.Lerp(cam3D.tc.eulerAngles, new Vector3(65, 0, 0), Time.deltaTime * 5);

                // Fraction of the section shown by the indicators, starting two beats before the
                // section's first beat. With a section from beat 16 to 24, beat 16 gives 2 / 10 =
                // 0.2 and beat 24 gives 1; larger values are capped at 1, and t * 12 - 6 maps it
                // to x from -6 to 6.
                float t = (sequencer.currentBeat - progressBeatStart + 2) / (progressBeatEnd - progressBeatStart + 2);
                if (t > 1)
                {
                    t = 1;
                }

				if (started && !waiting)
				{
					if (learning)
					{
						indicator1.gc.SetActive(true);
                        indicator1.tc.localPosition = new Vector3(t * 12 - 6, indicator1.tc.localPosition.y, indicator1.tc.localPosition.z);

						// From two beats before the end of a Learn section, indicator2 previews
						// the coming Do section; t2 uses the same two-beat lead, so at the
						// boundary it equals the value the Do section's own t starts from.
						if (nextEvent != null && nextEvent.type == TimedEvent.Type.Do && sequencer.currentBeat >= progressBeatEnd - 2)
						{
							TimedEvent next = nextEvent;
							indicator2.gc.SetActive(true);
							
							float t2 = (sequencer.currentBeat - progressBeatEnd + 2) / (next.lengthBeats + 2);
							if (t2 > 1) t2 = 1;
                            indicator2.tc.localPosition = new Vector3(t2 * 12 - 6, indicator2.tc.localPosition.y, indicator2.tc.localPosition.z);

						}
						else
						{
							indicator2.gc.SetActive(false);
		            	}
					}
					else
					{
						indicator2.gc.SetActive(true);
                        indicator2.tc.localPosition = new Vector3(t * 12 - 6, indicator2.tc.localPosition.y, indicator2.tc.localPosition.z);

						if (nextEvent != null && nextEvent.type == TimedEvent.Type.Learn && sequencer.currentBeat >= progressBeatEnd - 2)
						{
							TimedEvent next = nextEvent;
							
							// One beat before the end of a Do section the next Learn pattern is
							// loaded into seq and grid, so it is already in place when the Learn
							// event fires.
							if (sequencer.currentBeat >= progressBeatEnd - 1)
							{
								seq.Init(next);
                                grid.Setup(next);
							}
							seq.container.gc.SetActive(true);

							indicator1.gc.SetActive(true);

							float t2 = (sequencer.currentBeat - progressBeatEnd + 2) / (next.lengthBeats + 2);
							if (t2 > 1) t2 = 1;
                            indicator1.tc.localPosition = new Vector3(t2 * 12 - 6, indicator1.tc.localPosition.y, indicator1.tc.localPosition.z);

						}
						else
						{
                            indicator1.gc.SetActive(false);
						}
					}
                   
				}
				else if (waiting)
				{
                    // In a Wait section indicator1 tracks progress, and the preview logic for a
                    // following Do or Learn section mirrors the two branches above.
                    indicator1.tc.localPosition = new Vector3(t * 12 - 6, indicator1.tc.localPosition.y, indicator1.tc.localPosition.z);
					indicator1.gc.SetActive(true);
					
					if (nextEvent != null && nextEvent.type == TimedEvent.Type.Do && sequencer.currentBeat >= progressBeatEnd - 2)
					{
						TimedEvent next = nextEvent;
						indicator2.gc.SetActive(true);
						
						float t2 = (sequencer.currentBeat - progressBeatEnd + 2) / (next.lengthBeats + 2);
						if (t2 > 1) t2 = 1;
						
                        indicator2.tc.localPosition = new Vector3(t2 * 12 - 6, indicator2.tc.localPosition.y, indicator2.tc.localPosition.z);

                        
					}
					else if (nextEvent != null && nextEvent.type == TimedEvent.Type.Learn && sequencer.currentBeat >= progressBeatEnd - 2)
					{
						TimedEvent next = nextEvent;


						if (sequencer.currentBeat >= progressBeatEnd - 1)
						{
							seq.Init(next);
							grid.Setup(next);
						}
						seq.container.gc.SetActive(true);

						indicator2.gc.SetActive(false);

						float t2 = (sequencer.currentBeat - progressBeatEnd + 2) / (next.lengthBeats + 2);
						if (t2 > 1) t2 = 1;

                        indicator1.tc.localPosition = new Vector3(t2 * 12 - 6, indicator1.tc.localPosition.y, indicator1.tc.localPosition.z);

                    }
					else
					{
						indicator2.gc.SetActive(false);
					}
				}
				// startBar skips the bar on the first frame after time reaches zero. The width is
				// the played fraction of the clip times the distance to bottomRight divided by
				// 2.56.
				if (startBar)
				{
					timerBar.tc.localScale = new Vector3((time / ac.clip.length) * (bottomRight.tc.position.x - timerBar.tc.position.x) / 
			                                             2.56f, 1, 1);
				}
				startBar = true;
			}
		}
		
		// The end check runs only at timeScale 1, so a pause, which sets a tiny timeScale and
		// pauses ac, does not end the song; a clip that reaches its length or stops playing calls
		// End.
		if (started && Time.timeScale == 1)
		{
			if (ac.time >= ac.clip.length || !ac.isPlaying)
			{
				
				// hack for orientation flip
				Screen.orientation = ScreenOrientation.AutoRotation;
				Screen.autorotateToLandscapeLeft = true;
				Screen.autorotateToLandscapeRight = false;
				Screen.autorotateToPortrait = true;
				Screen.autorotateToPortraitUpsideDown = false;

				End();
			}
		}
		
		// After game over the volume eases toward zero until CoGameOver stops playback a second
		// later.
		if (gameOver)
		{
			ac.volume = Mathf.Lerp(ac.volume, 0, Time.deltaTime * 2);
		}
	}

    public TimedEvent prevEvent;
	public TimedEvent currentEvent;
    public TimedEvent nextEvent;

    bool startBar;
    GUIStyle customSlider;
    GUIStyle customSliderThumb;
    public GUIStyle textStyle;

    /// <summary>
    /// Ends a failed session once; later calls return at the gameOver check. It adds this session's
    /// seconds to the stored playtime and keeps the best completion percentage per difficulty, so
    /// song time 45 of a 180 second clip stores 25 only if the stored value is lower.
    /// </summary>
    void GameOver()
    {

        if (gameOver)
        {
            return;
        }

        gameOver = true;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        

		ObscuredPrefs.SetFloat("playtime", ObscuredPrefs.GetFloat("playtime", 0) + Time.time - startTime);

        StartCoroutine(CoGameOver());

        // Every difficulty other than EASY is recorded under the hard key.
        if (song.selectedDifficulty == Song.Difficulty.EASY)
        {
            if (MenuManager.instance.game.song.percentageCompletedEasy < (time / ac.clip.length) * 100)
            {
                MenuManager.instance.game.song.percentageCompletedEasy = (time / ac.clip.length) * 100;
                ObscuredPrefs.SetFloat("percentage_completed_easy_" + MenuManager.instance.game.song.internalName, MenuManager.instance.game.song.percentageCompletedEasy);
            }
        }
        else
        {
            if (MenuManager.instance.game.song.percentageCompletedHard < (time / ac.clip.length) * 100)
            {
                MenuManager.instance.game.song.percentageCompletedHard = (time / ac.clip.length) * 100;
                ObscuredPrefs.SetFloat("percentage_completed_hard_" + MenuManager.instance.game.song.internalName, MenuManager.instance.game.song.percentageCompletedHard);
            }
        }

    }

    /// <summary>
    /// During the one second wait Update keeps fading the volume; then the GameOver screen is
    /// shown, the song is marked as played, the power-up is reset, playback stops and
    /// gc.SetActive(false) is called before InterstitialManager.
    /// </summary>
    IEnumerator CoGameOver()
    {
        yield return new WaitForSeconds(1);
        
        MenuManager.instance.ShowScreen("GameOver");
        SfxManager.Play(SfxType.FAILED);

		ObscuredPrefs.SetInt("played_" + instance.song.internalName, 1);
        instance.song.hasPlayed = true;
		
		powerUp = PowerUp.NONE;

        ac.Stop();
        gc.SetActive(false);

		InterstitialManager.instance.Show(null);
    }

	/// <summary>
	/// Ends a completed session once, like GameOver but without a completion record or played flag.
	/// </summary>
	void End()
	{
        if (gameOver)
        {
            return;
        }
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

		gameOver = true;

		ObscuredPrefs.SetFloat("playtime", ObscuredPrefs.GetFloat("playtime", 0) + Time.time - startTime);
			

		StartCoroutine(CoEnd());
	}

	/// <summary>
	/// After one second a tutorial run clears started and returns to Home with an achievement
	/// report; any other song shows Results.
	/// </summary>
	IEnumerator CoEnd()
	{
		yield return new WaitForSeconds(1);
		
		if (tutorialMode)
		{
			started = false;
			MenuManager.instance.ShowScreen("Home");
			GameServicesWrapper.ReportAchievement("ACHIEVEMENT_ID_PLACEHOLDER", 0f);
		}
		else
		{
			MenuManager.instance.ShowScreen("Results");
		}
		
		powerUp = PowerUp.NONE;

        gc.SetActive(false);
	}
}
