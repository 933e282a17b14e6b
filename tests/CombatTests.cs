/*
 * Plays combat scenarios after the intro and checks what they cause. The tier-two bubble attack
 * charges, fires and is recycled by the pool, and a bubble launches whatever lands on it.
 * Tier-three melee breaks bottles, and a broken bottle updates the counter, frees its pieces and
 * starts its fan. Most tests first touch a soap and wait for the tier change to land before they
 * attack. Shoot and LandOnBubble are the shared steps, and LandOnBubble needs a bubble with the
 * Bubble name to exist already.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests : Play
{
    /// <summary>
    /// Unity names instantiated copies with a trailing (Clone), so Find locates spawned bubbles by
    /// this name.
    /// </summary>
    private const string Bubble = "BubbleProjectile(Clone)";

    /// <summary>
    /// A full shot: attack is held for one second so the bubble charges, then released to fire it.
    /// </summary>
    private void Shoot() => Do("press attack", "wait 1", "release attack");

    private void LandOnBubble(string body)
    {
        // The body is moved three units above the bubble before the touch and leave, so the
        // contact starts from above it.
        Find(body).transform.position = Find(Bubble).transform.position + Vector3.up * 3;
        Do("touch " + body + " " + Bubble, "wait 0.02", "leave " + body + " " + Bubble);
    }

    [Fact]
    public void BubbleAttackChargesABubbleAtThePivotAndShootsIt()
    {
        Started();
        Do("press attack", "wait 0.5");
        // Still in tier one, the press leaves the pooled bubble inactive.
        Assert.False(Find(Bubble).activeSelf);
        // Touching Soap2 and waiting a second reaches tier two, so the second press charges a
        // bubble.
        Do("release attack", "touch Player Soap2", "wait 1", "press attack", "wait 0.5");
        GameObject bubble = Find(Bubble);
        Assert.Equal("Player", bubble.transform.parent.name);
        Assert.Equal(Find("Pivot").transform.position, bubble.transform.position);
        // After half a second of charge the bubble's x scale is 1.5, compared to one decimal
        // place.
        Assert.Equal(1.5f, bubble.transform.localScale.x, 1);
        Assert.Equal(true, Get<Animator>("Tier2").parameters["Attack"]);
        Assert.True(Get<AudioSource>("Pivot").isPlaying);
        Do("release attack", "wait 0.02");
        // Release detaches the bubble from the player and gives it a speed of 10 along z.
        Assert.Null(bubble.transform.parent);
        Assert.Equal(10, bubble.GetComponent<Rigidbody>().linearVelocity.z, 3);
        Assert.Equal(false, Get<Animator>("Tier2").parameters["Attack"]);
    }

    [Fact]
    public void ArmedBubbleLaunchesThePlayerAndGoesBackToThePool()
    {
        Started();
        Do("touch Player Soap2", "wait 1");
        Shoot();
        GameObject bubble = Find(Bubble);
        // Touching and leaving the bubble right after the shot, then waiting a second, leaves it
        // active.
        Do("touch Player " + Bubble, "wait 0.1", "leave Player " + Bubble, "wait 1");
        Assert.True(bubble.activeSelf);
        LandOnBubble("Player");
        // The bound works out to 50 / 5 - 1 = 9 in integer arithmetic, and PlayerTests shows the
        // tier-two player's mass is 5.
        Assert.True(Velocity("Player").y > 50 / 5 - 1);
        Assert.False(bubble.activeSelf);
        Assert.True(Get<AudioSource>("Pop(Clone)").isPlaying);
        Assert.NotNull(Find("Explosion(Clone)"));
        // Two shots leave two pooled items and a third makes three, so the pool grows when it
        // needs another item.
        Shoot();
        Shoot();
        Assert.Equal(2, Get<Pool>("Pool").pooledItems.Count);
        Shoot();
        Assert.Equal(3, Get<Pool>("Pool").pooledItems.Count);
        // With expanding switched off, a new charge must not resize the last pooled bubble, whose
        // scale is captured first.
        Get<Pool>("Pool").items[0].expandable = false;
        Transform last = Get<Pool>("Pool").pooledItems[2].transform;
        Vector3 size = last.localScale;
        Do("press attack", "wait 0.5");
        Assert.Equal(size, last.localScale);
    }

    [Fact]
    public void PlayerInTierOneIsNotLaunchedButACrateIs()
    {
        Started();
        Do("touch Player Soap2", "wait 1");
        Shoot();
        // The 1.1 second wait is longer than the 0.8 seconds that PlayerTests needs for a key
        // change to take effect.
        Do("key 1", "wait 1.1");
        LandOnBubble("Player");
        // A tier-one player is not lifted, yet the bubble still disappears.
        Assert.True(Velocity("Player").y <= 0);
        Assert.False(Find(Bubble).activeInHierarchy);
        Do("key 2", "wait 0.8");
        Shoot();
        Do("wait 1.1");
        LandOnBubble("Crate");
        // The crate's bound is 50 - 1 = 49, with no division like the player's.
        Assert.True(Velocity("Crate").y > 50 - 1);
    }

    [Fact]
    public void MeleeSwingsTheArmsAndBreaksWhatTheyTouch()
    {
        Started();
        // Tier three is reached after Soap3 and 1.2 seconds, and an arm merely touching Bottle1
        // does not break it.
        Do("touch Player Soap3", "wait 1.2", "touch LeftArm Bottle1", "wait 0.1");
        Assert.NotNull(Find("Bottle1"));
        Do("press attack", "wait 0.02");
        // AttackT3 holds a swing number from 1 to 3 right after the press and is back to 0 one
        // step later.
        Assert.InRange((int)Get<Animator>("Tier3").parameters["AttackT3"], 1, 3);
        Assert.True(Get<Collider>("LeftArm").enabled && Get<Collider>("RightArm").enabled);
        Do("wait 0.02");
        Assert.Equal(0, Get<Animator>("Tier3").parameters["AttackT3"]);
        Assert.Null(Find("Bottle1"));
        Do("wait 0.8");
        Assert.False(Get<Collider>("LeftArm").enabled);
        // After the colliders switch off, further presses enable them again.
        Do("press attack", "wait 0.5", "press attack", "wait 0.4");
        Assert.True(Get<Collider>("LeftArm").enabled);
        Find("Crate").tag = "Breakable";
        // An object tagged Breakable but lacking the component only logs a message when it is hit.
        Assert.Contains("Breakable component not found", Logged("touch RightArm Crate", "press attack", "wait 0.1"));
    }

    [Fact]
    public void BreakingABottleShowsItsPiecesCountsDownAndStartsItsFan()
    {
        Started();
        // Bottle pieces start with mass 1 and convex mesh colliders before anything breaks.
        Rigidbody piece = Get<Rigidbody>("Bottle2Piece1");
        Assert.Equal(1, piece.mass);
        Assert.True(Get<MeshCollider>("Bottle2Piece1").convex);
        Do("touch Crate Fan2", "wait 1");
        // A fan whose bottle is intact does not lift the crate.
        Assert.Equal(0, Find("Crate").transform.position.y);
        Do("touch Player Soap3", "wait 1.2", "touch LeftArm Bottle2", "press attack", "wait 0.1");
        // One of the two bottles remains, and the victory test shows 0 after both are broken.
        Assert.Equal("1", Get<TMPro.TMP_Text>("BottlesText").text);
        Assert.True(Find("Bottle2Broken").activeSelf);
        Assert.Null(Find("Bottle2Broken").transform.parent);
        Assert.True(Find("Fan2Particles").activeSelf);
        Do("wait 1");
        Assert.True(Find("Crate").transform.position.y > 0);
        // Pieces fall freely at first, and within about five seconds they turn kinematic with
        // collisions off.
        Assert.False(piece.isKinematic);
        Do("wait 4");
        Assert.True(piece.isKinematic);
        Assert.False(piece.detectCollisions);
        Find("Crate").AddComponent<Breakable>();
        // A Breakable added at runtime has no broken version assigned and logs that.
        Assert.Contains("Broken version not assigned", Logged("wait 0.1"));
    }

    [Fact]
    public void VictoryZoneShowsTheEndOnlyAfterTheLastBottle()
    {
        Started();
        Do("touch Player VictoryZone", "wait 0.1");
        Assert.False(Find("EndScreen").activeSelf);
        Do("touch Player Soap3", "wait 1.2", "touch LeftArm Bottle1", "touch RightArm Bottle2", "press attack", "wait 0.1");
        Assert.Equal("0", Get<TMPro.TMP_Text>("BottlesText").text);
        Assert.True(Find("EndScreen").activeSelf);
    }

    [Fact]
    public void ActiveFanPushesABodyAlongItsUpByDistance()
    {
        Started();
        Do("touch Crate Fan1", "wait 0.04");
        // The expected upward speed is 0.4 * 30 * 0.02 = 0.24, compared to three decimals.
        Assert.Equal(0.4f * 30 * 0.02f, Velocity("Crate").y, 3);
        Do("wait 1", "leave Crate Fan1", "wait 2");
        // After leaving the fan the crate settles back to height 0.
        Assert.Equal(0, Find("Crate").transform.position.y);
    }
}
