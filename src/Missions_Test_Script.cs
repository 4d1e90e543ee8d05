/*
 * Gathers the base missions of every location, in location order, and hands the combined list to
 * SessionData.BeginMissionsTest when the scene starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class Missions_Test_Script : MonoBehaviour
{
	// Use this for initialization
	void Start () {
		List<MissionData> missions = new List<MissionData>();
		foreach (LocationData location in Config.instance.allLocationData)
		{
			missions.AddRange(location.missions);
		}
		SessionData.instance.BeginMissionsTest(missions);
	}
}
