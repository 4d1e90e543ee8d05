using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>
/// Enemies and waves: the mission's waves from the level's enemy data (player/Enemies.cs,
/// Resources/Enemies), soldiers running to their fire nodes and shooting once alerted, the jeep, the tank and the
/// helicopter, kills counted once, waves passing and the last one winning. Shots reach an enemy as the player's
/// weapon sends them: onHit on the hit zone the ray or blast met.
/// </summary>
public class EnemiesTests
{
	static EnemiesManager Manager { get { return EnemiesManager.Instance; } }

	static PlayerBehaviour Player { get { return PlayerBehaviour.m_Instance; } }

	static void Until(Game game, Func<bool> done)
	{
		for (int i = 0; i < 3000 && !done(); i++)
			game.Run("frames 1");
		Xunit.Assert.True(done());
	}

	// A game past the tutorial in the mission the menu starts for the location and mode given, or in the mission given.
	static Game Mission(string location = "location_0 normal", Func<MissionData> mission = null)
	{
		Game game = Game.Menu();
		if (mission == null)
			game.Run("flash play_location_mission " + location);
		else
			SessionData.instance.RunLevel(mission(), false);
		Until(game, () => game.Output.Contains("[scene] hud2_scene"));
		game.Run("frames 2", "touch 480 320");
		return game;
	}

	// The hit zone under the enemy at the path of names (each found below the one before).
	static Transform Zone(Component enemy, params string[] path)
	{
		Transform at = enemy.transform;
		foreach (string name in path)
			at = Utils.FindTransform(at, name);
		return at;
	}

	// What the player's weapon does to the hit zone its ray met.
	static void Shoot(Transform zone, float damage, WeaponParameters.WeaponType weapon = WeaponParameters.WeaponType.SniperRifle)
	{
		zone.SendMessage("onHit", HitParametersObject.create(damage, false, weapon));
	}

	// A launcher grenade's blast (the player's explosion prefab) at a point.
	static void Blast(Vector3 at, float damage)
	{
		GameObject blast = (GameObject)UnityEngine.Object.Instantiate(Assets.Explosion, at, Quaternion.identity);
		blast.GetComponent<Explosion>().SetDamage(damage);
	}

	// Shoots every soldier of the wave in the body until the next wave begins.
	static void ClearWave(Game game)
	{
		int wave = Manager.CurrentWaveNumber;
		Until(game, () =>
		{
			foreach (EnemyInstance enemy in Manager.ActiveEnemies.ToArray())
				if (!enemy.IsDead())
					Shoot(Zone(enemy, "Bip01 Spine2"), 100f);
			game.Run("wait 0.5");
			return Manager.CurrentWaveNumber > wave;
		});
	}

	static T Enemy<T>(Game game) where T : EnemyInstance
	{
		Until(game, () => Manager.ActiveEnemies.Exists(e => e is T));
		return (T)Manager.ActiveEnemies.Find(e => e is T);
	}

	[Fact]
	public void TheMissionsWavesComeAndClearingTheLastOneWinsIt()
	{
		using (Game game = Mission())
		{
			// desert_4: wave_1 (three soldiers), wave_2, wave_jeep; the player moves to the right position.
			game.Run("press moveRightButton", "wait 2", "press moveRightButton");
			Until(game, () => Manager.ActiveEnemies.Count == 3
				&& Manager.ActiveEnemies.TrueForAll(e => e.GetCurrentNavigationNode() != null));
			foreach (EnemyInstance soldier in Manager.ActiveEnemies)
				Xunit.Assert.Equal(NavigationNode.NodeType.Fire, soldier.GetCurrentNavigationNode().m_nodeType);
			game.Run("wait 2");
			// They hold their fire until the player's first shot.
			Xunit.Assert.Equal(100, Player.armorPercent);
			game.Run("press fireButton", "release fireButton", "wait 3");
			Xunit.Assert.True(Player.armorPercent < 100);

			int kills = GameStatistics.getValue("kills");
			ClearWave(game);
			Xunit.Assert.Equal(1, SessionData.instance.waves_passed);
			Xunit.Assert.Equal(3, GameStatistics.getValue("kills") - kills);
			ClearWave(game);

			// The jeep drives its road and its gunner fires; its driver's death stops it, and blown up before the
			// delayed end it still counts once (driver, gunner, jeep).
			EnemyInstanceJeep jeep = Enemy<EnemyInstanceJeep>(game);
			float x = jeep.transform.position.x;
			Player.currentHealth = 100f;
			int armor = Player.armorPercent;
			game.Run("wait 9");
			Xunit.Assert.True(jeep.transform.position.x > x + 20f);
			Xunit.Assert.True(Player.armorPercent < armor);
			kills = GameStatistics.getValue("kills");
			Shoot(Zone(jeep, "jeep_driver", "Bip01 Head"), 10f);
			game.Run("wait 1");
			x = jeep.transform.position.x;
			game.Run("wait 1");
			Xunit.Assert.Equal(x, jeep.transform.position.x);
			Shoot(Zone(jeep, "engine_collider"), 60f);
			Shoot(Zone(jeep, "engine_collider"), 60f);
			string end = game.Run("wait 7");
			Xunit.Assert.Equal(3, GameStatistics.getValue("kills") - kills);
			Xunit.Assert.Equal(1, SessionData.instance.kill_jeep);
			Xunit.Assert.Equal(3, SessionData.instance.waves_passed);
			Xunit.Assert.Contains("[hud] messageVeryHigh: Mission complete", end);
		}
	}

	[Fact]
	public void TheHelicopterAndTheTankComeFireAndOnlyBlastsHurtTheirBodies()
	{
		// The second desert arcade mission: wave_2, wave_heli, wave_tank.
		using (Game game = Mission(mission: () => Config.instance.allLocationData[0].arcadeMissions[1]))
		{
			ClearWave(game);
			EnemyInstanceHelicopter helicopter = Enemy<EnemyInstanceHelicopter>(game);
			EnemyBehaviourHelicopter heli = helicopter.GetComponent<EnemyBehaviourHelicopter>();
			float z = helicopter.transform.position.z;
			game.Run("wait 6");
			Xunit.Assert.True(helicopter.transform.position.z < z - 50f);
			// Its body takes only blasts, its cabin any weapon.
			Shoot(Zone(helicopter, "heli_collider"), 60f);
			Xunit.Assert.Equal(1f, heli.GetHealthPercentage());
			Shoot(Zone(helicopter, "pilot_collider"), 20f);
			Xunit.Assert.Equal(0.8f, heli.GetHealthPercentage());
			Player.currentHealth = 100f;
			int armor = Player.armorPercent;
			Xunit.Assert.Contains("[hud] messageHigh: Missile incoming!", game.Run("wait 8"));
			Xunit.Assert.True(Player.armorPercent < armor);
			int kills = GameStatistics.getValue("kills");
			Blast(Zone(helicopter, "pilot_collider").position + new Vector3(0, 0, 0.4f), 100f);
			game.Run("wait 5");
			Xunit.Assert.Equal(1, GameStatistics.getValue("kills") - kills);
			Xunit.Assert.Equal(1, SessionData.instance.kill_heli);
			Xunit.Assert.Equal(2, Manager.CurrentWaveNumber);

			// The tank arrives, turns its gun and fires rockets; only blasts hurt it.
			EnemyInstanceTank tank = Enemy<EnemyInstanceTank>(game);
			EnemyBehaviourTank tankBehaviour = tank.GetComponent<EnemyBehaviourTank>();
			Transform hull = Zone(tank, "tank_collider");
			Vector3 from = hull.position;
			Player.currentHealth = 100f;
			armor = Player.armorPercent;
			game.Run("wait 12");
			Xunit.Assert.True((hull.position - from).magnitude > 30f);
			// It stops within a launcher grenade's reach (20 m/s, at most 30 degrees up: about 36 m).
			Xunit.Assert.True((hull.position - Player.transform.position).magnitude < 36f);
			Xunit.Assert.True(Player.armorPercent < armor);
			Shoot(hull, 60f);
			Shoot(Zone(tank, "tank_tower_collider"), 60f, WeaponParameters.WeaponType.Gun);
			Shoot(hull, 60f, WeaponParameters.WeaponType.Shotgun);
			Xunit.Assert.Equal(1f, tankBehaviour.GetHealthPercentage());
			kills = GameStatistics.getValue("kills");
			// A launcher grenade's blast (80) meets both its hit boxes: 160 of its 200; the second one kills it.
			Blast(hull.position + new Vector3(0, 0.8f, 0), 80f);
			game.Run("wait 1");
			Xunit.Assert.Equal(0.2f, tankBehaviour.GetHealthPercentage(), 3);
			Blast(hull.position + new Vector3(0, 0.8f, 0), 80f);
			game.Run("wait 2");
			Xunit.Assert.Equal(1, GameStatistics.getValue("kills") - kills);
			Xunit.Assert.Equal(1, SessionData.instance.kill_jeep);
			Xunit.Assert.Equal(GameplayManager.Status.Win, GameplayManager.m_Instance.status);
		}
	}

	[Fact]
	public void ASoldierTakesTheFarthestSpawnAndTheNearestFreeFireNodeOfItsDistance()
	{
		using (Game game = Mission())
		{
			// Before the first wave: soldiers of the rebel type (medium distance) on the left path; the player
			// stands at the left position (-6, 0, 0).
			NavigationPath path = GameObject.Find("soldiers_left").GetComponent<NavigationPath>();
			Func<float, float, NavigationNode> node = (x, z) => path.Nodes.Find(n => n.transform.position == new Vector3(x, 0, z));
			EnemyTypeData rebel = (EnemyTypeData)Resources.Load("Enemy/Type/rebel", typeof(EnemyTypeData));
			Func<EnemyInstanceHuman> place = () =>
			{
				EnemyInstanceHuman soldier = rebel.Create(Manager).GetComponent<EnemyInstanceHuman>();
				soldier.Set(rebel, path);
				return soldier.TryToPlace() ? soldier : null;
			};
			EnemyInstanceHuman first = place();
			Xunit.Assert.True(node(-24, 62).IsOccupied() && node(-11, 28).IsOccupied());
			Xunit.Assert.NotNull(place());
			Xunit.Assert.True(node(-30, 50).IsOccupied() && node(-15, 30).IsOccupied());
			// No free medium node is left (the far and close ones are not its distance).
			Xunit.Assert.Null(place());
			Xunit.Assert.False(node(-16, 42).IsOccupied() || node(-9, 16).IsOccupied());
			first.OnDead();
			Xunit.Assert.False(node(-24, 62).IsOccupied() || node(-11, 28).IsOccupied());
			Xunit.Assert.NotNull(place());
			Xunit.Assert.True(node(-24, 62).IsOccupied() && node(-11, 28).IsOccupied());
		}
	}

	// Waits for a soldier standing on a node that at accepts, kills it and waits until it is gone; returns the node.
	static NavigationNode KillAt(Game game, Func<EnemyInstance, NavigationNode, bool> at)
	{
		EnemyInstance soldier = null;
		Until(game, () => (soldier = Manager.ActiveEnemies.Find(e => !e.IsDead() && e.GetCurrentNavigationNode() != null
			&& at(e, e.GetCurrentNavigationNode()))) != null);
		NavigationNode node = soldier.GetCurrentNavigationNode();
		Shoot(Zone(soldier, "Bip01 Spine2"), 100f);
		Until(game, () => !Manager.ActiveEnemies.Contains(soldier));
		return node;
	}

	[Fact]
	public void ADeadSoldierLeavesFreeTheFireNodeItStoodOn()
	{
		using (Game game = Mission())
		{
			// wave_1: three rebels on two paths, so one of them moves to its path's other medium node after 12 s.
			Dictionary<EnemyInstance, NavigationNode> reached = new Dictionary<EnemyInstance, NavigationNode>();
			Xunit.Assert.False(KillAt(game, (e, n) => !reached.TryAdd(e, n) && reached[e] != n).IsOccupied());
			// wave_2: rebels that fire from each fire node they pass (the far one on the way to a medium one).
			((XmlElement)Manager.GetDataXmlNode("rebel")).SetAttribute("shoot_during_pass", "yes");
			ClearWave(game);
			Xunit.Assert.False(KillAt(game, (e, n) => e.GetEnemyType().name == "rebel"
				&& n.m_nodeDistanceType == NavigationNode.NodeDistanceType.Far).IsOccupied());
		}
	}

	[Fact]
	public void APathSearchTakesTheShortestWay()
	{
		using (new Game())
		{
			// From the start to the finish 20 m ahead by a node 2 m aside, a far one or one 8 m aside (linked in that order).
			GameObject root = new GameObject("path");
			Func<float, float, NavigationNode> node = (x, z) =>
			{
				GameObject o = new GameObject("node");
				o.active = false;
				o.transform.parent = root.transform;
				o.transform.position = new Vector3(x, 0, z);
				return o.AddComponent<NavigationNode>();
			};
			NavigationNode start = node(0, 0), near = node(10, 2), far = node(0, -30), aside = node(10, 8), finish = node(20, 0);
			foreach (NavigationNode way in new[] { near, far, aside })
			{
				start.AddLinkedNode(way);
				way.AddLinkedNode(finish);
			}
			foreach (NavigationNode n in new[] { start, near, far, aside, finish })
				n.gameObject.active = true;
			NavigationPath path = root.AddComponent<NavigationPath>();
			Xunit.Assert.Equal(new[] { start, near, finish }, path.GetPath(start, finish));
		}
	}

	[Fact]
	public void EnemyDataReadsDecimalsWithADotInEveryCulture()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			using (Game game = Mission())
			{
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				((XmlElement)Manager.GetDataXmlNode("rebel")).SetAttribute("health", "20.5");
				EnemyTypeData rebel = (EnemyTypeData)Resources.Load("Enemy/Type/rebel", typeof(EnemyTypeData));
				rebel.Create(Manager);
				Xunit.Assert.Equal(20.5f, rebel.Health);
			}
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void ALaserPointerWithoutALineMaterialLeavesTheSoldierBe()
	{
		using (Game game = Mission())
		{
			EnemyInstanceHuman soldier = Enemy<EnemyInstanceHuman>(game);
			soldier.gameObject.AddComponent<EnemyLaserPointer>();
			Xunit.Assert.DoesNotContain("[exception]", game.Run("wait 5"));
		}
	}

	[Fact]
	public void AHeadshotDoesDoubleTheDamageOfABodyHit()
	{
		using (Game game = Mission())
		{
			EnemyInstanceHuman soldier = Enemy<EnemyInstanceHuman>(game);
			EnemyBehaviourHuman behaviour = soldier.GetComponent<EnemyBehaviourHuman>();
			Shoot(Zone(soldier, "Bip01 Spine2"), 5f);
			Xunit.Assert.Equal(0.75f, behaviour.GetHealthPercentage());
			Shoot(Zone(soldier, "Bip01 Head"), 5f);
			Xunit.Assert.Equal(0.25f, behaviour.GetHealthPercentage());
			int from = game.Output.Length;
			Shoot(Zone(soldier, "Bip01 Head"), 5f);
			game.Run("frames 1");
			Xunit.Assert.Contains(": Headshot!", game.Output.Substring(from));
			Xunit.Assert.True(behaviour.Dead);
		}
	}

	[Fact]
	public void AnArcadeKillScoresHealthAndDistanceTimesTheWaveAndStreakFactors()
	{
		using (Game game = Mission("location_0 arcade"))
		{
			// The first desert arcade mission: wave_1 (three soldiers of health 20), wave_2, wave_jeep.
			Until(game, () => Manager.ActiveEnemies.Count == 3);
			RaycastHit at10m = new RaycastHit { distance = 10f };
			foreach (EnemyInstance soldier in Manager.ActiveEnemies.ToArray())
				Zone(soldier, soldier == Manager.ActiveEnemies[2] ? "Bip01 Head" : "Bip01 Spine2").SendMessage("onHit",
					HitParametersObject.create(at10m, Vector3.zero, 100f, false, WeaponParameters.WeaponType.SniperRifle));
			// Health 20 x (1 + wave 0 x 0.1) + 10 m x 0.5 = 25, twice; the third kill makes a multikill of 2
			// (x 1.4; one headshot is no streak yet): 35.
			Xunit.Assert.Equal(85, SessionData.instance.scores);
		}
	}

	[Fact]
	public void AWaveTheLevelHasNoDataForStopsTheWaves()
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml("<mission location_id='location_0' title_string_id='t' description='d' chapter_index='1'"
			+ " waves='wave_unknown,wave_1' start_pos='1' dispencer_pos='0'/>");
		using (Game game = Mission(mission: () => new MissionData(doc.DocumentElement)))
		{
			string played = game.Run("wait 10");
			Xunit.Assert.Contains("[error] EnemiesManager: wave \"wave_unknown\" not found", played);
			Xunit.Assert.Empty(Manager.ActiveEnemies);
			Xunit.Assert.Equal(GameplayManager.Status.Playing, GameplayManager.m_Instance.status);
		}
	}
}
