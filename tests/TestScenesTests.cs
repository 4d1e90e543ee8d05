/*
 * Drives the debug and test scenes through click, touch and flash commands and reads the buttons,
 * labels and scene lines they print. Several tests start a named scene directly with Game.Start
 * instead of going through the menu. Others change the save, call Engine.Reset, and check what
 * persisted. Button turns a printed button line into the exact text the click command takes, which
 * numbered and prefixed labels need.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The debug and test scenes: the menu's debug button opens main_test_scene, whose cheats change the save and
/// whose buttons open the other test scenes; the scenes' own buttons, lists and taps.
/// </summary>
public class TestScenesTests
{
	// The printed button whose label contains text, as the click command takes it.
	static string Button(string printed, string text)
	{
		// Substring(9) drops the nine characters of "[button] ". First throws if no button line
		// contains the text.
		return printed.Split('\n').First(l => l.StartsWith("[button] ") && l.Contains(text)).Substring(9).Trim();
	}

	[Fact]
	public void TheDebugButtonOpensCheatsThatChangeTheSave()
	{
		using (Game game = Game.Menu())
		{
			int soft = SaveManager.instance.softCurrency, hard = SaveManager.instance.hardCurrency;
			Xunit.Assert.Contains("[scene] main_test_scene", game.Run("flash debug_button"));
			// The two Add buttons add 10000 cash and 1000 gold; the labels are read after 4 s.
			string shown = game.Run("click Add 10000", "click Add 1000", "wait 4");
			Xunit.Assert.Contains("[label] SC: " + (soft + 10000), shown);
			Xunit.Assert.Contains("[label] HC: " + (hard + 1000), shown);
			// Both survive a restart: the soft currency in the save file, the hard one in the wallet.
			Engine.Reset();
			Xunit.Assert.Equal(soft + 10000, SaveManager.instance.softCurrency);
			Xunit.Assert.Equal(hard + 1000, SaveManager.instance.hardCurrency);
		}
	}

	[Fact]
	public void ClearSaveStartsOverAtTheTutorial()
	{
		using (Game game = Game.Menu())
		{
			// Clearing the save drops the 10000 just added back to the initial reward's cash. It
			// then loads the first tutorial mission, as a fresh save does.
			string cleared = game.Run("flash debug_button", "click Add 10000", "click Clear save");
			Xunit.Assert.Equal(Config.instance.GetInitialReward().soft, SaveManager.instance.softCurrency);
			Xunit.Assert.Contains("[scene] loading_scene", cleared);
			Xunit.Assert.Same(Config.instance.allLocationData[0].missions[0], SessionData.instance.missionData);
		}
	}

	[Fact]
	public void NextLevelMovesEveryLocationPastTheChapterAndOpensTheMenu()
	{
		using (Game game = new Game().Start("main_test_scene"))
		{
			// The chapter is read before the click. Afterwards every location's current mission
			// must lie in a later chapter, and a failure names the location_id.
			int chapter = SaveManager.instance.currentChapter.number;
			game.Run("click Next Level");
			foreach (LocationData location in Config.instance.allLocationData)
				Xunit.Assert.True(location.currentMission.chapter_index > chapter, location.location_id);
			Xunit.Assert.Equal("menu", SessionData.instance.SceneToLoad);
			Xunit.Assert.Contains("[scene] menu", game.Run("wait 1"));
		}
	}

	[Fact]
	public void SceneButtonsOpenTheirScenesAndCloseComesBack()
	{
		using (Game game = new Game().Start("main_test_scene"))
		{
			// Each pair is a button label and the scene it opens. CLOSE is searched in the opening
			// output plus one more frame, since it may print only after a frame. After the loop,
			// CLOSE on main_test_scene itself leads to loading_scene.
			foreach (string[] jump in new[] { new[] { "ARCADE MODE", "arcade_test_scene" }, new[] { "ALL MISSIONS", "mission_test_scene" },
				new[] { "WEAPONS", "weapons_test_scene" }, new[] { "FACEBOOK", "facebook_test_sandbox" }, new[] { "DLC STATUS", "dlc_test_scene" },
				new[] { "SNTP TEST", "sntp_test_scene" }, new[] { "IAP TEST", "iap_test_scene" } })
			{
				string opened = game.Run("click " + jump[0]);
				Xunit.Assert.Contains("[scene] " + jump[1], opened);
				Xunit.Assert.Contains("[button] CLOSE", opened + game.Run("frames 1"));
				Xunit.Assert.Contains("[scene] main_test_scene", game.Run("click CLOSE"));
			}
			Xunit.Assert.Contains("[scene] loading_scene", game.Run("click CLOSE"));
		}
	}

	[Fact]
	public void TheMissionListMarksAndRunsMissions()
	{
		using (Game game = new Game().Start("mission_test_scene"))
		{
			LocationData location = Config.instance.allLocationData[0];
			string list = game.Output;
			// Normal missions are numbered from 0, with the current one marked CURRENT> and the
			// boss marked BOSS!>.
			Xunit.Assert.Contains("[button] 0: CURRENT> " + location.missions[0].title, list);
			MissionData boss = location.missions.First(m => m.isBossMission);
			Xunit.Assert.Contains(location.missions.IndexOf(boss) + ": BOSS!> " + boss.title, list);
			// The arcade missions follow the normal ones, numbered on.
			Xunit.Assert.Contains(location.missions.Count + ": " + location.arcadeMissions[0].title, list);
			// Button returns the full label with its number prefix. Clicking it makes that arcade
			// mission the session's mission and starts loading.
			game.Run("click " + Button(list, location.arcadeMissions[0].title), "frames 1");
			Xunit.Assert.Same(location.arcadeMissions[0], SessionData.instance.missionData);
			Xunit.Assert.Contains("[scene] loading_scene", game.Output);
		}
	}

	[Fact]
	public void TheArcadeListShowsTheSavedCheckpointOnly()
	{
		using (Game game = new Game())
		{
			Assets.Register();
			LocationData first = Config.instance.allLocationData[0];
			// The first location's arcade index is advanced once and saved before the reset. The
			// freshly started scene must then list arcadeMissions[1] and not arcadeMissions[0].
			SaveManager.instance.IncreaseLocationCurrentMissionIndex(first.location_id, MissionData.Type.Arcade);
			SaveManager.instance.Save();
			Engine.Reset();
			game.Start("arcade_test_scene");
			string list = game.Output;
			Xunit.Assert.Contains("[button] location " + first.location_id + " miss: " + first.arcadeMissions[1].title, list);
			Xunit.Assert.DoesNotContain(first.arcadeMissions[0].title, list);
		}
	}

	[Fact]
	public void TestAllMissionsRunsEachNormalMissionThenComesBack()
	{
		using (Game game = new Game().Start("main_test_scene"))
		{
			string run = game.Run("click TEST ALL MISSIONS");
			// Waits up to 100 s, one second at a time, for the return to main_test_scene,
			// appending each output so the loads can be counted.
			for (int i = 0; i < 100 && !run.Contains("[scene] main_test_scene"); i++)
				run += game.Run("wait 1");
			int missions = Config.instance.allLocationData.Sum(l => l.missions.Count);
			// Splitting on the scene line gives one more piece than there are matches, so Length -
			// 1 counts the loads. It must equal the number of normal missions over all locations.
			Xunit.Assert.Equal(missions, run.Split("[scene] loading_scene").Length - 1);
			Xunit.Assert.Contains("[scene] main_test_scene", run);
			Xunit.Assert.False(SessionData.instance.MissionsTestBehaviour);
		}
	}

	[Fact]
	public void TheWeaponListShowsTheChosenWeaponUntilATouch()
	{
		// WeaponID is static, so it is cleared before the scene starts; otherwise a value left by
		// an earlier run would decide what the scene shows.
		Weapon_Test_script.WeaponID = null;
		using (Game game = new Game().Start("weapon_test_scene"))
		{
			// With no weapon chosen the weapon scene goes straight to the list.
			Xunit.Assert.Contains("[scene] weapons_test_scene", game.Output);
			Xunit.Assert.Contains("[scene] weapon_test_scene", game.Run("click weapon_shotgun_01", "frames 1"));
			// The weapon found must be the shotgun the click chose; a touch then returns to the
			// list.
			WeaponBehaviour weapon = (WeaponBehaviour)UnityEngine.Object.FindObjectOfType(typeof(WeaponBehaviour));
			Xunit.Assert.Equal("weapon_shotgun_01", weapon.m_weaponItemID);
			Xunit.Assert.Contains("[scene] weapons_test_scene", game.Run("touch 10 10"));
		}
	}

	[Fact]
	public void TheScaleformTestScenesAnswerTheirMovies()
	{
		using (Game game = new Game().Start("scaleform_test_scene"))
		{
			Xunit.Assert.Contains("[scene] main_test_scene", game.Run("flash debug_menu"));
		}
		using (Game game = new Game().Start("menu_test_scene"))
		{
			MenuTest test = (MenuTest)UnityEngine.Object.FindObjectOfType(typeof(MenuTest));
			string weapons = game.Run("frames 1", "flash get_weapons");
			Xunit.Assert.Contains("_root.weaponsAdd | grenade_launcher | Grenade Launcher", weapons);
			// The model stays inactive through get_weapons and becomes active once get_stats is
			// answered.
			Xunit.Assert.False(test.m_model.active);
			Xunit.Assert.Contains("_root.setStats | Assault Rifle | 50 | 10 | 90 | 30", game.Run("flash get_stats shotgun"));
			Xunit.Assert.True(test.m_model.active);
		}
	}

	[Fact]
	public void TheAnimationTestersCycleTheirClipsOnATap()
	{
		foreach (string scene in new[] { "enemy_animation_test_scene", "player_animation_test_scene" })
			using (Game game = new Game().Start(scene))
			{
				game.Run("frames 1");
				// The enemy tester's Animation sits on its EnemyModelHuman. The player tester's
				// sits on the first child of PlayerAnimationTester.
				Animation animation = scene.StartsWith("enemy") ? ((EnemyModelHuman)UnityEngine.Object.FindObjectOfType(typeof(EnemyModelHuman))).ModelAnimation
					: GameObject.Find("PlayerAnimationTester").transform.GetChild(0).animation;
				AnimationClip[] clips = scene.StartsWith("enemy") ? ((EnemyAnimationTester)UnityEngine.Object.FindObjectOfType(typeof(EnemyAnimationTester))).m_animations
					: ((PlayerAnimationTester)UnityEngine.Object.FindObjectOfType(typeof(PlayerAnimationTester))).m_animations;
				// The loop runs to clips.Length inclusive so that the last check covers the wrap.
				// With 3 clips, the clips checked are 0, 1, 2, 0, with a tap after each check.
				for (int i = 0; i <= clips.Length; i++)
				{
					Xunit.Assert.True(animation.IsPlaying(clips[i % clips.Length].name), scene + " " + i);
					game.Run("touch 10 10");
				}
			}
	}

	[Fact]
	public void TheHallOfFameFigureHoldsTheRifleAndTurns()
	{
		using (Game game = new Game().Start("hall_of_fame_scene"))
		{
			game.Run("frames 1");
			Transform hand = GameObject.Find("dummy_assault_right_hand").transform;
			Xunit.Assert.Equal("weapon_assault_rifle_01", hand.GetChild(0).GetComponent<WeaponBehaviour>().m_weaponItemID);
			float from = GameObject.Find("PlayerHallOfFame").transform.eulerAngles.y;
			game.Run("wait 1");
			// Expects 36 degrees of turn in one second. Precision 1 compares both values rounded
			// to one decimal place.
			Xunit.Assert.Equal(36f, GameObject.Find("PlayerHallOfFame").transform.eulerAngles.y - from, 1);
		}
	}

	[Fact]
	public void TheEmptySceneLoadsTheKnownWeaponsAndReloads()
	{
		using (Game game = new Game().Start("test_empty_scene"))
		{
			string loaded = game.Run("frames 1", "click LOAD WEAPONS");
			// LOAD WEAPONS reports weapon_shotgun_03 as not found, yet two weapon objects load.
			// LOAD REBELS must add four enemy models without an exception, and UNLOAD ALL reloads
			// the scene with no weapons left.
			Xunit.Assert.Contains("Weapon object \"weapon_shotgun_03\" not found", loaded);
			Xunit.Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(WeaponBehaviour)).Length);
			Xunit.Assert.DoesNotContain("[exception]", game.Run("click LOAD REBELS"));
			Xunit.Assert.Equal(4, UnityEngine.Object.FindObjectsOfType(typeof(EnemyModelHuman)).Length);
			Xunit.Assert.Contains("[ads] playhaven game_launch", game.Run("click PLAYHAVEN"));
			Xunit.Assert.Contains("[scene] test_empty_scene", game.Run("click UNLOAD ALL"));
			Xunit.Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(WeaponBehaviour)));
		}
	}

	[Fact]
	public void TheQualityButtonsStepAndWrapAround()
	{
		using (Game game = new Game().Start("main_test_scene"))
		{
			AndroidQuality start = AndroidQualitySettings.Quality;
			game.Run("click +1");
			// One step up from High wraps to Low; any other value moves to the next. The -1 click
			// must return to the start, so from Low it wraps back to High.
			Xunit.Assert.Equal(start == AndroidQuality.High ? AndroidQuality.Low : start + 1, AndroidQualitySettings.Quality);
			game.Run("click -1");
			Xunit.Assert.Equal(start, AndroidQualitySettings.Quality);
		}
	}
}
