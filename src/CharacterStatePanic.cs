/*
 * Timed panic state that pops itself once its timer expires and tells the character the panic is
 * over on exit.
 */
using System;

public class CharacterStatePanic : CharacterStateTimed
{
    public override void OnUpdate()
    {
        base.OnUpdate();

        if (HasTimerExpired())
        {
            GetSM().Pop();
        }
    }

    public override void OnExit(OBROFENState previousState)
    {
        Char.PanicOver();
        base.OnExit(previousState);
    }
}
