/*
 * Draws beat lines for the top and bottom sequencer rows from two pools of 50 clones made in
 * Awake. Setup and SetupBottom place one line per beat of an event on the same 12-wide track and
 * two-beat lead-in that TopSequencer uses, make every fourth line opaque, and hide the rest.
 * Calling either again with the same event does nothing.
 */
using UnityEngine;

public class TopSequencerGrid:BaseClass {
	
	public BaseClass lineTemplate;
	public BaseClass lineTemplateBottom;
	public TimedEvent ev;
	public TimedEvent evBottom;
	public BaseClass[] lines;
	public BaseClass[] linesBottom;

	void Awake() {
		// Each row has 50 lines, so Setup needs lengthBeats of at most 50.
		lines = new BaseClass[50];
		linesBottom = new BaseClass[50];
		for (int i = 0 ; i < lines.Length ; i++) {
			lines[i] = (BaseClass) Instantiate(lineTemplate);
			lines[i].tc.parent = tc;
			lines[i].tc.localPosition = lineTemplate.tc.localPosition;

			linesBottom[i] = (BaseClass) Instantiate(lineTemplateBottom);
			linesBottom[i].tc.parent = tc;
			linesBottom[i].tc.localPosition = lineTemplateBottom.tc.localPosition;
		}
		// The templates are hidden; only their clones are shown.
		lineTemplate.gc.SetActive(false);
		lineTemplateBottom.gc.SetActive(false);
	}

	public void Setup (TimedEvent e) {
		if (ev == e) return;
		ev = e;
		for (int i = 0 ; i < Mathf.Ceil(e.lengthBeats) ; i++) {
			// Line i sits i beats after the lead-in: lengthBeats 4 gives pos 2/6 to 5/6, which is
			// x = -2, 0, 2 and 4.
			float pos = (i+2) / (e.lengthBeats + 2f);
			lines[i].gc.SetActive(true);
			lines[i].tc.localPosition = new Vector3(pos*12f - 6f, lines[i].tc.localPosition.y, 0);
			// Every fourth beat, counting from the first, is at full alpha and the rest at half.
			lines[i].sc.color = new Color(1,1,1,i % 4 == 0 ? 1 : 0.5f);
		}

		// Lines past Ceil(lengthBeats) are hidden; a length of 3.5 keeps 4 lines.
		for (int i =(int) Mathf.Ceil(e.lengthBeats) ;  i < lines.Length ; i++) {
			lines[i].gc.SetActive(false);
		}
	}

	public void SetupBottom (TimedEvent e) {
		if (evBottom == e) return;
		evBottom = e;
		for (int i = 0 ; i < Mathf.Ceil(e.lengthBeats) ; i++) {
			float pos = (i+2) / (e.lengthBeats + 2f);
			linesBottom[i].gc.SetActive(true);
			linesBottom[i].tc.localPosition = new Vector3(pos*12f - 6f, linesBottom[i].tc.localPosition.y, 0);
			linesBottom[i].sc.color = new Color(1,1,1,i % 4 == 0 ? 1 : 0.5f);
		}
		
		// lines.Length is used as the bound here; both arrays hold 50.
		for (int i =(int) Mathf.Ceil(e.lengthBeats) ;  i < lines.Length ; i++) {
			linesBottom[i].gc.SetActive(false);
		}
	}
}
