/*
 * Exercises level parts that act from the level's start or need only the intro. These are the quit
 * button, the moving platform, the pool's ready notice, and the speech bubble's typing, queueing,
 * fading and placement. The intro canvases, the pickup and the random ranges are tested too.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class WorldTests : Play
{
    [Fact]
    public void ClickQuitEndsTheProgram()
    {
        Do("click quit");
        Assert.True(host.Quit);
    }

    [Fact]
    public void PlatformGoesBackAndForthAndCarriesWhatLiesOnIt()
    {
        Transform platform = Find("Platform").transform;
        Do("wait 1");
        // The platform is at z 2 after 1 second, 6 after 4.5 seconds and back to 3 after 6.5
        // seconds.
        Assert.Equal(2, platform.position.z, 1);
        Do("wait 3.5");
        Assert.Equal(6, platform.position.z, 1);
        Do("wait 2");
        Assert.Equal(3, platform.position.z, 1);
        Transform player = Find("Player").transform;
        player.position = platform.position;
        // Touching makes the platform the player's parent, and the platform carries the player 1
        // unit back in 0.5 seconds.
        Do("touch Player Platform", "wait 0.3");
        Assert.Equal(platform, player.parent);
        float z = player.position.z;
        Do("wait 0.5");
        Assert.Equal(z - 1, player.position.z, 2);
        Do("leave Player Platform", "wait 0.1");
        Assert.Null(player.parent);
        Do("wait 3.1");
        Assert.Equal(5, platform.position.z, 1);
    }

    [Fact]
    public void PoolFillsAndTellsTheRegisteredListeners()
    {
        Do("wait 2");
        // After two seconds two bubbles sit inactive in the pool and the listener has shown the
        // ready line.
        Assert.Equal(2, Get<Pool>("Pool").pooledItems.FindAll(b => !b.activeSelf).Count);
        Assert.Equal("The bubbles are ready!", Get<TMP_Text>("SpeechBubble").text);
    }

    [Fact]
    public void DisabledListenerHearsNothing()
    {
        Find("PoolListener").SetActive(false);
        Do("wait 0.1");
        // With the listener inactive the speech text is never set and stays null.
        Assert.Null(Get<TMP_Text>("SpeechBubble").text);
    }

    [Fact]
    public void SpeechBubbleTypesHoldsFadesAndSpeaksAgain()
    {
        SpeechBubble bubble = Get<SpeechBubble>("SpeechBubble");
        TMP_Text text = Get<TMP_Text>("SpeechBubble");
        Do("wait 0.2");
        Assert.Equal("The", text.text);
        Do("wait 7");
        Assert.Equal(0, Get<CanvasGroup>("SpeechBubble").alpha);
        // A line said while another is showing is queued, so One shows first and Two is showing
        // 5.7 seconds after both were said.
        bubble.Say("One");
        bubble.Say("Two");
        Do("wait 0.3");
        Assert.Equal("One", text.text);
        Assert.Equal(1, Get<CanvasGroup>("SpeechBubble").alpha);
        Do("wait 5.4");
        Assert.Equal("Two", text.text);
        // ForceSay clears the text at once and starts the new line.
        bubble.ForceSay("Now");
        Assert.Equal("", text.text);
        Do("wait 11");
        Assert.Equal(0, Get<CanvasGroup>("SpeechBubble").alpha);
        Do("wait 30");
        // After 30 more seconds the bubble has moved on to another line.
        Assert.NotEqual("Now", text.text);
    }

    [Fact]
    public void SpeechBubbleSitsAtTheScreenEdgeNearestTheWitch()
    {
        Do("wait 0.1");
        // The bubble sits at the screen edge nearest the witch: the bottom with pivot y 0 at y 50,
        // then the left with pivot x 0 at x 50 once the witch moves far left.
        Assert.Equal(0, ((RectTransform)Find("SpeechBubble").transform).pivot.y);
        Assert.Equal(50, Find("SpeechBubble").transform.position.y);
        Find("Witch").transform.position = new Vector3(-30, 3, 10);
        Do("wait 0.1");
        Assert.Equal(0, ((RectTransform)Find("SpeechBubble").transform).pivot.x);
        Assert.Equal(50, Find("SpeechBubble").transform.position.x);
    }

    [Fact]
    public void WitchAndBubbleCanvasesTypeTheirLinesThenHide()
    {
        Do("click start", "wait 2.3");
        Assert.StartsWith("My", Get<TMP_Text>("WitchCanvas").text);
        Do("wait 2");
        Assert.StartsWith("Ah", Get<TMP_Text>("BubbleCanvas").text);
        Do("wait 30");
        // The witch canvas is still shown about 34 seconds after the click, and both canvases are
        // hidden by about 48.
        Assert.True(Find("WitchCanvas").activeSelf);
        Do("wait 14");
        Assert.False(Find("WitchCanvas").activeSelf || Find("BubbleCanvas").activeSelf);
    }

    [Fact]
    public void OnlyThePlayerCollectsThePickup()
    {
        // A crate touching the pickup leaves it in place, and only the player's touch disables it.
        Do("touch Crate Pickup", "wait 0.1");
        Assert.True(Find("Pickup").activeSelf);
        Do("touch Player Pickup", "wait 0.1");
        Assert.False(Find("Pickup").activeSelf);
    }

    [Fact]
    public void RangesGiveValuesWithinTheirBounds()
    {
        Assert.InRange(new FloatRange(2, 3).RandomValueInRange, 2, 3);
        // Across 100 draws the value 2 appears, so IntRange's max can be returned.
        Assert.Contains(2, System.Linq.Enumerable.Range(0, 100).Select(_ => new IntRange(1, 2).RandomValueInRange));
        // Built from 5 and 1 out of order, the range still has max 5.
        Assert.Equal(5, new IntRange(5, 1).max);
    }
}
