/*
 * Drives a jeep along a spline built from the navigation graph. TryToPlace takes a spawn node from
 * the path. OnSpawn walks the graph links from that node into a list of points, builds a hierarchy
 * of empty GameObjects at those points for the SplineController, and starts it moving, looping if
 * the walk returned to the spawn node. State changes reach other components on the object through
 * SendMessage as DoMove and DoStop. When the spline ends, a spy jeep reports that the caravan
 * reached the end. On death, the spline and model stop and the object is deactivated after a
 * delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyInstanceJeep : EnemyInstance
{
	private enum State
	{
		None = -1,
		Moving,
		Stop,
		AtNode,
		AtEnd
	}

	private const float m_targetDistance = 5f;

	private NavigationNode m_spawnNode;

	private int m_targetNodeID;

	private EnemyInstanceJeep.State m_state;

	private SplineController m_splineController;

	private EnemyTypeDataJeep m_enemyType;

	private NavigationPath m_navigationPath;

	private GameObject m_splineRoot;

	/// <summary>
	/// Counts the splines this instance has built; the count is appended to each root's name so
	/// successive roots get distinct names.
	/// </summary>
	private int m_numberJeepPath;

	private Vector3[] m_jeepPath;

	private bool m_loopPath;

	private EnemyModelJeep m_enemyModelJeep;

	private EnemyBehaviourJeep m_behaviour;

	/// <summary>
	/// Hit data from the hit that stopped the car, sent along with DoStop; null until OnStopCar
	/// runs.
	/// </summary>
	private HitParametersObject m_driverHitParams;

	private Vector3 m_gizmoCubeSize = new Vector3(1f, 1f, 1f);

	private Vector3 m_gizmoCubePosition = Vector3.zero;

	protected override void SetEnemyType(EnemyTypeData enemyType)
	{
		this.m_enemyType = (enemyType as EnemyTypeDataJeep);
	}

	public override EnemyTypeData GetEnemyType()
	{
		return this.m_enemyType;
	}

	protected override void SetPath(BasePath path)
	{
		this.m_navigationPath = (path as NavigationPath);
	}

	public override bool Firing()
	{
		return false;
	}

	public override bool IsDead()
	{
		return this.m_behaviour.Dead;
	}

	private void Start()
	{
		// OnSpawn looks the controller up again and registers the end callback itself before using
		// it.
		this.m_splineController = base.GetComponentInChildren<SplineController>();
		this.m_splineController.SetOnEndCallback(new OnEndCallback(this.OnPathEnd));
		this.m_enemyModelJeep = base.GetComponent<EnemyModelJeep>();
		this.m_driverHitParams = null;
		Debug.Log("EnemyModelJeep = " + (this.m_enemyModelJeep != null));
		this.SetState(EnemyInstanceJeep.State.Moving);
	}

	private void CreateSplinePath(Vector3[] path)
	{
		// A null or empty point list builds nothing and leaves the controller's earlier settings
		// in place.
		if (path != null && path.Length > 0)
		{
			this.m_numberJeepPath++;
			this.m_splineRoot = new GameObject("JeepSplinePath" + this.m_numberJeepPath.ToString());
			for (int i = 0; i < path.Length; i++)
			{
				GameObject splineNode = new GameObject("Node" + i.ToString());
				splineNode.transform.position = path[i];
				splineNode.transform.parent = this.m_splineRoot.transform;
			}
			this.m_splineController.SplineRoot = this.m_splineRoot;
			this.m_splineController.Duration = this.m_enemyType.m_jeepDrivingTime;
			// Looping routes close the spline back to its first point and repeat; open routes play
			// once.
			this.m_splineController.AutoClose = this.m_loopPath;
			this.m_splineController.WrapMode = ((!this.m_loopPath) ? eWrapMode.ONCE : eWrapMode.LOOP);
		}
	}

	/// <summary>
	/// Walks the links from the spawn node the jeep was placed at, taking the first link unless that leads straight
	/// back to the previous node. The walk is capped at the node count, so a cyclic graph still
	/// ends; reaching the spawn node again marks the route as a loop.
	/// </summary>
	private void GetJeepPath()
	{
		this.m_loopPath = false;
		List<Vector3> points = new List<Vector3>();
		int stepsLeft = this.m_navigationPath.Nodes.Count;
		NavigationNode randomSpawnNode = this.m_spawnNode;
		NavigationNode currentNode = randomSpawnNode;
		NavigationNode previousNode = randomSpawnNode;
		NavigationNode nextNode = randomSpawnNode;
		points.Add(randomSpawnNode.transform.position);
		while (stepsLeft > 0 && currentNode.LinkedNodes.Count > 0)
		{
			nextNode = currentNode.LinkedNodes[0];
			// Turning back is avoided only when another link exists, so at a dead end the walk
			// returns along the same link.
			if (nextNode == previousNode && currentNode.LinkedNodes.Count > 1)
			{
				nextNode = currentNode.LinkedNodes[1];
			}
			// The final step adds no point, so at most as many points as there are nodes are
			// collected. For example, on a ring S-A-B-C-S with 4 nodes the points are S, A, B, C,
			// and the last step reaches S and marks a loop.
			if (stepsLeft > 1)
			{
				points.Add(nextNode.transform.position);
			}
			if (nextNode == randomSpawnNode)
			{
				this.m_loopPath = true;
			}
			previousNode = currentNode;
			currentNode = nextNode;
			stepsLeft--;
		}
		this.m_jeepPath = points.ToArray();
	}

	private void DestroyJeepPath()
	{
		UnityEngine.Object.Destroy(this.m_splineRoot);
		this.m_splineRoot = null;
	}

	private void SetState(EnemyInstanceJeep.State state)
	{
		Debug.Log("State = " + state);
		this.m_state = state;
		switch (this.m_state)
		{
		case EnemyInstanceJeep.State.Moving:
			// With RequireReceiver, Unity logs an error if no component on this object handles
			// DoMove.
			base.SendMessage("DoMove", Vector3.zero, SendMessageOptions.RequireReceiver);
			break;
		case EnemyInstanceJeep.State.Stop:
			base.SendMessage("DoStop", this.m_driverHitParams, SendMessageOptions.RequireReceiver);
			break;
		case EnemyInstanceJeep.State.AtNode:
			this.OnNode();
			break;
		case EnemyInstanceJeep.State.AtEnd:
			this.OnEnd();
			break;
		}
	}

	private void OnNode()
	{
		this.MoveToNextNode();
	}

	private void OnEnd()
	{
		// A looping route starts over from index 0; an open route stops the car.
		if (this.m_loopPath)
		{
			this.m_targetNodeID = 0;
			this.SetState(EnemyInstanceJeep.State.Moving);
		}
		else
		{
			this.SetState(EnemyInstanceJeep.State.Stop);
		}
	}

	private void MoveToNextNode()
	{
		this.m_targetNodeID++;
		this.SetState(EnemyInstanceJeep.State.Moving);
	}

	public override bool TryToPlace()
	{
		// Placement always reports success and adds no occupant.
		this.m_spawnNode = this.m_navigationPath.GetRandomSpawnNode();
		return true;
	}

	public override void OnSpawn()
	{
		// The behaviour is fetched here, so IsDead needs OnSpawn to have run.
		this.m_behaviour = base.GetComponent<EnemyBehaviourJeep>();
		this.GetJeepPath();
		base.transform.position = this.m_spawnNode.transform.position;
		this.m_splineController = base.GetComponentInChildren<SplineController>();
		this.CreateSplinePath(this.m_jeepPath);
		this.m_splineController.SetOnEndCallback(new OnEndCallback(this.OnPathEnd));
		this.m_splineController.StartMoving();
		// DoMove is sent only if Start has already found the model component.
		if (this.m_enemyModelJeep)
		{
			this.SetState(EnemyInstanceJeep.State.Moving);
		}
	}

	public void OnDead(float time)
	{
		this.m_splineController.StopMoving();
		// The jeep model is hidden at once, while the generated spline root stays until
		// WaitAndDestroy runs after time seconds.
		this.m_enemyModelJeep.GetJeep().SetActiveRecursively(false);
		base.StartCoroutine(this.WaitAndDestroy(time));
	}

	private IEnumerator WaitAndDestroy(float time)
	{
		yield return new WaitForSeconds(time);
		EnemiesManager.Instance.DeactivateEnemy(this);
		// The generated spline objects are destroyed after deactivation, so roots from earlier
		// spawns do not pile up.
		this.DestroyJeepPath();
		yield break;
	}

	public void OnStopCar(HitParametersObject hitParams)
	{
		this.m_splineController.StopMoving();
		// The spline stops and the hit is stored before the state change, because SetState sends
		// m_driverHitParams with DoStop.
		this.m_driverHitParams = hitParams;
		this.SetState(EnemyInstanceJeep.State.Stop);
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawCube(this.m_gizmoCubePosition, this.m_gizmoCubeSize);
	}

	public override NavigationNode GetCurrentNavigationNode()
	{
		return null;
	}

	public void OnPathEnd()
	{
		// Called by the SplineController through the callback registered in Start and OnSpawn;
		// only spy jeeps raise a game event.
		if (this.m_enemyType.ThreatStatus == EnemyTypeData.ThreatStatusType.Spy)
		{
			GameplayManager.m_Instance.ProcessGameEvent(GameplayManager.GameEvent.CaravanReachedEnd);
		}
	}
}
