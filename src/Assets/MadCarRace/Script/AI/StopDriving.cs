/*
 * Behavior-tree action that sets the AI controller's Stop flag while active and clears it when it
 * ends. It stays running until the tree interrupts it.
 */
using UnityEngine;
using Assets.BehaviorDesigner.Samples.AI.Common;
using BehaviorDesigner.Runtime.Tasks;

public class StopDriving : Action
{
    private AIVehicleController _ac = null;

    public StopDriving()
    {

    }

    public override void OnAwake()
    {
        _ac = GetComponent<AIVehicleController>();
    }

    public override void OnStart()
    {
        _ac.Stop = true;
    }

    public override void OnEnd()
    {
        _ac.Stop = false;
    }

    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Running;
    }
}
