/*
 * Keeps a tank's model and armor in step with an animated path: each frame Update copies the
 * position and rotation of the path's animated body and armor transforms onto the tank's own.
 * OnSpawn caches those transforms from the behaviour and calls OnArrive. OnArrive plays the arrive
 * animation, sends StartMoving, and sends StartShooting half a second after the arrive time.
 * OnLeave plays the leave animation and calls OnArrive again one second after it ends, so a tank
 * cycles between leaving and arriving.
 */
using System.Collections;
using UnityEngine;

public class EnemyInstanceTank : EnemyInstance
{
	private EnemyTypeDataTank m_enemyType;

	private AnimatedTankPath m_animatedPath;

	private EnemyBehaviourTank m_tankBehaviour;

	private Transform m_tankModelTransform;

	private Transform m_tankArmorTransform;

	protected override void SetEnemyType(EnemyTypeData enemyType)
	{
		this.m_enemyType = (enemyType as EnemyTypeDataTank);
	}

	public override EnemyTypeData GetEnemyType()
	{
		return this.m_enemyType;
	}

	protected override void SetPath(BasePath path)
	{
		this.m_animatedPath = (path as AnimatedTankPath);
	}

	public override bool Firing()
	{
		return false;
	}

	public override bool IsDead()
	{
		return this.m_tankBehaviour.IsDead();
	}

	public override bool TryToPlace()
	{
		// A tank needs no navigation node, so placement always succeeds and reserves nothing.
		return true;
	}

	public override void OnSpawn()
	{
		this.m_tankBehaviour = base.GetComponent<EnemyBehaviourTank>();
		this.m_tankModelTransform = this.m_tankBehaviour.GetModelTransform();
		this.m_tankArmorTransform = this.m_tankBehaviour.GetArmorTransform();
		this.OnArrive();
		Debug.Log("EnemyInstanceTank. OnSpawn");
	}

	public void OnArrive()
	{
		this.m_animatedPath.StartArriveAnimation();
		base.SendMessage("StartMoving", SendMessageOptions.RequireReceiver);
		base.StartCoroutine(this.WaitAndStartShooting(this.m_animatedPath.ArriveTime + 0.5f));
		// Update is called directly so the model takes the animation's pose in this same frame.
		this.Update();
	}

	private IEnumerator WaitAndStartShooting(float time)
	{
		yield return new WaitForSeconds(time);
		base.SendMessage("StartShooting", SendMessageOptions.RequireReceiver);
		yield break;
	}

	public override NavigationNode GetCurrentNavigationNode()
	{
		return null;
	}

	public void OnDead()
	{
		EnemiesManager.Instance.DeactivateEnemy(this);
	}

	public void OnLeave()
	{
		this.m_animatedPath.StartLeaveAnimation();
		base.StartCoroutine(this.WaitAndArrive(this.m_animatedPath.LeaveTime + 1f));
	}

	private void Update()
	{
		this.m_tankModelTransform.position = this.m_animatedPath.AnimatedBodyTransform.position;
		this.m_tankModelTransform.rotation = this.m_animatedPath.AnimatedBodyTransform.rotation;
		this.m_tankArmorTransform.position = this.m_animatedPath.AnimatedArmorTransform.position;
		this.m_tankArmorTransform.rotation = this.m_animatedPath.AnimatedArmorTransform.rotation;
	}

	private IEnumerator WaitAndArrive(float time)
	{
		yield return new WaitForSeconds(time);
		this.OnArrive();
		yield break;
	}
}
