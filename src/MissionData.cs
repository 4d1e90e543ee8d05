/*
 * Builds a mission description from one XML element in its constructor and then serves it through
 * getters. Several getters are computed on each read rather than stored. Localized text goes
 * through TextManager, lock state through SaveManager, and location and arcade order through
 * Config, so those results follow the current state of those objects. The recommended weapon is
 * drawn at random on every read, while the fallback preview image is drawn once at construction.
 * Reward and cover data are parsed by their own XML-reading types.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class MissionData
{
    /// <summary>
    /// ParseMissionType only sets Base or Arcade, and the field initializer makes Base the default,
    /// so this class never assigns Unknown.
    /// </summary>
    public enum Type
    {
        Unknown,
        Base,
        Arcade
    }

    /// <summary>
    /// NotUsed, the enum's zero value, stays in m_timeLimitType unless a time_limit element carries
    /// condition "loose" (Loose) or "win" (Win).
    /// </summary>
    public enum TimeLimit
    {
        NotUsed,
        Loose,
        Win
    }

    private string m_location_id;
    private string m_title;
    private string m_description;
    private string m_description_outro;
    private int m_chapter_index;
    private bool m_bossMission;
    /// <summary>
    /// The constructor fills both cover lists in XML order. The covers and playerCovers getters
    /// hand out these same live lists, so changes made by callers show up here.
    /// </summary>
    private List<CoverData> m_covers = new List<CoverData>();
    private string m_id_string;
    private string m_voiceover_intro;
    private string m_voiceover_outro;
    private string m_preview_image;
    private List<PlayerCoverData> m_playerCovers = new List<PlayerCoverData>();
    /// <summary>
    /// Wave names split from the waves attribute with empty pieces removed. They are exposed only
    /// as a fresh array copy.
    /// </summary>
    private List<string> m_waves;
    private Type m_missionType = Type.Base;

    private RewardData m_reward_kill_ai;
    private RewardData m_reward_kill_vehicle;
    private RewardData m_reward_kill_boss;
    private RewardData m_reward_kill_heli;
    private RewardData m_reward_per_wave;
    private RewardData m_reward_per_mission;
    private string m_hint_id;

    private string m_recommendedTier;
    private string m_recommendedType;

    private int m_startPosition;
    private int m_dispencerPosition;
    private string m_dispencerAsset;
    private TimeLimit m_timeLimitType;
    private float m_timeLimitValue;

    //public attributes

    public string location_id
    {
        get { return m_location_id; }
    }

    public string title
    {
        get
        {
            string finalValue = TextManager.getString("string_" + m_title);

            if (m_missionType == Type.Arcade)
            {
                // The position in the location's arcade list is 1-based, and IndexOf gives -1 when
                // this instance is absent, which makes index 0. For the third arcade mission index
                // is 3, and the title is the localized text with "3" appended. For the first
                // (index 1) or an absent mission (0), a separate key with the digit appended is
                // looked up instead, such as "string_" + m_title + "1".
                int index = Config.instance.GetLocationDataForID(location_id).arcadeMissions.IndexOf(this) + 1;

                if (index > 1)
                    finalValue += index.ToString();
                else
                    finalValue = TextManager.getString("string_" + m_title + index.ToString());
            }

            return finalValue;
        }
    }

    public string description
    {
        get { return TextManager.getString(m_description); }
    }

    public string description_outro
    {
        get { return TextManager.getString(m_description_outro); }
    }

    public int chapter_index
    {
        get { return m_chapter_index; }
    }


    public bool isBossMission
    {
        get { return m_bossMission; }
    }

    /// <summary>
    /// Returns is mission locked or not
    /// </summary>
    public bool locked
    {
        get
        {
            // Boss missions ignore chapter_index and are unlocked only by the save flag for the
            // current chapter.
            if(m_bossMission)
            {
                return !SaveManager.instance.bossMissionsEnabledForCurrentChapter;
            }

            // For example, chapter_index 3 is locked while the current chapter number is 2 and
            // unlocked once it reaches 3.
            return m_chapter_index > SaveManager.instance.currentChapter.number;
        }
    }

    /// <summary>
    /// Returns identifier of the mission
    /// </summary>
    public string id_string
    {
        get
        {
            // Computed on the first read and cached, so the mission index from Config is taken
            // only once and a later change in that index does not alter the id.
            if (m_id_string == null)
                m_id_string = location_id + "_" + Config.instance.GetMissionIndex(this);

            return m_id_string;
        }
    }

    public string voiceover_intro
    {
        get { return m_voiceover_intro; }
    }

    public string voiceover_outro
    {
        get { return m_voiceover_outro; }
    }

    /// <summary>
    /// Returns the name of the preview image of a mission. If none is set, one of 3 images of the location is picked at random.
    /// </summary>
    public string previewImage
    {
        get { return m_preview_image; }
    }

    public string[] waves
    {
        // ToArray copies, so callers cannot modify m_waves through the returned array.
        get { return m_waves.ToArray(); }
    }

    /// <summary>
    /// Returns the LocationData that linked to the current mission.
    /// </summary>
    public LocationData locationData
    {
        get
        {
            return Config.instance.GetLocationDataForID(location_id);
        }
    }

    /// <summary>
    /// Reward after mission finished for killing one AI.
    /// </summary>
    public RewardData reward_kill_ai
    {
        get { return m_reward_kill_ai; }
    }

    /// <summary>
    /// Reward after mission finished for killing one vehicle
    /// </summary>
    public RewardData reward_kill_vehicle
    {
        get { return m_reward_kill_vehicle; }
    }

    /// <summary>
    /// Reward after mission finished for killing one Boss
    /// </summary>
    public RewardData reward_kill_boss
    {
        get { return m_reward_kill_boss; }
    }

    /// <summary>
    /// Reward after mission finished for killing one helicopter.
    /// </summary>
    public RewardData reward_kill_heli
    {
        get { return m_reward_kill_heli; }
    }

    /// <summary>
    /// Reward after completion of one wave
    /// </summary>
    public RewardData reward_per_wave
    {
        get { return m_reward_per_wave; }
    }

    /// <summary>
    /// Reward after mission finished successfully
    /// </summary>
    public RewardData reward_per_mission
    {
        get { return m_reward_per_mission; }
    }

    public string hint_id
    {
        get { return m_hint_id; }
    }

    public List<CoverData> covers
    {
        get { return m_covers; }
    }

    public List<PlayerCoverData> playerCovers
    {
        get { return m_playerCovers; }
    }

    public Type missionType
    {
        get { return m_missionType; }
    }

    public string recommendedWeaponID
    {
        get
        {
            string res = "";

            // Filters by type first, then narrows by tier within that subset. If some weapons
            // match the tier, one of them is picked at random. If some match the type but none the
            // tier, any type match is picked. If none match the type, the first item in the
            // collection is used. Random.Range runs on every read, so two reads may return
            // different IDs.
            List<CfgWeaponItem> curWeapList = Config.weaponsCollection.Items.FindAll(item => item.recommend_type == m_recommendedType);

            if (curWeapList != null && curWeapList.Count > 0)
            {
                List<CfgWeaponItem> finalList = curWeapList.FindAll(item => item.recommend_tier == m_recommendedTier);
                if (finalList != null && finalList.Count > 0)
                    res = finalList[Random.Range(0, finalList.Count)].ID;
                else
                    res = curWeapList[Random.Range(0, curWeapList.Count)].ID;
            }
            else
                res = Config.weaponsCollection.Items[0].ID;

            return res;
        }
    }

    /// <summary>
    /// The attributes location_id, title_string_id, description, chapter_index, waves, start_pos
    /// and dispencer_pos are required. If one is missing, the indexer returns null and .Value
    /// throws NullReferenceException. The int.Parse calls throw on non-integer text.
    /// </summary>
    public MissionData(XmlNode node)
    {
        m_location_id = node.Attributes["location_id"].Value;
        m_title = node.Attributes["title_string_id"].Value;
        m_description = node.Attributes["description"].Value;

        m_description_outro = string.Empty;
        if(node.Attributes["description_outro"] != null)
        {
            m_description_outro = node.Attributes["description_outro"].Value;
        }

        m_chapter_index = int.Parse(node.Attributes["chapter_index"].Value);

        // Only the presence of bossMission counts, so any value, even "false", marks a boss
        // mission.
        m_bossMission = node.Attributes["bossMission"] != null;

        m_voiceover_intro = null;
        m_voiceover_outro = null;

        if (node.Attributes["preview_image"] != null)
        {
            m_preview_image = node.Attributes["preview_image"].Value;
        }
        else
        {
            // Integer Random.Range excludes 3, giving a suffix of 0, 1 or 2, chosen once per
            // construction.
            m_preview_image = m_location_id + "_normal_" + UnityEngine.Random.Range(0, 3);
        }

        if (node.Attributes["voiceover_intro"] != null)
        {
            m_voiceover_intro = node.Attributes["voiceover_intro"].Value;
        }

        if (node.Attributes["voiceover_outro"] != null)
        {
            m_voiceover_outro = node.Attributes["voiceover_outro"].Value;
        }

        m_hint_id = Utils.XmlAttrStr(node, "hint_id", null);

        // Splitting on space, comma and semicolon turns "a, b" into "a", "" and "b", which is why
        // the empty-entry pass follows.
        m_waves = new List<string>(node.Attributes["waves"].Value.Split(new char[] { ' ', ',', ';', }));

        // remove empty entries if any
        while (m_waves.Contains(string.Empty)) m_waves.Remove(string.Empty);

        XmlNode n;

        // A missing reward element passes null, which RewardData turns into a zero reward.
        m_reward_kill_ai = new RewardData(node.SelectSingleNode("reward_kill_ai"));
        m_reward_kill_vehicle = new RewardData(node.SelectSingleNode("reward_kill_vehicle"));
        m_reward_kill_boss = new RewardData(node.SelectSingleNode("reward_kill_boss"));
        m_reward_kill_heli = new RewardData(node.SelectSingleNode("reward_kill_heli"));

        // Per-wave and per-mission rewards come from elements named reward_wave and
        // reward_mission.
        m_reward_per_wave = new RewardData(node.SelectSingleNode("reward_wave"));
        m_reward_per_mission = new RewardData(node.SelectSingleNode("reward_mission"));

        XmlNodeList coverNodes = node.SelectNodes("cover");
        foreach (XmlNode coverNode in coverNodes)
        {
            m_covers.Add(new CoverData(coverNode));
        }

        XmlNodeList playerCoverNodes = node.SelectNodes("playerCover");
        foreach (XmlNode playerCoverNode in playerCoverNodes)
        {
            m_playerCovers.Add(new PlayerCoverData(playerCoverNode));
        }

        // Without a recommended_weapon element the defaults are tier "2" and type
        // "GrenadeLauncher". With one, both the tier and type attributes are required.
        n = node.SelectSingleNode("recommended_weapon");
        if (n != null)
        {
            m_recommendedTier = n.Attributes["tier"].Value;
            m_recommendedType = n.Attributes["type"].Value;
        }
        else
        {
            m_recommendedTier = "2";
            m_recommendedType = "GrenadeLauncher";
        }
        

        m_startPosition = int.Parse(node.Attributes["start_pos"].Value);
        m_dispencerPosition = int.Parse(node.Attributes["dispencer_pos"].Value);
        // dispencer_asset is optional and stays null when absent.
        if (node.Attributes["dispencer_asset"] != null)
        {
            m_dispencerAsset = node.Attributes["dispencer_asset"].Value;
        }

        // Both helpers only overwrite defaults, so a mission with neither the element nor the
        // attribute is an untimed Base mission.
        ParseTimeLimit(node);
        ParseMissionType(node);
    }

    /// <summary>
    /// Scans in XML order and returns the first player cover whose controller name equals name
    /// exactly (case-sensitive), or null when none does.
    /// </summary>
    public PlayerCoverData getPlayerCoverDataByName(string name)
    {
        foreach (PlayerCoverData data in m_playerCovers)
        {
            if (data.controllerName.Equals(name))
                return data;
        }

        return null;
    }

    public int StartPosition
    {
        get { return m_startPosition; }
    }

    public int DispencerPosition
    {
        get { return m_dispencerPosition; }
    }

    public string DispencerAsset
    {
        get { return m_dispencerAsset; }
    }

    public TimeLimit TimeLimitType
    {
        get { return m_timeLimitType; }
    }

    public float TimeLimitValue
    {
        get { return m_timeLimitValue; }
    }

    private void ParseTimeLimit(XmlNode node)
    {
        // Without this element, m_timeLimitType stays NotUsed and m_timeLimitValue stays 0. With
        // it, time and condition are both required. The time is parsed with the invariant culture,
        // so "90.5" reads as 90.5 on any locale. An unrecognized or differently cased condition
        // keeps NotUsed while the value is still stored.
        XmlNode n = node.SelectSingleNode("time_limit");
        if (n != null)
        {
            m_timeLimitValue = float.Parse(n.Attributes["time"].Value, CultureInfo.InvariantCulture);

            switch (n.Attributes["condition"].Value)
            {
                case "loose":
                    m_timeLimitType = TimeLimit.Loose;
                    break;
                case "win":
                    m_timeLimitType = TimeLimit.Win;
                    break;
            }
        }
    }

    private void ParseMissionType(XmlNode node)
    {
        // Matching is case-sensitive, so "arcade" or any other value keeps the Base default.
        if(node.Attributes["type"] != null)
        {
            switch (node.Attributes["type"].Value)
            {
                case "Base":
                    m_missionType = Type.Base;
                    break;
                case "Arcade":
                    m_missionType = Type.Arcade;
                    break;
            }
        }       
    }
}
