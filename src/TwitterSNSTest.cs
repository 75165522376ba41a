/*
 * Draws an on-screen test panel of buttons that call TwitterSNS to post text, a screenshot or a
 * downloaded image, follow a user, log in or out, and log the login state. Image posting runs as a
 * coroutine so the download does not block the frame. Escape quits the app.
 */
using UnityEngine;
using System.Collections;

public class TwitterSNSTest : MonoBehaviour {
	/// <summary>
	/// Three equal columns fit the shorter screen side less 40 for margins; with 640 px the width
	/// is (640-40)/3 = 200, placed at x 10, 220 and 430.
	/// </summary>
	private float _buttonWidth = (Mathf.Min(Screen.height,Screen.width)-40) / 3;
	private float _buttonHeight = 60;
	
	void OnGUI() {
		if(GUI.Button(new Rect(10,10,_buttonWidth,_buttonHeight), "Post Message\n(Without Link)")) {
			// The random number makes each press post different text.
			TwitterSNS.Instance().PostMessage("This is a test message. (TEST MSGID: " + Random.value + ")");
		}
		
		if(GUI.Button(new Rect(20+_buttonWidth,10,_buttonWidth,_buttonHeight), "Post Message\n(With Link)")) {
			TwitterSNS.Instance().PostMessage("Cool unity3d plugins here. (TEST MSGID: " + Random.value + ")", "http://www.neatplug.com");
		}
		
		if(GUI.Button(new Rect(30+_buttonWidth*2,10,_buttonWidth,_buttonHeight), "Post ScreenShot")) {
			TwitterSNS.Instance().PostScreenShot("ScreenShot Description");
		}
		
		if(GUI.Button(new Rect(10,80,_buttonWidth,_buttonHeight), "Post Image")) {
			StartCoroutine(LoadImageFromWeb("http://www.neatplug.com/img/neatplug-app-icon.png"));
		}

		if(GUI.Button(new Rect(20+_buttonWidth,80,_buttonWidth,_buttonHeight), "Follow User")) {
			TwitterSNS.Instance().FollowUser("neatplug");
		}

		if(GUI.Button(new Rect(30+_buttonWidth*2,80,_buttonWidth,_buttonHeight), "Login")) {
			TwitterSNS.Instance().Login();
		}

		if(GUI.Button(new Rect(10,150,_buttonWidth,_buttonHeight), "Logout")) {
			TwitterSNS.Instance().Logout();
		}

		if(GUI.Button(new Rect(20+_buttonWidth,150,_buttonWidth,_buttonHeight), "Is User Logged In?")) {
			Debug.Log("TwitterSNS.Instance().IsUserLoggedIn(): " + TwitterSNS.Instance().IsUserLoggedIn());
		}
	}
	
	IEnumerator LoadImageFromWeb(string url) {
		// Load Image file From web
		WWW www = new WWW(url);
		// Suspends the coroutine until the download finishes before reading its bytes.
		yield return www;
		byte[] imgBytes = www.bytes;
		
		// Post Image
		TwitterSNS.Instance().PostImage(imgBytes , "Image description");
	}

	void Update()
	{
		// Escape also maps to the Android back key, so it quits on device too.
		if( Input.GetKeyDown(KeyCode.Escape) )
		Application.Quit();
	}
	
}
