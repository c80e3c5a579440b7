/*
 * Base for every character state. OnCreate binds the state to its Character and an optional
 * fallback transition, and the helpers let subclasses leave through that transition and report the
 * frame time they used to the owning CharacterStateMachine. OnClear drops both references.
 */
using UnityEngine;

public abstract class CharacterState : OBROFENState
{
    Character m_Character;

    ExitDelegate m_DefaultExitFunction;

    protected CharacterState()
    {
    }
    
    public override void OnCreate( params object[] args )
    {
        base.OnCreate( args );
        // args must hold at least the character: an empty array throws on args[0], and a value
        // that is not a Character leaves Char null.
        int iArgC = args.Length;
        
        Char = args[ 0 ] as Character;

        if( iArgC > 1 )
        {
            CharacterStateMachine.ExitFunctionHolder exitFunctor = args[1] as CharacterStateMachine.ExitFunctionHolder;
            m_DefaultExitFunction = (exitFunctor != null) ? exitFunctor.Function : null;
        }
        else
        {
            m_DefaultExitFunction = null;
        }
    }

    protected Character Char
    {
        get { return m_Character; }
        private set { m_Character = value; }
    }
    
    protected void DefaultExit()
    {
        // Throws if the state was created without an ExitFunctionHolder, so only states registered
        // with one may call this.
        m_DefaultExitFunction();
    }

    protected CharacterStateMachine GetSM()
    {
        return stateMachine as CharacterStateMachine;
    }

    protected void NoteTimeConsumed( float fTime )
    {
        GetSM().NoteTimeConsumedByState( fTime );
    }

    protected void ConsumeTimeDefault()
    {
        //default - swallow deltaTime (more than once if necessary...)

        // if we've used an indefinite amount of time, consume one frame worth so that we don't get stuck.
        float time = App.Instance.GameTimer.GetDeltaTime();
        // Caps what is noted at 1, so a delta of 2.5 is noted as 1.
        if ( time > 1f )
        {
            time = 1f;
        }

        NoteTimeConsumed( time );
    }

    public override void OnClear()
    {
        base.OnClear();
        
        m_Character = null;
        m_DefaultExitFunction = null;
    }
}
