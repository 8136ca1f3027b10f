/*
 * A trigger zone on a ring that reports player entries and exits, tagged with its Index, to the
 * TrapRingController found on itself or a parent.
 */
using UnityEngine;

/// <summary>
/// 외각 링 성공 지대를 판단하기 위한 스크립트
/// </summary>
public class TrapRingChildController : MonoBehaviour 
{
    public int Index;

    private TrapRingController _trc;
    
    // ------------------------------------------------------------------------------------------ //

    private void Awake()
    {
        // GetComponentInParent also checks this object itself; with no controller found, every
        // event is ignored.
        _trc = GetComponentInParent<TrapRingController>();
    }
    
    // ------------------------------------------------------------------------------------------ //

    private void OnTriggerEnter(Collider other)
    {
        if (other == null) return;
        if (other.attachedRigidbody == null) return;

        GameObject target = other.attachedRigidbody.gameObject;
        if (target == null) return;

        // Here the layer is read from the rigidbody's object, not from the touching collider.
        if (target.layer == LayerMask.NameToLayer("Player"))
        {
            if (_trc != null)
            {
                _trc.OnEnterSuccessZone(Index);
            }
        }
    }
    
    // ------------------------------------------------------------------------------------------ //
    
    private void OnTriggerExit(Collider other)
    {
        if (other == null) return;
        if (other.attachedRigidbody == null) return;

        GameObject target = other.attachedRigidbody.gameObject;
        if (target == null) return;

        if (target.layer == LayerMask.NameToLayer("Player"))
        {
            if (_trc != null)
            {
                // The controller compares this index with the entry index to tell a pass-through
                // from a turn-back.
                _trc.OnExitSuccessZone(Index);
            }
        }
    }
}
