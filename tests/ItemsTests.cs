/*
 * Starts a mission in location_1 from the menu and drives its pause, settings, forfeit and debug
 * popups, owned and bought items, failed bank purchases, the airstrike and supply-box powerups
 * through typed commands. Each test checks the game's side effects: time scale, audio volume,
 * control state, backpack quantities, currencies and the HUD text the game prints. Until runs
 * single frames and returns what they printed, so messages that appear while waiting can be
 * searched afterwards. Only rewrites the powerup chances so the next supply box holds one known
 * powerup.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Popups, in-mission items, supply drops and the airstrike, in the city's first mission: the player at
/// the middle position, the supply drop points ahead of it, before the target (player/Items.cs).
/// </summary>
public class ItemsTests
{
	static Game Mission()
	{
		Game game = Game.Menu();
		// The map asks for its locations, which closes the menu's loading screen, as the movie does.
		game.Run("flash get_locations", "flash play_location_mission location_1 normal", "wait 0.5", "touch 480 320");
		return game;
	}

	static PlayerBehaviour Player { get { return PlayerBehaviour.m_Instance; } }

	static InventoryItem Owned(string id) { return SaveManager.backpack.GetItemByID(id); }

	static string Until(Game game, Func<bool> done, float seconds)
	{
		string printed = "";
		// Assumes 30 frames a second, so 4 s allows up to 120 frames; the assert then fails if the
		// condition never held.
		for (int i = 0; i < seconds * 30 && !done(); i++)
			printed += game.Run("frames 1");
		Xunit.Assert.True(done());
		return printed;
	}

	[Fact]
	public void ThePauseMenuFreezesAndMutesTheGameUntilResumed()
	{
		using (Game game = Mission())
		{
			Xunit.Assert.Contains("[hud] title: PAUSED", game.Run("press pauseButton"));
			// Pausing sets the time scale and listener volume to zero and turns off the HUD
			// controls; Resume restores all three.
			Xunit.Assert.Equal(0f, Time.timeScale);
			Xunit.Assert.Equal(0f, AudioListener.volume);
			Xunit.Assert.False(HUD_ControlsEventsHandling.Instance.GetEnabled());
			game.Run("tap buttonResume");
			Xunit.Assert.Equal(1f, Time.timeScale);
			Xunit.Assert.Equal(1f, AudioListener.volume);
			Xunit.Assert.True(HUD_ControlsEventsHandling.Instance.GetEnabled());
			// The app going to the background opens it too.
			game.Run("pause on");
			Xunit.Assert.True(PopupsManager.instance.isPopupActive);
			// Closing all popups, as the arcade checkpoint does, unfreezes and unmutes it too.
			PopupsManager.instance.CloseAllPopups();
			Xunit.Assert.Equal(1f, Time.timeScale);
			Xunit.Assert.Equal(1f, AudioListener.volume);
		}
	}

	[Fact]
	public void SettingsSwitchSoundMusicAndGesturesThenTheNextMenuIsThePauseMenu()
	{
		using (Game game = Mission())
		{
			bool gestures = HUD_ControlsEventsHandling.m_gesturesEnabled;
			// The extra frame lets the settings popup appear before its buttons are tapped.
			game.Run("press pauseButton", "tap buttonSettings", "frames 1", "tap buttonSound", "tap buttonMusic", "tap buttonGestures");
			Xunit.Assert.False(AudioManager.Instance.sound);
			Xunit.Assert.False(AudioManager.Instance.music);
			Xunit.Assert.Equal(!gestures, SaveManager.instance.settingsGesturesEnabled);
			Xunit.Assert.Equal(1, GameObject.Find("buttonSound").GetComponent<UIStateToggleBtn>().StateNum);
			// The closed popup names the pause menu as the next one; the game stays frozen between them.
			Xunit.Assert.Contains("[hud] title: PAUSED", game.Run("tap buttonClose", "frames 1"));
			// The time scale stays 0 because the settings popup hands over to the pause menu
			// instead of resuming play.
			Xunit.Assert.Equal(0f, Time.timeScale);
			game.Run("tap buttonResume");
			Xunit.Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void ForfeitNoGoesBackToThePauseMenuAndYesLosesTheMission()
	{
		using (Game game = Mission())
		{
			Xunit.Assert.Contains("[hud] title: FORFEIT", game.Run("press pauseButton", "tap buttonForfeit", "frames 1"));
			Xunit.Assert.Contains("[hud] title: PAUSED", game.Run("tap buttonNo", "frames 1"));
			// Confirming prints the quit event, fails the mission, and the recap shows the forfeit
			// reason a few seconds later.
			Xunit.Assert.Contains("Mission_2_Quit", game.Run("tap buttonForfeit", "frames 1", "tap buttonYes"));
			Xunit.Assert.Equal(GameplayManager.Status.Fail, GameplayManager.m_Instance.status);
			Xunit.Assert.Contains("[hud] recap_reason: " + TextManager.getString("recap_fail_reason_forfeit"), game.Run("wait 3"));
		}
	}

	[Fact]
	public void TheDebugMenuOfADevelopmentBuildRunsCheats()
	{
		using (Game game = Mission())
		{
			game.Run("press pauseButton", "tap buttonDebug", "frames 1", "tap buttonLowHealth");
			// The cheat sets health to 1 and closes the menu, so the game runs again.
			Xunit.Assert.Equal(1f, Player.currentHealth);
			Xunit.Assert.Equal(1f, Time.timeScale);
			game.Run("press pauseButton", "tap buttonDebug", "frames 1", "tap buttonBlur", "tap buttonClose");
			Xunit.Assert.True(Camera.main.GetComponent<BlurEffect>().enabled);
			// Any other build has no debug button.
			Configuration.Instance.IS_DEVELOPMENT_BUILD = false;
			// The finally restores the flag even when the assert throws.
			try
			{
				Xunit.Assert.Contains("no control shown named buttonDebug", game.Run("press pauseButton", "tap buttonDebug"));
			}
			finally
			{
				Configuration.Instance.IS_DEVELOPMENT_BUILD = true;
			}
		}
	}

	[Fact]
	public void AnOwnedMedkitRestoresTheHealth()
	{
		using (Game game = Mission())
		{
			Player.currentHealth = 10f;
			// One owned medkit is used: health goes back to full and 2 are left.
			Xunit.Assert.Contains("[hud] value: 2", game.Run("press medikit_01", "frames 1"));
			Xunit.Assert.Equal(100f, Player.currentHealth);
			Xunit.Assert.Equal(2, Owned("medikit_01").Quantity);
		}
	}

	[Fact]
	public void WithoutTheItemItIsBoughtWithGameCurrencyAndUsed()
	{
		using (Game game = Mission())
		{
			Owned("medikit_01").Quantity = 0;
			Player.currentHealth = 10f;
			int soft = SaveManager.instance.softCurrency;
			Xunit.Assert.Contains("[hud] title: BUY MEDKIT", game.Run("press medikit_01", "frames 1"));
			game.Run("tap buttonOk");
			Xunit.Assert.Equal(soft - 200, SaveManager.instance.softCurrency);
			Xunit.Assert.Equal(100f, Player.currentHealth);
			// A bought medkit costs 200 of the soft currency and is used at once, so the backpack
			// count stays 0.
			Xunit.Assert.Equal(0, Owned("medikit_01").Quantity);
			Xunit.Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void ShortOfMoneyTheBankOpensAndTheUnpaidPurchaseFails()
	{
		using (Game game = Mission())
		{
			Owned("airstrike_02").Quantity = 0;
			// Subtracting the whole hard balance leaves nothing, so pressing the airstrike opens
			// the bank.
			GWalletHelper.SubtractCurrency(SaveManager.instance.hardCurrency, "DEBIT_IN_APP_PURCHASE", "test");
			Xunit.Assert.Contains("[hud] nameText: " + TextManager.getString("android_iap_hc_01_name"), game.Run("press airstrike_02", "frames 1"));
			game.Run("tap android_iap_hc_01");
			// Waits up to 35 s for the result popup, plus one frame for it to print its message.
			string failed = Until(game, () => GameObject.Find("PopupIAPResult(Clone)") != null, 35f) + game.Run("frames 1");
			Xunit.Assert.Contains("[hud] message: " + TextManager.getString("iap_result_message_fail"), failed);
			game.Run("tap buttonAction");
			Xunit.Assert.Equal(0, Owned("airstrike_02").Quantity);
			Xunit.Assert.False(FakeStrike.IsActive);
			Xunit.Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void TheAirstrikeHitsEveryEnemyAndOnlyOneRunsAtATime()
	{
		using (Game game = Mission())
		{
			// The first wave's three soldiers; the strike's last missile hits each, wherever the explosions fell.
			Until(game, () => EnemiesManager.Instance.ActiveEnemies.Count == 3, 10f);
			EnemyInstance[] enemies = EnemiesManager.Instance.ActiveEnemies.ToArray();
			// The second press comes while the strike is running; only one strike runs, and only
			// one of the owned airstrikes is used.
			game.Run("press airstrike_02", "frames 1", "press airstrike_02");
			Xunit.Assert.True(FakeStrike.IsActive);
			Xunit.Assert.Equal(1, Owned("airstrike_02").Quantity);
			Until(game, () => !FakeStrike.IsActive, 15f);
			foreach (EnemyInstance enemy in enemies)
				Xunit.Assert.True(enemy.IsDead() || enemy.GetComponent<EnemyBehaviourHuman>().GetHealthPercentage() < 1f);
		}
	}

	[Fact]
	public void ABoughtLtsWeaponsShotCallsInTheAirstrike()
	{
		using (Game game = Game.Menu())
		{
			// Buys the weapon, equips it in slot 1, switches to it in the mission and fires once.
			game.Run("flash get_locations", "flash buy_weapon weapon_lts_01 0 40", "flash equip_weapon weapon_lts_01 1",
				"flash play_location_mission location_1 normal", "wait 0.5", "touch 480 320", "press weaponChangeButton", "wait 2",
				"press fireButton", "release fireButton");
			Xunit.Assert.True(FakeStrike.IsActive);
		}
	}

	// Makes the supply boxes hold only this powerup.
	static void Only(string id)
	{
		foreach (PowerupItem powerup in Config.powerupsCollection.Items)
			powerup.Probability = powerup.ID == id ? 1f : 0f;
	}

	/// <summary>
	/// Null whenever no box is on the field.
	/// </summary>
	static GameObject Box { get { return GameObject.Find("supply_box(Clone)"); } }

	[Fact]
	public void TheShotSupplyBoxOfAWaveGivesItsPowerupForItsTime()
	{
		using (Game game = Mission())
		{
			Only("infinite_ammo");
			Until(game, () => Box != null, 4f);
			string taken = game.Run("press fireButton", "release fireButton", "frames 1");
			Xunit.Assert.Null(Box);
			Xunit.Assert.True(GameplayManager.m_Instance.hasInfiniteAmmo);
			Xunit.Assert.Contains("[hud] powerupText: " + TextManager.getString("powerup_infinite_ammo_hud"), taken);
			// 15 s, blinking for the last 3.55.
			game.Run("wait 12");
			Xunit.Assert.True(HUD_ControlsEventsHandling.Instance.isPowerupBlinking);
			Xunit.Assert.True(GameplayManager.m_Instance.hasInfiniteAmmo);
			Xunit.Assert.Contains("[hud] powerupText: \n", game.Run("wait 3.2").Replace("\r", ""));
			Xunit.Assert.False(GameplayManager.m_Instance.hasInfiniteAmmo);
		}
	}

	[Fact]
	public void PowerupChancesAreNormalisedAndEachKindTakesEffect()
	{
		using (Game game = Mission())
		{
			float sum = 0f;
			foreach (PowerupItem powerup in Config.powerupsCollection.Items)
				sum += powerup.Probability;
			Xunit.Assert.Equal(1f, sum, 4);
			// 3 of the settings' 10.
			Xunit.Assert.Equal(0.3f, Config.powerupsCollection.GetItemByID("medkit").Probability, 4);

			Func<bool>[] effects = {
				() => Player.currentHealth == 100f,
				() => FakeStrike.IsActive,
				() => SessionData.instance.incScores(10) == 20,
				() => GameplayManager.m_Instance.hasInvincibility,
				() => GameplayManager.m_Instance.critsMinProbability == 0.5f };
			string[] kinds = { "medkit", "airstrike", "score_multiplier_2", "invincibility", "critical_hit" };
			// Lowering health first makes the medkit's effect visible.
			Player.currentHealth = 10f;
			Until(game, () => Box != null, 4f);
			for (int i = 0; i < kinds.Length; i++)
			{
				Only(kinds[i]);
				game.Run("press fireButton", "release fireButton", "frames 1");
				Xunit.Assert.True(effects[i](), kinds[i]);
				// The next box once the drop point is free again.
				Until(game, () => ESDManager.Instance.CanDropBox(), 16f);
				ESDManager.Instance.DropBox();
			}
		}
	}
}
