/*
 * Drives an intro moment on a witch figure. MoveWitch snaps the body, eyes and hand to their
 * destination transforms and sets the "Eyes2" and "Spoon" animator flags. StartBubble fires the
 * "Bubble" trigger and shows the witch canvas.
 */
using UnityEngine;

public class CameraIntroEvents : MonoBehaviour
{
    [SerializeField] private Transform witchTransform;
    [SerializeField] private Transform destinationTransform;

    [SerializeField] private Transform witchEyesTransform;
    [SerializeField] private Transform destinationEyesTransform;
    [SerializeField] private Animator witchAnimator;

    [SerializeField] private Transform witchHandTransform;
    [SerializeField] private Transform witchHandDestination;
    [SerializeField] private Animator witchHandAnimator;
    [SerializeField] private GameObject witchCanvas;

    [SerializeField] private Animator Bubble;

    public void MoveWitch()
    {
        // Positions are copied once, not parented, so later movement of the destination transforms
        // does not move the witch.
        witchTransform.position = destinationTransform.position;

        witchEyesTransform.position = destinationEyesTransform.position;
        witchAnimator.SetBool("Eyes2", true);

        witchHandTransform.position = witchHandDestination.position;
        witchHandAnimator.SetBool("Spoon", true);
    }

    public void StartBubble()
    {
        Bubble.SetTrigger("Bubble");
        witchCanvas.SetActive(true);
    }
}
