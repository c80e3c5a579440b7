/*
 * Fires repeatedly at random nodes of a CombatPath passed in through CombatStateFireAtPointParams.
 * Each update, once no attack animation plays and AttackTimer has run out, it picks a node, faces
 * it and resets AttackTimer to one attack interval. It then plays the attack animation at a speed
 * that fits that interval. GetTargetPos returns the node last aimed at.
 */
using UnityEngine;

public class CombatStateFireAtPointParams : CombatStateParams
{
	private CombatPath m_path;

	public CombatStateFireAtPointParams(CombatPath path)
	{
		m_path = path;
	}

	public CombatPath Path { get { return m_path; } }
}

public class CombatStateFireAtPoint : CombatStateBase
{
	private CombatPath m_path;
	private Vector3 m_targetPos;
	/// <summary>
	/// Holds the animation checked by IsPlaying; before the first shot it is "Attack", and
	/// afterwards it is the last attack animation played.
	/// </summary>
	private string m_weaponAniString = "Attack";

	public CombatStateFireAtPoint ()
	{}

	public Vector3 GetTargetPos()
	{
		return m_targetPos;
	}

	public override void OnEnter(OBROFENState previousState, params object[] args)
	{
		base.OnEnter(previousState, args);

		CombatStateFireAtPointParams param = args[0] as CombatStateFireAtPointParams;
		m_path = param.Path;
	}
	public override void OnExit(OBROFENState nextState)
	{
		base.OnExit(nextState);
		
		m_controller.StopAnimation();
		m_logic.StopNavigation();
		m_path = null;
	}

	public override void OnClear()
	{
		base.OnClear();
		m_path = null;
	}
	public override bool ComputeEvent(CombatEvent ev)
	{
		return false;
	}
	public override void OnResume(OBROFENState nextState)
	{

	}
	public override void OnUpdate()
	{		
		if (!m_controller.IsPlaying(m_weaponAniString) && m_logic.AttackTimer <= 0.0f)
		{
			int randomNode = FGRandom.GetRandomIntExcludingMax(m_path.nodes.Count);
			m_targetPos = m_path.nodes[randomNode].pos;
			m_controller.LookAt(m_targetPos);
			m_weaponAniString = m_logic.CurrentData.GetAttackAnimation(0, true);
			float attackSpeedStat = m_logic.CurrentData.GetStat(StatType.AttackSpeed);
			float animationTime = m_controller.GetAnimationDuration(m_weaponAniString);
			float requestedTime = 1.0f / attackSpeedStat;
			
			// Animations only speed up, never slow down; for example a 2 s animation at attack
			// speed 1 wants 1 s, so it plays at speed 2.
			float animationSpeed = Mathf.Max(1.0f, animationTime / requestedTime);
			
			m_logic.AttackTimer = requestedTime;
			m_controller.PlayAnimation(m_weaponAniString, animationSpeed);
		}
	}
}
