using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MyButton : BaseClass {
	[HideInInspector]
	public Sprite normalState;
	public Sprite overState;
	[HideInInspector]
	public Color normalColor = Color.white;
	public Color overColor = Color.white;
	public bool isCheckBox;
	public GameObject check;
	public AudioSource click;
	public ButtonState[] states;
	public ActionInfo[] actions = new ActionInfo[1];
	public ButtonHandler buttonHandler;
	public BaseClass label;
	public BaseClass icon;
	
	public SfxType sfx;
	public SfxType sfx2;
	public float sfx2Delay;
	public bool onDown;
	public bool isEnabled = true;
	
	Vector3 startPos;
	
	[Serializable]
	public class ButtonState {
		public BaseClass target;
		public Vector3 overSize;
		public Vector3 overPosition;
	}
	
	[Serializable]
	public class ActionInfo {
		public Actions action;
		public string parameter;
		
		[HideInInspector]
		public bool ios = true;
		[HideInInspector]
		public bool android = true;
		[HideInInspector]
		public bool web = true;
	}
	
	public enum Actions {
		GOTO,
		PLAY,
		PAUSE,
		QUIT,
		RESUME,
		MESSAGE,
		MESSAGE_UPWARDS,
		RESTART,
		CONNECT_FB,
		DISCONNECT_FB,
		CONNECT_TW,
		DISCONNECT_TW,
		CONNECT_GP,
		DISCONNECT_GP,
		CONNECT_GC,
		DISCONNECT_GC,
		SET_LANG,
		SET_ANIMS,
		OPEN_POWERUPS,
		CLOSE_POWERUPS,
		SELECT_POWERUP,
		PURCHASE,
		DO_PLAY,
		DISABLE_ADS,
		SET_AVATAR,
		SET_COUNTRY,
		START_SYNC,
		SYNC_TAP,
		RESET_SYNC,
		CONFIRM_SYNC,
		TUTORIAL,
		RELOAD_AND_GOTO,
		BACK,
		SHARE_FB,
		SHARE_TW,
		SHOW_LEADERBOARDS,
		RESTORE_PURCHASES
	}
	
	public static Dictionary<Actions, MyButton> lookup = new Dictionary<Actions, MyButton>();
	
	void Awake() {
		normalState = sc.sprite;
		normalColor = sc.color;
		
		lookup[actions[0].action] = this;
		
		if(actions[0].action == Actions.SET_ANIMS) {
			check.SetActive(Settings.anims);
		}
	}
	
	void OnEnable() {
		OnMouseExit();
		
		CheckConnect();
		
		if(actions[0].action == Actions.SELECT_POWERUP) {
			int price = Settings.GetPrice((Game.PowerUp)Enum.Parse(typeof(Game.PowerUp), actions[0].parameter));
			
			if(User.coins >= price) {
				Color c = sc.color;
				c.a = 1;
				sc.color = c;
			} else {
				Color c = sc.color;
				c.a = 0.2f;
				sc.color = c;
			}
		}
	}
	
	public void CheckConnect() {
		if(actions[0].action == Actions.CONNECT_FB) {
			Vector3 p = tc.position;
			if(User.fbId != null && User.fbId != string.Empty) {
				p.x = 10000;
			} else {
				p.x = 0;
			}
			tc.position = p;
		}
		
		if(actions[0].action == Actions.DISCONNECT_FB) {
			Vector3 p = tc.position;
			if(User.fbId == null || User.fbId == string.Empty) {
				p.x = 10000;
			} else {
				p.x = 0;
			}
			tc.position = p;
		}
		
		if(actions[0].action == Actions.CONNECT_TW) {
			Vector3 p = tc.position;
			if(User.twitterId != null && User.twitterId != string.Empty) {
				p.x = 10000;
			} else {
				p.x = 0;
			}
			tc.position = p;
		}
		
		if(actions[0].action == Actions.DISCONNECT_TW) {
			Vector3 p = tc.position;
			if(User.twitterId == null || User.twitterId == string.Empty) {
				p.x = 10000;
			} else {
				p.x = 0;
			}
			tc.position = p;
		}
	}
	
	void OnMouseDown() {
		startPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		
		if(onDown && isEnabled) {
			for(int i = 0; i < actions.Length; i++) {
				bool onPlatform = false;
				
				if(actions[i].ios) {
			#if UNITY_IPHONE		
					onPlatform = true;
			#endif
				}
				
				if(actions[i].android) {
			#if UNITY_ANDROID
					onPlatform = true;
			#endif
				}
				
				if(actions[i].web) {
			#if UNITY_WEBPLAYER
					onPlatform = true;
			#endif
				}
				
				if(onPlatform) {
					if(buttonHandler != null) {
						if(buttonHandler.Handle(actions[i])) {
							continue;
						}
					}
					
					if(click != null) {
						click.Play();
					}
					
					if(sfx != SfxType.NONE) {
						SfxManager.Play(sfx);
					}
					
					if(sfx2 != SfxType.NONE) {
						SfxManager.Play(sfx2, sfx2Delay);
					}
					
					StartCoroutine(Execute(actions[i].action, actions[i].parameter));
				}
			}
		}
	}
	
	void OnMouseOver() {
		if(!isEnabled) return;
		
		if(overState != null) {
			sc.sprite = overState;
		}
		
		if(overColor != normalColor) {
			sc.color = overColor;
		}
		
		if(buttonHandler != null) {
			buttonHandler.HandleOver(actions[0]);
		}
		
		for(int i = 0; i < states.Length; i++) {
			states[i].target.tc.localPosition = states[i].overPosition;
		}
		
		over = true;
	}
	
	void OnMouseExit() {
		if(normalState != null) {
			sc.sprite = normalState;
		}
		
		if(overColor != normalColor) {
			sc.color = normalColor;
		}
		
		if(buttonHandler != null) {
			buttonHandler.HandleOut(actions[0]);
		}
		
		for(int i = 0; i < states.Length; i++) {
			states[i].target.tc.localPosition = Vector3.zero;
		}
		
		over = false;
	}
	
	bool over;
	
	void Update() {
		for(int i = 0; i < states.Length; i++) {
			states[i].target.tc.localScale = Vector3.Lerp(states[i].target.tc.localScale, over ? states[i].overSize : Vector3.one, Time.unscaledDeltaTime * 10);
		}
		
		if(!Input.GetMouseButton(0) && !Application.isEditor) {
			if(sc.sprite == overState && normalState != null) {
				sc.sprite = normalState;
			}
			
			if(sc.color == overColor && overColor != normalColor) {
				sc.color = normalColor;
			}
			for(int i = 0; i < states.Length; i++) {
				states[i].target.tc.localPosition = Vector3.zero;
			}
			
			over = false;
		}
	}
	
	void OnMouseUpAsButton() {
		if(!isEnabled) return;
		
		if(onDown) return;
		OnMouseExit();
		Vector3 endPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		if(Vector3.Distance(endPos, startPos) > 0.32f) return;
		
		if(isCheckBox) {
			check.SetActive(!check.activeSelf);
		}
		over = false;
		
		for(int i = 0; i < actions.Length; i++) {
			bool onPlatform = false;
			
			if(actions[i].ios) {
		#if UNITY_IPHONE
				onPlatform = true;
		#endif
			}
			
			if(actions[i].android) {
		#if UNITY_ANDROID
				onPlatform = true;
		#endif
			}
			
			if(actions[i].web) {
		#if UNITY_WEBPLAYER
				onPlatform = true;
		#endif
			}
			
			if(onPlatform) {
				if(buttonHandler != null) {
					if(buttonHandler.Handle(actions[i])) {
						continue;
					}
				}
				if(click != null) {
					click.Play();
				}
				
				if(sfx != SfxType.NONE) {
					SfxManager.Play(sfx);
				}
				
				if(sfx2 != SfxType.NONE) {
					SfxManager.Play(sfx2, sfx2Delay);
				}
				
				StartCoroutine(Execute(actions[i].action, actions[i].parameter));
			}
		}
	}
	
	IEnumerator Execute(Actions action, string param) {
		if(!onDown) {
		yield return 0;
		}
		if(action == Actions.GOTO) {
			MenuManager.instance.ShowScreen(param);
		}
		
		if(action == Actions.BACK) {
			MenuManager.instance.Back();
		}
		
		if(action == Actions.RELOAD_AND_GOTO) {
			Overlay.instance.Show();
			yield return new WaitForSeconds(0.5f);
			Overlay.instance.Hide();
			MenuManager.defaultScreen = param;
			MenuManager.instance.Reload();
		}
		
		if(action == Actions.PLAY) {
			MenuManager.instance.game.Play();
		}
		
		if(action == Actions.TUTORIAL) {
			for(int i = 0; i < DataManager.instance.songs.Count; i++) {
				if(DataManager.instance.songs[i].internalName == "Tutorial") {
					DataManager.instance.song = DataManager.instance.songs[i];
					MenuManager.instance.game.song = DataManager.instance.songs[i];
				}
			}
			
			MenuManager.instance.game.Play();
		}
		
		if(action == Actions.PAUSE) {
			isEnabled = false;
			Game.instance.pauseScreen.Show();
		}
		
		if(action == Actions.RESUME) {
			Game.instance.pauseScreen.Hide();
		}
		
		if(action == Actions.RESTART) {
			if(Game.instance.pauseScreen.gc.activeInHierarchy) {
				InterstitialManager.instance.Show("unityads");
			}
			Game.instance.pauseScreen.tc.position += new Vector3(1000, 1000, 1000);
			Time.timeScale = 1;
			Overlay.instance.Show();
			yield return new WaitForSeconds(0.5f);
			Overlay.instance.Hide();
			MenuManager.autoStart = true;
			MenuManager.instance.Reload();
		}
		
		if(action == Actions.QUIT) {
			Time.timeScale = 1;
			Overlay.instance.Show();
			yield return new WaitForSeconds(0.5f);
			Overlay.instance.Hide();
			MenuManager.instance.Reload();
		}
		
		if(action == Actions.MESSAGE) {
			string[] parts = param.Split(',');
			
			if(parts.Length > 1) {
				SendMessage(parts[0], parts[1]);
			} else {
				SendMessage(parts[0]);
			}
		}
		
		if(action == Actions.MESSAGE_UPWARDS) {
			string[] parts = param.Split(',');
			
			if(parts.Length > 1) {
				SendMessageUpwards(parts[0], parts[1]);
			} else {
				SendMessageUpwards(parts[0]);
			}
		}
		
		if(action == Actions.CONNECT_FB) {
			User.ConnectFB();
		}
		
		if(action == Actions.DISCONNECT_FB) {
			User.DisconnectFB();
		}
		
		if(action == Actions.CONNECT_TW) {
			User.ConnectTwitter();
		}
		
		if(action == Actions.DISCONNECT_TW) {
			User.DisconnectTwitter();
		}
		
		if(action == Actions.SET_LANG) {
			Settings.lang = param;
		}
		
		if(action == Actions.SET_COUNTRY) {
			User.country = param;
			User.Save();
			GameServicesWrapper.ReportAchievement("YOUR_ACHIEVEMENT_ID", 0);
		}
		
		if(action == Actions.SET_AVATAR) {
			User.avatar = param;
			User.Save((r, e) => {});
		}
		
		if(action == Actions.SET_ANIMS) {
			Settings.anims = check.activeSelf;
		}
		
		if(action == Actions.OPEN_POWERUPS) {
			SongLoadedScreen.instance.ShowPopup();
		}
		
		if(action == Actions.CLOSE_POWERUPS) {
			SongLoadedScreen.instance.HidePopup();
		}
		
		if(action == Actions.SELECT_POWERUP) {
			SongLoadedScreen.instance.Select(param);
		}
		
		if(action == Actions.DO_PLAY) {
			SongLoadedScreen.instance.Play();
		}
		
		if(action == Actions.PURCHASE) {
			if(	Application.isEditor) {
				MenuManager.HandleProduct(param, "EDITOR");
			} else {
				BillingWrapper.PurchaseProduct(param, (p, s, r) => {
					if(s) {
						MenuManager.HandleProduct(p, r);
					}
				});
			}
		}
		
		if(action == Actions.DISABLE_ADS) {
			if(	Application.isEditor) {
				MenuManager.HandleProduct(param, "EDITOR");
			} else {
				BillingWrapper.PurchaseProduct(param, (p, s, r) => {
					if(s) {
						MenuManager.HandleProduct(p, r);
					}
				});
			}
		}
		
		if(action == Actions.START_SYNC) {
			SyncScreen.instance.StartSync();
		}
		
		if(action == Actions.SYNC_TAP) {
			SyncScreen.instance.Tap();
		}
		
		if(action == Actions.RESET_SYNC) {
			SyncScreen.instance.ResetSync();
		}
		
		if(action == Actions.CONFIRM_SYNC) {
			SyncScreen.instance.Confirm(param.ToLower() == "true");
		}
		
		if(action == Actions.SHARE_FB) {
			ShareWrapper.instance.ShareFacebook();
		}
		
		if(action == Actions.SHARE_TW) {
			ShareWrapper.instance.ShareTwitter();
		}
		
		if(action == Actions.SHOW_LEADERBOARDS) {
			GameServicesWrapper.ShowLeaderboards();
		}
		
		if(action == Actions.RESTORE_PURCHASES) {
			BillingWrapper.Restore();
		}
	}
}
