/*
 * Wraps native Android dialogs. Alert shows a one-button message, or logs it as a warning in the
 * editor. Confirm shows a Yes/No prompt and passes the answer to a stored callback. ShowRate
 * counts its calls in protected prefs to decide when to ask for a review, and the review prompt's
 * hooks are added once and can write -1 to stop future asks.
 */
using UnityEngine;
using System;

public class DialogWrapper : BaseClass {
  /// <summary>
  /// Shared by every Confirm call, so a new Confirm replaces the callback of a prompt still waiting
  /// for an answer.
  /// </summary>
  private static Action<bool> handler;
  private static bool eventsHookedUp;

  public static void Alert(string title, string message) {
    if (Application.isEditor) {
      Debug.LogWarning(title + " | " + message);
    } else {
      EtceteraAndroid.showAlert(title, message, "Ok");
    }
  }

  public static void Confirm(string title, string message, Action<bool> handler) {
    DialogWrapper.handler = handler;

    // Hooks are removed before they are added and again on the first click or cancel, so each
    // prompt fires its handler at most once.
    EtceteraAndroidManager.alertButtonClickedEvent -= HandlealertButtonClickedEvent;
    EtceteraAndroidManager.alertCancelledEvent -= HandlealertCancelledEvent;
    EtceteraAndroidManager.alertButtonClickedEvent += HandlealertButtonClickedEvent;
    EtceteraAndroidManager.alertCancelledEvent += HandlealertCancelledEvent;

    EtceteraAndroid.showAlert(title, message, "Yes", "No");
  }

  /// <summary>
  /// Cancelling only unhooks the events, so the Confirm callback is not called at all.
  /// </summary>
  private static void HandlealertCancelledEvent() {
    EtceteraAndroidManager.alertButtonClickedEvent -= HandlealertButtonClickedEvent;
    EtceteraAndroidManager.alertCancelledEvent -= HandlealertCancelledEvent;
  }

  private static void HandlealertButtonClickedEvent(string obj) {
    if(handler != null) {
      // Only a button labelled exactly "Yes" yields true, and any other label yields false.
      handler.Invoke(obj == "Yes");
    }
    EtceteraAndroidManager.alertButtonClickedEvent -= HandlealertButtonClickedEvent;
    EtceteraAndroidManager.alertCancelledEvent -= HandlealertCancelledEvent;
  }

  public static bool ShowRate() {
    int count = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("rate_count", 0);

    // -1 is the opt-out mark written by the don't-ask-again event, and it stops the counter from
    // moving.
    if (count == -1) {
      return false;
    }

    bool toRet = false;

    // Counted on every call, whether or not the prompt shows, so count is this call's number.
    count++;
    if(count == 20) {
      DoShowRate();
      toRet = true;
    } else if(count == 50) {
      DoShowRate();
      toRet = true;
    }  else if((count - 50) >= 100 && (count - 50) % 100 == 0){
      DoShowRate();
      toRet = true;
    }

    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("rate_count", count);
    return toRet;
  }

	static void HandleRate (string obj)
	{
	}

	private static void DoShowRate() {
    // The static flag stops these lambdas from being added again on later prompts.
    if (!eventsHookedUp) {
			EtceteraAndroidManager.askForReviewDontAskAgainEvent += () => {
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("rate_count", -1);
			};
			EtceteraAndroidManager.askForReviewWillOpenMarketEvent += () => {
				GameServicesWrapper.ReportAchievement("ACHIEVEMENT_ID_RATE_PLACEHOLDER", 0.1f);
			};
      eventsHookedUp = true;
    }
    EtceteraAndroid.askForReviewNow ("Do you like DittoBeat?", "If you like DittoBeat, please rate or review!", false);
	}
}
