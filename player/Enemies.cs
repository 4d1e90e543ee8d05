// The enemies of the level scenes: the enemy types (Resources Enemy/Type/NAME) with their placeholder models and the
// shared enemy data; in each level the EnemiesManager with the level's enemy data (Resources Enemies/LEVEL: type
// overrides and waves), the soldiers' navigation paths with their covers, the snipers' roofs, the jeep's road and the
// animated paths of the helicopter and the tank.
using System.Collections.Generic;
using UnityEngine;

public static class Enemies
{
	static EnemiesManagerData s_data;
	static GameObject s_jeepWreck, s_tankWreck, s_heliWreck;
	static AudioClip s_heliSound, s_heliShot;

	/// <summary>The enemy types the levels' waves and the code name, and what the levels share.</summary>
	public static void Register()
	{
		EnemyModelDataHuman soldier = Soldier();
		EnemyTypeDataHuman rebel = Human("rebel", soldier, EnemyTypeData.ThreatStatusType.General, 20f, 1f);
		rebel.m_targetDistance = NavigationNode.NodeDistanceType.Medium;
		rebel.m_shotsCount = 5;
		rebel.m_clipSize = 15;
		rebel.m_allowCovers = rebel.m_coverWhenWounded = true;
		rebel.m_grenadeProbability = 0.1f;
		EnemyTypeDataHuman rocketeer = Human("rocketeer", soldier, EnemyTypeData.ThreatStatusType.Rocketeer, 20f, 15f);
		rocketeer.m_targetDistance = NavigationNode.NodeDistanceType.Far;
		rocketeer.m_shotsCount = rocketeer.m_clipSize = 1;
		rocketeer.m_aimDuration = 1.5f;
		rocketeer.m_reloadDuration = 3f;
		rocketeer.m_rocketFlyTime = 1.5f;
		rocketeer.m_grenadeProbability = 0f;
		EnemyTypeDataHuman sniper = Human("sniper", soldier, EnemyTypeData.ThreatStatusType.Sniper, 20f, 8f);
		sniper.m_targetDistance = NavigationNode.NodeDistanceType.Far;
		sniper.m_shotsCount = 1;
		sniper.m_clipSize = 5;
		sniper.m_bulletsPerSecond = 1f;
		sniper.m_aimDuration = sniper.m_checkDuration = 2f;
		sniper.m_grenadeProbability = 0f;
		EnemyTypeDataHuman boss = Human("boss", soldier, EnemyTypeData.ThreatStatusType.Boss, 150f, 2f);
		boss.m_targetDistance = NavigationNode.NodeDistanceType.Medium;
		boss.m_scale = 1.3f;
		boss.m_shotsCount = 8;
		boss.m_clipSize = 24;
		boss.m_allowCovers = true;
		// The debug scene loads the rebels and the rocketeer by their type names.
		foreach (string name in new[] { "rebel1_1", "rebel1_2", "rebel1_3" })
			Engine.RegisterResource("Enemy/Type/" + name, rebel);
		Engine.RegisterResource("Enemy/Type/rocketeer_1", rocketeer);

		EnemyTypeDataJeep jeep = Type<EnemyTypeDataJeep>("jeep");
		jeep.m_model = ScriptableObject.CreateInstance<EnemyModelDataJeep>();
		jeep.m_model.m_model = Jeep();
		jeep.m_shotDamage = 1f;
		jeep.m_soundMiss = Assets.Clip("bullet_miss", 0.3f);
		EnemyTypeDataTank tank = Type<EnemyTypeDataTank>("tank");
		tank.m_model = ScriptableObject.CreateInstance<EnemyModelDataTank>();
		tank.m_model.m_model = Tank();
		EnemyTypeDataHelicopter helicopter = Type<EnemyTypeDataHelicopter>("helicopter");
		helicopter.m_model = ScriptableObject.CreateInstance<EnemyModelDataHelicopter>();
		helicopter.m_model.m_model = Helicopter();
		helicopter.m_shotDamage = 2f;
		helicopter.m_rocketDamage = 15f;
		helicopter.m_soundMiss = Assets.Clip("bullet_miss", 0.3f);

		s_data = ScriptableObject.CreateInstance<EnemiesManagerData>();
		s_data.RocketPrefab = Projectile("enemy_rocket", 0.2f, false);
		s_data.HelicopterRocketPrefab = Projectile("helicopter_rocket", 0.2f, false);
		s_data.GrenadePrefab = Projectile("enemy_grenade", 0.1f, true);
		s_data.JeepExplosionPrefab = s_data.HelicopterExplosionPrefab = Assets.Explosion;
		s_data.MuzzleFlashPrefab = Engine.Prefab("enemy_muzzle_flash");
		s_data.MuzzleFlashPrefab.AddComponent<Renderer>();
		s_data.MissileLaunchTextID = "missile_launch";
		s_data.VehicleSound = Assets.Clip("jeep_engine", 2f);
		s_data.ShotSound = Assets.Clip("enemy_shot", 0.2f);
		s_data.TankMoveSound = Assets.Clip("tank_move", 2f);
		s_data.TankShotSound = Assets.Clip("tank_shot", 1f);
		s_data.TankGunMoveSound = Assets.Clip("tank_gun_move", 1f);
		s_data.m_bulletDieSounds = new[] { Assets.Clip("die_bullet", 1f) };
		s_data.m_headshotDieSounds = new[] { Assets.Clip("die_headshot", 1f) };
		s_data.m_explodeDieSounds = new[] { Assets.Clip("die_explosion", 1f) };
		s_data.m_dropSounds = new[] { Assets.Clip("weapon_drop", 0.5f) };
		s_data.m_waveStartSounds = new[] { Assets.Clip("wave_start", 2f) };
		s_jeepWreck = Wreck("jeep_wreck");
		s_tankWreck = Wreck("tank_wreck");
		s_heliWreck = Wreck("helicopter_wreck");
		s_heliSound = Assets.Clip("helicopter", 2f);
		s_heliShot = Assets.Clip("helicopter_shot", 0.2f);
	}

	/// <summary>
	/// The level's enemies, before the player (facing +z from x = -6, 0, 6): soldiers come from 50-62 m ahead on either
	/// side (x beyond 8 m) to fire nodes 16-42 m ahead, snipers to roofs 66 m ahead on either side, the jeep drives
	/// across 42-46 m ahead, the helicopter hovers 48 m ahead on the left, the tank stops 32 m ahead on the right,
	/// within a launcher grenade's reach.
	/// </summary>
	public static void Level(string name)
	{
		EnemiesManager manager = Scenes.New("EnemiesManager").AddComponent<EnemiesManager>();
		manager.m_data = s_data;
		manager.m_dataXml = (TextAsset)Resources.Load("Enemies/" + name, typeof(TextAsset));
		manager.m_humanHitEffectPrefab = manager.m_machineHitEffectPrefab = manager.m_helicopterHitEffectPrefab = Assets.HitEffect;
		manager.m_jeepDestroyedPrefab = s_jeepWreck;
		manager.m_tankDestroyedPrefab = s_tankWreck;
		manager.m_heliDestroyedPrefab = s_heliWreck;
		manager.m_helicopterSound = s_heliSound;
		manager.m_helicopterShotSound = s_heliShot;
		Scenes.New("EnemiesCoversController").AddComponent<EnemiesCoversController>();

		Soldiers("soldiers_left", -1f, 1, 4, 7);
		Soldiers("soldiers_right", 1f, 3, 6, 9);

		// A roof each side for a sniper (a path each, used once a wave).
		for (int side = -1; side <= 1; side += 2)
		{
			NavigationPath snipers = Path(side < 0 ? "snipers_left" : "snipers_right", EnemyTypeData.eMoveType.OnFoot);
			snipers.m_threatStatus = EnemyTypeData.ThreatStatusType.Sniper;
			snipers.m_infinitySpawn = false;
			Link(Node(snipers, NavigationNode.NodeType.Spawn, side * 22, 6, 72),
				Node(snipers, NavigationNode.NodeType.Fire, side * 20, 6, 66, NavigationNode.NodeDistanceType.Far));
			Scenes.Solid(snipers.name + "_roof", new Vector3(side * 21, 3, 69), new Vector3(8, 6, 8));
		}

		NavigationPath road = Path("jeep_road", EnemyTypeData.eMoveType.OnWheel);
		Link(Node(road, NavigationNode.NodeType.Spawn, -45, 0, 46), Node(road, NavigationNode.NodeType.Walk, -15, 0, 42),
			Node(road, NavigationNode.NodeType.Walk, 15, 0, 42), Node(road, NavigationNode.NodeType.Walk, 45, 0, 46));

		// The helicopter: arrives from far left, hovers, falls when shot down (the wreck lands), or flies off.
		GameObject heliPath = Scenes.New("helicopter_path");
		GameObject heliAnimated = Scenes.New("helicopter_animated", heliPath);
		GameObject heliDummy = Scenes.New("helicopter_dummy", heliAnimated);
		Vector3 hover = new Vector3(-14, 12, 48);
		heliDummy.transform.localPosition = new Vector3(-70, 30, 130);
		heliDummy.transform.localRotation = Quaternion.Euler(0, 180, 0);
		Motion(heliAnimated, heliDummy.transform, "arrive", 6f, heliDummy.transform.localPosition, hover);
		Motion(heliAnimated, heliDummy.transform, "loop", 4f, hover, hover);
		Motion(heliAnimated, heliDummy.transform, "death", 3f, hover, hover + new Vector3(0, -12, 6));
		Motion(heliAnimated, heliDummy.transform, "fly_forward", 5f, hover, hover + new Vector3(80, 10, 0));
		heliPath.AddComponent<AnimatedPath>().m_animatedDummy = heliDummy;

		// The tank: arrives from the far right to face the player, and leaves the same way.
		GameObject tankPath = Scenes.New("tank_path");
		GameObject tankDummy = Scenes.New("tank_dummy", tankPath);
		GameObject body = Scenes.New("ctrl_bmp", tankDummy);
		Scenes.New("ctrl_armor", body).transform.localPosition = new Vector3(0, 1.7f, 0);
		body.transform.localRotation = Quaternion.Euler(0, 195, 0);
		Vector3 stop = new Vector3(8, 0, 32), start = new Vector3(40, 0, 95);
		tankDummy.transform.localPosition = start;
		Motion(tankDummy, tankDummy.transform, "arrive", 8f, start, stop);
		Motion(tankDummy, tankDummy.transform, "leave", 8f, stop, start);
		tankPath.AddComponent<AnimatedTankPath>().m_animatedDummy = tankDummy;
	}

	// A soldiers' path on one side (side -1 left, 1 right) for the spawn directions given: two spawn nodes, a walk node,
	// fire nodes far, medium (one behind sandbags) and close; the sandbags can be blown up.
	static void Soldiers(string name, float side, params int[] directions)
	{
		NavigationPath path = Path(name, EnemyTypeData.eMoveType.OnFoot);
		foreach (int direction in directions)
			path.m_direction[direction - 1] = true;
		NavigationNode walk = Node(path, NavigationNode.NodeType.Walk, side * 18, 0, 50);
		NavigationNode medium = Node(path, NavigationNode.NodeType.Fire, side * 11, 0, 28, NavigationNode.NodeDistanceType.Medium);
		medium.m_nodeCoverType = side < 0 ? NavigationNode.NodeCoverType.Left : NavigationNode.NodeCoverType.Right;
		Link(Node(path, NavigationNode.NodeType.Spawn, side * 24, 0, 62), walk,
			Node(path, NavigationNode.NodeType.Fire, side * 16, 0, 42, NavigationNode.NodeDistanceType.Far), medium,
			Node(path, NavigationNode.NodeType.Fire, side * 9, 0, 16, NavigationNode.NodeDistanceType.Close));
		Link(Node(path, NavigationNode.NodeType.Spawn, side * 30, 0, 50), walk);
		Link(medium, Node(path, NavigationNode.NodeType.Fire, side * 15, 0, 30, NavigationNode.NodeDistanceType.Medium));
		GameObject sandbags = Scenes.Solid(name + "_sandbags", new Vector3(side * 11, 0.5f, 26.8f), new Vector3(2, 1, 0.6f));
		sandbags.AddComponent<EnemyCover>();
		Explosive explosive = sandbags.AddComponent<Explosive>();
		explosive.m_health = 40f;
		explosive.m_explosionTemplate = Assets.Explosion;
	}

	static NavigationPath Path(string name, EnemyTypeData.eMoveType moveType)
	{
		NavigationPath path = Scenes.New(name).AddComponent<NavigationPath>();
		path.m_moveType = moveType;
		return path;
	}

	static NavigationNode Node(NavigationPath path, NavigationNode.NodeType type, float x, float y, float z,
		NavigationNode.NodeDistanceType distance = NavigationNode.NodeDistanceType.Unknown)
	{
		NavigationNode node = Scenes.New(type + "_" + path.transform.GetChildCount(), path.gameObject).AddComponent<NavigationNode>();
		node.transform.position = new Vector3(x, y, z);
		node.m_nodeType = type;
		node.m_nodeDistanceType = distance;
		return node;
	}

	// Links the nodes one after the other (the links go both ways).
	static void Link(params NavigationNode[] nodes)
	{
		for (int i = 1; i < nodes.Length; i++)
			nodes[i - 1].AddLinkedNode(nodes[i]);
	}

	// A clip of the animation on animated (made as needed, not playing by itself) that moves moved from one local point
	// to another.
	static void Motion(GameObject animated, Transform moved, string clip, float length, Vector3 from, Vector3 to)
	{
		Animation animation = animated.GetComponent<Animation>();
		ClipMotion motion = animated.GetComponent<ClipMotion>();
		if (animation == null)
		{
			animation = animated.AddComponent<Animation>();
			animation.playAutomatically = false;
			motion = animated.AddComponent<ClipMotion>();
			motion.moved = moved;
		}
		animation.AddClip(new AnimationClip { name = clip, length = length }, clip);
		motion.clips.Add(clip);
		motion.from.Add(from);
		motion.to.Add(to);
	}

	static T Type<T>(string name) where T : EnemyTypeData
	{
		T type = ScriptableObject.CreateInstance<T>();
		type.name = name;
		Engine.RegisterResource("Enemy/Type/" + name, type);
		return type;
	}

	static EnemyTypeDataHuman Human(string name, EnemyModelDataHuman model, EnemyTypeData.ThreatStatusType status, float health,
		float shotDamage)
	{
		EnemyTypeDataHuman type = Type<EnemyTypeDataHuman>(name);
		type.m_model = model;
		type.m_threatStatus = status;
		type.m_health = health;
		type.m_shotDamage = shotDamage;
		type.m_soundMiss = Assets.Clip("bullet_miss", 0.3f);
		return type;
	}

	static GameObject Part(string name, GameObject parent, float x, float y, float z)
	{
		GameObject part = Scenes.New(name, parent);
		part.transform.localPosition = new Vector3(x, y, z);
		return part;
	}

	// A hit zone: its renderer and, scaled, the unit box of the mesh collider the enemy's model gives it.
	static GameObject Zone(string name, GameObject parent, Vector3 position, Vector3 size)
	{
		GameObject zone = Part(name, parent, position.x, position.y, position.z);
		zone.transform.localScale = size;
		zone.AddComponent<Renderer>();
		return zone;
	}

	// The soldier: a skeleton whose spine and head bones point their x axis up (the hit capsules lie along it), a
	// rifle in the right hand, and a clip for each action.
	static EnemyModelDataHuman Soldier()
	{
		GameObject model = Engine.Prefab("soldier");
		Animation animation = model.AddComponent<Animation>();
		Part("body", model, 0, 0, 0).AddComponent<SkinnedMeshRenderer>();
		GameObject hips = Part("Bip01", model, 0, 1f, 0);
		Part("Bip01 Spine2", hips, 0, 0.2f, 0).transform.localRotation = Quaternion.Euler(0, 0, 90);
		Part("Bip01 Head", hips, 0, 0.75f, 0).transform.localRotation = Quaternion.Euler(0, 0, 90);
		Part("Bip01 R Hand", hips, 0.25f, 0.35f, 0.3f);
		GameObject rifle = Engine.Prefab("enemy_rifle");
		rifle.AddComponent<Renderer>();
		Part("dummy_muzzleFlash", rifle, 0, 0.05f, 0.6f);

		EnemyModelDataHuman data = ScriptableObject.CreateInstance<EnemyModelDataHuman>();
		data.m_model = model;
		data.m_weapon = rifle;
		AnimationClip[] Clips(string name, float length)
		{
			AnimationClip clip = new AnimationClip { name = name, length = length };
			animation.AddClip(clip, name);
			return new[] { clip };
		}
		data.m_idle = Clips("idle", 1f);
		data.m_walk = Clips("walk", 1f);
		data.m_run = Clips("run", 0.8f);
		data.m_shoot = Clips("shoot", 0.2f);
		data.m_throw = Clips("throw", 1f);
		data.m_reload = Clips("reload", 2f);
		data.m_wound = Clips("wound", 0.5f);
		data.m_death = Clips("death", 1.5f);
		data.m_deathExplosion = Clips("death_explosion", 1.5f);
		data.m_deathShotgun = Clips("death_shotgun", 1.5f);
		data.m_coverCenterEnter = data.m_coverLeftEnter = data.m_coverRightEnter = Clips("cover_enter", 1f);
		data.m_coverCenterIdle = data.m_coverLeftIdle = data.m_coverRightIdle = Clips("cover_idle", 1f);
		data.m_coverCenterReload = data.m_coverLeftReload = data.m_coverRightReload = Clips("cover_reload", 2f);
		data.m_coverCenterExit = data.m_coverLeftExit = data.m_coverRightExit = Clips("cover_exit", 1f);
		return data;
	}

	// The jeep (front +z): body and engine hit boxes (the engine sticks out at the front and sides), front wheels, the
	// driver on the left and the gunner standing behind with the gun's fire dummy; each has a body and a head bone.
	static GameObject Jeep()
	{
		GameObject jeep = Engine.Prefab("jeep_model");
		jeep.AddComponent<Renderer>();
		Zone("car_collider", jeep, new Vector3(0, 1f, 0), new Vector3(2f, 1.2f, 4.4f));
		Zone("engine_collider", jeep, new Vector3(0, 0.9f, 1.9f), new Vector3(2.2f, 0.7f, 1f));
		Part("Wheel_F_L", jeep, -1f, 0.4f, 1.4f).AddComponent<Renderer>();
		Part("Wheel_F_R", jeep, 1f, 0.4f, 1.4f).AddComponent<Renderer>();
		GameObject driver = Part("jeep_driver", jeep, -0.45f, 1.3f, 0.2f);
		Part("Bip01 Head", Part("Bip01", driver, 0, 0.1f, 0), 0, 0.6f, 0);
		GameObject gunner = Part("jeep_shooter", jeep, 0.3f, 1.9f, -1f);
		Part("Bip01 Head", Part("Bip01", gunner, 0, 0, 0), 0, 0.65f, 0);
		Part("dummy_car_fire", gunner, 0, 0.4f, 0.8f);
		return jeep;
	}

	// The tank (front +z): hull and tower hit boxes, tracks, nine wheels a side, the turret (ctrl_armor) with the gun's
	// horizontal and vertical pivots, the barrel and the fire dummy past the front of both boxes.
	static GameObject Tank()
	{
		GameObject tank = Engine.Prefab("tank_model");
		tank.AddComponent<Animation>();
		Zone("tank_collider", tank, new Vector3(0, 0.9f, 0), new Vector3(3.4f, 1.6f, 6f));
		Mesh wheelMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(0.2f, 0.8f, 0.8f)) };
		for (int side = 0; side < 2; side++)
		{
			GameObject track = Part(side == 0 ? "track_L" : "track_R", tank, side == 0 ? -1.6f : 1.6f, 0.4f, 0);
			track.AddComponent<Renderer>();
			for (int i = 1; i <= 9; i++)
			{
				GameObject wheel = Part(side == 0 ? "wheel_0" + i + "_L" : "wheel_" + (i + 9) + "_R", track, 0, 0, 2.4f - 0.6f * i);
				wheel.AddComponent<Renderer>();
				wheel.AddComponent<MeshFilter>().mesh = wheelMesh;
			}
		}
		GameObject turret = Part("ctrl_armor", tank, 0, 1.7f, 0);
		Zone("tank_tower_collider", turret, new Vector3(0, 0.5f, 0), new Vector3(2.4f, 1f, 3f));
		GameObject gun = Part("ctrl_gun_vert", Part("ctrl_gun_horiz", turret, 0, 0.6f, 0.8f), 0, 0, 0);
		GameObject barrel = Part("ctrl_barrel", gun, 0, 0, 1.5f);
		barrel.AddComponent<Renderer>();
		Part("fire_dummy", barrel, 0, 0, 2.1f);
		return tank;
	}

	// The helicopter (front +z): the body's hit box (launchers only), the cabin's in front of it (any weapon), the gun
	// under the nose and the two rocket pods beside the body.
	static GameObject Helicopter()
	{
		GameObject helicopter = Engine.Prefab("helicopter_model");
		helicopter.AddComponent<Renderer>();
		Zone("heli_collider", helicopter, Vector3.zero, new Vector3(2.4f, 2f, 6f));
		Zone("pilot_collider", helicopter, new Vector3(0, 0.3f, 2.7f), new Vector3(1.2f, 1f, 1.2f));
		Part("dummy_gun", helicopter, 0, -1.2f, 2.5f);
		Part("dummy_rocket1", helicopter, -2f, -0.5f, 1f);
		Part("dummy_rocket2", helicopter, 2f, -0.5f, 1f);
		return helicopter;
	}

	// A rocket or grenade: a body that explodes where it hits (its damage set by who fires it).
	static GameObject Projectile(string name, float radius, bool gravity)
	{
		GameObject projectile = Engine.Prefab(name);
		projectile.AddComponent<Renderer>();
		projectile.AddComponent<Rigidbody>().useGravity = gravity;
		projectile.AddComponent<SphereCollider>().radius = radius;
		projectile.AddComponent<Projectile>().m_explosionPrefab = Assets.Explosion.GetComponent<Explosion>();
		return projectile;
	}

	static GameObject Wreck(string name)
	{
		GameObject wreck = Engine.Prefab(name);
		wreck.AddComponent<Renderer>();
		return wreck;
	}
}

/// <summary>
/// Placeholder content of a path's animation clips: while one of the clips plays, moved goes from the clip's start to
/// its end point (local position) over the clip's length; when it ends, moved is left at the end point.
/// </summary>
public class ClipMotion : MonoBehaviour
{
	public Transform moved;
	public List<string> clips = new List<string>();
	public List<Vector3> from = new List<Vector3>(), to = new List<Vector3>();
	int m_last = -1;

	void LateUpdate()
	{
		for (int i = 0; i < clips.Count; i++)
			if (animation.IsPlaying(clips[i]))
			{
				AnimationState state = animation[clips[i]];
				moved.localPosition = Vector3.Lerp(from[i], to[i], state.time / state.length);
				m_last = i;
				return;
			}
		if (m_last >= 0)
			moved.localPosition = to[m_last];
		m_last = -1;
	}
}
