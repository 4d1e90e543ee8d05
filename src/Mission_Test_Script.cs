/*
 * Debug list of every location's missions, base missions followed by arcade ones, with the
 * location's current mission and any boss mission flagged. A click only records the mission, and
 * the next Update launches it through SessionData.RunLevel.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mission_Test_Script : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		m_locations = Config.instance.allLocationData;
	}

	void Update()
	{
		// Runs the mission picked in OnGUI, then clears the request so the same level is not
		// started again on the following frame.
		if( m_scheduleRunMission != null )
		{
			SessionData.instance.RunLevel( m_scheduleRunMission, false );
		}

		m_scheduleRunMission = null;
	}

	void OnGUI()
	{
		if (GUILayout.Button ("CLOSE"))
		{
			Application.LoadLevel ("main_test_scene");
		}

		m_scrollpos = GUILayout.BeginScrollView( m_scrollpos, GUILayout.Width( Camera.main.pixelWidth ), GUILayout.Height( Camera.main.pixelHeight - 50 ) );

		foreach (LocationData location in m_locations)
		{
			GUILayout.Label (location.map_slot_index + " id:" + location.location_id + " - " + location.title + " (" + location.level_to_load + ")");

			// current mission
			MissionData currentMission = location.currentMission;

			// Copies the base missions so that appending arcade missions leaves the location's own
			// list untouched; the index i runs across both, so arcade entries continue the base
			// numbering.
			List<MissionData> missions = new List<MissionData>(location.missions);
			if (location.arcadeMissions != null)
				missions.AddRange(location.arcadeMissions);
			int i = 0;
			foreach (MissionData mission in missions)
			{
				string msg = i + ": ";
				if (mission == currentMission)
					msg += "CURRENT> ";
				if (mission.isBossMission)
					msg += "BOSS!> ";
				msg += mission.title;
				msg += " - chapter " + mission.chapter_index;
				msg += " - time limit (" + mission.TimeLimitValue + ") =" + mission.TimeLimitType;
				msg += " - " + mission.waves.Length + " waves";
				if (GUILayout.Button ("\n" + msg + "\n"))
				{
					m_scheduleRunMission = mission; // CANNOT CALL SessionData.RunLevel from here - unity locks :( will do in Update
				}
				++i;
			}
		}

		GUILayout.EndScrollView();
	}

	private List<LocationData> m_locations;
	private MissionData m_scheduleRunMission;
	private Vector2 m_scrollpos = new Vector2(0, 0);
}
