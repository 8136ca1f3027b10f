/*
 * Behavior-tree action that, on every update, replaces the AI controller's waypoints with the
 * player's current position and keeps running. It never reports success.
 */
using UnityEngine;
using Assets.BehaviorDesigner.Samples.AI.Common;
using BehaviorDesigner.Runtime.Tasks;

public class ChasePlayer : Action
{   
    private AIVehicleController _ac = null;
    
    public ChasePlayer()
    {

    }
    
    public override void OnAwake()
    {
        _ac = GetComponent<AIVehicleController>();
    }
    public override TaskStatus OnUpdate()
    {
        Vector3 destination = new Vector3();

        if (!CalculateChaseLocation(ref destination))
            return TaskStatus.Failure;

        // Clearing first leaves a single waypoint, so the target tracks the player each frame
        // instead of queuing old positions.
        _ac.ClearWaypoints();
        _ac.AddWaypoint(destination);

        return TaskStatus.Running;
    }

    private bool CalculateChaseLocation(ref Vector3 destination)
    {
        destination = GameManager.Instance.GetVehiclePosition();
        return true;
    }
}
