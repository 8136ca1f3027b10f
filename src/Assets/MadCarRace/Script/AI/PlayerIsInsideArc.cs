/*
 * Behavior-tree condition that passes this object's position and forward, the player's vehicle
 * position, and the shared radius and angle to MathUtility.IsInsideArc. It succeeds when that call
 * returns true. All inputs are read fresh on each update, so changes to the shared values apply
 * immediately.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

public class PlayerIsInsideArc : Conditional
{
    public BehaviorDesigner.Runtime.SharedFloat Radius;
    public BehaviorDesigner.Runtime.SharedFloat Angle;

    private Transform _transform = null;

    public PlayerIsInsideArc()
    {

    }

    public override void OnAwake()
    {
        base.OnAwake();
        _transform = gameObject.transform;
    }

    public override TaskStatus OnUpdate()
    {
        Vector3 monsterPosition = _transform.position;
        Vector3 foward = _transform.forward;
        Vector3 playerPosition = GameManager.Instance.GetVehiclePosition();
        float radius = Radius.Value;
        float angle = Angle.Value;

        if(MathUtility.IsInsideArc(monsterPosition, foward, playerPosition, radius, angle))
        {
            return TaskStatus.Success;
        }
        else
        {
            return TaskStatus.Failure;
        }
    }
}
