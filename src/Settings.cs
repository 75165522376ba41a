/*
 * Static store of player settings and fixed game values. The audio and display offsets load lazily
 * from ObscuredPrefs on first read. Sound, music, language and the animation flag load in static
 * field initializers. Every setter writes its value back to ObscuredPrefs, and the sound and music
 * setters also push the volume to the SfxManager and MusicManager instances, so those instances
 * must exist before either is assigned.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class Settings {
	/// <summary>
	/// Stays null until the first read, which fills it from prefs or from the 0.2 default. The
	/// setter persists the value and refreshes the cache in one step.
	/// </summary>
	private static float? _audioOffset;
	public static float audioOffsetDefault = 0.2f;
	public static float audioOffset {
		get {
			if(!_audioOffset.HasValue) {
				_audioOffset = ObscuredPrefs.GetFloat("audio_offset", audioOffsetDefault);
			}
			return _audioOffset.Value;
		}
		set {
			ObscuredPrefs.SetFloat("audio_offset", value);
			_audioOffset = value;
		}
	}
	private static float? _displayOffset;
	public static float displayOffsetDefault = 0;
	public static float displayOffset {
		get {
			if(!_displayOffset.HasValue) {
				_displayOffset = ObscuredPrefs.GetFloat("display_offset", displayOffsetDefault);
			}
			return _displayOffset.Value;
		}
		set {
			ObscuredPrefs.SetFloat("display_offset", value);
			_displayOffset = value;
		}
	}
	public static ObscuredFloat noteWindowMin = 0.036f;
	public static ObscuredFloat noteWindowMax = 0.35f;
	public static ObscuredInt noteTiers = 6;
	public static ObscuredFloat checkpointWindow = 0.036f;
	public static string Translate(string str) {
		if(str.StartsWith("bad_word_", System.StringComparison.Ordinal)) {
			// A key such as "bad_word_x" splits on '_' into "bad", "word" and "x", so index 2
			// holds the word.
			return "You can't use the word [" + str.Split(new char[] {'_'})[2] + "]";
		} else {
			switch(str) {
				case "username_taken": return "This username is taken.";
				case "session_error": return "Session error.";
			}
		}
		// Any key not handled above yields an empty string.
		return string.Empty;
	}
	
	private static float _sound = ObscuredPrefs.GetFloat("sound", 1);
	public static float sound {
		get {
			return _sound;
		}
		set {
			// Prefs are written only when the value changes, but the volume is applied on every
			// assignment. SfxManager.Start relies on this by assigning each value to itself.
			if(_sound != value) {
				_sound = value;
				ObscuredPrefs.SetFloat("sound", _sound);
			}
			SfxManager.instance.SetVolume(value);
		}
	}
	private static float _music = ObscuredPrefs.GetFloat("music", 1);
	public static float music {
		get {
			return _music;
		}
		set {
			if(_music != value) {
				_music = value;
				ObscuredPrefs.SetFloat("music", _music);
			}
			MusicManager.instance.SetVolume(value);
		}
	}
	
	/// <summary>
	/// Maps the device language to a two-letter code, and any language not listed falls back to
	/// "en". The result is the default when no "lang" pref exists.
	/// </summary>
	public static string GetLang() {
		switch(Application.systemLanguage) {
			case SystemLanguage.Spanish: return "es";
			case SystemLanguage.French: return "fr";
			case SystemLanguage.German: return "de";
			case SystemLanguage.Italian: return "it";
			case SystemLanguage.Chinese: return "zh";
			case SystemLanguage.Korean: return "ko";
			case SystemLanguage.Japanese: return "ja";
		}
		return "en";
	}
	
	private static string _lang = ObscuredPrefs.GetString("lang", GetLang());
	public static string lang {
		get {
			return _lang;
		}
		set {
			if(_lang != value) {
				_lang = value;
				ObscuredPrefs.SetString("lang", value);
			}
		}
	}
	
	public static string server = "https://data.example/interface/";
	public static string leaderboard = "YOUR_LEADERBOARD_ID";
	
	private static bool _anims = ObscuredPrefs.GetInt("anims", 1) == 1;
	public static bool anims {
		get {
			return _anims;
		}
		set {
			if(_anims != value) {
				_anims = value;
				ObscuredPrefs.SetInt("anims", value ? 1 : 0);
			}
		}
	}

	/// <summary>
	/// Coin price per power-up; any power-up not listed costs 0.
	/// </summary>
	public static int GetPrice(Game.PowerUp powerUp) {
		switch(powerUp) {
			case Game.PowerUp.LIFE: return 30;
			case Game.PowerUp.REDEEMER: return 45;
			case Game.PowerUp.ENDLESS_COMBO: return 55;
			case Game.PowerUp.ENHANCEMENT: return 70;
			case Game.PowerUp.IMMUNITY: return 85;
		}
		return 0;
	}
}
