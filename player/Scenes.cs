// The scene table: builds each scene the game loads with the real classes and the fields a designer would set.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	static readonly Dictionary<string, Action> table = new Dictionary<string, Action>
	{
		{ "Ignition", () => New("Ignition").AddComponent<Ignition>() },
		{ "intro", () => New("Intro").AddComponent<Intro>() },
		{ "loading_scene", LoadingScene },
		{ "menu", MenuScene },
		{ "level_desert", () => Levels.Level("level_desert") },
		{ "level_city", () => Levels.Level("level_city") },
		{ "hud2_scene", Levels.Hud },
		{ "iap_test_scene", TestScene<IAP_Test_Script> },
		{ "facebook_test_sandbox", TestScene<Facebook_Test_Script> },
		{ "dlc_test_scene", TestScene<DLC_Test_Script> },
		{ "sntp_test_scene", TestScene<SNTP_Test_Script> },
		{ "main_test_scene", TestScene<Main_Test_Script> },
		{ "arcade_test_scene", TestScene<arcade_Test_Script> },
		{ "mission_test_scene", TestScene<Mission_Test_Script> },
		{ "missions_test_scene", TestScene<Missions_Test_Script> },
		{ "weapons_test_scene", TestScene<Weapons_Test_Script> },
		{ "weapon_test_scene", TestScene<Weapon_Test_script> },
		{ "test_empty_scene", TestScene<TestEmptySceneScript> },
		// The test scenes that nothing loads, as the editor opens them.
		{ "scaleform_test_scene", TestScene<Scaleform_Test_Script> },
		{ "test_hud_scene", TestScene<TestHUDScript> },
		{ "menu_test_scene", TestScenes.MenuTestScene },
		{ "enemy_animation_test_scene", TestScenes.EnemyAnimationScene },
		{ "player_animation_test_scene", TestScenes.PlayerAnimationScene },
		{ "hall_of_fame_scene", TestScenes.HallOfFameScene },
	};

	public static bool Build(string name)
	{
		Action build;
		if (!table.TryGetValue(name, out build))
			return false;
		build();
		return true;
	}

	/// <summary>A new object in the scene, under parent when one is given.</summary>
	public static GameObject New(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>The object at path under parent (made as needed) with a renderer, and an animation with these clips if any.</summary>
	public static GameObject Node(GameObject parent, string path, params string[] clips)
	{
		GameObject at = parent;
		foreach (string name in path.Split('/'))
		{
			Transform child = at.transform.FindChild(name);
			at = child != null ? child.gameObject : New(name, at);
		}
		if (at.GetComponent<Renderer>() == null)
			at.AddComponent<Renderer>();
		if (clips.Length > 0)
		{
			Animation animation = at.AddComponent<Animation>();
			animation.playAutomatically = false;
			foreach (string clip in clips)
				animation.AddClip(new AnimationClip { name = clip }, clip);
		}
		return at;
	}

	/// <summary>A text label under parent, at a path such as "base/title".</summary>
	public static SpriteText Text(GameObject parent, string path)
	{
		return Node(parent, path).AddComponent<SpriteText>();
	}

	/// <summary>Level geometry: a box collider on the layer the explosions damage.</summary>
	public static GameObject Solid(string name, Vector3 position, Vector3 size)
	{
		GameObject solid = New(name);
		solid.layer = LayerMask.NameToLayer("Collision Geometry");
		solid.transform.position = position;
		solid.AddComponent<BoxCollider>().size = size;
		solid.AddComponent<Renderer>();
		return solid;
	}

	static void LoadingScene()
	{
		GameObject screen = New("LoadingScreen");
		screen.AddComponent<SceneLoader>();
		foreach (string label in new[] { "recap_reason", "recap_reason/shadow", "base/title", "recap_left", "recap_left/shadow",
			"recap_right", "recap_right/shadow", "arcade_recap_right", "arcade_recap_right/shadow" })
			Text(screen, label);
		screen.AddComponent<LoadingMissionRecap>();
	}

	static void MenuScene()
	{
		GameObject cameraObject = New("MenuCamera");
		cameraObject.tag = "MainCamera";
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		PixelPerfectCamera pixelCamera = cameraObject.AddComponent<PixelPerfectCamera>();
		GameObject map = New("map_background", cameraObject);
		map.AddComponent<Sprite>().SetSize(1920, 1280);
		map.AddComponent<MenuBG_SizeScript>();

		New("MusicController").AddComponent<MusicController>().m_sources = new[] { Assets.Clip("menu_music", 60) };
		New("DLC_ForcedUpgrade").AddComponent<DLC_ForcedUpgrade>();

		Menu menu = New("Menu").AddComponent<Menu>();
		menu.EditorMenuResourceName = menu.DeviceMenuResourceName = "menu";
		menu.EditorWideMenuResourceName = "menu_wide";
		menu.m_mapBackgroundTr = map.transform;
		menu.m_PCamera = pixelCamera;
	}

	/// <summary>A debug test scene: the main camera and the object with the scene's script.</summary>
	static void TestScene<T>() where T : MonoBehaviour
	{
		GameObject cameraObject = New("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>();
		New(typeof(T).Name).AddComponent<T>();
	}
}
