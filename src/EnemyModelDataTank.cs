/*
 * Tank visuals asset: only the inherited model prefab, with an empty inspector hook.
 */
using UnityEngine;

public class EnemyModelDataTank : EnemyModelData
{
	public EnemyModelDataTank()
	{
	}

	protected override void DrawInspectorGUI()
	{
	}
}
