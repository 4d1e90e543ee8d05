// The mission scenes: every level the settings name (one shared builder) and the HUD scene hud2_scene, with the
// real classes and the fields a designer would set; their placeholder art and prefabs come from Assets.
using UnityEngine;

public static class Levels
{
	/// <summary>
	/// A mission level: its managers, the player (model, weapon hand and camera), three positions left to right
	/// facing +z, and before them: two explosive barrels 4.5 m ahead of the left one, a target 30 m ahead of the
	/// middle one with a crate on the ground 9 m ahead for launchers, a wall ahead of the right one.
	/// </summary>
	public static void Level(string name)
	{
		Scenes.New("GameplayManager").AddComponent<GameplayManager>();
		Scenes.New("MusicController").AddComponent<MusicController>().m_sources = new[] { Assets.Clip(name + "_music", 60) };
		// The enemies: their manager with the level's waves, their paths and covers.
		Enemies.Level(name);
		Scenes.Solid("ground", new Vector3(0, -0.5f, 0), new Vector3(400, 1, 400));
		// The air strike (timed wins, airstrike items): a plane flying over and points to blow up, far ahead.
		GameObject strike = Scenes.New("FakeStrike");
		Scenes.New("AirstrikePlane", strike).AddComponent<Animation>().AddClip(new AnimationClip { name = "fly_over", length = 4f }, "fly_over");
		for (int i = 0; i < 6; i++)
			Scenes.New("strike_point_" + i, strike).AddComponent<FakeStrikePoint>().transform.position = new Vector3(8 * (i % 3 - 1), 0, 35 + 10 * (i / 3));
		FakeStrike fakeStrike = strike.AddComponent<FakeStrike>();
		fakeStrike.m_explosionPrefab = Assets.Explosion.GetComponent<Explosion>();
		fakeStrike.m_wavesCount = 2;
		fakeStrike.m_explosionsCount = 3;
		fakeStrike.m_aircraftSound = Assets.Clip("aircraft", 4f);
		fakeStrike.m_explosionSound = Assets.Clip("strike_explosion", 1f);
		// The LTS weapons' shots call the air strike in through it.
		Scenes.New("WeaponLTSManager").AddComponent<WeaponLTSManager>();

		GameObject positions = Scenes.New("PlayerPositions");
		PlayerPosition[] points = new PlayerPosition[3];
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = Scenes.New("pos_" + i, positions).AddComponent<PlayerPosition>();
			points[i].transform.position = new Vector3(6 * (i - 1), 0, 0);
			points[i].m_modelState = (PlayerModelBehaviour.ModelState)i;
			points[i].CameraShift = new Vector3(0, -0.4f, 0.3f);
		}

		GameObject player = Scenes.New("Player");
		GameObject model = Scenes.New("model", player);
		model.AddComponent<Animation>();
		Scenes.New("body", model).AddComponent<SkinnedMeshRenderer>();
		Transform spine = Bone("Bip01 Spine1", Bone("Bip01", model.transform, 0, 1f, 0), 0, 0.1f, 0);
		spine = Bone("Bip01 Spine2", spine, 0, 0.1f, 0);
		Bone("Bip01 Spine3", spine, 0, 0.15f, 0);
		Bone("Bip01 Head", spine, 0, 0.5f, 0);
		Bone("dummy_assault_right_hand", spine, 0.4f, 0.1f, 0.3f);
		PlayerModelBehaviour playerModel = player.AddComponent<PlayerModelBehaviour>();
		playerModel.model = model;
		playerModel.m_hitEffectObject = Assets.HitEffect;
		player.AddComponent<PlayerBehaviour>();
		player.AddComponent<PlayerEngineBehaviour>().Points.AddRange(points);
		GameObject camera = Scenes.New("Main Camera", player);
		camera.tag = "MainCamera";
		camera.transform.localPosition = new Vector3(0.6f, 1.6f, -1.5f);
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioListener>();
		camera.AddComponent<CameraController>();
		camera.AddComponent<BlurEffect>().enabled = false;

		Barrel("barrel", new Vector3(-5.4f, 1f, 4.5f), new Vector3(1, 2, 1), 10f);
		Barrel("barrel2", new Vector3(-6.6f, 1f, 4.5f), new Vector3(1, 2, 1), 10f);
		Barrel("target", new Vector3(0.6f, 1.6f, 30f), new Vector3(3, 3, 1), 100f);
		Barrel("crate", new Vector3(0.4f, 0.5f, 9f), new Vector3(2, 1, 2), 50f);
		Scenes.Solid("wall", new Vector3(6.6f, 1.5f, 10f), new Vector3(6, 3, 1));
		Items.Level();
	}

	static Transform Bone(string name, Transform parent, float x, float y, float z)
	{
		GameObject bone = Scenes.New(name, parent.gameObject);
		bone.transform.localPosition = new Vector3(x, y, z);
		return bone.transform;
	}

	static void Barrel(string name, Vector3 position, Vector3 size, float health)
	{
		Explosive explosive = Scenes.Solid(name, position, size).AddComponent<Explosive>();
		explosive.m_health = health;
		explosive.m_explosionTemplate = Assets.Explosion;
	}

	/// <summary>
	/// The HUD: its orthographic camera with the touch input (UIManager, gestures), the controls and texts
	/// HUD_ControlsEventsHandling, HUD_MessageManager and HUD_TutorialHandler find by name, and those three.
	/// </summary>
	public static void Hud()
	{
		GameObject hud = Scenes.New("HUD");
		Camera camera = hud.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = Screen.height / 2;
		hud.AddComponent<UIManager>();
		hud.AddComponent<HUD_JestureRecognizer>();

		foreach (string button in new[] { "fireButton", "moveLeftButton", "moveLeftButton/leftAmmoIcon", "moveRightButton",
			"moveRightButton/rightAmmoIcon", "reloadButton", "weaponChangeButton", "pauseButton", "medikit_01", "airstrike_02" })
			Scenes.Node(hud, button).AddComponent<UIButton>();
		Scenes.Node(hud, "scopeButton").AddComponent<UIStateToggleBtn>();
		Scenes.Node(hud, "coverButton").AddComponent<UIStateToggleBtn>();
		foreach (string useable in new[] { "medikit_01", "airstrike_02" })
		{
			Scenes.Node(hud, useable).AddComponent<UseableButton>();
			Scenes.Node(hud, useable + "/count_back").AddComponent<PackedSprite>();
		}
		foreach (string sprite in new[] { "grenadeMarker", "health", "scores", "enemyHealthBar", "shootingMarker", "tutorialArrow",
			"reloadButton/separator", "blood_flash" })
			Scenes.Node(hud, sprite).AddComponent<PackedSprite>();
		Scenes.Node(hud, "health/hpBar", "hpDrop").AddComponent<UIProgressBar>();
		foreach (string bar in new[] { "health/armorBar", "reloadButton/refillAmmoBar", "enemyHealthBar/filler" })
			Scenes.Node(hud, bar).AddComponent<UIProgressBar>();
		Scenes.Node(hud, "reloadButton/ammoIndicator", "lowAmmo").AddComponent<PackedSprite>();
		Scenes.Node(hud, "reloadButton/weaponIcon").AddComponent<SimpleSprite>();
		Scenes.Node(hud, "scores/image").AddComponent<SimpleSprite>();
		Scenes.Node(hud, "reloadAnim").AddComponent<PackedSprite>().animations = new[] { new UVAnimation { name = "Reload", frameCount = 20 } };
		for (int i = 1; i <= 4; i++)
			Scenes.Node(hud, "blood_spots/blood_" + i, "bloodSpot").AddComponent<PackedSprite>();
		Scenes.Node(hud, "blood_flash/flash", "lowHealthBlood", "lowHealthBloodFast").AddComponent<PackedSprite>();
		Scenes.Node(hud, "painIndicator", "pain").AddComponent<PackedSprite>();
		Scenes.Node(hud, "tint", "tint");

		foreach (string text in new[] { "health/hpBar/hp_text", "health/armorBar/armor_text", "scores/scoresText", "scores/scoresCounter",
			"scores/powerupText", "reloadButton/ammoCounter", "reloadButton/clipCounter", "enemyDistanceText",
			"medikit_01/count_back/value", "airstrike_02/count_back/value", "popupSubtleHint/button/message" })
			Scenes.Node(hud, text).AddComponent<SpriteText>();
		Scenes.Node(hud, "timer", "timerWarning").AddComponent<SpriteText>();
		foreach (string message in new[] { "messageVeryHigh", "messageHigh", "messageMedium", "messageLow", "messageCrit" })
			Scenes.Node(hud, message, "messageAppear", "messageFlashing").AddComponent<SpriteText>();
		Scenes.Node(hud, "messageEffect").AddComponent<SpriteText>();
		Scenes.Node(hud, "messageEffect/image").AddComponent<SimpleSprite>();
		Scenes.Node(hud, "popupSubtleHint/button", "appearance").AddComponent<UIButton>();
		Scenes.Node(hud, "popupSubtleHint").AddComponent<PopupSubtleHint>();

		hud.AddComponent<HUD_MessageManager>();
		hud.AddComponent<HUD_ControlsEventsHandling>();
		hud.AddComponent<HUD_TutorialHandler>();
		Items.Hud(hud.GetComponent<HUD_ControlsEventsHandling>(), hud.GetComponent<HUD_TutorialHandler>());
		hud.AddComponent<FPSCounterBehaviour>().enabled = false;
	}
}
