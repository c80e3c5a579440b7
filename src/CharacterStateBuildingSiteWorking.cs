/*
 * Advances the character's action queue on entry and restarts its animation whenever it finishes,
 * until the random timed duration ends. It then exits back to building-site idle. OnExit clears
 * the action queue whichever way the state is left.
 */
using UnityEngine;

public class CharacterStateBuildingSiteWorking : CharacterStateTimed
{
    public CharacterStateBuildingSiteWorking()
    {
    }

    public override void OnEnter( OBROFENState previousState, params object[] args )
    {
        base.OnEnter( previousState, args );

        Char.AdvanceActionQueue();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        Char.RestartAnimIfFinished();

        if( HasTimerExpired() )
        {
            DefaultExit();
        }
    }

    public override void OnExit( OBROFENState nextState )
    {
        Char.ClearActionQueue();

        base.OnExit( nextState );
    }

    public override string ToString()
    {
        return string.Format( "building site - working" );
    }
}
