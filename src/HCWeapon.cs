/*
 * Abstract base declaring CanAttack and Fire for helicopter weapons to implement.
 */
using UnityEngine;

public abstract class HCWeapon : MonoBehaviour
{
    public abstract bool CanAttack();
    public abstract void Fire();
}
