/*
 * Jeep visuals asset: only the inherited model prefab, with an empty inspector hook.
 */
using UnityEngine;

public class EnemyModelDataJeep : EnemyModelData
{
	public EnemyModelDataJeep()
	{
	}

	protected override void DrawInspectorGUI()
	{
	}
}
