/*
 * One leaderboard row. Init fills in the rank (index + 1), name, score, avatar and country flag,
 * and marks the current user with a separate background. Update shrinks the row vertically as the
 * scroller moves it above startY.
 */
using UnityEngine;

public class SongDetailsScoreItem : BaseClass {
    public float maxY;
    public float startY;
    
    
    public TextMesh lblUsername;
    public SpriteLabel lblScore;
    public TextMesh lblCount;
    
    public Sprite bgNormal;
    public Sprite bgMe;
    
    public AvatarLoader avatar;
    
    public BaseClass flag;
    
    public float localY;

    public void Init(ScoreItem item, int id) {
        if(item.userId == User.id) {
            sc.sprite = bgMe;
        }
        else {
            sc.sprite = bgNormal;
        }
        
        lblScore.delay = 0.1f;
        
        lblScore.displayed = 0;
        lblScore.val = item.score;
        lblUsername.text = item.username;
        lblCount.text = (id + 1).ToString();
        
        avatar.Load(item.avatar, false, true);
        
        flag.sc.sprite = DataManager.instance.GetCountry(item.country).flag;
    }
    
    void Update() {
        // Adds the parent's local y so the value follows the scroller's movement.
        localY = tc.localPosition.y + tc.parent.localPosition.y;
        
        if(localY > startY) {
            // Height falls linearly to zero at maxY; with startY 0 and maxY 2, a localY of 1 gives
            // 0.5, and 2 or more gives 0.
            tc.localScale = new Vector3(1f, Mathf.Max(0f, 1f - (localY - startY) / (maxY - startY)), 1f);
        }
        else {
            tc.localScale = Vector3.one;
        }
    }
}
