// Stands in for Etcetera's Android dialogs (EtceteraAndroid, EtceteraAndroidManager): a dialog is
// printed and kept open until EtceteraAndroid.Answer(button) (the start's "answer" command or a
// test) answers the newest one. The review prompt's buttons are "Rate", "Later" and "Never".
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action alertCancelledEvent;
	public static event Action askForReviewDontAskAgainEvent;
	public static event Action askForReviewWillOpenMarketEvent;

	internal static void RaiseClicked(string button) { alertButtonClickedEvent?.Invoke(button); }
	internal static void RaiseCancelled() { alertCancelledEvent?.Invoke(); }
	internal static void RaiseDontAskAgain() { askForReviewDontAskAgainEvent?.Invoke(); }
	internal static void RaiseOpenMarket() { askForReviewWillOpenMarketEvent?.Invoke(); }
}

public static class EtceteraAndroid
{
	public class Dialog
	{
		public string title, message;
		public string[] buttons;
		public bool review;
	}

	// Open dialogs, oldest first.
	public static readonly List<Dialog> dialogs = new List<Dialog>();

	public static void showAlert(string title, string message, string positiveButton) { Show(title, message, false, positiveButton); }
	public static void showAlert(string title, string message, string positiveButton, string negativeButton) { Show(title, message, false, positiveButton, negativeButton); }
	public static void askForReviewNow(string title, string message, bool isAmazonAppStore) { Show(title, message, true, "Rate", "Later", "Never"); }

	static void Show(string title, string message, bool review, params string[] buttons)
	{
		dialogs.Add(new Dialog { title = title, message = message, buttons = buttons, review = review });
		Debug.Log("Dialog: " + title + " | " + message + " [" + string.Join("] [", buttons) + "]");
	}

	// Clicks the button with that label on the newest dialog; "cancel" (if no button has that label)
	// dismisses it.
	public static void Answer(string button)
	{
		if (dialogs.Count == 0)
		{
			Debug.Log("Dialog: none open");
			return;
		}
		Dialog d = dialogs[dialogs.Count - 1];
		string label = Array.Find(d.buttons, b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
		bool cancel = label == null && string.Equals(button, "cancel", StringComparison.OrdinalIgnoreCase);
		if (label == null && !cancel)
		{
			Debug.Log("Dialog: no button " + button);
			return;
		}
		dialogs.RemoveAt(dialogs.Count - 1);
		Debug.Log("Dialog: " + (cancel ? "cancelled" : "answered " + label));
		if (!d.review)
		{
			if (cancel) EtceteraAndroidManager.RaiseCancelled();
			else EtceteraAndroidManager.RaiseClicked(label);
		}
		else if (label == "Rate") EtceteraAndroidManager.RaiseOpenMarket();
		else if (label == "Never") EtceteraAndroidManager.RaiseDontAskAgain();
	}
}
