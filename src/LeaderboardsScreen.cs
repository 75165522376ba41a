/*
 * Leaderboard screen. Awake creates 50 hidden rows, Show fetches total scores from the server
 * behind a loading overlay, and ShowScores fills the pooled rows and scrolls to the current user's
 * entry. The scores list persists between showings.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardsScreen : MenuScreen {
  public List<ScoreItem> scores;
  public LeaderboarsScoreItem template;
  public Scroller scroller;
  private List<LeaderboarsScoreItem> items = new List<LeaderboarsScoreItem>();

  void Awake() {
    LeaderboarsScoreItem item;
    // Rows sit 1.68 units apart under the template's parent, and ShowScores reuses the same
    // spacing.
    for(int i = 0; i < 50; i++) {
      item = (LeaderboarsScoreItem)Instantiate(template);
      item.gc.SetActive(false);
      item.tc.parent = template.tc.parent;
      item.tc.localPosition = new Vector3(0, -1.68f * i, 0);
      items.Add(item);

    }
  }

	public override void Show() {
		base.Show();
		template.gc.SetActive(false);
    if (items.Count > 0) {
      for(int i = 0; i < 50; i++) {
        items[i].gc.SetActive(false);
      }
    }

		Overlay.instance.Show(true);
		Http.Request(Settings.server + "?action=get_total_scores&session_id=" + User.session,
			delegate (Dictionary<string, object> result, string[] errors) {
				Overlay.instance.Hide(true);

				// When the request fails, result is null and the previously loaded scores are
				// shown again.
				if(result != null) {
					scores.Clear ();
					List<object> array = result.Get<List<object>>("scores");
					for (int i = 0; i < array.Count; i++) {
						Dictionary<string, object> posObj = (Dictionary<string, object>)array[i];
						scores.Add(new ScoreItem(
							int.Parse(posObj.Get<string>("total_points")),
							int.Parse(posObj.Get<string>("user_id")),
							posObj.Get<string>("username"),
							posObj.Get<string>("avatar"),
							posObj.Get<string>("country"),
              int.Parse (posObj.Get<string> ("position"))
							));
					}
				} 
				ShowScores ();
			}
		);
	}

  public void ShowScores() {
    for(int i = scores.Count; i < items.Count; i++) {
      items[i].gc.SetActive(false);
    }
    // Resets the scroll to the top before it may be retargeted to the user's row.
    scroller.tc.localPosition = new Vector3(tc.localPosition.x, scroller.origin.localPosition.y, 0);
    scroller.yTo = scroller.origin.localPosition.y;
    for(int i = 0; i < scores.Count; i++) {
      LeaderboarsScoreItem item = items[i];
      item.gc.SetActive(true);
      item.tc.parent = template.tc.parent;
      item.tc.localPosition = new Vector3(0, -1.68f * i, 0);
      if (scores[i].userId == User.id) {
        scroller.yTo = scroller.origin.localPosition.y + 1.68f * i;
      }
      item.Init(scores[i]);
    }
    // Example: 10 scores give 1.68 * 9 + 11 = 26.12.
    scroller.height = 1.68f * (scores.Count - 1) + 3f + 8f;
  }
}
