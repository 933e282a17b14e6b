/*
 * Activates the endgame object when a Player-tagged collider enters this trigger.
 */
using UnityEngine;

public class WinConditionTrigger : MonoBehaviour
{
    public GameObject endgame;
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player")) endgame.SetActive(true);
    }
}
