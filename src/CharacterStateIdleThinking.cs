using UnityEngine;

public class CharacterStateIdleThinking : CharacterStateTimed
{
    public CharacterStateIdleThinking()
    {}

    public override void OnUpdate()
    {
        base.OnUpdate();

        //do not head for any destination, just idle for a while.

        //timer expires when character has idled long enough : choose next state...
        if( HasTimerExpired() && Char.IsFreeToContinueBehaviour() )
        {
            ChooseNextState();
        }
    }

    void ChooseNextState()
	{
        // Always roams next.
        GetSM().GotoRoamingIdleState();
	}
}
