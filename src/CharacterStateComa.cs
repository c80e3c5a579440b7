using UnityEngine;
using System;

public class CharacterStateComa : CharacterState
{
    /// <summary>
    /// Raised only when recovery starts in this state, not when recovery ends right on entry.
    /// </summary>
    public static Action<Character> OnCharacterEnterComaState; 

    House m_CharHouse;
    /// <summary>
    /// Stays false after the first update, so the injured portrait is set only once per state
    /// object.
    /// </summary>
    bool m_createPortrait = true;

    public CharacterStateComa()
    {
        
    }

	public override void OnEnter(OBROFENState previousState, params object[] args)
	{
		base.OnEnter(previousState, args);

        SFXBankEntry sfxEntry = MonoSingleton<SFXPlayer>.Instance.GetSFX( ESFXEvent.SceneSleeping );
        Char.GetController().audio.clip   = sfxEntry.Clip;
        Char.GetController().audio.volume = sfxEntry.Volume;
        Char.GetController().audio.loop   = true;
        Char.GetController().audio.Play();

        // If recovery time has already passed, the state exits at once and skips setting up the
        // bed, bar and event.
        if( CheckComaRecoveryExit() )
        {
            return;
        }

        InitComaRecovery();
    }

    void InitComaRecovery()
    {
        Char.Avatar.Controller.ShowHealthBar( false, false );
        Char.SetHighColliderArea( true );

        //are we in a bed? set the house's floating display up...
        if( Char.AppearInAssignedBuilding( PathLocation.Bed ) )
        {
            m_CharHouse = Char.GetHouse();
            m_CharHouse.AdjustVisitors( Char, true );

            Char.PerformAction( ActionType.Coma );

            m_CharHouse.AttachRecoveryBarDisplay();
        }

        if (OnCharacterEnterComaState != null)
        {
            OnCharacterEnterComaState(Char);    
        }
    }

	public override void OnUpdate()
	{
        // In spectator mode the timer, bar and recovery check are skipped entirely.
        if( SocialManager.Instance.IsSpectatorMode )
        {
            return;
        }
		base.OnUpdate();

        if( m_createPortrait )
        {
            m_createPortrait = false; 
            Char.NextPortraitType = Character.PortraitType.Injured;
        }
        // Fraction recovered, 0 to 1, e.g. 60 total minutes with 15 left gives (60 - 15) / 60 =
        // 0.75.
        float fDone  = (Char.ComaRecoveryTotalTime - Char.ComaRecoveryTime) / Char.ComaRecoveryTotalTime;

        if( m_CharHouse != null )
        {
            m_CharHouse.UpdateRecoveryBar( fDone, Char.ComaRecoveryTime );
        }

        CheckComaRecoveryExit();
	}

    bool CheckComaRecoveryExit()
    {
        // Game minutes since the injury or recovery started.
        float fTime  = MonoSingleton<App>.Instance.GameTimer.GetMinsSince( Char.RecoveryOrInjuryStartTime );

        //update coma timer ui...
        float fRemTime = Mathf.Max( 0, Char.ComaRecoveryTotalTime - fTime );
        Char.ComaRecoveryTime = fRemTime;

        if( fTime >= Char.ComaRecoveryTotalTime )
        {
            // fTime now holds the minutes spent resting beyond full recovery, which set the heal
            // amount.
            fTime -= Char.ComaRecoveryTotalTime;

            Char.CompleteInjuryRecovery();
            
            //citizens gradually heal, giving them a chance to try to save the player.
            //!! will always be the case in our current 'infinite Rorys' system.

            //NOTE this only guards against setting health downward. Will not re-grant health that was lost before the player was captured.
            if( Char.RecoveryOrInjuryStartTime.Ticks > 0 )
            {
                // Heal target is overtime minutes times the resting rate, capped at full health
                // and at least 1; e.g. 10 minutes at rate 3 gives 30.
                int iHealAmount = Mathf.Min( Char.GetFullHealth(), (int) (fTime * Char.GetRestingRecoveryRate() ));
                iHealAmount     = Mathf.Max( iHealAmount, 1 );

                //heal up to the heal amount
                Char.Heal( iHealAmount - Char.GetHealth(), Char.GetFullHealth() );
            }
            else
            {
                // With no start time set, the character is healed to full.
                Char.Heal( Char.GetMissingHealth(), Char.GetFullHealth() );
            }

            //this should never be null, but is just guarded to make not crash. (release)
            if( m_CharHouse != null )
            {
                m_CharHouse.RemoveRecoveryBarDisplay();
            }

            // Run after the bar is removed and healing done, because it swaps to the next state.
            DefaultExit();

            return true;
        }

        return false;
    }

    public override void OnPause(OBROFENState nextState)
    {
		// Pause and resume keep the looping sleep sound and coma particles in step with the state
		// while another state sits on top.
		Char.GetController().audio.Pause();

        base.OnPause( nextState );

        //suspend any attached emotions...
        Char.Avatar.DestroyAttachedParticles();
    }

    public override void OnResume(OBROFENState previousState)
    {
        Char.GetController().audio.Play();
        
        base.OnResume( previousState );

        //restore any attached emotions
        Char.PerformAction( ActionType.Coma );
    }

    public override void OnExit(OBROFENState nextState)
    {
		Char.GetController().audio.Stop();
        // The portrait is set back to idle on every exit.
        Char.NextPortraitType = Character.PortraitType.Idle;

        //suspend any attached emotions...
        Char.Avatar.DestroyAttachedParticles();

        Char.Avatar.Controller.ShowHealthBar();
        Char.SetHighColliderArea( false );

        base.OnExit(nextState);
    }
}
