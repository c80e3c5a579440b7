/*
 * Keeps a character resting in its bed with a looping sleep sound, healing from RecoveryStartHP at
 * the resting rate per elapsed game minute. A RecoveryStartHP of -1 means no recovery is in
 * progress, so entry records the start time and HP. Entering with a recovery already under way
 * catches health up at once and leaves immediately if health is then full. Healing comes in
 * batches each comfort resting tick, and the state leaves through DefaultExit and raises the exit
 * event once health is full. Pause and resume suspend and restart the audio and the sleep action.
 */
using UnityEngine;

public class CharacterStateResting : CharacterState
{
    /// <summary>
    /// Raised with the character when resting is set up, and when resting ends at full health from
    /// OnEnter or OnUpdate. Both are null-checked so the state works with no subscribers.
    /// </summary>
    public static System.Action<Character> OnCharacterEnterRestingState;
    public static System.Action<Character> OnCharacterExitRestingState;

    private float   m_RestingTickElapsedTime;
    /// <summary>
    /// Set once the resting portrait has been requested, so the one-second request happens only
    /// once per InitResting.
    /// </summary>
    private bool    m_HasRecreatedPortrait;

    public override void OnEnter(OBROFENState previousState, params object[] args)
    {
        base.OnEnter(previousState, args);

        SFXBankEntry sf = MonoSingleton<SFXPlayer>.Instance.GetSFX(ESFXEvent.SceneSleeping);
        Char.GetController().audio.clip = sf.Clip;
        Char.GetController().audio.volume = sf.Volume;
        Char.GetController().audio.loop = true;
        Char.GetController().audio.Play();

        // -1 marks a fresh rest, so the start time and HP are recorded before InitResting uses
        // them.
        if (Char.RecoveryStartHP == -1)
        {
            Char.RecoveryOrInjuryStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
            Char.RecoveryStartHP = Char.GetHealth();

            InitResting();
        }
        else
        {
            // A recovery is resuming. With a recorded start time, health jumps to what the elapsed
            // minutes allow; with a zero-tick start time, the character heals fully.
            if (Char.RecoveryOrInjuryStartTime.Ticks > 0)
            {
                int health = Char.RecoveryStartHP + (Char.DisableHPRecovering ? 0 : (int)(MonoSingleton<App>.Instance.GameTimer.GetMinsSince(Char.RecoveryOrInjuryStartTime) * Char.GetRestingRecoveryRate()));
                Char.Heal(health - Char.GetHealth(), Char.GetFullHealth());
            }
            else
            {
                Char.Heal(Char.GetMissingHealth(), Char.GetFullHealth());
            }

            if (Char.IsAtFullHealth())
            {
                Char.RecoveryStartHP = -1;

                if (Char.GetLastPerformedAction() != ActionType.Coma)
                {
                    Char.AppearInAssignedBuilding();
                }

                DefaultExit();

                if (OnCharacterExitRestingState != null)
                {
                    OnCharacterExitRestingState(Char);
                }
            }
            else
            {
                InitResting();
            }
        }

        // The tick restarts on every entry, including the path that has already exited at full
        // health.
        m_RestingTickElapsedTime = 0.0f;
    }

    private void InitResting()
    {
        m_HasRecreatedPortrait = false;

        Char.Avatar.Controller.SetHealthBarColor(MonoSingleton<App>.Instance.ArtDB.Colours.CharacterResting);
        Char.SetHighColliderArea(true);

        // Visitors are adjusted only if the character could be placed at the bed, and the sleep
        // action starts only if health is actually missing.
        if (Char.AppearInAssignedBuilding(PathLocation.Bed))
        {
            House visitBuilding = Char.GetHouse();
            visitBuilding.AdjustVisitors(Char, true);

            if (Char.GetMissingHealth() > 0)
            {
                Char.PerformAction(ActionType.Sleep);
            }
        }

        if (OnCharacterEnterRestingState != null)
        {
            OnCharacterEnterRestingState(Char);
        }
    }

    public override void OnUpdate()
    {
        // Timer is scaled during spectator mode, but we don't want recovery to accelerate so don't auto-update char states.
        if (SocialManager.Instance.IsSpectatorMode)
        {
            return;
        }

        base.OnUpdate();

        // Same target formula as on entry, capped at full health so the difference healed below
        // cannot overshoot.
        int health = Char.RecoveryStartHP + (Char.DisableHPRecovering ? 0 : (int)(MonoSingleton<App>.Instance.GameTimer.GetMinsSince(Char.RecoveryOrInjuryStartTime) * Char.GetRestingRecoveryRate()));
        if (health > Char.GetFullHealth())
        {
            health = Char.GetFullHealth();
        }

        m_RestingTickElapsedTime += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();

        // One second in, request the resting portrait once, which gives it time to recreate with
        // sleeping text.
        if (!m_HasRecreatedPortrait && m_RestingTickElapsedTime > 1.0f)
        {
            m_HasRecreatedPortrait = true;
            Char.NextPortraitType = Character.PortraitType.Resting;
        }

        // We need a 1 second delay after the first update for the portrait to be able to recreate with sleeping text.
        // Don't want to wait for the next update because it starts to heal straight away.
        if (m_RestingTickElapsedTime >= MonoSingleton<App>.Instance.GameDB.GetComfortRestingTick() || health >= Char.GetFullHealth())
        {
            // The tick resets whether or not anything heals; the heal effect shows only for a
            // positive difference.
            m_RestingTickElapsedTime = 0.0f;

            int currHp = Char.GetHealth();
            int hpDiff = health - currHp;

            if (hpDiff > 0)
            {
                Char.Heal(hpDiff, Char.GetFullHealth());
                Char.GetController().ShowTreeHealthEffect(hpDiff);
            }
        }

        if (Char.IsAtFullHealth())
        {
            // Clearing the marker makes the next entry start a fresh recovery instead of resuming
            // this one.
            Char.RecoveryStartHP = -1;

            DefaultExit();

            if (OnCharacterExitRestingState != null)
            {
                OnCharacterExitRestingState(Char);
            }
        }
    }

    public override void OnPause(OBROFENState nextState)
    {
        base.OnPause(nextState);

        // OnResume undoes this by restarting the sleep action and the paused audio loop.
        Char.Avatar.DestroyAttachedParticles();
        Char.GetController().audio.Pause();
    }

    public override void OnResume(OBROFENState nextState)
    {
        base.OnResume(nextState);

        Char.PerformAction(ActionType.Sleep);
        Char.GetController().audio.Play();
    }

    public override void OnExit(OBROFENState nextState)
    {
        Char.GetController().audio.Stop();
        // Every exit path clears the recovery marker and restores the portrait, health bar colour,
        // tint, collider and animation, not only the full-health exit.
        Char.RecoveryStartHP = -1;
        Char.NextPortraitType = Character.PortraitType.Idle;
        Char.Avatar.Controller.SetHealthBarColor(MonoSingleton<App>.Instance.ArtDB.Colours.CharacterFullHealth);
        Char.Avatar.DestroyAttachedParticles();
        Char.Avatar.Controller.ClearTint();
        Char.SetHighColliderArea(false);
        Char.Avatar.StopActionAnimation();

        base.OnExit(nextState);
    }
}
