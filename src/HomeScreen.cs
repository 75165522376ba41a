/*
 * Home menu that pulses the play button's scale between 0.9 and 1.0 every frame.
 */
using UnityEngine;

public class HomeScreen : MenuScreen {
  public BaseClass btnPlay;
  void Update() {
    btnPlay.tc.localScale = Vector3.one * (Mathf.Sin(Time.time * 10) / 20 + 0.95f);
  }
}
