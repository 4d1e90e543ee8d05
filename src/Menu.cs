/*
 * Runs the game's main menu, built as a Scaleform movie that Awake loads from a platform-specific
 * path. Every command the movie sends goes through OnScaleformCommand to a handler that reads or
 * changes save data, store configuration or arcade state, and the handler pushes results back with
 * CallScaleform. Update polls purchase results, hard-currency changes and Facebook login each
 * frame, while InvokeRepeating timers started by OnBecomeVisible check the daily bonus, daily deal
 * and leaderboards. Counters held in GlobalManager and mirrored into PlayerPrefs decide when
 * full-screen ads appear at launch, on resume and on store entry. A static instance, set in Awake
 * and cleared in OnDestroy, lets other code reach the menu.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Zenmetor.Plugins.ASocial;

/// <summary>
/// One component bridges the menu movie and the shared managers: state such as currencies, chapters
/// and inventory lives in SaveManager, GlobalManager and Config, and this class mostly translates
/// between them and ActionScript calls.
/// </summary>
public class Menu : MonoBehaviour
{
	#region Member constants
	/// <summary>
	/// Fallback item for "request_iaps_for_item" when the movie sends "undefined" fields; it is
	/// then paired with quantity 3.
	/// </summary>
	private const string MEDKIT_ID = "medikit_01";
	private const string AIRSTRIKE_01_ID = "airstrike_01";
    /// <summary>
    /// Granted in CheckForNextChapter when the new chapter has no unlocked store item: three of
    /// them are added through BuyEquip at price zero.
    /// </summary>
    private const string AIRSTRIKE_02_ID = "airstrike_02";
    private const string AIRSTRIKE_03_ID = "airstrike_03";
    #endregion

    #region Member variables
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null before the menu wakes and after
	/// it is destroyed.
	/// </summary>
	static Menu m_Instance;
	/// <summary>
	/// Created in Awake; CallScaleform dereferences it, so no call into the movie can happen before
	/// Awake has run.
	/// </summary>
	ScaleformMovie m_movie;
	
	/// <summary>
	/// Receives the return value of every InvokeAS call through a ref argument and is overwritten
	/// by each call.
	/// </summary>
	object 		m_scaleformResult;
	/// <summary>
	/// Besides being scrolled and reset, its renderer's enabled flag serves as the "map is on
	/// screen" test in RequestCheckDailyBonus, CheckDailyBonus and OnApplicationPause.
	/// </summary>
	public Transform m_mapBackgroundTr;
	
	string m_currentWeaponID;
    /// <summary>
    /// Day shown by the daily-bonus test button; it runs 1 to 15 and wraps back to 1.
    /// </summary>
    int m_dailyBonusTestDay = 1;
	
	/// <summary>
	/// The three resource names are chosen between in Awake by platform and aspect ratio, and
	/// ".bytes" is appended to the chosen one.
	/// </summary>
	public string EditorMenuResourceName ;
	public string EditorWideMenuResourceName ;
	public string DeviceMenuResourceName ;	
	/// <summary>
	/// The three ad frequencies below are overwritten in Awake from the build type, so values set
	/// on the component have no effect at run time.
	/// </summary>
	public int FeaturedAdsFrequency = 8;
	public int FeaturedAdsStoreFrequency = 4;
	public int PrestitialScreenFrequency = 7;
	/// <summary>
	/// Found lazily by ScrollMap the first time it is needed when left unset.
	/// </summary>
	public PixelPerfectCamera m_PCamera;
	/// <summary>
	/// Set true by OnBecomeVisible and by the "OpenMap" command; EnableMap shows or hides the
	/// banner ad only while it is true, and the pause handler checks it before showing the
	/// forced-upgrade box.
	/// </summary>
	public bool m_menuVisible = false;
	/// <summary>
	/// Store item whose IAP suggestions wait for product data; Update sends them once the data
	/// arrives without error and then clears this field.
	/// </summary>
	StoreItem m_itemIapsAreRequestedFor = null;
	/// <summary>
	/// IAP item picked by the last "iap" panel action; the TStore confirmation and Update's failure
	/// logging read it afterwards.
	/// </summary>
	IAPItem m_buyItem;
	private int failCount = 0;
	private bool m_showPlayHaven = true;
	private int _wideScreenCorrection = 0;
	private bool requestFeaturedApp = true;
	/// <summary>
	/// Set when the store opens; the next EnableMap(true) clears it and logs a single Exit_Market
	/// event.
	/// </summary>
	private bool wasInStore = false;
    /// <summary>
    /// Latch so UpdateDailyDeal handles an expired deal once; CheckDailyDeal resets it when a new
    /// deal starts.
    /// </summary>
    private bool m_dailyDealOutdated = false;
    /// <summary>
    /// Limits the game-finished message box to one showing per lifetime of this component.
    /// </summary>
    private bool m_gameFinishedShown = false;
    /// <summary>
    /// True while a product-data request is pending; Update polls for completion and the bank shows
    /// a non-blocking wait indicator meanwhile.
    /// </summary>
    private bool m_waitingBankItems = false;
    /// <summary>
    /// True from the start of a purchase until Update sees completion, loss of network, or a
    /// timeout.
    /// </summary>
    private bool m_waitingIAPpurchase = false;
	private float m_iapSimulationRequestTimeLeft = 0;	
	#endregion

    /// <summary>
    /// Snapshot of GlobalManager.LeaderboardDataLoaded taken in OnBecomeVisible; UpdateLeaderboards
    /// flips it on the first load it observes so the pending leaderboard line is refreshed once.
    /// </summary>
    private bool m_leaderboardsLoaded = false;
	/// <summary>
	/// Location whose arcade leaderboard line should be redrawn when leaderboard data finishes
	/// loading; empty means none.
	/// </summary>
	private string m_locationIdLeaderboardNeedsUpdatingFor = string.Empty;
	/// <summary>
	/// Starts at -1 so the first Update finds a difference and sends player info, unless hard
	/// currency is itself -1.
	/// </summary>
	private int previous_hc = -1;
    private int previous_badgecount = -1;	
    private bool tapjoyWasOpenLastFrame = false;
	#region Properties
	//Make this singleton for easy accessibiltiy anywhere
	public static Menu Instance 
	{
		get{ return m_Instance; }
	}
	#endregion
    #region Member methods
    void Awake()
    {
        // Debug builds halve the thresholds (4, 2, 3 instead of 8, 4, 7), so featured and
        // prestitial ads come up more often while testing.
        FeaturedAdsFrequency = Debug.isDebugBuild ? 4 : 8;
        FeaturedAdsStoreFrequency = Debug.isDebugBuild ? 2 : 4;
        PrestitialScreenFrequency = Debug.isDebugBuild ? 3 : 7;
		// The instance is published before anything else in Awake so code triggered by the
		// following calls can already reach the menu.
		m_Instance = this;
		SaveManager.instance.Save();

        // Marks product data as not yet received so the first bank request fetches it afresh.
        ResetProductData();
		
		//required components
		m_movie = gameObject.AddComponent<ScaleformMovie>();
		m_movie.ScaleMode = ScaleformScaleMode.NoBorder;		
		
		_wideScreenCorrection = 0;
		string menuResourceName = this.EditorMenuResourceName;
        
		// Android and iPad 2 devices start from the editor menu, all other devices from the device
		// menu.
		if ((Application.platform == RuntimePlatform.Android) || QualitySetter.IPad2Device)
        {
			menuResourceName = this.EditorMenuResourceName;
		}
		else
        {
			menuResourceName = this.DeviceMenuResourceName;
		}

        // Outside Android a wide screen replaces the earlier choice: 1136x640 gives 1.775, above
        // 1.6, so the wide menu is used, while 1024x768 gives about 1.33 and keeps the earlier
        // one.
        if ((Application.platform != RuntimePlatform.Android) && ((float)Screen.width / (float)Screen.height > 1.6f) )
        {
			menuResourceName = this.EditorWideMenuResourceName;
			_wideScreenCorrection = 110;
		}

		menuResourceName += ".bytes";
		// The path prefix depends on the platform: iOS reads from "Raw/", other non-Android
		// platforms from a relative "StreamingAssets/" path.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
			menuResourceName = "Raw/" + menuResourceName;
		}
		else if (Application.platform == RuntimePlatform.Android)
        {
			// On Android the name built above is discarded and the movie is read straight from
			// inside the application package.
			menuResourceName = "jar:file://" + Application.dataPath + "!/assets/Menu/editor_menu.bytes";
			// Localized Korean or Japanese menu folders are picked only when the build is not the
			// default "google" build with default locale.
			if (AJavaTools.Properties.GetBuildType() != "google" ||
			    AJavaTools.Properties.GetBuildLocale() != "default")
			{
				if (Application.systemLanguage == SystemLanguage.Korean)
				{
					menuResourceName = "jar:file://" + Application.dataPath + "!/assets/Menu_KO/editor_menu.bytes";
				}
				else if (Application.systemLanguage == SystemLanguage.Japanese)
				{
					menuResourceName = "jar:file://" + Application.dataPath + "!/assets/Menu_JA/editor_menu.bytes";
				}
			}
			
		}
		else
		{
			menuResourceName = "StreamingAssets/" + menuResourceName;
		}
		
		// The movie bytes are read right after the request object is created, and the buffer is
		// handed to the movie in the same frame.
		WWW www = new WWW(menuResourceName);
		
		//or we could do async load, but it could take some time after that to initialized
		m_movie.LoadBuffer(www.bytes);

		// Logs that the main menu finished loading, with the event type "Load".
		AStats.Kontagent.LogEvent("Main_Menu_Load_Complete", new string[] {
			"st1", "Load"
		});
		
		// From here on every command raised by the movie reaches OnScaleformCommand.
		m_movie.CallbackDelegate = OnScaleformCommand;

	}
	
	void Start ()
	{
		// The platform string lets the movie tell development builds ("unity_debug") from release
		// builds ("unity").
		if (Configuration.Instance.IS_DEVELOPMENT_BUILD)
		{
			Debug.Log ("set unity platform - debug");
			CallScaleform("_global.setUnityPlatform", "unity_debug");
		}
		else
		{
			Debug.Log ("set unity platform - release");
			CallScaleform("_global.setUnityPlatform", "unity");
		}		
		GlobalManager.instance.IAPSyncTransactions();
		
		// Both tutorial conditions can call startTutorial, so with both set the movie receives it
		// twice.
		if (Main_Test_Script.dbg_run_menu_tutorial)
			CallScaleform("_global.startTutorial", "");
		
		if (SaveManager.instance.needToLoadSecondTutorialMission)
			CallScaleform("_global.startTutorial", "");

        // After a won mission that has outro text the music stays off; the outro-closed command or
        // a later popup check turns it back on.
        if (SessionData.instance.missionData != null && SessionData.instance.isWon && SessionData.instance.missionData.description_outro != String.Empty)
        {
            MusicController.Instance.enabled = false;
        }
		SaveManager.instance.transferHC();
		RefreshGWalletAds ();
		CallScaleform("_global.setGGNBadge", GWalletHelper.ggncount);		
		AAds.Tapjoy.GetPoints();
		// Launch counting: at or above the threshold ads are shown and showFeaturedAds resets the
		// counter; otherwise the counter goes up and is saved under "FADsF". With frequency 8, a
		// counter of 8 shows ads and becomes 0, a counter of 3 becomes 4.
		if (GlobalManager.instance.FeaturedAdsCounter >= FeaturedAdsFrequency) {
			showFeaturedAds(false);
		}
		else {
			
			GWalletHelper.ShowNotification("LAUNCH");
			GlobalManager.instance.FeaturedAdsCounter ++;
			PlayerPrefs.SetInt("FADsF", GlobalManager.instance.FeaturedAdsCounter);// save value
			Debug.Log("** GlobalManager.instance.FeaturedAdsCounter = " + GlobalManager.instance.FeaturedAdsCounter);
		}
		// Progression and Facebook button state are pushed at start so the map shows them before
		// any command arrives.
		SetProgression();
        SetFacebookStatus();
        m_showPlayHaven = true;
		Debug.Log("Menu.Start");
    }
	
	/// <summary>
	/// Enables the wallet panel on supported devices and hides the more-games entry on "tstore"
	/// builds; it runs at Start and again whenever the map opens.
	/// </summary>
	public void RefreshGWalletAds()
	{
		if (GWallet.IsDeviceSupported())
		{
			CallScaleform("_global.setGWalletEnabled");
		}
		
		if (AJavaTools.Properties.GetBuildType() == "tstore")
		{
			CallScaleform("_global.setMoreGamesDisabled");
		}		
	}

    /// <summary>
    /// Clearing the completion flag and the product data makes RequestBankItems and
    /// RequestIapsForItem issue a new product request next time.
    /// </summary>
    private void ResetProductData()
    {
        GlobalManager.instance.IAPRequestDataComplete = false;
        GlobalManager.instance.IAPSetProductData(null);
    }
    /// <summary>
    /// On pause, product data is discarded and requested again when IAP is not available; on
    /// resume, the same launch-counter rule as Start decides about featured ads and the bank is
    /// refreshed.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            ResetProductData();
            if (!GlobalManager.instance.IAPIsAvailable)
            {
                RequestBankItems();
            }
        }
        // A forced upgrade that requires quitting is shown again on pause, but only while the menu
        // is visible with the map on screen.
        if (pause && m_menuVisible && m_mapBackgroundTr.renderer.enabled && DLC_ForcedUpgrade.instance != null
            && DLC_ForcedUpgrade.instance.NeedToShowForcedUpgrade && DLC_ForcedUpgrade.instance.NeedToQuit)
        {
            CheckForcedUpgradeOrGameFinished();
        }

        // Resume runs the same counting as Start: at the threshold ads are shown, otherwise the
        // counter is increased and saved under "FADsF".
        if (!pause)
        {
        	AAds.Tapjoy.GetPoints();
			Debug.Log("on resume featured ads");

			if (GlobalManager.instance.FeaturedAdsCounter >= FeaturedAdsFrequency) {
				Debug.Log("show featured");
				showFeaturedAds(false);
			}
			else {
				Debug.Log("increment featured");
				GlobalManager.instance.FeaturedAdsCounter ++;
				PlayerPrefs.SetInt("FADsF", GlobalManager.instance.FeaturedAdsCounter);// save value
				Debug.Log("** GlobalManager.instance.FeaturedAdsCounter = " + GlobalManager.instance.FeaturedAdsCounter);
			}
            if (!GlobalManager.instance.IAPIsAvailable)
            {
                SendBankItems();
            }
        }
    }
	/// <summary>
	/// Arguments arrive as one string; most cases split it on single spaces and index the fields
	/// directly, while the analytics cases need exactly two fields and "panel_action" at least
	/// three.
	/// </summary>
	void OnScaleformCommand (string command, string args)
	{
		// "debug_log" is excluded here because its own case logs the text with a prefix.
		if (command != "debug_log")
		{
			Debug.Log("OnScaleformCommand, \"" + command + "\" " + args);
		}
		switch (command)
		{
		case "debug_log":
			Debug.Log ("[Scaleform]: " + args);
			break;
			
		case "get_locations":
			SendLocationsData();
			break;
			
		case "get_location_mission":
			// argsSplit is declared in this case and reused by later cases, since all cases of a
			// switch share one scope.
			string[] argsSplit = args.Split(new char[] {' '});
			SendLocationMissionData(argsSplit[0], argsSplit[1]);
			break;
        case "arcade_mission_pressed":
            OnArcadeButtonPressed();
            break;
        case "arcade_location_selected":
            OnArcadeLocationSelected(args);
            break;
        case "action_mode_resume_selected":
            OnArcadeResumeSelected();
            break;
		case "mission_screen_closed":
            MenuSounds.StopVoiceover();
			break;
		case "resume_music_if_paused":
			MusicController.Instance.enabled = true;
			break;
		case "mission_outro_closed":
            MenuSounds.StopVoiceover();
            // Music resumes only if neither a level-up sequence nor a forced-upgrade or
            // game-finished box starts; when CheckForNextChapter returns true the second check is
            // not run.
            if (!CheckForNextChapter() && !CheckForcedUpgradeOrGameFinished())
            {
                MusicController.Instance.enabled = true;
            }
			break;
		case "log_analytics":
			// Analytics commands are dropped silently unless the text splits into exactly two
			// fields.
			argsSplit = args.Split(new char[] {' '});
			if (argsSplit.Length == 2)
			{
				LogAnalytics(argsSplit[0], argsSplit[1]);
			}
			break;
            
		case "log_analytics_daily_deal_buy":
			argsSplit = args.Split(new char[] {' '});
			if (argsSplit.Length == 2)
			{
				LogAnalyticsDailyDealBuy(argsSplit[0], argsSplit[1]);
			}
			break;
		case "log_analytics_buyiap":
			argsSplit = args.Split(new char[] {' '});
			if (argsSplit.Length == 2)
			{
				LogAnalyticsBuyIAP(argsSplit[0], argsSplit[1]);
			}			
			break;
		case "log_analytics_buyweapon":
			argsSplit = args.Split(new char[] {' '});
			if (argsSplit.Length == 2)
			{
				LogAnalyticsBuyWeapon(argsSplit[0], argsSplit[1]);
			}	
			break;
		case "play_location_mission":
			argsSplit = args.Split(new char[] {' '});
			PlayLocationMission(argsSplit[0], argsSplit[1]);
			break;
		case "ggn_button_pressed":
			OnGGNButtonPressed();
			break;
		case "on_vip_benefits_button":
			OnVipBenefitsButtonPressed();
			break;
		case "get_all_store_data":
			SendAllStoreData();
			break;
		case "get_texts":
			SendTexts();
			break;
		case "get_player_info":
			SendPlayerInfo();
			SendPlayerBackpack();
			SendSettings();
			break;
		case "unlock_all_locations":
				OnArcadeUnlockAllLocations();
			break;
		case "unlock_all_locations_no_money":
			// Records a failed unlock-all attempt with "0"; the successful path in
			// OnArcadeUnlockAllLocations logs the same event with "1".
			GlobalManager.LogEvent("FC_ARCADE_MODE_UNLOCK_ALL_LOCATIONS", "0", Config.commonSettings.arcadeUnlockAllLocationsPrice, SaveManager.instance.hardCurrency, SaveManager.instance.currentChapter.number);
			break;
		case "check_daily_bonus":
			CheckDailyBonus();
			break;
		case "setting_switched":
			argsSplit = args.Split(new char[] {' '});
			// Setting names and states come from the movie as two space-separated words, for
			// example "music off".
			SwitchSetting(argsSplit[0], argsSplit[1]);
			break;
		case "update_store_item":
			// An unknown ID yields null here, and SetStoreItem returns without sending anything.
			SetStoreItem(Config.store.GetItemByID(args));
			break;
        case "get_free_gold":
            RunTapjoy();
            break;
        case "facebook_map_button":
			// Each Facebook action first checks the network; without it the player sees the
			// purchase-failure caption with the network error text.
			if (NativeUtils.IsNetworkAvailable())
			{
				GlobalManager.instance.FB_Login(); 
			}
			else
			{
				RunMessageBox(TextManager.getString("purchase_fail_caption"),
						TextManager.getString("iap_result_message_fail_network"), 
						TextManager.getString("button_ok"), "", true, "");
			}
            break;
        case "facebook_friends_button":
			if (NativeUtils.IsNetworkAvailable())
			{
				string fb_challenge_friends_message = string.Format(TextManager.getString("fb_challenge_friends_message"),
				                                                    SessionData.instance.arcadeFinalScore,
				                                                    SessionData.instance.arcadeFinalLocationName);
				GlobalManager.instance.FB_SendRequestToFriend(fb_challenge_friends_message,
				                                              TextManager.getString("fb_challenge_friends_notification"));
			}
			else
			{
				RunMessageBox(TextManager.getString("purchase_fail_caption"),
				              TextManager.getString("iap_result_message_fail_network"), 
				              TextManager.getString("button_ok"), "", true, "");
			}
            break;
        case "facebook_share_positive":
			if (NativeUtils.IsNetworkAvailable())
			{
				string link = Config.commonSettings.fb_boast_level_link;
				string description = TextManager.getString("fb_boast_level_description");
				// The chapter number is appended as a "level" query to the picture URL.
				string picture_url = Config.commonSettings.fb_boast_level_picture_url + "?level=" + SaveManager.instance.currentChapter.number;
				string action_link_text = TextManager.getString("fb_boast_level_link_text");
				string action_link_url = string.Format(TextManager.getString("fb_boast_level_caption_under_link"),
				                                        SaveManager.instance.currentChapter.prevBossName,
				                                        SaveManager.instance.currentChapter.number);
				GlobalManager.instance.FB_PostToWall(link, description, picture_url, action_link_text, action_link_url);
				// Re-enables the level-up screen panels after the post is sent.
				CallScaleform("_root._lvl_screen.EnablePanels", "");
			}
			else
			{
				RunMessageBox(TextManager.getString("purchase_fail_caption"),
				              TextManager.getString("iap_result_message_fail_network"), 
				              TextManager.getString("button_ok"), "", true, "");
			}
            break;
        case "facebook_share_negative":
            break;
		case "get_more_games":
			RunPlayhaven();
			break;
		case "request_iaps_for_item":
			argsSplit = args.Split(new char[] {' '});
			// If either field arrives as "undefined" the request falls back to the medkit with
			// quantity 3.
			if (argsSplit[0] == "undefined" || argsSplit[1] == "undefined")
			{
				RequestIapsForItem(MEDKIT_ID, 3);			
			}
			else
			{
				RequestIapsForItem(argsSplit[0], int.Parse(argsSplit[1]));
			}
			break;
		case "request_bank_items":
			RequestBankItems();
			break;
		case "openfeint_pressed":
				OnOpenfeintPressed();
			break;
		case "on_enter_tutorial_step":
			OnEnterTutorialStep(args);
			break;
			
		case "equip_weapon":
			argsSplit = args.Split(new char[] {' '});
			EquipWeapon(argsSplit[0], int.Parse(argsSplit[1]));
			break;
        case "request_exitprompt":
            RunExitPrompt();
            break;
		case "get_weapon_data":
			Assert.Test(false);
			SendWeaponData(args);
			break;
        case "buy_equip":
			argsSplit = args.Split(new char[] {' '});
			BuyEquip(argsSplit[0], int.Parse(argsSplit[1]), int.Parse(argsSplit[2]), int.Parse(argsSplit[3]));
            break;
        case "buy_weapon":
			argsSplit = args.Split(new char[] { ' ' });
			BuyWeapon(argsSplit[0], int.Parse(argsSplit[1]), int.Parse(argsSplit[2]));
            break;
		case "buy_upgrades":
			// Trimming first keeps a trailing space from yielding an empty ID; the first token is
			// the weapon, the rest are its parts.
			string[] parts = args.Trim().Split(new char[] { ' ' });
			BuyUpgrades(parts);
			break;
        case "buy_pack":
			argsSplit = args.Split(new char[] {' '});
			BuyPack(argsSplit[0], int.Parse(argsSplit[1]), int.Parse(argsSplit[2]));
            break;
        case "buy_bank_item":
            BuyBankItem(args);
            break;
		case "scroll_map":
			argsSplit = args.Split(new char[] {' '});
			// Invariant culture makes "1.5" parse the same on every device locale; the delta moves
			// the native map background and is then passed on to the movie.
			ScrollMap(float.Parse(argsSplit[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(argsSplit[1], System.Globalization.CultureInfo.InvariantCulture));
			//hacky
			CallScaleform("_root.MoveMap", float.Parse(argsSplit[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(argsSplit[1], System.Globalization.CultureInfo.InvariantCulture));
			break;
		case "enable_map":
			// Any positive number shows the map; zero or a negative number hides it.
			EnableMap(int.Parse(args) > 0);
			break;
        case "message_box_button_pressed":
            argsSplit = args.Split(new char[] { ' ' });
            int button = 0;
            // TryParse leaves 0 when the first field is not a number, and the handlers only act on
            // button 1 or on the forced-upgrade box.
            int.TryParse(argsSplit[0], out button);
            OnMessageBoxButtonPressed(button, argsSplit[1]);
            break;
        case "debug_button":
            Debug_Button();
            break;
        case "on_daily_bonus_test_buton":
            // Test button: shows the bonus for the current test day and advances it, so after day
            // 15 it starts again at 1.
            ShowDailyBonus(m_dailyBonusTestDay);
            ++m_dailyBonusTestDay;
            if (m_dailyBonusTestDay > 15)
            {
                m_dailyBonusTestDay = 1;
            }
            break;
        case "play_sound":
            MenuSounds.Play(args);
            break;
        case "panel_action":
            argsSplit = args.Split(new char[] { ' ' });
            if (argsSplit.Length >= 3)
            {
                OnPanelAction(argsSplit[0], argsSplit[1], argsSplit[2]);
            }
            break;
        case "arcade_recap_dismissed":
            break;
        case "on_open_store":
			Debug.Log("on_open_store: " + GlobalManager.instance.FeaturedAdsStoreCounter + " " + FeaturedAdsStoreFrequency);
            // Store entries use their own counter and threshold, saved under "FADsSF", with the
            // same rule as launches: at the threshold ads show and the counter resets, otherwise
            // it grows by one.
            if (GlobalManager.instance.FeaturedAdsStoreCounter >= FeaturedAdsStoreFrequency) {
				Debug.Log("on_open_store showFeaturedAds!");
				showFeaturedAds(true);
			}
			else {

				GWalletHelper.ShowNotification("STORE");

				Debug.Log("on_open_store else!");
				GlobalManager.instance.FeaturedAdsStoreCounter ++;
				Debug.Log("on_open_store: " + GlobalManager.instance.FeaturedAdsStoreCounter);
				PlayerPrefs.SetInt("FADsSF", GlobalManager.instance.FeaturedAdsStoreCounter);// save value
				Debug.Log("on_open_store ** GlobalManager.instance.FeaturedAdsStoreCounter = " + GlobalManager.instance.FeaturedAdsStoreCounter);

			}
			// Marks the visit so the next map display logs Exit_Market.
			wasInStore = true;
            AStats.Kontagent.LogEvent("Enter_Market", new string[] {
				"st1", "Economy",
				"st2", "IAP",
                "l", SaveManager.instance.currentChapter.number.ToString()
			});
            // The argument names the tab; "store" and "bank" each pick a placement, with tutorial
            // variants while the second tutorial mission is still pending, and the request goes
            // out after a 0.25 second delay.
            if (args == "store")
            {
                if (!SaveManager.instance.needToLoadSecondTutorialMission)
                {
                    StartCoroutine(ShowPlayHavenDelayed(0.25f, "store_launch", false));
                }
                else
                {
                    StartCoroutine(ShowPlayHavenDelayed(0.25f, "tutorial_store_enter", false));
                }
            }
            if (args == "bank")
            {
                if (!SaveManager.instance.needToLoadSecondTutorialMission)
                {
                    StartCoroutine(ShowPlayHavenDelayed(0.25f, "bank_launch", false));
                }
                else
                {
                    StartCoroutine(ShowPlayHavenDelayed(0.25f, "tutorial_bank_enter", false));
                }
            }
            break;
		case "map_vip_button":
			// Gold and silver buttons are handled below; this one jumps straight to the bank tab.
			CallScaleform("_global.openStore", "bank");
			MenuSounds.Play("Sound.ButtonPress");
			break;
		case "map_gold_button":
		case "map_silver_button":
			MenuSounds.Play("Sound.ButtonPress");
			Application.OpenURL("http://m.vendor.example/android/vip-club?navbar=N");
			break;
// handling GWallet Ads actions
		case "gWallet_gold":
			Debug.Log("OnGold");
			MenuSounds.Play("Sound.ButtonPress");
			OnPanelAction("android_vip_1", "iap", "");
			CallScaleform("_global.openMap", "");
			break;			
		case "gWallet_silver":
			Debug.Log("OnSilver");
			MenuSounds.Play("Sound.ButtonPress");
			OnPanelAction("android_vip_2", "iap", "");
			CallScaleform("_global.openMap", "");
			break;			
		case "gWallet_benefits":
			MenuSounds.Play("Sound.ButtonPress");
			Debug.Log("OnBenefit");
			Application.OpenURL("http://m.vendor.example/android/vip-club?navbar=N");
			break;
		// Marks the menu visible and tells the movie, like OnBecomeVisible, but starts no timers
		// and runs no popup checks.
		case "OpenMap": {
			Debug.Log("Scaleform: openMap CallBack");
			m_menuVisible = true;
			CallScaleform("_root.onBecomeVisible", "");
			RefreshGWalletAds();
			break;
		}
			
		}
	}


	/// <summary>
	/// Shows or hides the map background, logs leaving the store once, and shows or hides the
	/// banner ad only while the menu is visible and neither the boss nor the second tutorial
	/// mission is pending.
	/// </summary>
	void EnableMap(bool map_enabled)
	{
		Debug.Log("EnableMap = " + map_enabled +  " ??");
		if ((wasInStore == true) && (map_enabled == true))
		{
			wasInStore = false;
			AStats.Kontagent.LogEvent("Exit_Market", new string[] {
				"st1", "Economy",
				"st2", "IAP",
				"l", SaveManager.instance.currentChapter.number.ToString()
			});
		}
		m_mapBackgroundTr.renderer.enabled = map_enabled;
		if (m_menuVisible && ( ! SaveManager.instance.needToLoadBossTutorialMission ) && ( ! SaveManager.instance.needToLoadSecondTutorialMission ))
		{
			if (map_enabled)
			{
				GlobalManager.instance.ShowAd();
			}
			else
			{
				GlobalManager.instance.HideAd();
			}
		}

		//This seems completely absurd yet necessary, otherwise the map won't fully disappear in menu when loading missions.
		UnityEngine.Vector3 position = new UnityEngine.Vector3(0, 0, m_mapBackgroundTr.transform.localPosition.z);
		m_mapBackgroundTr.transform.localPosition = position;
	}
	
	void OnDestroy(){
		m_Instance = null;
	}
	
	/// <summary>
	/// Single entry point into ActionScript; values are passed through in order and must match the
	/// parameters of the named function.
	/// </summary>
	void CallScaleform(string functionName, params object[] values)
	{
		m_movie.InvokeAS(functionName, ref m_scaleformResult, values);
	}
	
	/// <summary>
	/// Sends one pin per unlocked current mission (boss or normal), one per elite mission with its
	/// mission index plus one, and an arcade pin from chapter 2 on whose other fields are
	/// placeholders.
	/// </summary>
	void SendLocationsData()
	{
		List<LocationData> allLocations = Config.instance.allLocationData;
		foreach (LocationData location in allLocations)
		{
			MissionData mission = location.currentMission;
			string pinType = (mission.isBossMission)?"boss":"normal";
			if (!mission.locked)
			{
				CallScaleform("_root.addMission", 
				              location.location_id, 
				              mission.title, 
				              location.title, 
				              location.map_slot_index, 
				              SaveManager.instance.GetLocationCurrentMissionIndex(location.location_id, mission.missionType),
				              pinType);
			}

			mission = location.eliteMission;
			if (mission != null)
			{
				CallScaleform("_root.addMission", 
				              location.location_id, 
				              mission.title, 
				              location.title,
				              location.map_slot_index,
				              SaveManager.instance.GetLocationCurrentMissionIndex(location.location_id, mission.missionType) + 1,
				              "elite");				
			}

		}
		
		if (SaveManager.instance.currentChapter.number > 1)
		{
			CallScaleform("_root.addMission", 
			              "not important",
			              TextManager.getString("arcade_map_mission_title"), 
			              "not important", 
			              0, 
			              0,
			              "arcade");
		}		

		// The movie expects every pin to be added before this signal, and the loading screen
		// closes only after it.
		CallScaleform("_root.onAllMissionsAdded");
		SceneLoader.CloseLoadingScreen();
	}
	
	/// <summary>
	/// Shows the mission panel for a location; an unknown location ID returns without any change.
	/// </summary>
	void SendLocationMissionData(string locationID, string missionType)
	{
		LocationData location = Config.instance.GetLocationDataForID(locationID);
		if (location==null)
			return;

        SendSecretText();
		// Only arcade requests keep a location pending for the leaderboard refresh; every other
		// type clears it.
		m_locationIdLeaderboardNeedsUpdatingFor = string.Empty;
		MissionData mission;
		if (missionType == "elite")
		{
			mission = location.eliteMission;
		}
		else if (missionType == "arcade")
		{
			m_locationIdLeaderboardNeedsUpdatingFor = locationID;
			mission = location.currentArcadeMission;
		}
		else
		{
			mission = location.currentMission;
		}
		
		string rewardType;
		int rewardQuantity;
		
		// A mission pays hard currency when it has any, else soft: hard 0 and soft 500 sends "sc"
		// and 500.
		if (mission.reward_per_mission.hard > 0)
		{
			rewardType = "hc";
			rewardQuantity = mission.reward_per_mission.hard;
		}
		else
		{ 
			rewardType = "sc"; 
			rewardQuantity = mission.reward_per_mission.soft; 
		}
		
		string descriptionString = string.Empty;
		// Story and elite missions clear the leaderboard and send their description; arcade
		// missions send an empty description and the location's high score instead.
		if (missionType != "arcade")
		{
			CallScaleform("_global.setLeaderboard", "-1");
			descriptionString = mission.description;
		}
		else
		{
			SetLeaderboard(mission.location_id);
		}

		CallScaleform("_root.showMission", 
		              locationID, 
		              mission.title, 
		              descriptionString,
		              mission.recommendedWeaponID, 
		              missionType, 
		              mission.previewImage, 
		              rewardType,
		              rewardQuantity);
		
		if (mission.voiceover_intro != null)
	    {	
		 	MenuSounds.PlayVoiceover(mission.voiceover_intro);
		}
	}

	/// <summary>
	/// Only the last character of the location ID selects the statistic, so "location_2" reads
	/// "arcade_scores_location_2"; IDs are expected to end in a single digit.
	/// </summary>
	void SetLeaderboard(string locationID)
	{
		int highscore = GameStatistics.getValue("arcade_scores_location_" + locationID[locationID.Length - 1]);
		CallScaleform("_global.setLeaderboard",
		              "-1",
		              TextManager.getString("leaderboard_android") + highscore);
	}

	/// <summary>
	/// Only base missions get the outro panel; the outro voiceover plays for any mission type that
	/// has one.
	/// </summary>
	void SendLocationMissionDataOutro(MissionData missionData)
	{
		string locationID = missionData.location_id;
		m_locationIdLeaderboardNeedsUpdatingFor = string.Empty;
        if (missionData.missionType == MissionData.Type.Base)
		{
			CallScaleform("_global.setLeaderboard", "-1");
            CallScaleform("_root.showMissionOutro", 
			              locationID, 
                          missionData.title,
                          missionData.description_outro, 
			              "outro", 
                          missionData.previewImage);
		}

        if (missionData.voiceover_outro != null)
		{
			MenuSounds.PlayVoiceover(missionData.voiceover_outro);
		}
	}

	/// <summary>
	/// Elite missions are started with true as the second argument, arcade and normal missions with
	/// false.
	/// </summary>
	void PlayLocationMission(string locationID, string missionType)
	{
		SessionData sessionData = SessionData.instance;

		if (missionType == "elite")
		{
			sessionData.RunLevel(Config.instance.GetLocationDataForID(locationID).eliteMission, true);
		}
		else if (missionType == "arcade")
		{
			sessionData.RunLevel(Config.instance.GetLocationDataForID(locationID).currentArcadeMission, false);
		}
		else
		{
			sessionData.RunLevel(Config.instance.GetLocationDataForID(locationID).currentMission, false);
		}
		
		Debug.Log("Menu. OnDisable");


		// The banner is hidden as the menu hands over to the mission.
		GlobalManager.instance.HideAd();	
	}

    private void Debug_Button()
    {
		Application.LoadLevel("main_test_scene");
    }
	
    void RunTapjoy()
    {
		Debug.Log("trying to open Tapjoy interface");
		GlobalManager.instance.OpenTapjoyInterface();
    }

    void RunPlayhaven()
    {
		Debug.Log("trying to open Playhaven");
		GlobalManager.instance.OpenPlayHavenInterface();
    }
		
	/// <summary>
	/// This button now opens the exit confirmation.
	/// </summary>
	public void OnOpenfeintPressed()
	{
		RunExitPrompt();
	}
	
	/// <summary>
	/// Runs every time the menu becomes visible: may show a prestitial ad, pushes tab badges,
	/// starts the repeating checks, then shows at most one of outro, arcade recap, level-up, forced
	/// upgrade or game finished before ads and promotions.
	/// </summary>
	public void OnBecomeVisible()
	{
		if (!GlobalManager.DISABLE_ADS
            && !SaveManager.instance.needToLoadFirstTutorialMission
            && !SaveManager.instance.needToLoadSecondTutorialMission
            && !SaveManager.instance.needToLoadBossTutorialMission)
		{
            // && binds tighter than ||, so the test is (not yet shown on second launch and counter
            // is 2) or counter at threshold; with threshold 7 a counter of 2 shows once, 5 does
            // not, 7 does.
            if (!GlobalManager.instance.bDontShownOnSecondLaunch && GlobalManager.instance.PrestitialScreenCounter == 2
            || GlobalManager.instance.PrestitialScreenCounter >= PrestitialScreenFrequency)
            {
                GlobalManager.instance.bDontShownOnSecondLaunch = true;
                PlayerPrefs.SetInt("bDSPC", 1);// dont show after next launch
				// The counter resets even when the device is unsupported or the player is a
				// subscriber and no ad is shown.
				if (GWallet.IsDeviceSupported() && !GWallet.IsSubscriber() && AInAppPurchase.SubscriptionSupported)
				{
					AAds.Custom.Show("prestitial", Screen.width, Screen.height, 17);
				}
                GlobalManager.instance.PrestitialScreenCounter = 0;
                PlayerPrefs.SetInt("iPC", GlobalManager.instance.PrestitialScreenCounter);// save value
                Debug.Log("*** Menu::OnBecomeVisible() | Displaying Presititial Screen ***");
            }
		}
		CallScaleform("_global.setTabBadges",
		              Config.store.tabBadge_weapons,
		              Config.store.tabBadge_equip,
		              Config.store.tabBadge_packs,
		              Config.store.tabBadge_bank);
		m_menuVisible = true;
		CallScaleform("_root.onBecomeVisible", "");
		
		Debug.Log("Menu. OnEnable");
		
		// Daily bonus is checked every 3 s after 3 s, the deal every second, leaderboards every 5
		// s after 1 s; InvokeRepeating does not replace earlier schedules, so each call here adds
		// another set.
		InvokeRepeating("RequestCheckDailyBonus", 3, 3);
        InvokeRepeating("UpdateDailyDeal", 1, 1);
			
		m_leaderboardsLoaded = GlobalManager.instance.LeaderboardDataLoaded;
		InvokeRepeating("UpdateLeaderboards", 1, 5);
		
		// Set when an outro or the arcade recap takes the screen; the level-up, forced-upgrade and
		// promotion steps below are then skipped.
		bool messageBoxShown = false;		
		// check outro popup
		if (SessionData.instance.missionData != null)
		{
			if (SessionData.instance.missionData.missionType == MissionData.Type.Base)
			{
		        if (SessionData.instance.isWon && SessionData.instance.missionData.description_outro != String.Empty)
		        {
		            SendLocationMissionDataOutro(SessionData.instance.missionData);
		            messageBoxShown = true;
					// A rate prompt follows the outro after one second when the chapter number is
					// above zero.
					if (SaveManager.instance.currentChapter.number > 0)
					{
						Debug.Log("Rate the game. Player level = " + SaveManager.instance.currentChapter.number);
						StartCoroutine(WaitAndRateApp(1.0f));
					}
		        }
			}
			else if (SessionData.instance.isArcadeFinished)
			{
				// A finished arcade run refreshes progression and that location's leaderboard,
				// hides banner and map, and jumps to the recap frame.
				SetProgression();
				m_locationIdLeaderboardNeedsUpdatingFor = SessionData.instance.missionData.location_id;
				SetLeaderboard(SessionData.instance.missionData.location_id);
				GlobalManager.instance.HideAd();
				EnableMap(false);
				messageBoxShown = true;
				CallScaleform("_root.gotoAndStop", "arcade_recap");
			}
		}
			
		if (!messageBoxShown)
		{
			// check level-up animation
			if (!CheckForNextChapter()) 
			{
				// run music since the are no messageboxes
				MusicController.Instance.enabled = true;

				// check forced upgrade or on game finished popup
		        if (!CheckForcedUpgradeOrGameFinished())
		        {
		        	int missionsPassedBeforeHere = GameStatistics.getValue("completed_missions");
		        	Debug.Log("Complete missions = " + missionsPassedBeforeHere);
		        	
                    if (!SaveManager.instance.needToLoadBossTutorialMission && !SaveManager.instance.needToLoadSecondTutorialMission)
                    {
                        GlobalManager.instance.ShowAd();
                    }	        	
					// check Game Start PH Placement
					if (GlobalManager.instance.NeedShowPlayHavenOnGameStart)
					{
						Debug.Log("PlayHaven.Game Start.");
						GlobalManager.instance.NeedShowPlayHavenOnGameStart = false;
                        if (!SaveManager.instance.needToLoadBossTutorialMission && !SaveManager.instance.needToLoadSecondTutorialMission)
                        {
                            StartCoroutine(ShowPlayHavenDelayed(0.25f, "game_launch", false));
                        }
                        else
                        {
                            StartCoroutine(ShowPlayHavenDelayed(0.25f, "tutorial_game_launch", false));
                        }
						if (GWallet.IsDeviceSupported())
						{
							if (AInAppPurchase.SubscriptionSupported)
							{
								StartCoroutine(ShowPlayHavenDelayed(0.25f, (GWallet.IsSubscriber())? "subscriber" : "non_subscriber", false));
							}
						}
					}
					else
					{
                        Debug.Log("PlayHaven. Return to the map.");
                        if (m_showPlayHaven)
                        {
                            // The placement follows completed missions: index = clamp(count - 1,
                            // 0, 12), so 0 or 1 gives "tutorial_mission_end_1", 3 gives
                            // "mission_end_1", and 20 gives the last entry.
                            string[] Placement = new string[]{"tutorial_mission_end_1", "tutorial_end", "mission_end_1", "mission_end_2", "mission_end_3", "mission_end_4", "mission_end_5", "mission_end_6", "mission_end_7", "mission_end_8", "mission_end_9", "mission_end_10", "mission_end_11plus"};
                            int index = Mathf.Clamp(missionsPassedBeforeHere-1, 0, Placement.Length - 1);
                            Debug.Log("Show PlayHaven when came back to the map: " + Placement[index]);                            
							StartCoroutine( ShowPlayHavenDelayed(0.25f, Placement[index], false) );
                        }
					}
		        }
			}
		}
	}
	
    /// <summary>
    /// Waits the given seconds before asking GlobalManager for the placement content.
    /// </summary>
    IEnumerator ShowPlayHavenDelayed(float time, string placement, bool blocking)
    {
        yield return new WaitForSeconds(time);
        GlobalManager.instance.SendPlayHavenContentRequest(placement, blocking);
    }
	
	/// <summary>
	/// Amazon builds get the plain text; other builds get the incentive text, and confirming there
	/// grants 5 gold in OnMessageBoxButtonPressed.
	/// </summary>
	public void RunRatePrompt()
	{
		RunMessageBox(TextManager.getString("rateme_caption"),
			AJavaTools.Properties.GetBuildType().Equals("amazon")? TextManager.getString("rateme_text") : TextManager.getString("rateme_text_incent"),
				TextManager.getString("button_ok"), TextManager.getString("button_cancel"), true, "rategame");
	}

    private void RunExitPrompt()
    {
        RunMessageBox(TextManager.getString("exitprompt_caption"),
            TextManager.getString("exitprompt_text"), 
            TextManager.getString("exit_prompt_button_exit"),
            TextManager.getString("exit_prompt_button_cancel"), true, "exitprompt");
    }

    /// <summary>
    /// The caption is upper-cased, the close flag travels as "true" or "false", and param comes
    /// back with "message_box_button_pressed" to route the answer.
    /// </summary>
    public void RunMessageBox(string caption, string text, string button1_caption, string button2_caption, bool enable_close, string param)
    {
        CallScaleform("_global.runMessageBox", caption.ToUpper(), text, button1_caption, button2_caption, enable_close ? "true" : "false", param);
    }
	
    /// <summary>
    /// Routes message box answers by the param given to RunMessageBox; the forced-upgrade box acts
    /// whatever button is pressed, the others only on button 1.
    /// </summary>
    void OnMessageBoxButtonPressed(int button, string param)
    {
        if (param == "forcedupgrade")
		{
			// The upgrade URL opens first, then the app quits when the upgrade demands it.
			if (DLC_ForcedUpgrade.instance.UpgradeURL != null)
			{
				Debug.Log("url: " + DLC_ForcedUpgrade.instance.UpgradeURL);
				Application.OpenURL(DLC_ForcedUpgrade.instance.UpgradeURL);
			}
			
			if (DLC_ForcedUpgrade.instance.NeedToQuit)
			{
				Debug.Log("closing");
				Quit();
			}
		}
		if (param == "action_mode_restart_selected" && button == 1)
		{
			OnArcadeRestartSelected();
		}
		
        if (param == "exitprompt" && button == 1)
		{
			Quit();
		}
		if (param == "rategame" && button == 1)
		{
			// Outside Amazon builds rating earns 5 gold, logged as a source, flagged in the save
			// and saved at once.
			if (!AJavaTools.Properties.GetBuildType().Equals("amazon"))
			{
				AStats.Kontagent.LogEvent("Source", new string[] {
					"st1", "Economy",
					"st2", "Gold",
					"v", "5",
					"l", SaveManager.instance.currentChapter.number.ToString(),
					"ABTestGroup", SaveManager.instance.ABgroup.ToString()
				});
				GWalletHelper.AddCurrency(5, "CREDIT_IN_GAME_AWARD", "Incentivized Rate Me");
				SaveManager.instance.gameRated = true;
				SaveManager.instance.Save();
			}
			StartCoroutine(WaitAndRate());
		}
    }

    /// <summary>
    /// The 0.2 s wait lets the frame finish before the application closes.
    /// </summary>
    private IEnumerator WaitAndQuit()
    {
        yield return new WaitForSeconds(0.2f);
        Application.Quit();
    }

    public void Quit()
    {
        StartCoroutine(WaitAndQuit());
    }

    /// <summary>
    /// Opens the store page after a short delay and, 0.2 s later, resends player info so any rating
    /// reward is on screen.
    /// </summary>
    IEnumerator WaitAndRate()
    {
        yield return new WaitForSeconds(0.2f);
        Application.OpenURL(AJavaTools.Internet.GetGameURL());
        yield return new WaitForSeconds(0.2f);
        SendPlayerInfo();
    }

    static public bool IsXGA
    {
        get
        {
            // True for current resolutions at least 1024 pixels wide.
            return Screen.currentResolution.width >= 1024;
        }
    }
	
	private void OnGGNButtonPressed()
	{
		Application.OpenURL("http://forum.vendor.example/forum.php");
	}
	
	private void OnVipBenefitsButtonPressed()
	{
		GWalletHelper.LaunchGGNBenefits();		
	}
	
	/// <summary>
	/// Only "vip1" and "vip2" are logged; any other action string containing "vip" does nothing
	/// here.
	/// </summary>
	void OnVipPanelPressed(string id)
	{
		switch (id)
		{
		case "vip1":
			Debug.Log("GOLD VIP PANEL PRESSED");
			break;
		case "vip2":
			Debug.Log("SILVER VIP PANEL PRESSED");
			break;
		}
	}



	void OnEnterTutorialStep(string step_name)
	{
		Debug.Log("[MENU TUTORIAL] step " + step_name);
		GlobalManager.LogEvent("FC_TUTORIAL_END_FIRST_MISSION", step_name);
	}

    /// <summary>
    /// Without a saved arcade location (null or empty ID) the banner is hidden and location
    /// selection opens; otherwise the resume dialog opens.
    /// </summary>
    private void OnArcadeButtonPressed()
    {
		string location_id = string.Empty;
		if (SaveManager.instance.currentArcadeLocation != null)
		{
			location_id = SaveManager.instance.currentArcadeLocation.location_id;
		}
		
		bool noLocationSelected = true;
		if (location_id != string.Empty)
		{
			noLocationSelected = false;
		}

        if (noLocationSelected)
        {
			GlobalManager.instance.HideAd();
            CallScaleform("_global.runDialog", "mc_dialog_arcade_location_select");
        }
        else
        {
            CallScaleform("_global.runDialog", "mc_dialog_arcade_resume");
        }
    }

    /// <summary>
    /// Unlocks every arcade location, charges the configured price through the wallet helper,
    /// refreshes the player's currency, reopens location selection and logs the purchase as "1".
    /// </summary>
    private void OnArcadeUnlockAllLocations()
    {
        SaveManager.instance.arcadeUnlockAllLevels = true;
        // Refreshing progression here makes all four arcade locations appear unlocked in the
        // dialog that reopens below.
        SetProgression();

        // spend money
        AStats.Kontagent.LogEvent("Sink", new string[] {
			"st1", "Economy",
			"st2", "Gold",
			"v", "-" + Config.commonSettings.arcadeUnlockAllLocationsPrice,
			"l", SaveManager.instance.currentChapter.number.ToString(),
			"ABTestGroup", SaveManager.instance.ABgroup.ToString()
		});
        GWalletHelper.SubtractCurrency(Config.commonSettings.arcadeUnlockAllLocationsPrice, "DEBIT_IN_APP_PURCHASE", "unlock_all_arcade");

		SendPlayerInfo();
		CallScaleform("_global.closeDialog", "");
        CallScaleform("_global.runDialog", "mc_dialog_arcade_location_select");

        MenuSounds.Play("Sound.PurchaseComplete");
        GlobalManager.LogEvent("FC_ARCADE_MODE_UNLOCK_ALL_LOCATIONS", "1",
		                       Config.commonSettings.arcadeUnlockAllLocationsPrice, SaveManager.instance.hardCurrency,
		                       SaveManager.instance.currentChapter.number);
    }

    private void OnArcadeResumeSelected()
    {
        SendLocationMissionData(SaveManager.instance.currentArcadeLocation.location_id, "arcade");
    }

    /// <summary>
    /// Resets the saved arcade run, then reruns the arcade button logic, which picks selection or
    /// resume from the saved location after the reset.
    /// </summary>
    private void OnArcadeRestartSelected()
    {
        SaveManager.instance.resetArcadeForLocation(SaveManager.instance.currentArcadeLocation.location_id);
        CallScaleform("_global.closeDialog", ""); 
        OnArcadeButtonPressed();
    }

    /// <summary>
    /// The mission panel is sent first, then that location's arcade stats are reset for a fresh
    /// run.
    /// </summary>
    private void OnArcadeLocationSelected(string id)
    {
        SendLocationMissionData(id, "arcade");
        SaveManager.instance.resetArcadeStatsForLocation(id);
    }

	/// <summary>
	/// BuyGold and BuySilver start the same purchases as the wallet buttons, without returning to
	/// the map.
	/// </summary>
	public void BuyGold()
	{
		OnPanelAction("android_vip_1", "iap", "");
	}
	
	public void BuySilver()
	{
		OnPanelAction("android_vip_2", "iap", "");
	}

    /// <summary>
    /// The action checks are separate ifs, so one string can match several; "iap" starts a store
    /// purchase and the others open VIP logging, Tapjoy or PlayHaven.
    /// </summary>
    void OnPanelAction(string item_id, string pressAction, string buttonMode)
    {
        Debug.Log("panel action: id=" + item_id + "; pressAction=" + pressAction + "; buttonMode=" + buttonMode);
        if (pressAction == "iap")
        {
            m_buyItem = Config.IAP_List.GetItemByID(item_id);
            if (m_buyItem != null)
            {
				// TStore builds ask for confirmation in a native alert first; the purchase starts
				// only in TStoreBuyConfirmed.
				if (AJavaTools.Properties.GetBuildType() == "tstore")
				{
					TStoreBuyIap();
					return;		
				}
				
                string product_id = m_buyItem.iap_product;
				Debug.Log("Item price = " + m_buyItem.price);
				
				// Log the click with its price even when no purchase follows.
				AStats.Kontagent.LogEvent("Purchase_Button_Clicked", new string[] {
					"st1", "Economy",
					"st2", "IAP",
					"v", (m_buyItem.price*100).ToString(),
					"l", SaveManager.instance.currentChapter.number.ToString()
				});
				GlobalManager.instance.IAPBuyProduct(product_id);
				m_waitingIAPpurchase = true;
				
				// Amazon builds get no blocking waiting overlay, matching the skipped success and
				// failure boxes in Update.
				if (!AJavaTools.Properties.GetBuildType().Equals("amazon"))
				{
					CallScaleform("_global.enableWaiting", "true");
				}
            }
        }
        if (pressAction.Contains("vip"))
        {
            OnVipPanelPressed(pressAction);
        }
        if (pressAction == "tapjoy")
        {
            RunTapjoy();
        }
        if (pressAction == "playhaven")
        {
            RunPlayhaven();
        }
    }
	
	/// <summary>
	/// Each Facebook button needs its config switch, chapter above 1 and a device not marked
	/// low-end; login also needs the reward not yet granted. bool.ToString sends "True" or "False".
	/// </summary>
	private void SetFacebookStatus()
	{
		bool showLoginButton = Config.commonSettings.fb_login_enabled && !SaveManager.instance.facebookLoginAwarded && SaveManager.instance.currentChapter.number > 1 && !QualitySetter.IsFacebookLowend;
		bool showChallengeFriendsButton = Config.commonSettings.fb_challenge_friends_enabled && SaveManager.instance.currentChapter.number > 1 && !QualitySetter.IsFacebookLowend;
		bool showBoastLevelButton = Config.commonSettings.fb_boast_level_enabled && SaveManager.instance.currentChapter.number > 1 && !QualitySetter.IsFacebookLowend;
		CallScaleform("_global.setFacebookStatus", showLoginButton.ToString(), showChallengeFriendsButton.ToString(), showBoastLevelButton.ToString());
	}
	
	/// <summary>
	/// Builds the four arcade location tiles and the chapter progress, plus the recap stats after a
	/// finished arcade run, and sends them to the movie.
	/// </summary>
	private void SetProgression()
	{
		ChapterData currentChapter = SaveManager.instance.currentChapter;
		string[] lockPhrases = new string[4];
		int[] isLocationPurchased = new int[4];
		
		int currentLevel = SaveManager.instance.currentChapter.number;
		int allScore = 0;
		
		bool allUnlocked = SaveManager.instance.arcadeUnlockAllLevels;
		
		for (int i = 0; i < 4; ++i)
		{ 
			int locationScore = GameStatistics.getValue("arcade_scores_location_" + i);
			// The grand total adds the scores of all four locations, locked ones included.
			allScore += locationScore;
			// Location i unlocks at level 2i + 2 (2, 4, 6, 8) or when everything is unlocked: at
			// level 5 locations 0 and 1 are open and location 2 reads the unlock phrase with 6.
			if (allUnlocked || currentLevel >= 2*i + 2)
			{
				if (locationScore > 0)
				{
					lockPhrases[i] = TextManager.getString("arcade_location_highscore_prefix") + locationScore.ToString();
				}
				else
				{
					lockPhrases[i] = TextManager.getString("arcade_location_no_score");
				}
				isLocationPurchased[i] = 1;
			}
			else
			{
				lockPhrases[i] = TextManager.getString("arcade_location_unlock_on_level") + (2 * i + 2).ToString();
				isLocationPurchased[i] = 0;
			}
		}

		// arcade mode stats
		LocationData currentLocation = SaveManager.instance.currentArcadeLocation;
		int arcadeScores = 0;
		String arcadeLocationName = "no name";		
		int arcadeWavesReached = 0;
		// Without a current arcade location the tile shows "no name", zero score and zero waves.
		if (currentLocation != null)
		{
			arcadeScores = SaveManager.instance.GetArcadeScores(currentLocation.location_id);
			arcadeLocationName = currentLocation.title;
			arcadeWavesReached = SaveManager.instance.getArcadeStatsForLocation(currentLocation.location_id, "waves_passed");
		}
		
		if(SessionData.instance.isArcadeFinished)
		{
			string locationId = "location_0";
			
			// Recap stats come from the session's location, or "location_0" when the session has
			// no mission data.
			if(SessionData.instance.missionData != null)
			{
				locationId = SessionData.instance.missionData.location_id;
			}
			
			CallScaleform("_global.setArcadeModeStats",
              SessionData.instance.arcadeFinalScore, 
              SaveManager.instance.getArcadeStatsForLocation(locationId, "total_reward"),
              SessionData.instance.isHighscore.ToString(),
			          TextManager.getString("arcade_mode_stat_1"),
			          SaveManager.instance.getArcadeStatsForLocation(locationId, "waves_passed"),
			          TextManager.getString("arcade_mode_stat_2"),
			          SaveManager.instance.getArcadeStatsForLocation(locationId, "kills"),
			          TextManager.getString("arcade_mode_stat_3"),
			          SaveManager.instance.getArcadeStatsForLocation(locationId, "headshots"),
			          TextManager.getString("arcade_mode_stat_4"),
			          SaveManager.instance.getArcadeStatsForLocation(locationId, "moving_kills"),
			          TextManager.getString("arcade_mode_stat_5"),
			          SaveManager.instance.getArcadeStatsForLocation(locationId, "supplies_used"),
			          TextManager.getString("arcade_mode_stat_6"),
			          SaveManager.instance.getArcadeStatsForLocation(locationId, "maximum_multikill"),
			          TextManager.getString("arcade_mode_stat_7"),
			          SaveManager.instance.getArcadeStatsForLocation(locationId, "civilians_killed"));
			


		}
		
		// The order of these values must match the ActionScript function's parameters.
		CallScaleform("_global.setProgression", 
					  (currentChapter.missions.Count - 1), 
					  currentChapter.passedMissionsCount, 
					  currentChapter.prevBossName, 
					  currentChapter.bossName, 
					  arcadeLocationName,
					  arcadeScores,
             arcadeWavesReached,
					  TextManager.getString("arcade_location_grand_total")	 + allScore.ToString(),
					  Config.commonSettings.arcadeUnlockAllLocationsPrice,
					  lockPhrases[0],
					  lockPhrases[1],
					  lockPhrases[2],
					  lockPhrases[3],
					  isLocationPurchased[0],
					  isLocationPurchased[1],
					  isLocationPurchased[2],
					  isLocationPurchased[3]
					  );
	
	}

	/// <summary>
	/// When the save asks for a new chapter, advances it, refreshes map, player and newly unlocked
	/// store items, and starts the level-up sequence; returns true so callers skip other popups.
	/// </summary>
	private bool CheckForNextChapter()
	{
		if (SaveManager.instance.needNextChapter)
		{
			// Starting the deal clock on leaving chapter 1 makes the first daily deal wait one
			// full interval, since CheckDailyDeal ignores chapters up to 1.
			if (SaveManager.instance.currentChapter.number == 1)
			{
				SaveManager.instance.lastDailyDealTime = System.DateTime.Now;
			}
			
			SaveManager.instance.NextChapter();

			EnableMap(false);

			ChapterData currentChapter = SaveManager.instance.currentChapter;
			
			SetProgression();
			SendPlayerInfo();
			
			// Only store items whose level lock equals the new chapter number are redrawn, as
			// those are the ones just unlocked.
			foreach (StoreItem s_item in Config.store.Items)
			{
				if (s_item.LevelLock == currentChapter.number)
				{
					SetStoreItem(s_item);
				}
			}
	
			string weaponID;
			StoreItem weaponStoreItem = currentChapter.unlocked_item;
			// A chapter without an unlocked item grants three of the second airstrike for free and
			// shows that instead.
			if (weaponStoreItem == null)
			{
				weaponID = AIRSTRIKE_02_ID;
				BuyEquip(weaponID, 3, 0, 0);
			}
			else
			{
				weaponID = weaponStoreItem.ID;
			}
			
			Debug.Log("running level-up sequence");
			CallScaleform("_root.showNextChapter", weaponID);
            SetFacebookStatus();
			return true;
		}
		
		return false;
	}

    /// <summary>
    /// Asks the movie for a daily-bonus check only while the map is on screen.
    /// </summary>
    private void RequestCheckDailyBonus()
    {
		if (m_mapBackgroundTr.renderer.enabled)
		{
        	CallScaleform("_root.requestDailyBonusCheck", "");
		}
    }

    /// <summary>
    /// Shows the daily bonus when one is due; otherwise, outside the boss and second tutorials,
    /// tries the daily deal, and if that also shows nothing and the map is visible, the banner.
    /// Returns whether a popup was shown.
    /// </summary>
    private bool CheckDailyBonus()
    {
        bool affirmative = false;
        int day = -1;
        string daily_bonus_savedata = string.Empty;
        if (DailyBonus.Check(ref day, ref daily_bonus_savedata))
        {
            // Maps the bonus day into 1 to 15: day 15 stays 15, day 16 becomes 1, day 17 becomes
            // 2.
            day = 1 + (day - 1) % 15; // looping bonus
            Debug.Log("CheckDailyBonus.Day = " + day);
            ShowDailyBonus(day);
            affirmative = true;

			// Schelude local push messages 
			string txtPushMessage = string.Empty;
            // Days 4, 9 and 14 schedule a push one day later (24 × 60 × 60 = 86400 s) with the
            // text for the coming crate days 5, 10 and 15.
            if (day == 4)
            {
                txtPushMessage = TextManager.getString("daily_bonus_day_5_short");
            }
            else if (day == 9)
            {
                txtPushMessage = TextManager.getString("daily_bonus_day_10_short");
            }
            else if (day == 14)
            {
                txtPushMessage = TextManager.getString("daily_bonus_day_15_short");
            }
            if (txtPushMessage.Length > 0)
            {
				Debug.Log("Schelude daily bonus local push. Text message = " + txtPushMessage);
				GlobalManager.instance.ScheludeLocalNotification(1 * 24 * 60 * 60, txtPushMessage, "To game", 1, GlobalManager.LocalNotificationType.DailyBonus);
			}
        }
        // The save data from the check is stored whether or not a bonus was granted.
        SaveManager.instance.SetValue<string>("dailyBonus_saveData", daily_bonus_savedata);

        if (!SaveManager.instance.needToLoadBossTutorialMission && !SaveManager.instance.needToLoadSecondTutorialMission)
        {
            if (!affirmative)
            {
                affirmative = CheckDailyDeal();
            }
		    if (!affirmative && m_mapBackgroundTr.renderer.enabled)
		    {
				GlobalManager.instance.ShowAd();
		    }
        }
        return affirmative;
    }

    /// <summary>
    /// Starts a new daily deal when due and shows its popup; returns true whenever a new deal
    /// period began, even if no item was set.
    /// </summary>
    private bool CheckDailyDeal()
    {
        if (SaveManager.instance.currentChapter.number <= 1)
        {
            return false;
        }
        bool affirmative = false;

	    // Due when no deal is running and the interval has passed since the last one, or when the
	    // calendar date has moved past the last deal's date; with a 60-minute interval and the
	    // last deal at 10:00, 11:01 qualifies.
	    if ((!DailyDeal.Started && System.DateTime.Now > SaveManager.instance.lastDailyDealTime + new System.TimeSpan(0, Config.dailyDeal.intervalMinutes, 0)) || System.DateTime.Now.Date > SaveManager.instance.lastDailyDealTime.Date)
	    {
		    StoreItem prevItem = DailyDeal.currentItem;
		    if (DailyDeal.Started)
		    {
			    DailyDeal.MoveNext();
		    }
		    DailyDeal.MarkFirstShow();
		    m_dailyDealOutdated = false;
		    SaveManager.instance.lastDailyDealTime = System.DateTime.Now;

            // The previous deal item's panel is redrawn so it goes back to normal prices.
            if (prevItem != null)
            {
			    SetStoreItem(Config.store.Items.Find( (StoreItem item) => item.ID==prevItem.ID && item.Quantity==prevItem.Quantity ));
            }

		    StoreItem currentDailyDealItem = DailyDeal.currentItem ;
		    if (currentDailyDealItem != null)
		    {
			    SetStoreItem(Config.store.Items.Find( (StoreItem item) => item.ID==currentDailyDealItem.ID && item.Quantity==currentDailyDealItem.Quantity ));
			    GlobalManager.instance.HideAd();

			    string percentString = string.Empty;
			    int initialPrice = (currentDailyDealItem.PriceHard > 0)? currentDailyDealItem.PriceHardOld : currentDailyDealItem.PriceSoftOld;
			    int finalPrice = (currentDailyDealItem.PriceHard > 0)? currentDailyDealItem.PriceHard : currentDailyDealItem.PriceSoft;
			    int discountPercent = 0;
			    if (initialPrice > 0)
			    {
				    // Integer maths: old 200, new 150 gives 100 - 75 = 25 %; old 300, new 200
				    // gives 100 - 66 = 34 %.
				    discountPercent = 100 - (100 * finalPrice / initialPrice);
			    }
			    
                // Without a positive discount the popup gets an empty text.
                if (discountPercent > 0)
				{ 
					percentString = String.Format(TextManager.getString("daily_deal_popup_text"), discountPercent, currentDailyDealItem.Name);
				}

				CallScaleform("_global.runDailyDeal", currentDailyDealItem.ID, currentDailyDealItem.Quantity, percentString);
		    }

            affirmative = true;
	    }
        return affirmative;
    }

    /// <summary>
    /// Shows the forced-upgrade box, or once the game-finished box, and returns true only when a
    /// box appears; tutorials return false.
    /// </summary>
    private bool CheckForcedUpgradeOrGameFinished()
    {
        if (SaveManager.instance.needToLoadBossTutorialMission||SaveManager.instance.needToLoadSecondTutorialMission)
        {
            // messageboxes are not available
            return false;
        }

        bool affirmative = false;
		
        if (DLC_ForcedUpgrade.instance != null &&
            DLC_ForcedUpgrade.instance.NeedToShowForcedUpgrade)
        {
			// The forced-upgrade box is not closable and carries "forcedupgrade", so any button
			// press opens the upgrade URL.
			RunMessageBox(TextManager.getString("forcedupgrade_caption"),
				AJavaTools.Properties.GetBuildType().Equals("amazon")? TextManager.getString("forcedupgrade_text_amazon") : TextManager.getString("forcedupgrade_text_android"),
				TextManager.getString("button_ok"), "", false, "forcedupgrade");
            affirmative = true;
        }
        else if (SaveManager.instance.isGameFinished)
        {
            if (!m_gameFinishedShown)
            {
                m_gameFinishedShown = true;
                RunMessageBox(TextManager.getString("gamepassed_dialog_caption"), TextManager.getString("gamepassed_dialog_text"), TextManager.getString("button_ok"), "", true, "gamefinished");
                affirmative = true;
            }
            // Inactivity notifications are cancelled on every check after the game is finished,
            // not just the first.
            GlobalManager.instance.CancelLocalNotifications(GlobalManager.LocalNotificationType.Inactivity);
        }

        return affirmative;
    }

	private IEnumerator WaitAndRateApp(float time)
	{ 
        yield return new WaitForSeconds(time);
        GlobalManager.instance.RateApp(TextManager.getString("rateme_caption"), TextManager.getString("rateme_text"));
    }

    private void SendPlayerBackpack()
    {
        // Sends the IDs of the two weapon slots and the worn armor.
        CallScaleform("_global.setPlayerBackpack", SaveManager.backpack.weapons[0].ID, SaveManager.backpack.weapons[1].ID, SaveManager.backpack.armor.ID);
    }

    public void SendPlayerInfo()
    {
        // The fourth value is a constant 0.
        CallScaleform("_global.setPlayerInfo", SaveManager.instance.currentChapter.number,
        SaveManager.instance.hardCurrency,
        SaveManager.instance.softCurrency,
			0,
        SaveManager.instance.currentChapter.rank,
        SaveManager.instance.currentChapter.progress);
    }

    private void SendSettings()
    {
        CallScaleform("_global.setPlayerSettings", 
                      SaveManager.instance.settingsSound ? "on" : "off",
                      SaveManager.instance.settingsMusic ? "on" : "off",
                      SaveManager.instance.settingsGesturesEnabled ? "on" : "off",
                      SaveManager.instance.settingsNotifications ? "on" : "off"
                      );
    }

    /// <summary>
    /// Sound and music go through AudioManager; controls and push notifications are stored in
    /// SaveManager, and push also reschedules local notifications and switches the notification
    /// manager.
    /// </summary>
    private void SwitchSetting(string setting, string state)
    {
        Debug.Log("SwitchSetting " + setting + " " + state);
        if (setting == "sound")
        {
            AudioManager.Instance.sound = state == "on";
        }
        if (setting == "music")
        {
            AudioManager.Instance.music = state == "on";
        }
        if (setting == "controls")
        {
            SaveManager.instance.settingsGesturesEnabled = state == "on";
        }
        if (setting == "push")
        {
            SaveManager.instance.settingsNotifications = state == "on";
            GlobalManager.instance.SetupLocalNotifications();
			ANotificationManager.SetEnabled(SaveManager.instance.settingsNotifications);
        }
    }

    /// <summary>
    /// Redraws every store panel, then tells the movie all store data is in.
    /// </summary>
    private void SendAllStoreData()
    {
        foreach (StoreItem it in Config.store.Items)
        {
            SetStoreItem(it);
        }
        CallScaleform("_root.onAllStoreDataLoaded", "");
    }
	
	private void SendTexts()
	{
		string txt;
		System.Int32 i = 1;
		
		//help page
		while ((txt = TextManager.getString("IDS_HELP_" + System.Convert.ToString(i))) != "IDS_HELP_" + System.Convert.ToString(i))
		{
			i++;
			CallScaleform("_global.addText", "IDS_HELP_TEXT", txt);
		}
			
		//about page
		i = 1;
		// The header's format arguments are fixed numbers.
		string header = string.Format(TextManager.getString("IDS_ABOUT_HEADER"), 
			3, 0, 3);
		CallScaleform("_global.addText", "IDS_ABOUT_TEXT", header);

		while ((txt = TextManager.getString("IDS_ABOUT_" + System.Convert.ToString(i))) != "IDS_ABOUT_" + System.Convert.ToString(i))
		{
			i++;
			CallScaleform("_global.addText", "IDS_ABOUT_TEXT", txt);
		}
		
		//location titles for leaderboards
		CallScaleform("_global.addText", "IDS_LOCATION_TITLE_1", TextManager.getString("location_0_title"));
		CallScaleform("_global.addText", "IDS_LOCATION_TITLE_2", TextManager.getString("location_1_title"));
		CallScaleform("_global.addText", "IDS_LOCATION_TITLE_3", TextManager.getString("location_2_title"));
		CallScaleform("_global.addText", "IDS_LOCATION_TITLE_4", TextManager.getString("location_3_title"));
		
		CallScaleform("_global.addText", "IDS_FACEBOOK_ARROW_TEXT", TextManager.getString("fb_map_button_caption_gc"));

		CallScaleform("_global.resetText", "IDS_FB_SHARE_INFO_TEXT");		
		CallScaleform("_global.addText", "IDS_FB_SHARE_INFO_TEXT", TextManager.getString("fb_levelup_info_text"));
		
        SendSecretText();
	}

    /// <summary>
    /// Rebuilds the diagnostic text with build tag, last bonus save data, trusted time, component
    /// IDs, test group and content info.
    /// </summary>
    private void SendSecretText()
    {
        CallScaleform("_global.resetText", "IDS_SECRET");
        string tag = AJavaTools.Properties.GetBuildTag();
        CallScaleform("_global.addText", "IDS_SECRET", "Build tag: " + tag + "\n" +
                                    "last daily bonus: " + SaveManager.instance.GetValue<string>("dailyBonus_saveData", "none") + "\n" +
                                    "trusted time: " + DailyBonus.TrustedLocalTime + "\n" +  
                                    GlobalManager.instance.GetComponentIDs() + "\n" +
									"AB GROUP: " + SaveManager.instance.ABgroup + "\n" + 
									DLC_Manager.instance.InfoString()
                                    );
    }

    /// <summary>
    /// Sends one store panel; the item's category is looked up in order useable, outfit, weapon,
    /// pack, IAP, and an item found in none of them is not sent.
    /// </summary>
    private void SetStoreItem(StoreItem s_item)
    {
        if (s_item == null)
        {
            return;
        }

        // While a daily deal runs, the deal item replaces the matching ID and quantity so the
        // panel shows deal prices.
        if (DailyDeal.Running)
        {
            StoreItem dailyDealItem = DailyDeal.currentItem;
            if (dailyDealItem != null && s_item.ID == dailyDealItem.ID && s_item.Quantity == dailyDealItem.Quantity)
            {
                s_item = dailyDealItem;
            }
        }

        string itemID = s_item.ID;
        
        UseableItem useableItem = Config.useable.GetItemByID(itemID);
        OutfitItem outfitItem = Config.outfit.GetItemByID(itemID);
        CfgWeaponItem weaponItem = Config.weaponsCollection.GetItemByID(itemID);
        IAPItem iapItem = Config.IAP_List.GetItemByID(itemID);
        PackItem packItem = Config.ItemPacks.GetItemByID(itemID);
        InventoryItem inventoryItem = SaveManager.backpack.GetItemByID(itemID);

        string itemCount;
        string category;
        string actionButton;
        int badgeMode;
        if (useableItem != null)
        {
            category = "equip";
            itemCount = (inventoryItem != null ? inventoryItem.Quantity : 0).ToString();
            actionButton = "buy";
            badgeMode = s_item.FilterNumber;
        }
        else if (outfitItem != null)
        {
            category = "equip";
            itemCount = (inventoryItem != null ? inventoryItem.Quantity : 0).ToString();
            // The worn armor's count gets a "%" suffix.
            if (SaveManager.backpack.armor.ID == itemID)
            {
                itemCount += "%";
            }
            actionButton = "buy";
            badgeMode = s_item.FilterNumber;
        }
        else if (weaponItem != null)
        {
            category = "weapons";
            itemCount = "0";
            actionButton = "buy";
            // The backpack test runs last, so an equipped weapon shows "backpack" even though it
            // is also in the inventory.
            if (SaveManager.inventory.GetItemByID(s_item.ID) != null)
            {
                actionButton = "inventory";
            }
            if (SaveManager.backpack.GetItemByID(s_item.ID) != null)
            {
                actionButton = "backpack";
            }
            badgeMode = s_item.FilterNumber;
        }
        else if (packItem != null)
        {
            category = "packs";
            itemCount = "0";
            actionButton = "buy_no_img_effect";
            badgeMode = 0;
        }
        else if (iapItem != null)
        {
            category = "bank";
            itemCount = "0";
            actionButton = "buy";
			// Bank badge 0 means available and -1 unavailable; VIP items show no button and badge
			// -1 unless the wallet and subscriptions are both supported.
			badgeMode = Config.IAP_List.IsAvailable(iapItem.ID) ? 0 : -1;
			if (iapItem.ID.Contains("vip"))
			{
				actionButton = "nothing";
				int tempBadgeMode = badgeMode;
				badgeMode = -1;
		        if (GWallet.IsDeviceSupported() && AInAppPurchase.SubscriptionSupported)
		        {
					badgeMode = tempBadgeMode;
				}
			}
        }
        else
        {
			return;
        }

        int locationLevel = s_item.LevelLock;
        // The debug unlock flag sends level lock 0 so every item appears unlocked.
        if (Main_Test_Script.dbg_unlock_all_weapons)
            locationLevel = 0;

        CallScaleform("_global.setStoreItem",
                      category,
                      s_item.ID,
                      s_item.Quantity,
                      s_item.Name,
                      locationLevel,
                      itemCount,
                      s_item.Image,
                      s_item.PanelBack,
                      s_item.PanelBadge,
                      s_item.BadgeText,
                      s_item.StarCount,
                      actionButton,
                      s_item.PriceSoft,
                      s_item.PriceHard,
                      s_item.PriceSoftOld,
                      s_item.PriceHardOld,
                      s_item.PressAction,
                      badgeMode,
                      s_item.Stats[0].Name,
                      s_item.Stats[0].Value,
                      s_item.Stats[1].Name,
                      s_item.Stats[1].Value,
                      s_item.Stats[2].Name,
                      s_item.Stats[2].Value,
                      s_item.Stats[3].Name,
                      s_item.Stats[3].Value
                      );
    }

    /// <summary>
    /// Converts a drag in movie pixels into world units and moves the map, flipping y because
    /// screen y grows downward; with screen height 1536, reference 768 and 0.01 units per pixel, a
    /// 10 px drag moves 0.2 units.
    /// </summary>
    private void ScrollMap(float dx, float dy)
    {
		if (m_PCamera == null)
		{
            m_PCamera = FindObjectOfType(typeof(PixelPerfectCamera)) as PixelPerfectCamera;
		}
		
		float worldUnitsPerFrameBufferPixel = Screen.height/m_PCamera.referenceHeightPx * m_PCamera.worldUnitsPerPixel;
		dx *= worldUnitsPerFrameBufferPixel;
		dy *= worldUnitsPerFrameBufferPixel;

		m_mapBackgroundTr.localPosition = m_mapBackgroundTr.localPosition + new UnityEngine.Vector3(dx, -dy, 0.0f);
    }

	/// <summary>
	/// Escape is the Android back key; it is passed to the movie unless the wallet UI is open.
	/// </summary>
	void UpdateBackKey()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !GWalletHelper.IsGWalletDisplayActive())
		{
			CallScaleform("_global.onDeviceBackButton", "");
		}
	}

	/// <summary>
	/// Resets the launch or store counter and shows a Tapjoy full-screen ad when no prestitial is
	/// active and the player is not a wallet subscriber; with ads disabled it returns before the
	/// counter is reset.
	/// </summary>
	private void showFeaturedAds(bool store) {
        if (GlobalManager.DISABLE_ADS)
            return;

		if (store) {
			GlobalManager.instance.FeaturedAdsStoreCounter = 0;
			PlayerPrefs.SetInt ("FADsSF", GlobalManager.instance.FeaturedAdsStoreCounter);// save value
		}
		else {
			GlobalManager.instance.FeaturedAdsCounter = 0;
			PlayerPrefs.SetInt ("FADsF", GlobalManager.instance.FeaturedAdsCounter);// save value
		}

		if ((!AAds.Custom.IsActive("prestitial"))) {
			if((!GWallet.IsDeviceSupported()) || (!GWallet.IsSubscriber())){
            	AAds.Tapjoy.ShowFullScreenAd();
			}
        } 

	}
	
    /// <summary>
    /// Draws a random reward for the day, grants it, and shows the bonus popup with captions and a
    /// headline chosen by day.
    /// </summary>
    private void ShowDailyBonus(int day)
    {
        string[] captions = Config.DailyBonusConf.GetDayCaptions(day);
        
        string imageType;
        string itemID;
        string source;
        string caption;
        bool drawAgain = false;
        bool isWeaponCollision = false;
        // A weapon the player already owns forces a new draw and marks a collision, which the
        // day-15 caption reports.
        do
        {
            drawAgain = false;
            DailyBonusConfig.Day.PossibleReward reward = Config.DailyBonusConf.GetRandomReward(day);
            itemID = reward.ID;
            imageType = "other";
            UseableItem item = Config.useable.GetItemByID(reward.ID);
            CfgWeaponItem itemWeapon = Config.weaponsCollection.GetItemByID(reward.ID);
            source = reward.Image;
            caption = reward.Caption;
            // Soft currency is added directly, hard currency through the wallet helper, each
            // logged as a source.
            if (reward.ID.Equals("softCurrency"))
            {
                imageType = "soft";
                AStats.Kontagent.LogEvent("Source", new string[] {
					"st1", "Economy",
					"st2", "Cash",
					"v", reward.Amount.ToString(),
					"l", SaveManager.instance.currentChapter.number.ToString(),
					"ABTestGroup", SaveManager.instance.ABgroup.ToString()
				});
                SaveManager.instance.softCurrency += reward.Amount;
                SendPlayerInfo();
                
            }
            else if (reward.ID.Equals("hardCurrency"))
            {
                imageType = "hard";
				AStats.Kontagent.LogEvent("Source", new string[] {
					"st1", "Economy",
					"st2", "Gold",
					"v", reward.Amount.ToString(),
					"l", SaveManager.instance.currentChapter.number.ToString(),
					"ABTestGroup", SaveManager.instance.ABgroup.ToString()
				});
				GWalletHelper.AddCurrency(reward.Amount, "CREDIT_IN_GAME_AWARD", "Daily Bonus");
                SendPlayerInfo();
            }
            else if (item != null)
            {
                StoreItem storeItem = Config.store.GetItemByID(reward.ID);                    
                // Items and weapons are granted only when they also have a store entry; otherwise
                // the popup shows type "other" and nothing is added.
                if (storeItem != null)
                {
                    imageType = "useable";
                    SaveManager.inventory.AddItem(reward.ID, reward.Amount);
                    UpdateAllRelatedStoreItems(reward.ID);
                }
            }
            else if (itemWeapon != null)
            {
                StoreItem storeItem = Config.store.GetItemByID(reward.ID);                    
                if (storeItem != null)
                {
                    if (SaveManager.inventory.GetItemByID(reward.ID) != null)
                    {
                        drawAgain = true;
                        isWeaponCollision = true;
                    }
                    else
                    {
                        imageType = "weapon";
                        SaveManager.inventory.AddItem(reward.ID, 1);
                        UpdateAllRelatedStoreItems(reward.ID);
                    
                    }
                }
            }
        }
        while (drawAgain);
        
        string bigCaption = string.Empty;
        // Day 15 picks the weapon, collision or bonus-item headline; days 5 and 10 get the crate
        // headline; all other days the ordinary one.
        if (day == 15)
        {
            if (imageType == "weapon")
            {
                bigCaption = TextManager.getString("daily_bonus_big_caption_crate_15_weapon"); // Weapon
            }
            else if (isWeaponCollision)
            {
                bigCaption = TextManager.getString("daily_bonus_big_caption_crate");          // Random Weapon - Collected Too
            }
            else
            {
                bigCaption = TextManager.getString("daily_bonus_big_caption_crate_15_no_weapon"); // Bonus Item
            }
        }
        else if (day == 10 || day == 5)
        {
            bigCaption = TextManager.getString("daily_bonus_big_caption_crate");
        }
        else
        {   
            bigCaption = TextManager.getString("daily_bonus_big_caption_ordinary");
        }
        GlobalManager.instance.HideAd();
        CallScaleform("_global.runDailyBonus", day, captions[0], captions[1], captions[2], captions[3], captions[4], bigCaption, caption, source, imageType);

        SendSecretText();
    }
	
	/// <summary>
	/// Starts leaderboard loading until GlobalManager reports it done, then redraws the pending
	/// location's line once.
	/// </summary>
	private void UpdateLeaderboards()
	{
		if (!GlobalManager.instance.LeaderboardDataLoaded)
		{
			GlobalManager.instance.StartLoadingLeaderboards();
		}
		else
		{
			if (!m_leaderboardsLoaded)
			{
				m_leaderboardsLoaded = true;
				if (m_locationIdLeaderboardNeedsUpdatingFor != string.Empty)
				{
					SetLeaderboard(m_locationIdLeaderboardNeedsUpdatingFor);
				}
			}
		}		
	}

    /// <summary>
    /// When the running deal ends, handles it once: closes the popup unless bought and redraws the
    /// item at normal prices. Otherwise it refreshes the countdown text every second.
    /// </summary>
    private void UpdateDailyDeal()
    {
		if (!m_dailyDealOutdated && !DailyDeal.Running)
		{
			m_dailyDealOutdated = true;
			
			if (!DailyDeal.isPurchased)
			{
				CallScaleform("_global.closeDailyDeal");
			}
			SetStoreItem(Config.store.Items.Find( (StoreItem el) => el.ID == DailyDeal.currentItem.ID && el.Quantity==DailyDeal.currentItem.Quantity ));
		}
		else
		{
        CallScaleform("_global.setDynamicString", DailyDeal.TimeString);
    }
    }

	/// <summary>
	/// Per frame: badge, currency change, back key, pending product data, finished purchases, first
	/// Facebook login and the purchase wait state.
	/// </summary>
	void Update ()
	{
        CallScaleform("_global.setGGNBadge", 0);
		
        // Any hard-currency change redraws player info; an increase also refreshes the bank.
        if (previous_hc != SaveManager.instance.hardCurrency)
        {
            SendPlayerInfo();
            if (previous_hc < SaveManager.instance.hardCurrency)
            {
                RequestBankItems();
            }
            previous_hc = SaveManager.instance.hardCurrency;
        }
		UpdateBackKey();        
		// Waits for the product request to finish; on error it asks again and keeps waiting, so
		// requests repeat until one succeeds.
		if (m_waitingBankItems && GlobalManager.instance.IAPRequestDataComplete)
		{
            if (GlobalManager.instance.IAPErrorCodeValue == 0)
            {
                m_waitingBankItems = false;
                SendBankItems();
                if (m_itemIapsAreRequestedFor != null)
                {
                    SendIapsForItem(m_itemIapsAreRequestedFor);
                    m_itemIapsAreRequestedFor = null;
                }
            }
            else
            {
                GlobalManager.instance.IAPRequestProductData(Config.IAP_List.productIDs);
                m_waitingBankItems = true;
            }
		}
		
		string purchased_product_id = GlobalManager.instance.IAPRetrievePurchasedProduct();
		// A purchased product is matched to its IAP item by product ID and its reward applied,
		// then the player sees a success box outside Amazon builds when the reward is not zero.
		if (purchased_product_id != null)
		{
			IAPItem purchased_item = Config.IAP_List.Items.Find((IAPItem item) => item.iap_product == purchased_product_id);
	
			Debug.Log("applying reward for purchase " + purchased_product_id);
			Debug.Log("*** purchased_item.reward.hard = " + purchased_item.reward.hard);
			Debug.Log("*** purchased_item.reward.soft = " + purchased_item.reward.soft);
			SaveManager.instance.ApplyReward(purchased_item.reward, purchased_product_id, "CREDIT_GC_PURCHASE");
			
			SendPlayerInfo();

			string resultText = TextManager.getString("purchase_success_text");
			if (purchased_item.reward.hard > 0)
			{ 
				resultText += purchased_item.reward.hard.ToString() ;
				resultText += " " + TextManager.getString("hc_name_gc");
			}
			else
			{
				resultText += purchased_item.reward.soft.ToString();
				resultText += " " + TextManager.getString("sc_name");
			}
			
			if (!AJavaTools.Properties.GetBuildType().Equals("amazon"))
			{
				if ((purchased_item.reward.hard != 0) || (purchased_item.reward.soft!=0))
				{
					RunMessageBox(TextManager.getString("purchase_success_caption"), resultText, TextManager.getString("button_ok"), "", true, "purchase_success");
				}
			}
			
			// Logs hard reward when there is any, otherwise soft, with the price rounded to a
			// whole number.
			int reward = purchased_item.reward.hard > 0  ? purchased_item.reward.hard : purchased_item.reward.soft;
			GlobalManager.LogEvent("FC_IAP_PURCHASED", purchased_product_id, reward, Mathf.RoundToInt(purchased_item.price));
			Debug.Log("Purchased price (float) = " + purchased_item.price + "  int = " + Mathf.RoundToInt(purchased_item.price));
			
			// Buying this one product also switches ads off for good, saved under "a_da".
			if (purchased_product_id.Contains("com.zenmetor.modwarsniper.HC_30"))
			    {
				GlobalManager.DISABLE_ADS = true;
				PlayerPrefs.SetInt ("a_da", 1);
				}
			
			AStats.Kontagent.LogEvent("Purchase_Button_Successful", new string[] {
				"st1", "Economy",
				"st2", "IAP",
				"v", (purchased_item.price * 100).ToString(),
				"l", SaveManager.instance.currentChapter.number.ToString()
			});
			AStats.Kontagent.RevenueTracking((int)(purchased_item.price * 100));
				
			// Product IDs with the HC or SC 20, 30, 40 or 50 suffix get a package event; "HC"
			// anywhere in the ID marks it as gold, otherwise cash.
			string packageEventName = null;
			if (purchased_product_id.Contains("com.zenmetor.modwarsniper.HC_20"))
			{
				packageEventName = "Small_Crate_of_Gold";
			}
			else if (purchased_product_id.Contains("com.zenmetor.modwarsniper.HC_30"))
			{
				packageEventName = "Medium_Crate_of_Gold";
			}
			else if (purchased_product_id.Contains("com.zenmetor.modwarsniper.HC_40"))
			{
				packageEventName = "Large_Crate_of_Gold";
			}
			else if (purchased_product_id.Contains("com.zenmetor.modwarsniper.HC_50"))
			{
				packageEventName = "Huge_Crate_of_Gold";
			}	
			//sc
			else if (purchased_product_id.Contains("com.zenmetor.modwarsniper.SC_20"))
			{
				packageEventName = "Small_Crate_of_War_Cash";
			}
			else if (purchased_product_id.Contains("com.zenmetor.modwarsniper.SC_30"))
			{
				packageEventName = "Medium_Crate_of_War_Cash";
			}
			else if (purchased_product_id.Contains("com.zenmetor.modwarsniper.SC_40"))
			{
				packageEventName = "Large_Crate_of_War_Cash";
			} 
			else if (purchased_product_id.Contains("com.zenmetor.modwarsniper.SC_50"))
			{
				packageEventName = "Huge_Crate_of_War_Cash";
			}	
			
			if (packageEventName != null)
			{
				AStats.Kontagent.LogEvent(packageEventName, new string[] {
					"st1", "Purchase_Package",
					"st2", (purchased_product_id.Contains("HC"))? "GOLD" : "CASH",
					"v", (purchased_item.price * 100).ToString(),
					"l", SaveManager.instance.currentChapter.number.ToString()
				});
			}
		}
		// end if (purchased_product_id != null)
		
		if (!SaveManager.instance.facebookLoginAwarded && Zenmetor.Plugins.ASocial.Facebook.IsLoggedIn())
		{
			GlobalManager.LogEvent("FC_FACEBOOK_FIRST_TIME_LOGIN", SaveManager.instance.currentChapter.number);
			
			SaveManager.instance.facebookLoginAwarded = true;
			RewardData reward = new RewardData(0, Config.commonSettings.fb_login_hc_reward);
			SaveManager.instance.ApplyReward(reward, "Facebook Login", "CREDIT_IN_GAME_AWARD");
			SetFacebookStatus();
			SendPlayerInfo();
		}
		
		if (m_waitingIAPpurchase)
		{
			// The wait ends when the store reports completion or the network is gone; either an
			// error code or no network counts as failure.
			if (GlobalManager.instance.IAPBuyProductComplete || ! NativeUtils.IsNetworkAvailable())
			{
				m_waitingIAPpurchase = false;
				CallScaleform("_global.enableWaiting", "false");
				
				if (GlobalManager.instance.IAPErrorCodeValue != 0 || ! NativeUtils.IsNetworkAvailable())
				{
					if (!AJavaTools.Properties.GetBuildType().Equals("amazon"))
					{
						RunMessageBox(TextManager.getString("purchase_fail_caption"),
						              TextManager.getString("purchase_fail_text"),
						              TextManager.getString("button_ok"), "", true, "purchase_fail");
					}
					if (m_buyItem != null)
					{
						// Failures are logged in the reward's currency: gold by default, war cash
						// when the soft reward is non-zero.
						int currencyType = (int)Currency.CurrencyType.BANK;	// GC by default
						int price = m_buyItem.reward.hard;
						if (m_buyItem.reward.soft != 0)
						{
							currencyType = (int)Currency.CurrencyType.WARCASH;	// SC
							price = m_buyItem.reward.soft;
						}
						
						if (GlobalManager.instance.IAPErrorCodeValue == GlobalManager.IAPErrorCode.IAPBuyProductCancel)
						{
							AStats.Kontagent.LogEvent("Purchase_Button_Cancelled", new string[] {
								"st1", "Economy",
								"st2", "IAP",
								"v", (m_buyItem.price * 100).ToString(),
								"l", SaveManager.instance.currentChapter.number.ToString()
							});

							GlobalManager.LogEvent("FC_IAP_PURCHASE_CANCELLED", m_buyItem.iap_product, price, currencyType);
						}
						else if (GlobalManager.instance.IAPErrorCodeValue == GlobalManager.IAPErrorCode.IAPOperationFailed)
						{
							AStats.Kontagent.LogEvent("Purchase_Button_Failed", new string[] {
								"st1", "Economy",
								"st2", "IAP",
								"v", (m_buyItem.price * 100).ToString(),
								"l", SaveManager.instance.currentChapter.number.ToString()
							});

							GlobalManager.LogEvent("FC_IAP_PURCHASE_FAILED", m_buyItem.iap_product, price, currencyType);
						}

                        if (GlobalManager.instance.IAPErrorCodeValue == GlobalManager.IAPErrorCode.IAPBuyProductCancel)
						{
							StartCoroutine (ShowPlayHavenDelayed(0.25f, "iap_cancelled_in_store", false));
						}
					}
				}
			}
			
			// Independently of the above, a wait that GlobalManager deems too long is ended with
			// the failure box.
			if (GlobalManager.instance.ShouldTimeOutIAPWaiting())
			{
				m_waitingIAPpurchase = false;
				CallScaleform("_global.enableWaiting", "false");
				RunMessageBox(TextManager.getString("purchase_fail_caption"),
				              TextManager.getString("purchase_fail_text"),
				              TextManager.getString("button_ok"), "", true, "purchase_fail");
			}
		}
	}

	/// <summary>
	/// Polls server-side Tapjoy points at the physics rate.
	/// </summary>
	void FixedUpdate()
	{
		GlobalManager.instance.GetServerTapjoyPoints();
	}
	
	/// <summary>
	/// Credits Tapjoy points as hard currency, logs revenue as points × 5, and consumes the points
	/// on the server so they are credited once.
	/// </summary>
	public void TapJoyAward(int serverTapjoyPoints)
	{
		Debug.Log("applying reward for tapjoy");
		Debug.Log("Server tapjoy points = " + serverTapjoyPoints);

		AStats.Kontagent.RevenueTracking(serverTapjoyPoints * 5);
		AStats.Kontagent.LogEvent("Source", new string[] {
			"st1", "Economy",
			"st2", "Gold",
			"st3", "Tapjoy",
			"v", serverTapjoyPoints.ToString(),
			"l", SaveManager.instance.currentChapter.number.ToString(),
			"ABTestGroup", SaveManager.instance.ABgroup.ToString()
		});
		GWalletHelper.AddCurrency(serverTapjoyPoints, "CREDIT_TAPJOY_AWARD", "Tapjoy");
		GlobalManager.instance.ConsumeServerTapjoyPoints((uint)serverTapjoyPoints);
		SendPlayerInfo();
	}

	/// <summary>
	/// Asks for product data again when none arrived or the last request failed, then redraws the
	/// bank at once with the wait indicator if a request is pending.
	/// </summary>
	private void RequestBankItems()
	{
		m_waitingBankItems = false;
		if (GlobalManager.instance != null)
		{
			if ((!GlobalManager.instance.IAPRequestDataComplete) || (0 != GlobalManager.instance.IAPErrorCodeValue))
			{
				GlobalManager.instance.IAPRequestProductData(Config.IAP_List.productIDs);
				m_waitingBankItems = true;
			}
		}
		SendBankItems();
	}

	/// <summary>
	/// Sends IAP suggestions for a store item, matched on ID and quantity; without product data it
	/// requests it and parks the item for Update.
	/// </summary>
	private void RequestIapsForItem(string item_id, int quantity)
	{
		if (GlobalManager.instance != null)
		{
			if (!GlobalManager.instance.IAPIsAvailable)
			{
                CallScaleform("_root.enableErrorMessage", TextManager.getString("iap_disabled_text"));
				return;
			}
			if ((!GlobalManager.instance.IAPRequestDataComplete) || (0 != GlobalManager.instance.IAPErrorCodeValue))
			{
				GlobalManager.instance.IAPRequestProductData(Config.IAP_List.productIDs);
				m_waitingBankItems = true;
				m_itemIapsAreRequestedFor = Config.store.Items.Find( (StoreItem item) => item.ID == item_id && item.Quantity == quantity );
			}
			else
			{
				SendIapsForItem(Config.store.Items.Find((StoreItem item) => item.ID == item_id && item.Quantity == quantity));
			}
		}
	}

	/// <summary>
	/// Picks the first available IAP whose own store entry is free and whose reward covers the
	/// shortfall in the item's currency, then the first with a larger reward as the upgrade; both
	/// stay empty when none fits.
	/// </summary>
	private void SendIapsForItem(StoreItem s_item)
	{
        string preferableIAP = string.Empty;
        string upgradedIAP = string.Empty;
        if (s_item != null)
		{
			List<IAPItem> iapAvailableItems = Config.IAP_List.availableItems;
			int hc = SaveManager.instance.hardCurrency;
			int sc = SaveManager.instance.softCurrency;
			IAPItem iapPreferableItem = null;
            foreach (IAPItem nextItem in iapAvailableItems)
            {
                StoreItem storeItem = Config.store.GetItemByID(nextItem.ID);
                if (storeItem == null)
                    continue;
				if (storeItem.PriceHard > 0 || storeItem.PriceSoft > 0)
					continue;
                if (s_item.PriceHard > 0)
                {
                    // Price 120 gold with 50 in hand needs a reward of at least 70; when the
                    // player can already afford it, any positive reward fits.
                    if (nextItem.reward.hard > 0 && nextItem.reward.hard >= (s_item.PriceHard - hc))
                    {
                        preferableIAP = nextItem.ID;
						iapPreferableItem = nextItem;
                        break;
                    }
                }
                else
                {
                    if (nextItem.reward.soft > 0 && nextItem.reward.soft >= (s_item.PriceSoft - sc))
                    {
                        preferableIAP = nextItem.ID;
						iapPreferableItem = nextItem;
                        break;
                    }
                }
            }
			if (iapPreferableItem != null)
			{
	            foreach (IAPItem nextItem in iapAvailableItems)
	            {
	                StoreItem storeItem = Config.store.GetItemByID(nextItem.ID);
	                if (storeItem == null)
	                    continue;
					if (storeItem.PriceHard > 0 || storeItem.PriceSoft > 0)
						continue;
	                if (s_item.PriceHard > 0)
	                {
	                    if (nextItem.reward.hard > iapPreferableItem.reward.hard)
	                    {
	                        upgradedIAP = nextItem.ID;
	                        break;
	                    }
	                }
	                else
	                {
	                    if (nextItem.reward.soft > iapPreferableItem.reward.soft)
	                    {
	                        upgradedIAP = nextItem.ID;
	                        break;
	                    }
	                }
	            }
			}
		}
        CallScaleform("_root.setIapsForItem", 
                      preferableIAP,
                      upgradedIAP);
	}

    /// <summary>
    /// Shows the disabled message when IAP is unavailable, redraws every store item that is also an
    /// IAP, then sets the wait indicator and reloads the bank.
    /// </summary>
    private void SendBankItems()
    {
		if (!GlobalManager.instance.IAPIsAvailable)
        {
			m_waitingBankItems = false;
            CallScaleform("_root.enableErrorMessage", TextManager.getString("iap_disabled_text"));
		}
        
        foreach (StoreItem s_item in Config.store.Items)
        {
            if (Config.IAP_List.GetItemByID(s_item.ID) == null)
                continue;
            SetStoreItem(s_item);
        }

        CallScaleform("_root.enableWaitingNonblocking", m_waitingBankItems ? "true" : "false");
		CallScaleform("_root.reloadBankContainer", "");
    }

    /// <summary>
    /// Sends a weapon's price and state, then each possible upgrade part with owned or store state.
    /// </summary>
    private void SendWeaponData(string weaponID)
    {
		Debug.Log("SendWeaponData, weaponID = " + weaponID);
        StoreItem storeItem = Config.store.GetItemByID(weaponID);
        string ccy = ((storeItem.PriceHard > 0) ? "hc" : "sc");
        int priceValue = ((storeItem.PriceHard > 0) ? storeItem.PriceHard : storeItem.PriceSoft);
        string actionButton = "store";
        if (SaveManager.inventory.GetItemByID(weaponID) != null)
        {
            actionButton = "inventory";
        }
        if (SaveManager.backpack.GetItemByID(weaponID) != null)
        {
            actionButton = "backpack";
        }
        CfgWeaponItem w_base_item = Config.weaponsCollection.GetItemByID(weaponID);

        CallScaleform("_root.setWeaponProperties", 
                      actionButton, 
                      storeItem.Name, 
                      ccy,
                      priceValue);

        WeaponInstanceItem w_inv_item = SaveManager.weaponInstances.GetItemByID(weaponID);

        if (w_base_item != null)
        {
            List<WeaponPartItem> upgradesAvailable = Config.weaponsPartsCollection.Items.FindAll(
                        (WeaponPartItem item) =>
                            w_base_item.hasPart(item.ID));

            List<WeaponPartItem> upgradesInInventory = null;
            if (w_inv_item != null)
            {
                upgradesInInventory = Config.weaponsPartsCollection.Items.FindAll(
                    (WeaponPartItem item) =>
                        w_inv_item.hasPart(item.ID));
            }
            foreach (WeaponPartItem part in upgradesAvailable)
            {
                StoreItem part_info = Config.store.GetItemByID(part.ID);
                string part_actionButton = upgradesInInventory != null && upgradesInInventory.Find(item => item.ID == part.ID) != null ? "inventory" : "store";
                string part_storeName    = part_info != null ? part_info.Name : "unknown";
                string part_ccy          = part_info != null && part_info.PriceHard > 0 ? "hc" : "sc";
                // A part without a store entry is sent as "unknown" with price 1 in soft currency.
                int part_priceValue      = 1;
                if (part_info!= null)
                {
                    if (part_info.PriceHard > 0)
                    {
                        part_priceValue = part_info.PriceHard;
                    }
                    else
                    {
                        part_priceValue = part_info.PriceSoft;
                    }
                }
                CallScaleform("_root.setUpgradeProperties", part.ID, part_actionButton, part_storeName, part_ccy, part_priceValue);
            }
            CallScaleform("_root.updateWeaponPageContents");
        }
    }

    /// <summary>
    /// Only known weapon IDs are equipped; the previous occupant of the slot is redrawn along with
    /// the new weapon.
    /// </summary>
    private void EquipWeapon(string id, int slot)
    {
        if (Config.weaponsCollection.GetItemByID(id) != null)
        {
            string prevItemID = SaveManager.backpack.weapons[slot].ID;

            SaveManager.backpack.EquipWeapon(id, slot);

            SendPlayerBackpack();
            SetStoreItem(Config.store.GetItemByID(prevItemID));
            SetStoreItem(Config.store.GetItemByID(id));
            
            MenuSounds.Play("Sound.EquipWeapon");
        }
    }
    
    private void BuyEquip(string id, int quantity, int price_sc, int price_hc)
    {
        // The worn armor is read before buying so its panel can be redrawn if a different outfit
        // replaces it.
        string prevItemID = SaveManager.backpack.armor.ID;

        SaveManager.inventory.BuyItemWithPrice(id, quantity, price_sc, price_hc);
        // Any purchase closes the daily-deal popup.
        CallScaleform("_global.closeDailyDeal");

        SendPlayerInfo();     
        
        if (Config.outfit.GetItemByID(id) != null)
        {
            if (prevItemID != id)
            {
                SetStoreItem(Config.store.GetItemByID(prevItemID));
            }
            MenuSounds.Play("Sound.ArmorBuy");
        }
        else
        {
            MenuSounds.Play("Sound.PurchaseComplete");
        }
        UpdateAllRelatedStoreItems(id);
        SendPlayerBackpack();
        GlobalManager.LogEvent("FC_ITEM_PURCHASED", id, SaveManager.instance.currentChapter.number, price_sc + price_hc);
    }

    /// <summary>
    /// Redraws every store entry with this ID, as one item may be sold in several quantities.
    /// </summary>
    private void UpdateAllRelatedStoreItems(string id)
    {
        List<StoreItem> relatedItems = Config.store.Items.FindAll((StoreItem item) => item.ID == id);
        foreach (StoreItem item in relatedItems)
        {
            SetStoreItem(item);
        }
    }

    /// <summary>
    /// Weapons are bought one at a time at the prices sent by the movie and counted for statistics.
    /// </summary>
    private void BuyWeapon(string weaponID, int price_sc, int price_hc)
    {
        SaveManager.inventory.BuyItemWithPrice(weaponID, 1, price_sc, price_hc);
        GameStatistics.addValue("weapons_collected");
        SetStoreItem(Config.store.GetItemByID(weaponID));
        
        SendPlayerInfo();
        MenuSounds.Play("Sound.WeaponBuy");
    }



    /// <summary>
    /// The first ID is the weapon; each other ID is added to it, logged as a sink, and paid for
    /// with hard currency through the wallet helper and soft currency directly.
    /// </summary>
    private void BuyUpgrades(string[] part_ids)
    {
        Assert.Test(part_ids.Length >= 1, "BuyUpgrades - invalid input");
        string weapon_id = part_ids[0];
        WeaponInstanceItem weapon = SaveManager.weaponInstances.GetItemByID(weapon_id);
        Assert.Test(weapon != null, "BuyUpgrades - weapon instance not found:" + weapon_id);
        foreach (string part_id in part_ids)
        {
            if (part_id == weapon_id)
                continue;
            
            GameStatistics.addValue("weapons_upgraded");
			Debug.Log("Buying: " + part_id + " upgrade  for weapon " + weapon_id);
            weapon.addPart(part_id);
       		StoreItem partStoreItem = Config.store.GetItemByID(part_id);
			if (partStoreItem.PriceHard > 0)
			{
				AStats.Kontagent.LogEvent("Sink", new string[] {
					"st1", "Economy",
					"st2", "Gold",
					"v", "-" + partStoreItem.PriceHard,
					"l", SaveManager.instance.currentChapter.number.ToString(),
					"ABTestGroup", SaveManager.instance.ABgroup.ToString()
				});
			}
			if (partStoreItem.PriceSoft > 0)
			{
				AStats.Kontagent.LogEvent("Sink", new string[] {
					"st1", "Economy",
					"st2", "Cash",
					"v", "-" + partStoreItem.PriceSoft,
					"l", SaveManager.instance.currentChapter.number.ToString(),
					"ABTestGroup", SaveManager.instance.ABgroup.ToString()
				});
			}

			GWalletHelper.SubtractCurrency(partStoreItem.PriceHard, "DEBIT_IN_APP_PURCHASE", part_id + ":" + weapon_id);
			SaveManager.instance.softCurrency -= partStoreItem.PriceSoft ;
        }
        SendPlayerInfo();
    }

    /// <summary>
    /// Adds every item of the pack, redraws all outfit and useable panels, and charges the prices
    /// sent by the movie.
    /// </summary>
    private void BuyPack(string id, int price_sc, int price_hc)
    {
        PackItem pack = Config.ItemPacks.GetItemByID(id);
        foreach (CountableItem item in pack.Items)
        {
            SaveManager.inventory.AddItem(item.ID, item.Quantity);
        }
        CallScaleform("_global.closeDailyDeal");

        //update all outfits and useable items

        foreach (StoreItem storeItem in Config.store.Items)
        {
            if ((Config.outfit.GetItemByID(storeItem.ID) != null) || (Config.useable.GetItemByID(storeItem.ID) != null))
            {
                SetStoreItem(storeItem);
            }
        }
		
        if (price_hc > 0)
        {
	      	 AStats.Kontagent.LogEvent("Sink", new string[] {
				"st1", "Economy",
				"st2", "Gold",
				"v", "-" + price_hc,
				"l", SaveManager.instance.currentChapter.number.ToString(),
				"ABTestGroup", SaveManager.instance.ABgroup.ToString()
			});
        }
        if (price_sc > 0)
        {
	      	 AStats.Kontagent.LogEvent("Sink", new string[] {
				"st1", "Economy",
				"st2", "Cash",
				"v", "-" + price_sc,
				"l", SaveManager.instance.currentChapter.number.ToString(),
				"ABTestGroup", SaveManager.instance.ABgroup.ToString()
			});
        }

        SaveManager.instance.softCurrency -= price_sc;
        GWalletHelper.SubtractCurrency(price_hc, "DEBIT_IN_APP_PURCHASE", id);

        MenuSounds.Play("Sound.PurchaseComplete");
        SendPlayerBackpack();
        SendPlayerInfo();
        GlobalManager.LogEvent("FC_ITEM_PURCHASED", id, SaveManager.instance.currentChapter.number, price_sc + price_hc);
    }

    /// <summary>
    /// Currency exchange: pays the store item's price and then applies the reward of the IAP item
    /// with the same ID.
    /// </summary>
    private void BuyBankItem(string id)
    {
        Debug.Log("BuyBankItem, id = " + id);
        StoreItem storeItem = Config.store.GetItemByID(id);
        IAPItem storeIAP = Config.IAP_List.GetItemByID(id);
		
		if (storeItem.PriceHard > 0)
		{
			AStats.Kontagent.LogEvent("Sink", new string[] {
				"st1", "Economy",
				"st2", "Gold",
				"v", "-" + storeItem.PriceHard,
				"l", SaveManager.instance.currentChapter.number.ToString(),
				"ABTestGroup", SaveManager.instance.ABgroup.ToString()
			});
		}
		if (storeItem.PriceSoft > 0)
		{
			AStats.Kontagent.LogEvent("Sink", new string[] {
				"st1", "Economy",
				"st2", "Cash",
				"v", "-" + storeItem.PriceSoft,
				"l", SaveManager.instance.currentChapter.number.ToString(),
				"ABTestGroup", SaveManager.instance.ABgroup.ToString()
			});
		}
		
        SaveManager.instance.softCurrency -= storeItem.PriceSoft;

		GWalletHelper.SubtractCurrency(storeItem.PriceHard, "DEBIT_IN_APP_PURCHASE", "HC to SC currency conversion");

        SetStoreItem(storeItem);

        SaveManager.instance.ApplyReward(storeIAP.reward, "HC to SC currency conversion", "CREDIT_GC_PURCHASE");

        MenuSounds.Play("Sound.PurchaseComplete");
        SendPlayerInfo();
    }

    /// <summary>
    /// Logs an IAP click with its hard reward, or soft when non-zero; a reference that is not a
    /// number is logged as 0.
    /// </summary>
    private void LogAnalyticsBuyIAP(string item_id, string reference_str)
    {
        IAPItem item = Config.IAP_List.GetItemByID(item_id);
        if (item == null)
        {
            return;
        }
        int reward = item.reward.hard;
        if (item.reward.soft != 0)
        {
            reward = item.reward.soft;
        }
        int reference;
        Int32.TryParse(reference_str, out reference);
        GlobalManager.LogEvent("FC_IAP_CLICKED", item.iap_product, reward, reference);
    }

	private void LogAnalytics(string eventID, string info)
	{
		GlobalManager.LogEvent(eventID, info, SaveManager.instance.currentChapter.number);
	}
    
	private void LogAnalyticsDailyDealBuy(string itemID, string eventValue)
    {
        int value;
        Int32.TryParse(eventValue, out value);
        GlobalManager.LogEvent ("FC_DAILY_DEAL_RECOMMENDED_PURCHASE", itemID, value, SaveManager.instance.currentChapter.number);
    }

	/// <summary>
	/// The source is "shop", "recommended" or "daily_deal"; recommended buys during arcade runs
	/// also log the location and wave.
	/// </summary>
	private void LogAnalyticsBuyWeapon(string item_id, string from_where)
	{
		StoreItem item = Config.store.GetItemByID(item_id);
		if (item == null)
		{
			return;
		}
		
		bool isHC = item.PriceHard>0;
		bool isOutfitOrUsable = (Config.outfit.GetItemByID(item_id) != null) || (Config.useable.GetItemByID(item_id) != null);

		bool isRecommended = (from_where == "recommended");
		bool isDailyDeal = (from_where == "daily_deal");
		bool isInTutorial = SaveManager.instance.needToLoadFirstTutorialMission || SaveManager.instance.needToLoadSecondTutorialMission || SaveManager.instance.needToLoadBossTutorialMission;
		bool isArcadeMode = (SessionData.instance.missionType == MissionData.Type.Arcade);
		
		AStats.Kontagent.LogEvent(item_id, new string[] {
			"st1", "Virtual_Goods",
			"st2", (isHC) ? "Purchased_Gold" : "Purchased_Cash",
			"st3", (isOutfitOrUsable) ? "Equipment" : "Weapons",
			"v", (isHC) ? item.PriceHard.ToString() : item.PriceSoft.ToString(), 
			"l", SaveManager.instance.currentChapter.number.ToString(),
			"Recommended", isRecommended.ToString(),
			"Daily_Deal", isDailyDeal.ToString(),
			"In_Tutorial", isInTutorial.ToString(),
			"Mode", (isArcadeMode) ? "Arcade" : "Standard"
		});

		if (from_where == "shop")
		{
			GlobalManager.LogEvent("FC_WEAPON_PURCHASED", item.ID, SaveManager.instance.currentChapter.number, item.PriceHard + item.PriceSoft);
		}
		else if (from_where == "recommended")
		{
			if (SessionData.instance.missionType == MissionData.Type.Arcade)
			{
				string wave = SessionData.instance.missionData.location_id + "  wave_" + EnemiesManager.Instance.CurrentWaveNumber;
				GlobalManager.LogEvent("FC_ARCADE_MODE_RECOMMENDED_PURCHASE", item.ID, item.PriceHard + item.PriceSoft, wave, SaveManager.instance.currentChapter.number);
			}
			else
			{
				GlobalManager.LogEvent("FC_RECOMMENDED_PURCHASE", item.ID, SaveManager.instance.currentChapter.number, item.PriceHard + item.PriceSoft);
			}
		}
	}

/// <summary>
/// Shows a native yes/no alert, passing this GameObject's name and "TStoreBuyConfirmed" as the
/// reply target.
/// </summary>
private void TStoreBuyIap()
{
	if (m_buyItem != null)
	{
		string price = m_buyItem.priceString;
		string product = m_buyItem.reward.ToString();
		AJavaTools.UI.ShowAlert(this.gameObject.name, "TStoreBuyConfirmed", "", 
			string.Format( TextManager.getString("buy_confirmation"), product, price),
			TextManager.getString("btn_yes"), TextManager.getString("btn_no"), "");
	}	
}

/// <summary>
/// Only a reply of -1 starts the purchase, which then follows the same path as OnPanelAction with
/// the waiting overlay always shown.
/// </summary>
private void TStoreBuyConfirmed(string info)
{
	Debug.Log("TStoreBuyConfirmed: " + m_buyItem.iap_product + ", " + info);
	int err = System.Convert.ToInt32(info);
	if (err == -1)
	{
        string product_id = m_buyItem.iap_product;
		Debug.Log("Item price = " + m_buyItem.price);
		
		AStats.Kontagent.LogEvent("Purchase_Button_Clicked", new string[] {
			"st1", "Economy",
			"st2", "IAP",
			"v", (m_buyItem.price*100).ToString(),
			"l", SaveManager.instance.currentChapter.number.ToString()
		});
		GlobalManager.instance.IAPBuyProduct(product_id);
		m_waitingIAPpurchase = true;
		CallScaleform("_global.enableWaiting", "true");
    }		
}
    #endregion
 }
