/*
 * Holds one location's attributes from a config node and links them to live data. Mission lists
 * come from Config, current mission indices from the save, the arcade high score from statistics,
 * and the elite mission from the current chapter.
 */
using UnityEngine;
using System.Collections.Generic;
using AJavaTools;
using System.Xml;

public class LocationData
{
	string m_location_id;
	string m_level_to_load;
	string m_title;
	int m_map_slot_index;
	int m_preview_index;
	int m_button_icon_index;
	string m_mapIcon;

	public LocationData(XmlNode node)
	{
		// All seven attributes are required: a missing one throws NullReferenceException, and a
		// non-integer index throws FormatException from int.Parse.
		m_location_id = node.Attributes["id"].Value;
		m_level_to_load = node.Attributes["level_to_load"].Value;
		// The title is looked up once, here, so it reflects the string table in effect at parse
		// time.
		m_title = TextManager.getString(node.Attributes["title_string_id"].Value);
		m_map_slot_index = int.Parse(node.Attributes["map_slot_index"].Value);
		m_preview_index = int.Parse(node.Attributes["preview_image_index"].Value);		
		m_button_icon_index = int.Parse(node.Attributes["button_icon_index"].Value);
		m_mapIcon = node.Attributes["map_icon"].Value;
	}

	public string	location_id			{ get { return m_location_id; }}
	public string	level_to_load		{ get { return m_level_to_load; }}
	public string	title				{ get { return m_title; }}
	public int		map_slot_index		{ get { return m_map_slot_index; }}
	public int		preview_index		{ get { return m_preview_index; }}
	public int		button_icon_index	{ get { return m_button_icon_index; }}
	public string	MapIcon				{ get { return m_mapIcon;} }
	
	public List<MissionData> missions { get { return Config.instance.GetLocationMissions(location_id); } }
	public List<MissionData> arcadeMissions { get { return Config.instance.GetLocationArcadeMissions(location_id); } }

	/// <summary>
	/// Indexes Config's list with the saved mission index. A location without base missions throws
	/// NullReferenceException, and an index past the end throws ArgumentOutOfRangeException.
	/// </summary>
	public MissionData currentMission { get {return Config.instance.GetLocationMissions(location_id)[SaveManager.instance.GetLocationCurrentMissionIndex(location_id, MissionData.Type.Base)];} }
	public MissionData currentArcadeMission { get {return Config.instance.GetLocationArcadeMissions(location_id)[SaveManager.instance.GetLocationCurrentMissionIndex(location_id, MissionData.Type.Arcade)];} }
	public int currentArcadeCheckpointNumber
	{ 
		get 
		{
			// Checkpoints count from 1, so a saved index of 0 gives checkpoint 1.
			return SaveManager.instance.GetLocationCurrentMissionIndex(location_id, MissionData.Type.Arcade) + 1;
		}
	}
	public string arcadeLeaderboadId
	{
		get
		{
			// Uses the position in Config's location list plus one, so the third location gets
			// suffix 3. A location no longer in that list, such as an object from before a
			// reparse, gets -1 and so suffix 0.
			int index = Config.instance.allLocationData.IndexOf(this);
			return "MODWARSNIPER_LOCATION" + (index + 1).ToString();
		}
	}
	public int arcadeLocalHighscore { get { return GameStatistics.getValue("arcade_scores_" + location_id); } }
	public MissionData eliteMission 
	{ 
		get 
		{
			List<MissionData> eliteMissions = SaveManager.instance.currentChapter.allEliteMissions;
			// If the elite mission for this chapter and location is already passed, returns null
			// before searching.
			if(SaveManager.instance.IsEliteMissionPassed(SaveManager.instance.currentChapter.number ,location_id))
				return null;

			// Returns the first elite mission of the current chapter at this location, or null if
			// there is none.
			foreach (MissionData mission in eliteMissions)
			{
				if (mission.location_id == location_id)
					return mission;
			}
			return null;
		} 
	}

}
