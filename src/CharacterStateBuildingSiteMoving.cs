/*
 * Moves the character toward its destination on each update and takes the default exit once it
 * arrives; the state machine wires that exit to the working state.
 */
using UnityEngine;

public class CharacterStateBuildingSiteMoving : CharacterState
{
    public CharacterStateBuildingSiteMoving()
    {
    }

    public override void OnEnter( OBROFENState previousState, params object[] args )
    {
        base.OnEnter( previousState, args );
    }

    public override void OnUpdate()
    {
        // Notes no time itself, so the machine's update loop runs this state once per frame.
        base.OnUpdate();

        //character will be moving to chosen destination...
        Char.UpdateMovement();

        if( Char.HasReachedDestination() )
        {
            DefaultExit();
        }
    }

    public override void OnExit( OBROFENState nextState )
    {
        // Clears the avatar's destination on any exit, including one forced by another transition
        // before arrival.
        Char.Avatar.ClearDestination();

        base.OnExit( nextState );
    }

    public override string ToString()
    {
        return string.Format( "building site - moving" );
    }
}
