/*
 * Runs one bubble shot: OnEnable resets it to a small, kinematic, non-colliding state, SetSize
 * scales it, and Shoot fires it and arms it after armTime. Once armed, hitting a Dynamic or Player
 * object launches most of them upward, plays a sound and particles, and deactivates the bubble.
 */
using System.Collections;
using KBCore.Refs;
using UnityEngine;

public class BubbleProjectile : MonoBehaviour
{
    public float armTime = 1f;
    public float maxForceMagnitude = 50f;
    public float maxScale = 3f;
    public float launchAngleDotProduct = 0.6f;
    [SerializeField, Self] Rigidbody rb;
    [SerializeField, Child] AudioSource audioSource;
    public ParticleSystem explosionEffect;
    public float fullPowerBubbleCost = 5f;
    public float startScale = 0.2f;

    /// <summary>
    /// Cost grows linearly with size: a factor of 0.5 and a full cost of 5 give 2.5.
    /// </summary>
    public float BubbleCost => fullPowerBubbleCost * bubbleSizeFactor;

    private bool armed;
    /// <summary>
    /// Zero until SetSize is called, and OnEnable does not reset it.
    /// </summary>
    private float bubbleSizeFactor = 0;

    void OnValidate()
    {
        // this ensures SceneRef component is not null
        this.ValidateRefs();
    }
    private void OnEnable()
    {
        // Keeping the collider off means nothing collides with the bubble before it arms.
        GetComponent<Collider>().enabled = false;
        transform.localScale = Vector3.one * startScale;
        rb.isKinematic = true;
    }
    private void OnDisable()
    {
        armed = false;
        // Cancels any pending arm, so a re-enabled bubble starts unarmed.
        StopAllCoroutines();
    }
    public void SetSize(float sizeNormalized)
    {
        bubbleSizeFactor = Mathf.Clamp01(sizeNormalized);
        // A factor of 0.5 with maxScale 3 gives scale 1.5, replacing startScale.
        transform.localScale = Vector3.one * (bubbleSizeFactor * maxScale);
    }
    public void Shoot(Vector3 shootingForce)
    {
        rb.isKinematic = false;
        rb.AddForce(shootingForce, ForceMode.Impulse);

        StartCoroutine(ArmAfterTimeout());
    }

    private IEnumerator ArmAfterTimeout()
    {
        yield return new WaitForSeconds(armTime);
        this.armed = true;
        GetComponent<Collider>().enabled = true;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!armed)
        {
            return;
        }

        if (!collision.gameObject.CompareTag("Dynamic") && !collision.gameObject.CompareTag("Player"))
        {
            return;
        }


        // Whatever lands on the bubble is launched, except the player in the first tier.
        if (!collision.gameObject.CompareTag("Player") ||
        GameManager.GetPlayerState() != PlayerStateEnum.First)
        {
            // Launch the object upwards
            if (collision.gameObject.TryGetComponent<Rigidbody>(out Rigidbody rb))
            {
                // Only contacts whose normal lies within about 53 degrees of straight down (dot
                // above 0.6) launch.
                if (Vector3.Dot(collision.contacts[0].normal, Vector3.down) > launchAngleDotProduct)
                {
                    // The impulse scales with size: a factor of 0.5 and a maximum of 50 give 25
                    // upward.
                    rb.AddForce(Vector3.up * maxForceMagnitude * bubbleSizeFactor, ForceMode.Impulse);
                    Debug.Log("Launch");
                }
            }
        }
        if (audioSource != null)
        {
            AudioSource sound = Instantiate(audioSource, transform.position, Quaternion.identity);
            sound.Play();
            // The delay is the clip length times timeScale, floored at 0.01 so a paused game still
            // gets a positive delay.
            Destroy(sound, sound.clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }
        else
        {
            Debug.LogWarning("BubbleProjectile has no explosion sound assigned.");
        }

        if (explosionEffect != null)
        {
            Instantiate(explosionEffect, transform.position, Quaternion.identity);
        }
        else
        {
            Debug.LogWarning("BubbleProjectile has no explosion particle assigned.");
        }

        // Deactivating triggers OnDisable, which clears armed; unarmed or non-matching collisions
        // returned earlier and leave the bubble intact.
        gameObject.SetActive(false);
    }
}
