/*
 * Keeps one song's metadata, saved progress, license state and leaderboard. The constructor loads
 * scores and flags from ObscuredPrefs under keys ending in internalName, checks the license and
 * reads the decrypted info.txt from the song folder under Application.persistentDataPath.
 * GetSequenceData reads the sequence file for selectedDifficulty, which Sequencer decrypts.
 * UpdateScores fetches server scores, and only its newest request replaces the local lists.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class Song
{
	public enum Difficulty
	{
		EASY,
		HARD
	}

	public delegate void OnGetAudioClip(AudioClip clip);
	public delegate void ScoresHandler(Song song);

	////
	//// Public
	////

	public string internalName;
	public string displayName;
	public string hash;

	public bool downloaded;
	public bool downloading;
	public bool autoDownload;
	public float downloadPercentage;

	public bool markForDeletion;

	public float percentageEasy;
	public float percentageHard;

	public float percentageCompletedEasy;
	public float percentageCompletedHard;

	public int highscoreEasy;
	public int highscoreHard;

	public List<ScoreItem> scoresEasy = new List<ScoreItem>();
	public List<ScoreItem> scoresHard = new List<ScoreItem>();

	public Color color;

	public int difficultyEasy;
	public int difficultyHard;

	public int price;
	/// <summary>
	/// Cached license string; null means it has not been read from ObscuredPrefs yet.
	/// </summary>
	private string _license;
	public string license
	{
		get
		{
			if(_license == null)
			{
				_license = ObscuredPrefs.GetString("license_" + internalName, string.Empty);
			}

			return _license;
		}
		set
		{
			ObscuredPrefs.SetString("license_" + internalName, value);
			_license = value;

			// Clearing the cached result makes the next CheckLicense hash again against the new
			// value.
			licensed = null;
		}
	}

	public bool hasPlayed;
	public DateTime date;

	public float offset;

	/// <summary>
	/// Stays -1 until a score response supplies worst_easy and worst_hard.
	/// </summary>
	public int worstEasy = -1;
	public int worstHard = -1;

	public Difficulty selectedDifficulty;

	/// <summary>
	/// Cached CheckLicense result; null means it has not been computed.
	/// </summary>
	private bool? licensed;
	private int getCount;

	public Song(string internalName,
				string displayName,
				string hash,
				bool downloaded)
	{
		this.internalName = internalName;
		this.displayName = displayName;

		this.hash = hash;
		this.downloaded = downloaded;

		highscoreEasy = ObscuredPrefs.GetInt("highscore_easy_" + internalName, 0);
		highscoreHard = ObscuredPrefs.GetInt("highscore_hard_" + internalName, 0);
		percentageEasy = ObscuredPrefs.GetFloat("percentage_easy_" + internalName, 0);
		percentageHard = ObscuredPrefs.GetFloat("percentage_hard_" + internalName, 0);
		percentageCompletedEasy = ObscuredPrefs.GetFloat("percentage_completed_easy_" + internalName, 0);
		percentageCompletedHard = ObscuredPrefs.GetFloat("percentage_completed_hard_" + internalName, 0);
		hasPlayed = ObscuredPrefs.GetInt("played_" + internalName, 0) == 1;
		_license = ObscuredPrefs.GetString("license_" + internalName, string.Empty);

		// The result is cached with the current User.id and only recomputed after license is set
		// again.
		CheckLicense();
		GetInfo();
	}

	/// <summary>
	/// A song is new only when unlicensed, unplayed and dated within the last three days. Without a
	/// date line, date stays DateTime.MinValue and the song is never new.
	/// </summary>
	public bool IsNew
	{
		get
		{
			if(!string.IsNullOrEmpty(license))
			{
				return false;
			}
			else if(hasPlayed)
			{
				return false;
			}
			else if(date < DateTime.UtcNow.AddDays(-3))
			{
				return false;
			}
			
			return true;
		}
	}

	public bool IsAvailable
	{
		get
		{
			// Free songs skip the hash check.
			return price == 0 || CheckLicense();
		}
	}

	public bool CheckLicense()
	{
		if(licensed != null)
		{
			return (bool)licensed;
		}

		// An empty license fails without caching, so a later call computes again.
		if(license == string.Empty)
		{
			return false;
		}

		// The expected license is the lowercase hex MD5 of the ASCII user id, internal name and a
		// constant string, and the stored value must match it exactly.
		string data = User.id + internalName + "LICENSE_SALT_PLACEHOLDER";
		byte[] bytes = Encoding.ASCII.GetBytes(data);
		byte[] hash = MD5.Create().ComputeHash(bytes);
		string s = System.BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
		licensed = (license == s);
		return (bool)licensed;
	}

	/// <summary>
	/// Each line is key=value with a case-insensitive key; unknown keys log a warning and
	/// autodownload is ignored.
	/// </summary>
	public void GetInfo()
	{
		if(File.Exists(Application.persistentDataPath + "/Songs/" + internalName + "/info.txt"))
		{
			string data;

			try
			{
				data = File.ReadAllText(Application.persistentDataPath + "/Songs/" + internalName + "/info.txt").Replace("\r", string.Empty);
				data = Encryption.Decrypt(data);

				string[] lines = data.Split('\n');
				for(int i = 0; i < lines.Length; i++)
				{
					string[] parts = lines[i].Split('=');
					switch(parts[0].ToLower())
					{
						case "coins": int.TryParse(parts[1], out price); break;
						case "easy": int.TryParse(parts[1], out difficultyEasy); break;
						case "hard": int.TryParse(parts[1], out difficultyHard); break;
						case "title": displayName = parts[1]; break;
						// Color is r,g,b from 0 to 255, so 255,128,0 gives (1, 0.502, 0).
						case "color":
							string[] rgb = parts[1].Split(',');
							color = new Color((int.Parse(rgb[0]) / 255f),
												(int.Parse(rgb[1]) / 255f),
												(int.Parse(rgb[2]) / 255f));
							break;
						case "date":
							string[] date = parts[1].Split('/');
							// The date is month/day/year at midnight.
							this.date = new DateTime(int.Parse(date[2]), int.Parse(date[0]), int.Parse(date[1]), 0, 0, 0);
							break;
						case "offset": offset = (float)(double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)); break;
						case "autodownload": break; // do nothing
						default: Debug.LogWarning(parts[0] + " not implemented (" + (parts.Length > 1 ? parts[1] : string.Empty) + ")"); break;
					}
				}
			}
			catch(Exception e)
			{
				// A parse error stops reading later lines but keeps the values already set.
				Debug.Log(e);
			}

			if(displayName == string.Empty)
			{
				displayName = internalName;
			}
		}
	}

	public void GetAudioClip(OnGetAudioClip handler)
	{
		DataManager.instance.StartCoroutine(DataManager.instance.CoGetAudioClip(this, handler));
	}

	/// <summary>
	/// Reads "&lt;internalName&gt; - Easy.ditto" or "- Hard.ditto" in the song folder;
	/// File.ReadAllText throws if it is missing. The two warnings log whether the folder and the
	/// file exist.
	/// </summary>
	public string GetSequenceData()
	{
		Debug.LogWarning(Directory.Exists(Application.persistentDataPath + "/Songs/" + internalName + "/"));
		Debug.LogWarning(File.Exists(Application.persistentDataPath + "/Songs/" + internalName + "/" + internalName + " - " + (selectedDifficulty == Difficulty.EASY ? "Easy" : "Hard") + ".ditto"));

		return File.ReadAllText(Application.persistentDataPath + "/Songs/" + internalName + "/" + internalName + " - " + (selectedDifficulty == Difficulty.EASY ? "Easy" : "Hard") + ".ditto");
	}

	public void UpdateScores(bool force, ScoresHandler handler = null)
	{
		// The callback compares this captured number with the field, so older responses skip the
		// update but still call handler.
		this.getCount++;
		int getCount = this.getCount;

		Http.Request(
			Settings.server + "?action=get_scores&session_id=" + User.session + "&song=" + internalName.Replace(" ", "%20"),
			(result, errors) =>
			{
				if(getCount != this.getCount)
				{
					if(handler != null)
					{
						handler(this);
					}
					
					return;
				}

				// A null result keeps the previous scores but still calls handler.
				if(result != null)
				{
					scoresEasy.Clear();
					List<object> easyScores = result.Get<List<object>>("easy");
					for(int i = 0; i < easyScores.Count; i++)
					{
						Dictionary<string, object> item = (Dictionary<string, object>)easyScores[i];
						ScoreItem score = new ScoreItem(
							int.Parse(item.Get<string>("score")),
							int.Parse(item.Get<string>("user_id")),
							item.Get<string>("username"),
							item.Get<string>("avatar"),
							item.Get<string>("country"));
						// The current user's listed entry overwrites the local high score, even
						// when lower.
						if(score.userId == User.id)
						{
							highscoreEasy = score.score;
						}
						scoresEasy.Add(score);
					}

					scoresHard.Clear();
					List<object> hardScores = result.Get<List<object>>("hard");
					for(int i = 0; i < hardScores.Count; i++)
					{
						Dictionary<string, object> item = (Dictionary<string, object>)hardScores[i];
						ScoreItem score = new ScoreItem(
							int.Parse(item.Get<string>("score")),
							int.Parse(item.Get<string>("user_id")),
							item.Get<string>("username"),
							item.Get<string>("avatar"),
							item.Get<string>("country"));
						if(score.userId == User.id)
						{
							highscoreHard = score.score;
						}
						scoresHard.Add(score);
					}

					worstEasy = int.Parse(result.Get<string>("worst_easy"));
					worstHard = int.Parse(result.Get<string>("worst_hard"));
				}

				if(handler != null)
				{
					handler(this);
				}
			},
			3,
			force,
			false,
			false);
	}
}
