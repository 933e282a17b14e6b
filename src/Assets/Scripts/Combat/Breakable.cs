/*
 * Swaps an intact object for a pre-built broken version. At Start it splits its own Rigidbody mass
 * across the broken version's pieces, giving each piece a Rigidbody, a convex MeshCollider and
 * AutoDisablePhysics. Break then lowers the game manager's remaining count, reveals the broken
 * version, destroys this object and can switch on a linked fan.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Breakable : MonoBehaviour
{
    public GameObject brokenVersion;
    public Fan activateFan;

    void Start()
    {
        if(brokenVersion != null)
        {
            if(brokenVersion.activeInHierarchy)
            {
                Debug.LogWarning("Broken version should be inactive on " + gameObject.name);
            }
            DistributeMass(brokenVersion);
        }
        else
        {
            Debug.LogWarning("Broken version not assigned to Breakable script on " + gameObject.name);
        }
    }

    private void DistributeMass(GameObject obj)
    {
        Rigidbody originalRigidbody = GetComponent<Rigidbody>();
        if (originalRigidbody == null)
        {
            return;
        }

        float totalMass = originalRigidbody.mass;

        Transform[] children = obj.GetComponentsInChildren<Transform>(true);
        int numberOfChildren = children.Length;

        if (numberOfChildren == 0)
        {
            return;
        }

        // The divisor also counts the root transform, because GetComponentsInChildren includes it,
        // but the root is skipped below: a mass of 4 with a root and 3 pieces gives each piece 1.
        float massPerChild = totalMass / numberOfChildren;

        foreach (Transform child in children)
        {
            if (child == obj.transform)
                continue;
            Rigidbody childRigidbody = child.GetComponent<Rigidbody>();
            if (childRigidbody == null)
            {
                childRigidbody = child.gameObject.AddComponent<Rigidbody>();
            }
            childRigidbody.mass = massPerChild;

            MeshCollider meshCollider = child.GetComponent<MeshCollider>();
            if (meshCollider == null)
            {
                meshCollider = child.gameObject.AddComponent<MeshCollider>();
            }
            // A MeshCollider on a non-kinematic Rigidbody has to be convex.
            meshCollider.convex = true;

            if (child.GetComponent<AutoDisablePhysics>() == null)
            {
                child.gameObject.AddComponent<AutoDisablePhysics>();
            }
        }
    }

    [ContextMenu("Break")]
    public void Break()
    {
        GameManager.Instance.BreakableBottlesLeft--;
        if (brokenVersion != null)
        {
            // Unparenting first keeps the broken version alive when this object is destroyed two
            // lines below.
            brokenVersion.transform.SetParent(null);
            brokenVersion.SetActive(true);
            Destroy(this.gameObject);
        }
        if (activateFan != null)
        {
            activateFan.Activate();
        }
    }
}
