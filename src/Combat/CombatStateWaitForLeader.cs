/// <summary>
/// A squad member whose hero has been knocked out stands still, out of combat, until the hero is
/// revived (it then rejoins the fight) or dies for good (it then flees with the rest of the squad).
/// </summary>
public class CombatStateWaitForLeader : CombatStateBase {
	public CombatStateWaitForLeader() {
	}

	override public void OnEnter(OBROFENState previousState, params object[] args) {
		base.OnEnter(previousState, args);

		m_logic.StopNavigation();
		PlayIdleAnimation();
		CombatController.GetInstance().DisableCharacterAndWaitForLeader(m_logic);
	}

	override public void OnUpdate() {
		CombatEntity	leader	= m_logic.CombatGroup != null ? m_logic.CombatGroup.GetLeader() : null;

		if (leader != null && leader != m_logic && leader.WaitingForRevival)
		{
			return;
		}

		CombatController.GetInstance().ReenableCharacter(m_logic);
		if (leader != null && leader.IsAlive)
		{
			m_logic.Pop();
		}
		else
		{
			// The hero did not come back: the squad leaves the battle.
			m_logic.PushOnDefaultOrSwapState(CombatState.Fleeing);
		}
	}

	override public bool ComputeEvent(CombatEvent ev) {
		switch (ev.Type)
		{
			case CombatEventType.FleeOrderReceived:	CombatController.GetInstance().ReenableCharacter(m_logic);
													m_logic.PushOnDefaultOrSwapState(CombatState.Fleeing);
													return true;
		}
		return true;
	}
}
