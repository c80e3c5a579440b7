/*
 * Owns one character's states, each registered under a string name and created with that character
 * and, for most of them, a fallback transition. Callers change state through Goto and Push
 * methods, which do nothing when the named state is already current. Callers can also use enum
 * values through SetState and the CurrentStateIs helpers, which map each value to a name. Each
 * update, DoUpdate feeds the frame's delta time to the current state, and it keeps updating
 * whichever state is current while states note consumed time. One frame can therefore run through
 * several short states.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStateMachine : StateMachine
{
	/// <summary>
	/// Set by AttachCharacter; the Goto methods that read idle, idle-thinking or eating times need
	/// it set first.
	/// </summary>
	Character m_Character;

    /// <summary>
    /// Per instance because the delegates are bound to this machine's Goto methods; filled in the
    /// constructor.
    /// </summary>
    private Dictionary<eCharacterState, ExitDelegate> m_StateToGoto = new Dictionary<eCharacterState, ExitDelegate>();

	/// <summary>
	/// Running total of the time states have noted this frame through NoteTimeConsumedByState;
	/// zeroed in PreUpdate.
	/// </summary>
	float m_fTimeConsumedByStates;   //if we don't care about consuming time, this will just be ignored.
    
    //numbers only have to be unique within the character state machine.
    public enum eCharacterState
    {
	    Waiting,                //waiting for scene load / parameters to be set up
	    Idle,                   //idle (physically nothing happening)
		IdleThinking,			//idle (but thinking of something to do)
		Resting,				//idle (but resting)
        Coma,				    //character is in 'coma' (e.g. recovering from a health attack)
	    Eating,					//eatting
        Training,				//in training
        TrainingWaiting,		//waiting in training queue (performing idle, out of view)
	    Panic,					//panicking
	    GotoBuildingSite,		//moving to a building site
	    BuildingSiteIdle,		//at a building site, idle
	    BuildingSiteMoving,		//at and building site, moving to a specific building event
	    BuildingSiteWorking,	//at a building site, actually building (e.g. inside a building event)
	    RoamingIdle,			//idle on the landscape
	    RoamingIdleRoaming,		//idle on the landscape (but wandering to a new location)
	    SaluteCamera,
	    Captured,				//be captured by a roaming Hollower
        Map
    }

    /// <summary>
    /// Static, so every machine shares it; the static constructor fills it once, with an entry for
    /// every eCharacterState value.
    /// </summary>
    private static Dictionary<eCharacterState, string> s_StateToName = new Dictionary<eCharacterState, string>();

    static CharacterStateMachine()
    {
        SetupNameDictionary();
    }

    /// <summary>
    /// Only the enum-to-transition table is built here; the states themselves are added by
    /// AttachCharacter.
    /// </summary>
    public CharacterStateMachine()
    {
        SetupGotoDictionary();
    }

    /// <summary>
    /// Produces a debug line of the form "character &lt;name&gt; is &lt;state name&gt; : &lt;state
    /// text&gt;", using "&lt;no char&gt;" and "stateless" when either is missing.
    /// </summary>
    public override string ToString()
    {
        CharacterState characterState = GetCurrentCharacterState();

        return string.Format("character {0} is {1} : {2}",
			                 (m_Character != null) ? m_Character.DisplayName : "<no char>",
			                 GetCurrentStateName(),
                              (characterState != null) ? characterState.ToString() : string.Empty);
    }
    
    public void AttachCharacter( Character c )
    {
        // Once a character is attached, later calls are ignored, so the states stay bound to the
        // first character.
        if( m_Character == null )
        {
            m_Character = c;
            AddStates();
        }
    }

    /// <summary>
    /// True when the base machine reports no current state, for example after Deactivate has
    /// cleared the active states.
    /// </summary>
    public bool IsStateless()
    {
        return null == GetCurrentCharacterState();
    }

    public void Deactivate()
    {
        ClearActiveStates();
    }

    //string IDs must be unique within a CharacterStateMachine.

    private const string StateName_Waiting                 = "waiting";
    private const string StateName_Idle                    = "idle";
    private const string StateName_IdleThinking            = "idle thinking";
    private const string StateName_Coma                    = "coma";
    /// <summary>
    /// Give acorn has a name but no enum value, so SetState and the enum helpers cannot reach it;
    /// only GotoAcornState enters it.
    /// </summary>
    private const string StateName_GiveAcorn               = "give acorn";
    private const string StateName_Resting                 = "resting";
	private const string StateName_Eating                  = "eating";
    private const string StateName_Training                = "training";
    private const string StateName_TrainingWaiting         = "training waiting";
	private const string StateName_GotoBuildingSite        = "goto building site";
	private const string StateName_BuildingSiteIdle        = "building site idle";
	private const string StateName_BuildingSiteMoving      = "building site moving";
	private const string StateName_BuildingSiteWorking     = "building site working";
	private const string StateName_Panic                   = "panic";
	private const string StateName_RoamingIdle             = "roaming idle";
	private const string StateName_RoamingIdleRoaming      = "roaming idle roaming";
	private const string StateName_SaluteCamera            = "salute camera";
	private const string StateName_Captured                = "captured";
    private const string StateName_Map = "map";

    //////////////////////////////
    //CALLS TO CHANGE STATE

    public void SetState( eCharacterState state )
    {
        // Throws for Eating, Training, TrainingWaiting and Panic, which have no entry in the
        // goto dictionary.
        m_StateToGoto[state]();
    }

    public void GotoWaitingState()
    {
        if( CurrentStateIsNot( StateName_Waiting ))
        {
            SwapState( StateName_Waiting );
        }
    }

    /// <summary>
    /// Defaults to facing the camera.
    /// </summary>
    public void GotoWaitingState( Destination dest, ActionType action )
    {
        GotoWaitingState( dest, action, true );
    }

    public void GotoWaitingState( Destination dest, ActionType action, bool bFaceCamera )
    {
        if( CurrentStateIsNot( StateName_Waiting ))
        {
            // The waiting state reads these as args[0], args[1] and args[2]. Destination.eNone and
            // ActionType.None mean no destination or action is set.
            SwapState( StateName_Waiting, dest, action, bFaceCamera );
        }
    }

    public void GotoIdleState()
    {
        if( CurrentStateIsNot( StateName_Idle ))
        {
            // Timed states read their duration from the first argument, so the character's idle
            // time becomes this state's timer length.
            SwapState( StateName_Idle, m_Character.GetIdleTime() );
        }
    }

    public void GotoIdleThinkingState()
    {
        if( CurrentStateIsNot( StateName_IdleThinking ))
        {
            // The idle-thinking time becomes the timer length; when that runs out, the state
            // itself moves on to roaming idle.
            SwapState( StateName_IdleThinking, m_Character.GetIdleThinkingTime() );
        }
    }

    public void GotoSaluteCameraState()
    {
        if( CurrentStateIsNot( StateName_SaluteCamera ))
        {
            SwapState( StateName_SaluteCamera );
        }
    }

    /// <summary>
    /// Pushes instead of swapping, so the current state stays underneath; the guard only stops a
    /// second salute from being pushed on top of a first.
    /// </summary>
    public void PushSaluteCameraState()
    {
        if( CurrentStateIsNot( StateName_SaluteCamera ))
        {
            Push( StateName_SaluteCamera );
        }
    }

	public void GotoCapturedState()
	{
		if( CurrentStateIsNot( StateName_Captured ))
		{
			SwapState( StateName_Captured );
		}
	}

    public void PushEatingState()
    {
        if( CurrentStateIsNot( StateName_Eating ))
        {
            // The duration comes first, then true, which the eating state reads as args[1]. It
            // therefore pops back to the state it was pushed over instead of taking its default
            // exit to idle.
            Push( StateName_Eating, m_Character.GetEatingTime(), true );
        }
    }

    public void PushPanicState( float fPanicTime )
    {
        if( CurrentStateIsNot( StateName_Panic ))
        {
            // The panic duration comes from the caller, not from the character.
            Push( StateName_Panic, fPanicTime );
        }
    }

    public void GotoRestingState()
    {
        if( CurrentStateIsNot( StateName_Resting ))
        {
            // Resting is also where the coma state's default exit leads.
            SwapState( StateName_Resting );
        }
    }

    public void GotoComaState()
    {
        if( CurrentStateIsNot( StateName_Coma ) )
        {
            SwapState( StateName_Coma );
        }
    }

    public void GotoAcornState()
    {
        if( CurrentStateIsNot( StateName_GiveAcorn ) )
        {
            // Fixed duration of 6 for the give-acorn timer.
            SwapState( StateName_GiveAcorn, 6f );
        }
    }

    public void GotoGotoBuildingSiteState()
    {
        if( CurrentStateIsNot( StateName_GotoBuildingSite ) )
        {
            // This state's default exit leads to building-site idle, which starts the idle, moving
            // and working cycle.
            SwapState( StateName_GotoBuildingSite );
        }
    }

    public void GotoBuildingSiteIdleState()
    {
        //arbitrary wait time to make it look more 'real'
        if( CurrentStateIsNot( StateName_BuildingSiteIdle ) )
        {
            // Duration is 2 plus 4 times a random draw; a draw of 0.5 gives 2 + 2 = 4.
            SwapState( StateName_BuildingSiteIdle, 2f + (FGRandom.GetRandomFloat() * 4f) );
        }
    }

    public void GotoBuildingSiteMovingState()
    {
        if( CurrentStateIsNot( StateName_BuildingSiteMoving ) )
        {
            // Untimed, so no duration argument is passed; the state exits on arrival.
            SwapState( StateName_BuildingSiteMoving );
        }
    }

    public void GotoBuildingSiteWorkingState()
    {
        //arbitrary wait time to make it look more 'real'
        if( CurrentStateIsNot( StateName_BuildingSiteWorking ) )
        {
            // Duration is 5 plus 5 times a random draw; a draw of 0.5 gives 7.5. Working exits
            // back to idle, so the character keeps cycling idle, moving and working until another
            // transition replaces the cycle.
            SwapState( StateName_BuildingSiteWorking, 5f + (FGRandom.GetRandomFloat() * 5f) );
        }
    }

    public void GotoRoamingIdleState()
    {
        if( CurrentStateIsNot( StateName_RoamingIdle ) )
        {
            // Uses the same idle time as GotoIdleState for its timer.
            SwapState( StateName_RoamingIdle, m_Character.GetIdleTime() );
        }
    }

    public void GotoRoamingIdleRoamingState()
    {
        if( CurrentStateIsNot( StateName_RoamingIdleRoaming ) )
        {
            // Reached by the default exits of give acorn, resting and roaming idle; its own
            // default exit goes to idle thinking.
            SwapState( StateName_RoamingIdleRoaming );
        }
    }

    public void GotoTrainingState( Building trainingBuilding )
    {
        if( CurrentStateIsNot( StateName_Training ) )
        {
            // Passes the building as the only argument, with no duration.
            SwapState( StateName_Training, trainingBuilding );
        }
    }

    public void GotoTrainingWaitingState( Building trainingBuilding )
    {
        if( CurrentStateIsNot( StateName_TrainingWaiting ) )
        {
            SwapState( StateName_TrainingWaiting, trainingBuilding );
        }
    }

    public void GotoMapState()
    {
        if( CurrentStateIsNot( StateName_Map ))
        {
            SwapState( StateName_Map );
        }
    }
    //
    //////////////////////////////

    public void NoteTimeConsumedByState( float fTime )
    {
        // Accumulates across every state updated this frame, so a state swapped in partway through
        // a frame adds to what its predecessor noted.
        m_fTimeConsumedByStates += fTime;
    }

    //overridden StateMachine methods

    protected override void PreUpdate()
    {
        // Must start at zero because DoUpdate computes the remaining time as the delta minus this
        // total.
        m_fTimeConsumedByStates = 0f;
    }

    protected override void DoUpdate()
    {
        // Only guards the first pass; after each pass it is recomputed from the delta and the
        // total noted so far.
        float fTimeRemaining = App.Instance.GameTimer.GetDeltaTime();  //not a const!
        CharacterState state = GetCurrentCharacterState();

        //waiting for a draggable item to finish?
        if (Draggable.Instance != null)
        {
            // No state is updated and no time is noted this frame.
            return;
        }

        // Example: with a delta of 0.1, a timed state that notes 0.03 and then swaps leaves 0.07,
        // so the new state is updated in the same frame. If the new state notes the full 0.1
        // through ConsumeTimeDefault, the total becomes 0.13, the remaining time goes negative,
        // and the loop ends.
        while( state != null && fTimeRemaining > 0f )
        {
            float fSMTimeConsumedBefore = m_fTimeConsumedByStates;

            //character state machine passes over elapsed time as follows :
            //> state A notes that it has not consumed all of the time that it could have (remainingTime).
            //> state A swaps for state B.
            //> state B gets the remaining time (equal to what remainingTime was in A), and uses it all.
            //> So we still need to update state B with the new remaining time that A didn't use.
            state.OnUpdate();

            float fSMTimeConsumedAfter = m_fTimeConsumedByStates;
            float fThisStateTimeConsumed = fSMTimeConsumedAfter - fSMTimeConsumedBefore;

            //if no time has been used, then this state hasn't noted that its used any time - don't loop.
            if( fThisStateTimeConsumed <= 0f )
            {
                // A state that notes nothing is updated once per frame, and the loop cannot spin
                // forever on it.
                break;
            }

            fTimeRemaining = App.Instance.GameTimer.GetDeltaTime() - m_fTimeConsumedByStates;

            // Re-read because OnUpdate may have swapped, pushed or popped, and the next pass must
            // update whatever state is now current.
            state = GetCurrentCharacterState();
        }
    }

    ////SM methods

    public void AnimationEvent_DoDamage()
    {
    }
    
    //helpers
    public bool CurrentStateIs( eCharacterState state )
    {
        // The table covers every declared enum member, so only a value cast from an undeclared
        // integer makes this lookup throw.
        string strStateName = s_StateToName[state];

        return CurrentStateIs( strStateName );
    }

    public bool CurrentStateIsNot( eCharacterState state )
    {
        string strStateName = s_StateToName[state];

        return CurrentStateIsNot( strStateName );
    }

    bool CurrentStateIs( string strStateName )
    {
        CharacterState state = GetCurrentCharacterState();

        // False when stateless. The counterpart below is true when stateless, which is what lets
        // every Goto method act on a machine that has no current state.
        return ( state != null && state.name == strStateName );
    }

    bool CurrentStateIsNot( string strStateName )
    {
        CharacterState state = GetCurrentCharacterState();

        return ( state == null || state.name != strStateName );
    }

    string GetCurrentStateName()
    {
        CharacterState state = GetCurrentCharacterState();

        return (state != null) ? state.name : "stateless";
    }

    CharacterState GetCurrentCharacterState()
    {
        // A direct cast: null stays null, but a current state that is not a CharacterState throws
        // InvalidCastException.
        return (CharacterState) GetCurrentState();
    }

    private void AddStates()
    { 
        //create states...
        AddState( StateName_Waiting,             new CharacterStateWaiting(),              m_Character );
        // Each ExitFunctionHolder becomes that state's DefaultExit. Waiting, IdleThinking,
        // Training, TrainingWaiting, Panic, SaluteCamera, Captured and Map get none, so calling
        // DefaultExit from them would throw. Idle leads to idle thinking.
        AddState( StateName_Idle,                new CharacterStateIdle(),                 m_Character, new ExitFunctionHolder( GotoIdleThinkingState ));
        AddState( StateName_IdleThinking,        new CharacterStateIdleThinking(),         m_Character );
        // Coma exits to resting, which then exits to roaming idle roaming.
        AddState( StateName_Coma,                new CharacterStateComa(),                 m_Character, new ExitFunctionHolder( GotoRestingState ));
        AddState( StateName_GiveAcorn,           new CharacterStateGiveACorn(),            m_Character, new ExitFunctionHolder( GotoRoamingIdleRoamingState ));
        AddState( StateName_Resting,             new CharacterStateResting(),              m_Character, new ExitFunctionHolder( GotoRoamingIdleRoamingState ));
        AddState( StateName_Eating,              new CharacterStateInstantEating(),        m_Character, new ExitFunctionHolder( GotoIdleState ));
        AddState( StateName_Training,            new CharacterStateTraining(),             m_Character );
        AddState( StateName_TrainingWaiting,     new CharacterStateTrainingWaiting(),      m_Character );
        AddState( StateName_Panic,               new CharacterStatePanic(),                m_Character );
        // Building-site chain: goto building site, then idle, moving, working, and back to idle.
        AddState( StateName_GotoBuildingSite,    new CharacterStateGotoBuildingSite(),     m_Character, new ExitFunctionHolder( GotoBuildingSiteIdleState ));
        AddState( StateName_BuildingSiteIdle,    new CharacterStateBuildingSiteIdle(),     m_Character, new ExitFunctionHolder( GotoBuildingSiteMovingState ));
        AddState( StateName_BuildingSiteMoving,  new CharacterStateBuildingSiteMoving(),   m_Character, new ExitFunctionHolder( GotoBuildingSiteWorkingState ));
        AddState( StateName_BuildingSiteWorking, new CharacterStateBuildingSiteWorking(),  m_Character, new ExitFunctionHolder( GotoBuildingSiteIdleState ));
        // Roaming idle leads to roaming idle roaming, which leads to idle thinking, whose own
        // update returns to roaming idle, so a roaming character loops through these three states.
        AddState( StateName_RoamingIdle,         new CharacterStateRoamingIdle(),          m_Character, new ExitFunctionHolder( GotoRoamingIdleRoamingState ));
        AddState( StateName_RoamingIdleRoaming,  new CharacterStateRoamingIdleRoaming(),   m_Character, new ExitFunctionHolder( GotoIdleThinkingState ));
        AddState( StateName_SaluteCamera,        new CharacterStateSaluteCamera(),         m_Character );
        AddState( StateName_Captured,            new CharacterStateCaptured(),             m_Character );
        AddState( StateName_Map,                 new CharacterStateMap(),                  m_Character );
    }
    //
    //////////////////////////////

    //////////////////////////////
    //SETUP

    static void SetupNameDictionary()
    {
        // Covers all 18 enum members, so the enum overloads of CurrentStateIs and
        // CurrentStateIsNot work for any declared value.
        s_StateToName[ eCharacterState.Waiting ]             = StateName_Waiting;
        s_StateToName[ eCharacterState.Idle ]                = StateName_Idle;
        s_StateToName[ eCharacterState.IdleThinking ]        = StateName_IdleThinking;
        s_StateToName[ eCharacterState.Coma ]                = StateName_Coma;
        s_StateToName[ eCharacterState.Resting ]             = StateName_Resting;
        s_StateToName[ eCharacterState.Eating ]				 = StateName_Eating;
        s_StateToName[ eCharacterState.Training ]			 = StateName_Training;
        s_StateToName[ eCharacterState.TrainingWaiting ]	 = StateName_TrainingWaiting;
        s_StateToName[ eCharacterState.Panic ]				 = StateName_Panic;
        s_StateToName[ eCharacterState.GotoBuildingSite ]	 = StateName_GotoBuildingSite;
        s_StateToName[ eCharacterState.BuildingSiteIdle ]	 = StateName_BuildingSiteIdle;
        s_StateToName[ eCharacterState.BuildingSiteMoving ]	 = StateName_BuildingSiteMoving;
        s_StateToName[ eCharacterState.BuildingSiteWorking ] = StateName_BuildingSiteWorking;
        s_StateToName[ eCharacterState.RoamingIdle ]		 = StateName_RoamingIdle;
        s_StateToName[ eCharacterState.RoamingIdleRoaming ]	 = StateName_RoamingIdleRoaming;
        s_StateToName[ eCharacterState.SaluteCamera ]		 = StateName_SaluteCamera;
        s_StateToName[ eCharacterState.Captured ]		     = StateName_Captured;
        s_StateToName[ eCharacterState.Map ]                = StateName_Map;
    }

    void SetupGotoDictionary()
    {
        // Eating, Training, TrainingWaiting and Panic are left out; they are exactly the
        // transitions whose methods take parameters.
        m_StateToGoto[ eCharacterState.Waiting ]             = GotoWaitingState;
        m_StateToGoto[ eCharacterState.Idle ]                = GotoIdleState;
        m_StateToGoto[ eCharacterState.IdleThinking ]        = GotoIdleThinkingState;
        m_StateToGoto[ eCharacterState.Coma ]                = GotoComaState;
        m_StateToGoto[ eCharacterState.Resting ]             = GotoRestingState;
        m_StateToGoto[ eCharacterState.GotoBuildingSite ]    = GotoGotoBuildingSiteState;
        m_StateToGoto[ eCharacterState.BuildingSiteIdle ]    = GotoBuildingSiteIdleState;
        m_StateToGoto[ eCharacterState.BuildingSiteMoving ]  = GotoBuildingSiteMovingState;
        m_StateToGoto[ eCharacterState.BuildingSiteWorking ] = GotoBuildingSiteWorkingState;
        m_StateToGoto[ eCharacterState.RoamingIdle ]         = GotoRoamingIdleState;
        m_StateToGoto[ eCharacterState.RoamingIdleRoaming ]  = GotoRoamingIdleRoamingState;
        m_StateToGoto[ eCharacterState.SaluteCamera ]		 = GotoSaluteCameraState;
        m_StateToGoto[ eCharacterState.Captured ]			 = GotoCapturedState;
        m_StateToGoto[ eCharacterState.Map ]                 = GotoMapState;
    }
    //
    //////////////////////////////

    #region exit function holder class

    public class ExitFunctionHolder
    {
        /// <summary>
        /// Passed after the character in AddState; CharacterState.OnCreate looks for the holder at
        /// args[1] and keeps its delegate as the default exit.
        /// </summary>
        public ExitDelegate Function;

        public ExitFunctionHolder( ExitDelegate f )
        {
            Function = f;
        }
    }

    #endregion
}
