/*
 * Runs a combat entity's death, with an optional knocked-out wait for revival. OnEnter plays the
 * death animation and sounds and marks the entity dead. It then either reports the death to
 * CombatController or knocks the entity out and sets WaitingForRevival. While WaitingForRevival is
 * set, OnUpdate only polls for revival or timeout. Otherwise it waits for the animation to end,
 * shows any experience popup, flickers the entity and, once m_timer reaches cFadeOutDeathTime,
 * fades it out and registers it for deletion.
 */
using UnityEngine;

public class CombatStateDying : CombatStateBase
{
	const float cFadeOutDeathTime = 1.0f;
	const float cFlickerOn = 0.1f;
	const float cFlickerOff = 0.05f;

	bool m_fadingOut;
	float m_timer;
	float m_flickerTimer;
	bool m_flickerOn;

	public CombatStateDying ()
	{}

	public override void OnEnter (OBROFENState previousState, params object[] args)
	{
		base.OnEnter(previousState, args);

		m_timer = 0.0f;
		OscarCharacterController character = m_controller as OscarCharacterController;

		if(!m_logic.IsMobile || m_logic.IsBoss)
		{
			// Ensure looking towards camera
			m_controller.OverrideDirection(OscarDirection.S);
		}

		// Play sound for death.
		m_logic.PlaySFX(ESFXEvent.Death);
		m_logic.PlaySFX2D(ESFXEvent.Death2D);

		m_controller.PlayAnimation("Death");
		if(character != null)
		{
			character.SetShadowStatus(ShadowStatus.NORMAL);
		}
		m_controller.HideHealthBar();
		m_logic.IsAlive = false;
		m_logic.WaitingForRevival = false;

		// The revival path is taken only for player-controllable entities when in-game revival is
		// enabled; every other entity goes straight to CharacterDying.
		if(!m_logic.IsPlayerControllable || !App.Instance.MissionManager.ReviveRaidersIngameEnable)
		{
			CombatController.GetInstance().CharacterDying(m_logic);
		}
		else
		{
			CombatController.GetInstance().KnockOutCharacter(m_logic);

			m_logic.WaitingForRevival = true;
			if(m_logic.IsHero)
			{
				// Other targetable members have to wait for the leader.
				System.Collections.Generic.List<CombatEntity> members = m_logic.CombatGroup.GetMembers();
				// Starting at 1 skips the first group member, and only members still enabled for
				// combat are pushed into WaitForLeader.
				for(int i = 1; i < members.Count; ++i)
				{
					if(CombatEntity.IsEnableForCombat(members[i]))
					{
						members[i].Push(CombatState.WaitForLeader);
					}
				}
			}
		}

		if(m_logic.IsPlayerControllable) {
			// Count the knockout
			CombatController.GetInstance().CombatStats.UpdateStat(CombatStatType.NUMKNOCKOUTS, 1);
		}
	}

	public override void OnUpdate()
	{
		if(m_logic.WaitingForRevival)
		{
			UpdateRevival();
		}
		else if(!m_fadingOut)
		{
			// Wait for death animation to finish.
			if(m_controller.HasAnimationFinished())
			{
				m_fadingOut = true;
				// Explosive entities start at cFadeOutDeathTime, so the next update already meets
				// the threshold and deletes them with no flicker.
				m_timer = m_logic.IsExplosive ? 1.0f : 0.0f;
				m_flickerOn = true;
				m_flickerTimer = cFlickerOn;

				// Gameplay reward handling and feedback
				if (m_logic.CurrentData.ExperienceYield > 0.0f &&
					!m_logic.IsPlayerAlly)
				{
					// The popup shows only when the killer is unknown or player-controllable; the
					// research modifier applies only with a player killer. For example, yield 10
					// with modifier 1.5 shows 15, truncated by the int cast.
					if(m_logic.KilledBy == null || m_logic.KilledBy.IsPlayerControllable)
					{
						float xp = m_logic.CurrentData.ExperienceYield;

						if(m_logic.KilledBy != null && m_logic.KilledBy.IsPlayerControllable)
						{
							xp *= m_logic.KilledBy.TreeCharacter.CharacterData.ResearchModifier(EResearchStats.xpEarnRate);
						}

						// Experience
						m_controller.SpawnPopNumberParticles((int)xp, false, false, true);
					}
				}
			}
		}
		else
		{
			m_timer += App.Instance.GameTimer.GetDeltaTime();
			if(m_timer >= cFadeOutDeathTime)
			{
				m_controller.FadeOut(0.0f, true);
				CombatController.GetInstance().RegisterForDelete(m_logic);
			}
			else
			{
				m_flickerTimer -= App.Instance.GameTimer.GetDeltaTime();
				if(m_flickerTimer <= 0.0f)
				{
					// Visible phases last 0.1 s and hidden phases 0.05 s, so FadeOut alternates
					// alpha 1 and 0 until the timer expires.
					m_flickerOn = !m_flickerOn;
					m_flickerTimer = m_flickerOn ? cFlickerOn : cFlickerOff;
					m_controller.FadeOut(m_flickerOn ? 1.0f : 0.0f, false);
				}
			}
		}
	}

	private void UpdateRevival()
	{
		// The timer is shared on CombatController; on expiry, clearing WaitingForRevival sends
		// later updates down the fade-out path.
		if(CombatController.GetInstance().ReviveRaidersTimer <= 0.0f)
		{
			// Raider didn't revive in time, goes to death state.
			m_logic.WaitingForRevival = false;
			CombatController.GetInstance().CharacterDying(m_logic);
		}
		else if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.R))
		{
			CombatController.GetInstance().ReviveCharacter(m_logic);
		}
	}

	public override bool ComputeEvent(CombatEvent ev)
	{
		// Returning true consumes every event, so nothing else reacts while the entity is dying.
		return true;
	}
}
