/*
 * Moves this object toward TargetTransform each frame, speeding up while far and slowing down
 * inside a deceleration radius until it stops at the stop radius. The tuning constants come from
 * the data record read when the pool hands the object out, which also resets motion; returning to
 * the pool removes this object's attack location.
 */
using UnityEngine;

public class FollowMovement : CustomDataController
{
    #region attribute

    public Transform TargetTransform = null;

    float _kSpeed = 0f;
    float _kStopDistance = 0f;
    float _kDecelerationDistance = 0f;
    float _kAcceleration = 0f;
    float _kDeceleration = 0f;

    float _kMinAcceleration = 0f;
    float _kMaxAcceleration = 0f;

    float _acceleration = 0f;
    float _speed = 0f;

    Transform _transform = null;
    EventController _ec = null;
    #endregion

    void Awake()
    {
        _transform = transform;
        _ec = GetComponent<EventController>();
        if (_ec != null)
        {
            _ec.AddListener<EvntInternalOnUsed>(OnEvent);
            _ec.AddListener<EvntInternalOnReturnToObjectPool>(OnEvent);
        }
    }

    void Update()
    {
        if (_transform == null)
        {
            return;
        }

        if (TargetTransform == null)
        {
            return;
        }

        // Squared distance, compared with squared thresholds so no square root is needed.
        float distance = (TargetTransform.position - _transform.position).sqrMagnitude;
        // Inside the stop radius motion is reset, so leaving it starts again from zero
        // acceleration.
        if (distance < (_kStopDistance * _kStopDistance))
        {
            _acceleration = 0f;
            _speed = 0f;
            return;
        }

        if (distance < (_kDecelerationDistance * _kDecelerationDistance))
        {
            _acceleration -= Time.deltaTime * _kDeceleration;
        }
        else
        {
            _acceleration += Time.deltaTime * _kAcceleration;
        }

        // Acceleration stays within the configured minimum and maximum; it goes negative only if
        // the minimum allows.
        _acceleration = Mathf.Clamp(_acceleration, _kMinAcceleration, _kMaxAcceleration);
        // Step length for this frame: base speed 5, acceleration 2 and a 0.02 s frame move 0.14
        // units, and MoveTowards never overshoots the target.
        _speed = (_acceleration + _kSpeed) * Time.deltaTime;

        Vector3 v0 = _transform.position;
        Vector3 v1 = TargetTransform.position;
        _transform.position = Vector3.MoveTowards(v0, v1, _speed);
    }

    void OnEvent(EvntInternalOnUsed e)
    {
        // Without a data record the previous constants stay in place; only the motion is reset.
        if (_data != null)
        {
            _kSpeed = _data.float_1;
            _kStopDistance = _data.float_2;
            _kDecelerationDistance = _data.float_3;
            _kAcceleration = _data.float_4;
            _kDeceleration = _data.float_5;
            _kMinAcceleration = _data.float_6;
            _kMaxAcceleration = _data.float_7;
        }

        _acceleration = 0f;
        _speed = 0f;
    }

    void OnEvent(EvntInternalOnReturnToObjectPool e)
    {
        GameManager.Instance.RemoveAttackLocation(gameObject.GetInstanceID());
    }
}
