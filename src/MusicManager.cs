/*
 * Keeps one looping AudioSource per configured music type under a single persistent manager, and
 * plays at most one of them at a time, tracked in current.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Advertisements;

public class MusicManager : BaseClass {

	public static MusicManager instance;

	[Serializable]
	public class MusicInfo
	{
		public MusicType type;
		
		public AudioClip clip;
	}
	
	public MusicInfo[] music;
    public Dictionary<MusicType, AudioSource> lookup = new Dictionary<MusicType, AudioSource>();
    
	public AudioSource current;
	
	void Awake()
	{
		if (instance != null)
		{
			Destroy(gc);
			return;
		}
		
		instance = this;
		DontDestroyOnLoad(gc);
		
		// Each type may appear only once in music, since Dictionary.Add throws on a repeated key.
		for (int i = 0; i < music.Length; i++)
		{
			GameObject go = new GameObject(music[i].type.ToString());
			go.transform.parent = tc;
            AudioSource source = go.AddComponent<AudioSource>();
		    source.clip = music[i].clip;
            source.loop = true;
			lookup.Add(music[i].type, source);
		}

	}
	


    public static void Play(MusicType type)
	{
        AudioSource source = instance.lookup[type];
        // Replaying the current type returns early, so the track keeps going instead of
        // restarting.
        if (source == instance.current)
		{
			return;
		}
		
		if (instance.current != null)
		{
            instance.current.Stop();
		}
        source.Play();
        instance.current = source;
	}

    public void SetVolume(float volume)
    {
        foreach (var kvp in lookup)
        {
            kvp.Value.volume = volume;
        }
    }

	public static void Stop()
	{
        if (instance.current != null)
        {
            instance.current.Stop();
        }
        // Clearing current lets the next Play of the same type start it again.
        instance.current = null;
	}
}
