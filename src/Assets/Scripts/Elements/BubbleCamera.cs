/*
 * Hands the view from the first to the second Cinemachine camera, then starts play: StartGame
 * moves the player to this object, lowers both cameras, calls GameManager and shows the game UI.
 */
using Unity.Cinemachine;
using UnityEngine;

public class BubbleCamera : MonoBehaviour
{
    [SerializeField] private Animator anim;
    [SerializeField] private GameObject player;
    [SerializeField] private CinemachineCamera cineCam;
    [SerializeField] private CinemachineCamera cineCam2;
    public GameObject endgame;
    [SerializeField] private GameObject BubbleBubbleCanvas;
    [SerializeField] private GameObject UI;

    public void FollowBubble()
    {
        // Cinemachine shows the highest-priority active camera, so -1 against 11 makes cineCam2
        // live.
        cineCam.Priority = -1;
        cineCam2.Priority = 11;
    }

    public void StartGame()
    {
        player.transform.position = transform.position;
        cineCam.Priority = -1;
        cineCam2.Priority = -1;
        GameManager.StartGame();
        gameObject.SetActive(false);
        UI.SetActive(true);
        BubbleBubbleCanvas.SetActive(true);
        endgame.SetActive(true);
    }
}
