/*
 * Start reads the catalogue from a text resource, one id,PurchaseType line each, and opens the
 * store; the static methods pass straight through to it. Results reach the receiver through
 * Report, which queues a SendMessage on the main-thread dispatcher.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// The in-app store: opens the billing service with the game's catalogue and reports results to
/// a receiver by message (PurchaseCompleted, IAPPurchaseCancelled, IAPPurchaseFailed,
/// IAPRestoreSuccess, IAPRestoreFailed) in the next frame, as the store answers.
public class IAPManager : MonoBehaviour
{
	public static bool isInitialized;

	void Start()
	{
		var catalogue = new List<PurchasableItem>();
		var data = Resources.Load("IAPCatalogue") as TextAsset;
		// Lines are trimmed and empty ones dropped, so a trailing \r or a blank line is skipped:
		// "gems,Consumable" gives Id gems of type Consumable.
		foreach (string line in data.text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
		{
			string[] parts = line.Split(',');
			catalogue.Add(new PurchasableItem { Id = parts[0], PurchaseType = (PurchaseType)System.Enum.Parse(typeof(PurchaseType), parts[1]) });
		}
		isInitialized = BillingStore.Initialise(catalogue);
		Debug.Log(isInitialized ? "Store ready" : "Store not available");
	}

	public static PurchasableItem[] AllPurchasableItems() { return BillingStore.Items; }

	public static int GetPurchaseCountByPurchase(PurchasableItem item) { return BillingStore.PurchaseCount(item); }

	public static void InitiatePurchase(PurchasableItem item, GameObject receiver)
	{
		BillingStore.Purchase(item,
			bought => Report(receiver, "PurchaseCompleted", bought),
			failed => Report(receiver, "IAPPurchaseFailed", failed));
	}

	public static void RestoreTransactions(GameObject receiver)
	{
		// Before the store has opened, a restore fails at once without reaching it.
		if (!isInitialized)
		{
			Report(receiver, "IAPRestoreFailed", null);
			return;
		}
		// Success is reported whatever ids come back, and no item is passed.
		BillingStore.Restore(ids => Report(receiver, "IAPRestoreSuccess", null));
	}

	public static void ClearPurchaseHistory() { BillingStore.ClearPurchaseHistory(); }

	static void Report(GameObject receiver, string message, PurchasableItem item)
	{
		UnityThreadHelper.Dispatcher.Dispatch(() => receiver.SendMessage(message, item, SendMessageOptions.DontRequireReceiver));
	}
}
