/*
 * Waits at the building site for its timed duration, then sets the building-site-choice
 * destination and takes the default exit, which the state machine wires to the building-site
 * moving state.
 */
using UnityEngine;

public class CharacterStateBuildingSiteIdle : CharacterStateTimed
{
    public CharacterStateBuildingSiteIdle()
    {
    }

    public override void OnEnter( OBROFENState previousState, params object[] args )
    {
        base.OnEnter( previousState, args );
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if( HasTimerExpired() )
        {
            Char.SetDestination( Destination.eBuildingSiteChoice );

            DefaultExit();
        }
    }

    public override string ToString()
    {
        return string.Format( "building site idle" );
    }
}
