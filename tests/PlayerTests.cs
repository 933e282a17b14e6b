/*
 * Checks player control once the intro has run: camera-relative movement with its animator speed
 * and slowdown, jumping with a hold boost and limits on repeats, tier switching by keys and by
 * soap, and footsteps. Tier state is read from GameManager's static fields, while motion comes
 * from the Player rigidbody and the active tier's animator.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : Play
{
    [Fact]
    public void MovesAlongTheCameraForwardFacingItAndSlowsWhenLetGo()
    {
        Started();
        Do("move 0 1", "wait 1");
        Transform player = Find("Player").transform;
        Assert.True(player.position.z > 2.5f);
        Assert.Equal(0, player.position.x, 3);
        // The speed matches the animator Move parameter times 0.99, to three decimals.
        Assert.Equal(Velocity("Player").magnitude, (float)Get<Animator>("Tier1").parameters["Move"] * 0.99f, 3);
        Do("move 1 0", "wait 1");
        // Holding right turns the player to face 90 degrees.
        Assert.Equal(90, player.eulerAngles.y, 0);
        float speed = Velocity("Player").magnitude;
        Do("move 0 0", "wait 1");
        Assert.True(Velocity("Player").magnitude < speed);
        Get<Rigidbody>("Player").linearVelocity = new Vector3(0, 0, 20);
        Do("move 0 1", "wait 0.1");
        // A body already at speed 20 must slow down, with a ceiling of 20 * 0.99^4 ≈ 19.21 after
        // 0.1 seconds of input.
        Assert.True(Velocity("Player").magnitude < 20 * MathF.Pow(0.99f, 4));
    }

    [Fact]
    public void NothingMovesInTheMenu()
    {
        Do("move 0 1", "press jump", "wait 1");
        // Without Started the game stays in the menu, so the player keeps its position at (0, 0,
        // -4).
        Assert.Equal(new Vector3(0, 0, -4), Find("Player").transform.position);
    }

    [Fact]
    public void JumpsBoostedWhileHeldAndLandsAgain()
    {
        Started();
        Do("press jump");
        Assert.Equal("BubbleJump", Get<Animator>("Tier1").state);
        Do("wait 0.2");
        // Holding jump for 0.2 seconds keeps the y speed above 4 - 9.81 * 0.2 + 0.5 ≈ 2.54.
        Assert.True(Velocity("Player").y > 4 - 9.81f * 0.2f + 0.5f);
        Do("release jump", "wait 2");
        Assert.False(Get<PlayerMovement>("Player").IsJumping);
        Assert.Equal(0, Find("Player").transform.position.y);
    }

    [Fact]
    public void NoJumpInTheAirPastCoyoteTimeNorTooSoonAfterTheLast()
    {
        Started();
        Do("press jump", "release jump", "press jump");
        // A second press straight after the first leaves the y speed at 4.
        Assert.Equal(4, Velocity("Player").y, 3);
        Do("release jump", "wait 0.3", "press jump");
        // A press 0.3 seconds into the air is refused, because the y speed is below 4 - 9.81 *
        // 0.25 ≈ 1.55.
        Assert.True(Velocity("Player").y < 4 - 9.81f * 0.25f);
    }

    [Fact]
    public void KeysChangeTierAfterItsDelayOnlyOnceUnlocked()
    {
        Started();
        // Keys for locked tiers are ignored.
        Do("key 2", "wait 0.1", "key 3", "wait 1");
        Assert.Equal(PlayerStateEnum.First, GameManager.PlayerState);
        Do("touch Player Soap2", "wait 1", "key 1", "wait 0.1");
        Assert.Equal(PlayerStateEnum.First, GameManager.PlayerState);
        Assert.True(Get<ParticleSystem>("tier21").isPlaying);
        // A key change takes effect between 0.6 and 0.8 seconds after the key, with particles and
        // sound during the delay.
        Do("key 2", "wait 0.6");
        Assert.Equal(PlayerStateEnum.First, GameManager.PlayerState);
        Assert.True(Get<ParticleSystem>("tier12").isPlaying && Get<AudioSource>("Player").isPlaying);
        Do("wait 0.2");
        Assert.Equal(PlayerStateEnum.Second, GameManager.PlayerState);
        Assert.Equal(new[] { false, true, false }, new[] { "Tier1", "Tier2", "Tier3" }.Select(t => Find(t).activeSelf));
        Assert.Equal(new[] { false, true, false }, new[] { "Tier1Ui", "Tier2Ui", "Tier3Ui" }.Select(t => Find(t).activeSelf));
        // Tier two sets mass 5 and leaves only the bubble attack enabled, while the soap test
        // shows tier three with mass 10 and melee.
        Assert.Equal(5, Get<Rigidbody>("Player").mass);
        Assert.True(Get<PlayerBubbleAttack>("Player").enabled);
        Assert.False(Get<PlayerMeleeAttack>("Player").enabled);
        // From tier two, key 3 does nothing while tier three is still locked.
        Do("key 3", "wait 1");
        Assert.Equal(PlayerStateEnum.Second, GameManager.PlayerState);
    }

    [Fact]
    public void SoapUnlocksItsTiersAndChangesToItsOwn()
    {
        Started();
        // A crate touching a soap unlocks nothing.
        Do("touch Crate Soap3", "wait 1.2");
        Assert.False(GameManager.Tier1Unlocked);
        // Soap3's change lands between 0.9 and 1.0 seconds after the touch.
        Do("touch Player Soap3", "wait 0.9");
        Assert.Equal(PlayerStateEnum.First, GameManager.PlayerState);
        Do("wait 0.1");
        Assert.Equal(PlayerStateEnum.Third, GameManager.PlayerState);
        Assert.True(GameManager.Tier3Unlocked && GameManager.AllTiersUnlocked);
        Assert.True(Get<PlayerMeleeAttack>("Player").enabled);
        Assert.Equal(10, Get<Rigidbody>("Player").mass);
        // After Soap3 has unlocked every tier, touching Soap2 leaves the player in tier one.
        Do("key 1", "wait 0.1", "touch Player Soap2", "wait 1");
        Assert.Equal(PlayerStateEnum.First, GameManager.PlayerState);
    }

    [Fact]
    public void FootstepsSoundWhileWalkingWithTheTiersPitch()
    {
        Started();
        AudioSource steps = Get<AudioSource>("Footsteps");
        Do("move 0 1", "wait 0.5");
        // In tier one the footstep source is disabled and silent.
        Assert.False(steps.enabled || steps.isPlaying);
        Do("touch Player Soap2", "wait 1");
        Assert.True(steps.isPlaying);
        // Pitch is 1 in tier two and 0.5 in tier three, and jumping stops the steps.
        Assert.Equal(1, steps.pitch);
        Do("press jump", "wait 0.02");
        Assert.False(steps.isPlaying);
        Do("touch Player Soap3", "wait 1");
        Assert.Equal(0.5f, steps.pitch);
    }
}
