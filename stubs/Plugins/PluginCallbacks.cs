// Stands in for the native side of the plug-ins' messages to Unity: a callback the SDK sends
// while the script is still setting up arrives on the next frame, as UnitySendMessage does.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginCallbacks : MonoBehaviour
{
	static readonly List<Action> queue = new List<Action>();
	static PluginCallbacks runner;

	public static void Later(Action a)
	{
		queue.Add(a);
		if (runner == null)
		{
			GameObject go = new GameObject("PluginCallbacks");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<PluginCallbacks>();
		}
	}

	void Update()
	{
		Action[] now = queue.ToArray();
		queue.Clear();
		foreach (Action a in now) a();
	}
}
