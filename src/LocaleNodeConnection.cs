/*
 * Records a link between two buildings and the path location used at each end; Connects reports
 * whether a given pair matches it and in which order, GetOtherNode walks across it, and Reversed
 * builds a new copy with the ends swapped.
 */
using UnityEngine;

using Polenter.Serialization;

public class LocaleNodeConnection
{
	public LocaleNodeConnection(Building nodefrom, PathLocation locfrom, Building nodeto, PathLocation locto)
	{
		NodeFrom = nodefrom;
		LocationFrom = locfrom;
		NodeTo = nodeto;
		LocationTo = locto;
	}

	public ConnectionType Connects(Building nodefrom, Building nodeto)
	{
		ConnectionType result = ConnectionType.None;
		if (this.HasNode(nodefrom) && this.HasNode(nodeto))
		{
			// Both orders of the pair match; Forwards only when nodefrom is the stored NodeFrom,
			// otherwise Reversed.
			result = (nodefrom == NodeFrom) ? ConnectionType.Forwards : ConnectionType.Reversed;
		}
		return result;
	}

	public bool HasNode(Building node)
	{
		return (NodeFrom == node || NodeTo == node);
	}

	public Building GetOtherNode(Building notthisnode)
	{
		Building result = null;
		if (NodeFrom == notthisnode)
		{
			result =  NodeTo;
		}
		else if (NodeTo == notthisnode)
		{
			result = NodeFrom;
		}
		return result;
	}

	public LocaleNodeConnection Reversed()
	{
		return new LocaleNodeConnection(NodeTo, LocationTo, NodeFrom, LocationFrom);
	}

	public Building NodeFrom;
	public PathLocation LocationFrom;
	public Building NodeTo;
	public PathLocation LocationTo;
}
