/*
 * Connects a Scaleform movie's commands to a weapon menu. Start registers OnScaleformCommand as
 * the movie's callback and hides the 3D model, then each command name from the movie goes to a
 * handler. "get_weapons" sends four id and name pairs to _root.weaponsAdd, and "get_stats" shows
 * the model and sends a fixed set of stats to _root.setStats. "set_filter" only logs, and "exit"
 * loads another scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuTest: MonoBehaviour
{
	public GameObject m_model; // Currently displayed model
	
	ScaleformMovie m_movie;
	
	/// <summary>
	/// GetWeapons reads these names by index 0 to 3, so their order must match the weapon ids sent
	/// there.
	/// </summary>
	private List<string> m_weaponNames = new List<string>(new string[] {"Assault Rifle", "Sniper Rifle", "Shotgun", "Grenade Launcher"});
	
	//--------------------------------------------------------
	void Start()
	{
		// Register Scaleform event listener
		m_movie = GetComponent<ScaleformMovie>();
		m_movie.CallbackDelegate = OnScaleformCommand;
		
		// Hide weapon model by default
		m_model.SetActiveRecursively(false);
	}

	//--------------------------------------------------------
	void OnScaleformCommand(string command, string args)
	{
		// Commands not listed here match no case and are ignored.
		switch(command)
		{
		case "get_weapons":
			GetWeapons();
			break;
		case "set_filter":
			SetFilter(args);
			break;
		case "get_stats":
			GetStats(args);
			break;
		case "exit":
			Application.LoadLevel("conflict_map_scene");
			break;
		}
	}

	//--------------------------------------------------------
	void GetWeapons()
	{
		m_model.SetActiveRecursively(false);
		
		object[] arr = {"assault_rifle", "Weapon"};

		object ret = null;
		
		// One array is reused for all four calls, so each call must overwrite both slots; the
		// display names come from m_weaponNames in the same order as the IDs.
		arr[0] = "assault_rifle"; arr[1] = m_weaponNames[0];
		m_movie.InvokeAS("_root.weaponsAdd", ref ret, arr);
		arr[0] = "sniper_rifle"; arr[1] = m_weaponNames[1];
		m_movie.InvokeAS("_root.weaponsAdd", ref ret, arr);
		arr[0] = "shotgun"; arr[1] = m_weaponNames[2];
		m_movie.InvokeAS("_root.weaponsAdd", ref ret, arr);
		arr[0] = "grenade_launcher"; arr[1] = m_weaponNames[3];
		m_movie.InvokeAS("_root.weaponsAdd", ref ret, arr);
	}

	//--------------------------------------------------------
	void SetFilter(string filterName)
	{
		Debug.Log("SetFilter(): " + filterName);
	}

	//--------------------------------------------------------
	void GetStats(string weaponID)
	{
		Debug.Log("GetStats(): " + weaponID);
		
		m_model.SetActiveRecursively(true);
		
		// The stats are constants; weaponID appears only in the log, so every weapon shows these
		// same values.
		object[] args = {"Assault Rifle", 50.0f, 10.0f, 90.0f, 30.0f};
		object ret = null;
		m_movie.InvokeAS("_root.setStats", ref ret, args);
	}
}
