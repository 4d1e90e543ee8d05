using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Plugins.ASocial;

/// <summary>
/// The game's link to the platform services: in-app purchase state, ads and offers, Facebook,
/// leaderboards and achievements, local notifications and analytics events. The purchase state
/// and counters are plain fields the menu and popups poll; LogEvent sends analytics through
/// Kontagent; the service calls go to the platform plug-ins. It also runs the GarvaNix network
/// test cycle (GarvaNixNetworkTests) with the settings' garvanix_network_test_settings.
/// </summary>
public class GlobalManager : MonoBehaviour
{
	public enum IAPErrorCode
	{
		IAPNoError = 0,
		IAPOperationComplete = IAPNoError, // success is no error: the menu and popups test for IAPNoError (0)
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

	static readonly string[] FacebookPermissions = { "publish_stream" };

	ICInAppPurchaseProduct[] m_products;
	float m_buyStartTime;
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
	/// launches. A launch shows the game-start PlayHaven placement. The billing answers reach
	/// this object through its InAppPurchaseDelegate.
	/// </summary>
	void Awake()
	{
		DISABLE_ADS = PlayerPrefs.GetInt("a_da", 0) == 1;
		NeedShowPlayHavenOnGameStart = true;
		IAPIsAvailable = CInAppPurchase.IsAvailable();
		CInAppPurchase.SetDelegate(new InAppPurchaseDelegate(this));
		FeaturedAdsCounter = PlayerPrefs.GetInt("FADsF", 0);
		FeaturedAdsStoreCounter = PlayerPrefs.GetInt("FADsSF", 0);
		bDontShownOnSecondLaunch = PlayerPrefs.GetInt("bDSPC", 0) == 1;
		PrestitialScreenCounter = PlayerPrefs.GetInt("iPC", 0) + 1;
		PlayerPrefs.SetInt("iPC", PrestitialScreenCounter);
	}

	/// <summary>The network test cycle starts once the config is loaded (not in Awake: Config may be loading).</summary>
	void Start()
	{
		// The daily bonus asks for the true time once a launch, from the streak the save holds.
		DailyBonus.Init(true, SaveManager.instance.GetValue<string>("dailyBonus_saveData", string.Empty));
		DailyBonus.EnablePending(true);
		GarvaNixNetworkTests.Init(AJavaTools.GameInfo.GetPackageName(), Const.VERSION_MAJOR + "." + Const.VERSION_MINOR + "." + Const.VERSION_MICRO);
		GarvaNixNetworkTests.Reconfig(Config.instance.GarvaNixTestConfigNode);
	}

	void Update()
	{
		GarvaNixNetworkTests.Tick();
	}

	void OnApplicationPause(bool pause)
	{
		if (pause)
			GarvaNixNetworkTests.Suspend();
		else
			GarvaNixNetworkTests.Resume();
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
		IAPRequestDataComplete = false;
		CInAppPurchase.RequestProductData(productIDs);
	}

	public void IAPBuyProduct(string iap_product)
	{
		IAPBuyProductComplete = false;
		m_buyStartTime = Time.realtimeSinceStartup;
		CInAppPurchase.BuyProduct(iap_product);
	}

	public void IAPSyncTransactions()
	{
		IAPSyncTransactionComplete = false;
		CInAppPurchase.SyncTransactions();
	}

	/// <summary>
	/// True once the store has not answered the last purchase within the settings' IAP timeout.
	/// </summary>
	public bool ShouldTimeOutIAPWaiting()
	{
		return !IAPBuyProductComplete && Time.realtimeSinceStartup - m_buyStartTime > Config.commonSettings.iap_request_timeout_sec;
	}

	// ---- ads and offers

	/// <summary>The banner, unless a purchase turned ads off.</summary>
	public void ShowAd()
	{
		if (!DISABLE_ADS)
			AAds.Banner.Show();
	}

	public void HideAd()
	{
		AAds.Banner.Hide();
	}

	public void OpenTapjoyInterface()
	{
		AAds.Tapjoy.ShowOffers();
	}

	/// <summary>
	/// Offer points the user has earned are paid out by the menu (Menu.TapJoyAward), which then
	/// consumes them.
	/// </summary>
	public void GetServerTapjoyPoints()
	{
		if (AAds.Tapjoy.Points > 0 && Menu.Instance != null)
			Menu.Instance.TapJoyAward(AAds.Tapjoy.Points);
	}

	public void ConsumeServerTapjoyPoints(uint points)
	{
		AAds.Tapjoy.SpendPoints((int)points);
	}

	/// <summary>The "more games" page is PlayHaven's more_games placement.</summary>
	public void OpenPlayHavenInterface()
	{
		SendPlayHavenContentRequest("more_games", true);
	}

	public void SendPlayHavenContentRequest(string placement, bool blocking)
	{
		PlayHaven.Content.Request(placement, blocking);
	}

	// ---- Facebook, leaderboards, achievements, rating

	public void FB_Login()
	{
		Facebook.Login(FacebookPermissions);
	}

	/// <summary>Posts to the user's wall, logging in first when needed.</summary>
	public void FB_PostToWall(string link, string description, string picture, string link_text, string caption_under_link)
	{
		if (!Facebook.IsLoggedIn())
			FB_Login();
		Facebook.PostToWall(link, description, picture, link_text, caption_under_link);
	}

	public void FB_SendRequestToFriend(string msg, string notification)
	{
		if (!Facebook.IsLoggedIn())
			FB_Login();
		Facebook.SendRequest(msg, notification);
	}

	/// <summary>
	/// On this platform the leaderboard lines are the local arcade highscores of GameStatistics,
	/// which are always at hand.
	/// </summary>
	public void StartLoadingLeaderboards()
	{
		LeaderboardDataLoaded = true;
	}

	/// <summary>Only the Amazon build has an achievement service: a completed achievement is synced.</summary>
	public void ReportAchievement(string achievementId, float progress)
	{
		if (AJavaTools.Properties.GetBuildType().Equals("amazon") && progress >= 100.0f)
			Zenmetor.Plugins.ASocial.Amazon.Sync(achievementId, string.Empty);
	}

	/// <summary>The menu's rate box (caption and text are its own), until the game was rated.</summary>
	public void RateApp(string caption, string text)
	{
		if (!SaveManager.instance.gameRated && Menu.Instance != null)
			Menu.Instance.RunRatePrompt();
	}

	// ---- local notifications, diagnostics

	/// <summary>With the push setting off, every scheduled notification is cancelled.</summary>
	public void SetupLocalNotifications()
	{
		if (!SaveManager.instance.settingsNotifications)
		{
			CancelLocalNotifications(LocalNotificationType.DailyBonus);
			CancelLocalNotifications(LocalNotificationType.Inactivity);
		}
	}

	/// <summary>The action text and badge are iOS notification fields; the type tags the notification.</summary>
	public void ScheludeLocalNotification(int delaySec, string message, string action, int badge, LocalNotificationType type)
	{
		ANotificationManager.ScheduleNotificationSecFromNow(delaySec, message, type.ToString());
	}

	public void CancelLocalNotifications(LocalNotificationType type)
	{
		ANotificationManager.CancelNotifications(type.ToString());
	}

	/// <summary>The versions of the ad component, for the debug text.</summary>
	public string GetComponentIDs()
	{
		return "Burstly " + Zenmetor.Burstly.BurstlyMeta.Version + " (SDK " + Zenmetor.Burstly.BurstlyMeta.SDKVersion + ")";
	}
}
