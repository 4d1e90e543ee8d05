/*
 * Helicopter visuals asset: only the inherited model prefab, with an empty inspector hook.
 */
using UnityEngine;

public class EnemyModelDataHelicopter : EnemyModelData
{
	public EnemyModelDataHelicopter()
	{
	}

	protected override void DrawInspectorGUI()
	{
	}
}
