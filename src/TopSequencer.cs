/*
 * Lays the notes of a TimedEvent onto a track 12 units wide (x from -6 to 6) inside a container
 * made in Start. The beat window has start two beats before the event and length two beats longer
 * than it. notes holds the event's pattern row; notesBottom holds player notes from AddNote, 1.56
 * lower, whose tails UpdateNote stretches to the current beat. Notes come from per-direction
 * spawners and go back to them through Retire. Update shrinks the parent on narrower landscape
 * screens.
 */
using UnityEngine;
using System.Collections.Generic;

public class TopSequencer:BaseClass {

	public Spawner spawnerRed,spawnerYellow,spawnerGreen,spawnerBlue;

	private SequencerNote note;
	public float length;
	public float start;
	public BaseClass container;
	public TimedEvent initializedForEvent;

	private List<SequencerNote> notes = new List<SequencerNote>();
	private List<SequencerNote> notesBottom = new List<SequencerNote>();

	public Transform prnt;

	void Start() {
		// Init, AddNote and Clear all use this container, so Start must have run before them.
		container = new GameObject("CONTAINER").AddComponent<BaseClass>();
		container.tc.parent = tc;
		container.tc.localPosition = Vector3.zero;

		prnt = tc.parent;
	}

	public void Init (TimedEvent e, bool clearBottom = true, bool setStart = true) {
		// For the same event again, only the bottom row is cleared and the pattern notes stay.
		if (e.Equals(initializedForEvent)) {
			if (clearBottom) {
				for (int i = 0 ; i < notesBottom.Count ; i++) {
					notesBottom[i].spawner.Retire(notesBottom[i]);
					notesBottom.RemoveAt(i);
					i--;
				}
			}
			return;
		}

		// Save state just incase
		float prevStart = start;
		// Kept so that setStart false can restore the window after spawning with the event's own
		// window.
		float prevLength = length;

		initializedForEvent = e;
		Clear(clearBottom);
		length = e.lengthBeats + 2;
		// Two-beat lead-in: an event at beat 10 lasting 4 beats gives start 8 and length 6.
		start = e.beat - 2;


		foreach (TimedEvent ev in e.subEvents) {
			if (ev.type == TimedEvent.Type.LearnDown) {
				note = spawnerRed.Spawn<SequencerNote>();
			}
			else if (ev.type == TimedEvent.Type.LearnUp) {
				note = spawnerYellow.Spawn<SequencerNote>();
			}
			else if (ev.type == TimedEvent.Type.LearnLeft) {
				note = spawnerGreen.Spawn<SequencerNote>();
			}
			else if (ev.type == TimedEvent.Type.LearnRight) {
				note = spawnerBlue.Spawn<SequencerNote>();
			}
			else
				continue;

			note.doHighlight = true;
			// Stored relative to the event: with start 8, a note at beat 10 gets startBeat 0.
			note.startBeat = ev.beat - start - 2;
			note.startBeatReal = ev.beat;
			note.length = ev.lengthBeats;
			note.sc.color = new Color(1,1,1,0);
			note.tc.parent = container.tc;

			// Beat to track fraction: beat 10 with start 8 and length 6 gives pos 1/3, so x =
			// 1/3*12 - 6 = -2.
			float pos = (ev.beat - start) / length;
			float off = (ev.beat + ev.lengthBeats - start) / length;

			note.tc.localPosition = new Vector3(pos*12f - 6f, note.spawner.original.tc.localPosition.y, 0);
			// The tail end is placed relative to the note, and the background bar scales to 10
			// times that distance.
			note.off.tc.localPosition = new Vector3(off*12f - 6f - note.tc.localPosition.x,0,0);
			note.bg.tc.localScale = new Vector3(note.off.tc.localPosition.x*10,1,1);

			// Notes of half a beat or less show no tail.
			if (ev.lengthBeats <= 0.5f) {
				note.off.gc.SetActive(false);
				note.bg.gc.SetActive(false);
			}
			else {
				note.off.gc.SetActive(true);
				note.bg.gc.SetActive(true);
			}

			notes.Add(note);
		}

		if (!setStart) {
			length = prevLength;
			start = prevStart;
		}
	}

	public void StartDo (TimedEvent e) {
		length = e.lengthBeats + 2;
		start = e.beat - 2;
	}

	public void Clear (bool clearBottom = true) {
		for (int i = 0 ; i < notes.Count ; i++) {
			if (notes[i] != null)
				notes[i].spawner.Retire(notes[i]);	
			notes.RemoveAt(i);
			i--;
		}

		if (clearBottom) {
			for (int i = 0 ; i < notesBottom.Count ; i++) {
				if (notesBottom[i] != null)
					notesBottom[i].spawner.Retire(notesBottom[i]);	
				notesBottom.RemoveAt(i);
				i--;
			}
		}
	}
	
	public SequencerNote AddNote (ControllerButton.Type type) {
		if (type == ControllerButton.Type.DOWN) {
			note = spawnerRed.Spawn<SequencerNote>();
		}
		else if (type == ControllerButton.Type.UP) {
			note = spawnerYellow.Spawn<SequencerNote>();
		}
		else if (type == ControllerButton.Type.LEFT) {
			note = spawnerGreen.Spawn<SequencerNote>();
		}
		else if (type == ControllerButton.Type.RIGHT) {
			note = spawnerBlue.Spawn<SequencerNote>();
		}
		else 
			return null;

		note.tc.parent = container.tc;
		
		float pos;
		// With no window set, the note sits at the left edge, x = -6.
		if (length == 0)
			pos = 0;
		else
			pos = (Game.instance.sequencer.currentBeatDisplay - start) / length;

		note.tc.localPosition = new Vector3(pos*12f - 6f, note.spawner.original.tc.localPosition.y - 1.56f, 0);
		note.off.tc.localPosition = new Vector3(0,0,0);
		note.bg.tc.localScale = new Vector3(0,1,1);
		// Here startBeat is the absolute current beat, unlike the event-relative value set in
		// Init.
		note.startBeat = Game.instance.sequencer.currentBeatDisplay;
		note.off.gc.SetActive(false);
		note.bg.gc.SetActive(false);
		
		notesBottom.Add(note);

		return note;
	}

	public void PositionNote (SequencerNote note) {
		// note.offset is a beat; anything before start is drawn at the left edge.
		float pos = Mathf.Max(note.offset - start, 0) / length;

		note.tc.localPosition = new Vector3(pos*12f - 6f, note.spawner.original.tc.localPosition.y - 1.56f, 0);
	}

	public void UpdateNote(SequencerNote note) {
		float pos;
		if (length == 0)
			pos = 0;
		else
			pos = (Game.instance.sequencer.currentBeatDisplay - start) / length;
		
		// Clamped so a held note's tail stops at the right edge, x = 6.
		if (pos > 1f)
			pos =1f;

		note.off.tc.localPosition = new Vector3(pos*12f - 6f - note.tc.localPosition.x,0,0);
		note.bg.tc.localScale = new Vector3(note.off.tc.localPosition.x*10,1,1);

		// Tails appear only once a note has been held for more than 0.75 beats.
		if (Game.instance.sequencer.currentBeatDisplay - note.startBeat <= 0.75f) {
			note.off.gc.SetActive(false);
			note.bg.gc.SetActive(false);
		}
		else {
			note.off.gc.SetActive(true);
			note.bg.gc.SetActive(true);
		}
	}

	void OnDisable () {
		Clear(true);

		for (int i = 0 ; i < notes.Count ; i++) {
			notes[i].sc.color = new Color(1,1,1,0);
		}
	}

	void Update() {
		float a = 1f;
		// Only landscape screens shrink: 4:3 (1.33) gives 0.75, 3:2 (1.5) gives 0.85, wider
		// screens and portrait keep 1.
		if (Screen.width > Screen.height) {
			if ((float)Screen.width / Screen.height <= 1.4f)
				a = 0.75f;
			else if ((float)Screen.width / Screen.height <= 1.5f)
				a = 0.85f;
		}
		prnt.localScale = Vector3.one * a;
	}
}
