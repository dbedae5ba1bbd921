// Stands in for the Muneris SDK (ads, offers, billing, messages): nothing is on offer and a purchase answers unpaid unless a test sets NextPurchasePaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Muneris
{
	public static class MunerisSdk
	{
		public static bool RewardVideo, Offerwall, SpecialSale;
		// Consumed by the next purchase.
		public static bool NextPurchasePaid;
		public static Dictionary<string, string> Banner = new Dictionary<string, string>();
		// Every request made to the SDK, in order, e.g. "ShowMoreApps", "Purchase gems_10".
		public static readonly List<string> Requests = new List<string>();

		public static void Reset()
		{
			RewardVideo = Offerwall = SpecialSale = NextPurchasePaid = false;
			Banner = new Dictionary<string, string>();
			Requests.Clear();
		}

		public static void Request(string what)
		{
			Requests.Add(what);
			Debug.Log("Muneris: " + what);
		}

		// No messages are delivered here.
		public static string[] CheckMessages()
		{
			return new string[0];
		}

		public static void Purchase(string productId, Action<bool> paidCallback)
		{
			Request("Purchase " + productId);
			bool paid = NextPurchasePaid;
			NextPurchasePaid = false;
			paidCallback(paid);
		}
	}
}
