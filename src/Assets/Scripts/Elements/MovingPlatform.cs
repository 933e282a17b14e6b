using PrimeTween;
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    [System.Serializable]
    private struct Waypoint 
    {
        public Transform transform;
		public float waitTime;
    }

	[SerializeField, Min(float.Epsilon)]
	private float platformSpeed = 3;

    [SerializeField]
    private Waypoint[] waypoints;

	[SerializeField] private CycleMode cycleMode = CycleMode.Rewind;
	[SerializeField] private Ease ease = Ease.Linear;

    // Start is called before the first frame update
    void Start()
    {
        if (waypoints.Length < 2) return;

        Sequence seq = Sequence.Create(cycles: -1, cycleMode: cycleMode);

        transform.position = waypoints[0].transform.position;
        for (int i = 0; i < waypoints.Length - 1; i++)
        {
            Waypoint w = waypoints[i];
            float distance = (waypoints[i].transform.position - waypoints[i+1].transform.position).magnitude;
            float completionTime = distance / platformSpeed;
            seq.Chain(Tween.Position(transform, waypoints[i+1].transform.position, completionTime, ease))
            .ChainDelay(w.waitTime);
        }
    }

    private void OnCollisionStay(Collision other)
    {
        // Check if the other object is attached to the platform
        foreach(ContactPoint c in other.contacts)
        {
            if(c.normal == Vector3.down)
            {
                // Make the platform the parent of the object
                other.transform.SetParent(transform);
            }
        }
    }

    private void OnCollisionExit(Collision other)
    {
        // Set the parent back to null if it leaves the platform
        other.transform.SetParent(null);
    }
}
