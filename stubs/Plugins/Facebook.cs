// Stands in for the Facebook SDK (FB, FBResult, Facebook.*): login succeeds for FB.account (set by
// the start or a test) and is cancelled when none is set; FB.API("/me") answers that account.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class FBResult
{
	public FBResult(string text, string error = null) { Text = text; Error = error; }
	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FB
{
	public static (string id, string firstName, string lastName)? account;
	public static Facebook.IFacebook facebook;
	public static bool IsLoggedIn { get; private set; }

	/// <summary>
	/// onInitComplete runs at once and onHideUnity is ignored, while the SDK calls onHideUnity when
	/// its own screens pause the game.
	/// </summary>
	public static void Init(Action onInitComplete, Action<bool> onHideUnity = null)
	{
		onInitComplete?.Invoke();
	}

	public static void Login(string scope, Action<FBResult> callback)
	{
		IsLoggedIn = account != null;
		string id = IsLoggedIn ? account.Value.id : "";
		callback?.Invoke(new FBResult(JsonSerializer.Serialize(new Dictionary<string, object> {
			{ "is_logged_in", IsLoggedIn }, { "user_id", id }, { "access_token", IsLoggedIn ? "token-" + id : "" } })));
	}

	/// <summary>
	/// This stub answers only "/me", while the SDK sends any Graph API path to Facebook.
	/// </summary>
	public static void API(string query, Facebook.HttpMethod method, Action<FBResult> callback)
	{
		if (!IsLoggedIn || query != "/me")
		{
			callback?.Invoke(new FBResult(null, IsLoggedIn ? "unsupported query " + query : "not logged in"));
			return;
		}
		callback?.Invoke(new FBResult(JsonSerializer.Serialize(new Dictionary<string, string> {
			{ "id", account.Value.id }, { "first_name", account.Value.firstName }, { "last_name", account.Value.lastName } })));
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		Debug.Log("Facebook: logged out");
	}
}

namespace Facebook
{
	public enum HttpMethod { GET, POST, DELETE }

	public enum IfNotExist { AddNew, ReturnNull }

	public interface IFacebook { }

	public class IOSFacebook : MonoBehaviour, IFacebook { }

	public static class FBComponentFactory
	{
		public static T GetComponent<T>(IfNotExist ifNotExist = IfNotExist.AddNew) where T : MonoBehaviour
		{
			GameObject go = GameObject.Find("UnityFacebookSDKPlugin");
			if (go == null)
			{
				go = new GameObject("UnityFacebookSDKPlugin");
				UnityEngine.Object.DontDestroyOnLoad(go);
			}
			T c = go.GetComponent<T>();
			if (c == null && ifNotExist == IfNotExist.AddNew) c = go.AddComponent<T>();
			return c;
		}
	}

	public abstract class CompiledFacebookLoader : MonoBehaviour
	{
		protected abstract IFacebook fb { get; }

		void Start()
		{
			FB.facebook = fb;
			Destroy(this);
		}
	}
}
