/*
 * Keeps buildings as nodes and a list of two-ended connections between them, each recording the
 * path location used at either end. Routes are found by searching those connections depth first,
 * turning each hop so it runs from the node being left toward the next one. Other helpers pick
 * random nodes, optionally skipping bridges, given nodes or nodes without a trunk path. Nodes must
 * be added before they can be connected, since ConnectNodes checks membership.
 */
using UnityEngine;
using System.Collections;
using Polenter.Serialization;
using System.Collections.Generic;

public class PathLocale
{
	public PathLocale()
	{
	}

	public void AddNode(Building p)
	{
		// Also points the building back at this locale through SetLocale.
		m_Nodes.Add(p);
		p.SetLocale(this);
	}

	public void RemoveNode(Building p)
	{
		m_Nodes.Remove(p);
	}

	public virtual void Clear()
	{
		// Empties both nodes and connections; subclasses may override it.
		m_Nodes.Clear();
		m_Connections.Clear();
	}

	public int GetNumNodes()
	{
		return m_Nodes.Count;
	}

	public IEnumerable<Building> GetNodes()
	{
		return m_Nodes;
	}

	public bool ConnectsToTrunk()
	{
		// False for an empty locale; stops at the first node whose trunk path is non-null.
		bool result = false;
		foreach (Building b in m_Nodes)
		{
			result = (null != b.GetPath(PathLocation.Trunk));
			if (result)
			{
				break;
			}
		}
		return result;
	}

	public List<Building> GetNodesConnectingToTrunk()
	{
		List<Building> result = new List<Building>();
		foreach (Building b in m_Nodes)
		{
			if (null != b.GetPath(PathLocation.Trunk))
			{
				result.Add(b);
			}
		}
		return result;
	}

	public Building GetRandomNodeConnectingToTrunk()
	{
		// Null when no node reaches the trunk.
		Building result = null;
		List<Building> connectingnodes = GetNodesConnectingToTrunk();
		int num = connectingnodes.Count;
		if (num > 0)
		{
			int randomindex = FGRandom.GetRandomIntExcludingMax(num);
			result = connectingnodes[randomindex];
		}
		return result;
	}

	public void ConnectNodes(LocaleNodeConnection connection)
	{
		// Adds the connection only when both ends are already nodes here and no connection joins
		// them in either order, so B-to-A is refused once A-to-B exists; refusals are silent.
		bool bNodesInLocale = m_Nodes.Contains(connection.NodeFrom) && m_Nodes.Contains(connection.NodeTo);
		bool bAlreadyConnected = NodesAreDirectlyConnected(connection.NodeFrom, connection.NodeTo);
		if (bNodesInLocale && !bAlreadyConnected)
		{
			m_Connections.Add(connection);
		}
	}

	public bool NodesAreDirectlyConnected(Building nodefrom, Building nodeto)
	{
		bool bConnected = false;
		foreach (LocaleNodeConnection connection in m_Connections)
		{
			// Orientation is ignored: any result other than None counts.
			bConnected = (ConnectionType.None != connection.Connects(nodefrom, nodeto));
			if (bConnected)
			{
				break;
			}
		}
		return bConnected;
	}

	//-----------------------------------------------------------------------
	//	Get a direct connection between the specified nodes
	//-----------------------------------------------------------------------
	private bool GetDirectNodeConnection(Building nodefrom, Building nodeto, ref LocaleNodeConnection result)
	{
		// Writes result only on success, oriented so NodeFrom is nodefrom; a reversed match hands
		// back a new object from Reversed, not the stored connection.
		bool bConnected = false;
		foreach (LocaleNodeConnection connection in m_Connections)
		{
			ConnectionType type = connection.Connects(nodefrom, nodeto);
			bConnected = (ConnectionType.None != type);
			if (bConnected)
			{
				result = (ConnectionType.Forwards == type) ? connection : connection.Reversed();
				break;
			}
		}
		return bConnected;
	}

	//-----------------------------------------------------------------------
	//	Get an indirect connection between the specified nodes
	//-----------------------------------------------------------------------
	protected bool GetIndirectNodeConnection(Building nodefrom, Building nodeto, List<LocaleNodeConnection> resultlist, List<Building> ignorenodelist)
	{
		// Depth-first search from nodefrom. ignorenodelist is shared by every recursive call and
		// only grows, so a node added once is skipped for the rest of the search; the route
		// returned is the first one reached, not necessarily the shortest.
		bool bConnected = false;
		List<LocaleNodeConnection> allconnections = GetConnectionsForNodeExcluding(nodefrom, ignorenodelist);
		foreach (LocaleNodeConnection subconnection in allconnections)
		{
			Building othernode = subconnection.GetOtherNode(nodefrom);
			LocaleNodeConnection nodefromtosub = null;
			ConnectionType subtype = subconnection.Connects(nodefrom, othernode);
			// Each hop is turned to run from nodefrom toward the other node before it is stored,
			// so the result reads as a chain from start to end.
			LocaleNodeConnection nodelinkconnection = (ConnectionType.Forwards == subtype) ? subconnection : subconnection.Reversed();
			// Example: connections A-B and C-B, route A to C: A's connection leads to B, then the
			// direct lookup turns C-B into B-C, giving [A-B, B-C].
			if (GetDirectNodeConnection(othernode, nodeto, ref nodefromtosub))
			{
				resultlist.Add(nodelinkconnection);
				resultlist.Add(nodefromtosub);
				bConnected = true;
				break;
			}
			else
			{
				List<LocaleNodeConnection> subresult = new List<LocaleNodeConnection>();
				// The node stays in the list even when this branch fails, so later branches avoid
				// it too.
				ignorenodelist.Add(nodefrom);	// Exclude this node because we've already checked it implicitly (especially if the other node is the from in another connection)
				if (GetIndirectNodeConnection(othernode, nodeto, subresult, ignorenodelist))
				{
					resultlist.Add(nodelinkconnection);
					resultlist.AddRange(subresult);
					bConnected = true;
					break;
				}
			}
		}
		return bConnected;
	}

	//-----------------------------------------------------------------------
	//	Get a list of connections between the provided nodes
	//-----------------------------------------------------------------------
	public List<LocaleNodeConnection> GetConnectionRoute(Building nodefrom, Building nodeto)
	{
		// An empty list means no route; a direct link gives a single entry, otherwise the chain of
		// oriented hops.
		List<LocaleNodeConnection> result = new List<LocaleNodeConnection>();
		LocaleNodeConnection directconnection = null;
		if (GetDirectNodeConnection(nodefrom, nodeto, ref directconnection))
		{
			result.Add(directconnection);
		}
		else
		{
			List<Building> ignorenodelist = new List<Building>();
			GetIndirectNodeConnection(nodefrom, nodeto, result, ignorenodelist);
		}
		return result;
	}

	//-----------------------------------------------------------------------
	//	Get a list of all connections attached to a specific node
	//-----------------------------------------------------------------------
	private List<LocaleNodeConnection> GetConnectionsForNode(Building node)
	{
		List<LocaleNodeConnection> result = new List<LocaleNodeConnection>();
		foreach (LocaleNodeConnection connection in m_Connections)
		{
			if (connection.HasNode(node))
			{
				result.Add(connection);
			}
		}
		return result;
	}

	protected List<LocaleNodeConnection> GetConnectionsForNodeExcluding(Building node, List<Building> ignorenodelist)
	{
		// Keeps a connection only if its far end is not in ignorenodelist, which is how the
		// indirect search avoids revisiting nodes.
		List<LocaleNodeConnection> result = new List<LocaleNodeConnection>();
		foreach (LocaleNodeConnection connection in m_Connections)
		{
			if (connection.HasNode(node))
			{
				Building othernode = connection.GetOtherNode(node);
				if (!ignorenodelist.Contains(othernode))
				{
					result.Add(connection);
				}
			}
		}
		return result;
	}

	public void CheckConnected()
	{
		foreach (Building fb in m_Nodes)
		{
			foreach (Building tb in m_Nodes)
			{
				if (fb != tb)
				{
				}
			}
		}
	}

	public virtual Building GetRandomNode(Character c)
	{
		// The Character argument is unused in each of the four virtual overloads here; each one
		// falls through to its protected version.
		return GetRandomNode();
	}

	protected Building GetRandomNode()
	{
		Building result = null;
		int num = m_Nodes.Count;
		if (num > 0)
		{
			int randomindex = FGRandom.GetRandomIntExcludingMax(num);
			result = m_Nodes[randomindex];
		}
		return result;
	}

	public virtual Building GetRandomNodeExcludingBridges(Character c)
	{
		return GetRandomNodeExcludingBridges();
	}

	protected Building GetRandomNodeExcludingBridges()
	{
		// Null when the locale is empty or holds only bridges.
		Building result = null;
		int numnodes = m_Nodes.Count;
		if (numnodes > 0)
		{
			List<Building> availabletargets = new List<Building>();
			foreach (Building building in m_Nodes)
			{
				if (!(building is Bridge))
				{
					availabletargets.Add(building);
				}
			}
			int numavailabletargets = availabletargets.Count;
			if (numavailabletargets > 0)
			{
				int randomindex = FGRandom.GetRandomIntExcludingMax(numavailabletargets);
				result = availabletargets[randomindex];
			}
		}
		return result;
	}

	public virtual Building GetRandomOtherNode(Building notthisone, Character c)
	{
		return GetRandomOtherNode(notthisone);
	}

	protected Building GetRandomOtherNode(Building notthisone)
	{
		Building result = null;
		// If notthisone is not a node here, any node may be returned.
		if (m_Nodes.Contains(notthisone))
		{
			int numnodes = m_Nodes.Count;
			if (numnodes > 1) // don't pick the same one we already dpw
			{
				// Draws from the first numnodes-1 slots and swaps a hit on notthisone for the last
				// node, so each other node maps to exactly one index. Example: nodes A, B, C
				// excluding B: index 0 gives A, index 1 gives B and is replaced by C.
				int randomindex = FGRandom.GetRandomIntExcludingMax(numnodes - 1);
				result = m_Nodes[randomindex];
				if (result == notthisone)
				{
					result = m_Nodes[numnodes-1];
				}
			}
		}
		else
		{
			result = GetRandomNode();
		}
		return result;
	}

	protected Building GetRandomOtherNode(List<Building> notthese)
	{
		Building result = null;
		int numnodes = m_Nodes.Count;
		// Needs at least two nodes even when notthese is empty; null when every node is excluded.
		if (numnodes > 1) // don't pick the same one we already dpw
		{
			List<Building> availabletargets = new List<Building>(m_Nodes);
			foreach (Building ignoretarget in notthese)
			{
				if (availabletargets.Contains(ignoretarget))
				{
					availabletargets.Remove(ignoretarget);
				}
			}
			int numavailabletargets = availabletargets.Count;
			if (numavailabletargets > 0)
			{
				int randomindex = FGRandom.GetRandomIntExcludingMax(numavailabletargets);
				result = availabletargets[randomindex];
			}
		}
		return result;
	}

	public virtual Building GetRandomOtherNodeExcludingBridges(Building notthisone, Character c)
	{
		return GetRandomOtherNodeExcludingBridges(notthisone);
	}

	protected Building GetRandomOtherNodeExcludingBridges(Building notthisone)
	{
		Building result = null;
		// Here bridges and notthisone are filtered into a fresh list, so null is returned when no
		// non-bridge other node exists.
		if (m_Nodes.Contains(notthisone))
		{
			int numnodes = m_Nodes.Count;
			if (numnodes > 1) // don't pick the same one we already dpw
			{
				List<Building> availabletargets = new List<Building>();
				foreach (Building building in m_Nodes)
				{
					if (!(building is Bridge) && building != notthisone)
					{
						availabletargets.Add(building);
					}
				}
				int numavailabletargets = availabletargets.Count;
				if (numavailabletargets > 0)
				{
					int randomindex = FGRandom.GetRandomIntExcludingMax(numavailabletargets);
					result = availabletargets[randomindex];
				}
			}
		}
		else
		{
			result = GetRandomNodeExcludingBridges();
		}
		return result;
	}

	protected Building GetRandomOtherNodeExcludingBridges(List<Building> notthese)
	{
		Building result = null;
		int numnodes = m_Nodes.Count;
		if (numnodes > 1) // don't pick the same one we already dpw
		{
			List<Building> availabletargets = new List<Building>();
			foreach (Building building in m_Nodes)
			{
				if (!(building is Bridge))
				{
					availabletargets.Add(building);
				}
			}
			foreach (Building ignoretarget in notthese)
			{
				// List.Remove does nothing for a building that is absent, so no Contains check is
				// needed.
				availabletargets.Remove(ignoretarget);
			}
			int numavailabletargets = availabletargets.Count;
			if (numavailabletargets > 0)
			{
				int randomindex = FGRandom.GetRandomIntExcludingMax(numavailabletargets);
				result = availabletargets[randomindex];
			}
		}
		return result;
	}

	protected List<Building> Nodes
	{
		// Subclasses get the live lists, so changes made through these properties act on this
		// locale directly.
		get { return m_Nodes; }
	}

	protected List<LocaleNodeConnection> Connections
	{
		get { return m_Connections; }
	}

	private List<Building> m_Nodes = new List<Building>();
	private List<LocaleNodeConnection> m_Connections = new List<LocaleNodeConnection>();
}
