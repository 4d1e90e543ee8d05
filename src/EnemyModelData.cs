/*
 * Base asset for enemy visuals: holds the model prefab and lets subclasses pick a random animation
 * name from a clip list.
 */
using System;
using UnityEngine;

public abstract class EnemyModelData : ScriptableObject
{
	public GameObject m_model;

	public GameObject Model
	{
		get
		{
			return this.m_model;
		}
	}

	protected static string GetRandAnimationName(AnimationClip[] animations)
	{
		// A missing or empty list gives null instead of a name.
		if (animations == null || animations.Length <= 0)
		{
			return null;
		}
		return animations[UnityEngine.Random.Range(0, animations.Length)].name;
	}

	protected abstract void DrawInspectorGUI();
}
