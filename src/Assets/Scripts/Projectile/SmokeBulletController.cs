/*
 * Runs a pooled smoke projectile that starts tick damage on each new object entering its trigger.
 * A VictimController records hit objects with a 1 s maintenance duration and is updated every
 * frame, so an object it still holds is not hit again. The projectile returns to the pool after
 * PrjData.max_duration seconds. Hits are filtered by citizen type against a fixed Citizen target
 * type.
 */
using UnityEngine;

public class SmokeBulletController : ProjectileController
{
	private int _kDamageType;

	private Common.ETargetType _targetType;

	private VictimController _victims;

	private float _timeElapsed;

	private readonly float _kVictimMaintenanceDuration = 1f;

	protected override void Awake()
	{
		base.Awake();
		_victims = new VictimController();
		_victims.MaintenanceDuration = _kVictimMaintenanceDuration;
		// The target type is fixed at Awake and never changed by the data.
		_targetType = Common.ETargetType.Citizen;
	}

	private void Update()
	{
		_timeElapsed += Time.deltaTime;
		if (_victims != null)
		{
			_victims.UpdateVictims();
		}
		// PrjData is read here without a null check, unlike in OnUsed.
		if (_timeElapsed > PrjData.max_duration)
		{
			ObjectPoolManager.Instance.ReturnGameObject(base.gameObject);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (_victims != null && !(other == null) && !(other.attachedRigidbody == null) && !(other.attachedRigidbody.gameObject == null))
		{
			// The victim is the object of the attached rigidbody, so several colliders of one body
			// count as one victim.
			GameObject attachedGameObject = other.attachedRigidbody.gameObject;
			if (!_victims.IsExistVictim(attachedGameObject))
			{
				// Objects without a Citizen component are treated as the Player type in the
				// hittable check.
				Common.ECitizenType targetCitizenType = Common.ECitizenType.Player;
				Citizen citizen = attachedGameObject.GetComponent<Citizen>();
				if (citizen != null)
				{
					targetCitizenType = citizen.GetCitizenType();
				}
				if (GameLogicUtility.IsHittableAttack(_targetType, targetCitizenType))
				{
					SendTickDamageEvent(attachedGameObject);
					// The victim is recorded only after a hittable check passes, so unhittable
					// objects are checked again on later entries.
					_victims.AddVictim(attachedGameObject);
				}
			}
		}
	}

	public override void OnUsed(Transform parent)
	{
		base.OnUsed(parent);
		if (PrjData != null)
		{
			_kDamageType = PrjData.int_1;
		}
		if (_victims != null)
		{
			// Victims from the previous use are cleared so that reused smoke can hit them again.
			_victims.Clear();
		}
		if (!(_transform == null))
		{
			Vector3 eulerAngles = _transform.localRotation.eulerAngles;
			// Zeroing the pitch keeps the smoke level, whatever the aim was when it was fired.
			eulerAngles.x = 0f;
			_transform.localRotation = Quaternion.Euler(eulerAngles);
		}
		_timeElapsed = 0f;
	}

	private void SendTickDamageEvent(GameObject victim)
	{
		// Without use_tick_damage in the data, the victim is still recorded, but no damage is
		// sent.
		if (!(victim == null) && PrjData.use_tick_damage)
		{
			EventController eventController = victim.GetComponent<EventController>();
			if (!(eventController == null))
			{
				EvntGameTickDamage eventGet = eventController.GetEvent<EvntGameTickDamage>();
				if (eventGet != null)
				{
					Common.TickDamageInfo info = default(Common.TickDamageInfo);
					info.Owner = Owner;
					info.DamageType = (Common.HealthType)_kDamageType;
					info.Duration = PrjData.total_tick_duration;
					info.Tick = PrjData.tick;
					// Both bounds are always passed through the player attack-damage calculation;
					// CitizenProjectile is not checked, unlike in CalculateDamage.
					info.MinDamage = GameLogicUtility.CalculatePlayerAttackDamage(PrjData.min_damage);
					info.MaxDamage = GameLogicUtility.CalculatePlayerAttackDamage(PrjData.max_damage);
					eventGet.Info = info;
					eventController.Raise(eventGet);
				}
			}
		}
	}
}
