/*
 * Plays the give-acorn action for its timed duration, then pops this state and restores the
 * animation, direction and forced facing cached on entry.
 */
using System;

public class CharacterStateGiveACorn : CharacterStateTimed
{
    Avatar.Facing LastFacing;
    
    public CharacterStateGiveACorn()
    {
        
    }

    public override void OnEnter(OBROFENState previousState, params object[] args)
	{
		base.OnEnter(previousState, args);

        Char.Avatar.CachePlayingAnimationAndDirection();
        LastFacing = Char.Avatar.ForcedFacing;
		
        Char.PerformAction( ActionType.GiveAcorn );
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

        // Both conditions must hold, so the state can outlast its duration while the character is
        // busy.
        if (HasTimerExpired() && Char.IsFreeToContinueBehaviour())
		{
            GetSM().Pop();

            Char.Avatar.ReplayCachedAnimationAndDirection();

            Char.Avatar.ForceFacing(LastFacing);
		}
	}
}
