/*
 * Each time the object is enabled, waits disableDelay seconds and then freezes its Rigidbody,
 * making it kinematic and ignoring collisions; without a Rigidbody nothing changes.
 */
using System.Collections;
using UnityEngine;

public class AutoDisablePhysics : MonoBehaviour
{
    public float disableDelay = 5f;

    private void OnEnable()
    {
        StartCoroutine(DisablePhysicsAfterTimeout());
    }

    private IEnumerator DisablePhysicsAfterTimeout()
    {
        yield return new WaitForSeconds(disableDelay);

        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.isKinematic = true;
            rb.detectCollisions = false;
        }
    }
}
