// Stand-in for the in-app billing and wallet plug-ins (CInAppPurchase, AInAppPurchase, GWallet) used by the game's scripts; not their code.
using System.Collections.Generic;
using UnityEngine;

public abstract class ICInAppPurchaseDelegate
{
    public enum BuyProductState { Success, Fail, Cancel }
    public enum RequestProductDataState { Success, Fail, Timeout }
    public enum SyncTransactionsState { Valid, Fail }

    public abstract void SyncTransactionsComplete(SyncTransactionsState state, ICInAppPurchaseTransaction[] transactions);
    public abstract void RequestProductDataComplete(RequestProductDataState state, ICInAppPurchaseProduct[] validProducts);
    public abstract void BuyProductComplete(BuyProductState state, ICInAppPurchaseTransaction transaction);
    public abstract void SubscriptionReceived(string receipt);
}

public class ICInAppPurchaseProduct
{
    readonly string m_id;
    public ICInAppPurchaseProduct(string id) { m_id = id; }
    public string GetProductIdentifier() { return m_id; }
}

public class ICInAppPurchaseTransaction
{
    readonly string m_id;
    public ICInAppPurchaseTransaction(string id) { m_id = id; }
    public string GetProductIdentifier() { return m_id; }
}

/// <summary>
/// The billing service. The store knows every product the game asks about, or only those a test
/// named; a purchase fails unless a test made purchases pay. Answers reach the delegate
/// on the main thread in a later frame; IsTransactionActive is true until then.
/// </summary>
public static class CInAppPurchase
{
    static ICInAppPurchaseDelegate s_delegate;
    static readonly List<string> s_available = new List<string>();
    static readonly List<ICInAppPurchaseTransaction> s_paid = new List<ICInAppPurchaseTransaction>();
    static bool s_purchasesPay;
    static int s_pending;

    /// <summary>The game's own code hands in the delegate that receives the answers.</summary>
    public static void SetDelegate(ICInAppPurchaseDelegate d) { s_delegate = d; }

    public static bool IsAvailable() { return true; }
    public static bool IsTransactionActive() { return s_pending > 0; }

    public static void RequestProductData(string[] productIds)
    {
        List<ICInAppPurchaseProduct> valid = new List<ICInAppPurchaseProduct>();
        foreach (string id in productIds)
            if (Known(id)) valid.Add(new ICInAppPurchaseProduct(id));
        Engine.Print("billing", "request product data: " + string.Join(", ", productIds) + " -> " + valid.Count + " valid");
        ICInAppPurchaseProduct[] products = valid.Count > 0 ? valid.ToArray() : null;
        Answer(d => d.RequestProductDataComplete(ICInAppPurchaseDelegate.RequestProductDataState.Success, products));
    }

    public static void BuyProduct(string productId)
    {
        bool pays = s_purchasesPay && Known(productId);
        Engine.Print("billing", "buy " + productId + " -> " + (pays ? "paid" : "failed"));
        if (!pays)
        {
            Answer(d => d.BuyProductComplete(ICInAppPurchaseDelegate.BuyProductState.Fail, null));
            return;
        }
        ICInAppPurchaseTransaction transaction = new ICInAppPurchaseTransaction(productId);
        s_paid.Add(transaction);
        Answer(d => d.BuyProductComplete(ICInAppPurchaseDelegate.BuyProductState.Success, transaction));
    }

    /// <summary>Restores the purchases paid so far.</summary>
    public static void SyncTransactions()
    {
        ICInAppPurchaseTransaction[] paid = s_paid.ToArray();
        Engine.Print("billing", "sync transactions -> " + paid.Length);
        Answer(d => d.SyncTransactionsComplete(ICInAppPurchaseDelegate.SyncTransactionsState.Valid, paid));
    }

    static bool Known(string id) { return s_available.Count == 0 || s_available.Contains(id); }

    /// <summary>Test hook: the only product ids the store knows (none named: every id).</summary>
    public static void TestSetAvailableProducts(params string[] productIds)
    {
        s_available.Clear();
        s_available.AddRange(productIds);
    }

    /// <summary>Test hook: whether a buy of an available product succeeds (false by default).</summary>
    public static void TestMakePurchasesPay(bool pay) { s_purchasesPay = pay; }

    /// <summary>Test hook: the service stops answering (false by default).</summary>
    public static bool TestNoAnswers;

    static void Answer(System.Action<ICInAppPurchaseDelegate> answer)
    {
        s_pending++;
        if (TestNoAnswers) return;
        PluginCallbacks.Post(() =>
        {
            s_pending--;
            if (s_delegate != null) answer(s_delegate);
            else Engine.Print("billing", "no delegate set: answer dropped");
        });
    }
}

public static class AInAppPurchase
{
    public static bool SubscriptionSupported = true;
}

public static class GWallet
{
    public static bool IsDeviceSupported() { return true; }
    public static bool IsSubscriber() { return false; }
}

public class GWalletSaleInfo
{
    public string m_text;
}

public class GWalletIAPInfo
{
    public string m_itemName;
    public string m_storeSkuCode;
    public int m_currencyValue;
    public string m_displayUrl;
    public GWalletSaleInfo m_sale;
}

public class GWalletSubscriptionInfo
{
    public string m_planName;
    public string m_storeSkuCode;
}

public class GWalletRecommendation
{
    public bool isSubscription;
    public GWalletIAPInfo iap;
    public GWalletSubscriptionInfo sub;
}

/// <summary>The wallet: keeps the hard-currency balance in PlayerPrefs. No server, so no recommendations.</summary>
public static class GWalletHelper
{
    const string BalanceKey = "gwallet_balance";

    public static GWalletRecommendation[] combined_recommendations = new GWalletRecommendation[0];
    /// <summary>Arguments of the menu's notification badge: no notifications.</summary>
    public static object[] ggncount = new object[] { 0 };

    public static int GetBalance() { return PlayerPrefs.GetInt(BalanceKey, 0); }

    public static void AddCurrency(int amount, string activityType, string description)
    {
        PlayerPrefs.SetInt(BalanceKey, GetBalance() + amount);
        Engine.Print("wallet", "+" + amount + " " + activityType + " (" + description + ") balance " + GetBalance());
    }

    public static void SubtractCurrency(int amount, string activityType, string description)
    {
        PlayerPrefs.SetInt(BalanceKey, GetBalance() - amount);
        Engine.Print("wallet", "-" + amount + " " + activityType + " (" + description + ") balance " + GetBalance());
    }

    public static bool IsBillingRecommendationAvailable() { return combined_recommendations.Length > 0; }
    public static bool IsIAPRecommendationAvailable() { return false; }
    public static bool IsGWalletDisplayActive() { return false; }
    public static void LaunchGGNBenefits() { Engine.Print("wallet", "benefits page"); }
    public static void ShowNotification(string placement) { Engine.Print("wallet", "notification " + placement); }
}
