/*
 * Behavior-tree action that sends the AI vehicle to the shared Destination, stops it there, and
 * then waits for the player to move away. OnStart sets a single waypoint.
 */
using UnityEngine;
using Assets.BehaviorDesigner.Samples.AI.Common;
using BehaviorDesigner.Runtime.Tasks;

public class Obstruct : Action
{
    public BehaviorDesigner.Runtime.SharedVector3 Destination;

    private Transform _transform;
    private AIVehicleController _ac = null;

    public Obstruct()
    {

    }

    public override void OnAwake()
    {
        _transform = transform;
        _ac = GetComponent<AIVehicleController>();
    }

    public override void OnStart()
    {
        _ac.ClearWaypoints();
        _ac.AddWaypoint(Destination.Value);
    }

    public override TaskStatus OnUpdate()
    {
        if(_ac.Stop)
        {
            Vector3 vehiclePosition = GameManager.Instance.GetVehiclePosition();
            float distance = (_transform.position - vehiclePosition).sqrMagnitude;
            // 225 is 15 squared. A stopped vehicle resumes and succeeds once the player is more
            // than 15 units away.
            if (distance > 225)
            {
                _ac.Stop = false;
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }

        float sqrRemainDistance = (_transform.position - Destination.Value).sqrMagnitude;
        // 25 is 5 squared. Within 5 units of Destination, the controller is told to stop and the
        // task succeeds.
        if (sqrRemainDistance <= 25)
        {
            _ac.Stop = true;
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}
