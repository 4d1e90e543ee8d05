/*
 * Loads game configuration from two XML documents, a settings document and a store document, taken
 * from the DLC manager, into one long-lived component reached through the lazily created static
 * instance. Parse walks the settings document by fixed paths. It builds location, mission and
 * chapter lists and wraps the other sections in typed collections. It then picks an IAP section by
 * build type and package name, patches IAP items and store contents with billing recommendations
 * when those exist, and reads initial values and the daily deal. Awake runs the first parse,
 * ApplyServerChangesIfAny reruns it after a config set switch, and reading any static accessor
 * first triggers the load.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using AJavaTools;

public class Config : MonoBehaviour
{
	/// <summary>
	/// Set the first time instance is read; every static accessor goes through it.
	/// </summary>
	static Config m_Instance;

	/// <summary>
	/// File names of the two package XML documents, set in Awake and reused by
	/// ApplyServerChangesIfAny for later reparses.
	/// </summary>
	string store_xml_name;
	string settings_xml_name;

	List<LocationData> m_locationsList;
	/// <summary>
	/// Base missions grouped by location_id, with each list keeping missions of one chapter next to
	/// each other (see Parse); null until the first parse.
	/// </summary>
	Dictionary<string, List<MissionData>> m_missionListPerLocationID = null;
	/// <summary>
	/// Arcade missions grouped by location_id, in document order.
	/// </summary>
	Dictionary<string, List<MissionData>> m_arcadeMissionListPerLocationID = null;
	RewardData m_initialReward;
	RewardData m_tutorialReward;

	List<ChapterData> m_chapterList;

	CfgWeaponsPartsCollection m_weaponsPartsCollection;
	CfgWeaponsCollection m_weaponsCollection;
	ReputationBonusData m_reputationBonusData;
	CommonSettings m_commonSettings;
	PlayerHitsReactionData m_playerHitsReactionData;
	Outfit m_outfit;
	Store m_store;
	Useable m_useable;
	IAPCollection m_IAP_List;
	Packs m_packs;
	DailyBonusConfig m_dailyBonusConfig = null;
	/// <summary>
	/// Raw nodes from initial_values, kept as they are; the accessors below either return them
	/// directly or wrap them in new collections.
	/// </summary>
	XmlNode m_initialBackpackNode;
	XmlNode m_initialInventoryNode;
	XmlNode m_initialWeponsInstancesNode;
	AchievementsCollection m_achievementsCollection;
	HintsCollection m_hintsCollection;
	PowerupsCollection m_powerupsCollection;
	DailyDeal m_DailyDeal;

	/// <summary>
	/// Raw node that is null when its section is absent, since SelectSingleNode returns null when
	/// nothing matches.
	/// </summary>
	XmlNode m_garvanixConfigNode;
	
	public static Config instance
	{
		get 
		{
			// The first read creates a GameObject, and AddComponent runs Awake at once, so the
			// returned component has already parsed its config.
			if (m_Instance == null)
			{
				GameObject go = new GameObject("Config");
				// Keeps the config alive across scene loads, so it is parsed once rather than once
				// per scene.
				GameObject.DontDestroyOnLoad(go);
				m_Instance = go.AddComponent<Config>();
			}
			return m_Instance;
		}
	}

	void Awake()
	{
		store_xml_name = "modwarsniper_store.xml";
		settings_xml_name = "modwarsniper_settings.xml";
		// DLC setup has to run before GetPackageXML, which supplies both documents.
		Const.InitDlcIfNeeded();
		Parse(DLC_Manager.instance.GetPackageXML(settings_xml_name), DLC_Manager.instance.GetPackageXML(store_xml_name));
		// Both documents are released only after Parse has read them.
		DLC_Manager.instance.UnloadXML(settings_xml_name);
		DLC_Manager.instance.UnloadXML(store_xml_name);
	}

	public List<LocationData> allLocationData { get {return m_locationsList;} }

	public List<ChapterData> chapterList { get { return m_chapterList; } }

	public static CfgWeaponsPartsCollection weaponsPartsCollection { get { return instance.m_weaponsPartsCollection; } }
	public static CfgWeaponsCollection weaponsCollection { get { return instance.m_weaponsCollection; } }
	public ReputationBonusData reputationBonus { get { return m_reputationBonusData; } }
	public static CommonSettings commonSettings { get { return instance.m_commonSettings; } }
	public static PlayerHitsReactionData playerHitsReactionData { get { return instance.m_playerHitsReactionData; } }
	public static Outfit outfit { get { return instance.m_outfit; } }
	public static Store store { get { return instance.m_store; } }
	public static Useable useable { get { return instance.m_useable; } }
	public static IAPCollection IAP_List { get { return instance.m_IAP_List; } }
	public static Packs ItemPacks { get { return instance.m_packs; } }
	public static DailyBonusConfig DailyBonusConf { get { return instance.m_dailyBonusConfig; } }
	/// <summary>
	/// Returns the shared parsed node itself, so every read gives the same object.
	/// </summary>
	public static XmlNode initialBackpackNode { get { return instance.m_initialBackpackNode; } }
	// A new collection on each read: the save fills and changes what it is given.
	public static Inventory initialInventory { get { return new Inventory(instance.m_initialInventoryNode); } }
	/// <summary>
	/// Like initialInventory, this builds a fresh collection from the stored node on each read.
	/// </summary>
	public static WeaponsInstancesCollection initialWeponsInstances { get { return new WeaponsInstancesCollection(instance.m_initialWeponsInstancesNode); } }
	public static AchievementsCollection achievementsCollection { get { return instance.m_achievementsCollection; } }
	public static HintsCollection hintsCollection { get { return instance.m_hintsCollection; } }
	public static PowerupsCollection powerupsCollection { get { return instance.m_powerupsCollection; } }
	public static DailyDeal dailyDeal {get{ return instance.m_DailyDeal; }}

	public XmlNode GarvaNixTestConfigNode { get { return m_garvanixConfigNode;}}

	/// <summary>
	/// Rebuilds all config state from doc, the settings document, and docStore, the store document.
	/// Lists and dictionaries made on the first call are cleared and refilled in place on later
	/// calls, while the other members are replaced with new objects.
	/// </summary>
	void Parse(XmlDocument doc, XmlDocument docStore)
	{
		if (m_locationsList == null)
		{
			m_locationsList = new List<LocationData>();
		}
		else
		{
			m_locationsList.Clear();
		}
		// Locations keep document order, and arcadeLeaderboadId in LocationData uses a location's
		// position in this list.
		XmlNodeList xmlNodeList = doc.SelectNodes("modwarsniper_settings/location_list/location");
		foreach (XmlNode n in xmlNodeList) 
		{
			m_locationsList.Add(new LocationData(n));
		}
		
		if(m_missionListPerLocationID == null)
		{
			m_missionListPerLocationID = new Dictionary<string, List<MissionData>>();
		}
		else
		{
			m_missionListPerLocationID.Clear();
		}
		
		if(m_arcadeMissionListPerLocationID == null)
		{
			m_arcadeMissionListPerLocationID = new Dictionary<string, List<MissionData>>();
		}
		else
		{
			m_arcadeMissionListPerLocationID.Clear();
		}
		
		XmlNodeList xmlMissionNodeList = doc.SelectNodes("modwarsniper_settings/mission_list/mission");
		foreach (XmlNode n in xmlMissionNodeList)
		{
			// Every mission node needs a location_id attribute; a missing one throws
			// NullReferenceException and aborts the whole parse.
			string missionLocationId = n.Attributes["location_id"].Value;
			MissionData new_mission = new MissionData(n);
			if(new_mission.missionType == MissionData.Type.Base)
			{
				
				if(!m_missionListPerLocationID.ContainsKey(missionLocationId))
				{
					List<MissionData> new_list = new List<MissionData>();
					new_list.Add(new_mission);
					m_missionListPerLocationID.Add(missionLocationId, new_list);
				}
				else
				{
					List<MissionData> exist_list = m_missionListPerLocationID[missionLocationId];
					// Keeps missions grouped by chapter: a new mission goes right after the last
					// one with the same chapter_index; with none, it is added at the end.
					int idx = exist_list.FindLastIndex(item => item.chapter_index == new_mission.chapter_index);
					// Example: a list with chapters [1,1,2] and a new chapter-1 mission gives
					// FindLastIndex 1, so the mission lands at index 2, giving [1,1,1,2]; a
					// chapter-3 mission finds -1 and is appended.
					if(idx >= 0)
					{
						exist_list.Insert(idx + 1, new_mission);
					}
					else
					{
						exist_list.Add(new_mission);
					}
				}
			}
			else if(new_mission.missionType == MissionData.Type.Arcade)
			{
				if(!m_arcadeMissionListPerLocationID.ContainsKey(missionLocationId))
				{
					List<MissionData> new_list = new List<MissionData>();
					new_list.Add(new_mission);
					m_arcadeMissionListPerLocationID.Add(missionLocationId, new_list);
				}
				else
				{
					List<MissionData> exist_list = m_arcadeMissionListPerLocationID[missionLocationId];
					// The position of a mission in this list is what LocationData turns into the
					// arcade checkpoint number.
					exist_list.Add(new_mission);
				}
			}
			else
			{
				// A mission of any other type is logged and left out of both maps.
				Debug.Log("!!!!!!!! ERROR!!!!!!!!! Config::Parse() Unknow mission type");
			}
		}

		if (m_chapterList == null)
		{
			m_chapterList = new List<ChapterData>();
		}
		else
		{
			m_chapterList.Clear();
		}
		XmlNodeList xmlChapterList = doc.SelectNodes("modwarsniper_settings/chapter_list/chapter");
		foreach (XmlNode n in xmlChapterList) 
		{
			// Chapter numbers are 1-based by position: the first chapter node gets 1, the second
			// gets 2.
			m_chapterList.Add(new ChapterData(n, m_chapterList.Count + 1));
		}

		// Each section is found by a fixed path; a missing section passes null to its constructor.
		m_garvanixConfigNode = doc.SelectSingleNode("modwarsniper_settings/garvanix_network_test_settings");
		m_reputationBonusData = new ReputationBonusData(doc.SelectSingleNode("modwarsniper_settings/reputation_bonus"));
		m_commonSettings = new CommonSettings(doc.SelectSingleNode("modwarsniper_settings/common_settings"));
		m_playerHitsReactionData = new PlayerHitsReactionData(doc.SelectSingleNode("modwarsniper_settings/player_hits_reactions"));
		m_weaponsPartsCollection = new CfgWeaponsPartsCollection(doc.SelectSingleNode("modwarsniper_settings/weapons_parts_items"));
		m_achievementsCollection = new AchievementsCollection(doc.SelectSingleNode("modwarsniper_settings/achievements_list"));
		m_hintsCollection = new HintsCollection (doc.SelectSingleNode("modwarsniper_settings/hints_list_android"));
		m_weaponsCollection = new CfgWeaponsCollection(doc.SelectSingleNode("modwarsniper_settings/weapons_items"));
        m_powerupsCollection = new PowerupsCollection(doc.SelectSingleNode("modwarsniper_settings/powerup_list"));
		m_useable = new Useable(doc.SelectSingleNode("modwarsniper_settings/useable_items"));
		m_packs = new Packs(doc.SelectSingleNode("modwarsniper_settings/packs"));
		m_outfit = new Outfit(doc.SelectSingleNode("modwarsniper_settings/outfit_items"));

		// Only one IAP section is read. Two build types and one package name each select their own
		// section, and any other build falls through to the default section.
		if(AJavaTools.Properties.GetBuildType().Equals("amazon"))
		{
			m_IAP_List = new IAPCollection(doc.SelectSingleNode("modwarsniper_settings/amazon_iap_items"));
		}
		else if(AJavaTools.Properties.GetBuildType() == "tstore")
		{
			m_IAP_List = new IAPCollection(doc.SelectSingleNode("modwarsniper_settings/tstore_iap_items"));
		}
		else if(AJavaTools.GameInfo.GetPackageName() == "com.zenmetor.modwarsniper_apac")
		{
			m_IAP_List = new IAPCollection(doc.SelectSingleNode("modwarsniper_settings/apac_iap_items"));
		}
		else
		{
			m_IAP_List = new IAPCollection(doc.SelectSingleNode("modwarsniper_settings/android_iap_items"));
		}

		// When recommendations exist, each IAP item takes its values from the first matching
		// recommendation and stops there.
		if (GWalletHelper.IsBillingRecommendationAvailable())
		{
			foreach (IAPItem item in m_IAP_List.Items)
			{
				for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
				{

					if (GWalletHelper.combined_recommendations[i].isSubscription)
					{
						// Subscriptions match through fixed pairs of one item id per plan name,
						// and only the store SKU is copied.
						if ((item.ID.Equals("android_vip_2") && GWalletHelper.combined_recommendations[i].sub.m_planName.Equals("silver")) ||
						(item.ID.Equals("android_vip_1") && GWalletHelper.combined_recommendations[i].sub.m_planName.Equals("gold")))
						{
							item.iap_product = GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode;
							break;
						}
					}
					else if (item.ID.Equals(GWalletHelper.combined_recommendations[i].iap.m_itemName))
				    {
						item.iap_product = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
						// m_currencyValue is divided by 100, so 499 gives a price of 4.99.
						item.price = GWalletHelper.combined_recommendations[i].iap.m_currencyValue / 100f;
						if (item.ID.Contains("iap_hc") && !string.IsNullOrEmpty(GWalletHelper.combined_recommendations[i].iap.m_displayUrl))
						{
							// For hard- and soft-currency items, a non-empty m_displayUrl is read
							// as the reward amount; non-numeric text throws FormatException from
							// Convert.ToInt32.
							item.reward.hard = System.Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
						}
						else if (item.ID.Contains("iap_sc") && !string.IsNullOrEmpty(GWalletHelper.combined_recommendations[i].iap.m_displayUrl))
						{
							item.reward.soft = System.Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
						}
						break;
				    }
				}
			}
		}
		
		if (!GWalletHelper.IsBillingRecommendationAvailable())
		{
			// Without recommendations, the parsed store is used unchanged.
			m_store = new Store(docStore.SelectSingleNode("store_items"));
		}
		else
		{
			// With recommendations, the store is rebuilt in this order: items outside the vip, iap
			// and exchange id prefixes, then recommended items in recommendation order, then
			// exchange items, then plain iap items if no IAP recommendation is available.
			Store parsedStore = new Store(docStore.SelectSingleNode("store_items"));
			m_store = new Store();

			foreach (StoreItem item in parsedStore.Items)
			{
				if (!item.ID.StartsWith("android_vip") && !item.ID.StartsWith("android_iap") && !item.ID.StartsWith("android_hc_to_sc_exchange"))
				{
					m_store.m_items.Add(item);
				}
			}
				
			for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
			{
				// For each recommendation, only the first matching store item is added.
				foreach (StoreItem item in parsedStore.Items)
				{
					if (GWalletHelper.combined_recommendations[i].isSubscription)
					{
						
						if ((item.ID.Equals("android_vip_2") && GWalletHelper.combined_recommendations[i].sub.m_planName.Equals("silver")) ||
						(item.ID.Equals("android_vip_1") && GWalletHelper.combined_recommendations[i].sub.m_planName.Equals("gold")))
						{
							m_store.m_items.Add(item);
							break;
						}
					}
					else if (item.ID.Equals(GWalletHelper.combined_recommendations[i].iap.m_itemName))
					{
						if (!string.IsNullOrEmpty(GWalletHelper.combined_recommendations[i].iap.m_displayUrl))
						{
							// Replaces the text before the first space in the name with
							// m_displayUrl. Substring starts at the space itself, so "100 Gems"
							// with "150" becomes "150" + " " + " Gems". A name without a space
							// gives IndexOf -1, and Substring throws.
							item.Name = GWalletHelper.combined_recommendations[i].iap.m_displayUrl + " " + item.Name.Substring(item.Name.IndexOf(' '));
						}
						if(!string.IsNullOrEmpty(GWalletHelper.combined_recommendations[i].iap.m_sale.m_text))
						{
							item.BadgeText = GWalletHelper.combined_recommendations[i].iap.m_sale.m_text;
						}
						m_store.m_items.Add(item);
						break;
					}
				}
			}

			// IsIAPRecommendationAvailable is checked separately from the billing check, so plain
			// iap items come back only when IAP recommendations are missing.
			foreach (StoreItem item in parsedStore.Items) 
			{
				if(item.ID.StartsWith("android_hc_to_sc_exchange"))
				{
					m_store.m_items.Add(item);
				}
				else if(!GWalletHelper.IsIAPRecommendationAvailable() && item.ID.StartsWith("android_iap"))
				{
					m_store.m_items.Add(item);
				}
			}

		}

		m_initialWeponsInstancesNode = doc.SelectSingleNode("modwarsniper_settings/initial_values/weapons_items");

		XmlNode rewardNode = doc.SelectSingleNode("modwarsniper_settings/initial_values/initial_reward");
		m_initialReward = new RewardData(rewardNode);
		
		XmlNode tutorialRewardNode = doc.SelectSingleNode("modwarsniper_settings/initial_values/tutorial_reward");
		m_tutorialReward = new RewardData(tutorialRewardNode);
		
		XmlNode dailyBonusNode = doc.SelectSingleNode("modwarsniper_settings/daily_bonus");
		// A missing daily_bonus section leaves the previous value, which is null on the first
		// parse, so DailyBonusConf can be null.
		if (dailyBonusNode != null)
		{
			m_dailyBonusConfig = new DailyBonusConfig(dailyBonusNode);
		}
		m_initialInventoryNode = doc.SelectSingleNode("modwarsniper_settings/initial_values/inventory_items");
		
		m_initialBackpackNode = doc.SelectSingleNode("modwarsniper_settings/initial_values/backpack_items");

		// Each parse builds a new DailyDeal, whose constructor resets the static deal state.
		m_DailyDeal = new DailyDeal(docStore.SelectSingleNode("store_items/daily_deal"));
	}

	/// <summary>
	/// Returns false and does nothing when SelectConfigSet reports no switch. Otherwise it logs
	/// leaving the previous alias, reparses both documents and reapplies strings. Any exception
	/// there triggers a fallback to the default set and a second parse, which has no catch, so a
	/// failure in it propagates.
	/// </summary>
	public bool ApplyServerChangesIfAny()
	{
		// Captured before SelectConfigSet, which may change CurrentConfigAlias.
		string previousConfigAlias = DLC_Manager.instance.CurrentConfigAlias;
		if(DLC_Manager.instance.SelectConfigSet())
		{
			GlobalManager.LogEvent("FC_STOP_USING_CONFIGS", previousConfigAlias, SaveManager.instance.ABgroup);
			try
			{
				Parse (DLC_Manager.instance.GetPackageXML(settings_xml_name), DLC_Manager.instance.GetPackageXML(store_xml_name));
				DLC_Manager.instance.UnloadXML(settings_xml_name);
				DLC_Manager.instance.UnloadXML(store_xml_name);
			
				TextManager.instance.ReapplyStringTable();
			}
			catch(System.Exception)
			{
				DLC_Manager.instance.FallbackToDefaultConfigSet();
				
				Parse (DLC_Manager.instance.GetPackageXML(settings_xml_name), DLC_Manager.instance.GetPackageXML(store_xml_name));
				DLC_Manager.instance.UnloadXML(settings_xml_name);
				DLC_Manager.instance.UnloadXML(store_xml_name);
				
				TextManager.instance.ReapplyStringTable();
			}
			GlobalManager.LogEvent("FC_START_USING_CONFIGS", DLC_Manager.instance.CurrentConfigAlias, SaveManager.instance.ABgroup);
			return true;
		}
		return false;
	}

	public LocationData GetLocationDataForID(string location_id)
	{
		// Returns null when no location has that id, because List.Find gives the default value
		// when nothing matches.
		return m_locationsList.Find(item => item.location_id.Equals(location_id));
	}

	public List<MissionData> GetLocationMissions(string location_id)
	{
		// Returns the stored list itself, so changes made by a caller change config state; returns
		// null for a location without base missions.
		if(m_missionListPerLocationID.ContainsKey(location_id))
			return m_missionListPerLocationID[location_id];
		else 
			return null;
	}
	
	public List<MissionData> GetLocationArcadeMissions(string location_id)
	{
		if(m_arcadeMissionListPerLocationID.ContainsKey(location_id))
			return m_arcadeMissionListPerLocationID[location_id];
		else 
			return null;
	}
	
	/// <summary>
	/// Finds the mission by reference in its location's base list. A mission that is not in the
	/// list returns the list's Count, and a location with no base missions throws
	/// KeyNotFoundException.
	/// </summary>
	public int GetMissionIndex(MissionData mission_data)
	{
		int index = 0;
		List<MissionData> missionList = m_missionListPerLocationID[mission_data.location_id];
		for(index = 0; index < missionList.Count; index ++)
		{
			if(mission_data == missionList[index])
				break;
		}
		return index;
	}
	
	/// <summary>
	/// Works like GetMissionIndex, but over the arcade list.
	/// </summary>
	public int GetArcadeMissionIndex(MissionData mission_data)
	{
		int index = 0;
		List<MissionData> arcadeMissionList = m_arcadeMissionListPerLocationID[mission_data.location_id];
		for(index = 0; index < arcadeMissionList.Count; index ++)
		{
			if(mission_data == arcadeMissionList[index])
				break;
		}
		return index;
	}
	
	/// <summary>
	/// Both rewards are rebuilt from initial_values on every parse.
	/// </summary>
	public RewardData GetInitialReward() {
			return m_initialReward;
	}

	public RewardData GetTutorialReward() {
			return m_tutorialReward;
	}

	/// <summary>
	/// These are fixed defaults, not read from the config documents.
	/// </summary>
	public bool GetInitialSettingsGesture()	{ return false; }
	public bool GetInitialSettingsSound() { return true; }
	public bool GetInitialSettingsMusic() { return true; }
}
