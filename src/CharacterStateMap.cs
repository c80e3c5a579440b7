/*
 * Drives a character's recovery while this map state runs, using game minutes elapsed since its
 * recovery or injury start time. A critically injured character counts down a coma timer and
 * completes recovery at zero. Any other character heals in batches, once per resting tick, toward
 * a target worked out from a start HP and a per-minute rate. Spectator mode skips the whole
 * update.
 */
using UnityEngine;

public class CharacterStateMap : CharacterState
{
    /// <summary>
    /// Game-timer seconds since the last heal batch. It is reset on entry and whenever a batch is
    /// applied.
    /// </summary>
    private float m_RestingTickElapsedTime;

    public override void OnEnter(OBROFENState previousState, params object[] args)
    {
        base.OnEnter(previousState, args);
        m_RestingTickElapsedTime = 0.0f;
    }

    public override void OnUpdate()
    {
        // Timer is scaled during spectator mode, but we don't want recovery to accelerate so don't auto-update char states.
        if (SocialManager.Instance.IsSpectatorMode)
        {
            return;
        }

        if (Char.IsCriticallyInjured())
        {
            // Remaining coma time is recomputed from the absolute start time, not decremented, and
            // clamped at zero; e.g. a total of 30 with 12 minutes elapsed gives 18.
            float remaining = Mathf.Max(0.0f, Char.ComaRecoveryTotalTime - MonoSingleton<App>.Instance.GameTimer.GetMinsSince(Char.RecoveryOrInjuryStartTime));
            Char.ComaRecoveryTime = remaining;
            if (Char.ComaRecoveryTime == 0)
            {
                Char.NextPortraitType = Character.PortraitType.Resting;

                Char.CompleteInjuryRecovery();
            }
        }
        else if (!Mathf.Approximately(Char.GetHealthNormalised(), 1.0f))
        {
            // The target HP is the start HP plus elapsed minutes times rate, truncated; e.g. start
            // 40 with 10 minutes at 1.5 gives 55, then it is capped at full health.
            int health = Char.RecoveryStartHP + (Char.DisableHPRecovering ? 0 : (int)(MonoSingleton<App>.Instance.GameTimer.GetMinsSince(Char.RecoveryOrInjuryStartTime) * Char.GetRestingRecoveryRate()));
            if (health > Char.GetFullHealth())
            {
                health = Char.GetFullHealth();
            }

            m_RestingTickElapsedTime += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();

            // Don't want to wait for the next update because it starts to heal straight away.
            if (m_RestingTickElapsedTime >= MonoSingleton<App>.Instance.GameDB.GetComfortRestingTick() || health >= Char.GetFullHealth())
            {
                // A batch applies when a tick has elapsed or the target already reaches full
                // health; only a positive gap heals, so a lower target never takes HP away.
                m_RestingTickElapsedTime = 0.0f;

                int currHp = Char.GetHealth();
                int hpDiff = health - currHp;

                if (hpDiff > 0)
                {
                    Char.Heal(hpDiff, Char.GetFullHealth());
                }
            }
        }

        // Fix glitching
        if (Char.CurrentPortraitType != Character.PortraitType.Idle && 
            Char.NextPortraitType != Character.PortraitType.Idle && 
            Char.IsAtFullHealth())
        {
            Char.NextPortraitType = Character.PortraitType.Idle;
        }
    }
}
