/*
 * Forwards this trigger's enter and exit to whichever callbacks are assigned. For a collider on a
 * rigidbody, it reports the rigidbody's object instead of the collider's.
 */
using System;
using UnityEngine;

/// <summary>
/// 이 트리거에 들어오고 나가는 물체(리지드바디가 있으면 그 오브젝트)를 등록된 콜백으로 알린다.
/// </summary>
public class CollisionEventDispatcher : MonoBehaviour
{
    public Action<GameObject> OnTriggerEnterCallback;
    public Action<GameObject> OnTriggerExitCallback;

    void OnTriggerEnter(Collider other)
    {
        if (OnTriggerEnterCallback != null)
        {
            OnTriggerEnterCallback(GetTarget(other));
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (OnTriggerExitCallback != null)
        {
            OnTriggerExitCallback(GetTarget(other));
        }
    }

    static GameObject GetTarget(Collider other)
    {
        // Several colliders on one rigidbody each fire their own call, but every call names the
        // same object.
        return (other.attachedRigidbody != null) ? other.attachedRigidbody.gameObject : other.gameObject;
    }
}
