/*
 * Behavior-tree action that fires the weapon found among this object's children once per update.
 * It reports success every time, even when no weapon exists.
 */
using UnityEngine;
using Assets.BehaviorDesigner.Samples.AI.Common;
using BehaviorDesigner.Runtime.Tasks;

public class HCActionAttack : Action
{   
    private HCWeapon _weapon = null;

    public HCActionAttack()
    {

    }

    public override void OnAwake()
    {
        base.OnAwake();
        _weapon = gameObject.GetComponentInChildren<HCWeapon>();
    }

    public override TaskStatus OnUpdate()
    {
        if(_weapon != null)
        {
            _weapon.Fire();
        }

        return TaskStatus.Success;
    }
}
