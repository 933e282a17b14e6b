using UnityEngine;
using UnityEngine.Events;


public class EventListener : MonoBehaviour
{
    public Event gameEvent;       // to reference the assets
    public UnityEvent response;   // to use whatever objects we need

    private void OnEnable()
    {
        // register it to an event
        gameEvent.Register(this);
    }

    private void OnDisable()
    {
        // unregister to that same event
        gameEvent.Unregister(this);
    }

    public void OnEventOccurs()
    {
        response.Invoke();
    }

}
