/*
 * Visual setup for a human enemy: skeleton, body-part and weapon objects, plus one clip list for
 * each animation state. The states are idle, movement, combat, three kinds of death, and enter,
 * idle, reload and exit for each of three cover positions. Each state property returns the name of
 * a clip picked at random from its list, or null when the list is missing or empty, so callers
 * play animations by name and get variety between reads. ContainsAnimation reports whether a given
 * name appears in any of those lists.
 */
using LitJson;
using System;
using UnityEngine;

public class EnemyModelDataHuman : EnemyModelData
{
	public GameObject m_skeleton;

	public GameObject[] m_bodyParts;

	public GameObject m_weapon;

	public AnimationClip[] m_idle;

	public AnimationClip[] m_walk;

	public AnimationClip[] m_run;

	public AnimationClip[] m_shoot;

	public AnimationClip[] m_throw;

	public AnimationClip[] m_reload;

	public AnimationClip[] m_wound;

	public AnimationClip[] m_death;

	public AnimationClip[] m_deathExplosion;

	public AnimationClip[] m_deathShotgun;

	public AnimationClip[] m_coverCenterEnter;

	public AnimationClip[] m_coverCenterIdle;

	public AnimationClip[] m_coverCenterReload;

	public AnimationClip[] m_coverCenterExit;

	public AnimationClip[] m_coverLeftEnter;

	public AnimationClip[] m_coverLeftIdle;

	public AnimationClip[] m_coverLeftReload;

	public AnimationClip[] m_coverLeftExit;

	public AnimationClip[] m_coverRightEnter;

	public AnimationClip[] m_coverRightIdle;

	public AnimationClip[] m_coverRightReload;

	public AnimationClip[] m_coverRightExit;

	public float m_defaultRunSpeed;

	public GameObject Skeleton
	{
		get
		{
			return this.m_skeleton;
		}
	}

	/// <summary>
	/// Returns the stored array itself, so changes made through it change the asset's data.
	/// </summary>
	public GameObject[] BodyParts
	{
		get
		{
			return this.m_bodyParts;
		}
	}

	public GameObject Weapon
	{
		get
		{
			return this.m_weapon;
		}
	}

	/// <summary>
	/// Every state property below works the same way: a new random pick on each read, so reading
	/// Idle twice can give two different names, while a list with one clip always gives the same
	/// name.
	/// </summary>
	public string Idle
	{
		get
		{
			return GetRandAnimationName(this.m_idle);
		}
	}

	public string Walk
	{
		get
		{
			return GetRandAnimationName(this.m_walk);
		}
	}

	public string Run
	{
		get
		{
			return GetRandAnimationName(this.m_run);
		}
	}

	public string Shoot
	{
		get
		{
			return GetRandAnimationName(this.m_shoot);
		}
	}

	public string Throw
	{
		get
		{
			return GetRandAnimationName(this.m_throw);
		}
	}

	public string Reload
	{
		get
		{
			return GetRandAnimationName(this.m_reload);
		}
	}

	public string Wound
	{
		get
		{
			return GetRandAnimationName(this.m_wound);
		}
	}

	public string Death
	{
		get
		{
			return GetRandAnimationName(this.m_death);
		}
	}

	public string DeathExplosion
	{
		get
		{
			return GetRandAnimationName(this.m_deathExplosion);
		}
	}

	public string DeathShotgun
	{
		get
		{
			return GetRandAnimationName(this.m_deathShotgun);
		}
	}

	public string CoverCenterEnter
	{
		get
		{
			return GetRandAnimationName(this.m_coverCenterEnter);
		}
	}

	public string CoverCenterIdle
	{
		get
		{
			return GetRandAnimationName(this.m_coverCenterIdle);
		}
	}

	public string CoverCenterReload
	{
		get
		{
			return GetRandAnimationName(this.m_coverCenterReload);
		}
	}

	public string CoverCenterExit
	{
		get
		{
			return GetRandAnimationName(this.m_coverCenterExit);
		}
	}

	public string CoverLeftEnter
	{
		get
		{
			return GetRandAnimationName(this.m_coverLeftEnter);
		}
	}

	public string CoverLeftIdle
	{
		get
		{
			return GetRandAnimationName(this.m_coverLeftIdle);
		}
	}

	public string CoverLeftReload
	{
		get
		{
			return GetRandAnimationName(this.m_coverLeftReload);
		}
	}

	public string CoverLeftExit
	{
		get
		{
			return GetRandAnimationName(this.m_coverLeftExit);
		}
	}

	public string CoverRightEnter
	{
		get
		{
			return GetRandAnimationName(this.m_coverRightEnter);
		}
	}

	public string CoverRightIdle
	{
		get
		{
			return GetRandAnimationName(this.m_coverRightIdle);
		}
	}

	public string CoverRightReload
	{
		get
		{
			return GetRandAnimationName(this.m_coverRightReload);
		}
	}

	public string CoverRightExit
	{
		get
		{
			return GetRandAnimationName(this.m_coverRightExit);
		}
	}

	public float DefaultRunSpeed
	{
		get
		{
			return this.m_defaultRunSpeed;
		}
	}

	/// <summary>
	/// Sets the run speed a newly created asset starts with; a value saved in the asset replaces it
	/// when loaded.
	/// </summary>
	public EnemyModelDataHuman()
	{
		this.m_defaultRunSpeed = 4f;
	}

	protected override void DrawInspectorGUI()
	{
	}

	/// <summary>
	/// Checks all twenty-two clip lists and returns true if any of them holds a clip whose name
	/// matches animName. The |= steps do not short-circuit, so every list is scanned even after a
	/// match, but the result is the same.
	/// </summary>
	public bool ContainsAnimation(string animName)
	{
		bool flag = false;
		flag |= this.ContainsAnimation(this.m_idle, animName);
		flag |= this.ContainsAnimation(this.m_walk, animName);
		flag |= this.ContainsAnimation(this.m_run, animName);
		flag |= this.ContainsAnimation(this.m_shoot, animName);
		flag |= this.ContainsAnimation(this.m_throw, animName);
		flag |= this.ContainsAnimation(this.m_reload, animName);
		flag |= this.ContainsAnimation(this.m_wound, animName);
		flag |= this.ContainsAnimation(this.m_death, animName);
		flag |= this.ContainsAnimation(this.m_deathExplosion, animName);
		flag |= this.ContainsAnimation(this.m_deathShotgun, animName);
		flag |= this.ContainsAnimation(this.m_coverCenterEnter, animName);
		flag |= this.ContainsAnimation(this.m_coverCenterIdle, animName);
		flag |= this.ContainsAnimation(this.m_coverCenterReload, animName);
		flag |= this.ContainsAnimation(this.m_coverCenterExit, animName);
		flag |= this.ContainsAnimation(this.m_coverLeftEnter, animName);
		flag |= this.ContainsAnimation(this.m_coverLeftIdle, animName);
		flag |= this.ContainsAnimation(this.m_coverLeftReload, animName);
		flag |= this.ContainsAnimation(this.m_coverLeftExit, animName);
		flag |= this.ContainsAnimation(this.m_coverRightEnter, animName);
		flag |= this.ContainsAnimation(this.m_coverRightIdle, animName);
		flag |= this.ContainsAnimation(this.m_coverRightReload, animName);
		flag |= this.ContainsAnimation(this.m_coverRightExit, animName);
		return flag;
	}

	/// <summary>
	/// A null list gives false, and null entries inside a list are skipped, so a partly filled
	/// inspector array does not throw here.
	/// </summary>
	private bool ContainsAnimation(AnimationClip[] animClips, string animName)
	{
		if (animClips == null)
		{
			return false;
		}
		foreach (AnimationClip animationClip in animClips)
		{
			// string.Equals compares ordinally, so "Run" and "run" do not match.
			if (animationClip != null && animationClip.name.Equals(animName))
			{
				return true;
			}
		}
		return false;
	}
}
