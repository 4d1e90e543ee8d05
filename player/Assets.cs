// Placeholder assets the start registers for Resources.Load: blank stand-ins for the game's art and sound.
using UnityEngine;

public static class Assets
{
	// The weapons of the settings (weapons_items@asset): prefab name and type; the settings set the numbers.
	static readonly string[] weapons = { "sniper_rifle_01", "assault_rifle_01", "shotgun_01", "grenade_launcher_01", "lts_01" };
	/// <summary>
	/// Entry i gives the type of weapons[i], so the two arrays must keep the same order and length;
	/// Register reads weaponTypes[i] for every index of weapons.
	/// </summary>
	static readonly WeaponParameters.WeaponType[] weaponTypes = { WeaponParameters.WeaponType.SniperRifle,
		WeaponParameters.WeaponType.Gun, WeaponParameters.WeaponType.Shotgun, WeaponParameters.WeaponType.Launcher,
		WeaponParameters.WeaponType.LTS };

	/// <summary>
	/// These are built on first use by the Explosion and HitEffect getters and then reused, so
	/// every caller gets the same object.
	/// </summary>
	static GameObject s_explosion, s_hitEffect;

	/// <summary>
	/// Each placeholder is registered under the path its loader asks for. Enemies.Register runs
	/// partway through and itself uses Clip and Explosion.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterResource("Configuration", ScriptableObject.CreateInstance<Configuration>());

		// One PlayerData holds all the player's sounds. Each is a silent clip, and only its length
		// differs.
		PlayerData player = ScriptableObject.CreateInstance<PlayerData>();
		player.m_hitSound = Clip("hit", 0.3f);
		player.m_coverEnterSound = Clip("cover_enter", 0.4f);
		player.m_coverExitSound = Clip("cover_exit", 0.4f);
		player.m_changePositionSound = Clip("change_position", 0.5f);
		player.m_ammoRefillSound = Clip("ammo_refill", 0.8f);
		player.m_lowHealthBeep = Clip("low_health_beep", 0.5f);
		player.SoundWin = Clip("win", 3f);
		player.SoundLose = Clip("lose", 2f);
		player.SoundCritHit = Clip("crit_hit", 0.5f);
		player.ChangeWeaponSound = Clip("change_weapon", 0.4f);
		Engine.RegisterResource("Player/PlayerData", player);
		Enemies.Register();
		// Each menu sound uses its own name as the clip name and is registered under MenuSounds/,
		// for example MenuSounds/ButtonPress.
		foreach (string sound in new[] { "ButtonPress", "WeaponBuy", "PurchaseComplete", "ArmorBuy", "EquipWeapon" })
			Engine.RegisterResource("MenuSounds/" + sound, Clip(sound, 0.5f));
		foreach (string voiceover in new[] { "desert_3_intro", "desert_3_outro" })
			Engine.RegisterResource("Voiceover/" + voiceover, Clip(voiceover, 4f));

		// This single trail prefab fills the manager's five trail slots. It is also passed to
		// Weapon, which sets it as every weapon's m_trailObject.
		GameObject trail = Engine.Prefab("bullet_trail");
		trail.AddComponent<LineRenderer>();
		trail.AddComponent<BulletTrail>().m_trailTime = 0.1f;
		GameObject trails = Engine.Prefab("BulletTrailsManager");
		BulletTrailsManager manager = trails.AddComponent<BulletTrailsManager>();
		manager.m_trailAssaultPrefab = manager.m_trailFlyingPrefab = manager.m_trailSniperPrefab = trail;
		manager.m_trailSelfGuidedPrefab = manager.m_trailFlying02Prefab = trail;
		Engine.RegisterResource("BulletTrailsManager", trails);

		// The two crosshairs are built once and shared: every weapon gets both the plain one and
		// the scope one, whatever its type.
		HUD_Crosshair crosshair = Crosshair("crosshair", "collimatorPart"), scope = Crosshair("crosshair_scope", "scopePart");
		// For i = 3 this builds grenade_launcher_01 as a Launcher. It registers
		// Weapon/grenade_launcher_01_model, Weapon/grenade_launcher_01 and
		// WeaponHUD/grenade_launcher_01, and builds a grenade_launcher_01_grenade prefab.
		for (int i = 0; i < weapons.Length; i++)
			Weapon(weapons[i], weaponTypes[i], crosshair, scope, trail);
		foreach (string name in new[] { "scope_01", "scope_02", "silencer_01", "clip_01", "laser_01" })
		{
			// Each attachment gets a renderer and a WeaponPartBehaviour and is registered as
			// WeaponPart/prefabs/NAME.
			GameObject part = Engine.Prefab(name);
			part.AddComponent<Renderer>();
			part.AddComponent<WeaponPartBehaviour>();
			Engine.RegisterResource("WeaponPart/prefabs/" + name, part);
		}
		foreach (string outfit in new[] { "armor_01", "armor_02" })
		{
			GameObject o = Engine.Prefab(outfit);
			// The outfit has a single child, vest, which carries the skinned mesh renderer.
			Scenes.New("vest", o).AddComponent<SkinnedMeshRenderer>();
			Engine.RegisterResource("Outfit/" + outfit, o);
		}
	}

	/// <summary>A silent clip of the given length in seconds.</summary>
	public static AudioClip Clip(string name, float length)
	{
		// No samples are set, so the name and length are all the clip carries.
		AudioClip clip = new AudioClip();
		clip.name = name;
		clip.length = length;
		return clip;
	}

	/// <summary>An explosion (30 damage, radius 5) that removes itself after two seconds.</summary>
	public static GameObject Explosion
	{
		get
		{
			// The first read, from Weapon's launcher branch or from Enemies, builds the prefab;
			// later reads return the same object.
			if (s_explosion == null)
			{
				s_explosion = Engine.Prefab("explosion");
				s_explosion.AddComponent<Explosion>().DamageRadius = 5f;
				s_explosion.AddComponent<DelayedDestroyer>().Delay = 2f;
			}
			return s_explosion;
		}
	}

	/// <summary>A hit spark: an empty object the hit effects place and remove.</summary>
	public static GameObject HitEffect
	{
		get
		{
			if (s_hitEffect == null)
				s_hitEffect = Engine.Prefab("hit_effect");
			return s_hitEffect;
		}
	}

	/// <summary>
	/// The crosshair prefab gets one child sprite, named by part, with a spread animation clip and
	/// a 32 by 32 packed sprite. The returned HUD_Crosshair sits on the parent.
	/// </summary>
	static HUD_Crosshair Crosshair(string name, string part)
	{
		GameObject crosshair = Engine.Prefab(name);
		GameObject sprite = Scenes.New(part, crosshair);
		sprite.AddComponent<Animation>().AddClip(new AnimationClip { name = "spread" }, "spread");
		sprite.AddComponent<PackedSprite>().SetSize(32, 32);
		return crosshair.AddComponent<HUD_Crosshair>();
	}

	// The weapon prefab (Weapon/NAME) with its parameters, its model (Weapon/NAME_model: the dummies the code looks
	// for and a "shot" clip), muzzle flash and HUD image (WeaponHUD/NAME); a launcher fires grenades.
	static void Weapon(string name, WeaponParameters.WeaponType type, HUD_Crosshair crosshair, HUD_Crosshair scope, GameObject trail)
	{
		GameObject model = Engine.Prefab(name + "_model");
		model.AddComponent<Animation>().AddClip(new AnimationClip { name = "shot", length = 0.2f }, "shot");
		model.AddComponent<Renderer>();
		foreach (string dummy in new[] { "dummy_muzzleFlash", "dummy_launchPosition", "dummy_scope", "dummy_clip",
			"dummy_underbarrel", "dummy_buttstock", "dummy_laserPointer", "dummy_silencer", "dummy_pod" })
			Scenes.New(dummy, model).transform.localPosition = new Vector3(0, 0.05f, 0.7f);
		Engine.RegisterResource("Weapon/" + name + "_model", model);

		GameObject flash = Engine.Prefab(name + "_flash");
		flash.AddComponent<Renderer>();
		GameObject weapon = Engine.Prefab(name);
		WeaponParameters parameters = weapon.AddComponent<WeaponParameters>();
		parameters.m_weaponType = type;
		parameters.m_Crosshair = crosshair;
		parameters.m_scopeCrosshair = scope;
		parameters.m_trailObject = trail;
		parameters.m_shootSound = Clip(name + "_shot", 0.3f);
		parameters.m_reloadSound = Clip(name + "_reload", 1f);
		// Only the sniper rifle, shotgun and launcher get settings here; Gun and LTS keep the
		// component's defaults.
		if (type == WeaponParameters.WeaponType.SniperRifle)
		{
			parameters.m_aimingFov = 15f;
			parameters.m_hidePlayerInScope = true;
			parameters.m_effectiveRange1 = 100f;
			parameters.m_effectiveRange2 = 200f;
		}
		else if (type == WeaponParameters.WeaponType.Shotgun)
		{
			parameters.m_effectiveRange1 = 10f;
			parameters.m_effectiveRange2 = 30f;
		}
		else if (type == WeaponParameters.WeaponType.Launcher)
		{
			// The grenade is a separate prefab, NAME_grenade, with a 0.1 sphere collider and a
			// DelayedDestroyer set to 10 s.
			GameObject grenade = Engine.Prefab(name + "_grenade");
			grenade.AddComponent<Rigidbody>();
			grenade.AddComponent<SphereCollider>().radius = 0.1f;
			grenade.AddComponent<GrenadeHandler>();
			grenade.AddComponent<DelayedDestroyer>().Delay = 10f;
			parameters.m_launchPathMaterial = new Material();
			parameters.m_projectile = grenade.AddComponent<Projectile>();
			// Reading Explosion here builds the shared explosion prefab if nothing has built it
			// yet.
			parameters.m_projectile.m_explosionPrefab = Explosion.GetComponent<Explosion>();
		}
		WeaponBehaviour behaviour = weapon.AddComponent<WeaponBehaviour>();
		// The model is given by name, and that name must match the key registered above as
		// Weapon/NAME_model.
		behaviour.m_weaponModel = name + "_model";
		behaviour.m_baseParams = parameters;
		behaviour.m_muzzleFlashModel = flash;
		Engine.RegisterResource("Weapon/" + name, weapon);
		// A blank 64 by 32 texture named after the weapon is its HUD image.
		Texture2D image = new Texture2D(64, 32);
		image.name = name;
		Engine.RegisterResource("WeaponHUD/" + name, image);
	}
}
