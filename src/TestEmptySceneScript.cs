/*
 * Test scene script that logs the count and name of every loaded object on start. Its GUI buttons
 * create weapon and enemy objects, reload the scene to drop them, or send a PlayHaven content
 * request, so memory use can be compared between steps.
 */
using UnityEngine;

public class TestEmptySceneScript : MonoBehaviour {
	// Use this for initialization
	void Start () {

		Config configManager = Config.instance;
		TextManager textManager =  TextManager.instance;
		SaveManager saveManager = SaveManager.instance;
		SessionData sessionData = SessionData.instance;
		MissionData missionData = sessionData.missionData;
		
		GlobalManager globalManager = GlobalManager.instance;

		// Unloads unreferenced assets before the counts are taken.
		Resources.UnloadUnusedAssets();
		
		// FindObjectsOfTypeAll also returns inactive objects and loaded assets, not only scene
		// objects.
		Debug.Log("All " + Resources.FindObjectsOfTypeAll( typeof(Object)).Length);
		
		foreach(Object iter in Resources.FindObjectsOfTypeAll(typeof(Object))) {
			Debug.Log(iter.name);
		}
		
		Debug.Log("Textures " + Resources.FindObjectsOfTypeAll( typeof(Texture)).Length);
		Debug.Log("AudioClips " + Resources.FindObjectsOfTypeAll( typeof(AudioClip)).Length);
		Debug.Log("Meshes " + Resources.FindObjectsOfTypeAll( typeof(Mesh)).Length);
		Debug.Log("Materials " + Resources.FindObjectsOfTypeAll( typeof(Material)).Length);
		Debug.Log("GameObjects " + Resources.FindObjectsOfTypeAll( typeof(GameObject)).Length);
		foreach(Object iter in Resources.FindObjectsOfTypeAll(typeof(GameObject))) {
			Debug.Log(iter.name);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI() {
		// Each button press runs its branch once, in the GUI pass where the click is reported.
		if (GUILayout.Button ("\nLOAD WEAPONS\n")) {
			Debug.Log("LOAD WEAPONS");
			
			// Creates nine weapon objects by resource name through WeaponsHelper; the results are
			// kept only in locals.
			GameObject weapon_1 = WeaponsHelper.createWeaponObject("weapon_assault_rifle_01");
			GameObject weapon_2 = WeaponsHelper.createWeaponObject("weapon_assault_rifle_02");
			GameObject weapon_3 = WeaponsHelper.createWeaponObject("weapon_assault_rifle_03");
			GameObject weapon_4 = WeaponsHelper.createWeaponObject("weapon_assault_rifle_04");
			GameObject weapon_5 = WeaponsHelper.createWeaponObject("weapon_sniper_rifle_01");
			GameObject weapon_6 = WeaponsHelper.createWeaponObject("weapon_sniper_rifle_05");
			GameObject weapon_7 = WeaponsHelper.createWeaponObject("weapon_grenade_launcher_02");
			GameObject weapon_8 = WeaponsHelper.createWeaponObject("weapon_grenade_launcher_04");
			GameObject weapon_9 = WeaponsHelper.createWeaponObject("weapon_shotgun_03");
		}
		
		GUILayout.Space (40);
		
		if (GUILayout.Button ("\nLOAD REBELS\n")) {
			Debug.Log("LOAD REBELS");
			
			// The as cast yields null if the loaded asset is not an EnemyTypeDataHuman, and
			// reading m_model would then throw.
			EnemyTypeDataHuman enemy_1 = Resources.Load("Enemy/Type/rebel1_1", typeof(EnemyTypeData) ) as EnemyTypeDataHuman;
			GameObject obj_1 = new GameObject("rebel1");
			// Each enemy is a new GameObject with an EnemyModelHuman built from the type's model
			// data and threat status.
			EnemyModelHuman model_1 = obj_1.AddComponent<EnemyModelHuman>();
			model_1.m_modelData = enemy_1.m_model;
			model_1.Instantiate(enemy_1.m_threatStatus);
			
			EnemyTypeDataHuman enemy_2 = Resources.Load("Enemy/Type/rebel1_2", typeof(EnemyTypeData) ) as EnemyTypeDataHuman;
			GameObject obj_2 = new GameObject("rebel1");
			EnemyModelHuman model_2 = obj_2.AddComponent<EnemyModelHuman>();
			model_2.m_modelData = enemy_2.m_model;
			model_2.Instantiate(enemy_2.m_threatStatus);
			
			EnemyTypeDataHuman enemy_3 = Resources.Load("Enemy/Type/rebel1_3", typeof(EnemyTypeData) ) as EnemyTypeDataHuman;
			GameObject obj_3 = new GameObject("rebel1");
			EnemyModelHuman model_3 = obj_3.AddComponent<EnemyModelHuman>();
			model_3.m_modelData = enemy_3.m_model;
			model_3.Instantiate(enemy_3.m_threatStatus);
			
			EnemyTypeDataHuman enemy_4 = Resources.Load("Enemy/Type/rocketeer_1", typeof(EnemyTypeData) ) as EnemyTypeDataHuman;
			GameObject obj_4 = new GameObject("rebel1");
			EnemyModelHuman model_4 = obj_4.AddComponent<EnemyModelHuman>();
			model_4.m_modelData = enemy_4.m_model;
			model_4.Instantiate(enemy_4.m_threatStatus);
		}
		
		GUILayout.Space (40);
		
		if (GUILayout.Button ("\nUNLOAD ALL\n")) {
			// Reloading the scene destroys the objects created by the buttons.
			Application.LoadLevel("test_empty_scene");	
		}
		
		GUILayout.Space (40);
		
		if (GUILayout.Button ("\nPLAYHAVEN\n")) {
			// Requests PlayHaven content for the game_launch placement through GlobalManager.
			GlobalManager.instance.SendPlayHavenContentRequest("game_launch", true);
		}
		
	}
}
