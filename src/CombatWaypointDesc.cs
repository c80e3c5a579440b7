/*
 * Holds two public texture references for a waypoint, assigned in the inspector.
 */
using UnityEngine;

public class CombatWaypointDesc : MonoBehaviour
{
	public Texture normalTexture;
	public Texture somebodyInsideTexture;
}
