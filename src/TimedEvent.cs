/*
 * One sequence event with time in seconds, beat, type, and a data value holding the tempo for Bpm
 * events and the line's value otherwise. Lengths are set after construction, and Sequencer links
 * nextEvent and subEvents, which are not serialized.
 */
using UnityEngine;

[System.Serializable]
public class TimedEvent
{
	public enum Type
	{
		Bpm,
		Learn,
		Wait,
		Do,
		LearnLeft,
		LearnLeftDone,
		LearnRight,
		LearnRightDone,
		LearnUp,
		LearnUpDone,
		LearnDown,
		LearnDownDone,
		DoLeft,
		DoLeftDone,
		DoRight,
		DoRightDone,
		DoUp,
		DoUpDone,
		DoDown,
		DoDownDone,

		TutorialHowToPlay,
		TutorialText1,
		TutorialText2,
		TutorialText3,
		TutorialTextWatch,
		TutorialTextWatchOff,
		TutorialTextRepeat,
		TutorialTextRepeatOff,
		TutorialTextReady,
		TutorialTextReadyOff
	}


	////
	//// Public
	////

	public float time;

	public float beat;
	public Type type;
	public float data;

	/// <summary>
	/// Zero unless an Off line closes the event or it is a derived Do event.
	/// </summary>
	public float lengthTime;
	public float lengthBeats;

	[System.NonSerialized]
	public TimedEvent nextEvent;
	[System.NonSerialized]
	public TimedEvent[] subEvents;

	public TimedEvent(float time,
						float beat,
						Type type,
						float data)
	{
		this.time = time;
		this.beat = beat;
		this.type = type;
		this.data = data;

		subEvents = null;
	}
}
