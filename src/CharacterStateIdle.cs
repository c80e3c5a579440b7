using UnityEngine;

public class CharacterStateIdle : CharacterStateTimed
{
    public CharacterStateIdle()
    {
    }

    public override void OnEnter( OBROFENState previousState, params object[] args )
    {
        base.OnEnter( previousState, args );
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        //do not head for any destination, just idle for a while.

        //timer expires when character has idled long enough :
        if( HasTimerExpired() && Char.IsFreeToContinueBehaviour() )
        {
            DefaultExit();
        }
    }
}
