/*
 * Behavior-tree condition that succeeds when the player's vehicle is within a set distance and
 * within a view cone around this object's forward. The target transform and the squared range are
 * captured in OnStart. If no vehicle exists at that moment, every update fails until the task
 * starts again.
 */
using UnityEngine;
using Assets.BehaviorDesigner.Samples.AI.Common;
using BehaviorDesigner.Runtime.Tasks;

public class CanSeePlayer : Conditional
{
    public BehaviorDesigner.Runtime.SharedFloat FieldOfViewDistance;
    public BehaviorDesigner.Runtime.SharedFloat FieldOfViewAngle;

    private Transform _transform = null;

    private Transform _trTarget = null;
    private float _sqrFovDistance = 0.0f;

    public CanSeePlayer()
    {

    }

    public override void OnAwake()
    {
        _transform = transform;
    }

    public override void OnStart()
    {
        _trTarget = GameManager.Instance.VehicleTransform;
        _sqrFovDistance = FieldOfViewDistance.Value * FieldOfViewDistance.Value;
    }

    public override TaskStatus OnUpdate()
    {
        if (_transform == null || _trTarget == null)
        {
            return TaskStatus.Failure;
        }

        // Check distance.
        var targetPos = _trTarget.position - _transform.position;
        float sqrDist = targetPos.sqrMagnitude;
        if (sqrDist > _sqrFovDistance)
        {
            return TaskStatus.Failure;
        }

        // Check angle.
        float angle = Vector3.Angle(targetPos, _transform.forward);
        // Vector3.Angle gives 0 to 180 degrees, so FieldOfViewAngle is a half-angle. For example,
        // 45 allows a cone 90 degrees wide.
        if (angle > FieldOfViewAngle.Value)
        {
            return TaskStatus.Failure;
        }

        return TaskStatus.Success;
    }
}
