/*
 * Loads the scene named hud_scene additively on top of the current scene when it starts.
 */
using UnityEngine;

public class TestHUDScript : MonoBehaviour
{
	void Start()
	{
		Application.LoadLevelAdditive( "hud_scene");
	}
	
	void Update()
	{
	
	}
}
