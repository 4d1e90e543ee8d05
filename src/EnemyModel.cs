/*
 * Base class for enemy models. Instantiate clones the prefab from the subclass's ModelData under
 * this object, with zero local position and rotation, and moves this object and its children onto
 * the Enemy layer. It then passes the clone and the threat status to the subclass's OnInstantiate.
 * Center defaults to this object's position.
 */
using System;
using UnityEngine;

public abstract class EnemyModel : MonoBehaviour
{
	private GameObject m_model;

	protected abstract void OnInstantiate(GameObject model, EnemyTypeData.ThreatStatusType threatStatus);

	public abstract EnemyModelData ModelData();

	public GameObject Model
	{
		get
		{
			return this.m_model;
		}
	}

	public void Instantiate(EnemyTypeData.ThreatStatusType threatStatus)
	{
		this.m_model = (UnityEngine.Object.Instantiate(this.ModelData().m_model) as GameObject);
		this.m_model.transform.parent = base.transform;
		this.m_model.transform.localPosition = Vector3.zero;
		this.m_model.transform.localRotation = Quaternion.identity;
		int layer = LayerMask.NameToLayer("Enemy");
		foreach (Transform transform in base.GetComponentsInChildren<Transform>())
		{
			transform.gameObject.layer = layer;
		}
		this.OnInstantiate(this.m_model, threatStatus);
	}

	public virtual Vector3 Center()
	{
		return base.gameObject.transform.position;
	}
}
