// Stand-in for Android Native's Google billing (Singleton, AndroidInAppPurchaseManager, inventory, results): always unpaid, events sent at once.
using System.Collections.Generic;
using UnityEngine;

public class Singleton<T> where T : class, new()
{
    static T sInstance;

    public static T instance
    {
        get { if (sInstance == null) sInstance = new T(); return sInstance; }
    }
}

public class AndroidInAppPurchaseManager : Singleton<AndroidInAppPurchaseManager>
{
    readonly Dictionary<string, List<DataEventHandlerFunction>> mListeners = new Dictionary<string, List<DataEventHandlerFunction>>();
    readonly AndroidInventory mInventory = new AndroidInventory();

    public AndroidInventory inventory { get { return mInventory; } }

    public void addEventListener(string eventName, DataEventHandlerFunction handler)
    {
        if (!mListeners.ContainsKey(eventName)) mListeners[eventName] = new List<DataEventHandlerFunction>();
        mListeners[eventName].Add(handler);
    }

    // Delegate equality: a new delegate for the same method removes the one added.
    public void removeEventListener(string eventName, DataEventHandlerFunction handler)
    {
        if (mListeners.ContainsKey(eventName)) mListeners[eventName].Remove(handler);
    }

    /// <summary>
    /// The body is empty, so the SKU is never recorded; Android Native's addProduct adds it to the
    /// products the store looks up when it loads.
    /// </summary>
    public void addProduct(string SKU) { }

    public void loadStore(string base64EncodedPublicKey)
    {
        Dispatch("google_on_billing_setup_finished", new BillingResult(true, null));
    }

    public void retrieveProducDetails()
    {
        Dispatch("google_on_retrieve_produc_finished", new BillingResult(true, null));
    }

    public void purchase(string SKU)
    {
        Engine.Print("AndroidInAppPurchaseManager.purchase " + SKU);
        Dispatch("google_on_product_purchased", new BillingResult(false, new GooglePurchaseTemplate { SKU = SKU }));
    }

    // For a test's own call only (no script calls it): makes the inventory hold a purchase of sku.
    public void AddPurchase(string sku) { mInventory.skus.Add(sku); }

    // For tests: forgets listeners and purchases.
    public static void Reset()
    {
        instance.mListeners.Clear();
        instance.mInventory.skus.Clear();
    }

    void Dispatch(string eventName, object data)
    {
        if (!mListeners.ContainsKey(eventName)) return;
        CEvent e = new CEvent(eventName, data);
        foreach (DataEventHandlerFunction handler in mListeners[eventName].ToArray()) handler(e);
    }
}

public class AndroidInventory
{
    internal readonly HashSet<string> skus = new HashSet<string>();

    public bool IsProductPurchased(string SKU) { return skus.Contains(SKU); }
}

public class BillingResult
{
    public bool isSuccess { get; private set; }
    public GooglePurchaseTemplate purchase { get; private set; }

    public BillingResult(bool isSuccess, GooglePurchaseTemplate purchase) { this.isSuccess = isSuccess; this.purchase = purchase; }
}

public class GooglePurchaseTemplate
{
    public string SKU;
}
