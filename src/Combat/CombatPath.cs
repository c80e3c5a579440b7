using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A path laid on a combat page: the nodes that units walk from first to last (or last to first
/// when reversed). loop sends walkers from node loopEnd back to node loopBegin, reverse turns them
/// round between reverseBegin and reverseEnd (those indices count from 1). The page hands out paths
/// by type, and counts the groups using each.
/// </summary>
public class CombatPath : MonoBehaviour
{
	public ECombatPathType			type		= ECombatPathType.Road;
	public List<CombatPathNode>		nodes		= new List<CombatPathNode>();

	public bool						loop;
	public int						loopBegin;
	public int						loopEnd;

	public bool						reverse;
	public int						reverseBegin;
	public int						reverseEnd;

	private int						m_numberOfGroupsOnPath;

	public int nodeCount { get { return nodes.Count; } }

	public int NumberOfGroupsOnPath { get { return m_numberOfGroupsOnPath; } }

	/// <summary>
	/// The page the path lies on (the nearest page above it).
	/// </summary>
	public CombatPage CombatPage
	{
		get
		{
			Transform parent = transform.parent;
			while (parent != null)
			{
				CombatPage page = parent.GetComponent<CombatPage>();
				if (page != null)
				{
					return page;
				}
				parent = parent.parent;
			}
			return null;
		}
	}

	/// <summary>
	/// Where the path leads: its last node.
	/// </summary>
	public Vector3 Destination
	{
		get { return nodes.Count > 0 ? nodes[nodes.Count - 1].pos : transform.position; }
	}

	public CombatPathNode GetNode(int index)
	{
		return nodes[index];
	}

	/// <summary>
	/// Where walkers start: the last node when the path is walked backwards.
	/// </summary>
	public CombatPathNode GetFirstNode(bool reversed)
	{
		return reversed ? nodes[nodes.Count - 1] : nodes[0];
	}

	public void IncrementNumberOfGroupsOnPath()
	{
		++m_numberOfGroupsOnPath;
	}

	public void DecrementNumberOfGroupsOnPath()
	{
		if (m_numberOfGroupsOnPath > 0)
		{
			--m_numberOfGroupsOnPath;
		}
	}
}
