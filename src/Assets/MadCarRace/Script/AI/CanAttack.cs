/*
 * Behavior-tree condition that succeeds only when a weapon component exists somewhere under this
 * object and reports that it can attack. Otherwise it fails.
 */
using UnityEngine;
using Assets.BehaviorDesigner.Samples.AI.Common;
using BehaviorDesigner.Runtime.Tasks;


public class CanAttack : Conditional
{   
    private HCWeapon _weapon = null;

    public CanAttack()
    {

    }

    public override void OnAwake()
    {
        base.OnAwake();
        // Looked up once at awake, so if no weapon is found here, every later update fails.
        _weapon = gameObject.GetComponentInChildren<HCWeapon>();
    }

    public override TaskStatus OnUpdate()
    {
        if(_weapon == null)
        {
            return TaskStatus.Failure;
        }
        if(!_weapon.CanAttack())
        {
            return TaskStatus.Failure;
        }
        return TaskStatus.Success;
    }
}
