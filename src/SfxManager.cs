/*
 * Plays sound effects by type. Awake creates one child GameObject with its own AudioSource for
 * each SfxInfo entry and indexes the sources by type. Start reapplies the saved sound and music
 * volumes through Settings, after which Play and SetVolume act on those sources.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfxManager : BaseClass {

	//==========================================
	//
	//  Public Member Variables
	//
	//==========================================

	public static SfxManager instance;
	public SfxInfo[] sfx;
	public Dictionary<SfxType, AudioSource> lookup = new Dictionary<SfxType, AudioSource>();



	//==========================================
	//
	//  Initialization and Clean-up
	//
	//==========================================

	void Awake () {
		instance = this;
		for(int i = 0; i < sfx.Length; i ++) {
			GameObject go = new GameObject(sfx[i].type.ToString());
			go.transform.parent = tc;
			AudioSource a = go.AddComponent<AudioSource>();
			a.clip = sfx[i].clip;
			// Dictionary.Add throws on a duplicate key, so each SfxType may appear only once in
			// sfx.
			lookup.Add(sfx[i].type, a);
		}
	}
	
	void Start () {
		Settings.sound = Settings.sound;
		Settings.music = Settings.music;
	}



	//==========================================
	//
	//  Public Methods
	//
	//==========================================

	public static void Play(SfxType type, float delay = 0) {
		if(delay == 0) {
			// The indexer throws for any type that has no entry in sfx.
			instance.lookup[type].Play();
		} else {
			instance.lookup[type].PlayDelayed(delay);
		}
	}

	public void SetVolume(float volume) {
		foreach(KeyValuePair<SfxType, AudioSource> entry in lookup) {
			// Effects play at 90% of the setting; for example, 0.5 becomes 0.45.
			entry.Value.volume = volume * 0.9f;
		}
	}

	[System.Serializable]
	public class SfxInfo {
		public SfxType type;
		public AudioClip clip;
	}
}
