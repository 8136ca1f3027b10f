using UnityEngine;

// An animation clip's event (function "OnAnimationEvent", its string the event's name) handed to the EventController
// of this object or its nearest parent, as EvntInternalAnimationEvent.
public class AnimationEventReceiver : MonoBehaviour
{
    public void OnAnimationEvent(string eventName)
    {
        EventController ec = GetComponentInParent<EventController>();
        if (ec != null)
        {
            EvntInternalAnimationEvent e = ec.GetEvent<EvntInternalAnimationEvent>();
            e.EventName = eventName;
            ec.Raise(e);
        }
    }
}
