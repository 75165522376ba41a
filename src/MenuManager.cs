using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows one MenuScreen at a time and keeps the way back through the screens shown.
/// </summary>
public class MenuManager : BaseClass {

	//==========================================
	//
	//  Public Member Variables
	//
	//==========================================

	public static MenuManager instance;
	// The orientation the menus were in; the round locks it while it runs.
	public static ScreenOrientation orientation = ScreenOrientation.Portrait;
	// Shown when the scene loads; RELOAD_AND_GOTO sets it for the next load only.
	public static string defaultScreen = "Home";
	// Set by RESTART, so the round starts again at once after the reload.
	public static bool autoStart;
	// The control that holds the pointer; the scrollers ignore drags while it is set.
	public static BaseClass handling;
	// Frame time not slowed by Time.timeScale, for animations that run while paused.
	public static float deltaTime;

	public Game game;
	public Sprite[] avatars;
	public MenuScreen[] screens;

	static bool servicesStarted;
	MenuScreen current;
	List<MenuScreen> history = new List<MenuScreen>();



	//==========================================
	//
	//  Initialization and Clean-up
	//
	//==========================================

	void Awake() {
		instance = this;
		UpdateOrientation();

		// Each Init adds event handlers, so they run once per launch, not on every reload.
		if(!servicesStarted) {
			servicesStarted = true;
			BillingWrapper.Init();
			GameServicesWrapper.Init();
		}

		for(int i = 0; i < screens.Length; i ++) {
			screens[i].Init();
		}
	}

	void Start() {
		if(autoStart) {
			autoStart = false;
			game.Play();
		} else {
			ShowScreen(defaultScreen);
		}
		defaultScreen = "Home";
	}

	void Update() {
		deltaTime = Time.unscaledDeltaTime;
		if(!game.gc.activeSelf) {
			UpdateOrientation();
		}
	}

	void UpdateOrientation() {
		orientation = Screen.width > Screen.height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
	}



	//==========================================
	//
	//  Public Methods
	//
	//==========================================

	public void ShowScreen(string name) {
		for(int i = 0; i < screens.Length; i ++) {
			if(screens[i].name == name) {
				// Going to a screen already on the way back cuts the way back to it.
				int index = history.IndexOf(screens[i]);
				if(index >= 0) {
					history.RemoveRange(index, history.Count - index);
				}
				history.Add(screens[i]);
				Show(screens[i]);
				return;
			}
		}
		Debug.LogError("No screen named " + name);
	}

	/// <summary>
	/// Shows the screen before the current one; after Hide, the screen the round was started from.
	/// </summary>
	public void Back() {
		if(current != null && history.Count > 1) {
			history.RemoveAt(history.Count - 1);
		}
		if(history.Count > 0) {
			Show(history[history.Count - 1]);
		}
	}

	public void Hide() {
		if(current != null) {
			current.Exit();
			current = null;
		}
	}

	public void Reload() {
		Application.LoadLevel(Application.loadedLevel);
	}

	public static void HandleProduct(string productId, string receipt) {
		Http.Request(Settings.server + "?action=purchase&session_id=" + User.session + "&product=" + productId + "&receipt=" + WWW.EscapeURL(receipt),
		             delegate(Dictionary<string, object> result, string[] errors) {
			if(result != null) {
				User.Update(result);
			} else {
				DialogWrapper.Alert("Error", Settings.Translate(errors[0]));
			}
		});
	}

	public IEnumerator CoShowAward(string code, float delay) {
		yield return new WaitForSeconds(delay);
		AwardPopup.instance.Show(code, true);
	}

	void Show(MenuScreen screen) {
		if(current != null) {
			current.Exit();
		}
		current = screen;
		screen.Show();
	}
}
