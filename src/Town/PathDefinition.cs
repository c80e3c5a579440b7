using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A walkable path placed on a building's prefab: its points lead from the hub it starts at to the
/// location it ends at. Triggers on a point's object fire as an avatar passes it.
/// </summary>
public class PathDefinition : MonoBehaviour
{
	public string Name;
	public PathLocation EndLocation;
	public List<GameObject> Points = new List<GameObject>();

	public GameObject GetEndPoint()
	{
		return Points.Count > 0 ? Points[Points.Count - 1] : null;
	}

	public Vector3 GetEndPosition()
	{
		GameObject end = GetEndPoint();
		return end != null ? end.transform.position : transform.position;
	}
}
