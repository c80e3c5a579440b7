using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The journey of one avatar through the tree: a queue of path segments, each a PathDefinition of
/// a building walked forwards (hub to location) or backwards, followed point by point. Routes are
/// added per building (AddRoute); the last building and location added are remembered, even after
/// the path is cleared, as where the avatar is.
/// </summary>
public class NavigationPath
{
	private class Segment
	{
		public Building Provider;
		public PathLocation Location;
		public bool Reverse;
		public PathDefinition Path;
	}

	private GameObject m_Object;
	private HumanAvatar m_Avatar;
	private Character m_Character;

	private List<Segment> m_Segments = new List<Segment>();
	private int m_SegmentIndex = -1;
	private int m_PointIndex = 0;

	private Building m_LastProvider = null;
	private PathLocation m_LastDestination = PathLocation.None;

	private int m_JauntSteps = 0;
	private bool m_Teleport = false;

	private Building m_ReplacingBuilding = null;

	public NavigationPath(GameObject obj, HumanAvatar avatar, Character character)
	{
		m_Object = obj;
		m_Avatar = avatar;
		m_Character = character;
	}

	// ////////////////////////////////////////////
	// Locations
	// ////////////////////////////////////////////

	/// <summary>
	/// A hub is where paths start; every other location is the end of a path from a hub.
	/// </summary>
	public static bool IsHubLocation(PathLocation loc)
	{
		return loc == PathLocation.CentreHub;
	}

	public static bool IsDestinationLocation(PathLocation loc)
	{
		return loc != PathLocation.None;
	}

	/// <summary>
	/// The hub a destination is taken to lead to when a building's paths are analysed.
	/// </summary>
	public static PathLocation GetAssumedHub(PathLocation loc)
	{
		return IsDestinationLocation(loc) ? PathLocation.CentreHub : PathLocation.None;
	}

	public static bool AreAnyLocationFlagsSet(PathLocation loc, PathFlags flags)
	{
		return (GetLocationFlags(loc) & flags) != 0;
	}

	private static PathFlags GetLocationFlags(PathLocation loc)
	{
		return loc == PathLocation.Trunk ? PathFlags.Trunk : PathFlags.None;
	}

	// ////////////////////////////////////////////
	// Building the route
	// ////////////////////////////////////////////

	public void AddRoute(Building provider, List<PathStep> route)
	{
		AddRoute(provider, provider.GetPathImplementation(), route);
	}

	/// <summary>
	/// The builder's route from where it stands in the building site to the work location.
	/// </summary>
	public void AddPathForBuilder(Building buildingsite, PathLocation workloc)
	{
		PathableImplementation paths = buildingsite.GetPathForBuilder();
		PathLocation currloc = WasLastPathProvidedBy(buildingsite) ? m_LastDestination : PathLocation.CentreHub;
		if (currloc != workloc)
		{
			AddRoute(buildingsite, paths, paths.TraceRoute(currloc, workloc));
		}
	}

	private void AddRoute(Building provider, PathableImplementation paths, List<PathStep> route)
	{
		foreach (PathStep step in route)
		{
			Segment segment = new Segment();
			segment.Provider = provider;
			segment.Location = step.Location;
			segment.Reverse = step.Reverse;
			segment.Path = paths.GetPath(step.Location);

			// A leg ends at its location when walked forwards, at the location's hub backwards.
			m_LastDestination = step.Reverse ? paths.GetHubLocation(step.Location) : step.Location;

			if (segment.Path != null && segment.Path.Points.Count > 0)
			{
				m_Segments.Add(segment);
			}
		}
		m_LastProvider = provider;
	}

	public Building GetLastPathProvider()
	{
		return m_LastProvider;
	}

	public bool WasLastPathProvidedBy(Building provider)
	{
		return provider != null && m_LastProvider == provider;
	}

	public PathLocation GetLastPathDestinationLocation()
	{
		return m_LastDestination;
	}

	/// <summary>
	/// Drops the segments; where the avatar is (the last provider and location) is kept.
	/// </summary>
	public void ClearPath()
	{
		m_Segments.Clear();
		m_SegmentIndex = -1;
		m_PointIndex = 0;
		m_JauntSteps = 0;
		m_Teleport = false;
	}

	// ////////////////////////////////////////////
	// Following the route
	// ////////////////////////////////////////////

	public void StartPath()
	{
		if (m_Segments.Count == 0)
		{
			m_SegmentIndex = -1;
			return;
		}
		if (m_SegmentIndex < 0 || m_SegmentIndex >= m_Segments.Count)
		{
			m_SegmentIndex = 0;
		}
		m_PointIndex = FirstPointIndex(m_Segments[m_SegmentIndex]);
	}

	public bool IsActive()
	{
		return m_SegmentIndex >= 0 && m_SegmentIndex < m_Segments.Count;
	}

	public bool GetCurrentPointPosition(out Vector3 pos)
	{
		GameObject point = GetCurrentPoint();
		if (point != null)
		{
			pos = point.transform.position;
			return true;
		}
		pos = Vector3.zero;
		return false;
	}

	/// <summary>
	/// Fires the triggers of the point reached and moves on to the next point, or to the next
	/// segment (skipping segments when a jaunt was set up by a trigger).
	/// </summary>
	public void AdvancePath()
	{
		if (!IsActive())
		{
			return;
		}

		Segment segment = m_Segments[m_SegmentIndex];
		GameObject point = GetCurrentPoint();
		if (point != null)
		{
			TriggerContext context = new TriggerContext(m_Object, m_Avatar, m_Character, segment.Reverse, segment.Provider, this);
			foreach (PathTrigger trigger in point.GetComponents<PathTrigger>())
			{
				trigger.TriggerEvent(context);
			}
		}

		if (m_JauntSteps > 0)
		{
			// The avatar is put at the start of the segment jumped to.
			m_SegmentIndex += m_JauntSteps;
			m_JauntSteps = 0;
			if (IsActive())
			{
				m_PointIndex = FirstPointIndex(m_Segments[m_SegmentIndex]);
				m_Teleport = true;
			}
			return;
		}

		m_PointIndex += segment.Reverse ? -1 : 1;
		if (m_PointIndex < 0 || m_PointIndex >= segment.Path.Points.Count)
		{
			++m_SegmentIndex;
			if (IsActive())
			{
				m_PointIndex = FirstPointIndex(m_Segments[m_SegmentIndex]);
			}
		}
	}

	/// <summary>
	/// Asks to jump the given number of segments ahead when the current point is left.
	/// </summary>
	public void SetupJaunt(int jauntsteps)
	{
		m_JauntSteps = jauntsteps;
	}

	/// <summary>
	/// True when the path placed the avatar itself (after a jaunt), with pos set.
	/// </summary>
	public bool ManipulatePosition(ref Vector3 pos)
	{
		if (!m_Teleport)
		{
			return false;
		}
		m_Teleport = false;

		Vector3 pointpos;
		if (GetCurrentPointPosition(out pointpos))
		{
			pos = pointpos;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Actions queued by path triggers run only while the avatar is really walking the path, not
	/// while it is being jaunted past it.
	/// </summary>
	public bool IsActionTriggerAllowed()
	{
		return IsActive() && m_JauntSteps == 0 && !m_Teleport;
	}

	/// <summary>
	/// The building whose path the avatar is on, or where it last arrived.
	/// </summary>
	public Building GetCurrentPositionPathProvider()
	{
		return IsActive() ? m_Segments[m_SegmentIndex].Provider : m_LastProvider;
	}

	public bool HasUntraversedPathTo(Building provider)
	{
		if (!IsActive())
		{
			return false;
		}
		for (int i = m_SegmentIndex; i < m_Segments.Count; ++i)
		{
			if (m_Segments[i].Provider == provider)
			{
				return true;
			}
		}
		return false;
	}

	// ////////////////////////////////////////////
	// Building replaced (upgrade, move) while walking
	// ////////////////////////////////////////////

	public void PrepareToReplacePaths(Building building)
	{
		m_ReplacingBuilding = building;
	}

	public bool NeedsToReplacePaths()
	{
		return m_ReplacingBuilding != null;
	}

	/// <summary>
	/// Looks up the building's new paths for the segments still to walk. When the current segment
	/// is replaced it restarts from its beginning and the actions queued on the old one are
	/// cleared. False when a path no longer exists.
	/// </summary>
	public bool ReplacePaths(Building building, Action clearActionQueue)
	{
		m_ReplacingBuilding = null;

		if (!IsActive())
		{
			return false;
		}

		PathableImplementation paths = building.GetPathImplementation();
		for (int i = m_SegmentIndex; i < m_Segments.Count; ++i)
		{
			Segment segment = m_Segments[i];
			if (segment.Provider != building)
			{
				continue;
			}

			segment.Path = paths.GetPath(segment.Location);
			if (segment.Path == null || segment.Path.Points.Count == 0)
			{
				return false;
			}

			if (i == m_SegmentIndex)
			{
				m_PointIndex = FirstPointIndex(segment);
				if (clearActionQueue != null)
				{
					clearActionQueue();
				}
			}
		}
		return true;
	}

	// ////////////////////////////////////////////
	// Helpers
	// ////////////////////////////////////////////

	private GameObject GetCurrentPoint()
	{
		if (!IsActive())
		{
			return null;
		}
		Segment segment = m_Segments[m_SegmentIndex];
		if (segment.Path == null || m_PointIndex < 0 || m_PointIndex >= segment.Path.Points.Count)
		{
			return null;
		}
		return segment.Path.Points[m_PointIndex];
	}

	private static int FirstPointIndex(Segment segment)
	{
		return segment.Reverse ? segment.Path.Points.Count - 1 : 0;
	}
}
