// Stands in for the Android in-app billing plug-in (AndroidInAppPurchaseManager.instance, CEvent, BillingResult).
// Nothing is ever paid: loadStore reports a successful setup, purchase answers with a failed result and puts nothing
// in the inventory. Only a test's own MarkPaidForTest puts a purchase there, marked as a test purchase (the game
// server refuses it). Events are dispatched at once, but for retrieveProducDetails, whose listener the game adds
// after the call: that one is dispatched in the next frame.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void CEventHandler(CEvent e);

public class CEvent
{
	public CEvent(string name, object data) {
		this.name = name;
		this.data = data;
	}

	public string name;
	public object data;
}

public class BillingResult
{
	public BillingResult(bool success, string message) {
		isSuccess = success;
		this.message = message;
	}

	public bool isSuccess;
	public string message;
}

public class BillingInventory
{
	public List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();

	public bool IsProductPurchased(string sku) {
		return purchases.Exists(p => p.SKU == sku);
	}
}

public class AndroidInAppPurchaseManager : MonoBehaviour
{
	const string PURCHASED = "on_product_purchased";
	const string CONSUMED = "on_product_consumed";
	const string SETUP_FINISHED = "on_billing_setup_finished";
	const string RETRIEVE_FINISHED = "on_retrieve_produc_finished";

	static AndroidInAppPurchaseManager inst;

	public static AndroidInAppPurchaseManager instance {
		get {
			if (inst == null) {
				GameObject go = new GameObject("AndroidInAppPurchaseManager");
				DontDestroyOnLoad(go);
				inst = go.AddComponent<AndroidInAppPurchaseManager>();
			}
			return inst;
		}
	}

	public BillingInventory inventory = new BillingInventory();
	List<string> products = new List<string>();
	public bool storeLoaded;

	Dictionary<string, List<CEventHandler>> listeners = new Dictionary<string, List<CEventHandler>>();
	int testPurchases;

	public void addProduct(string sku) {
		if (!products.Contains(sku))
			products.Add(sku);
	}

	public void addEventListener(string eventName, CEventHandler handler) {
		if (!listeners.ContainsKey(eventName))
			listeners[eventName] = new List<CEventHandler>();
		listeners[eventName].Add(handler);
	}

	public void removeEventListener(string eventName, CEventHandler handler) {
		if (listeners.ContainsKey(eventName))
			listeners[eventName].Remove(handler);
	}

	public void clearEvents() {
		listeners.Clear();
	}

	public void loadStore(string base64EncodedPublicKey) {
		storeLoaded = true;
		dispatch(SETUP_FINISHED, new BillingResult(true, "Setup successful."));
	}

	public void purchase(string sku) {
		Debug.Log("Billing stand-in: purchase of " + sku + " not paid");
		dispatch(PURCHASED, new BillingResult(false, "Not paid: no billing service here."));
	}

	public void consume(string sku) {
		GooglePurchaseTemplate p = inventory.purchases.Find(x => x.SKU == sku);
		if (p != null)
			inventory.purchases.Remove(p);
		dispatch(CONSUMED, new BillingResult(p != null, p != null ? "Consumed " + sku : "Not owned: " + sku));
	}

	public void retrieveProducDetails() {
		StartCoroutine(dispatchNextFrame(RETRIEVE_FINISHED, new BillingResult(storeLoaded, "Inventory retrieved.")));
	}

	public void dispose() {
		storeLoaded = false;
	}

	/// <summary>Test hook: puts a purchase of sku in the inventory, as if it had been paid. Its signature is not a real one.</summary>
	public void MarkPaidForTest(string sku) {
		testPurchases++;
		GooglePurchaseTemplate p = new GooglePurchaseTemplate();
		p.orderId = "TEST-PURCHASE-" + testPurchases;
		p.packageName = "test";
		p.SKU = sku;
		p.developerPayload = "";
		p.originalJson = "{\"orderId\":\"" + p.orderId + "\",\"packageName\":\"test\",\"productId\":\"" + sku
			+ "\",\"purchaseState\":0,\"purchaseToken\":\"test-purchase\",\"developerPayload\":\"\"}";
		p.signature = "TEST-PURCHASE-UNSIGNED";
		inventory.purchases.Add(p);
	}

	IEnumerator dispatchNextFrame(string eventName, object data) {
		yield return null;
		dispatch(eventName, data);
	}

	void dispatch(string eventName, object data) {
		if (!listeners.ContainsKey(eventName))
			return;
		CEvent e = new CEvent(eventName, data);
		foreach (CEventHandler handler in listeners[eventName].ToArray())
			handler(e);
	}
}
