// Stands in for the Android immersive-mode plug-in: logs.
using UnityEngine;

public static class ImmersiveMode
{
	public static void AddCurrentActivity() { Debug.Log("ImmersiveMode: on"); }
	public static void Clear() { Debug.Log("ImmersiveMode: off"); }
}
