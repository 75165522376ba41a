/*
 * Pauses and resumes the running Game: Show nearly stops time, pauses ac, starts the popup at zero
 * scale with a clear background and allows rotation; Hide restores timeScale 1, resumes ac and
 * locks the orientation chosen in MenuManager.
 */
using UnityEngine;

public class PauseScreen : BaseClass
{
	public MyButton pauseButton;
	public BaseClass popup;
	public BaseClass bg;

    Color bgColor;
    void Awake()
    {
        bgColor = bg.sc.color;
    }

	public void Show()
	{
		gc.SetActive(true);
		// A tiny nonzero timeScale keeps Update's division by Time.timeScale defined; Game's end
		// check also skips frames where timeScale is not 1.
		Time.timeScale = 0.00000001f;
        Game.instance.ac.Pause();
		popup.tc.localScale = Vector3.zero;
		bg.sc.color = new Color(0, 0, 0, 0);

        // weird landscape hack
		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = false;
	}

	public void Hide()
	{
		gc.SetActive(false);
		Time.timeScale = 1;
		Game.instance.ac.Play();
		pauseButton.isEnabled = true;
        ControllerCollider.disabled = true;

        if (MenuManager.orientation == ScreenOrientation.LandscapeLeft)
        {
            Screen.orientation = MenuManager.orientation;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
        }

        if (MenuManager.orientation == ScreenOrientation.Portrait)
        {
            Screen.orientation = MenuManager.orientation;
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = false;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Dividing deltaTime by timeScale undoes the slowdown, so the popup grows and the
        // background returns to its Awake colour at normal speed while paused.
        popup.tc.localScale = Vector3.Lerp(popup.tc.localScale, Vector3.one, Time.deltaTime / Time.timeScale * 10);
        bg.sc.color = Color.Lerp(bg.sc.color, bgColor, Time.deltaTime / Time.timeScale * 10);
	}
}
