using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's link to the platform services: in-app purchase state, ads and offers, Facebook,
/// leaderboards and achievements, local notifications and analytics events. The purchase state
/// and counters are plain fields the menu and popups poll; LogEvent sends analytics through
/// Kontagent. The service calls themselves belong to the [services] issue.
/// </summary>
public class GlobalManager : MonoBehaviour
{
	public enum IAPErrorCode
	{
		IAPNoError = 0,
		IAPOperationComplete,
		IAPOperationFailed,
		IAPOperationWeirdCode,
		IAPRequestProductTimeout,
		IAPBuyProductCancel
	}

	public enum LocalNotificationType
	{
		DailyBonus,
		Inactivity
	}

	public static bool DISABLE_ADS = false;

	static GlobalManager m_instance;

	public IAPErrorCode IAPErrorCodeValue = IAPErrorCode.IAPNoError;
	public bool IAPIsAvailable;
	public bool IAPRequestDataComplete;
	public bool IAPBuyProductComplete;
	public bool IAPSyncTransactionComplete;

	public bool LeaderboardDataLoaded;
	public bool NeedShowPlayHavenOnGameStart;
	public bool bDontShownOnSecondLaunch;
	public int FeaturedAdsCounter;
	public int FeaturedAdsStoreCounter;
	public int PrestitialScreenCounter;

	ICInAppPurchaseProduct[] m_products;
	Queue<string> m_purchasedProducts = new Queue<string>();

	public static GlobalManager instance
	{
		get
		{
			if (m_instance == null)
			{
				GameObject go = new GameObject("GlobalManager");
				DontDestroyOnLoad(go);
				m_instance = go.AddComponent<GlobalManager>();
			}
			return m_instance;
		}
	}

	/// <summary>
	/// The ad counters the menu saves in PlayerPrefs come back; the prestitial counter counts
	/// launches.
	/// </summary>
	void Awake()
	{
		FeaturedAdsCounter = PlayerPrefs.GetInt("FADsF", 0);
		FeaturedAdsStoreCounter = PlayerPrefs.GetInt("FADsSF", 0);
		bDontShownOnSecondLaunch = PlayerPrefs.GetInt("bDSPC", 0) == 1;
		PrestitialScreenCounter = PlayerPrefs.GetInt("iPC", 0) + 1;
		PlayerPrefs.SetInt("iPC", PrestitialScreenCounter);
	}

	/// <summary>
	/// The Unix epoch as a date string: the launch date of a game never launched before.
	/// </summary>
	public string UnixDate
	{
		get { return new DateTime(1970, 1, 1).ToString(); }
	}

	// ---- analytics: the strings go as st1/st2, the numbers as v, n and l (level, the last one)

	public static void LogEvent(string eventId, int number)
	{
		AStats.Kontagent.LogEvent(eventId, "v", number.ToString());
	}

	public static void LogEvent(string eventId, string step)
	{
		AStats.Kontagent.LogEvent(eventId, "st1", step);
	}

	public static void LogEvent(string eventId, string st1, int chapter)
	{
		AStats.Kontagent.LogEvent(eventId, "st1", st1, "l", chapter.ToString());
	}

	public static void LogEvent(string eventId, string st1, int v1, int v2)
	{
		AStats.Kontagent.LogEvent(eventId, "st1", st1, "v", v1.ToString(), "l", v2.ToString());
	}

	public static void LogEvent(string eventId, string st1, int v1, int v2, int chapter)
	{
		AStats.Kontagent.LogEvent(eventId, "st1", st1, "v", v1.ToString(), "n", v2.ToString(), "l", chapter.ToString());
	}

	public static void LogEvent(string eventId, string st1, int v1, string st2, int chapter)
	{
		AStats.Kontagent.LogEvent(eventId, "st1", st1, "st2", st2, "v", v1.ToString(), "l", chapter.ToString());
	}

	// ---- in-app purchase

	/// <summary>
	/// Keeps the products the store returned (null forgets them).
	/// </summary>
	public void IAPSetProductData(ICInAppPurchaseProduct[] products)
	{
		m_products = products;
	}

	/// <summary>
	/// The store ids of the products the store returned; null before any.
	/// </summary>
	public string[] IAPGetProductData()
	{
		if (m_products == null)
			return null;
		string[] ids = new string[m_products.Length];
		for (int i = 0; i < m_products.Length; i++)
		{
			ids[i] = m_products[i].GetProductIdentifier();
		}
		return ids;
	}

	public void IAPAddPurchasedProductID(string productId)
	{
		m_purchasedProducts.Enqueue(productId);
	}

	/// <summary>
	/// The oldest purchase whose reward has not been applied yet, or null.
	/// </summary>
	public string IAPRetrievePurchasedProduct()
	{
		return m_purchasedProducts.Count > 0 ? m_purchasedProducts.Dequeue() : null;
	}

	/// <summary>
	/// Applies the reward of a purchase that finished while no purchase popup was waiting for it
	/// (e.g. after the payment dialog suspended the game).
	/// </summary>
	public void CheckIAPRetrievePurchasedProduct()
	{
		string productId = IAPRetrievePurchasedProduct();
		if (productId == null)
			return;
		IAPItem item = Config.IAP_List.Items.Find(iap => iap.iap_product == productId);
		if (item != null)
		{
			SaveManager.instance.ApplyReward(item.reward, item.ID, "CREDIT_GC_PURCHASE");
		}
	}

	public void IAPRequestProductData(string[] productIDs)
	{
		throw new NotImplementedException("[services]");
	}

	public void IAPBuyProduct(string iap_product)
	{
		throw new NotImplementedException("[services]");
	}

	public void IAPSyncTransactions()
	{
		throw new NotImplementedException("[services]");
	}

	public bool ShouldTimeOutIAPWaiting()
	{
		throw new NotImplementedException("[services]");
	}

	// ---- ads and offers

	public void ShowAd()
	{
		throw new NotImplementedException("[services]");
	}

	public void HideAd()
	{
		throw new NotImplementedException("[services]");
	}

	public void OpenTapjoyInterface()
	{
		throw new NotImplementedException("[services]");
	}

	public void GetServerTapjoyPoints()
	{
		throw new NotImplementedException("[services]");
	}

	public void ConsumeServerTapjoyPoints(uint points)
	{
		throw new NotImplementedException("[services]");
	}

	public void OpenPlayHavenInterface()
	{
		throw new NotImplementedException("[services]");
	}

	public void SendPlayHavenContentRequest(string placement, bool blocking)
	{
		throw new NotImplementedException("[services]");
	}

	// ---- Facebook, leaderboards, achievements, rating

	public void FB_Login()
	{
		throw new NotImplementedException("[services]");
	}

	public void FB_PostToWall(string link, string description, string picture, string link_text, string caption_under_link)
	{
		throw new NotImplementedException("[services]");
	}

	public void FB_SendRequestToFriend(string msg, string notification)
	{
		throw new NotImplementedException("[services]");
	}

	public void StartLoadingLeaderboards()
	{
		throw new NotImplementedException("[services]");
	}

	public void ReportAchievement(string achievementId, float progress)
	{
		throw new NotImplementedException("[services]");
	}

	public void RateApp(string caption, string text)
	{
		throw new NotImplementedException("[services]");
	}

	// ---- local notifications, diagnostics

	public void SetupLocalNotifications()
	{
		throw new NotImplementedException("[services]");
	}

	public void ScheludeLocalNotification(int delaySec, string message, string action, int badge, LocalNotificationType type)
	{
		throw new NotImplementedException("[services]");
	}

	public void CancelLocalNotifications(LocalNotificationType type)
	{
		throw new NotImplementedException("[services]");
	}

	public string GetComponentIDs()
	{
		throw new NotImplementedException("[services]");
	}
}
