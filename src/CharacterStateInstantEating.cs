/*
 * Plays the eat action while the map panel is hidden and the portrait type is cleared. When the
 * timer ends, it either pops back to the state below or takes the default exit to idle, as the
 * second entry argument chooses.
 */
using System;

public class CharacterStateInstantEating : CharacterStateTimed
{
    private bool       m_bPopOnExit;
    private Character.PortraitType m_pendingPortraitType;

    public CharacterStateInstantEating()
    {
    }

    public override void OnEnter( OBROFENState previousState, params object[] args )
    {
        base.OnEnter( previousState, args );
        MenuManager.Instance.ShowMapPanel(false);

        // args[1] must be a boxed bool; PushEatingState passes true.
        m_bPopOnExit = (bool) args[1];

        Char.PerformAction(ActionType.Eat);

        // Portrait type is cleared while eating but needs to be restored on exit
        m_pendingPortraitType = Char.NextPortraitType;
        Char.NextPortraitType = Character.PortraitType.None;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        //timer signals end of state.

        if( HasTimerExpired() )
        {
            if( m_bPopOnExit )
            {
                GetSM().Pop();
            }
            else
            {
                DefaultExit();
            }
        }
    }

    public override void OnExit(OBROFENState nextState)
    {
        base.OnExit(nextState);
        // Restores the portrait saved on entry and shows the map panel again, however the state is
        // left.
        Char.NextPortraitType = m_pendingPortraitType;
        MenuManager.Instance.ShowMapPanel( true );
    }
}
