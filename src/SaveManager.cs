/*
 * Keeps the player's save state in one in-memory XmlDocument and persists it as a DES-encrypted
 * file. The root element holds simple key elements, per-location progress elements and four
 * collection sections. Awake picks a platform path and decrypts and loads the file, or builds
 * defaults through CreateEmpty when loading fails. Setters edit the document and call SetDirty,
 * which starts a three-second timer that Update counts down before calling Save; a few methods
 * call Save directly instead. Save first regenerates the collection sections from the live
 * objects, then writes a temporary file and copies it over the real one.
 */
using UnityEngine;
using System;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

public class SaveManager : MonoBehaviour {

	static SaveManager m_Instance = null;
	
	public static SaveManager instance {
		get {
			if  (m_Instance == null) {
				// The manager lives on its own persistent GameObject created on first access;
				// AddComponent runs Awake at once, so the save is loaded before instance returns.
				var instance_container = new GameObject("SaveManager");
				DontDestroyOnLoad(instance_container);
				m_Instance = instance_container.AddComponent<SaveManager>();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Its ASCII bytes serve as both DES key and IV on read and write, and DES needs exactly 8
	/// bytes. Changing it makes existing files fail to decrypt, and Awake then replaces them with
	/// defaults.
	/// </summary>
	private const string ENCRYPTION_KEY = "FASDGEWZ";
	/// <summary>
	/// Delay between the first SetDirty after a save and the save itself; further SetDirty calls in
	/// that window do not extend it.
	/// </summary>
	private const float SAVE_DELAY_INTERVAL_SECONDS = 3f;
	private float m_saveTimer = 0;
	public  static bool AdManagerInit = false;

	private string m_saveFilename;
	
	/// <summary>
	/// Holds the whole save; every stored value lives under m_rootNode, the document element.
	/// </summary>
	private XmlDocument m_doc;
	private XmlNode m_rootNode;

	private Backpack m_backpack;
	private Inventory m_inventory;
	private WeaponsInstancesCollection m_weaponInstances;
	private GameStatisticsCollection m_gameStatistics;

	/// <summary>
	/// Set by SetDirty and cleared by Update just before the timed save.
	/// </summary>
	private bool m_isDirty;

	/// <summary>
	/// Set to true only in Awake and cleared by NextChapter; needNextChapter reads it.
	/// </summary>
	private bool m_bossMissionPassedForThisChapter;

	/// <summary>
	/// Memory-only counters that never go into the document; CreateEmpty zeroes them.
	/// </summary>
	private int m_fakeHardCurrency = 0;
	private int m_fakeSoftCurrency = 0;

	public void SaveWithCaution() { // saving routine with preverving saved file in case of crash during saving
		// Same folder and name with only the extension swapped, so the temporary file sits next to
		// the save.
		String tempFile = Path.ChangeExtension(m_saveFilename, ".dau");
		// Collections keep their state in objects, so their XML sections must be regenerated
		// before the document is written.
		RewriteAllRootNodes(); // save data usual way
		
		bool writeToTempResult = SaveTo(tempFile);
		
		// When writing fails, the main file is left as it was and the backup notification is
		// skipped.
		if (!writeToTempResult) {
			Debug.LogWarning("Cannot save to " + tempFile);
			return;
		}
	
		try {
			// Overwrites the real save with the complete temporary copy; a copy failure is only
			// logged.
			System.IO.File.Copy(tempFile, m_saveFilename, true);
		} catch (Exception) {
			Debug.LogWarning("Error copying " + tempFile + " to " + m_saveFilename);	
		}
		// Reached whether or not the copy succeeded.
		AJavaTools.Backup.DataChanged();
	}

	/// <summary>
	/// Serializes m_doc through a DES encryptor into filename and returns false if anything throws,
	/// including the Close calls in finally, which the outer catch handles.
	/// </summary>
	private bool SaveTo(string filename) {
		try {
			FileStream stream = null;
			StreamWriter strWriter = null;
			try {
				if (System.IO.File.Exists(filename)) {
				    System.IO.File.Delete(filename);
				}
				stream = new FileStream(filename, FileMode.Create);

				DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
				byte[] key = Encoding.ASCII.GetBytes(ENCRYPTION_KEY);
				// The same bytes act as key and IV, matching the decryptor in Awake.
				strWriter = new StreamWriter(new CryptoStream(stream, cryptoProvider.CreateEncryptor(key, key), CryptoStreamMode.Write));

				m_doc.Save(strWriter);
			} catch(Exception) {
				return false;
			} finally {
				// Closing the writer closes the CryptoStream, which writes the final padded block;
				// the file stream is closed after it.
				if (strWriter != null) {
					strWriter.Close();
				}
				if (stream != null) {
					stream.Close();	
				}
			}
		} catch(Exception) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Each call moves its section to the end of the root, so the sections end up in this order.
	/// </summary>
	private void RewriteAllRootNodes() {
		RewriteRootNode("backpack_items", m_backpack);
		RewriteRootNode("inventory_items", m_inventory);
		RewriteRootNode("weapons_items", m_weaponInstances);
		RewriteRootNode("game_statistics", m_gameStatistics);
	}
	/// <summary>
	/// Removes the first child named nodeName, appends a fresh empty element at the end of the
	/// root, and lets the collection write its contents into it; other children stay untouched.
	/// </summary>
	private void RewriteRootNode(string nodeName, ISaveableCollection nodeToSave)
	{
		XmlNode node = m_rootNode.SelectSingleNode(nodeName);
		if (node != null) m_rootNode.RemoveChild(node);
		node = m_doc.CreateElement(nodeName);
		m_rootNode.AppendChild(node);
		nodeToSave.Save(node);
	}

	/// <summary>
	/// Every save goes through SaveWithCaution, so every save rewrites the collection sections.
	/// </summary>
	public void Save()
	{
		SaveWithCaution();
	}

	/// <summary>
	/// Deletes the file; CreateEmpty then rebuilds defaults in memory and saves them, so a new file
	/// exists again afterwards.
	/// </summary>
	public void Reset() {
        if (File.Exists(m_saveFilename))
        {
            File.Delete(m_saveFilename);
        }
		CreateEmpty();
    }

	/// <summary>
	/// Each static accessor goes through instance, so whichever one is used first creates and loads
	/// the manager.
	/// </summary>
	public static Backpack backpack { get { return instance.m_backpack; } }
	public static Inventory inventory { get { return instance.m_inventory; } }
	public static WeaponsInstancesCollection weaponInstances { get { return instance.m_weaponInstances; } }
	public static GameStatisticsCollection gameStatistic { get { return instance.m_gameStatistics; } }

	public DateTime lastDailyDealTime {
		// The value is stored as DateTime.ToString text and read back with DateTime.Parse; the
		// first read stores DateTime.MinValue as the default.
		get { return DateTime.Parse(GetValue<System.DateTime>("lastDailyDealTime", DateTime.MinValue)); }
		set { SetValue<System.DateTime>("lastDailyDealTime", value); }
	}

	/// <summary>
	/// Resolves the save path, then decrypts the document and builds the collections from it; any
	/// failure, including a missing file, falls through to CreateEmpty.
	/// </summary>
	void Awake()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// On iOS the save goes into the Documents folder.
			m_saveFilename = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/" + Const.SAVE_FILENAME;
		} else if (Application.platform == RuntimePlatform.Android) {
			// On Android the folder comes from the activity's getFilesDir through JNI; the using
			// blocks release the Java references.
			using( AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer") )
			{
		       using (AndroidJavaObject activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
		       {
		           using (AndroidJavaObject files = activity.Call<AndroidJavaObject>("getFilesDir"))
		           {
		               m_saveFilename = files.Call<string>("getPath");
		           }
		       }
			}
			m_saveFilename = Path.Combine(m_saveFilename, Const.SAVE_FILENAME);
	    } else {
			// Other platforms use the bare file name, relative to the working directory.
			m_saveFilename = Const.SAVE_FILENAME;
		}
        m_doc = new XmlDocument();
        // With no resolver, loading does not fetch external DTDs or entities.
        m_doc.XmlResolver = null;

        FileStream stream = null;
        try
        {
            // Thrown only to reach the catch block, which creates a fresh save.
            if (!System.IO.File.Exists(m_saveFilename)) { throw new System.IO.IOException(); }

            stream = new FileStream(m_saveFilename, FileMode.Open);

            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            byte[] key = Encoding.ASCII.GetBytes(ENCRYPTION_KEY);
            StreamReader reader = new StreamReader(new CryptoStream(stream, cryptoProvider.CreateDecryptor(key, key), CryptoStreamMode.Read));

            m_doc.Load(reader);

            m_rootNode = m_doc.DocumentElement;
			// A document with any other root name is treated as unreadable.
			if (m_rootNode == null || m_rootNode.Name != "modwarsniper_save") { throw new Exception(); }

			// A section is loaded only if it has at least one item child; an empty or absent
			// section falls back to the starting values in Config.
			if (m_rootNode.SelectSingleNode("inventory_items/item") != null) {
				m_inventory = new Inventory(m_rootNode.SelectSingleNode("inventory_items"));
			} else {
				m_inventory = Config.initialInventory;	
			}
			
			if (m_rootNode.SelectSingleNode("backpack_items/item") != null) {
				// The backpack is built after the inventory and receives it.
				m_backpack = new Backpack(m_rootNode.SelectSingleNode("backpack_items"), m_inventory);
			} else {
				m_backpack = new Backpack(Config.initialBackpackNode, m_inventory);
			}
			// If the file has no game_statistics section, SelectSingleNode passes null here.
			m_gameStatistics = new GameStatisticsCollection(m_rootNode.SelectSingleNode("game_statistics"));

            if (m_rootNode.SelectSingleNode("weapons_items/item") != null) {
				m_weaponInstances = new WeaponsInstancesCollection(m_rootNode.SelectSingleNode("weapons_items"));
            }
            else
            {
				m_weaponInstances = Config.initialWeponsInstances;	
			}

            // Reading settingsSound also stores its default when the key is missing.
            AudioManager.Instance.SetSound(settingsSound);

            // Decides whether this chapter's boss mission is already behind the player. It runs
            // only when currentChapter.number is below chapterList.Count - 1; with 5 chapters,
            // numbers 4 and 5 skip it. Only the first location holding a boss mission for the
            // chapter is checked.
            int currentChIndex = currentChapter.number;
            m_bossMissionPassedForThisChapter = false;
            if (currentChIndex < Config.instance.chapterList.Count-1)
            {
                foreach (LocationData locData in Config.instance.allLocationData)
                {
                    MissionData msn = locData.missions.Find(mis => mis.isBossMission && mis.chapter_index == currentChIndex);
                    if (msn != null)
                    {
                        // A boss at index 4 counts as passed once the base index is 5, not while
                        // it is 4. The index lookup may also store a chapter-skipped value without
                        // marking dirty.
                        if (locData.missions.IndexOf(msn) < GetLocationCurrentMissionIndex(locData.location_id, MissionData.Type.Base))
                        {
                            m_bossMissionPassedForThisChapter = true;
                        }
                        break;
                    }
                }
            }

            reader.Close();
            stream.Close();
        }
        catch (Exception e)
        {
            if (stream != null) stream.Close();
            Debug.Log("Save file reading failed, creating new file: " + e.Message);
            // CreateEmpty replaces the partly loaded document with defaults and writes them to
            // disk.
            CreateEmpty();
			// Rethrows with the original message if the rebuilt root is still not valid.
			if (m_rootNode == null || m_rootNode.Name != "modwarsniper_save") { throw new Exception(e.Message); }
        }
    }
	
	/// <summary>
	/// Builds a default save: starting inventory, backpack and weapons from Config, an empty
	/// game_statistics section and zeroed memory-only currencies, then saves at once.
	/// </summary>
	private void CreateEmpty() {
		// Must run first, because an XmlDocument accepts only one document element.
		m_doc.RemoveAll();
		m_doc.AppendChild(m_doc.CreateElement("modwarsniper_save"));
		
		m_rootNode = m_doc.DocumentElement;

		m_inventory = Config.initialInventory;
		m_backpack = new Backpack(Config.initialBackpackNode, m_inventory);
		m_weaponInstances = Config.initialWeponsInstances;
		
		XmlNode gamestatisticsNode = m_doc.CreateElement("game_statistics");
		m_rootNode.AppendChild(gamestatisticsNode);
		m_gameStatistics = new GameStatisticsCollection(gamestatisticsNode);

        m_fakeSoftCurrency = 0;
        m_fakeHardCurrency = 0;

		Save();
	}

	// Calling this function set dirty flag, flag resets when game getting saved
	public void SetDirty() {
		// The countdown starts only when none is running, so a burst of calls still gives one
		// save, three seconds after the first: calls at 0 s and 2 s give a single save at about 3
		// s.
		m_isDirty = true;
		
		if (m_saveTimer <= 0f) {
			m_saveTimer = SAVE_DELAY_INTERVAL_SECONDS;
		}
	}

	void Update() {
		// The flag is cleared before Save, so a SetDirty after this point starts a new countdown.
		if (m_isDirty && m_saveTimer > 0f) {
			m_saveTimer -= Time.deltaTime;
			if (m_saveTimer <= 0f) {
				m_isDirty = false;
				Save();
			}
		}
	}
	
	/// <summary>
	/// Advances a location's stored mission index by one, clamped to the last mission of the arcade
	/// or base list; for base missions it first skips missions of earlier chapters. With base
	/// chapters [1,1,2,2,3], current chapter 2 and stored 0, skipping gives 2 and the result is 3;
	/// a stored 4 stays 4.
	/// </summary>
	public void IncreaseLocationCurrentMissionIndex(string location_id, MissionData.Type missionType) {
		XmlNode node = null;
		int currentMissionIndex = 0;	
		XmlNodeList nodeList;
		if (missionType == MissionData.Type.Arcade) {
			nodeList = m_rootNode.SelectNodes("arcade_location_progress");
		}
		else {
			nodeList = m_rootNode.SelectNodes("location_progress");
		}
		foreach (XmlNode locProgress in nodeList) {			
			// Only the first progress element for the location is used.
			if(locProgress.Attributes["location_id"].Value == location_id) {
				node = locProgress;
				// An empty or unparsable value leaves the index at 0.
				int.TryParse(node.Attributes["current_mission"].Value, out currentMissionIndex);
				break;
			}
		}
		if(node == null) {
			if (missionType == MissionData.Type.Arcade) {
				node = CreateLocationArcadeProgressNode(location_id);
			}
			else {
				// A new base element starts with an empty current_mission, which the assignment
				// below fills.
				node = m_doc.CreateElement("location_progress");
				XmlAttribute attribute = m_doc.CreateAttribute("location_id");
				attribute.Value = location_id;
				node.Attributes.Append(attribute);
				attribute = m_doc.CreateAttribute("current_mission");
				node.Attributes.Append(attribute);
			}
			m_rootNode.AppendChild(node);
			currentMissionIndex = 0;
		}

		// Skipping missions which are lower than current chapter level
        if (missionType == MissionData.Type.Base) {
            // Unlike GetLocationCurrentMissionIndex, this loop stops at the last index rather than
            // at Count.
            List<MissionData> missions = Config.instance.GetLocationMissions(location_id);
            int currentChapterNumber = currentChapter.number;
            while (currentMissionIndex < missions.Count - 1 && missions[currentMissionIndex].chapter_index < currentChapterNumber) {
                currentMissionIndex++;
            }
        }

		int newIndex = currentMissionIndex;
		
		if (missionType == MissionData.Type.Arcade) {
			// At or past the last mission the index is set to the last one, so for a non-empty
			// list it never exceeds Count - 1.
			if (currentMissionIndex < Config.instance.GetLocationArcadeMissions(location_id).Count - 1) {
				newIndex++;
			}
			else {
				newIndex = Config.instance.GetLocationArcadeMissions(location_id).Count - 1;
			}
		}
		else {
			if (currentMissionIndex < Config.instance.GetLocationMissions(location_id).Count - 1) {
				newIndex++;
			}
			else {
				newIndex = Config.instance.GetLocationMissions(location_id).Count - 1;
			}
		}

		// Update save value
		node.Attributes["current_mission"].Value = newIndex.ToString();
		// Only schedules the timed save.
		SetDirty();
	}

    /// <summary>
    /// Returns the first location whose arcade checkpoint number is above 1, or null when none is;
    /// it reads location data, not the document.
    /// </summary>
    public LocationData currentArcadeLocation
    {
        get
        {
            return Config.instance.allLocationData.Find(loc_data => loc_data.currentArcadeCheckpointNumber > 1);
        }
    }

    /// <summary>
    /// Builds an unattached arcade progress element with every stat attribute, and callers append
    /// it. Only some attributes get "0"; the rest hold empty text, which int.TryParse in the
    /// readers turns into 0.
    /// </summary>
    private XmlNode CreateLocationArcadeProgressNode(string location_id)
    {
        XmlNode node = m_doc.CreateElement("arcade_location_progress");
        XmlAttribute attribute = m_doc.CreateAttribute("location_id");
        attribute.Value = location_id;
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("current_mission");
        node.Attributes.Append(attribute);

        attribute = m_doc.CreateAttribute("waves_passed");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("total_reward");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("kills");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("multikills");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("maximum_multikill");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("headshots");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("headshots_in_a_row");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("maximum_headshots_in_a_row");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("moving_kills");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("bosses_eliminated");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("civilians_killed");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("supply_drops");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("supplies_used");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("multipliers_used");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("invincibility_used");
        node.Attributes.Append(attribute);
        attribute = m_doc.CreateAttribute("unlimited_ammo_used");
        node.Attributes.Append(attribute);

        node.Attributes["current_mission"].Value = "0";
        node.Attributes["waves_passed"].Value = "0";
        node.Attributes["total_reward"].Value = "0";
        node.Attributes["kills"].Value = "0";
        node.Attributes["maximum_multikill"].Value = "0";
        node.Attributes["headshots"].Value = "0";
        node.Attributes["moving_kills"].Value = "0";
        node.Attributes["bosses_eliminated"].Value = "0";
        node.Attributes["civilians_killed"].Value = "0";
        node.Attributes["supply_drops"].Value = "0";
        node.Attributes["supplies_used"].Value = "0";

        return node;
    }

    /// <summary>
    /// Sends the location's arcade progress back to mission 0, zeroes its score and clears its
    /// reset flag; the other arcade stats are left to resetArcadeStatsForLocation.
    /// </summary>
    public void resetArcadeForLocation(string location_id)
    {
        XmlNode node = null;

        XmlNodeList nodeList = m_rootNode.SelectNodes("arcade_location_progress");
        foreach (XmlNode locProgress in nodeList)
        {
            if (locProgress.Attributes["location_id"].Value == location_id)
            {
                node = locProgress;
                node.Attributes["current_mission"].Value = "0";
                break;
            }
        }
        if (node == null)
        {
            node = CreateLocationArcadeProgressNode(location_id);
            m_rootNode.AppendChild(node);
        }
		SetArcadeScores(location_id, 0);
		// SetArcadeResetFlag saves immediately, so the reset reaches disk now; SetDirty then
		// schedules another save.
		SetArcadeResetFlag(location_id, false);
		SetDirty();
    }

    /// <summary>
    /// Reads the stat from the first progress element for the location; it returns 0 when the
    /// location, the attribute or a parsable number is missing.
    /// </summary>
    public int getArcadeStatsForLocation(string location_id, string stat)
    {
        int ret = 0;

        XmlNodeList nodeList = m_rootNode.SelectNodes("arcade_location_progress");
        foreach (XmlNode locProgress in nodeList)
        {
            if (locProgress.Attributes["location_id"].Value == location_id)
            {
                if (locProgress.Attributes[stat] != null)
                {
                    int.TryParse(locProgress.Attributes[stat].Value, out ret);
                }
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Zeroes these ten stats only, so attributes such as multikills or headshots_in_a_row keep
    /// their values. Each call marks dirty, but the shared timer still gives one save.
    /// </summary>
    public void resetArcadeStatsForLocation(string location_id)
    {
        setArcadeStatsForLocation(location_id, "waves_passed", 0);
        setArcadeStatsForLocation(location_id, "total_reward", 0);
        setArcadeStatsForLocation(location_id, "kills", 0);
        setArcadeStatsForLocation(location_id, "maximum_multikill", 0);
        setArcadeStatsForLocation(location_id, "headshots", 0);
        setArcadeStatsForLocation(location_id, "moving_kills", 0);
        setArcadeStatsForLocation(location_id, "bosses_eliminated", 0);
        setArcadeStatsForLocation(location_id, "civilians_killed", 0);
        setArcadeStatsForLocation(location_id, "supply_drops", 0);
        setArcadeStatsForLocation(location_id, "supplies_used", 0);
    }

    /// <summary>
    /// Accepts any stat name, creating the location element and the attribute when either is
    /// missing.
    /// </summary>
    public void setArcadeStatsForLocation(string location_id, string stat, int newVal)
    {
        XmlNode node = null;

        XmlNodeList nodeList = m_rootNode.SelectNodes("arcade_location_progress");
        foreach (XmlNode locProgress in nodeList)
        {
            if (locProgress.Attributes["location_id"].Value == location_id)
            {
                node = locProgress;
                break;
            }
        }
        if (node == null)
        {
            node = CreateLocationArcadeProgressNode(location_id);
            m_rootNode.AppendChild(node);
        }
        if (node.Attributes[stat] == null)
        {
            XmlAttribute attribute = m_doc.CreateAttribute(stat);
            node.Attributes.Append(attribute);
        }
        
        node.Attributes[stat].Value = newVal.ToString();
        
        SetDirty();
    }

    /// <summary>
    /// Adds incVal to the current value, reading 0 when the attribute is missing or unparsable;
    /// kills "5" with incVal 2 becomes "7". An existing element that lacks the attribute gets it
    /// added first.
    /// </summary>
    public void incArcadeStatsForLocation(string location_id, string stat, int incVal)
    {
        XmlNode node = null;

        XmlNodeList nodeList = m_rootNode.SelectNodes("arcade_location_progress");
        int statVal = 0;
        foreach (XmlNode locProgress in nodeList)
        {
            if (locProgress.Attributes["location_id"].Value == location_id)
            {
                node = locProgress;
                if (node.Attributes[stat] != null)
                {
                    int.TryParse(node.Attributes[stat].Value, out statVal);
                }
                else
                {
                    XmlAttribute attribute = m_doc.CreateAttribute(stat);
                    node.Attributes.Append(attribute);
                }
                break;
            }
        }
        if (node == null)
        {
            node = CreateLocationArcadeProgressNode(location_id);
            m_rootNode.AppendChild(node);
        }

        node.Attributes[stat].Value = (statVal+incVal).ToString();

        SetDirty();
    }

    /// <summary>
    /// Reads the stored index, taking the last matching element because the loop does not break,
    /// and 0 when none exists. For base missions it skips earlier-chapter missions and may return
    /// Count: chapters [1,1,2], current chapter 3 and stored 1 give 3.
    /// </summary>
    public int GetLocationCurrentMissionIndex(string location_id, MissionData.Type missionType) {
        int currentMissionIndex = 0;	
		XmlNodeList nodeList;
		if (missionType == MissionData.Type.Arcade) {
			nodeList = m_rootNode.SelectNodes("arcade_location_progress");
		}
		else {
			nodeList = m_rootNode.SelectNodes("location_progress");
		}

        XmlNode node = null;
		foreach (XmlNode locProgress in nodeList) {
			if(locProgress.Attributes["location_id"].Value == location_id) {
				Int32.TryParse(locProgress.Attributes["current_mission"].Value, out currentMissionIndex);
                node = locProgress;
			}
		}

        // Skipping missions which are lower than current chapter level
        if (missionType == MissionData.Type.Base) {
            bool changed = false;
            List<MissionData> missions = Config.instance.GetLocationMissions(location_id);
            int currentChapterNumber = currentChapter.number;
            while (currentMissionIndex < missions.Count && missions[currentMissionIndex].chapter_index < currentChapterNumber) {
                currentMissionIndex++;
                changed = true;
            }
            // Writes the advanced index back without SetDirty, so it reaches disk with the next
            // save; no element is created for a location that has none.
            if (changed && node != null) {
                node.Attributes["current_mission"].Value = currentMissionIndex.ToString();
            }
        }

		return currentMissionIndex;
	}

    /// <summary>
    /// Each location has one arcade_scores element, created on the first write.
    /// </summary>
    public void SetArcadeScores(string location_id, int val) {
        XmlNode node = null;

        XmlNodeList nodeList = m_rootNode.SelectNodes("arcade_scores");
        foreach (XmlNode locProgress in nodeList) {
            if (locProgress.Attributes["location_id"].Value == location_id) {
                node = locProgress;
                break;
            }
        }

        if (node == null) {
            node = m_doc.CreateElement("arcade_scores");
            XmlAttribute attribute = m_doc.CreateAttribute("location_id");
            attribute.Value = location_id;
            node.Attributes.Append(attribute);
            attribute = m_doc.CreateAttribute("scores");
            node.Attributes.Append(attribute);
            m_rootNode.AppendChild(node);
        }

        node.Attributes["scores"].Value = val.ToString();
        SetDirty();
    }

    /// <summary>
    /// The last matching element wins; the result is 0 when there is none.
    /// </summary>
    public int GetArcadeScores(string location_id) {
        int val = 0;
        XmlNodeList nodeList = m_rootNode.SelectNodes("arcade_scores");
        foreach (XmlNode locProgress in nodeList) {
            if (locProgress.Attributes["location_id"].Value == location_id && locProgress.Attributes["scores"] != null) {
                int.TryParse(locProgress.Attributes["scores"].Value, out val);
            }
        }
        return val;
    }

	/// <summary>
	/// Stores the flag as "True" or "False" and saves at once instead of waiting for the timer.
	/// </summary>
	public void SetArcadeResetFlag(string location_id, bool reset) {
		XmlNode node = null;
		
		XmlNodeList nodeList = m_rootNode.SelectNodes("arcade_reset_flag");
		foreach (XmlNode locProgress in nodeList) {
			if (locProgress.Attributes["location_id"].Value == location_id) {
				node = locProgress;
				break;
			}
		}
		
		if (node == null) {
			node = m_doc.CreateElement("arcade_reset_flag");
			XmlAttribute attribute = m_doc.CreateAttribute("location_id");
			attribute.Value = location_id;
			node.Attributes.Append(attribute);
			attribute = m_doc.CreateAttribute("value");
			node.Attributes.Append(attribute);
			m_rootNode.AppendChild(node);
		}
		
		node.Attributes["value"].Value = reset.ToString();
		Save();
	}
	
	/// <summary>
	/// bool.TryParse reads the stored text case-insensitively; a missing element gives false.
	/// </summary>
	public bool GetArcadeResetFlag(string location_id) {
		bool reset = false;
		XmlNodeList nodeList = m_rootNode.SelectNodes("arcade_reset_flag");
		foreach (XmlNode locProgress in nodeList) {
			if (locProgress.Attributes["location_id"].Value == location_id && locProgress.Attributes["value"] != null) {
				bool.TryParse(locProgress.Attributes["value"].Value, out reset);
			}
		}
		return reset;
	}

    /// <summary>
    /// Formatted with the current culture, as GetArcadeHealth parses it.
    /// </summary>
    public void SetArcadeHealth(string location_id, float val) {
        XmlNode node = null;

        XmlNodeList nodeList = m_rootNode.SelectNodes("arcade_health");
        foreach (XmlNode locProgress in nodeList) {
            if (locProgress.Attributes["location_id"].Value == location_id) {
                node = locProgress;
                break;
            }
        }

        if (node == null) {
            node = m_doc.CreateElement("arcade_health");
            XmlAttribute attribute = m_doc.CreateAttribute("location_id");
            attribute.Value = location_id;
            node.Attributes.Append(attribute);
            attribute = m_doc.CreateAttribute("health");
            node.Attributes.Append(attribute);
            m_rootNode.AppendChild(node);
        }

        node.Attributes["health"].Value = val.ToString();
        SetDirty();
    }

    public float GetArcadeHealth(string location_id) {
        // 1 is returned only when no element matches; an element with unparsable text yields 0,
        // because TryParse sets val to 0 on failure.
        float val = 1;
        XmlNodeList nodeList = m_rootNode.SelectNodes("arcade_health");
        foreach (XmlNode locProgress in nodeList) {
            if (locProgress.Attributes["location_id"].Value == location_id && locProgress.Attributes["health"] != null) {
                float.TryParse(locProgress.Attributes["health"].Value, out val);
            }
        }
        return val;
    }

	/// <summary>
	/// Appends a new element on every call without looking for an existing match, and does not mark
	/// dirty, so the element persists with the next save triggered elsewhere.
	/// </summary>
	public void SetEliteMissionPassed(int chapter_index, string location_id) {
		XmlNode node = m_doc.CreateElement("elite_mission_passed");
		XmlAttribute attribute = m_doc.CreateAttribute("chapter");
		attribute.Value = chapter_index.ToString();
		node.Attributes.Append(attribute);

		attribute = m_doc.CreateAttribute("location_id");
		attribute.Value = location_id;
		node.Attributes.Append(attribute);


		m_rootNode.AppendChild(node);
	
	}

	/// <summary>
	/// Any matching element counts; a non-numeric chapter attribute makes int.Parse throw.
	/// </summary>
	public bool IsEliteMissionPassed(int chapter_index, string location_id) {
		XmlNodeList nodeList = m_rootNode.SelectNodes("elite_mission_passed");
		foreach (XmlNode node in nodeList) {
			var ch_num = int.Parse(node.Attributes["chapter"].Value);
			var l_id = node.Attributes["location_id"].Value;
			if (ch_num == chapter_index && l_id == location_id) {
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Hard currency goes to GWalletHelper, and soft currency goes into the save through
    /// softCurrency, which marks dirty; amounts of zero or less are skipped. Each applied currency
    /// logs an analytics event tagged with the chapter number and ABgroup.
    /// </summary>
    public void ApplyReward(RewardData rew, string description, string accountActivityType)
    {
        if (rew.hard > 0)
        {
            AStats.Kontagent.LogEvent("Source", "st1", "Economy", "st2", "Gold", "v", rew.hard.ToString(), "l", currentChapter.number.ToString(), "ABTestGroup", instance.ABgroup.ToString());
            GWalletHelper.AddCurrency(rew.hard, accountActivityType, description);
        }

        if (rew.soft > 0)
        {
			AStats.Kontagent.LogEvent("Source", "st1", "Economy", "st2", "Cash", "v", rew.soft.ToString(), "l", currentChapter.number.ToString(), "ABTestGroup", instance.ABgroup.ToString());
            softCurrency += rew.soft;
        }
        Logger.log("Currency changed" + "\t" + rew.soft + "\t" + rew.hard);
    }

    /// <summary>
    /// True as soon as one location's current mission is not locked.
    /// </summary>
    public bool haveMissionsToPlay
    {
        get
        {
            foreach (LocationData loc_data in Config.instance.allLocationData)
            {
                if (!loc_data.currentMission.locked)
                {
                    return true;
                }
            }
            return false;
        }
    }

	/// <summary>
	/// True only on the chapter whose number equals chapterList.Count, once no mission is playable.
	/// </summary>
	public bool isGameFinished
	{
		get
		{
			int currentChapterNumber = currentChapter.number;
			return currentChapterNumber == Config.instance.chapterList.Count && !haveMissionsToPlay;
		}
	}

    /// <summary>
    /// Below the last chapter, the next chapter is needed when no mission is playable or when Awake
    /// found this chapter's boss mission already passed.
    /// </summary>
    public bool needNextChapter
    {
        get
        {
            int currentChapterNumber = currentChapter.number;
            if (currentChapterNumber < Config.instance.chapterList.Count)
            {
                if (!haveMissionsToPlay)
                {
                    return true;
                }
                if (m_bossMissionPassedForThisChapter)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// False if any location's current mission is a non-boss mission from the current or an earlier
    /// chapter; otherwise true, including when there are no locations.
    /// </summary>
    public bool bossMissionsEnabledForCurrentChapter
    {
        get
        {
            foreach (LocationData loc_data in Config.instance.allLocationData)
            {
                MissionData currentMsn = loc_data.currentMission;
                if (!currentMsn.isBossMission && currentMsn.chapter_index <= instance.currentChapter.number)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Moves to the next chapter unless already on the last, logging analytics and rank;
    /// current_chapter_index is written either way, so on the last chapter the same number is
    /// stored again. Number 2 of 4 stores 3.
    /// </summary>
    public void NextChapter()
    {
        int currentChapterNumber = currentChapter.number;
        if (currentChapterNumber < Config.instance.chapterList.Count)
        {
			AStats.Kontagent.LogEvent("User_Mission_Position", "st1", "Mission", "st2", "Distribution", "v", "-1", "l", currentChapterNumber.ToString());
			AStats.Kontagent.LogEvent("User_Mission_Position", "st1", "Mission", "st2", "Distribution", "v", "1", "l", (currentChapterNumber+1).ToString());
            // The boss result belongs to the old chapter and is recomputed only in Awake.
            m_bossMissionPassedForThisChapter = false;
            currentChapterNumber++;
            Logger.log("levelup\t" + currentChapterNumber);
            GameStatistics.setValue("rank", currentChapterNumber);
            GlobalManager.LogEvent("FC_LEVEL_ACHIEVED", softCurrency.ToString(), currentChapterNumber, hardCurrency);
        }
        SetValue<int>("current_chapter_index", currentChapterNumber);
    }

    /// <summary>
    /// These tutorial checks compare location 0's current mission with one of its first three
    /// missions, so that list needs enough entries or the indexer throws.
    /// </summary>
    public bool needToLoadFirstTutorialMission {
		get {
            return (Config.instance.allLocationData[0].currentMission == Config.instance.allLocationData[0].missions[0]);
		}
	}
	
	public bool needToLoadSecondTutorialMission {
		get {
            return (Config.instance.allLocationData[0].currentMission == Config.instance.allLocationData[0].missions[1]);
		}
	}
	
	public bool needToLoadBossTutorialMission {
		get {
            return (Config.instance.allLocationData[0].currentMission == Config.instance.allLocationData[0].missions[2]);
		}
	}

	/// <summary>
	/// Stores value.ToString() as the text of a root child called name, creating it if missing, and
	/// marks dirty; name is also used as an XPath, so it must be a plain element name.
	/// </summary>
	public void SetValue<T>(string name, T value) {
		XmlNode node = m_rootNode.SelectSingleNode(name);
		if (node == null) {
			node = m_doc.CreateElement(name);
			m_rootNode.AppendChild(node);
        }
		node.InnerText = value.ToString();
        SetDirty();
	}

	/// <summary>
	/// Returns the stored text, or on first read writes default_value.ToString() into a new element
	/// and returns that, so defaults become persistent. ABgroup, for example, draws its random
	/// group once, and later reads return the stored number.
	/// </summary>
	public string GetValue<T>(string name, T default_value) {
		string result = default_value.ToString();
		XmlNode node = m_rootNode.SelectSingleNode(name);
		if (node != null) {
			result = node.InnerText;
		} else {
			node = m_doc.CreateElement(name);
			node.InnerText = default_value.ToString();
			m_rootNode.AppendChild(node);
            SetDirty();
        }
		return result;
	}
	
	/// <summary>
	/// Moves hard currency kept in the save into the wallet once. A nonzero amount is credited,
	/// with a different activity type when it equals the initial reward, then the stored value
	/// becomes 0 and is saved. A later call reads 0 and does nothing.
	/// </summary>
	public void transferHC() {
		int hc = int.Parse(GetValue<System.Int32>("player_hard_currency", Config.instance.GetInitialReward().hard));
		if (hc != 0) {
			if (hc == Config.instance.GetInitialReward().hard) {
				GWalletHelper.AddCurrency(hc, "CREDIT_NEW_PLAYER_CURRENCY", "Completed Frontline Commando Tutorial");
			} else {
				GWalletHelper.AddCurrency(hc, "CREDIT_BALANCE_CARRIED_FORWARD", "Pre-existing balance added to gWallet");
			}
			SetValue<Int32>("player_hard_currency", 0);
			Save();
		}
	}

	/// <summary>
	/// Reads the wallet balance; assignments are ignored.
	/// </summary>
	public int hardCurrency {
		get {
            return GWalletHelper.GetBalance();
		}
		set {
			// Setting value is not supported!
		}
	}
	
	/// <summary>
	/// Defaults to the initial soft reward; the setter clamps negatives to 0, so spending past the
	/// balance leaves 0.
	/// </summary>
	public int softCurrency {
		get {
			return int.Parse(GetValue<System.Int32>("player_soft_currency", Config.instance.GetInitialReward().soft));
		}
		set {
            if (value < 0) value = 0;
            SetValue<Int32>("player_soft_currency", value);
        }
	}

    /// <summary>
    /// Memory-only; these values never reach the file.
    /// </summary>
    public int fakeHardCurrency {
        get {
            return m_fakeHardCurrency;
        }
        set {
            m_fakeHardCurrency = value;
        }
    }

    public int fakeSoftCurrency {
        get {
            return m_fakeSoftCurrency;
        }
        set {
            m_fakeSoftCurrency = value;
        }
    }
		
	/// <summary>
	/// current_chapter_index is 1-based with default 1, so a stored 3 returns chapterList[2];
	/// values outside 1..Count make the indexer throw.
	/// </summary>
	public ChapterData currentChapter {
		get {
			int chapterIndex = int.Parse(GetValue<System.Int32>("current_chapter_index", 1));

			return Config.instance.chapterList[chapterIndex - 1];
		}
	}

    public int ABgroup
    {
        get
        {
			// Random.Range(0, 100) on ints gives 0..99, so the first read stores a group from 1 to
			// 100.
			return int.Parse(GetValue<System.Int32>("ab_group", 1 + UnityEngine.Random.Range(0, 100)));
        }
    }

	/// <summary>
	/// Settings are stored as "True"/"False" text and read with bool.Parse.
	/// </summary>
	public bool settingsGesturesEnabled
	{
		get { 
			return bool.Parse(GetValue("settings_gesture", Config.instance.GetInitialSettingsGesture())); 
		}
		set {
			GlobalManager.LogEvent("FC_SETTINGS_GESTURES", "", value? 1 : 0);
			SetValue<bool>("settings_gesture", value);
		}
	}

	public bool settingsSound {
		get { 
			return bool.Parse(GetValue("settings_sound", Config.instance.GetInitialSettingsSound())); 
		}
		set {
			SetValue<bool>("settings_sound", value);
		}
	}
	
	public bool settingsMusic {
		get { 
			return bool.Parse(GetValue("settings_music", Config.instance.GetInitialSettingsMusic())); 
		}
		set {
			SetValue<bool>("settings_music", value);
		}
	}

	/// <summary>
	/// Unlike the other settings, this one defaults to true rather than a Config value.
	/// </summary>
	public bool settingsNotifications {
		get {
			return bool.Parse(GetValue("settings_notification", true));
		}
		set {
			SetValue<bool>("settings_notification", value);
		}
	}

    public bool arcadeUnlockAllLevels {
        get {
            return bool.Parse(GetValue("arcade_unlock_all_levels_10", false));
        }
        set {
            SetValue<bool>("arcade_unlock_all_levels_10", value);
        }
    }

	public bool facebookLoginAwarded {
		get {
			return bool.Parse(GetValue("facebook_login_awarded", false));
		}
		set {
			SetValue<bool>("facebook_login_awarded", value);
		}
	}

	public DateTime lastDateGameLaunch {
		get {
			// The default text comes from GlobalManager.instance.UnixDate and must be parsable by
			// DateTime.Parse.
			return DateTime.Parse(GetValue("last_game_launch", GlobalManager.instance.UnixDate));
		}
		set {
			SetValue<DateTime>("last_game_launch", value);
		}
	}

    public bool gameRated
    {
        get
        {
            return bool.Parse(GetValue("game_rated", false));
        }
        set
        {
            SetValue<bool>("game_rated", value);
        }
    }
}
