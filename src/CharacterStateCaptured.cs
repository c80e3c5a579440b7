/*
 * Moves the character's controller object to a fixed, far-off position on entry; updates do
 * nothing.
 */
using UnityEngine;

public class CharacterStateCaptured : CharacterState
{
    public override void OnEnter(OBROFENState previousState, params object[] args)
    {
        base.OnEnter(previousState, args);

        Char.Avatar.Controller.gameObject.transform.position = new Vector3(-20000f, 0.0f, 0.0f);
    }

    public override void OnUpdate()
    {
    }
}
