/*
 * Picks which ad network shows an interstitial. Start initializes the connectors one per frame,
 * loads the mediation config (defaults, then the saved copy) and keeps refetching it from the
 * server. Show acts only once enough calls have passed since the last shown ad. It then either
 * uses a named network or lets ChooseNetwork pick at random from the primary list, falling back to
 * untried backups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Advertisements;

public class InterstitialManager : BaseClass
{
	public static InterstitialManager instance;

	/// <summary>
	/// Number of Show calls needed between shown ads, taken from the first config line.
	/// </summary>
	public int rate;

	public List<string> networks = new List<string>();
    public List<string> backups = new List<string>();

    /// <summary>
    /// Keys are the lowercase names GetNetworks accepts; a config name with no key here is dropped.
    /// </summary>
    public Dictionary<string, IConnector> connectors = new Dictionary<string, IConnector> {
		{ "unityads", new UnityAdsConnector() },
		{ "applovin", new ApplovinConnector() },
        { "inmobi", new InMobiConnector() },
        { "admob", new AdmobConnector() },
	};

	private bool initialized = false;
	
	public int count = 1;
	/// <summary>
	/// Per-Show state for ChooseNetwork, reset on each attempt that passes the rate check.
	/// </summary>
	private List<string> tried = new List<string>();
	private int tries = 0;

	IEnumerator Start()
	{
		if (instance != null)
		{
            Destroy(this);
			yield break;
		}

        instance = this;
        DontDestroyOnLoad(gameObject);

        foreach (KeyValuePair<string, IConnector> entry in connectors)
        {
            if (entry.Value == null)
            {
                continue;
            }
            yield return 0;
            entry.Value.Initialize();
        }

        initialized = true;

        // The config holds the rate, then the primary networks, then the backups, on three lines
        // with names separated by commas. The defaults are parsed first, so an invalid saved copy
        // still leaves usable lists.
        string default_value = "3\ninmobi,applovin,unity,admob\ninmobi,applovin,unity,admob";
        string networks_string = ObscuredPrefs.GetString("ad_networks_mediation", default_value);
        GetNetworks(default_value);
        if (ObscuredPrefs.HasKey("ad_networks_mediation"))
        {
            GetNetworks(networks_string);
        }
        
		while (true)
		{
            WWW www = new WWW(Settings.server + "mediation_android.txt");
            if (Application.isEditor)
            {
                Debug.LogWarning(www.url);
            }
			www.threadPriority = ThreadPriority.Low;
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				GetNetworks(www.text);
			}
            // A failed download keeps the current lists; either way, the next fetch follows after
            // 6000 seconds.
            yield return new WaitForSeconds(6000);
		}		
	}
	
	public void Show(string network = null)
	{
		if (User.adsDisabled)
        {
            return;
        }
		if (!initialized)
        {
            return;
        }
        // Example with rate 3: count is 0 after an ad, the next two calls return, and the third
        // tries to show. A failed attempt leaves count raised, so the next call tries again.
        count++;
        if (count < rate)
        {
            return;
        }
		tried.Clear();
		tries = 0;
		
		if (network != null)
		{
			if (connectors[network].CanShow)
			{
				Debug.Log("showing " + network);
				connectors[network].Show();
                count = 0;
			}
			return;
		}
		
		if (ChooseNetwork(false))
        {
            count = 0;
        }
    }
	
	public bool ChooseNetwork(bool useBackups)
	{
		List<string> list = new List<string>();
		
		if (!useBackups)
		{
			for (int i = 0; i < networks.Count; i++)
			{
                list.Add(networks[i]);
			}
		}
		else
		{
            for (int i = 0; i < backups.Count; i++)
            {
                if (tried.Contains(backups[i]))
                {
                    continue;
                }
                list.Add(backups[i]);
            }
			
		}
		
		if (list.Count == 0)
		{
			return false;
		}
		// The first call draws from the primary list. Each failure records the network in tried
		// and recurses over the backups not yet tried, stopping on success, on an empty list or
		// after 10 attempts.
		string s = list[Random.Range(0, list.Count)];
		
		if (connectors.ContainsKey(s))
		{
			if (connectors[s] != null)
			{
				if (connectors[s].CanShow)
				{
					Debug.Log("showing " + s);
                    GameServicesWrapper.ReportAchievement("ACHIEVEMENT_ID", 0.4f);
					connectors[s].Show();
					return true;
				}
				tried.Add(s);
				Debug.Log("can't show " + s);
			}
		}
		else
		{
			tried.Add(s);
		}
		
		
		tries++;
		if (tries < 10)
		{
			Debug.Log("trying again");
			return ChooseNetwork(true);
		}
		return false;
	}
	
	public void GetNetworks(string s)
	{
		int rate = 8;

		string[] lines = s.Replace("\r", string.Empty).Split(new char[] { '\n' });
		
		if (lines.Length < 3)
		{
			return;
		}
		
		// Fewer than three lines, or a non-numeric first line, leaves the current settings
		// unchanged.
		if (!int.TryParse(lines[0], out rate))
		{
			return;
		}
		
		string[] networks_array = lines[1].Split(new char[] { ',' });
		
		List<string> networks = new List<string>();
		for (int i = 0; i < networks_array.Length; i++)
		{
			// Names are lowercased, unity becomes unityads and unknown names are dropped, so
			// Unity,foo gives the list [unityads].
			networks_array[i] = networks_array[i].ToLower();

            if (networks_array[i] == "unity")
            {
                networks_array[i] = "unityads";
            }

            if (ValidateNetwork(networks_array[i]))
            {
                networks.Add(networks_array[i]);
            }
		}
		
		networks_array = lines[2].Split(new char[] { ',' });
		
		List<string> backups = new List<string>();
		for (int i = 0; i < networks_array.Length; i++)
		{
			networks_array[i] = networks_array[i].ToLower();
            if (networks_array[i] == "unity")
            {
                networks_array[i] = "unityads";
            }
            if (ValidateNetwork(networks_array[i]))
            {
                backups.Add(networks_array[i]);
            }
		}
		
        // A config with no valid backup is rejected, and an empty primary list is filled from the
        // backups.
        if (backups.Count == 0)
		{
			return;
		}
		
		if (networks.Count == 0)
		{
            for (int i = 0; i < backups.Count; i++)
            {
                networks.Add(backups[i]);
            }
			
		}
        this.rate = rate;
        this.networks = networks;
        this.backups = backups;


        // Only a config that passed these checks is saved.
        ObscuredPrefs.SetString("ad_networks_mediation", s);
	}

    public bool ValidateNetwork(string s)
    {
        return connectors.ContainsKey(s);
    }

}
