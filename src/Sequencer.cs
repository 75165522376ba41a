/*
 * Turns a song's decrypted sequence text into timed gameplay events, then plays them back against
 * a clock. The constructor parses lines of beat, id and value into events and tempo changes. It
 * groups direction events under each Learn span, where a Learn with none becomes a Wait, and
 * appends a mirrored Do phase after each Learn. It then sorts by beat and links each Learn, Wait
 * or Do to the next one. Run is called with rising playback time, hands due events to the handler,
 * consumes tempo changes and updates the beat counters other objects read.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Sequencer
{
	////
	//// Public
	////

	// Convenience properties
	public float bpm;
	/// <summary>
	/// Tempo of the display clock, which runs on playback time plus Settings.displayOffset.
	/// </summary>
	public float bpmDisplay;

	// Useful variables
	public float lastBpmTime;
	public float lastBpmTimeDisplay;
	/// <summary>
	/// Beat and seconds of the most recent tempo change reached; currentBeat is extrapolated from
	/// them at the current tempo.
	/// </summary>
	public float lastBpmBeat;
	public float lastBpmBeatDisplay;

	/// <summary>
	/// Fractional beat at the time last passed to Run; currentBeatDisplay is the same for the
	/// offset display time.
	/// </summary>
	public float currentBeat;
	public float currentBeatDisplay;

	/// <summary>
	/// Grows by one beat length for each whole beat boundary crossed, and nextBeatTime is always
	/// one beat after it.
	/// </summary>
	public float currentBeatTime;
	public float nextBeatTime;

	/// <summary>
	/// Equals 1 on each whole beat and -1 halfway between.
	/// </summary>
	public float wave;

	// All events sorted by time
	public List<TimedEvent> events;

	// All BPM changes
	public List<TimedEvent> bpmChanges;

	// All BPM changes for display
	public List<TimedEvent> bpmChangesDisplay;

	// Handler object
	private HandleEvent handler;

	/// <summary>
	/// Receives each event from Run once its time is reached, in list order.
	/// </summary>
	public delegate void HandleEvent(TimedEvent t);
	/// <summary>
	/// Everything is built up front, and the song's selectedDifficulty must already be set because
	/// it picks the sequence file read.
	/// </summary>
	public Sequencer(Song song, HandleEvent handler)
	{
		// Fallback tempo used by CalculateTime until a tempo change is parsed, and by Run until
		// one is reached.
		bpm = 144;
		bpmDisplay = 144;

		events = new List<TimedEvent>();
		bpmChanges = new List<TimedEvent>();
		bpmChangesDisplay = new List<TimedEvent>();
		this.handler = handler;

		string data = Encryption.Decrypt(song.GetSequenceData());
		string[] lines = data.Split('\n');

		// On a mismatch the constructor returns with all three lists empty, so Run dispatches
		// nothing.
		if(lines[0] != song.internalName)
		{
			DialogWrapper.Alert("Error", "Data is corrupted");
			return;
		}

		// Reading stops at the first empty line, so a trailing newline or anything after a blank
		// line is ignored.
		for(int i = 1; i < lines.Length; i++)
		{
			if(lines[i] == string.Empty)
			{
				break;
			}

			string[] parts = lines[i].Split(',');

			// Each line needs at least three comma-separated fields, and both numbers use the
			// invariant culture, so a dot is always the decimal mark.
			float beat = (float)decimal.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
			string id = parts[1];
			float extra = float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture);

			// Uses only tempo changes already added, so a Bpm line must come before any later-beat
			// line it should affect.
			float time = CalculateTime(beat);

			// Playback and display each consume their own copy of the tempo changes in Run, at
			// different times.
			if(id == "Bpm")
			{
				bpmChanges.Add(new TimedEvent(time, beat, TimedEvent.Type.Bpm, extra));
				bpmChangesDisplay.Add(new TimedEvent(time, beat, TimedEvent.Type.Bpm, extra));
			}
			else
			{
				TimedEvent.Type? type = null;

				if(id == "On")
				{
					// Only the listed values produce an event; any other On value is dropped.
					if(extra == 61)
					{
						type = TimedEvent.Type.Learn;
					}
					else if(extra == 65)
					{
						type = TimedEvent.Type.LearnDown;
					}
					else if(extra == 67)
					{
						type = TimedEvent.Type.LearnLeft;
					}
					else if(extra == 69)
					{
						type = TimedEvent.Type.LearnRight;
					}
					else if(extra == 71)
					{
						type = TimedEvent.Type.LearnUp;
					}
					else if(extra == 72)
					{
						type = TimedEvent.Type.TutorialHowToPlay;
					}
					else if(extra == 74)
					{
						type = TimedEvent.Type.TutorialText1;
					}
					else if(extra == 76)
					{
						type = TimedEvent.Type.TutorialText2;
					}
					else if(extra == 77)
					{
						type = TimedEvent.Type.TutorialText3;
					}
					else if(extra == 79)
					{
						type = TimedEvent.Type.TutorialTextWatch;
					}
					else if(extra == 81)
					{
						type = TimedEvent.Type.TutorialTextRepeat;
					}
					else if(extra == 83)
					{
						type = TimedEvent.Type.TutorialTextReady;
					}
				}
				else if(id == "Off")
				{
					if(extra == 65)
					{
						type = TimedEvent.Type.LearnDownDone;
					}
					else if(extra == 67)
					{
						type = TimedEvent.Type.LearnLeftDone;
					}
					else if(extra == 69)
					{
						type = TimedEvent.Type.LearnRightDone;
					}
					else if(extra == 71)
					{
						type = TimedEvent.Type.LearnUpDone;
					}
					else if(extra == 79)
					{
						type = TimedEvent.Type.TutorialTextWatchOff;
					}
					else if(extra == 81)
					{
						type = TimedEvent.Type.TutorialTextRepeatOff;
					}
					else if(extra == 83)
					{
						type = TimedEvent.Type.TutorialTextReadyOff;
					}

					// Closes the newest earlier event with the same value, so On at beat 4 and Off
					// at beat 6 give lengthBeats 2. TimedEvent is a class, so the listed event
					// itself changes.
					for(int j = events.Count - 1; j >= 0; j--)
					{
						if(events[j].data == extra)
						{
							TimedEvent e = events[j];

							e.lengthTime = time - e.time;
							e.lengthBeats = beat - e.beat;

							break;
						}
					}
				}

				// Ids other than Bpm, On and Off are only logged.
				if(id != "On" && id != "Off")
				{
					Debug.Log(id);
				}

				// An Off with a listed value is also stored as its own Done event, after its
				// length has been applied to the matching earlier event.
				if(type != null)
				{
					events.Add(new TimedEvent(time,
											  beat,
											  (TimedEvent.Type)type,
											  extra));
				}
			}
		}

		// Parse learn events
		for(int i = 0; i < events.Count; i++)
		{
			// Direction and Done events starting in the range from the Learn's start up to start
			// plus lengthTime, end excluded, become its sub-events. A Learn never closed by an Off
			// has zero length, gets none, and so turns into a Wait that the Do pass skips.
			if(events[i].type == TimedEvent.Type.Learn)
			{
				TimedEvent t = events[i];
				List<TimedEvent> subs = new List<TimedEvent>();

				for(int j = 0; j < events.Count; j++)
				{
					if(events[j].type == TimedEvent.Type.LearnUp ||
						events[j].type == TimedEvent.Type.LearnDown ||
						events[j].type == TimedEvent.Type.LearnLeft ||
						events[j].type == TimedEvent.Type.LearnRight ||

						events[j].type == TimedEvent.Type.LearnUpDone ||
						events[j].type == TimedEvent.Type.LearnDownDone ||
						events[j].type == TimedEvent.Type.LearnLeftDone ||
						events[j].type == TimedEvent.Type.LearnRightDone)
					{
						if(events[j].time >= t.time &&
							events[j].time < t.time + t.lengthTime)
						{
							subs.Add(events[j]);
						}
					}
				}

				t.subEvents = subs.ToArray();

				if(subs.Count == 0)
				{
					t.type = TimedEvent.Type.Wait;
				}
			}
		}

		// Appended Do events are not Learn events, so this loop never treats them as sources while
		// the list grows.
		for(int i = 0; i < events.Count; i++)
		{
			if(events[i].type == TimedEvent.Type.Learn)
			{
				// The Do starts where the Learn ends. A Wait starting exactly there pushes it to
				// that Wait's end, and the search stops at the first later Wait, in file order
				// since sorting comes afterwards. Example: Learn at beat 8 of length 4 and Wait at
				// 12 of length 4 put the Do at 16.
				float beat = events[i].beat + events[i].lengthBeats;

				// Add a Do after the learn phase, past a directly following Wait
				for(int j = i + 1; j < events.Count; j++)
				{
					if(events[j].type == TimedEvent.Type.Wait)
					{
						if(events[j].beat == beat)
						{
							beat = events[j].beat + events[j].lengthBeats;
							break;
						}
						else if(events[j].beat > beat)
						{
							break;
						}
					}
				}

				TimedEvent te = new TimedEvent(CalculateTime(beat), beat, TimedEvent.Type.Do, events[i].data);
				te.lengthBeats = events[i].lengthBeats;
				// Seconds are recomputed from beats because the tempo at the Do's position can
				// differ from the Learn's.
				te.lengthTime = CalculateTime(beat + te.lengthBeats) - te.time;
				events.Add(te);

				te.subEvents = new TimedEvent[events[i].subEvents.Length];

				for(int j = 0; j < events[i].subEvents.Length; j++)
				{
					TimedEvent.Type type = TimedEvent.Type.DoLeft;

					// Sub-events only hold the eight Learn direction types, so each maps to its Do
					// counterpart and the DoLeft start value is always overwritten.
					switch(events[i].subEvents[j].type)
					{
						case TimedEvent.Type.LearnLeft: type = TimedEvent.Type.DoLeft; break;
						case TimedEvent.Type.LearnRight: type = TimedEvent.Type.DoRight; break;
						case TimedEvent.Type.LearnUp: type = TimedEvent.Type.DoUp; break;
						case TimedEvent.Type.LearnDown: type = TimedEvent.Type.DoDown; break;

						case TimedEvent.Type.LearnLeftDone: type = TimedEvent.Type.DoLeftDone; break;
						case TimedEvent.Type.LearnRightDone: type = TimedEvent.Type.DoRightDone; break;
						case TimedEvent.Type.LearnUpDone: type = TimedEvent.Type.DoUpDone; break;
						case TimedEvent.Type.LearnDownDone: type = TimedEvent.Type.DoDownDone; break;
					}

					// Keeps the sub-event's offset from the Learn start: with the Learn at beat 8
					// and the Do at 16, a sub at beat 9 lands at 17.
					float beat2 = events[i].subEvents[j].beat - events[i].beat + beat;
					float time2 = CalculateTime(beat2);

					TimedEvent ste = new TimedEvent(
						time2,
						beat2,
						type,
						events[i].subEvents[j].data);

					ste.lengthBeats = events[i].subEvents[j].lengthBeats;
					ste.lengthTime = CalculateTime(beat2 + ste.lengthBeats) - time2;

					te.subEvents[j] = ste;
					events.Add(ste);
				}
			}
		}

		// Sort events by beat
		events.Sort((t1, t2)=>
		{
			// Orders by beat, and at the same beat puts zero-length events before ones with a
			// length: at beat 4 a point event keys 41 and a Learn keys 42.
			float f1 = t1.beat * 10 + (t1.lengthBeats == 0 ? 1 : 2);
			float f2 = t2.beat * 10 + (t2.lengthBeats == 0 ? 1 : 2);
			return f1.CompareTo(f2);
		});

		// Each Learn, Wait or Do gets the next such phase in sorted order, and the last keeps
		// nextEvent null.
		for(int i = 0; i < events.Count; i++)
		{
			if(events[i].type == TimedEvent.Type.Learn ||
				events[i].type == TimedEvent.Type.Wait ||
				events[i].type == TimedEvent.Type.Do)
			{
				TimedEvent t = events[i];

				for(int j = i + 1; j < events.Count; j++)
				{
					if(events[j].type == TimedEvent.Type.Learn ||
						events[j].type == TimedEvent.Type.Wait ||
						events[j].type == TimedEvent.Type.Do)
					{
						t.nextEvent = events[j];
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Converts a beat to seconds by summing the tempo segments up to it, with the first change's
	/// tempo also covering beats before it. Example: changes at beat 0 (120 bpm) and 8 (60 bpm)
	/// give beat 10 as 8 × 0.5 + 2 × 1 = 6 seconds. With no changes, bpm alone is used, so beat 10
	/// at 144 bpm is about 4.17 seconds.
	/// </summary>
	public float CalculateTime(float beat)
	{
		float newBeat = beat;
		float newBpm = bpm;
		float time = 0;

		// bpmChanges must be in beat order, since the loop stops at the first change past the
		// target beat.
		for(int i = 0; i < bpmChanges.Count; i++)
		{
			if(bpmChanges[i].beat > beat)
			{
				break;
			}
			else
			{
				// Each change after the first closes the previous segment at the previous tempo,
				// which newBpm still holds here.
				if(i > 0)
				{
					float beatDiff = (bpmChanges[i].beat - bpmChanges[i - 1].beat);

					// Reduce beat to segment length
					newBeat -= beatDiff;

					// Increase time by amount of time lapsed in segment
					time += beatDiff * (60f / newBpm);
				}
			}

			newBpm = bpmChanges[i].data;
		}

		// Increase time by amount of time lapsed in final (unfinished) segment
		time += newBeat * (60f / newBpm);
		return time;
	}

	/// <summary>
	/// Reached events and tempo changes are removed, so passing an earlier time never replays them.
	/// </summary>
	public void Run(float time)
	{
		float timeDisplay = time + Settings.displayOffset;

		// Several events due in one call are handed over in list order before the tempo is
		// updated.
		while(events.Count > 0 && events[0].time <= time)
		{
			handler(events[0]);
			events.RemoveAt(0);
		}

		// Reaching a tempo change rebases the clock so later beats count from its time and beat at
		// the new tempo.
		while(bpmChanges.Count > 0 && bpmChanges[0].time <= time)
		{
			if(bpmChanges[0].type == TimedEvent.Type.Bpm)
			{
				bpm = bpmChanges[0].data;
				lastBpmTime = bpmChanges[0].time;
				currentBeat = lastBpmBeat = bpmChanges[0].beat;
			}

			bpmChanges.RemoveAt(0);
		}

		// Example: 120 bpm from a change at 4 s on beat 8, at time 5 s, gives 8 + 1 / 0.5 = beat
		// 10.
		float newTime = time - lastBpmTime;
		float beatTime = 60f / bpm;
		float beatDiff = newTime / beatTime;
		float oldBeat = currentBeat;
		currentBeat = lastBpmBeat + beatDiff;

		// Counts the whole-beat boundaries between the previous and new currentBeat; a long frame
		// can cross several.
		int j = (int)Mathf.Floor(oldBeat);

		// Increment current beat time on every new beat
		for(;j < Mathf.Floor(currentBeat); j++)
		{
			currentBeatTime += beatTime;
		}

		nextBeatTime = currentBeatTime + beatTime;

		// The display clock repeats these steps with its own tempo list at the offset time.
		while(bpmChangesDisplay.Count > 0 && bpmChangesDisplay[0].time <= timeDisplay)
		{
			if(bpmChangesDisplay[0].type == TimedEvent.Type.Bpm)
			{
				bpmDisplay = bpmChangesDisplay[0].data;
				lastBpmTimeDisplay = bpmChangesDisplay[0].time;
				currentBeatDisplay = lastBpmBeatDisplay = bpmChangesDisplay[0].beat;
			}

			bpmChangesDisplay.RemoveAt(0);
		}

		newTime = timeDisplay - lastBpmTimeDisplay;
		beatTime = 60f / bpmDisplay;
		beatDiff = newTime / beatTime;
		currentBeatDisplay = lastBpmBeatDisplay + beatDiff;

		// 2 × 180 degrees in radians makes one full cosine cycle per beat.
		wave = Mathf.Cos(currentBeat * 2 * 180 * Mathf.Deg2Rad);
	}
}
