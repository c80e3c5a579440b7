/// <summary>
/// On entry, one random float picks a roaming destination: below 0.45 gives pathable roaming, below
/// 0.9 gives locale roaming, and anything else gives roaming around the tree. Each update moves the
/// character and exits on arrival. Exit clears the destination and faces the camera only when no
/// queued action could be started.
/// </summary>
public class CharacterStateRoamingIdleRoaming : CharacterState
{
    public override void OnEnter(OBROFENState previousState, params object[] args)
    {
        base.OnEnter(previousState, args);

        float rand = FGRandom.GetRandomFloat();
        if (rand < 0.45f)
        {
            Char.SetDestination(Destination.eRoamingInPathable);
        }
        else if (rand < 0.9f)
        {
            Char.SetDestination(Destination.eRoamingInLocale);
        }
        else
        {
            Char.SetDestination(Destination.eRoamingAroundTree);
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        Char.UpdateMovement();

        if (Char.HasReachedDestination())
        {
            DefaultExit();
        }
    }

    public override void OnExit(OBROFENState nextState)
    {
        Char.Avatar.ClearDestination();

        if (!Char.AdvanceActionQueue())
        {
            Char.FaceCamera();
        }

        base.OnExit(nextState);
    }
}
