// The debug scenes that hold more than their script on one object: their objects and the fields a designer would set.
using UnityEngine;

public static class TestScenes
{
	/// <summary>MenuTest: the weapons movie on its object, and the weapon model it shows and hides.</summary>
	public static void MenuTestScene()
	{
		GameObject menu = Camera("MenuTest");
		menu.AddComponent<ScaleformMovie>();
		menu.AddComponent<MenuTest>().m_model = (GameObject)Object.Instantiate(Resources.Load("Weapon/assault_rifle_01_model"));
	}

	/// <summary>EnemyAnimationTester: the enemy model it makes (a placeholder with its clips) and the clips a tap cycles.</summary>
	public static void EnemyAnimationScene()
	{
		AnimationClip[] clips = Clips("idle_01", "walk_01", "run_01", "shoot_01", "reload_01", "death_01");
		EnemyModelDataHuman data = ScriptableObject.CreateInstance<EnemyModelDataHuman>();
		data.m_model = Engine.Prefab("rebel_model");
		Animate(data.m_model, clips);
		EnemyAnimationTester tester = Camera("EnemyAnimationTester").AddComponent<EnemyAnimationTester>();
		tester.m_modelData = data;
		tester.m_animations = clips;
	}

	/// <summary>PlayerAnimationTester: the player figure as its first child, and the clips a tap cycles.</summary>
	public static void PlayerAnimationScene()
	{
		Camera("Main Camera");
		GameObject tester = Scenes.New("PlayerAnimationTester");
		AnimationClip[] clips = Clips(PlayerModelBehaviour.STAY[0], "normal_reload", "normal_hit", "cover_left_stay", "normal_death");
		Animate(Figure(tester), clips);
		tester.AddComponent<PlayerAnimationTester>().m_animations = clips;
	}

	/// <summary>PlayerHallOfFame: the player figure with its model behaviour, which holds the rifle and turns.</summary>
	public static void HallOfFameScene()
	{
		Camera("Main Camera");
		GameObject player = Scenes.New("PlayerHallOfFame");
		GameObject model = Figure(player);
		Animate(model, Clips(PlayerModelBehaviour.STAY[0]));
		PlayerModelBehaviour behaviour = player.AddComponent<PlayerModelBehaviour>();
		behaviour.model = model;
		behaviour.m_hitEffectObject = Assets.HitEffect;
		player.AddComponent<PlayerHallOfFame>();
	}

	// The main camera, on a new object of that name.
	static GameObject Camera(string name)
	{
		GameObject go = Scenes.New(name);
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
		return go;
	}

	static AnimationClip[] Clips(params string[] names)
	{
		return System.Array.ConvertAll(names, name => new AnimationClip { name = name });
	}

	static void Animate(GameObject model, AnimationClip[] clips)
	{
		Animation animation = model.AddComponent<Animation>();
		foreach (AnimationClip clip in clips)
			animation.AddClip(clip, clip.name);
	}

	// The player's model under parent: its body and the bones the player's scripts look up.
	static GameObject Figure(GameObject parent)
	{
		GameObject model = Scenes.New("model", parent);
		Scenes.New("body", model).AddComponent<SkinnedMeshRenderer>();
		GameObject spine = Scenes.New("Bip01 Spine2", Scenes.New("Bip01", model));
		Scenes.New("Bip01 Head", spine);
		Scenes.New("dummy_assault_right_hand", spine);
		return model;
	}
}
