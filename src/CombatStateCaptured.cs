/*
 * Parks an entity inside an obstacle entity: OnEnter disables its movement, hides its shadow,
 * health bar and chosen body parts, marks it invisible and makes the obstacle carve the navmesh.
 * OnExit restores movement, shadow, visibility and the body parts and stops the carving. The state
 * ends when the obstacle is no longer enabled for combat.
 */
using UnityEngine;

public class CombatStateCapturedParams : CombatStateParams
{
	private CombatEntity	m_obstacle;
	private BodyPart[]		m_hideBodyParts;
	
	/// <summary>
	/// hideBodyParts may be empty or null; each listed part is hidden on enter and shown again on
	/// exit.
	/// </summary>
	public CombatStateCapturedParams(CombatEntity obstacle, params BodyPart[] hideBodyParts) {
		m_obstacle		= obstacle;
		m_hideBodyParts	= hideBodyParts;
	}
	public CombatEntity	Obstacle	{ get { return m_obstacle; } }
	public BodyPart[]	HideBodyParts{ get { return m_hideBodyParts; } }
}

public class CombatStateCaptured : CombatStateBase {

	private	BodyPart[]		m_hideBodyParts;
	private	CombatEntity	m_obstacle;

	public CombatStateCaptured() {
	}

	override public void OnEnter(OBROFENState previousState, params object[] args) {
		m_logic.StopNavigation();
		m_logic.MovementController.EnableNavMeshAgent(false);
		m_logic.MovementController.enabled = false;
		m_logic.Controller.ShowHealthBar(false, false);
		m_logic.Controller.ShowShadow = false;
		
		CombatStateCapturedParams	prm	= args[0] as CombatStateCapturedParams;
		m_obstacle	= prm.Obstacle;
		// The obstacle must have a NavMeshObstacle component; carving keeps other agents out of
		// its spot.
		m_obstacle.gameObject.GetComponent<NavMeshObstacle>().carving = true;
		m_hideBodyParts	= prm.HideBodyParts;
		if (m_hideBodyParts != null)
		{
			for (int i = 0; i < m_hideBodyParts.Length; ++i)
			{
				m_logic.Controller.ShowBodyPart(m_hideBodyParts[i], false);
			}
		}
		// The entity is snapped onto the obstacle and forced to direction S.
		m_logic.transform.position = prm.Obstacle.transform.position;
		m_logic.IsInvisible	  = true;
		m_logic.Controller.OverrideDirection(OscarDirection.S);
		
		m_logic.Controller.PlayAnimation("Idle");
	}
	
	override public void OnExit(OBROFENState nextState)
	{
		if (m_obstacle != null)
		{
			m_obstacle.gameObject.GetComponent<NavMeshObstacle>().carving = false;
		}
	
		// m_logic can be null here once OnClear has run.
		if (m_logic != null)
		{
			m_logic.Controller.ShowShadow = true;
			m_logic.MovementController.enabled = true;
			m_logic.MovementController.EnableNavMeshAgent(true);
			m_logic.IsInvisible	  = false;
			if (m_hideBodyParts != null)
			{
				for (int i = 0; i < m_hideBodyParts.Length; ++i)
				{
					m_logic.Controller.ShowBodyPart(m_hideBodyParts[i], true);
				}
			}
		}
		
		base.OnExit(nextState);
	}

	override public bool ComputeEvent(CombatEvent ev) {
		// Every event is consumed and ignored while captured.
		return true;
	}

	override public void OnResume(OBROFENState nextState) {
	}
	
	override public void OnUpdate() {
		if (!CombatEntity.IsEnableForCombat(m_obstacle))
		{
			// Losing the obstacle releases the entity into Idle.
			m_logic.PushOnDefaultOrSwapState(CombatState.Idle);
		}
	}
}
