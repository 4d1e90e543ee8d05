/*
 * Groups the NavigationNode children of one object into a path graph. Awake collects all nodes and
 * splits out the spawn and fire nodes. The query methods filter those lists by occupancy or
 * distance class, pick a random, closest or farthest node, or run a best-first search between two
 * nodes that keeps its scratch state on the nodes themselves. Inspector flags for direction,
 * distance and infinite spawning are checked by SuitableForDirectionInt, SuitableForDistanceStr
 * and InfinitySpawn, while UseForSpawn and ClearSpawnUsage toggle one usage flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class NavigationPath : BasePath
{
	private List<NavigationNode> m_nodes = null;
	public List<NavigationNode> Nodes
	{
		get { return m_nodes; }
	}

	private List<NavigationNode> m_spawnNodes = null;
	private List<NavigationNode> m_fireNodes = null;
	public List<NavigationNode> FireNodes
	{
		get { return m_fireNodes; }
	}
	
	/// <summary>
	/// SuitableForDirectionInt reads entry d-1 for each decimal digit d of its argument, so digits
	/// 1 to 9 map to entries 0 to 8.
	/// </summary>
	public bool[] m_direction = new bool[ 9 ];
	
	public bool m_distanceFar = true;
	public bool m_distanceMiddle = true;
	public bool m_distanceClose = true;
	public bool m_distanceVeryClose = true;
	
	public bool m_infinitySpawn = true;
	
	public bool m_drawNodes = true;
	
	public EnemyTypeData.ThreatStatusType m_threatStatus = EnemyTypeData.ThreatStatusType.General;

	public EnemyTypeData.ThreatStatusType ThreatStatus
	{
		get { return m_threatStatus; }
	}

	public EnemyTypeData.eMoveType m_moveType = EnemyTypeData.eMoveType.OnFoot;

	public EnemyTypeData.eMoveType MoveType
	{
		get { return m_moveType; }
	}
	
	
	#region Private
	void Awake()
	{
		m_nodes = new List<NavigationNode>( GetComponentsInChildren<NavigationNode>() );
		m_spawnNodes = new List<NavigationNode>();
		m_fireNodes = new List<NavigationNode>();
		
		foreach ( NavigationNode nn in m_nodes )
		{
			switch ( nn.m_nodeType )
			{
				case NavigationNode.NodeType.Spawn:
				{
					m_spawnNodes.Add( nn );
					break;
				}
				case NavigationNode.NodeType.Fire:
				{
					m_fireNodes.Add( nn );
					break;
				}
			}
		}
	}
	
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}
	
	/// <summary>
	/// FindAll builds a new list; the stored spawn or fire list is not changed.
	/// </summary>
	private List<NavigationNode> FilterUnoccupiedNodes( List<NavigationNode> nodes )
	{
		return nodes.FindAll(node => !node.IsOccupied() );
	}
	
	public List<NavigationNode> GetUnoccupiedSpawnNodes()
	{
		return FilterUnoccupiedNodes( m_spawnNodes );
	}
	
	public List<NavigationNode> GetUnoccupiedFireNodes()
	{
		return FilterUnoccupiedNodes( m_fireNodes );
	}

	/// <summary>
	/// Keeps only the nodes whose distance class is Unknown.
	/// </summary>
	public static List<NavigationNode> FilterUnknownDistanceNodes( List<NavigationNode> nodes )
	{
		return nodes.FindAll(node => node.m_nodeDistanceType == NavigationNode.NodeDistanceType.Unknown );
	}

	public static List<NavigationNode> FilterNodesByDistance( List<NavigationNode> nodes, NavigationNode.NodeDistanceType nodeDistanceType)
	{
		// Unknown means no filter, and the same list instance comes back rather than a copy. For
		// any other class the new list also keeps Unknown nodes: asking for Close on [Close, Far,
		// Unknown] gives [Close, Unknown].
		if (nodeDistanceType == NavigationNode.NodeDistanceType.Unknown) return nodes;
		
		return nodes.FindAll(node => node.m_nodeDistanceType == NavigationNode.NodeDistanceType.Unknown 
							|| node.m_nodeDistanceType == nodeDistanceType );
	}
	
	public static NavigationNode GetFarthestNode( List<NavigationNode> nodes, Vector3 posFrom )
	{
		// Squared distances keep the same order as real distances, so no square root is needed. An
		// empty list returns null, and on a tie the first node wins because the test is strict.
		float maxDist = float.NegativeInfinity;
		NavigationNode maxNode = null;
		
		foreach ( NavigationNode nn in nodes )
		{
			float dist = Vector3.SqrMagnitude( nn.transform.position - posFrom );
			if ( dist > maxDist )
			{
				maxDist = dist;
				maxNode = nn;
			}
		}
		
		return maxNode;
	}
	
	public static NavigationNode GetClosestNode( List<NavigationNode> nodes, Vector3 posFrom )
	{
		// Same scan as GetFarthestNode with the comparison reversed; an empty list returns null.
		float minDist = float.PositiveInfinity;
		NavigationNode minNode = null;
		
		foreach ( NavigationNode nn in nodes )
		{
			float dist = Vector3.SqrMagnitude( nn.transform.position - posFrom );
			if ( dist < minDist )
			{
				minDist = dist;
				minNode = nn;
			}
		}
		
		return minNode;
	}
	
	public NavigationNode GetRandomSpawnNode()
	{
		// Integer Random.Range excludes its upper bound, so the index runs from 0 to Count-1; with
		// no spawn nodes the index is 0 and the list access throws.
		return m_spawnNodes[ UnityEngine.Random.Range( 0, m_spawnNodes.Count ) ];
	}
	
	public NavigationNode GetRandomFireNode()
	{
		return m_fireNodes[ UnityEngine.Random.Range( 0, m_fireNodes.Count ) ];
	}
	
	public List<NavigationNode> GetPath( NavigationNode nodeStart, NavigationNode nodeFinish )
	{
		// A negative estimate marks a node as not yet reached; every node of this path is reset
		// before the search.
		foreach ( NavigationNode nn in m_nodes )
		{
			nn.m_euristic = -1.0f;
			nn.m_pathParentNode = null;
		}
		
		nodeStart.m_passedDistance = 0.0f;
		nodeStart.m_distanceToFinish = nodeStart.DistanceToNode( nodeFinish );
		nodeStart.m_euristic = nodeStart.m_passedDistance + nodeStart.m_distanceToFinish;
		
		List<NavigationNode> opened = new List<NavigationNode>();
		opened.Add( nodeStart );
		
		// opened stays sorted by estimate, so index 0 is the best candidate, and the search stops
		// when the finish node reaches the front.
		while ( opened.Count > 0 )
		{
			NavigationNode curNode = opened[ 0 ];
			
			if ( curNode == nodeFinish )
				break;
		
			opened.RemoveAt( 0 );
			
			int i = 0;
			
			foreach ( NavigationNode ln in curNode.m_linkedNodes )
			{
				// A node that already has a non-negative estimate is never reopened or improved,
				// so the first route that reaches a node fixes its parent. i still advances so it
				// stays aligned with m_linkedNodeDistances.
				if ( ln.m_euristic >= 0 )
				{
					i++;
					continue;
				}
				
				// Cost so far plus the cached link length: with the current node at 3, a link of 4
				// and a straight line of 5 to the finish, this gives 7 and an estimate of 12.
				ln.m_passedDistance = curNode.m_passedDistance + curNode.m_linkedNodeDistances[ i ];
				ln.m_distanceToFinish = ln.DistanceToNode( nodeFinish );
				ln.m_euristic = ln.m_passedDistance + ln.m_distanceToFinish;
				
				int j = 0;
				
				// Keeps opened sorted ascending: the new node goes before the first node whose
				// estimate is not smaller.
				while ( j < opened.Count && opened[ j ].m_euristic < ln.m_euristic )
					j++;
				
				ln.m_pathParentNode = curNode;
				opened.Insert( j, ln );
	
				i++;
			}
		}

		// The start node's parent stays null, so a call with start equal to finish also lands here
		// and returns null.
		if ( nodeFinish.m_pathParentNode == null ) // no path
		{
			Debug.LogError( "cannot reach finish node" );
			return null;
		}
		
		List<NavigationNode> nodes = new List<NavigationNode>();
		
		// Walks parent links back from the finish until the start's null parent, inserting at the
		// front so the list runs start to finish.
		while ( nodeFinish )
		{
			nodes.Insert( 0, nodeFinish );
			nodeFinish = nodeFinish.m_pathParentNode;
		}
		
		return nodes;
	}
	
	public NavigationNode GetClosestNode( Vector3 pos )
	{
		float minDist = float.PositiveInfinity;
		NavigationNode minNode = null;
		
		foreach ( NavigationNode nn in m_nodes )
		{
			float dist = Vector3.SqrMagnitude( nn.transform.position - pos );
			if ( dist < minDist )
			{
				minDist = dist;
				minNode = nn;
			}
		}
		
		return minNode;
	}

	private bool m_wasUsedForSpawn = false;

	public bool SuitableForDirectionInt( int dirValue )
	{
		if ( dirValue == 0 )
			return true;
		
		// Each decimal digit of dirValue names a direction, and any enabled one matches. For
		// example, 37 checks m_direction[6] and then m_direction[2]. A value of 0 accepts
		// everything, and a negative value skips the loop and returns false.
		for ( ; dirValue > 0; dirValue /= 10 )
		{
			int v = dirValue % 10;
			if ( m_direction[ v - 1 ] )
				return true;
		}
		
		return false;
	}
	
	public bool SuitableForDistanceStr( string distanceValue )
	{
		// Tokens are not trimmed or lower-cased, so "far, close" yields " close", which reaches
		// the default branch.
		string[] vals = distanceValue.Split( new char[] { ',' } );
		
		foreach ( string v in vals )
		{
 			switch ( v )
			{
				case "far":
				{
					if ( m_distanceFar )
						return true;
						
					break;
				}
				case "middle":
				{
					if ( m_distanceMiddle )
						return true;
						
					break;
				}
				case "close":
				{
					if ( m_distanceClose )
						return true;
						
					break;
				}
				case "veryclose":
				{
					if ( m_distanceVeryClose )
						return true;
						
					break;
				}
				default:
				{
					Assert.Throw( "unknown distance type \"" + v + "\"" );
					break;
				}
			}
		}
		
		return false;
	}
	
	public bool InfinitySpawn
	{
		get { return m_infinitySpawn; }
	}
	
	public bool WasUsedForSpawn
	{
		get { return m_wasUsedForSpawn; }
	}
	
	public void ClearSpawnUsage()
	{
		m_wasUsedForSpawn = false;
	}
	
	public void UseForSpawn()
	{
		m_wasUsedForSpawn = true;
	}
	
	public int UnderlyingFiringNodesCount()
	{
		// Counts fire nodes by searching the children again rather than reading m_fireNodes, so
		// the result reflects the current children.
		NavigationNode[] nodes = GetComponentsInChildren<NavigationNode>();
		int count = 0;
		
		foreach (NavigationNode n in nodes)
		{
			if (n.m_nodeType == NavigationNode.NodeType.Fire)
				count++;
		}
		
		return count;
	}

	#endregion
}
