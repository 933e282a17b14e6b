/*
 * Follows the intro from the start button second by second. It checks the menu animation, the
 * witch arriving, the witch and bubble speech and the bubble camera taking priority. It then
 * checks the switch to the game state: the player is placed, the cameras are lowered, the cursor
 * is locked and the play UI is shown.
 */
using Unity.Cinemachine;
using UnityEngine;
using Xunit;

public class StartTests : Play
{
    [Fact]
    public void ClickStartRunsTheIntroIntoTheGame()
    {
        Do("click start", "wait 1.1");
        Assert.Equal("IntroAnim", Get<Animator>("Menu").state);
        Assert.Equal(Find("WitchDestination").transform.position, Find("Witch").transform.position);
        Assert.Equal(true, Get<Animator>("WitchHand").parameters["Spoon"]);
        Do("wait 1");
        Assert.True(Find("WitchCanvas").activeSelf);
        Assert.Equal(true, Get<Animator>("IntroBubble").parameters["Bubble"]);
        Do("wait 1");
        Assert.Equal(11, Get<CinemachineCamera>("BubbleCam").Priority);
        // The state is still MainMenu 3.1 seconds after the click and becomes Game by 4.1 seconds.
        Assert.Equal(GameStateEnum.MainMenu, GameManager.GameState);
        Do("wait 1");
        Assert.Equal(GameStateEnum.Game, GameManager.GameState);
        Assert.Equal(new Vector3(0, 0, 2), Find("Player").transform.position);
        Assert.Equal(-1, Get<CinemachineCamera>("IntroCam").Priority);
        Assert.Equal(-1, Get<CinemachineCamera>("BubbleCam").Priority);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Assert.False(Find("IntroBubble").activeSelf);
        Assert.True(Find("UI").activeSelf && Find("BubbleCanvas").activeSelf && Find("VictoryZone").activeSelf);
    }
}
