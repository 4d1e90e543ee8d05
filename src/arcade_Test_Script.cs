/*
 * Debug list offering each location's current arcade mission. A click only records the mission,
 * and the next Update runs it through SessionData.RunLevel and then clears the request.
 */
using UnityEngine;
using System.Collections.Generic;

public class arcade_Test_Script : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		m_locations = Config.instance.allLocationData;
	}
	
	void Update()
	{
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
		    // The saved arcade progress index for the location selects which arcade mission is
		    // offered.
		    int arcadeMissionIndex = SaveManager.instance.GetLocationCurrentMissionIndex(location.location_id, MissionData.Type.Arcade);
            // Locations without arcade missions, or whose saved index is past the last one, get no
            // button; for example, index 3 with three arcade missions is skipped.
            if (location.arcadeMissions != null && location.arcadeMissions.Count > arcadeMissionIndex)
		    {
    			if (GUILayout.Button ("\n location " + location.location_id + " miss: " 
                    + location.arcadeMissions[arcadeMissionIndex].title + "\n"))
    			{
    			    m_scheduleRunMission = location.arcadeMissions[arcadeMissionIndex]; // CANNOT CALL SessionData.RunLevel from here - unity locks :( will do in Update
    			}
            }
		}

		GUILayout.EndScrollView();
	}

	private List<LocationData> m_locations;
	private MissionData m_scheduleRunMission;
	private Vector2 m_scrollpos = new Vector2(0, 0);
}
