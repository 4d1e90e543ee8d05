// The mission's popups (prefabs with the child controls each popup's code finds, buttons wired to the popup's
// methods as a designer sets them), their placeholder item images, and the supply drops of the level scenes.
using UnityEngine;

public static class Items
{
	static GameObject s_pause, s_buyItem, s_buyIAP, s_gestures;

	/// <summary>Gives the HUD its popups and registers the images (UsableItems/IMAGE) of what they sell.</summary>
	public static void Hud(HUD_ControlsEventsHandling controls, HUD_TutorialHandler tutorial)
	{
		if (s_pause == null)
			BuildPopups();
		controls.m_pauseMenu = s_pause;
		controls.m_popupBuyItem = s_buyItem;
		controls.m_popupBuyIAP = s_buyIAP;
		tutorial.m_gesturesMenu = s_gestures;
		foreach (StoreItem item in Config.store.Items)
			if (item.gameplay_available && Resources.Load("UsableItems/" + item.Image) == null)
				Engine.RegisterResource("UsableItems/" + item.Image, new Texture2D(64, 64) { name = item.Image });
	}

	static void BuildPopups()
	{
		PopupPauseMenu pause = Popup<PopupPauseMenu>("PopupPauseMenu", "Close");
		s_pause = pause.gameObject;
		Button(s_pause, "buttonResume", pause, "Close", true);
		Button(s_pause, "buttonForfeit", pause, "ExitToMap", true);
		Button(s_pause, "buttonSettings", pause, "Settings", true);
		Button(s_pause, "buttonDebug", pause, "DebugMenu", true);

		PopupSettingsMenu settings = Popup<PopupSettingsMenu>("PopupSettingsMenu", "Close");
		settings.m_pauseMenu = s_pause;
		foreach (string toggle in new[] { "Sound", "Music", "Gestures" })
		{
			Control<UIStateToggleBtn>(settings.gameObject, "button" + toggle, settings, "Switch" + toggle);
			foreach (string text in new[] { "label", "on", "off" })
				Scenes.Text(settings.gameObject, "button" + toggle + "/" + text);
		}
		pause.m_settingsMenu = settings.gameObject;

		PopupYesNo yesNo = Popup<PopupYesNo>("PopupYesNo", null);
		yesNo.m_pauseMenu = s_pause;
		Scenes.Text(yesNo.gameObject, "message");
		Button(yesNo.gameObject, "buttonYes", yesNo, "Action", true);
		Button(yesNo.gameObject, "buttonNo", yesNo, "Close", true);
		pause.m_yesNoMenu = yesNo.gameObject;

		PopupDebugMenu debug = Popup<PopupDebugMenu>("PopupDebugMenu", "Close");
		string[,] cheats = { { "buttonLowHealth", "Button1" }, { "buttonBlur", "Button2" }, { "buttonMuzzleFlash", "Button_MF" },
			{ "buttonGodMode", "Button3" }, { "buttonSkipTutorial", "Button4" }, { "buttonHudFps", "Button5" },
			{ "buttonInstantWin", "Debug_InstantWin" }, { "buttonRestart", "RestartMission" } };
		for (int i = 0; i < cheats.GetLength(0); i++)
			Button(debug.gameObject, cheats[i, 0], debug, cheats[i, 1], false);
		pause.m_debugMenu = debug.gameObject;

		PopupGestures gestures = Popup<PopupGestures>("PopupGestures", null);
		s_gestures = gestures.gameObject;
		Scenes.Text(s_gestures, "message");
		Button(s_gestures, "buttonYes", gestures, "Action", true);
		Button(s_gestures, "buttonNo", gestures, "Close", true);

		// The arcade checkpoint that SessionData loads by name: OK closes it.
		PopupBase checkpoint = Popup<PopupBase>("popupArcadeCheckpoint", null);
		Button(checkpoint.gameObject, "buttonOk", checkpoint, "Close", true);
		Engine.RegisterResource("popupArcadeCheckpoint", checkpoint.gameObject);

		PopupIAPResult result = Popup<PopupIAPResult>("PopupIAPResult", null);
		Scenes.Text(result.gameObject, "message");
		Button(result.gameObject, "buttonAction", result, "Action", true);

		// The bank: four slots (name, image, buy button), a waiting animation and the result line.
		PopupBuyIAP buyIAP = Popup<PopupBuyIAP>("PopupBuyIAP", "Close");
		s_buyIAP = buyIAP.gameObject;
		buyIAP.m_popupIAPResult = result.gameObject;
		result.m_popupBuyIAP = s_buyIAP;
		Money(s_buyIAP);
		Scenes.Text(s_buyIAP, "messageText");
		Scenes.Text(s_buyIAP, "resultText");
		Scenes.Node(s_buyIAP, "waitAnim/back");
		GameObject wait = Scenes.Node(s_buyIAP, "waitAnim/anim");
		wait.AddComponent<PackedSprite>();
		Animation animation = wait.AddComponent<Animation>();
		animation.playAutomatically = false;
		animation.AddClip(new AnimationClip { name = "animWait" }, "animWait");
		animation["animWait"].wrapMode = WrapMode.Loop;
		for (int i = 0; i < 4; i++)
		{
			string slot = "items/slot_" + i + "/";
			Scenes.Text(s_buyIAP, slot + "nameBack/nameText");
			Scenes.Node(s_buyIAP, slot + "image").AddComponent<SimpleSprite>();
			Button(s_buyIAP, slot + "button", null, null, true);
		}

		// Buying an item with game currency, the way to the bank, and the popup's hint bubble.
		PopupBuyItem buyItem = Popup<PopupBuyItem>("PopupBuyItem", "Close");
		s_buyItem = buyItem.gameObject;
		buyItem.m_popupBuyIAP = s_buyIAP;
		Money(s_buyItem);
		Scenes.Text(s_buyItem, "item/nameBack/nameText");
		Scenes.Text(s_buyItem, "item/soft/priceSoft");
		Scenes.Text(s_buyItem, "item/hard/priceHard");
		Scenes.Node(s_buyItem, "item/image").AddComponent<SimpleSprite>();
		Button(s_buyItem, "item/buttonOk", buyItem, "Buy", true);
		Button(s_buyItem, "buttonBank", buyItem, "GotoBank", true);
		GameObject hint = Scenes.Node(s_buyItem, "MapCamera/popupSubtleHint");
		UIButton bubble = Button(s_buyItem, "MapCamera/popupSubtleHint/button", null, null, false);
		bubble.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { name = "appearance", length = 0.5f }, "appearance");
		Scenes.Text(bubble.gameObject, "message");
		hint.AddComponent<PopupSubtleHint>();
	}

	// A popup prefab with its title and, when closeMethod is given, a close button (base/buttonClose).
	static T Popup<T>(string name, string closeMethod) where T : PopupBase
	{
		GameObject popup = Engine.Prefab(name);
		T script = popup.AddComponent<T>();
		Scenes.Text(popup, "base/title");
		if (closeMethod != null)
			Button(popup, "base/buttonClose", script, closeMethod, false);
		return script;
	}

	// What the player has of both currencies (money/soft and money/hard).
	static void Money(GameObject popup)
	{
		Scenes.Text(popup, "money/soft/moneySoft");
		Scenes.Text(popup, "money/hard/moneyHard");
	}

	static UIButton Button(GameObject popup, string path, MonoBehaviour script, string method, bool caption)
	{
		UIButton button = Control<UIButton>(popup, path, script, method);
		if (caption)
			Scenes.Text(button.gameObject, "text");
		return button;
	}

	// A control that calls method of script when tapped.
	static T Control<T>(GameObject popup, string path, MonoBehaviour script, string method) where T : AutoSpriteControlBase
	{
		T control = Scenes.Node(popup, path).AddComponent<T>();
		control.scriptWithMethodToInvoke = script;
		control.methodToInvoke = method;
		return control;
	}

	/// <summary>
	/// The supply drops (ESDManager): two drop points ahead of the middle position, before the target, and the box
	/// (a crate that falls by one of two clips and opens to one bullet), what is left when it runs out or is shot open.
	/// </summary>
	public static void Level()
	{
		GameObject drops = Scenes.New("ESDManager");
		for (int i = 0; i < 2; i++)
		{
			GameObject point = Scenes.New("drop_point_" + i, drops);
			point.AddComponent<DropPoint>();
			point.transform.position = new Vector3(0.6f, 0, 20 + 5 * i);
		}
		GameObject box = Engine.Prefab("supply_box");
		box.tag = "SupplyDrop";
		box.AddComponent<Renderer>();
		BoxCollider collider = box.AddComponent<BoxCollider>();
		collider.size = new Vector3(2, 2, 2);
		collider.center = new Vector3(0, 1, 0);
		box.AddComponent<AudioSource>().clip = Assets.Clip("box_fall", 0.5f);
		Animation animation = box.AddComponent<Animation>();
		foreach (string clip in new[] { "fall_1", "fall_2", "burn_1", "burn_2" })
			animation.AddClip(new AnimationClip { name = clip, length = clip == "fall_2" ? 2f : 1.5f }, clip);
		box.AddComponent<Explosive>();
		ESDManager manager = drops.AddComponent<ESDManager>();
		manager.Box = box;
		manager.autodestroyedBox = Engine.Prefab("supply_box_empty");
		manager.destroyedBox = Engine.Prefab("supply_box_opened");
		// The sounds of a powerup taken and running out, in the enemies' shared data.
		EnemiesManager enemies = GameObject.Find("EnemiesManager").GetComponent<EnemiesManager>();
		if (enemies.m_data == null)
			enemies.m_data = ScriptableObject.CreateInstance<EnemiesManagerData>();
		enemies.m_data.PowerupSoundOn = Assets.Clip("powerup_on", 1f);
		enemies.m_data.PowerupSoundOff = Assets.Clip("powerup_off", 1f);
	}
}
