/*
 * Missile base class with an overridable, empty target assignment hook.
 */
using UnityEngine;

public class MissileController : ProjectileController
{
	public virtual void AssignTarget(GameObject target)
	{
	}
}
