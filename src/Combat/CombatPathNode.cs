using System;
using UnityEngine;

/// <summary>
/// One point of a combat path, in world space, with what to do on reaching it: an action, how long
/// it lasts (-1: until something moves the walker on) and the action's value (the direction to
/// look at, the number of search rounds...).
/// </summary>
[Serializable]
public class CombatPathNode
{
	public Vector3		pos;
	public PathAction	action		= PathAction.None;
	public float		actionTime;
	public int			data;

	public CombatPathNode()
	{
	}

	public CombatPathNode(Vector3 position)
	{
		pos = position;
	}
}
