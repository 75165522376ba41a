/*
 * One leaderboard row. Init uses the highlighted cap and fill sprites when the entry's userId
 * matches User.id, restarts the score label from zero, and fills in name, position, avatar and
 * country flag. LateUpdate stretches the fill between the two caps.
 */
using UnityEngine;

public class LeaderboarsScoreItem : BaseClass {
  public float maxY;
  public float startY;
  public TextMesh lblUsername;
  public SpriteLabel lblScore;
  public TextMesh lblCount;
  public Sprite capNormal;
  public Sprite capMe;
  public Sprite fillNormal;
  public Sprite fillMe;
  public AvatarLoader avatar;
  public BaseClass flag;
  public BaseClass capLeft;
  public BaseClass capRight;
  public BaseClass fill;

  public void Init(ScoreItem item) {
    Sprite spr;
    if (item.userId == User.id) {
      capLeft.sc.sprite = capRight.sc.sprite = spr = capMe;
      fill.sc.sprite = fillMe;
    } else {
      capLeft.sc.sprite = capRight.sc.sprite = spr = capNormal;
      fill.sc.sprite = fillNormal;
    }
    lblScore.delay = 0.1f;
    // Resetting displayed before setting val makes a reused pooled row start its score display
    // from zero.
    lblScore.displayed = 0;
    lblScore.val = item.score;

    lblUsername.text = item.username;
    
		lblCount.text = item.position.ToString ();

    avatar.Load(item.avatar);

    flag.sc.sprite = DataManager.instance.GetCountry(item.country).flag;
  }

  void LateUpdate() {
    // The x scale is the gap between the caps divided by 0.32, so caps 3.2 units apart give a
    // scale of 10.
    fill.tc.localScale = new Vector3((capRight.tc.position.x - capLeft.tc.position.x) / 0.32f, 1, 1);
  }
}
