/*
 * Each physics step, measures how far the suspension of two wheel colliders is extended and pushes
 * the body up on the more compressed side and down on the other, in proportion to the difference
 * times AntiRoll.
 */
using UnityEngine;

/// <summary>
/// It is used to keep steady vehicle.
/// </summary>
public class AntiRollBar : MonoBehaviour
{
    public float AntiRoll = 5000.0f;

    public WheelCollider Left;
    public WheelCollider Right;

    Transform _trLeft;
    Transform _trRight;

    Rigidbody _rigidbody;

    void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }

    void Start()
    {
        if (Left != null)
        {
            _trLeft = Left.transform;
        }

        if (Right != null)
        {
            _trRight = Right.transform;
        }
    }

    void FixedUpdate()
    {
        WheelHit hit;

        // A wheel that is off the ground counts as fully extended (1).
        float travelL = 1.0f;
        float travelR = 1.0f;

        bool groundedL = Left.GetGroundHit(out hit);
        if (groundedL)
        {
            Vector3 lhit = _trLeft.InverseTransformPoint(hit.point);
            // Travel is the suspension extension as a fraction of suspensionDistance: 0 fully
            // compressed, 1 fully extended.
            travelL = (-lhit.y - Left.radius) / Left.suspensionDistance;
        }

        bool groundedR = Right.GetGroundHit(out hit);
        if (groundedR)
        {
            Vector3 rhit = _trRight.InverseTransformPoint(hit.point);
            travelR = (-rhit.y - Right.radius) / Right.suspensionDistance;
        }

        // E.g. left 0.3, right 0.7, AntiRoll 5000 gives -2000, so the left side is pushed up by
        // 2000 and the right pushed down; only grounded wheels receive a force.
        float force = (travelL - travelR) * AntiRoll;

        if (groundedL)
        {
            _rigidbody.AddForceAtPosition(_trLeft.up * -force, _trLeft.position);
        }

        if (groundedR)
        {
            _rigidbody.AddForceAtPosition(_trRight.up * force, _trRight.position);
        }
    }
}
