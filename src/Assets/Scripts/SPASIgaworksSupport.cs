/*
 * Static wrappers over the Adbrix Android plugin and the Facebook SDK. Purchase and
 * first-time-experience events go to Adbrix. The Facebook SDK is initialized once and then used to
 * log a level-achieved app event that carries the reincarnation count.
 */
using UnityEngine;
using System.Collections.Generic;

using Facebook.Unity;

using IgaworksUnityAOS;

public class SPASIgaworksSupport {

	public static void AdBrixPurchase(string orderId, string productId, string productName, double price, int quantity, string currencyString, string category = null) {
		IgaworksUnityPluginAOS.Adbrix.purchase (orderId, productId, productName, price, quantity, IgaworksUnityPluginAOS.Adbrix.Currency.KR_KRW, category);
	}

	public static void InitFacebookSDK() {
		// FB.Init runs only while the SDK reports itself uninitialized, so calling this again
		// after setup does nothing.
		if (!FB.IsInitialized) {
			FB.Init ();
		}
	}

	public static void SetAppEvent(int reincarnationCount) {
		var param = new Dictionary<string, object> ();
		param ["fb_content_id"] = "Reincarnation";
		// The count is sent as text in the description parameter, with the content id fixed to
		// "Reincarnation".
		param ["fb_description"] = reincarnationCount.ToString();
		FB.LogAppEvent ("fb_mobile_level_achieved", null, param);
	}

	public static void FirstTimeExperience(string userActivity) {
		IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(userActivity);
	}
}
