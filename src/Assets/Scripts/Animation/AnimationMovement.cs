/*
 * Float-valued animation commands: Move writes the value to the "Move" parameter, while Do_Nothing
 * accepts the same call and leaves the Animator untouched.
 */
using UnityEngine;

public abstract class AnimationMovement
{
    public abstract void Execute(Animator anim, float value);
}

public class Move : AnimationMovement
{
    public override void Execute(Animator anim, float value)
    {
        anim.SetFloat("Move", value);
    }
}

public class Do_Nothing : AnimationMovement
{
    public override void Execute(Animator anim, float value)
    {
        // Nothing.
    }
}
