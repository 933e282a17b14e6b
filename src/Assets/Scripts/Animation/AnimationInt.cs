/*
 * Integer counterpart of the bool commands; AttackT3 writes the given value to the Animator's
 * "AttackT3" integer parameter.
 */
using UnityEngine;

public abstract class AnimationIntCommand
{
    public abstract void Execute(Animator anim, int state);
}
public class AttackT3 : AnimationIntCommand
{
     public override void Execute(Animator anim, int state)
     {
        anim.SetInteger("AttackT3", state);
     }
}
