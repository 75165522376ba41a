/*
 * Shows an avatar on this sprite from one string: a number picks a built-in sprite, and anything
 * else is treated as a URL and downloaded. Downloads run only while the renderer is visible,
 * unless alwaysLoad is set. On becoming invisible, any download in progress stops and the
 * downloaded sprite is destroyed, so it is fetched again when visible. With cache set, one fixed
 * file on disk is shown first and then rewritten by each successful download.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;

public class AvatarLoader : BaseClass {
	public bool alwaysLoad;
	public bool cache;

	public bool http;
	public string url;
	bool resize;
	float? scale;

	// Loads a built-in avatar by number or an image from a URL
	public void Load (string s,bool cache=false,bool resize=false) {
		// The scale is taken from the first Load only, so later loads multiply that base scale
		// instead of compounding on a resized one.
		if (scale == null) scale = tc.localScale.x;
		this.resize = resize;
		this.cache = cache;
		int result;
		if (int.TryParse(s, out result)) {
			http = false;
			url = string.Empty;
			// Numbers are 1-based: "1" shows avatars[0].
			sc.sprite = MenuManager.instance.avatars[result-1];
			tc.localScale = Vector3.one*(float)scale;
		}
		else {
			sc.sprite = null;
			http = true;
			url = s;
			// Otherwise the download waits for OnBecameVisible.
			if (alwaysLoad || rc.isVisible)
				StartCoroutine(CoLoad());
		}
	}

	IEnumerator CoLoad() {
		// Check if we can use the cache
		if (cache && File.Exists(Application.persistentDataPath + "/cachedavatar.png"))
		{
			WWW w = new WWW ("file://" + Application.persistentDataPath + "/cachedavatar.png");
			// The cached image is shown while the network request below still runs, and a
			// successful download replaces it.
			yield return w;
			// Each read of w.texture makes a new texture, so it is read once.
			Texture2D texture = w.texture;
			if (string.IsNullOrEmpty(w.error) && texture != null)
			{
				sc.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				// Scales by 200 over the texture size, so a 100×100 image gets 2×scale on each
				// axis and fills the same area as a 200×200 one.
				tc.localScale = new Vector3(200f/texture.width,200f/texture.height,1f)*(float)scale;
			}
		}
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			
			string resizeUrl = url;
			if (resize) {
				// The URL is shortened only when it contains this exact size query; otherwise it
				// is requested unchanged.
				resizeUrl = resizeUrl.Replace("&width=200&height=200","&width=32&height=32");
			}
			
			WWW w = new WWW(resizeUrl);
			yield return w;
			Texture2D texture = w.texture;
			if (w.isDone && string.IsNullOrEmpty(w.error) && texture != null) {
				// Cache the image for next time
				if (cache)
					File.WriteAllBytes(Application.persistentDataPath + "/cachedavatar.png",texture.EncodeToPNG());
				sc.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				tc.localScale = new Vector3(200f/texture.width,200f/texture.height,1f)*(float)scale;
				yield break;
			}
		}
	}

	void OnBecameVisible() {
		if (!alwaysLoad && http) {
			StartCoroutine(CoLoad());
		}
	}

	void OnBecameInvisible() {
		if (!alwaysLoad && http) {
			// Stops an unfinished download so it cannot set a sprite after the object is hidden.
			StopAllCoroutines();
			int result;
			// Only sprites made from downloads are destroyed; built-in avatars leave url empty and
			// keep their shared sprites.
			if (sc.sprite != null && url != string.Empty && !int.TryParse(url, out result))
			Destroy(sc.sprite);
			sc.sprite = null;
		}
	}

	void OnDisable() {
		int result;
		if (sc.sprite != null && url != string.Empty && !int.TryParse(url, out result))
			Destroy(sc.sprite);
	}
}
