/*
 * When this object collides with something tagged Breakable, calls Break on that object's
 * Breakable component, or logs a warning if the component is missing.
 */
using UnityEngine;

public class ArmAttack : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Breakable"))
        {
            Breakable breakable = collision.gameObject.GetComponent<Breakable>();
            if (breakable != null)
            {
                breakable.Break();
            }
            else
            {
                Debug.LogWarning("Breakable component not found on the collided object.");
            }
        }
    }
}
