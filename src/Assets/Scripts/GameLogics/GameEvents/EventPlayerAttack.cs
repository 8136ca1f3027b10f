/*
 * Event data for one player attack: target, damage, origin, direction and hit effect.
 */
using UnityEngine;

public class EvntPlayerAttack : GameEvent
{
    public GameObject Target = null;
    public int Damage = 0;
    public Vector3 BasePosition = Vector3.zero;
    public Vector3 AttackDirection = Vector3.zero;
    public string HitEffectName = null;
}
