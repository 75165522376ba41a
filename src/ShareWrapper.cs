/*
 * Builds a score message from Game.instance's song, difficulty and score. It shares that message
 * either as a Facebook feed dialog opened as a URL, or as an Android send intent aimed at the
 * Twitter app with a screenshot attached. Both share methods then run the same achievement step:
 * the rookie achievement on every share, plus higher tiers once a counter kept in ObscuredPrefs
 * under "share_count" reaches 25, 100, 500 and 1000. The counter is read, incremented and written
 * back after the checks, so it grows by one per call whether or not the share completes.
 */
using System;
using UnityEngine;

public class ShareWrapper : BaseClass {
    public static ShareWrapper instance;
    
    void Awake() {
        instance = this;
    }

	private void StoreScreenshot() {
        // With a relative file name, Unity writes the file under persistentDataPath, which is
        // where ShareTwitter points its file URI; a factor of 1 keeps native resolution.
        Application.CaptureScreenshot("Screenshot.png", 1); 
    }
    
	/// <summary>
	/// Any difficulty other than EASY is labelled "Hard"; passing false leaves out the download
	/// address, because ShareFacebook sends it as its own parameter.
	/// </summary>
	private string GetText(bool link = true) {
		return "I just played " + Game.instance.song.displayName
			+ " " + (Game.instance.song.selectedDifficulty == Song.Difficulty.EASY ? "Easy" : "Hard")
			+ " on #DittoBeat and scored " + Game.instance.score
			+ (link ? " http://www.rhythmgame.example/download" : string.Empty);
	}
	
	public void ShareFacebook() {
		string text = GetText(false);
		
		Application.OpenURL("https://www.facebook.com/dialog/feed?"
			+ "app_id=YOUR_FACEBOOK_APP_ID&"
			+ "display=popup&"
			+ "caption=" + WWW.EscapeURL(text) + "&"
			+ "link=" + WWW.EscapeURL("http://www.rhythmgame.example/download") + "&"
			+ "redirect_uri=https://www.facebook.com"
		);
		
		GameServicesWrapper.ReportAchievement ("ACHIEVEMENT_SOCIAL_MEDIA_ROOKIE_ID", 0f);
		
		int shareCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt ("share_count", 0) + 1;
		
		// The checks use >=, so every share past a threshold reports that tier again; the 100th
		// share, for instance, reports the rookie, 25 and 100 tiers.
		if (shareCount >= 25) {
			GameServicesWrapper.ReportAchievement ("ACHIEVEMENT_SOCIAL_MEDIA_STAR_ID", 0f);
		}
		
		if (shareCount >= 100) {
			GameServicesWrapper.ReportAchievement ("ACHIEVEMENT_SOCIAL_MEDIA_EXPERT_ID", 0f);
		}

		if (shareCount >= 500) {
			GameServicesWrapper.ReportAchievement ("ACHIEVEMENT_SOCIAL_MEDIA_GURU_ID", 0f);
		}

		if (shareCount >= 1000) {
			GameServicesWrapper.ReportAchievement ("ACHIEVEMENT_SOCIAL_MEDIA_LORD_ID", 0f);
		}
		
		
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt ("share_count", shareCount);
	}
    
    public void ShareTwitter() {
        string text = GetText();
        
        StoreScreenshot();
        
        AndroidJavaClass jclass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject jobject = new AndroidJavaObject("android.content.Intent");
        
        jobject.Call<AndroidJavaObject>("setAction", jclass.GetStatic<string>("ACTION_SEND"));
        // Limits the intent to the Twitter app package.
        jobject.Call<AndroidJavaObject>("setPackage", "com.twitter.android");
        
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");

        Debug.Log("SHARE PATH");
        Debug.Log(Application.persistentDataPath + "/Screenshot.png");

        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + Application.persistentDataPath + "/Screenshot.png");
        
        // A wildcard type, since the intent carries both text and a file stream.
        jobject.Call<AndroidJavaObject> ("setType", "*/*");
        jobject.Call<AndroidJavaObject>("putExtra", jclass.GetStatic<string>("EXTRA_TEXT"), text);
        jobject.Call<AndroidJavaObject> ("putExtra", jclass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        
        AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        
        // The intent is started from the activity obtained through UnityPlayer.currentActivity.
        currentActivity.Call ("startActivity", jobject);
		
		GameServicesWrapper.ReportAchievement ("ACHIEVEMENT_SOCIAL_MEDIA_ROOKIE_ID", 0f);
		
		int shareCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt ("share_count", 0) + 1;
		
		if (shareCount >= 25) {
			GameServicesWrapper.ReportAchievement ("ACHIEVEMENT_SOCIAL_MEDIA_STAR_ID", 0f);
		}
		
		if (shareCount >= 100) {
			GameServicesWrapper.ReportAchievement ("ACHIEVEMENT_SOCIAL_MEDIA_EXPERT_ID", 0f);
		}

		if (shareCount >= 500) {
			GameServicesWrapper.ReportAchievement ("ACHIEVEMENT_SOCIAL_MEDIA_GURU_ID", 0f);
		}

		if (shareCount >= 1000) {
			GameServicesWrapper.ReportAchievement ("ACHIEVEMENT_SOCIAL_MEDIA_LORD_ID", 0f);
		}

		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt ("share_count", shareCount);
    }
}
