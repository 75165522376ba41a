/*
 * Game-over menu that reports an achievement when shown if stored playtime exceeds 600, and pulses
 * its hearts and sways its label every frame.
 */
using UnityEngine;

public class GameOverScreen : MenuScreen {
  public BaseClass[] hearts;
  public BaseClass label;

  public override void Show() {
    base.Show();
    if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat ("playtime", 0) > 600) {
			GameServicesWrapper.ReportAchievement ("ACHIEVEMENT_ID_PLAYTIME_PLACEHOLDER", 0.2f);
		}
  }

  void Update() {
    for(int i = 0; i < hearts.Length; i++) {
      // Scale swings between 0.875 and 1.0 around 0.9375.
      hearts[i].tc.localScale = Vector3.one * (Mathf.Sin(Time.time * 10) / 16 + 0.9375f);
    }

    label.tc.localPosition = new Vector3(Mathf.Sin(Time.time * 5) / 10f, label.tc.localPosition.y, label.tc.localPosition.z);
  }
}
