/*
 * Runs a pooled meteor: a warm-up wait, then a straight flight to a point ahead of the player,
 * then an explosion. The impact point is chosen when warm-up ends and shown with a marker on the
 * floor. The meteor moves at the speed of Velocity captured in OnUsed, and it explodes either on
 * arrival or on any collision. The explosion queues an area event that hits all target types,
 * plays a sound and an effect, and returns the object to the pool.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class Meteor : ProjectileController
{
	private enum PhaseType
	{
		WarmUp,
		Flying,
		Explosion
	}

	private float _kWarmUpDuration;

	private float _kExplosionRadius;

	private float _kExplosionUpwardModifier;

	private float _kExplosionForce;

	private string _kExplosionEffectName;

	private PhaseType _phase;

	private float _velocity;

	private Vector3 _destination;

	private float _timeElapsed;

	private void Update()
	{
		// The timer advances before the phase switch, so warm-up is measured from OnUsed.
		_timeElapsed += Time.deltaTime;
		switch (_phase)
		{
		case PhaseType.WarmUp:
			UpdateForWarmUp();
			break;
		case PhaseType.Flying:
			UpdateForFlying();
			break;
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (!(_transform == null) && !(collision.gameObject == null))
		{
			ProcessExplosion();
		}
	}

	public override void OnUsed(Transform parent)
	{
		base.OnUsed(parent);
		_phase = PhaseType.WarmUp;
		_timeElapsed = 0f;
		// Only the magnitude is kept; the direction is replaced later by the heading toward
		// _destination.
		_velocity = Velocity.magnitude;
		if (PrjData != null)
		{
			_kWarmUpDuration = PrjData.float_1;
			_kExplosionRadius = PrjData.float_2;
			_kExplosionUpwardModifier = PrjData.float_3;
			_kExplosionForce = PrjData.float_4;
			_kExplosionEffectName = PrjData.string_1;
		}
		MasterAudio.PlaySound3DFollowTransformAndForget(PrjData.string_2, _transform);
	}

	private void UpdateForWarmUp()
	{
		if (_timeElapsed > _kWarmUpDuration)
		{
			// The timer is reset when warm-up ends.
			_timeElapsed = 0f;
			_phase = PhaseType.Flying;
			CalculateDestination();
			CreateImpactPointEffect();
			if (!(_transform == null))
			{
				// The meteor turns to face its target, and the flight moves it along this line.
				_transform.rotation = Quaternion.LookRotation(_destination - _transform.position);
			}
		}
	}

	private void UpdateForFlying()
	{
		if (!(_transform == null))
		{
			float maxDistanceDelta = _velocity * Time.deltaTime;
			// MoveTowards never overshoots, so the meteor lands exactly on _destination and the
			// check below then passes.
			_transform.position = Vector3.MoveTowards(_transform.position, _destination, maxDistanceDelta);
			// A squared distance of 0.01 means within 0.1 units.
			if ((_transform.position - _destination).sqrMagnitude < 0.01f)
			{
				ProcessExplosion();
			}
		}
	}

	private void ProcessExplosion()
	{
		if (!(_transform == null))
		{
			SendExplosionEvent();
			MasterAudio.PlaySound3DAtVector3AndForget(PrjData.string_3, _transform.position);
			GameManager.Instance.CreateEffect(_transform.position, _kExplosionEffectName);
			// The meteor returns to the pool right after exploding, so its Update stops running.
			ObjectPoolManager.Instance.ReturnGameObject(base.gameObject);
		}
	}

	private void CalculateDestination()
	{
		// Random.Range with float arguments can return any value from 0.18 to 0.25, inclusive at
		// both ends.
		float forwardOffset = Random.Range(0.18f, 0.25f);
		_destination = MathUtility.CalculateForwardLocationOfPlayer(1, forwardOffset);
	}

	private void CreateImpactPointEffect()
	{
		float height = 0f;
		if (GameManager.Instance.CheckFloor(_destination, out height))
		{
			// The impact marker is raised 0.05 above the floor height. No marker is made if
			// CheckFloor fails.
			Vector3 position = new Vector3(_destination.x, height + 0.05f, _destination.z);
			GameManager.Instance.CreateEffect(position, "Attack_Impact_Point_01", 1f);
		}
	}

	private void SendExplosionEvent()
	{
		EvntGameExplosion e = EventManager.Instance.GetEvent<EvntGameExplosion>();
		if (e != null)
		{
			e.Owner = Owner;
			e.TargetType = Common.ETargetType.All;
			e.Position = _transform.position;
			e.Damage = CalculateDamage();
			e.Radius = _kExplosionRadius;
			e.ExplosionForce = _kExplosionForce;
			e.ExplosionUpwardModifier = _kExplosionUpwardModifier;
			EventManager.Instance.QueueEvent(e);
		}
	}
}
