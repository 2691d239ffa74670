/*
 * Exposes three parameterless methods that raise the matching UnityEvents, so a caller that can
 * only invoke a method by name can fire listeners wired up in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimatorEventBridge : MonoBehaviour
{
    public UnityEvent event1;
    public UnityEvent event2;
    public UnityEvent event3;

    public void CallEvent1()
    {
        event1.Invoke();
    }

    public void CallEvent2()
    {
        event2.Invoke();
    }

    public void CallEvent3()
    {
        event3.Invoke();
    }
}
