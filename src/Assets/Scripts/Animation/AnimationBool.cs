/*
 * Wraps Animator bool parameters as command objects: each subclass writes the given state to one
 * fixed parameter, so callers can swap which parameter gets set.
 */
using UnityEngine;

public abstract class AnimationCommand
{
    public abstract void Execute(Animator anim, bool state);
}
public class Jump : AnimationCommand
{
    public override void Execute(Animator anim, bool state)
    {
        anim.SetBool("Jump", state);
    }
}
public class Attack : AnimationCommand
{
     public override void Execute(Animator anim, bool state)
     {
        anim.SetBool("Attack", state);
     }
}
/// <summary>
/// A null-object command that ignores both arguments, so a slot can hold a command that changes
/// nothing.
/// </summary>
public class DoNothing : AnimationCommand
{
    public override void Execute(Animator anim, bool state)
    {
        // Nothing
    }
}
