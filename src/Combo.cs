/*
 * Shows the running combo count with a size pop and fade-out, plus a randomly chosen judgement
 * label. Other code sets val after each note, which records the best combo on Game, counts combo
 * breaks and restarts the fade timer; ShowLabel picks the label sprite and its position. Update
 * fades and shrinks everything every frame, and Reset clears state between runs.
 */
using UnityEngine;

public class Combo : BaseClass {
    /// <summary>
    /// Set in Awake, so other scripts can reach the last awakened combo display.
    /// </summary>
    public static Combo instance;

    public SpriteLabel num;
    public BaseClass combo;
    public BaseClass lbl;

    public OrientationMover lblMoved;

    /// <summary>
    /// Seconds the counter stays shown before fading; 1.6 after each hit, 0 on a break.
    /// </summary>
    float visible;
    /// <summary>
    /// Seconds the judgement label stays shown; set to 1.5 by ShowLabel.
    /// </summary>
    float labelVisible;

    public Sprite[] spritesBad;
    public Sprite[] spritesOk;
    public Sprite[] spritesGood;
    public Sprite[] spritesGreat;

    public bool comboBreak = false;
    public bool comboBreakEarly = false;
    /// <summary>
    /// Read when a break happens: if it is true, the break is also marked as early.
    /// </summary>
    public bool firstNote = false;
    public int breakCount = 0;

    int _val = 0;
    public int val {
        get {
            return _val;
        }
        set {

            // Keeps Game.instance.combo as the highest value seen.
            if (value > (int)Game.instance.combo) {
                Game.instance.combo = value;
            }
            // Only a previously nonzero combo restarts the timer, so the first hit of a new streak
            // is not shown.
            if (_val != 0) {
                visible = 1.6f;
            }
            // A drop from nonzero to 0 counts as a break; 0 to 0 does not.
            if (_val != 0 && value == 0) {
                comboBreak = true;
                if (firstNote)
                    comboBreakEarly = true;
                breakCount++;
            }
            _val = value;
            num.val = val;
            if (val == 0) {
                visible = 0;
                alpha = 0;
            }
            // Mathf.Lerp clamps t to 0..1, so 0 gives 0.8, 9 gives 0.88, and 45 or more gives 1.2.
            toSize = Mathf.Lerp(0.8f, 1.2f, (float)val / 45);
            // Jumps to full size here; Update then eases the scale toward 80% of it, giving a pop.
            tc.localScale = Vector3.one * toSize;
        }
    }

    /// <summary>
    /// Type 0 uses the bad sprites and a different position; 1 is ok, 2 is good, any other value is
    /// great.
    /// </summary>
    public void ShowLabel(int type) {

        // Default position, overridden only for type 0.
        lblMoved.posL = new Vector3(6.92f, -3.73f, 0);

        if (type == 0) {

            lbl.sc.sprite = spritesBad[Random.Range(0, spritesBad.Length)];

            lblMoved.posL = new Vector3(0f, 3.11f, 0);

        } else if (type == 1) {
            
            lbl.sc.sprite = spritesOk[Random.Range(0, spritesOk.Length)];

        } else if (type == 2) {
            
            lbl.sc.sprite = spritesGood[Random.Range(0, spritesGood.Length)];

        } else {

            lbl.sc.sprite = spritesGreat[Random.Range(0, spritesGreat.Length)];

        }

        labelVisible = 1.5f;
    }

    float toSize = 0.5f;

    /// <summary>
    /// Starts with counter and label fully transparent.
    /// </summary>
    void Awake() {
        instance = this;
        num.color = new Color(1, 1, 1, 0);
        combo.sc.color = new Color(1, 1, 1, 0);
        lbl.sc.color = new Color(1, 1, 1, 0);
    }

    float alpha = 0;

    void Update() {
        if (visible <= 0) {
            // Alpha eases toward its target at a rate set by frame time, so the fade speed is not
            // tied to frame rate.
            alpha = Mathf.Lerp(alpha, 0, Time.deltaTime * 5);
        } else {
            visible -= Time.deltaTime;
            alpha = Mathf.Lerp(alpha, 1, Time.deltaTime * 5);
        }
        tc.localScale = Vector3.Lerp(tc.localScale, Vector3.one * toSize * 0.8f, Time.deltaTime * 10);
        combo.sc.color = new Color(1, 1, 1, alpha);
        num.color = new Color(1, 1, 1, alpha);

        if (labelVisible <= 0) {

            lbl.sc.color = new Color(1, 1, 1, Mathf.Lerp(lbl.sc.color.a, 0, Time.deltaTime * 5));

        } else {

            labelVisible -= Time.deltaTime;

            lbl.sc.color = new Color(1, 1, 1, Mathf.Lerp(lbl.sc.color.a, 1, Time.deltaTime * 5));
        }
    }

    public void Reset() {
        // Writes the field directly, skipping the setter, so no break is counted and the best
        // combo is untouched.
        _val = 0;

        comboBreak = false;
        comboBreakEarly = false;
        firstNote = false;
        breakCount = 0;
        toSize = 0.5f;

        visible = labelVisible = 0;
        num.color = new Color(1, 1, 1, 0);
        combo.sc.color = new Color(1, 1, 1, 0);
        lbl.sc.color = new Color(1, 1, 1, 0);
    }
}
