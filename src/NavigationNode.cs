/*
 * Marks a waypoint in a navigation graph with a role (spawn, walk or fire), a distance class and a
 * cover side. AddLinkedNode and RemoveLinkedNode keep links symmetric, and Awake caches the
 * distance to each linked node in the same order as m_linkedNodes. The search fields
 * m_passedDistance, m_distanceToFinish, m_euristic and m_pathParentNode are scratch state written
 * by NavigationPath.GetPath. Start collects nearby cover objects, and a node counts as occupied
 * while any occupant is registered on it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NavigationNode : MonoBehaviour
{
	public enum NodeType
	{
		Spawn = 0,
		Walk,
		Fire
	}
	
	public enum NodeDistanceType
	{
		Unknown = 0,
		Close,
		Medium,
		Far
	}

	/// <summary>
	/// Matching is exact and case-sensitive; any other string, such as "close" or null, gives
	/// Unknown.
	/// </summary>
	public static NodeDistanceType NodeDistanceTypeFromString( string str )
	{
		NodeDistanceType result = NodeDistanceType.Unknown;
		
		switch ( str )
		{
			case "Close":
				result = NodeDistanceType.Close;
				break;
			case "Medium":
				result = NodeDistanceType.Medium;
				break;
			case "Far":
				result = NodeDistanceType.Far;
				break;
		}
		
		return result;
	}

	public enum NodeCoverType
	{
		None = 0,
		Center,
		Left,
		Right
	}
	
	private const float GIZMO_SIZE = 0.17f;
	
	public NodeType m_nodeType;
	public NodeDistanceType m_nodeDistanceType = NodeDistanceType.Unknown;
	public NodeCoverType m_nodeCoverType = NodeCoverType.None;
	
	/// <summary>
	/// Entry i holds the distance to m_linkedNodes[i] and is filled only in Awake. GetPath indexes
	/// both arrays with the same counter, so they must keep the same order and length.
	/// </summary>
	public float[] m_linkedNodeDistances;
	
	public bool m_alwaysCover = false;

	public float m_passedDistance = 0.0f;
	public float m_distanceToFinish = 0.0f;
	public float m_euristic = 0.0f;
	public NavigationNode m_pathParentNode = null;
	
	private List<GameObject> m_nodeCovers = null;
	
	public bool m_drawNode = false;	

	/// <summary>
	/// Duplicates are allowed: an occupant added twice must be removed twice before IsOccupied
	/// returns false, since Remove drops only the first match.
	/// </summary>
	private List<object> m_occupants = new List<object>();
	
	public List<NavigationNode> m_linkedNodes = new List<NavigationNode>();
	public List<NavigationNode> LinkedNodes
	{
		get { return m_linkedNodes; }
	}

	public NodeCoverType CoverType
	{
		get { return m_nodeCoverType; }
	}

	public void AddOccupant( object occupant )
	{
		m_occupants.Add( occupant );
	}

	public void RemoveOccupant( object occupant )
	{
		m_occupants.Remove( occupant );
	}

	public bool IsOccupied()
	{
		return m_occupants.Count > 0;
	}
	
	public void FindAndStoreNearestCovers()
	{
		m_nodeCovers = EnemiesCoversController.Instance.GetCoversNearPoint(transform.position,
			EnemiesManager.Instance.CoverCollectionRange);
	}
	
	public bool HaveCover(GameObject cover)
	{
		// m_nodeCovers stays null until Start has called FindAndStoreNearestCovers.
		return m_nodeCovers.IndexOf(cover) >= 0;
	}
	
	public bool HaveCover()
	{
		// m_alwaysCover overrides the list. Otherwise a destroyed (null) entry or an exploded
		// cover does not count.
		if (m_alwaysCover) return true;
		
		foreach (GameObject coverObject in m_nodeCovers)
		{
			if (coverObject == null) continue;
			
			EnemyCover cover = coverObject.GetComponent<EnemyCover>();
            if (cover != null && !cover.Exploded)
                return true;
		}
		
		return false;
	}
	
	public void AddLinkedNode( NavigationNode linkedNode )
	{
		m_linkedNodes.Add( linkedNode );
		// Both nodes are updated, so each side lists the other; linking the same pair twice adds a
		// duplicate entry to both lists.
		linkedNode.m_linkedNodes.Add( this );
	}
	
	public void RemoveLinkedNode( NavigationNode linkedNode )
	{
		m_linkedNodes.Remove( linkedNode );
		linkedNode.m_linkedNodes.Remove( this );
	}

	public void Awake()
	{
		m_linkedNodeDistances = new float[ m_linkedNodes.Count ];
		int i = 0;
		foreach ( NavigationNode n in m_linkedNodes )
			m_linkedNodeDistances[ i++ ] = DistanceToNode( n );
	}
	
	public void Start()
	{
		FindAndStoreNearestCovers();
	}
	
	public float DistanceToNode( NavigationNode node )
	{
		// Straight-line distance between node positions, not a distance measured along links.
		return Vector3.Magnitude( transform.position - node.transform.position);
	}

}
