/*
 * Static holder of the current player's profile. The static constructor loads every field from
 * ObscuredPrefs, then starts or refreshes a server session, initialises Facebook and subscribes to
 * Twitter events; calling the empty Require runs that constructor if it has not run yet. Server
 * replies flow through Update, which overwrites the fields, merges song licenses and achievements,
 * persists everything via StoreValues and increments updateCount. The Facebook and Twitter connect
 * and disconnect methods show the overlay, call the server and pass a successful reply to Update,
 * asking the player before switching to a different account.
 */
using UnityEngine;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

public class User {

	//==========================================
	//
	//  Public Member Variables
	//
	//==========================================

	public static int updateCount;
	public static string session;
	public static string name;
	public static string fbId;
	public static string twitterId;
	public static int coins;
	public static int id;
	public static System.DateTime adsDisabledDate;
	private static bool adsDisabledPermanently;
	public static int totalPoints;
	public static string avatar;
	public static string country;
	/// <summary>
	/// Ids of earned awards, persisted as one comma-joined pref. AwardsScreen greys out any award
	/// not in this list.
	/// </summary>
	public static List<string> achievements;



	//==========================================
	//
	//  Getters/Setters
	//
	//==========================================

	public static DataManager.Country countryObject {
		// Looks up the country whose code matches User.country, falls back to the entry with code
		// "++", and returns null if neither exists.
		get {
			for(int i = 0; i < DataManager.instance.countries.Length; i ++) {
				if(DataManager.instance.countries[i].code == User.country) {
					return DataManager.instance.countries[i];
				}
			}
			for(int i = 0; i < DataManager.instance.countries.Length; i ++) {
				if(DataManager.instance.countries[i].code == "++") {
					return DataManager.instance.countries[i];
				}
			}
			return null;
		}
	}

	/// <summary>
	/// True when ads are disabled permanently or when local time is at or before adsDisabledDate.
	/// The all-zero default converts to tick 0, so with that date ads stay enabled.
	/// </summary>
	public static bool adsDisabled {
		get {
			if(adsDisabledPermanently) return true;
			System.DateTime now = System.DateTime.Now;
			return now <= adsDisabledDate;
		}
	}



	//==========================================
	//
	//  Initialization
	//
	//==========================================

	static User() {
		// These values are overwritten by the prefs reads below, except that the achievements list
		// is created here. Avatar and country default to "1" and "us".
		session = null;
		name = string.Empty;
		fbId = null;
		twitterId = null;
		coins = 0;
		achievements = new List<string>();
		
		session = ObscuredPrefs.GetString("session", string.Empty);
		name = ObscuredPrefs.GetString("username", string.Empty);
		fbId = ObscuredPrefs.GetString("fb_id", string.Empty);
		twitterId = ObscuredPrefs.GetString("twitter_id", string.Empty);
		coins = ObscuredPrefs.GetInt("coins", 0);
		avatar = ObscuredPrefs.GetString("avatar", "1");
		country = ObscuredPrefs.GetString("country", "us");
		totalPoints = ObscuredPrefs.GetInt("total_points", 0);
		adsDisabledPermanently = ObscuredPrefs.GetInt("ads_disabled_permanently", 0) == 1;
		// RemoveEmptyEntries turns an empty pref into zero ids rather than a single empty id.
		string[] ach = ObscuredPrefs.GetString("achievements", string.Empty).Split(new char[] {','}, System.StringSplitOptions.RemoveEmptyEntries);
		for(int i = 0; i < ach.Length; i ++) {
			achievements.Add(ach[i]);
		}
		string ad = ObscuredPrefs.GetString("ads_disabled", "0000-00-00 00:00:00");
		adsDisabledDate = ConvertDate(ad);
		// StoreValues saves missing social ids as empty strings, so they are turned back into null
		// here.
		if(fbId == string.Empty) {
			fbId = null;
		}
		if(twitterId == string.Empty) {
			twitterId = null;
		}
		id = ObscuredPrefs.GetInt("id", 0);
		// With no stored session the server is asked to start one; otherwise the stored session is
		// refreshed. A reply, when one arrives, goes through Update, and a failure leaves the
		// prefs values in place.
		if(session == string.Empty) {
			Http.Request(Settings.server + "?action=start_session", delegate(Dictionary<string, object> result, string[] errors) {
				if(result != null) {
					Update(result);
				}
			}, 3, false, false, false);
		} else {
			Http.Request(Settings.server + "?action=update_session&session_id=" + session, delegate(Dictionary<string, object> result, string[] errors) {
				if(result != null) {
					Update(result);
				} else {
					Debug.Log("could not update session");
				}
			}, 3, false, false, false);
		}
		FB.Init(OnInitComplete, OnHideUnity);
		TwitterSNSAgent.OnUserLoggedIn += OnUserLoggedIn;
		TwitterSNSAgent.OnUserFailedToLogIn += OnUserFailedToLogIn;
		TwitterSNSAgent.OnUserLoggedOut += OnUserLoggedOut;
		TwitterSNSAgent.OnUserInfoArrived += OnUserInfoArrived;
		TwitterSNSAgent.OnFailedToGetUserInfo += OnFailedToGetUserInfo;
	}
	private static void OnInitComplete() {
		Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
	}
	private static void OnHideUnity(bool isGameShown) {
		Debug.Log("Is game showing? " + isGameShown);
	}



	//==========================================
	//
	//  Public Methods
	//
	//==========================================

	public static void Require() {}
	
	/// <summary>
	/// SetName and SetCoins change the local field, then call Save. Save sends name, avatar and
	/// country, and StoreValues writes the coin count to prefs.
	/// </summary>
	public static void SetName(string name, Http.HttpHandler handler) {
		User.name = name;
		Save(handler);
	}
	
	public static void SetCoins(int coins, Http.HttpHandler handler) {
		User.coins = coins;
		Save(handler);
	}
	
	/// <summary>
	/// Numeric fields arrive as strings and go through int.Parse, which throws on non-numeric text.
	/// songs and licenses are parallel lists: the license at index i belongs to the song named at
	/// index i, matched against DataManager songs by internalName.
	/// </summary>
	public static void Update(Dictionary<string, object> o) {
		session = o.Get<string>("session_id");
		name = o.Get<string>("username");
		coins = int.Parse(o.Get<string>("coins"));
		avatar = o.Get<string>("avatar");
		country = o.Get<string>("country");
		fbId = o.Get<string>("fb_id");
		twitterId = o.Get<string>("twitter_id");
		id = int.Parse(o.Get<string>("id"));
		totalPoints = int.Parse(o.Get<string>("total_points"));
		adsDisabledPermanently = o.Get<string>("ads_disabled_permanently") == "1";
		string d = o.Get<string>("ads_disabled");
		adsDisabledDate = ConvertDate(d);
		List<object> songs = o.Get<List<object>>("songs");
		List<object> licenses = o.Get<List<object>>("licenses");
		for(int i = 0; i < songs.Count; i ++) {
			for(int j = 0; j < DataManager.instance.songs.Count; j ++) {
				if(DataManager.instance.songs[j].internalName == songs[i].ToString()) {
					DataManager.instance.songs[j].license = licenses[i].ToString();
				}
			}
		}
		// Server achievements are merged in without duplicates, and ids held only locally are
		// kept.
		List<object> ach = o.Get<List<object>>("achievements");
		for(int i = 0; i < ach.Count; i ++) {
			if(!achievements.Contains(ach[i].ToString())) {
				achievements.Add(ach[i].ToString());
			}
		}
		StoreValues();
		updateCount ++;
	}
	
	/// <summary>
	/// Null social ids are written as empty strings, and achievements are joined with commas, so
	/// ["a", "b"] becomes "a,b".
	/// </summary>
	public static void StoreValues() {
		ObscuredPrefs.SetString("session", session);
		ObscuredPrefs.SetString("username", name);
		ObscuredPrefs.SetInt("coins", coins);
		ObscuredPrefs.SetInt("total_points", totalPoints);
		ObscuredPrefs.SetString("avatar", avatar);
		ObscuredPrefs.SetString("country", country);
		ObscuredPrefs.SetString("fb_id", fbId == null ? string.Empty : fbId);
		ObscuredPrefs.SetString("twitter_id", twitterId == null ? string.Empty : twitterId);
		ObscuredPrefs.SetInt("id", id);
		ObscuredPrefs.SetInt("ads_disabled_permanently", adsDisabledPermanently ? 1 : 0);
		string ach = string.Empty;
		for(int i = 0; i < achievements.Count; i ++) {
			if(i != 0) ach += ",";
			ach += achievements[i];
		}
		ObscuredPrefs.SetString("achievements", ach);
	}
	
	/// <summary>
	/// The login result arrives through OnUserInfoArrived or the failure handlers, which hide the
	/// overlay.
	/// </summary>
	public static void ConnectTwitter() {
		Overlay.instance.Show();
		TwitterSNS.Instance().Login();
	}
	private static void OnUserLoggedIn() {
		
	}
	private static void OnUserInfoArrived(TwitterUserInfo userInfo) {
		// The server is contacted only when the reported Twitter id differs from the stored one.
		if(userInfo.id != twitterId) {
			Http.Request(Settings.server + "?action=connect_tw&session_id=" + session + "&twitter_id=" + userInfo.id + "&screen_name=" + userInfo.screenName, delegate(Dictionary<string, object> res, string[] errors) {
				Overlay.instance.Hide();
				if(res != null) {
					// A reply carrying a different user id means the Twitter account is tied to
					// another player, so the switch must be confirmed first; declining keeps the
					// current profile unchanged.
					if(int.Parse(res.Get<string>("id")) != id) {
						DialogWrapper.Confirm("Switch accounts?", "This Twitter account is tied to another user account. Do you want to switch to that account?", delegate(bool b) {
							if(b) {
								Update(res);
								GameServicesWrapper.ReportAchievement("<twitter-achievement-id>", 0);
								if(SettingsScreen.instance != null) {
									SettingsScreen.instance.avatar.Load(User.avatar);
								}
							}
						});
					} else {
						Update(res);
						GameServicesWrapper.ReportAchievement("<twitter-achievement-id>", 0);
						if(SettingsScreen.instance != null) {
							SettingsScreen.instance.avatar.Load(User.avatar);
						}
					}
				} else {
					Debug.Log("could not update session");
				}
			});
		}
	}
	/// <summary>
	/// Both Twitter failure handlers hide the overlay and show the same alert.
	/// </summary>
	private static void OnFailedToGetUserInfo(string err) {
		Overlay.instance.Hide();
		DialogWrapper.Alert("Error", "Failed to connect Twitter");
	}
	private static void OnUserFailedToLogIn(string err) {
		Overlay.instance.Hide();
		DialogWrapper.Alert("Error", "Failed to connect Twitter");
	}
	private static void OnUserLoggedOut() {
		
	}
	
	/// <summary>
	/// Logs in, then reads user_id from the login response. If it is present, the flow fetches the
	/// name from /me, sends it to the server and handles the reply as the Twitter flow does. An
	/// empty id only hides the overlay.
	/// </summary>
	public static void ConnectFB() {
		Overlay.instance.Show();
		FB.Login("email", delegate(FBResult response) {
			Dictionary<string, object> args = (Dictionary<string, object>)MiniJSON.Json.Deserialize(response.Text);
			string id = args.Get<string>("user_id");
			if(!string.IsNullOrEmpty(id)) {
				FB.API("/me", Facebook.HttpMethod.GET, delegate(FBResult r) {
					Dictionary<string, object> o = (Dictionary<string, object>)MiniJSON.Json.Deserialize(r.Text);
					string firstName = o.Get<string>("first_name");
					string lastName = o.Get<string>("last_name");
					Http.Request(Settings.server + "?action=connect_fb&session_id=" + User.session + "&fb_id=" + id + "&first_name=" + firstName + "&last_name=" + lastName,
						delegate(Dictionary<string, object> res, string[] errors) {
						Overlay.instance.Hide();
						if(res != null) {
							// In the editor a different account is applied without asking.
							if(int.Parse(res.Get<string>("id")) != User.id && !Application.isEditor) {
								DialogWrapper.Confirm("Switch accounts?", "This Facebook account is tied to another user account. Do you want to switch to that account?", delegate(bool b) {
									if(b) {
										Update(res);
										if(SettingsScreen.instance != null) {
											SettingsScreen.instance.avatar.Load(User.avatar);
										}
										GameServicesWrapper.ReportAchievement("<facebook-achievement-id>", 0);
									}
								});
							} else {
								Update(res);
								if(SettingsScreen.instance != null) {
									SettingsScreen.instance.avatar.Load(User.avatar);
								}
								GameServicesWrapper.ReportAchievement("<facebook-achievement-id>", 0);
							}
						} else {
							Debug.Log("could not update session");
						}
					});
				});
			} else {
				Overlay.instance.Hide();
			}
		});
	}
	
	/// <summary>
	/// The request is asynchronous, so StoreValues runs at once and prefs change before any reply.
	/// The handler, if given, receives the reply and errors.
	/// </summary>
	public static void Save(Http.HttpHandler handler = null) {
		Http.Request(Settings.server + "?action=update_profile&session_id=" + session + "&username=" + WWW.EscapeURL(name) + "&avatar=" + WWW.EscapeURL(avatar) + "&country=" + country, delegate(Dictionary<string, object> res, string[] errors) {
			if(handler != null) {
				handler(res, errors);
			}
		});
		StoreValues();
	}
	
	/// <summary>
	/// If Facebook is not linked, disconnecting Twitter would leave no linked account, so the
	/// player confirms first and the method then re-enters with checkConnection false.
	/// </summary>
	public static void DisconnectTwitter(bool checkConnection = true) {
		if(checkConnection && string.IsNullOrEmpty(fbId)) {
			DialogWrapper.Confirm("Are you sure?", "If you have don't have a Facebook or Twitter account connected, it will be impossible to retrieve this account on a different device, or after uninstalling. Disconnect Twitter?", delegate(bool b) {
				if(b) {
					DisconnectTwitter(false);
				}
			});
			return;
		}
		Overlay.instance.Show();
		Http.Request(Settings.server + "?action=disconnect_tw&session_id=" + session, delegate(Dictionary<string, object> res, string[] errors) {
			Overlay.instance.Hide();
			if(res != null) {
				Update(res);
			} else {
				Debug.Log("could not update session");
			}
		});
		// Logout runs right after sending the request, without waiting for the reply.
		TwitterSNS.Instance().Logout();
	}
	
	/// <summary>
	/// Works like DisconnectTwitter, asking for confirmation when Twitter is not linked. Here the
	/// Facebook logout happens before the request.
	/// </summary>
	public static void DisconnectFB(bool checkConnection = true) {
		if(checkConnection && string.IsNullOrEmpty(twitterId)) {
			DialogWrapper.Confirm("Are you sure?", "If you have don't have a Facebook or Twitter account connected, it will be impossible to retrieve this account on a different device, or after uninstalling. Disconnect Facebook?", delegate(bool b) {
				if(b) {
					DisconnectFB(false);
				}
			});
			return;
		}
		FB.Logout();
		Overlay.instance.Show();
		Http.Request(Settings.server + "?action=disconnect_fb&session_id=" + User.session, delegate(Dictionary<string, object> res, string[] errors) {
			Overlay.instance.Hide();
			if(res != null) {
				Update(res);
			} else {
				Debug.Log("could not update session");
			}
		});
	}

	/// <summary>
	/// Reads a "year-month-day hour:minute:second" string as UTC and converts it to local time.
	/// Dashes and colons become spaces, and the six resulting numbers fill the DateTime. The
	/// all-zero string maps to tick 0 instead.
	/// </summary>
	public static System.DateTime ConvertDate(string s) {
		if(s == "0000-00-00 00:00:00") {
			return new System.DateTime(0L);
		}
		string[] t = s.Replace('-', ' ').Replace(':', ' ').Split(new char[] {' '});
		Debug.Log(s);
		Debug.Log(s.Replace('-', ' ').Replace(':', ' '));
		Debug.Log(t.Length);
		return new System.DateTime(int.Parse(t[0]), int.Parse(t[1]), int.Parse(t[2]), int.Parse(t[3]), int.Parse(t[4]), int.Parse(t[5]), System.DateTimeKind.Utc).ToLocalTime();
	}
}
