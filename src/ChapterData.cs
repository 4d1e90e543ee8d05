using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A chapter (player level) of the settings' chapter_list. The node gives the boss name and rank
/// (text ids), the store item the chapter unlocks, and its elite missions ("elite_mission"
/// children, read as missions). Its base missions are the missions of every location whose
/// chapter_index is this chapter's number.
/// </summary>
public class ChapterData
{
	int m_number;
	string m_bossNameId;
	string m_rankId;
	string m_unlockedItemId;
	List<MissionData> m_eliteMissions = new List<MissionData>();

	public ChapterData(XmlNode n, int number)
	{
		m_number = number;
		m_bossNameId = Item.XmlAttrStr(n, "boss_name");
		m_rankId = Item.XmlAttrStr(n, "rank");
		m_unlockedItemId = Item.XmlAttrStr(n, "unlocked_item");
		foreach (XmlNode missionNode in n.SelectNodes("elite_mission"))
		{
			m_eliteMissions.Add(new MissionData(missionNode));
		}
	}

	/// <summary>
	/// 1-based position in the chapter list.
	/// </summary>
	public int number { get { return m_number; } }

	public string bossName
	{
		get { return m_bossNameId != null ? TextManager.getString(m_bossNameId) : string.Empty; }
	}

	/// <summary>
	/// The boss of the chapter before this one; "" for the first chapter.
	/// </summary>
	public string prevBossName
	{
		get { return m_number > 1 ? Config.instance.chapterList[m_number - 2].bossName : string.Empty; }
	}

	public object rank
	{
		get { return m_rankId != null ? TextManager.getString(m_rankId) : string.Empty; }
	}

	/// <summary>
	/// Percent of the chapter's base missions passed.
	/// </summary>
	public object progress
	{
		get
		{
			int count = missions.Count;
			return count > 0 ? passedMissionsCount * 100 / count : 0;
		}
	}

	/// <summary>
	/// Null when the chapter unlocks no store item.
	/// </summary>
	public StoreItem unlocked_item
	{
		get { return m_unlockedItemId != null ? Config.store.GetItemByID(m_unlockedItemId) : null; }
	}

	public List<MissionData> allEliteMissions { get { return m_eliteMissions; } }

	public List<MissionData> missions
	{
		get
		{
			List<MissionData> list = new List<MissionData>();
			foreach (LocationData location in Config.instance.allLocationData)
			{
				List<MissionData> locationMissions = location.missions;
				if (locationMissions != null)
				{
					list.AddRange(locationMissions.FindAll(mission => mission.chapter_index == m_number));
				}
			}
			return list;
		}
	}

	/// <summary>
	/// Missions of this chapter that lie before their location's current mission.
	/// </summary>
	public int passedMissionsCount
	{
		get
		{
			int count = 0;
			foreach (LocationData location in Config.instance.allLocationData)
			{
				List<MissionData> locationMissions = location.missions;
				if (locationMissions == null)
					continue;
				int current = SaveManager.instance.GetLocationCurrentMissionIndex(location.location_id, MissionData.Type.Base);
				for (int i = 0; i < current && i < locationMissions.Count; i++)
				{
					if (locationMissions[i].chapter_index == m_number)
						count++;
				}
			}
			return count;
		}
	}
}
