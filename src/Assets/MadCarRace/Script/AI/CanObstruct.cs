/*
 * Behavior-tree condition that decides whether this AI can move to block the player's vehicle, and
 * if so writes a target point into the shared Destination. Each update first requires the vehicle
 * to be within ObstructDistance. It then tries a point ahead of the vehicle. Only when the vehicle
 * is reversing or slow does it also try behind or beside it. The squared range is fixed in
 * OnStart, so a change to ObstructDistance is used only after the task restarts.
 */
using UnityEngine;
using Assets.BehaviorDesigner.Samples.AI.Common;
using BehaviorDesigner.Runtime.Tasks;


public class CanObstruct : Conditional
{
    public BehaviorDesigner.Runtime.SharedFloat ObstructDistance;
    public BehaviorDesigner.Runtime.SharedFloat ObstructFrontAngle;
    public BehaviorDesigner.Runtime.SharedVector3 Destination;

    private Transform _transform;
    private float _distanceCache;

    public CanObstruct()
    {

    }

    public override void OnAwake()
    {
        _transform = transform;
    }

    public override void OnStart()
    {
        // Squared once so WithInDistance can compare against sqrMagnitude without a square root;
        // for example, a range of 20 caches 400.
        _distanceCache = ObstructDistance.Value * ObstructDistance.Value;
    }

    public override TaskStatus OnUpdate()
    {
        if(!WithInDistance())
        {
            return TaskStatus.Failure;
        }
        if (SearchFrontLocation())
        {
            return TaskStatus.Success;
        }

        if(CanSurround())
        {
            if (SearchBackwardLocation())
            {
                return TaskStatus.Success;
            }
            if (SearchSideLocation())
            {
                return TaskStatus.Success;
            }
        }

        return TaskStatus.Failure;
    }

    private bool WithInDistance()
    {
        Transform vehicleTr = GameManager.Instance.VehicleTransform;
        if (vehicleTr == null)
        {
            return false;
        }

        float distance = (_transform.position - vehicleTr.position).sqrMagnitude;
        // distance is a squared length. With a range of 20, a vehicle 21 away gives 441, which
        // exceeds 400 and fails.
        if(distance > _distanceCache)
        {
            return false;
        }
        return true;
    }

    private bool CanSurround()
    {
        VehicleController vehicle = GameManager.Instance.VehicleController;
        if(vehicle == null)
        {
            return false;
        }

        if(vehicle.Reversing)
        {
            return true;
        }

        // Below 10 counts as slow enough to get around the vehicle. The unit is whatever
        // VehicleController.Speed reports.
        if (vehicle.Speed < 10)
        {
            return true;
        }

        return false;
    }

    private bool SearchFrontLocation()
    {
        Transform vehicleTr = GameManager.Instance.VehicleTransform;
        if (vehicleTr == null)
        {
            return false;
        }

        Vector3 to = _transform.position - vehicleTr.position;
        // The dot product of the unit offset with the vehicle's forward is the cosine of the angle
        // between them, ranging from -1 to 1.
        float diff = Vector3.Dot(to.normalized, vehicleTr.forward);

        // A result of 0.8 or more means this AI sits within about 37 degrees of straight ahead of
        // the vehicle.
        if (diff < 0.8f)
        {
            return false;
        }

        // Picks the point 30% of the way from this AI toward the vehicle. With the AI at 0 and the
        // vehicle at 10 on one axis, this gives 3.
        Destination.Value = Vector3.Lerp(_transform.position, vehicleTr.position, 0.3f);

        return true;
    }

    private bool SearchBackwardLocation()
    {
        Transform vehicleTr = GameManager.Instance.VehicleTransform;
        if (vehicleTr == null)
        {
            return false;
        }

        Vector3 to = _transform.position - vehicleTr.position;
        float diff = Vector3.Dot(to.normalized, vehicleTr.forward);

        // Only a result of -0.8 or less passes, meaning this AI is within about 37 degrees of
        // directly behind the vehicle.
        if (diff > -0.8f)
        {
            return false;
        }

        Destination.Value = Vector3.Lerp(_transform.position, vehicleTr.position, 0.7f);


        return true;
    }

    private bool SearchSideLocation()
    {
        Transform vehicleTr = GameManager.Instance.VehicleTransform;
        if (vehicleTr == null)
        {
            return false;
        }

        // There is no angle test here, so this succeeds whenever the vehicle exists. That makes it
        // the fallback once surrounding is allowed. It uses the same 70% point as the backward
        // search.
        Destination.Value = Vector3.Lerp(_transform.position, vehicleTr.position, 0.7f);

        return true;
    }

}
