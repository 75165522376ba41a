/*
 * Keeps the app's song catalogue and award definitions as a single object that survives scene
 * loads. On the first launch, Awake unpacks the songs bundled in the package. It then reads each
 * local song folder, refreshes scores, fetches the default audio and display offsets, and starts a
 * polling loop. Every ten minutes, outside a running game, the loop asks the server for the song
 * list. UpdateData merges that list into songs and deletes local folders for songs the server no
 * longer lists. It then starts UpdateSongs, which downloads missing or changed songs through a
 * fresh temporary folder and retries until every auto-download song is present. The downloading
 * flag keeps only one UpdateSongs running at a time.
 */
using UnityEngine;
using System.Collections;
using Ionic.Zip;
using System.IO;
using System.Collections.Generic;
using System;

public class DataManager : BaseClass {
	[Serializable]
	public class Country {
		public string name;
		public string code;
		public Sprite flag;
	}
	
	/// <summary>
	/// The first instance wins; any later DataManager destroys its own gc in Awake.
	/// </summary>
	public static DataManager instance;
	/// <summary>
	/// ReadFiles replaces this list in Awake, and UpdateData adds, updates and removes entries
	/// afterwards.
	/// </summary>
	public List<Song> songs;
	public Song song;
	public Dictionary<string, AwardData> awardLookup = new Dictionary<string, AwardData>();
	public Dictionary<string, AwardCategory> awardCategories = new Dictionary<string, AwardCategory>();
	public Country[] countries;
	public Sprite[] awards;

	/// <summary>
	/// Holds one award per line as id;name;description;category. "%3B" stands for a literal
	/// semicolon in any field, and "%0A" stands for a newline in the description and category.
	/// </summary>
	public string awardData;

	/// <summary>
	/// Set only by UpdateSongs while it runs; StartDownload checks it so a second download loop
	/// never starts.
	/// </summary>
	public bool downloading;

	[Serializable]
	public class AwardData {
		public string id;
		public string name;
		public string description;
		public string category;
		
		/// <summary>
		/// Needs at least four fields, or indexing throws. Splitting happens before decoding, so
		/// encoded semicolons never break a field. For example, "a1;First;Play%3B win;Basics" gives
		/// id "a1", name "First", description "Play; win" and category "Basics".
		/// </summary>
		public AwardData(string input)
		{
			string[] s = input.Split(';');
			id = s[0].Replace("%3B",";").Trim();
			name = s[1].Replace("%3B",";").Trim();
			description = s[2].Replace("%3B",";").Replace("%0A","\n").Trim();
			category = s[3].Replace("%3B",";").Replace("%0A","\n").Trim();

		}
	}

	public class AwardCategory {
		public string name;
		public List<AwardData> awards = new List<AwardData>();

		public AwardCategory(string name)
		{
			this.name = name;
		}
	}

	/// <summary>
	/// Returns the entry whose code matches exactly. Otherwise it returns the "++" entry seen
	/// during the scan, or null when neither exists.
	/// </summary>
	public Country GetCountry(string code)
	{
		Country worldCountry = null; 
		for(int i=0; i < countries.Length; i++)
		{
			if(countries[i].code == code)
			{
				return countries[i];
			}
			if(countries[i].code == "++")
			{
				worldCountry = countries[i];
			}
		}
		return worldCountry;
	}
	
	void Awake()
	{
		if(instance != null)
		{
			Destroy(gc);
			return;
		}

		// The "++" entry is compared as "zzzzz", so it sorts after ordinary country names.
		Array.Sort(countries, delegate(Country a, Country b) {
			string an = a.name;
			string bn = b.name;
			if(a.code == "++")
			{
				an = "zzzzz";
			}
			if(b.code == "++")
			{
				bn = "zzzzz";
			}
			return an.CompareTo(bn);
		});

		instance = this;

		// Stripping "\r" lets CRLF text split like LF text. Every resulting line, including an
		// empty trailing one, is parsed, and Add throws on a repeated id.
		string[] awardLines = awardData.Replace("\r", string.Empty).Split('\n');
		for(int i=0; i < awardLines.Length; i++)
		{
			AwardData data = new AwardData(awardLines[i]);
			awardLookup.Add(data.id, data);

			if(!awardCategories.ContainsKey(data.category))
			{
				awardCategories.Add(data.category, new AwardCategory(data.category));
			}
			awardCategories[data.category].awards.Add(data);
		}

		DontDestroyOnLoad(gc);
		// The flag defaults to 1, so the bundled songs are extracted once and then the flag is
		// cleared. ReadFiles below depends on the Songs folder this creates.
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("move_files", 1) == 1)
		{
			MoveFilesAndroid();
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("move_files",0);
		}
		ReadFiles();

		for(int i=0; i < songs.Count; i++)
		{
			songs[i].UpdateScores(false);
		}

		StartCoroutine(GetSongs());

		string platform = "ios";
		string device = SystemInfo.deviceModel;

		platform = "android";
		AndroidJavaClass clazz = new AndroidJavaClass("android.os.Build");
		// The device string is the build manufacturer and model joined by a space; editor runs
		// report "editor" as the platform.
		device = clazz.GetStatic<string>("MANUFACTURER") + " " + clazz.GetStatic<string>("MODEL");
		if(Application.isEditor)
		{
			platform = "editor";
		}

		// Cached offsets load before the request, so they still apply when the request fails or
		// returns null.
		Settings.audioOffsetDefault = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat("default_audio_offset", Settings.audioOffsetDefault);
		Settings.displayOffsetDefault = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat("default_display_offset", Settings.displayOffsetDefault);

			Http.Request("https://data.rhythmsync.example/interface/?action=get_sync&platform="+platform+"&device="+WWW.EscapeURL(device),
			             delegate(Dictionary<string, object> result, string[] errors) {
			                                    if(result == null)
							                    {
								                    return;
								                }
			
							                    if(!string.IsNullOrEmpty(result.Get<string>("audio_offset")))
							                    {
			
								                    // Parsed with the invariant culture, so the server's
								                    // "." decimal point works under any device locale.
								                    float val = float.Parse(result.Get<string>("audio_offset"), System.Globalization.CultureInfo.InvariantCulture);
			                                        Debug.LogError("setting sync " + val);
			
								                    // The value -1000 means the server has no offset,
								                    // and the current default is kept.
								                    if(val != -1000)
								                    {
								                        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetFloat("default_audio_offset", val);
								                        Settings.audioOffsetDefault = val;
								                    }
			
								                }

			                                    if(!string.IsNullOrEmpty(result.Get<string>("display_offset")))
			                                    {
			
								                    float val = float.Parse(result.Get<string>("display_offset"), System.Globalization.CultureInfo.InvariantCulture);
													Debug.LogError("setting sync " + val);
			                                        
			                                        if(val != -1000)
			                                        {
			                                            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetFloat("default_display_offset", val);
			                                            Settings.displayOffsetDefault = val;
			                                        }
			                                    
			                                    }
			
			                }
			
			             , 1, false);
	}
	
	/// <summary>
	/// Runs for the life of the object. It waits frame by frame while a game is started and not
	/// over, requests the list, and then sleeps 600 seconds whether or not the request succeeded.
	/// </summary>
	IEnumerator GetSongs()
	{
		while(true)
		{
			while(Game.instance != null && (Game.instance.started && !Game.instance.gameOver)) //don't do anything while a game is running
			{
				yield return 0;
			}
			
			Http.Request(Settings.server + "?action=get_songs&session_id="+User.session,
						 delegate(Dictionary<string, object> result, string[] errors) {
			           		 if(result != null)
				     		 {
			         			UpdateData(result);
			  		         }
			             }
			   			, 3, true);
			yield return new WaitForSeconds(600);
		}
	}

	/// <summary>
	/// Works as mark and sweep. Every song is marked, the server list unmarks the songs it names,
	/// and the songs still marked are deleted.
	/// </summary>
	public void UpdateData(Dictionary<string, object> o)
	{
		List<object> songList = o.Get<List<object>>("songs");

		for(int i=0; i < songs.Count; i++)
		{
			songs[i].markForDeletion = true;
		}

		for(int i=0; i < songList.Count; i++)
		{
			Dictionary<string, object> data = (Dictionary<string, object>)songList[i];

			string internalName = data.Get<string>("name");
			string hash = data.Get<string>("hash");
			bool autoDownload = data.Get<bool>("auto");
			string title = data.Get<string>("title");
			string license = data.Get<string>("license");
			// Names with path separators, "." or "..", or invalid file name characters are
			// skipped, which keeps the folder paths built from them inside Songs.
			if(!IsValidSongName(internalName))
			{
				continue;
			}
			bool found = false;
			for(int j=0; j < songs.Count; j++)
			{
				if(songs[j].internalName == internalName)
				{
					found = true;
					songs[j].markForDeletion = false;
					songs[j].displayName = title;
					songs[j].autoDownload = autoDownload;
					songs[j].license = license;
					// A changed hash forces a new download even if the server sent auto as false.
					if(songs[j].hash != hash)
					{
						songs[j].hash = hash;
						songs[j].autoDownload = true;
						songs[j].downloaded = false;
					}
					break;
				}
			}

			if(!found)
			{
				// New songs start as not downloaded, so UpdateSongs fetches them only if
				// autoDownload is set.
				Song s = new Song(internalName, internalName, hash, false);
				s.displayName = title;
				s.autoDownload = autoDownload;
				s.license = license;

				songs.Add(s);
			}
		}

		for(int i=0; i < songs.Count; i++)
		{
			if(songs[i].markForDeletion)
			{

				// The song loaded in the current game is kept even when the server no longer lists
				// it.
				if(Game.instance != null && songs[i] == Game.instance.song)
				{
					//the current song can't be deleted; it is kept until it is downloaded again after syncing.
				}
				else
				{
					Debug.LogWarning(Application.persistentDataPath + "/Songs/" + songs[i].internalName + " " + Directory.Exists(Application.persistentDataPath + "/Songs/" + songs[i].internalName));
					// A song that was listed but never downloaded has no folder to delete.
					if(Directory.Exists(Application.persistentDataPath + "/Songs/" + songs[i].internalName))
					{
						Directory.Delete(Application.persistentDataPath + "/Songs/" + songs[i].internalName, true);
					}
					Debug.LogWarning(Application.persistentDataPath + "/Songs/" + songs[i].internalName + " " + Directory.Exists(Application.persistentDataPath + "/Songs/" + songs[i].internalName));
					songs.RemoveAt(i);
					// The index steps back after RemoveAt, so the song that moved into slot i is
					// still checked.
					i--;
				}

			}
		}

		StartDownload();
	}

	/// <summary>
	/// Accepts only a single plain file name segment; "../x", "a/b" and "." are all rejected.
	/// </summary>
	private static bool IsValidSongName(string name)
	{
		return !string.IsNullOrEmpty(name) && name != "." && name != ".."
			&& name.IndexOf('/') < 0 && name.IndexOf('\\') < 0
			&& name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
	}

	private static bool IsInsideFolder(string baseDir, string path)
	{
		// The trailing separator stops a sibling from passing the prefix test. With base
		// ".../Temp1", the path ".../Temp10/x" fails because it does not start with ".../Temp1/".
		string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
	}

	public void StartDownload()
	{
		if(!downloading)
		{
			StartCoroutine(UpdateSongs());
		}
	}
		
	IEnumerator UpdateSongs()
	{
		downloading = true;

		bool allGood = true;
		// The previous run's folder is deleted, and the counter is raised before the new folder is
		// created. Each run therefore extracts into a folder name not used by the one before.
		string tempDir = Application.persistentDataPath + "/Temp" + CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("tempdir", 0)+"/";
		if(Directory.Exists(tempDir))
		{
			Directory.Delete(tempDir, true);
			yield return new WaitForSeconds(0.5f);
		}

		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("tempdir", CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("tempdir",0) + 1);
		tempDir = Application.persistentDataPath + "/Temp" + CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("tempdir", 0)+"/";

		Directory.CreateDirectory(tempDir);
		
		for(int i=0; i < songs.Count; i++)
		{
			
			if(!songs[i].downloaded && songs[i].autoDownload)
			{
				songs[i].downloading = true;
				
				// Downloads pause while a game is started, so network and disk work never overlap
				// gameplay.
				while(Game.instance != null && Game.instance.started)
				{
					yield return 0;
				}
				Debug.Log(Settings.server + "../songs/" + songs[i].internalName.Replace(" ", "%20")+".zip");
				WWW www = new WWW(Settings.server + "../songs/" + songs[i].internalName.Replace(" ", "%20")+".zip");

				www.threadPriority = ThreadPriority.Low;
				
				while(!www.isDone)
				{
					// Progress is stored as a percentage with two decimals; 0.123456 becomes
					// 12.35.
					songs[i].downloadPercentage = Mathf.Round(www.progress*100*100)/100;
					yield return 0;
				}
				
				// On error, downloaded stays false, so the check after the loop schedules a retry.
				if(!string.IsNullOrEmpty(www.error))
				{
					songs[i].downloadPercentage = 0;
					allGood = false;
					songs[i].downloading = false;
				}
				else
				{
					if(File.Exists(tempDir + songs[i].internalName+".zip"))
					{
						File.Delete(tempDir + songs[i].internalName+".zip");
					}

					// The single-frame yields spread the write, read and extract steps across
					// frames.
					yield return 0;
					File.WriteAllBytes(tempDir + songs[i].internalName+".zip", www.bytes);
					yield return 0;
					ZipFile zip = Ionic.Zip.ZipFile.Read(tempDir + songs[i].internalName+".zip");

					yield return 0;
					foreach(ZipEntry entry in zip)
					{
						// Entries whose combined path resolves outside tempDir are not extracted.
						if(!IsInsideFolder(tempDir, Path.Combine(tempDir, entry.FileName)))
						{
							continue;
						}
						entry.Extract(tempDir);
					}
					zip.Dispose();

					yield return 0;
					if(Directory.Exists(Application.persistentDataPath + "/Songs/" + songs[i].internalName))
					{
						Directory.Delete(Application.persistentDataPath + "/Songs/" + songs[i].internalName,true);
					}
					// The archive must contain a top-level folder named exactly like internalName,
					// because that folder is moved into Songs.
					Directory.Move(tempDir + songs[i].internalName, Application.persistentDataPath + "/Songs/" + songs[i].internalName);
					
					songs[i].downloaded = true;


						songs[i].GetInfo();

					File.Delete(tempDir + songs[i].internalName+".zip");
					songs[i].downloading = false;
					
				}
			}
		}
		
		for(int i=0; i < songs.Count; i++)
		{
			if(!songs[i].downloaded && songs[i].autoDownload)
			{
				allGood = false;
			}
		}

		Directory.Delete (tempDir, true); //just to make sure next time it's already gone
		
		downloading = false;
		
		// Any failure, or any auto song still missing, restarts the whole pass one second later.
		if(!allGood) //try to redownload after 1 second
		{
			yield return new WaitForSeconds(1f); //don't spam but don't leave much time between attempts, either
			StartDownload();
		}
	}

	
	/// <summary>
	/// Application.dataPath is read as a zip archive. Its "assets/Songs/" entries are extracted
	/// under persistentDataPath/assets, replace any existing Songs folder, and the leftover assets
	/// folder is removed.
	/// </summary>
	void MoveFilesAndroid()
	{
		string apkPath = Application.dataPath;
		ZipFile file = ZipFile.Read(apkPath);
		foreach(ZipEntry e in file)
		{
			if(e.FileName.IndexOf("assets/Songs/") == 0)
			{
				e.Extract(Application.persistentDataPath, ExtractExistingFileAction.OverwriteSilently);
			}
		}
		file.Dispose();
		if(Directory.Exists(Application.persistentDataPath + "/Songs"))
		{
			Directory.Delete(Application.persistentDataPath + "/Songs", true);
		}
		
		Directory.Move(Application.persistentDataPath + "/assets/Songs", Application.persistentDataPath + "/Songs");
		Directory.Delete(Application.persistentDataPath + "/assets", true);
	}
	
	/// <summary>
	/// Replaces the Songs folder with a recursive copy of the one under streaming assets.
	/// </summary>
	void MoveFiles()
	{
		if(Directory.Exists(Application.persistentDataPath + "/Songs"))
		{
			Directory.Delete(Application.persistentDataPath + "/Songs", true);
		}
		Extensions.DirectoryCopy(Application.streamingAssetsPath + "/Songs", Application.persistentDataPath + "/Songs", true);
	}
	
	/// <summary>
	/// Each subfolder of Songs becomes one downloaded song named after the folder. The first line
	/// of its hash.txt is read, so a folder without that file throws here.
	/// </summary>
	void ReadFiles()
	{
		DirectoryInfo songsFolder = new DirectoryInfo(Application.persistentDataPath + "/Songs");
		DirectoryInfo[] folders = songsFolder.GetDirectories();
		songs = new List<Song>();
		for(int i=0; i < folders.Length; i++)
		{
			
			string hash = File.ReadAllLines(folders[i].FullName + "/hash.txt")[0];

			songs.Add(new Song(folders[i].Name, folders[i].Name, hash, true));
		}
	}

	public IEnumerator CoGetAudioClip(Song song, Song.OnGetAudioClip handler)
	{
		// Spaces become "%20" because the path is loaded as a file: URL. GetAudioClip asks for a
		// 2D, streamed clip, which the handler receives once loading ends.
		string songPath = "Songs/" + song.internalName.Replace(" ", "%20") + "/" + song.internalName.Replace(" ", "%20") + ".mp3";
		WWW www = new WWW("file:" + Application.persistentDataPath + "/"+ songPath);
		yield return www;
		handler(www.GetAudioClip(false, true));
	}
}
