/*
 * Sends HTTP requests from coroutines on one persistent object and hands the parsed JSON object,
 * or error strings, to a callback. Non-forced requests run one at a time through the processing
 * flag, and a missing session is started first with a forced request. Store requests that still
 * fail are encrypted into a queue, saved on quit, reloaded in Start and replayed while no game is
 * started and the device is online.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using CodeStage.AntiCheat.ObscuredTypes;

public class Http : BaseClass
{
    private static Http _instance;

    /// <summary>
    /// Created on first use as a GameObject named HTTP that persists across scene loads; its Start
    /// begins the replay loop.
    /// </summary>
    public static Http instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("HTTP").AddComponent<Http>();
                DontDestroyOnLoad(_instance.gc);
            }
            return _instance;
        }
    }

    public delegate void HttpHandler(Dictionary<string, object> result, string[] errors);

    /// <summary>
    /// While true, every other non-forced request waits frame by frame, so only one runs at a time.
    /// </summary>
    public bool processing = false;

    /// <summary>
    /// Each entry is the encrypted text of a URL followed by alternating key and value lines of its
    /// post data.
    /// </summary>
    public List<string> queue = new List<string>();

    public static void Request(string url, HttpHandler handler, int tries = 3, bool requiresSession = true, bool force = false, bool store = false)
    {
        instance.StartCoroutine(instance.CoRequest(url, null, handler, tries, requiresSession, force, store));
    }

    public static void Request(string url, Dictionary<string, string> post, HttpHandler handler, int tries, bool requiresSession, bool force = false, bool store = false)
    {
        instance.StartCoroutine(instance.CoRequest(url, post, handler, tries, requiresSession, force, store));
    }

    private IEnumerator CoRequest(string url, Dictionary<string, string> post, HttpHandler handler, int tries, bool requiresSession, bool force = false, bool store = false)
    {
        // Forced requests neither wait nor set the flag. The session request below relies on this,
        // since it would otherwise wait forever on the flag this coroutine holds.
        while (processing && !force)
        {
            yield return 0;
        }
		
        if (!force)
        {
            processing = true;
        }
		
		
		if (requiresSession && string.IsNullOrEmpty(User.session))
		{
			bool nosession = true;
			Http.Request(Settings.server + "?action=start_session", delegate(Dictionary<string, object> result, string[] errors)
            {
                nosession = false;
                if (result != null)
                {
                    User.Update(result);
                }
                else
                {
                    // A failed session start zeroes tries, so no attempt is made and the request
                    // ends as failed below.
                    tries = 0;
                }
            }, 3, false, true, false);
			
			while (nosession)
            {
                yield return 0;
            }
		}
		
		bool valid = false;
		
		if (store)
        {
            // The unique RQID is added once, before any attempt, so a queued copy replays with the
            // same identifier.
            url += "&RQID=" + System.Guid.NewGuid();
        }
		
        // Only transport errors use up tries; with the default of 3, a request is attempted at
        // most three times.
        while (tries > 0)
        {
            WWW www;
			
			if (post != null)
            {
                WWWForm form = new WWWForm();
                foreach (KeyValuePair<string, string> pair in post)
                {
                    form.AddField(pair.Key, pair.Value);
                }
                www = new WWW(url, form);
            }
            else
            {
                www = new WWW(url);
            }

            www.threadPriority = ThreadPriority.Low;

            yield return www;
			
			// Any response without a transport error counts as valid, even one carrying server
			// errors, and zeroing tries ends the loop.
			if (www.error == string.Empty || www.error == null)
            {
                valid = true;

                tries = 0;
				Dictionary<string, object> result = (Dictionary<string, object>)Json.Deserialize(www.text);
				
				if (result != null)
                {
                    // A non-empty errors array goes to the handler as strings with a null result,
                    // and break skips the success call below.
                    List<object> errors = result.Get<List<object>>("errors");
                    if (errors != null && errors.Count > 0)
                    {
                        string[] errors_array = new string[errors.Count];
                        for (int i = 0; i < errors.Count; i++)
                        {
                            errors_array[i] = errors[i].ToString();
                        }
						handler(null, errors_array);
                        if (!force)
                        {
                            processing = false;
                        }
						break;
                    }
                }

                handler(result, null);
                if (!force)
                {
                    processing = false;
                }
            }
			else
            {
                tries--;
            }
			
		}
		
		if (!valid)
        {    
			// Failed store requests are queued for Start to replay, and the handler is not called
			// for them.
			if (store)
            {
                if (post != null)
                {
                    // For url u and post {k: v}, the stored text is u, k and v, each on its own
                    // line and ending in a newline.
                    url += "\n";
                    foreach (KeyValuePair<string, string> pair in post)
                    {
                        url += pair.Key + "\n";
                        url += pair.Value + "\n";
                    }
                }
                queue.Add(Encryption.Encrypt(url));
            }
            else
            {
                handler(null, new string[] { "connection_error" });
            }

            
            if (!force)
            {
                processing = false;
            }
		}        
    }

    void OnApplicationQuit()
    {
        // Entries are joined with newlines under the queue key, which Start splits again.
        string string_queue = string.Empty;
        for (int i = 0; i < queue.Count; i++)
        {
            string_queue += queue[i] + "\n";
        }
        ObscuredPrefs.SetString("queue", string_queue);
    }

    IEnumerator Start()
    {
        string[] string_queue = ObscuredPrefs.GetString("queue", string.Empty).Split(new char[] { '\n' });
        for (int i = 0; i < string_queue.Length; i++)
        {
            // Empty pieces, such as the one after the trailing newline, are skipped.
            if (string_queue[i] == string.Empty)
            {
                continue;
            }
            queue.Add(string_queue[i]);
        }

        bool resending;
        while (true)
        {
            // Replay waits while a game is started and while there is no internet connection.
            while (Game.instance != null && Game.instance.started)
            {
                yield return null;
            }
            while (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return null;
            }

            if (queue.Count > 0)
            {
                resending = true;
                Dictionary<string, string> post = null;
                string[] lines = Encryption.Decrypt(queue[0]).Split(new char[] { '\n' });
                if (lines.Length > 1)
                {
                    post = new Dictionary<string, string>();
                    for (int i = 1; i < lines.Length; i += 2)
                    {
                        if (lines[i] == string.Empty)
                        {
                            continue;
                        }
                        post.Add(lines[i], lines[i + 1]);
                    }
                }
                // Replays use one try, no session requirement and no store, so a failure returns
                // connection_error instead of being queued again.
                Request(lines[0], post, delegate(Dictionary<string, object> result, string[] errors) {
                    resending = false;
                    if (errors != null && errors.Length > 0 && errors[0] == "connection_error") {
                        // A connection failure moves the entry to the back of the queue; any other
                        // outcome, including server errors, drops it.
                        queue.Add(queue[0]);
                        queue.RemoveAt(0);
                    } else {
                        queue.RemoveAt(0);
                    }
                    
                    if (queue.Count == 0)
                    {
                        // Refreshes the session once the queue has just been emptied.
                        Request(Settings.server + "?action=update_session&session_id=" + User.session, delegate(Dictionary<string, object> r, string[] e) {
                            if (r != null)
                            {
                                User.Update(r);
                            }
                            else
                            {
                                Debug.LogWarning("could not update session");
                            }
                            
                        }, 1, false);
                        
                    }
                }, 1, false);
                // The next entry is taken only after this callback has run.
                while (resending)
                {
                    yield return null;
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }
}
