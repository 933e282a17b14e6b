using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "New Event", menuName = "Game Event", order = 52)]
public class Event : ScriptableObject
{
    /*
     *  Register
     *  Unregister
     *  Occurred
     *  all these events will allow us to register to an event then unregister, and then
     *  all the things will listen to that event,and allow the scriptable object to
     *  invoke all the responses within this class. We will unregister the object in
     *  the OnDisable method
     */

    private List<EventListener> elisteners = new List<EventListener>();

    public void Register(EventListener listener)
    {
        elisteners.Add(listener);
    }

    public void Unregister(EventListener listener)
    {
        elisteners.Remove(listener);
    }

    public void Occurred()
    {
        for (int i = 0; i < elisteners.Count; i++)
        {
            elisteners[i].OnEventOccurs();
        }

    }
}
