/*
 * Drives one human enemy through a navigation graph. TryToPlace reserves a spawn node and a fire
 * node: GetFarthestNode picks the spawn node among the free spawn nodes, measured against the
 * player position. GetClosestNode picks the fire node among the free fire nodes that pass a
 * distance filter. OnSpawn then starts the walk along the path between the two nodes, and Update
 * steps a small walk-state machine each frame. Nodes are shared with other enemies through
 * occupants, so reservations made when placing, when passing fire points or when changing position
 * are released as the enemy moves on or dies. At the path's end the threat status decides what
 * happens: civilians and spies leave, kamikazes prepare suicide, and the rest fire and may later
 * move to a new fire node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyInstanceHuman : EnemyInstance
{
	/// <summary>
	/// Spawn is the field's default value; in it UpdateWalkState starts the attack once the
	/// behaviour stops spawning.
	/// </summary>
	private enum WalkState
	{
		Spawn,
		Moving,
		AtNode,
		AtEnd
	}

	/// <summary>
	/// Seconds over which SetPositionTweak spreads the final correction onto the end node.
	/// </summary>
	private const float TWEAK_TIME = 0.5f;

	private NavigationNode m_spawnNode;

	private NavigationNode m_fireNode;

	/// <summary>
	/// Index into m_movingPath of the node being walked to; index 0 is the start node itself, so
	/// walks begin at 1.
	/// </summary>
	private int m_targetNodeID;

	private NavigationNode m_targetNode;

	/// <summary>
	/// Squared distance to the target at the previous frame; a rise means the enemy overshot the
	/// node.
	/// </summary>
	private float m_prevDistanceToTarget;

	private List<NavigationNode> m_movingPath;

	private EnemyInstanceHuman.WalkState m_walkState;

	private Transform m_transform;

	/// <summary>
	/// Countdown in seconds to the next ChangePosition while at the end of a path; negative means
	/// no countdown is running.
	/// </summary>
	private float m_timeLeftToChangePosition;

	private EnemyTypeDataHuman m_enemyType;

	private NavigationPath m_navigationPath;

	private EnemyBehaviourHuman m_behaviour;

	/// <summary>
	/// Seconds left in the position tweak; at or below zero UpdateTweak does nothing.
	/// </summary>
	private float m_tweakTimeLeft;

	private Vector3 m_tweakTarget;

	private Vector3 m_tweakSpeed;

	protected override void SetEnemyType(EnemyTypeData enemyType)
	{
		this.m_enemyType = (enemyType as EnemyTypeDataHuman);
	}

	public override EnemyTypeData GetEnemyType()
	{
		return this.m_enemyType;
	}

	protected override void SetPath(BasePath path)
	{
		this.m_navigationPath = (path as NavigationPath);
	}

	private void Awake()
	{
		this.m_transform = base.transform;
		this.m_behaviour = base.GetComponent<EnemyBehaviourHuman>();
		Assert.Test(this.m_behaviour != null, "Cannot find EnemyBehaviourHuman component");
	}

	public override bool Firing()
	{
		return this.m_behaviour.Firing;
	}

	public override bool IsDead()
	{
		return this.m_behaviour.Dead;
	}

	public override bool TryToPlace()
	{
		Vector3 position = PlayerBehaviour.m_Instance.transform.position;
		this.m_spawnNode = NavigationPath.GetFarthestNode(this.m_navigationPath.GetUnoccupiedSpawnNodes(), position);
		List<NavigationNode> nodes = null;
		// Spies take fire nodes of unknown distance; every other type uses the nodes matching its
		// target distance.
		if (this.m_enemyType.ThreatStatus != EnemyTypeData.ThreatStatusType.Spy)
		{
			nodes = NavigationPath.FilterNodesByDistance(this.m_navigationPath.GetUnoccupiedFireNodes(), this.m_enemyType.TargetDistance);
		}
		else
		{
			nodes = NavigationPath.FilterUnknownDistanceNodes(this.m_navigationPath.GetUnoccupiedFireNodes());
		}
		this.m_fireNode = NavigationPath.GetClosestNode(nodes, position);
		// If either node is missing, nothing is reserved and placement fails, so a failed attempt
		// leaves no occupants behind.
		if (!this.m_spawnNode || !this.m_fireNode)
		{
			return false;
		}
		// Both nodes are reserved at placement, so enemies placed after this one see them as
		// occupied even before it spawns.
		this.m_spawnNode.AddOccupant(this);
		this.m_fireNode.AddOccupant(this);
		return true;
	}

	public override NavigationNode GetCurrentNavigationNode()
	{
		// While spawning or moving there is no current node, so OnCoverDestroyed ignores the
		// enemy.
		switch (this.m_walkState)
		{
		case EnemyInstanceHuman.WalkState.AtNode:
		case EnemyInstanceHuman.WalkState.AtEnd:
			return this.m_targetNode;
		default:
			return null;
		}
	}

	public override void OnSpawn()
	{
		this.m_transform.position = this.m_spawnNode.transform.position;
		// -1 keeps the change-position countdown off until the enemy reaches the end of a path and
		// its type enables changing.
		this.m_timeLeftToChangePosition = -1f;
		this.Attack();
	}

	public bool ActionAfterWound()
	{
		if (!this.m_enemyType.RunWhenWounded)
		{
			return false;
		}
		Debug.Log("--> wound --> change_pos");
		// An enemy already running is not redirected; otherwise the result is whether
		// ChangePosition found a new fire node.
		return this.m_walkState != EnemyInstanceHuman.WalkState.Moving && this.ChangePosition();
	}

	/// <summary>
	/// The reserved nodes, and the node it fires from on the way, are released before deactivation
	/// so later placements can use them again.
	/// </summary>
	public void OnDead()
	{
		this.m_spawnNode.RemoveOccupant(this);
		this.m_fireNode.RemoveOccupant(this);
		// In AtNode the target node can hold a reservation made by OnNode; at the end the target
		// is the fire node, which the previous line already released.
		if (this.m_walkState == EnemyInstanceHuman.WalkState.AtNode)
			this.m_targetNode.RemoveOccupant(this);
		EnemiesManager.Instance.DeactivateEnemy(this);
	}

	public void Update()
	{
		// The walk state runs first, so a tweak set on arrival starts moving in the same frame.
		this.UpdateWalkState();
		this.UpdateTweak();
	}

	private void SetWalkState(EnemyInstanceHuman.WalkState state)
	{
		this.m_walkState = state;
		switch (this.m_walkState)
		{
		case EnemyInstanceHuman.WalkState.Moving:
			// The starting squared distance seeds the overshoot test in UpdateWalkState.
			this.m_prevDistanceToTarget = Vector3.SqrMagnitude(this.m_transform.position - this.m_targetNode.transform.position);
			this.m_behaviour.RunTo(this.m_targetNode.transform.position);
			break;
		case EnemyInstanceHuman.WalkState.AtNode:
			this.OnNode();
			break;
		case EnemyInstanceHuman.WalkState.AtEnd:
			this.OnEnd();
			break;
		}
	}

	private void Attack()
	{
		// The path starts at the spawn node, so the first target is index 1 and the path needs at
		// least two nodes.
		this.m_movingPath = this.m_navigationPath.GetPath(this.m_spawnNode, this.m_fireNode);
		this.m_targetNodeID = 1;
		this.m_targetNode = this.m_movingPath[this.m_targetNodeID];
		this.SetWalkState(EnemyInstanceHuman.WalkState.Moving);
	}

	private void OnNode()
	{
		// The first waypoint after the spawn node is passed through without stopping.
		if (this.m_targetNodeID <= 1)
		{
			this.MoveToNextNode();
			return;
		}
		// A waypoint someone else holds is skipped, so this enemy does not stop on top of another.
		if (this.m_targetNode.IsOccupied())
		{
			this.MoveToNextNode();
			return;
		}
		// A spy at a fire point takes cover and stays AtNode until the behaviour reports Checking.
		if (this.m_enemyType.ThreatStatus == EnemyTypeData.ThreatStatusType.Spy && this.m_targetNode.m_nodeType == NavigationNode.NodeType.Fire)
		{
			this.m_behaviour.CoverEnter();
			return;
		}
		// Types that shoot while passing stop and fire here and reserve the node; MoveToNextNode
		// releases it again when Checking moves them on.
		if (this.m_enemyType.ShootDuringPassPoints && this.m_targetNode.m_nodeType == NavigationNode.NodeType.Fire)
		{
			this.m_behaviour.Fire();
			this.m_targetNode.AddOccupant(this);
			return;
		}
		this.MoveToNextNode();
	}

	private void OnEnd()
	{
		switch (this.m_enemyType.ThreatStatus)
		{
		case EnemyTypeData.ThreatStatusType.Civilian:
			this.OnDead();
			return;
		case EnemyTypeData.ThreatStatusType.Spy:
			GameplayManager.m_Instance.ProcessGameEvent(GameplayManager.GameEvent.SpyReachedEnd);
			this.OnDead();
			return;
		case EnemyTypeData.ThreatStatusType.Kamikaze:
			// A kamikaze stays AtEnd with no change-position countdown.
			this.m_behaviour.PrepareSuicide();
			break;
		default:
			this.m_behaviour.Fire();
			// The other types fire from the end node; the path is dropped and, if the type changes
			// positions, the countdown for UpdateEnemyAtEnd starts.
			this.m_movingPath = null;
			if (this.m_enemyType.ChangePositions)
			{
				this.m_timeLeftToChangePosition = this.m_enemyType.ChangePositionsTime;
			}
			break;
		}
	}

	private void MoveToNextNode()
	{
		// This releases any reservation on the node being left, but never on the spawn node.
		if (this.m_targetNode != this.m_spawnNode)
		{
			this.m_targetNode.RemoveOccupant(this);
		}
		this.m_targetNodeID++;
		this.m_targetNode = this.m_movingPath[this.m_targetNodeID];
		// From the second waypoint on, the spawn node is freed. For example, on path [S, A, B, F],
		// leaving A moves the index to 2 and releases S.
		if (this.m_targetNodeID > 1)
		{
			this.m_spawnNode.RemoveOccupant(this);
		}
		this.SetWalkState(EnemyInstanceHuman.WalkState.Moving);
	}

	private void UpdateWalkState()
	{
		switch (this.m_walkState)
		{
		case EnemyInstanceHuman.WalkState.Spawn:
			if (!this.m_behaviour.Spawning)
			{
				this.Attack();
			}
			break;
		case EnemyInstanceHuman.WalkState.Moving:
		{
			float distanceToTarget = Vector3.SqrMagnitude(this.m_transform.position - this.m_targetNode.transform.position);
			// Arrival means being within 0.1 squared units (about 0.32 units) or the first frame
			// the distance grows, which catches a runner that stepped past the node between
			// frames.
			if (distanceToTarget < 0.1f || distanceToTarget > this.m_prevDistanceToTarget)
			{
				// The last index is the path's destination, so the enemy is eased exactly onto it
				// and the end actions run; any other node runs OnNode.
				if (this.m_targetNodeID == this.m_movingPath.Count - 1)
				{
					this.SetPositionTweak(this.m_targetNode.transform.position);
					this.SetWalkState(EnemyInstanceHuman.WalkState.AtEnd);
				}
				else
				{
					this.SetWalkState(EnemyInstanceHuman.WalkState.AtNode);
				}
			}
			else
			{
				this.m_prevDistanceToTarget = distanceToTarget;
			}
			break;
		}
		case EnemyInstanceHuman.WalkState.AtNode:
			if (base.GetComponent<EnemyBehaviourHuman>().Checking)
			{
				this.MoveToNextNode();
			}
			break;
		case EnemyInstanceHuman.WalkState.AtEnd:
			this.UpdateEnemyAtEnd();
			break;
		}
	}

	private void UpdateEnemyAtEnd()
	{
		// Counting only runs once started. Crossing zero calls ChangePosition once, which either
		// starts a new walk or restarts the countdown when no node is free.
		if (this.m_timeLeftToChangePosition >= 0f)
		{
			this.m_timeLeftToChangePosition -= Time.deltaTime;
			if (this.m_timeLeftToChangePosition < 0f)
			{
				this.ChangePosition();
			}
		}
	}

	private void OnCoverDestroyed(GameObject cover)
	{
		NavigationNode currentNavigationNode = this.GetCurrentNavigationNode();
		// Only an enemy standing at a node whose cover is the destroyed object moves away.
		if (currentNavigationNode && currentNavigationNode.HaveCover(cover))
		{
			this.ChangePosition();
		}
	}

	private bool ChangePosition()
	{
		if (this.m_behaviour.Dead)
		{
			return false;
		}
		NavigationNode navigationNode = null;
		// Unlike TryToPlace, spies are also filtered by target distance here.
		List<NavigationNode> candidates = NavigationPath.FilterNodesByDistance(this.m_navigationPath.GetUnoccupiedFireNodes(), this.m_enemyType.TargetDistance);
		// With covers allowed, a random covered node is preferred; if there is none, any candidate
		// is taken at random.
		if (this.m_enemyType.AllowCovers)
		{
			List<NavigationNode> coverCandidates = candidates.FindAll((NavigationNode node) => node.HaveCover());
			if (coverCandidates.Count > 0)
			{
				// The integer overload of Random.Range excludes its maximum, so the index runs
				// from 0 to Count - 1.
				navigationNode = coverCandidates[UnityEngine.Random.Range(0, coverCandidates.Count)];
			}
		}
		if (navigationNode == null && candidates.Count > 0)
		{
			navigationNode = candidates[UnityEngine.Random.Range(0, candidates.Count)];
		}
		if (navigationNode == null)
		{
			// When no node is free, the enemy stays put and tries again after the type's change
			// interval.
			this.m_timeLeftToChangePosition = this.m_enemyType.ChangePositionsTime;
			return false;
		}
		// The current node and the fire node are released and the new one reserved as the fire node
		// before the path is built, so no other enemy can claim it on the way.
		NavigationNode targetNode = this.m_targetNode;
		targetNode.RemoveOccupant(this);
		this.m_fireNode.RemoveOccupant(this);
		navigationNode.AddOccupant(this);
		this.m_fireNode = navigationNode;
		// The new path starts at the node the enemy stood on, so index 1 is its first new step.
		this.m_movingPath = this.m_navigationPath.GetPath(targetNode, navigationNode);
		this.m_targetNodeID = 1;
		this.m_targetNode = this.m_movingPath[this.m_targetNodeID];
		this.SetWalkState(EnemyInstanceHuman.WalkState.Moving);
		return true;
	}

	private void SetPositionTweak(Vector3 targetPos)
	{
		this.m_tweakTarget = targetPos;
		Vector3 offset = this.m_tweakTarget - this.m_transform.position;
		// This velocity covers the remaining offset in TWEAK_TIME; for example, an offset of (0.2,
		// 0, 0.1) gives (0.4, 0, 0.2) per second.
		this.m_tweakSpeed = offset / TWEAK_TIME;
		this.m_tweakTimeLeft = TWEAK_TIME;
	}

	private void UpdateTweak()
	{
		if (this.m_tweakTimeLeft <= 0f)
		{
			return;
		}
		this.m_tweakTimeLeft -= Time.deltaTime;
		// The last frame sets the exact target instead of stepping, so uneven frame times leave no
		// leftover offset.
		if (this.m_tweakTimeLeft <= 0f)
		{
			this.m_transform.position = this.m_tweakTarget;
		}
		else
		{
			this.m_transform.position += this.m_tweakSpeed * Time.deltaTime;
		}
	}
}
