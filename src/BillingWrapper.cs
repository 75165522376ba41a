/*
 * Static wrapper over the GoogleIAB plugin for in-app purchases. Init must run once first, so that
 * the plugin's events are subscribed. PurchaseProduct stores the product id and callback in static
 * fields, which the success and failure events then read, so only the latest request has its
 * result reported. Every product except the permanent ad removal is consumed after purchase and
 * whenever inventory is queried, so it can be bought again.
 */
using System;
using UnityEngine;

public class BillingWrapper {
	public static Action<string,bool,string> handler;
	public static string productId;

	public static void Init() {
		// Subscribe to billing and IAB events
		GoogleIAB.init ("YOUR_GOOGLE_PLAY_LICENSE_KEY");
		GoogleIABManager.billingSupportedEvent += () => {
			Debug.Log ("Billing supported");
			// Once billing is supported, the listed products are queried, and the inventory event
			// below consumes what it finds.
			GoogleIAB.queryInventory( new string[] {"db_remove_ads_permanently","db_remove_ads","db_remove_ads_6","dittobeat_basic","dittobeat_standard","dittobeat_ultimate"} );
		};
		GoogleIABManager.purchaseSucceededEvent += obj => {
			Overlay.instance.Hide(false);
			Debug.Log ("IAB Purchase success");
			// The permanent item is kept owned; everything else is consumed so it can be
			// repurchased.
			if (obj.productId != "db_remove_ads_permanently") {
				Debug.Log("IAB Consuming " + obj.productId);
				GoogleIAB.consumeProduct(obj.productId);
			}

			handler(obj.productId,true,obj.purchaseToken);
		};

		GoogleIABManager.purchaseFailedEvent += (arg1, arg2) => {
			Debug.Log ("IAB Purchase failed " + arg1);
			Overlay.instance.Hide(false);
			// Failure reports the stored productId rather than one from the event, with a null
			// token.
			handler(productId,false,null);
		};

		GoogleIABManager.queryInventorySucceededEvent += (arg1, arg2) => {
			Debug.Log ("IAB Inventory");
			for (int i =0;i<arg1.Count;i++) {
				Debug.Log("IAB Inventory : " + arg1[i].productId);
				if (arg1[i].productId != "db_remove_ads_permanently") {
					GoogleIAB.consumeProduct(arg1[i].productId);
				}
			}
		};
	}

	public static void PurchaseProduct(string productId, Action<string,bool,string> handler) {
		// A purchase needs a linked Facebook or Twitter id; otherwise only an alert is shown and
		// the handler is never called.
		if (string.IsNullOrEmpty(User.fbId) && string.IsNullOrEmpty(User.twitterId)) {
			DialogWrapper.Alert("Warning","Before making a purchase, Please link your account to Facebook or Twitter in settings.  Purchases are linked to accounts to allow restoring on your device later.");
			return;
		}
		BillingWrapper.productId = productId;
		BillingWrapper.handler = handler;
		// The overlay shown here is hidden by the success or failure event.
		Overlay.instance.Show(true);
		
		GoogleIAB.purchaseProduct(productId);
	}

	public static void Restore() {
		// Restore only re-queries inventory; its event consumes items and logs them without
		// calling any handler.
		GoogleIAB.queryInventory( new string[] {"db_remove_ads_permanently","db_remove_ads","db_remove_ads_6","dittobeat_basic","dittobeat_standard","dittobeat_ultimate"} );
	}
}
