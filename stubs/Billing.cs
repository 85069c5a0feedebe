// Stand-in for the app store's billing service under IAPManager. It answers unpaid: a purchase
// fails, a restore finds nothing, and the purchase count is 0, unless a test's own call records
// a purchase. The store can't be reached while the device is offline.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum PurchaseType { Consumable, NonConsumable }

public class PurchasableItem
{
	public string Id;
	public PurchaseType PurchaseType;
	public string localizedPriceString = string.Empty;
}

public static class BillingStore
{
	static PurchasableItem[] items = new PurchasableItem[0];
	static readonly List<string> purchases = new List<string>();

	/// Opens the store with the game's catalogue; false when it can't be reached.
	public static bool Initialise(IEnumerable<PurchasableItem> catalogue)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) return false;
		items = catalogue.ToArray();
		return true;
	}

	public static PurchasableItem[] Items { get { return items; } }

	public static int PurchaseCount(PurchasableItem item) { return purchases.Count(id => id == item.Id); }

	public static void Purchase(PurchasableItem item, Action<PurchasableItem> onSucceeded, Action<PurchasableItem> onFailed) { onFailed(item); }

	public static void Restore(Action<string[]> onRestored) { onRestored(purchases.ToArray()); }

	public static void ClearPurchaseHistory() { purchases.Clear(); }

	/// For tests only: records a purchase as if the store had taken payment.
	public static void RecordPurchaseForTest(string id) { purchases.Add(id); }
}
