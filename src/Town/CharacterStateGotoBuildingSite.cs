using UnityEngine;

/// <summary>
/// A builder walks from where it is to the building it has been assigned to; on arrival the
/// default exit starts the building site routine.
/// </summary>
public class CharacterStateGotoBuildingSite : CharacterState
{
    public CharacterStateGotoBuildingSite()
    {
    }

    public override void OnEnter( OBROFENState previousState, params object[] args )
    {
        base.OnEnter( previousState, args );

        Building site = Char.GetAssignedBuilding();
        if( site != null )
        {
            Char.Avatar.SetDestination_NodeLocation( site, PathLocation.CentreHub );
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        Char.UpdateMovement();

        if( Char.HasReachedDestination() )
        {
            DefaultExit();
        }
    }

    public override void OnExit( OBROFENState nextState )
    {
        Char.Avatar.ClearDestination();

        base.OnExit( nextState );
    }

    public override string ToString()
    {
        return string.Format( "goto building site" );
    }
}
