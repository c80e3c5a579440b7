/// <summary>
/// Caches the playing animation, the direction and the forced facing, then faces the character down
/// and salutes. Once the character is free to continue, the state pops itself and restores the
/// cached animation and the previous forced facing.
/// </summary>
public class CharacterStateSaluteCamera : CharacterState
{
    Avatar.Facing LastFacing;

    public override void OnEnter(OBROFENState previousState, params object[] args)
    {
        base.OnEnter(previousState, args);

        Char.Avatar.CachePlayingAnimationAndDirection();

        LastFacing = Char.Avatar.ForcedFacing;
        Char.Avatar.ForceFacing(Avatar.Facing.Down);

        Char.PerformAction(ActionType.Salute);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (Char.IsFreeToContinueBehaviour())
        {
            GetSM().Pop();

            Char.Avatar.ReplayCachedAnimationAndDirection();
            Char.Avatar.ForceFacing(LastFacing);
        }
    }
}
