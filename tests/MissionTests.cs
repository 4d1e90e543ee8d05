using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a mission: from the start into the level scene with its HUD, the HUD controls,
/// and the combat rules of the weapons and the player. The level (player/Levels.cs): the player starts at the
/// middle position, 30 m from the target; two barrels stand 4.5 m before the left position.
/// </summary>
public class MissionTests
{
	// A fresh save goes from the start into the first mission; change may edit the save before the level starts.
	static Game Mission(Action change = null)
	{
		Game game = new Game().Start();
		Until(game, "[scene] loading_scene");
		if (change != null)
			change();
		Until(game, "[scene] hud2_scene");
		game.Run("frames 2", "touch 480 320");
		// It is the tutorial's first mission: the debug menu's skip frees the controls the tutorial locks.
		game.Run("press pauseButton", "tap buttonDebug", "frames 1", "tap buttonSkipTutorial", "frames 1");
		return game;
	}

	static void Until(Game game, string line)
	{
		for (int i = 0; i < 1000 && !game.Output.Contains(line); i++)
			game.Run("frames 1");
		Xunit.Assert.Contains(line, game.Output);
	}

	static Explosive Target(string name) { return GameObject.Find(name).GetComponent<Explosive>(); }

	static PlayerBehaviour Player { get { return PlayerBehaviour.m_Instance; } }

	const string Shot = "press fireButton", Release = "release fireButton";

	[Fact]
	public void TheFireButtonShootsTheTargetAhead()
	{
		using (Game game = Mission())
		{
			Xunit.Assert.NotNull(HUD_ControlsEventsHandling.Instance);
			string shot = game.Run(Shot, Release);
			Xunit.Assert.Contains("[hud] ammoCounter: 4", shot);
			// The sniper rifle's damage1 of the settings, within its first effective range.
			Xunit.Assert.Equal(60f, Target("target").lastDamage);
			Xunit.Assert.Equal(40f, Target("target").m_health);
		}
	}

	[Fact]
	public void TheMenuStartsTheLocationsMissionWithItsHud()
	{
		using (Game game = Game.Menu())
		{
			string start = game.Run("flash play_location_mission location_0 normal", "wait 0.5", "touch 480 320");
			Xunit.Assert.Contains("[scene] level_desert", start);
			Xunit.Assert.Contains("[scene] hud2_scene", start);
			// The location's fourth mission starts at the left position, before the barrels.
			Xunit.Assert.Same(Config.instance.allLocationData[0].missions[3], SessionData.instance.missionData);
			Xunit.Assert.Equal(0, PlayerEngineBehaviour.Instance.CurrentPositionID);
			game.Run(Shot, Release, "wait 1");
			Xunit.Assert.Null(GameObject.Find("barrel"));
			Xunit.Assert.True(Player.armorPercent < 100);
		}
	}

	[Fact]
	public void DamageFallsBetweenTheEffectiveRanges()
	{
		using (Game game = Mission())
		{
			// The sniper rifle: 60 up to 100 m, 5 past 200 m, between them by the squared distance.
			Target("target").transform.position = new Vector3(0.6f, 1.6f, 150f);
			game.Run(Shot, Release);
			// The ray starts at the camera's near plane, 1.2 m behind the position; it meets the target's face.
			float distance = 150f - 0.5f + 1.2f, a = (distance * distance - 100f * 100f) / (200f * 200f - 100f * 100f);
			Xunit.Assert.InRange(Target("target").lastDamage, 60f + (5f - 60f) * a - 0.05f, 60f + (5f - 60f) * a + 0.05f);
		}
	}

	[Fact]
	public void ACritMultipliesTheDamage()
	{
		using (Game game = Mission())
		{
			Target("target").m_health = 1000f;
			GameplayManager.m_Instance.setCritsMinProb(1f);
			game.Run(Shot, Release, "wait 0.2", Shot, Release);
			Xunit.Assert.Equal(120f, Target("target").lastDamage);
		}
	}

	[Fact]
	public void CoverHalvesTheDamage()
	{
		using (Game game = Mission())
		{
			game.Run("press coverButton", "wait 1.5");
			Xunit.Assert.True(Player.IsInCover());
			Player.onHit(HitParametersObject.create(20f, false, WeaponParameters.WeaponType.Gun));
			// 10 of the armour's 50.
			Xunit.Assert.Equal(80, Player.armorPercent);
		}
	}

	[Fact]
	public void TheArmourTakesTheDamageFirst()
	{
		using (Game game = Mission())
		{
			Player.onHit(HitParametersObject.create(60f, false, WeaponParameters.WeaponType.Gun));
			string hud = game.Run("frames 1");
			Xunit.Assert.Contains("[hud] armor_text: 0", hud);
			Xunit.Assert.Contains("[hud] hp_text: 90", hud);
		}
	}

	[Fact]
	public void AReloadFillsTheClipFromTheReserveAfterTheReloadTime()
	{
		using (Game game = Mission())
		{
			// The sniper rifle: a clip of 5 and 30 bullets in all; two shots leave 3 in the clip and 25 more.
			Xunit.Assert.Contains("[hud] ammoCounter: 3", game.Run(Shot, Release, "wait 0.2", Shot, Release));
			Xunit.Assert.DoesNotContain("ammoCounter: 5", game.Run("press reloadButton", "wait 2.3"));
			string reloaded = game.Run("wait 0.3");
			Xunit.Assert.Contains("[hud] ammoCounter: 5", reloaded);
			Xunit.Assert.Contains("[hud] clipCounter: 23", reloaded);
		}
	}

	[Fact]
	public void ScopeCoverWeaponAndPositionFollowTheControls()
	{
		using (Game game = Mission())
		{
			HUD_ControlsEventsHandling hud = HUD_ControlsEventsHandling.Instance;
			game.Run("press scopeButton", "frames 1");
			Xunit.Assert.True(Player.InScope);
			Xunit.Assert.True(hud.transform.Find("crosshair_scope(Clone)/scopePart").renderer.enabled);
			Xunit.Assert.Equal(1, hud.transform.Find("scopeButton").GetComponent<UIStateToggleBtn>().StateNum);
			game.Run("press scopeButton", "press coverButton", "wait 1.5");
			Xunit.Assert.False(Player.InScope);
			Xunit.Assert.True(Player.IsInCover());
			Xunit.Assert.Equal(1, hud.transform.Find("coverButton").GetComponent<UIStateToggleBtn>().StateNum);
			game.Run("press coverButton", "wait 1.5");
			Xunit.Assert.False(Player.IsInCover());
			Xunit.Assert.Contains("[hud] ammoCounter: 30", game.Run("press weaponChangeButton", "wait 2.5"));
			Xunit.Assert.Equal(1, Player.currentWeaponID);
			Xunit.Assert.Contains("[log] normal_run_right", game.Run("press moveRightButton", "wait 2"));
			Xunit.Assert.Equal(2, PlayerEngineBehaviour.Instance.CurrentPositionID);
			Xunit.Assert.Equal(new Vector3(6, 0, 0), Player.transform.position);
		}
	}

	[Fact]
	public void ALauncherGrenadeDamagesWhatIsInTheBlast()
	{
		using (Game game = Mission(() =>
		{
			SaveManager.inventory.AddItem("weapon_grenade_launcher_01", 1);
			SaveManager.backpack.EquipWeapon("weapon_grenade_launcher_01", 0);
		}))
		{
			// The grenade falls on the crate 9 m ahead (health 50); its blast of 80 blows it up.
			Xunit.Assert.Equal(WeaponParameters.WeaponType.Launcher, Player.getCurrentWeapon().getCurrentParams.m_weaponType);
			game.Run(Shot, Release, "wait 1");
			Xunit.Assert.Null(GameObject.Find("crate"));
			Xunit.Assert.Equal(100f, Player.currentHealth);
		}
	}

	[Fact]
	public void ALauncherShowsItsPathOnlyWhileShooting()
	{
		using (Game game = Mission(() =>
		{
			SaveManager.inventory.AddItem("weapon_grenade_launcher_01", 1);
			SaveManager.backpack.EquipWeapon("weapon_grenade_launcher_01", 0);
		}))
		{
			Renderer path = GameObject.Find("lineRendererObject").renderer;
			game.Run("frames 2");
			Xunit.Assert.False(path.enabled);
			game.Run(Shot, "frames 1");
			Xunit.Assert.True(path.enabled);
		}
	}

	[Fact]
	public void ACameraShakeEndsOnThePoseBeforeIt()
	{
		using (Game game = Mission())
		{
			// A shaker on the camera, which a designer tilted down: a blast far ahead shakes it.
			Transform camera = Camera.main.transform;
			camera.gameObject.AddComponent<CameraShaker>();
			Quaternion tilt = Quaternion.Euler(10f, 0f, 0f);
			camera.localRotation = tilt;
			UnityEngine.Object.Instantiate(Assets.Explosion, new Vector3(0f, 1f, 60f), Quaternion.identity);
			game.Run("frames 2");
			Xunit.Assert.NotEqual(tilt, camera.localRotation);
			game.Run("wait 1");
			Xunit.Assert.Equal(tilt, camera.localRotation);
		}
	}

	[Fact]
	public void TheHudSceneWithoutAPlayerUpdatesWithoutErrors()
	{
		using (Game game = new Game())
		{
			Assets.Register();
			Xunit.Assert.NotNull(Config.instance);
			Xunit.Assert.DoesNotContain("[exception]", game.Start("hud2_scene").Run("frames 3"));
		}
	}

	[Fact]
	public void BlastsInRangeHurtThePlayerAndZeroHealthFailsTheMission()
	{
		using (Game game = Mission(() => SaveManager.backpack.armor.Quantity = 0))
		{
			game.Run("press moveLeftButton", "wait 2");
			Player.currentHealth = 40f;
			// The barrel blows up (30, less 10 for the second barrel it blows up, plus 2), then the second one (30).
			string blasts = game.Run(Shot, Release, "wait 1");
			Xunit.Assert.Contains("[hud] hp_text: 18", blasts);
			Xunit.Assert.True(Player.Dead);
			Xunit.Assert.Equal(GameplayManager.Status.Fail, GameplayManager.m_Instance.status);
		}
	}
}
