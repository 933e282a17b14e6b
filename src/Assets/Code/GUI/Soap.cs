/*
 * A trigger pickup that, when the player enters, copies its three flags into the global tier
 * unlock flags and moves the player to its configured state. It does nothing once all tiers are
 * unlocked, or when the player is already in that state.
 */
using UnityEngine;

public class Soap : MonoBehaviour
{
    public PlayerStateEnum playerStateTransition;

    public bool tier1unlocked;
    public bool tier2unlocked;
    public bool tier3unlocked;
    
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (GameManager.AllTiersUnlocked)
            {
                return;
            }

            if(GameManager.GetPlayerState() == playerStateTransition) return;
            // These are plain assignments, so a pickup with a false flag locks that tier again.
            GameManager.Tier1Unlocked = tier1unlocked;
            GameManager.Tier2Unlocked = tier2unlocked;
            GameManager.Tier3Unlocked = tier3unlocked;
            PlayerStateManager stateManager = other.GetComponentInParent<PlayerStateManager>();
            if (stateManager)
            {
                stateManager.SetTier(playerStateTransition);
            }
            
            // Once a pickup with all three flags set is touched, the check above stops every later
            // pickup from acting.
            if (tier1unlocked && tier2unlocked && tier3unlocked)
            {
                GameManager.AllTiersUnlocked = true;
            }
        }
    }
}
