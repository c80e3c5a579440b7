/*
 * Base class for missions won by bringing the player's forces into a named trigger volume. Setup
 * finds the volume, registers it as a waypoint objective and fetches the ground marker's renderer
 * and texture set. Every ally entry or exit reruns CheckComplete, which swaps the marker texture
 * and completes the mission when the rule picked by CompleteWhenOneEnters holds: every active
 * group has someone inside, or no controllable member is outside. GetAreaProgress reports the
 * remaining distance in tens of world units and rebuilds the localised string only when that whole
 * number changes.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ReachWaypointMission: ScriptableMission
{
	Collider m_collider;
	CombatWaypointDesc m_waypointDesc;
	MeshRenderer m_renderer;

	int m_lastDist = -1;
	string m_objStr, m_progStr;

	protected abstract bool CompleteWhenOneEnters();

	protected override MissionType GetMissionType()
	{
		return MissionType.ReachWaypoint;
	}

	protected abstract string NameOfCollider();

	int GetDistanceLeft()
	{
		float dist = 0;

		List<CombatGroup> groups = m_combatController.GetPlayerGroups();

		if (CompleteWhenOneEnters())
		{
			// The minimum squared distance is taken over controllable members outside the volume.
			// If none are outside, dist stays at MaxValue and the result is 0.
			dist = float.MaxValue;		// Find the closest member in the league

			foreach (CombatGroup group in groups)
			{
				foreach (CombatEntity member in group.GetMembers())
				{
					if (member.IsControllable && !m_collider.bounds.Contains(member.transform.position))
					{
						var pos = m_collider.ClosestPointOnBounds(member.transform.position);
						var d = CombatEntity.GetSqrDistanceBetween(member.transform.position, pos);

						if (d < dist)
						{
							dist = d;
						}
					}
				}
			}
		}
		else
		{
			// Takes the largest squared distance from any controllable member to the volume, so
			// the progress reflects the farthest member. Members inside add 0.
			dist = 0;

			foreach (CombatGroup g in groups)
			{
				foreach (CombatEntity member in g.GetMembers())
				{
					if (member.IsControllable)
					{
						var pos = m_collider.ClosestPointOnBounds(member.transform.position);
						var d = CombatEntity.GetSqrDistanceBetween(member.transform.position, pos);

						if (d > dist)
						{
							dist = d;
						}
					}
				}
			}
		}

		if (dist == float.MaxValue)
		{
			return 0;
		}

		// The square root turns squared distance back into length, which is divided by 10 and
		// truncated. For example, a squared distance of 2500 gives 50, which becomes 5.
		return (int) (Mathf.Sqrt(dist) / 10);
	}

	protected override string GetMissionObjectivesDescription()
	{
		if (m_objStr == null)
		{
			m_objStr = StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC");
		}

		return m_objStr;
	}

	protected override string GetAreaProgress()
	{
		var dist = GetDistanceLeft();

		if (m_progStr == null || dist != m_lastDist)
		{
			m_progStr = StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT") + " : " + GetDistanceLeft() + "m";
			m_lastDist = dist;
		}
	
		return m_progStr;
	}

	protected override void OnMissionSetup()
	{
		m_collider = Page.GetTriggerVolume(NameOfCollider());
		AddCollider(m_collider, ObjectiveType.Waypoint);

		var reachWaypoint = m_collider.transform.FindChild("WaypointGroundMarker").gameObject;
		m_renderer = reachWaypoint.GetComponent<MeshRenderer>();
		m_waypointDesc = reachWaypoint.GetComponent<CombatWaypointDesc>();
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		if (entity.IsPlayerAlly)
		{
			CheckComplete();
		}
	}

	public override void OnEntityExited(CombatEntity entity, string collider)
	{
		if (entity.IsPlayerAlly)
		{
			CheckComplete();
		}
	}

	void CheckComplete()
	{
		if (!m_combatController.IsGameInProgress())
		{
			return;
		}

		bool outside = false;	// At least one isn't within radius
		bool allInside = true;

		bool someoneInside = false;

		var groups = m_combatController.GetPlayerGroups();

		foreach (var group in groups)
		{
			var isSomeoneInside = false;
			var isGroupActive = false;
			
			foreach (var entity in group.GetMembers())
			{
				// One member still on its entry path outside the play area aborts the whole check,
				// leaving the texture and completion as they were.
				if (!entity.EnteredPlayArea && entity.CurrentState == CombatState.FollowPath)
				{
					// Don't accept being close to the waypoint if not fully entered gameplay yet/
					return;
				}

				if (entity.IsControllable)
				{
					isGroupActive = true;

					// Inside means the member's BoxCollider bounds overlap the volume, so partial
					// overlap counts. The distance readout uses the member's position instead.
					if (!m_collider.bounds.Intersects(entity.GetComponent<BoxCollider>().bounds))
					{
						outside = true;
					}
					else
					{
						someoneInside = isSomeoneInside = true;
					}					
				}
			}

			// A group with no controllable members counts as satisfied. For example, one group
			// with a member inside plus a group with none controllable still gives true.
			allInside &= isSomeoneInside || !isGroupActive;
		}

		m_renderer.material.mainTexture = someoneInside ? m_waypointDesc.somebodyInsideTexture : m_waypointDesc.normalTexture;

		if (CompleteWhenOneEnters())
		{
			if (allInside)
			{
				TriggerMissionComplete();
			}
		}
		else if (!outside)
		{
			TriggerMissionComplete();
		}
	}

	public override void OnMissionSuccess()
	{
		base.OnMissionSuccess();
		// The ground marker is a child of this object, so deactivating it hides the marker as
		// well.
		m_collider.gameObject.SetActive(false);
	}
}
