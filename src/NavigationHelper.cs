/*
 * Static navigation queries: NavMesh area masks built from named areas, containment tests against
 * a cached play-area box, NavMesh sampling helpers, and conversion of screen points and raycasts
 * into world positions. The sampling methods all write into one shared NavMeshHit field, so each
 * result holds only until the next sampling call. PlayArea must be assigned first, because every
 * containment test reads the bounds captured by its setter.
 */
using UnityEngine;

public class NavigationHelper
{
	public static float navMeshHeight = 1f;

	public static float undergroundHeight = -100f;

	public static float rayCastLeeway = 75f;

	public static int spawningArea = UnityEngine.NavMesh.GetNavMeshLayerFromName("SpawningNavmeshLayer");

	public static int npcArea = UnityEngine.NavMesh.GetNavMeshLayerFromName("npcArea");

	public static int walkableArea = UnityEngine.NavMesh.GetNavMeshLayerFromName("Walkable");

	public static int bogArea = UnityEngine.NavMesh.GetNavMeshLayerFromName("Bog");

	public static int cantBurrowArea = UnityEngine.NavMesh.GetNavMeshLayerFromName("CantBurrow");

	public static int undergroundArea = UnityEngine.NavMesh.GetNavMeshLayerFromName("Underground");

	/// <summary>
	/// Each mask sets the single bit for its area index; an area index of 3 gives a mask of 8.
	/// Masks can be ORed together for queries that accept several areas.
	/// </summary>
	public static int spawningAreaMask = 1 << NavigationHelper.spawningArea;

	public static int npcAreaMask = 1 << NavigationHelper.npcArea;

	public static int walkableMask = 1 << NavigationHelper.walkableArea;

	public static int bogMask = 1 << NavigationHelper.bogArea;

	public static int cantBurrowMask = 1 << NavigationHelper.cantBurrowArea;

	public static int undergroundMask = 1 << NavigationHelper.undergroundArea;

	/// <summary>
	/// Order matters: GetCurrentLayer returns the first entry whose bit is set, so Walkable wins
	/// over any other area at the same point.
	/// </summary>
	public static int[] layerList = new int[]
	{
		NavigationHelper.walkableArea,
		NavigationHelper.spawningArea,
		NavigationHelper.npcArea,
		NavigationHelper.bogArea,
		NavigationHelper.cantBurrowArea,
		NavigationHelper.undergroundArea
	};

	public static int validMissileMask = NavigationHelper.npcAreaMask | NavigationHelper.walkableMask | NavigationHelper.bogMask | NavigationHelper.cantBurrowMask;

	public static int spawningAndWalkableMask = NavigationHelper.walkableMask | NavigationHelper.spawningAreaMask | NavigationHelper.cantBurrowMask | NavigationHelper.undergroundMask;

	public static int everythingMask = NavigationHelper.walkableMask | NavigationHelper.spawningAreaMask | NavigationHelper.npcAreaMask | NavigationHelper.bogMask | NavigationHelper.cantBurrowMask;

	/// <summary>
	/// Entry 0 allows no area, entry 2 is the only one that adds npcArea, and the remaining entries
	/// allow Walkable, Bog and CantBurrow.
	/// </summary>
	public static int[] defaultMask = new int[]
	{
		0,
		NavigationHelper.walkableMask | NavigationHelper.bogMask | NavigationHelper.cantBurrowMask,
		NavigationHelper.walkableMask | NavigationHelper.npcAreaMask | NavigationHelper.bogMask | NavigationHelper.cantBurrowMask,
		NavigationHelper.walkableMask | NavigationHelper.bogMask | NavigationHelper.cantBurrowMask,
		NavigationHelper.walkableMask | NavigationHelper.bogMask | NavigationHelper.cantBurrowMask,
		NavigationHelper.walkableMask | NavigationHelper.bogMask | NavigationHelper.cantBurrowMask
	};

	public static string s_playAreaName = "PlayArea";

	private static Collider s_playArea = null;

	private static Bounds s_playAreaBounds;

	private static NavMeshHit nmh = default(NavMeshHit);

	private static GameObject m_ground;

	public static Collider PlayArea
	{
		get
		{
			return NavigationHelper.s_playArea;
		}
		set
		{
			NavigationHelper.s_playArea = value;
			// The bounds are copied once here, so later moves of the collider are not seen, and
			// assigning null keeps the previous bounds.
			if (NavigationHelper.s_playArea != null)
			{
				NavigationHelper.s_playAreaBounds = NavigationHelper.s_playArea.bounds;
			}
		}
	}

	public static Bounds PlayAreaBounds
	{
		get
		{
			return NavigationHelper.s_playAreaBounds;
		}
	}

	public static bool IsPointInPlayArea(Vector3 pos)
	{
		return NavigationHelper.s_playAreaBounds.Contains(pos);
	}

	public static bool IsRadiusInPlayArea(Vector3 pos, float radius)
	{
		// Tests the four XZ extremes at plus and minus radius, keeping pos.y; since the box is
		// axis-aligned this covers the whole circle. For pos (10,0,10) and radius 2 it tests
		// (8,0,10), (12,0,10), (10,0,12) and (10,0,8).
		return NavigationHelper.s_playAreaBounds.Contains(new Vector3(pos.x - radius, pos.y, pos.z)) && NavigationHelper.s_playAreaBounds.Contains(new Vector3(pos.x + radius, pos.y, pos.z)) && NavigationHelper.s_playAreaBounds.Contains(new Vector3(pos.x, pos.y, pos.z + radius)) && NavigationHelper.s_playAreaBounds.Contains(new Vector3(pos.x, pos.y, pos.z - radius));
	}

	public static bool IsBoundsInPlayArea(Bounds bounds)
	{
		return NavigationHelper.s_playAreaBounds.Contains(bounds.min) && NavigationHelper.s_playAreaBounds.Contains(bounds.max);
	}

	public static bool IsOnLayer(Vector3 pt, int _mask)
	{
		NavMesh.SamplePosition(pt, out NavigationHelper.nmh, 1f, _mask);
		return NavigationHelper.nmh.hit;
	}

	/// <summary>
	/// Samples within 1 unit, then returns the first layerList area whose bit is in the hit mask,
	/// or -1 if none; a mask holding both Bog and Walkable bits returns walkableArea.
	/// </summary>
	public static int GetCurrentLayer(Vector3 pos, int _walkableMask)
	{
		NavMesh.SamplePosition(pos, out NavigationHelper.nmh, 1f, _walkableMask);
		for (int i = 0; i < NavigationHelper.layerList.Length; i++)
		{
			int num = 1 << NavigationHelper.layerList[i];
			if ((NavigationHelper.nmh.mask & num) > 0)
			{
				return NavigationHelper.layerList[i];
			}
		}
		return -1;
	}

	public static float GetLayerCost(int layer)
	{
		if (layer == NavigationHelper.bogArea)
		{
			return 2f;
		}
		return 1f;
	}

	public static bool IsWalkablePoint(Vector3 pt, int _walkableMask)
	{
		NavMesh.SamplePosition(pt, out NavigationHelper.nmh, 1f, _walkableMask);
		return NavigationHelper.nmh.hit;
	}

	public static bool IsWalkableAndPlayablePoint(Vector3 pt, float radius, int _walkableMask)
	{
		if (NavigationHelper.IsRadiusInPlayArea(pt, radius))
		{
			NavMesh.SamplePosition(pt, out NavigationHelper.nmh, 1f, _walkableMask);
			return NavigationHelper.nmh.hit;
		}
		return false;
	}

	public static bool CheckPathExists(Vector3 from, Vector3 to, int _walkableMask)
	{
		return true;
	}

	/// <summary>
	/// On a hit, result is the nearest NavMesh point within maxDist; on a miss it is pt unchanged,
	/// so only the return value tells the two apart.
	/// </summary>
	public static bool SamplePoint(Vector3 pt, out Vector3 result, float maxDist, int mask)
	{
		NavMesh.SamplePosition(pt, out NavigationHelper.nmh, maxDist, mask);
		if (NavigationHelper.nmh.hit)
		{
			result = NavigationHelper.nmh.position;
		}
		else
		{
			result = pt;
		}
		return NavigationHelper.nmh.hit;
	}

	public static int SampleMask(Vector3 pt, float maxDist, int mask)
	{
		NavMesh.SamplePosition(pt, out NavigationHelper.nmh, maxDist, mask);
		if (NavigationHelper.nmh.hit)
		{
			return NavigationHelper.nmh.mask;
		}
		return 0;
	}

	public static Vector3 getGroundPointFromScreen(Vector2 screenPos)
	{
		return NavigationHelper.getGroundPointFromScreen(screenPos, "NavMeshGround");
	}

	public static Vector3 getGroundPointFromScreen(Vector2 screenPos, string groundObjectName)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPos);
		// The ground object is found once and cached, so later calls reuse it even when passed a
		// different name.
		if (NavigationHelper.m_ground == null)
		{
			NavigationHelper.m_ground = GameObject.Find(groundObjectName);
		}
		// Intersects the camera ray with the infinite plane through the ground object's position
		// along its up axis, not with any collider.
		Plane plane = new Plane(NavigationHelper.m_ground.transform.up, NavigationHelper.m_ground.transform.position);
		float distance;
		plane.Raycast(ray, out distance);
		Vector3 point = ray.GetPoint(distance);
		return point;
	}

	public static Vector3 RayCastInPlayArea(Vector3 from, Vector3 to, int walkableMask)
	{
		Vector3 result = to;
		NavMeshHit navMeshHit = default(NavMeshHit);
		// NavMesh.Raycast returns true when the line is stopped on the NavMesh; the stop point
		// then replaces to.
		if (NavMesh.Raycast(from, to, out navMeshHit, walkableMask))
		{
			result = navMeshHit.position;
		}
		// Points outside the cached bounds are pulled onto the play-area collider's bounding box.
		if (!NavigationHelper.IsPointInPlayArea(result))
		{
			result = NavigationHelper.s_playArea.ClosestPointOnBounds(result);
		}
		return result;
	}
}
