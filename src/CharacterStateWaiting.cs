using UnityEngine;


public class CharacterStateWaiting : CharacterState
{
    public CharacterStateWaiting()
    {
    }

    /// <summary>
    /// Expects args[0] Destination, args[1] ActionType and args[2] bool for facing the camera; the
    /// parameterless Goto passes none, which would fail these casts.
    /// </summary>
    public override void OnEnter( OBROFENState previousState, params object[] args )
    {
        //ORDER IMPORTANT
        //clear action queue first.
        Char.ClearActionQueue();

        //make the state aware of who called it. 
        base.OnEnter( previousState, args );

        //Destination dest, ActionType action
        Destination dest     = (Destination) args[0];
        ActionType  action   = (ActionType)  args[1];

        //(re-)enact these settings after the swap.

        //set any destination...
        if( dest != Destination.eNone )
        {
            Char.SetDestination( dest );
        }

        //set any action...
        if( action != ActionType.None )
        {
            Char.PerformAction( action );
        }

        //face the camera?
        if( (bool) args[2] )
        {
            Char.FaceCamera();
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

		// Waiting has no timer, so it notes default time to keep the update loop moving.
		ConsumeTimeDefault();
	}

    public override void OnExit( OBROFENState nextState )
    { 
        //if sleeping, remove the attached particles.
        if( Char.GetLastPerformedAction() == ActionType.Sleep )
        {
            Char.Avatar.DestroyAttachedParticles();
        }

        base.OnExit( nextState );
    }
}
