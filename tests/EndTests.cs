using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The end of a mission, its rewards and progress, the recap and the way back to the menu, the arcade and the
/// tutorial of the desert's first three missions. Missions are won here through the
/// debug menu's instant win or by shooting the enemies as the player's weapon does (onHit on a hit zone).
/// </summary>
public class EndTests
{
	static EnemiesManager Manager { get { return EnemiesManager.Instance; } }

	static PlayerBehaviour Player { get { return PlayerBehaviour.m_Instance; } }

	static SaveManager Save { get { return SaveManager.instance; } }

	static void Until(Game game, Func<bool> done)
	{
		for (int i = 0; i < 3000 && !done(); i++)
			game.Run("frames 1");
		Xunit.Assert.True(done());
	}

	static void Until(Game game, string line, int from = 0)
	{
		Until(game, () => game.Output.IndexOf(line, from, StringComparison.Ordinal) >= 0);
	}

	// A game on a save with that many of the desert's missions passed (and the arcade at that checkpoint index),
	// in the menu with its map shown.
	static Game Menu(int passed, int checkpoint = 0)
	{
		Game game = new Game();
		Assets.Register();
		for (int i = 0; i < passed; i++)
			Save.IncreaseLocationCurrentMissionIndex("location_0", MissionData.Type.Base);
		for (int i = 0; i < checkpoint; i++)
			Save.IncreaseLocationCurrentMissionIndex("location_0", MissionData.Type.Arcade);
		Save.Save();
		Engine.Reset();
		game.Start();
		game.Run("wait 2", "flash get_locations");
		return game;
	}

	// Starts the mission the menu gives for "LOCATION MODE" and runs it past its loading screen.
	static void Play(Game game, string mission)
	{
		int from = game.Output.Length;
		game.Run("flash play_location_mission " + mission);
		Until(game, "[scene] hud2_scene", from);
		game.Run("frames 2", "touch 480 320");
	}

	// After the mission's end: its recap on the loading screen, then the menu once it is tapped away.
	static string Back(Game game)
	{
		int from = game.Output.Length;
		Until(game, "[scene] menu", from);
		game.Run("flash get_locations", "touch 480 320");
		return game.Output.Substring(from);
	}

	const string Pause = "press pauseButton", Debug = "tap buttonDebug", Win = "tap buttonInstantWin";

	static void Shoot(Component enemy, string zone, float damage)
	{
		Utils.FindTransform(enemy.transform, zone).SendMessage("onHit", HitParametersObject.create(damage, false, WeaponParameters.WeaponType.SniperRifle));
	}

	// Shoots every soldier in the body until the wave is over.
	static void ClearWave(Game game)
	{
		int wave = Manager.CurrentWaveNumber;
		Until(game, () =>
		{
			foreach (EnemyInstance enemy in Manager.ActiveEnemies.ToArray())
				if (enemy is EnemyInstanceHuman && !enemy.IsDead())
					Shoot(enemy, "Bip01 Spine2", 200f);
			game.Run("wait 0.5");
			return Manager.CurrentWaveNumber > wave || GameplayManager.m_Instance.status != GameplayManager.Status.Playing;
		});
	}

	static string Hint(string step) { return "[hud] message: " + TextManager.getString("tutorial_" + step); }

	static string Flashing { get { return HUD_TutorialHandler.Instance.activeControl.name; } }

	[Fact]
	public void AFreshSavePlaysTheFirstTutorialMissionIntoTheMenu()
	{
		using (Game game = new Game().Start())
		{
			Until(game, "[scene] hud2_scene");
			Xunit.Assert.Contains("no control shown named fireButton", game.Run("frames 2", "touch 480 320", "press fireButton"));
			Xunit.Assert.Contains(Hint("start_first_mission"), game.Output);
			// The rebels come: only the fire button works, flashing; the rifle keeps only its clip of 5.
			Until(game, Hint("first_shoot"));
			Xunit.Assert.Equal("fireButton", Flashing);
			Xunit.Assert.Contains("no control shown named coverButton", game.Run("press coverButton"));
			Xunit.Assert.Contains(Hint("first_kills"), game.Run("press fireButton", "release fireButton"));
			for (int i = 0; i < 4; i++)
				game.Run("wait 1", "press fireButton", "release fireButton");
			// Out of ammo: to the ammo box on the left, then into cover to refill.
			Xunit.Assert.Contains(Hint("find_refiller"), game.Output);
			Xunit.Assert.Contains("no control shown named moveRightButton", game.Run("press moveRightButton"));
			Xunit.Assert.Equal("leftAmmoIcon", Flashing);
			Xunit.Assert.Contains(Hint("refill_ammo"), game.Run("press moveLeftButton", "wait 2"));
			Xunit.Assert.Equal("coverButton", Flashing);
			game.Run("press coverButton");
			Until(game, Hint("first_kills_finish_off"));
			Xunit.Assert.Null(HUD_TutorialHandler.Instance.activeControl);
			ClearWave(game);
			Xunit.Assert.Contains(Hint("helicopter_incoming"), game.Output);
			// The helicopter's missile stuns the player, who can't die in the tutorial; hurt, the medkit comes first.
			Player.currentHealth = 30f;
			Until(game, Hint("boom"));
			Until(game, Hint("low_health"));
			Xunit.Assert.Contains(Hint("come_to_oneself"), game.Output);
			Xunit.Assert.Equal("medikit_01", Flashing);
			Xunit.Assert.Contains(Hint("switch_weapon"), game.Run("press medikit_01", "frames 1"));
			Xunit.Assert.Contains(Hint("second_kills"), game.Run("press weaponChangeButton", "wait 3"));
			Xunit.Assert.Contains("no control shown named scopeButton", game.Run("press scopeButton", "press fireButton", "release fireButton"));
			EnemyInstanceHelicopter helicopter = (EnemyInstanceHelicopter)Manager.ActiveEnemies.Find(e => e is EnemyInstanceHelicopter);
			Shoot(helicopter, "pilot_collider", 200f);
			string menu = Back(game);
			Xunit.Assert.Contains("[hud] title: " + TextManager.getString("mission_recap_title_complete"), menu);
			Xunit.Assert.Contains("_global.startTutorial", menu);
			Xunit.Assert.Contains("_root.addMission | location_0 | " + TextManager.getString("string_mission_desert_2"), menu);
			Xunit.Assert.True(Save.needToLoadSecondTutorialMission);
		}
	}

	[Fact]
	public void TheSecondTutorialMissionTeachesTheSniperScopeAndTheAirstrike()
	{
		using (Game game = Menu(1))
		{
			Play(game, "location_0 normal");
			Xunit.Assert.False(TutorialManager.gesturesEnabled);
			Player.SetWeaponID(1);
			Until(game, Hint("switch_scope"));
			Xunit.Assert.Equal("weaponChangeButton", Flashing);
			Xunit.Assert.Contains(Hint("zoom"), game.Run("press weaponChangeButton", "wait 3"));
			Xunit.Assert.Contains(Hint("snipers_kills"), game.Run("press scopeButton", "frames 1"));
			Xunit.Assert.Contains("no control shown named airstrike_02", game.Run("press airstrike_02"));
			Shoot(Manager.ActiveEnemies[0], "Bip01 Spine2", 100f);
			game.Run("frames 1");
			Xunit.Assert.Equal("airstrike_02", Flashing);
			game.Run("press airstrike_02", "frames 1");
			// The strike is on its way and the controls are free.
			Xunit.Assert.True(FakeStrike.IsActive);
			Xunit.Assert.Null(HUD_TutorialHandler.Instance.activeControl);
			Xunit.Assert.DoesNotContain("no control shown", game.Run("press coverButton", "press medikit_01"));
		}
	}

	[Fact]
	public void TheTutorialsBossWinPaysShowsTheRecapThenTheOutroAndTheNextChapter()
	{
		using (Game game = Menu(2))
		{
			int soft = Save.softCurrency, hard = Save.hardCurrency;
			Play(game, "location_0 normal");
			// When the enemies come, the gestures popup asks whether to keep gestures on.
			Until(game, "[hud] message: " + TextManager.getString("tutorial_gestures_message"));
			game.Run("tap buttonNo", "frames 1");
			Xunit.Assert.False(HUD_ControlsEventsHandling.m_gesturesEnabled);
			Xunit.Assert.True(TutorialManager.gesturesEnabled);
			// With the left sandbags blown up, a rebel at their node is in grenade range of the left position; a shot
			// alerts them. A grenade in flight: off to the right.
			GameObject.Find("soldiers_left_sandbags").SendMessage("onHit", HitParametersObject.create(40f, false, WeaponParameters.WeaponType.SniperRifle));
			game.Run("press moveLeftButton", "wait 2", "press fireButton", "release fireButton");
			Until(game, Hint("grenade_launched"));
			Xunit.Assert.Equal("rightAmmoIcon", Flashing);
			game.Run("press moveRightButton", "wait 2");
			Xunit.Assert.Null(HUD_TutorialHandler.Instance.activeControl);
			// wave_1's three rebels, then the boss with two more: killing the boss wins.
			ClearWave(game);
			Predicate<EnemyInstance> boss = e => e.GetEnemyType().ThreatStatus == EnemyTypeData.ThreatStatusType.Boss;
			Until(game, () => Manager.ActiveEnemies.Exists(boss));
			Shoot(Manager.ActiveEnemies.Find(boss), "Bip01 Spine2", 200f);
			game.Run("frames 1");
			Xunit.Assert.Equal(GameplayManager.Status.Win, GameplayManager.m_Instance.status);
			// The mission's 500 and 5 gold, 10 a rebel, 200 for the boss.
			Xunit.Assert.Equal(soft + 500 + 3 * 10 + 200, Save.softCurrency);
			Xunit.Assert.Equal(hard + 5, Save.hardCurrency);
			Xunit.Assert.Equal(3, Save.GetLocationCurrentMissionIndex("location_0", MissionData.Type.Base));
			Xunit.Assert.Contains("FC_ACHIEVEMENT_EARNED st1 " + TextManager.getString("ach_boss_1_name"), game.Output);
			string menu = Back(game);
			Xunit.Assert.Contains("[hud] recap_right: 4\n", menu.Replace("\r", ""));
			Xunit.Assert.Contains("_root.showMissionOutro | location_0 | " + TextManager.getString("string_mission_desert_3") + " | "
				+ TextManager.getString("mission_desert_3_outro"), menu);
			Xunit.Assert.Contains("[sound] desert_3_outro", menu);
			Xunit.Assert.DoesNotContain("showNextChapter", menu);
			// Closing the outro: the next chapter and its weapon.
			Xunit.Assert.Contains("_root.showNextChapter | weapon_grenade_launcher_01", game.Run("flash mission_outro_closed"));
			Xunit.Assert.Equal(2, Save.currentChapter.number);
		}
	}

	[Fact]
	public void AFailedMissionPaysNothingKeepsTheMissionAndTheRecapSaysWhy()
	{
		using (Game game = Menu(3))
		{
			Play(game, "location_0 normal");
			Xunit.Assert.False(TutorialManager.enabled);
			int soft = Save.softCurrency;
			Player.currentHealth = 0f;
			string menu = Back(game);
			Xunit.Assert.Contains("[hud] recap_reason: " + TextManager.getString("recap_fail_reason_killed"), menu);
			Xunit.Assert.Contains("Mission_2_Failure", game.Output);
			Xunit.Assert.Equal(soft, Save.softCurrency);
			Xunit.Assert.Equal(3, Save.GetLocationCurrentMissionIndex("location_0", MissionData.Type.Base));
			Xunit.Assert.DoesNotContain("showMissionOutro", menu);
		}
	}

	[Fact]
	public void TheTimerWinsOrLosesByItsCondition()
	{
		using (Game game = Menu(3))
		{
			// The city's second mission is won by holding out for 90 s; the desert's elite mission is lost after 180 s.
			int timed = GameStatistics.getValue("timer_missions_completed");
			Save.IncreaseLocationCurrentMissionIndex("location_1", MissionData.Type.Base);
			Play(game, "location_1 normal");
			game.Run("wait 90");
			Xunit.Assert.Equal(GameplayManager.Status.Win, GameplayManager.m_Instance.status);
			Xunit.Assert.Equal(timed + 1, GameStatistics.getValue("timer_missions_completed"));
			Back(game);
			Play(game, "location_0 elite");
			game.Run("wait 180");
			Xunit.Assert.Contains("[hud] recap_reason: " + TextManager.getString("recap_fail_reason_time_out"), Back(game));
		}
	}

	[Fact]
	public void AWonEliteMissionPaysAndLeavesTheLocationsMissionAsItWas()
	{
		using (Game game = Menu(3))
		{
			int hard = Save.hardCurrency;
			Play(game, "location_0 elite");
			game.Run(Pause, Debug, "frames 1", Win);
			string map = Back(game);
			Xunit.Assert.Equal(hard + 5, Save.hardCurrency);
			Xunit.Assert.Equal(3, Save.GetLocationCurrentMissionIndex("location_0", MissionData.Type.Base));
			Xunit.Assert.Contains("_root.addMission | location_0 | " + TextManager.getString("string_mission_desert_4"), map);
			Xunit.Assert.DoesNotContain("_root.addMission | location_0 | " + TextManager.getString("string_mission_desert_elite"), map);
		}
	}

	[Fact]
	public void AMissionStartedWhileTheRecapWaitsForItsTapIsNotPaused()
	{
		using (Game game = Menu(3))
		{
			Play(game, "location_0 normal");
			int from = game.Output.Length;
			game.Run(Pause, Debug, "frames 1", Win);
			Until(game, "[scene] menu", from);
			game.Run("flash get_locations");
			Play(game, "location_0 normal");
			Xunit.Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void AnArcadeRunKeepsItsScoreAtTheCheckpointAndRecordsTheHighscoreWhenLost()
	{
		using (Game game = Menu(3))
		{
			Xunit.Assert.Contains("_global.runDialog | mc_dialog_arcade_location_select", game.Run("flash arcade_mission_pressed"));
			Xunit.Assert.Contains("_root.showMission | location_0 | " + TextManager.getString("string_arcade_desert1"),
				game.Run("flash arcade_location_selected location_0"));
			Play(game, "location_0 arcade");
			SessionData.instance.incScores(100);
			game.Run(Pause, Debug, "frames 1", Win, "wait 1");
			// The checkpoint popup holds the game until it is closed.
			Xunit.Assert.NotNull(GameObject.Find("popupArcadeCheckpoint(Clone)"));
			Xunit.Assert.Equal(0f, Time.timeScale);
			game.Run("tap buttonOk");
			Xunit.Assert.Contains("[hud] arcade_recap_right: 0\n0\n0\n0:00\n0\n100", Back(game).Replace("\r", ""));

			Xunit.Assert.Contains("mc_dialog_arcade_resume", game.Run("flash arcade_mission_pressed"));
			Xunit.Assert.Contains(TextManager.getString("string_arcade_desert") + "2", game.Run("flash action_mode_resume_selected"));
			Play(game, "location_0 arcade");
			Xunit.Assert.Equal(100, SessionData.instance.scores);
			SessionData.instance.incScores(50);
			Player.currentHealth = 0f;
			string menu = Back(game);
			Xunit.Assert.Contains("_root.gotoAndStop | arcade_recap", menu);
			Xunit.Assert.Contains("_global.setLeaderboard | -1 | " + TextManager.getString("leaderboard_android") + "150", menu);
			Xunit.Assert.Equal(150, GameStatistics.getValue("arcade_scores_location_0"));
			// The lost run starts over; all locations can be bought open.
			Xunit.Assert.Contains("mc_dialog_arcade_location_select", game.Run("flash arcade_mission_pressed"));
			int hard = Save.hardCurrency;
			game.Run("flash unlock_all_locations");
			Xunit.Assert.True(Save.arcadeUnlockAllLevels);
			Xunit.Assert.Equal(hard - 50, Save.hardCurrency);
		}
	}

	[Fact]
	public void AnArcadeWinAddsItsHeadshotsInARowAndNotItsMultikill()
	{
		using (Game game = Menu(3))
		{
			Play(game, "location_0 arcade");
			// Three soldiers shot in the body at once: a multikill, and no headshot.
			Until(game, () => Manager.ActiveEnemies.Count == 3);
			foreach (EnemyInstance soldier in Manager.ActiveEnemies.ToArray())
				Shoot(soldier, "Bip01 Spine2", 200f);
			game.Run(Pause, Debug, "frames 1", Win, "wait 1");
			Xunit.Assert.True(Save.getArcadeStatsForLocation("location_0", "maximum_multikill") > 0);
			Xunit.Assert.Equal(0, Save.getArcadeStatsForLocation("location_0", "headshots_in_a_row"));
		}
	}

	[Fact]
	public void TheLastCheckpointsWinEndsTheRunAndARestartStartsOver()
	{
		using (Game game = Menu(3, 1))
		{
			Play(game, "location_0 arcade");
			SessionData.instance.incScores(70);
			string won = game.Run(Pause, Debug, "frames 1", Win, "wait 1");
			Xunit.Assert.Contains("[hud] messageVeryHigh: " + TextManager.getString("arcade_you_win"), won);
			Xunit.Assert.Null(GameObject.Find("popupArcadeCheckpoint(Clone)"));
			Xunit.Assert.Equal(1, GameStatistics.getValue("complete_arcade_location_0"));
			Xunit.Assert.Equal(70, GameStatistics.getValue("arcade_scores_location_0"));
			Xunit.Assert.Equal(0, Save.GetLocationCurrentMissionIndex("location_0", MissionData.Type.Arcade));
			Xunit.Assert.Contains("_root.gotoAndStop | arcade_recap", Back(game));

			// A run at its second checkpoint, restarted from the resume dialog's message box.
			Save.IncreaseLocationCurrentMissionIndex("location_0", MissionData.Type.Arcade);
			Save.SetArcadeScores("location_0", 40);
			Xunit.Assert.Contains("mc_dialog_arcade_resume", game.Run("flash arcade_mission_pressed"));
			string restart = game.Run("flash message_box_button_pressed 1 action_mode_restart_selected");
			Xunit.Assert.Contains("mc_dialog_arcade_location_select", restart);
			Xunit.Assert.Equal(0, Save.GetLocationCurrentMissionIndex("location_0", MissionData.Type.Arcade));
			Xunit.Assert.Equal(0, Save.GetArcadeScores("location_0"));
		}
	}
}
