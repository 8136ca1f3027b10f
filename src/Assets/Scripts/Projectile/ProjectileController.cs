/*
 * Base for pooled projectiles, holding data, owner and velocity, plus damage rolls.
 */
using GameDataEditor;
using UnityEngine;

public class ProjectileController : ObjectPoolEntry
{
	public bool CitizenProjectile;

	[HideInInspector]
	public GDEProjectileData PrjData;

	[HideInInspector]
	public GameObject Owner;

	[HideInInspector]
	public Vector3 Velocity;

	public override void OnUsed(Transform parent)
	{
		base.OnUsed(parent);
	}

	protected virtual int CalculateDamage()
	{
		if (PrjData == null)
		{
			return 0;
		}
		int minDamage = PrjData.min_damage;
		int maxDamage = PrjData.max_damage;
		// The integer Random.Range excludes its upper bound, hence the +1. With min 5 and max 8,
		// the result is 5, 6, 7 or 8.
		int damage = Random.Range(minDamage, maxDamage + 1);
		if (!CitizenProjectile)
		{
			// Only non-citizen projectiles are passed through the player attack-damage
			// calculation.
			damage = GameLogicUtility.CalculatePlayerAttackDamage(damage);
		}
		return damage;
	}
}
