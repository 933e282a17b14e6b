using UnityEngine;

public class Fan : MonoBehaviour
{
    public bool active = true;
    public float fanStrength = 1f;
    private float _fanRange;
    // Start is called before the first frame update
    void Start()
    {
        BoxCollider[] collider = GetComponents<BoxCollider>();
        foreach(BoxCollider c in collider)
        {
            if(c.isTrigger)
            {
                _fanRange = c.size.y * transform.localScale.y;
                return;
            }
        }
    }

    private void OnTriggerStay(Collider other) 
    {
        if(!active)
        {
            return;
        }

        if (other.attachedRigidbody != null)
        {
            // Calculate the allowed range as a percent

            float percent = Mathf.Clamp((other.transform.position - this.transform.position).magnitude / _fanRange, 0, 1);

            // max is where it's 40% to 60% in the middle of the fan, at 100% it pushes straight
            float multiplier = Mathf.Clamp((1 - percent), 0.4f, 0.6f) * fanStrength;
            // Use the relative range for allowed forces

            Vector3 force = transform.up * multiplier;
            other.attachedRigidbody.AddForce(force);
        }
    }

    public void Activate()
    {
        this.active = true;
        GetComponentInChildren<ParticleSystem>(true).gameObject.SetActive(true);
    }
}
