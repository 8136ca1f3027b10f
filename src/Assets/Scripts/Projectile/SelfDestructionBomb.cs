/*
 * Runs a pooled walking bomb as a phase machine: Searching, then Approaching, then optionally
 * Jump, then Finishing. While Searching it queries for citizens each frame and picks one at
 * random. If none turns up before the destruction time, it returns to the pool without exploding.
 * Approaching steers toward the target at a capped, rising speed. It switches to a short scripted
 * jump, or directly to Finishing, once close enough. Finishing queues an explosion event that hits
 * citizens and returns the object to the pool. Animator parameters are set only if the controller
 * defines them.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelfDestructionBomb : ProjectileController
{
	private enum PhaseType
	{
		None = -1,
		Searching,
		Approaching,
		Jump,
		Finishing
	}

	private float _kQueryRadius;

	private float _kDestructionTime;

	private float _kApproachSpeed;

	private float _kApproachAcceleration;

	private float _kApproachMaxSpeed;

	private float _kApproachAngularSpeed;

	private string _kDestinationPrefabName;

	private bool _kUseJump;

	private float _kJumpDistance;

	private float _kExplosionRadius;

	private float _kExplosionForce;

	private float _kExplosionUpwardModifier;

	private string _kExplosionEffectName;

	private string _kExplosionSoundName;

	private Animator _animator;

	private PhaseType _phase;

	/// <summary>
	/// This can become null or inactive during Approaching; the last known position in _destination
	/// is then kept.
	/// </summary>
	private GameObject _target;

	private Vector3 _destination;

	/// <summary>
	/// Speed added on top of _kApproachSpeed, growing by _kApproachAcceleration each second.
	/// </summary>
	private float _acceleration;

	private float _destructionTimer;

	private List<GameObject> _targetsCache;

	private float _jumpTimer;

	private readonly float _kJumpMoveSpeed = 30f;

	private readonly float _kJumpDuration = 0.2f;

	private readonly float _kJumpHeight = 2f;

	/// <summary>
	/// Degrees of a sine arc swept over the jump. At 150° the arc ends at sin 150° = 0.5, so the
	/// bomb finishes at half the peak height.
	/// </summary>
	private readonly float _kMaxJumpSinAngle = 150f;

	protected override void Awake()
	{
		base.Awake();
		_animator = GetComponentInChildren<Animator>();
		_targetsCache = new List<GameObject>();
	}

	private void Update()
	{
		switch (_phase)
		{
		case PhaseType.Searching:
			UpdateForSearching();
			break;
		case PhaseType.Approaching:
			UpdateForApproaching();
			break;
		case PhaseType.Jump:
			UpdateForJump();
			break;
		case PhaseType.Finishing:
			UpdateForFinishing();
			break;
		}
	}

	public override void OnUsed(Transform parent)
	{
		base.OnUsed(parent);
		_acceleration = 0f;
		_destructionTimer = 0f;
		// The destination starts at the bomb's own position, so Approaching has a value even if
		// the target is lost before its first update.
		_destination = ((!(_transform != null)) ? Vector3.zero : _transform.position);
		if (PrjData != null)
		{
			_kUseJump = PrjData.bool_1;
			_kQueryRadius = PrjData.float_1;
			_kDestructionTime = PrjData.float_2;
			_kApproachSpeed = PrjData.float_3;
			_kApproachAcceleration = PrjData.float_4;
			_kApproachMaxSpeed = PrjData.float_5;
			_kApproachAngularSpeed = PrjData.float_6;
			_kJumpDistance = PrjData.float_7;
			_kExplosionRadius = PrjData.float_8;
			_kExplosionForce = PrjData.float_9;
			_kExplosionUpwardModifier = PrjData.float_10;
			_kExplosionEffectName = PrjData.string_1;
			_kExplosionSoundName = PrjData.string_2;
		}
		_phase = PhaseType.Searching;
		// "Appear" plays from its start only if the base layer has that state, so controllers
		// without it still work.
		if (_animator != null && _animator.HasState(0, Animator.StringToHash("Appear")))
		{
			_animator.Play("Appear", -1, 0f);
		}
		SetAnimatorBool("Searching", value: true);
		SetAnimatorBool("Run", value: false);
	}

	private void UpdateForSearching()
	{
		_target = SearchAttackTarget();
		if (_target != null)
		{
			_phase = PhaseType.Approaching;
			SetAnimatorBool("Run", value: true);
		}
		else
		{
			// The destruction timer advances only on frames in Searching with no target, and it is
			// not reset on reuse until OnUsed runs.
			CheckDestruction();
		}
	}

	private void UpdateForApproaching()
	{
		if (_transform == null)
		{
			return;
		}
		if (_target != null && _target.activeInHierarchy && _target.transform != null)
		{
			_destination = _target.transform.position;
		}
		// The bomb turns toward the destination at most _kApproachAngularSpeed degrees per second
		// and always moves along its current forward direction. Its path therefore curves instead
		// of snapping toward the target.
		Quaternion quaternion = Quaternion.LookRotation(_destination - _transform.position);
		float maxDegreesDelta = _kApproachAngularSpeed * Time.deltaTime;
		_transform.rotation = Quaternion.RotateTowards(_transform.rotation, quaternion, maxDegreesDelta);
		_acceleration += _kApproachAcceleration * Time.deltaTime;
		// For example, with speed 2, acceleration 4 per second and max 10: after 1 s the speed is
		// 6, and from 2 s on it is capped at 10.
		float num = Mathf.Min(_kApproachMaxSpeed, _kApproachSpeed + _acceleration);
		_transform.position += _transform.forward * (num * Time.deltaTime);
		float sqrMagnitude = (_destination - _transform.position).sqrMagnitude;
		if (_kUseJump)
		{
			// Squared distances are compared to avoid a square root; the jump starts inside
			// _kJumpDistance.
			if (sqrMagnitude < _kJumpDistance * _kJumpDistance)
			{
				SetAnimatorTrigger("Jump");
				_phase = PhaseType.Jump;
				_jumpTimer = 0f;
			}
		}
		else if (sqrMagnitude < _kExplosionRadius * _kExplosionRadius * 0.3f)
		{
			_phase = PhaseType.Finishing;
		}
	}

	private void UpdateForJump()
	{
		if (_transform == null)
		{
			_phase = PhaseType.Finishing;
			return;
		}
		if (_target == null || _target.transform == null)
		{
			_phase = PhaseType.Finishing;
			return;
		}
		_jumpTimer += Time.deltaTime;
		Vector3 position = _transform.position;
		Vector3 position2 = _target.transform.position;
		// The horizontal speed is at least 30 per second. Over the 0.2 s jump that covers up to 6
		// units, or more if the approach max speed is higher.
		float maxDistanceDelta = Mathf.Max(_kJumpMoveSpeed, _kApproachMaxSpeed) * Time.deltaTime;
		Vector3 vector = Vector3.MoveTowards(position, position2, maxDistanceDelta);
		float t = Mathf.Clamp01(_jumpTimer / _kJumpDuration);
		float f = _kMaxJumpSinAngle * t * (Mathf.PI / 180f);
		// y is set absolutely, not added to ground height. At t = 0.5 the angle is 75° and y ≈
		// 1.93; at t = 1, y = 1.0.
		vector.y = Mathf.Sin(f) * _kJumpHeight;
		_transform.position = vector;
		// The phase ends on the first frame after 0.2 s, when t is already clamped to 1.
		if (_jumpTimer > _kJumpDuration)
		{
			_phase = PhaseType.Finishing;
		}
	}

	private void UpdateForFinishing()
	{
		// This runs once per object use, because the object is returned to the pool right after.
		SendExplosionEvent();
		ObjectPoolManager.Instance.ReturnGameObject(base.gameObject);
	}

	private GameObject SearchAttackTarget()
	{
		if (_transform == null)
		{
			return null;
		}
		if (_targetsCache == null)
		{
			return null;
		}
		_targetsCache.Clear();
		// Both queries append into the same cleared list.
		WorldManager.Instance.GetHostileCitizens(_transform.position, _kQueryRadius, ref _targetsCache);
		WorldManager.Instance.GetCitizensInRadius(_transform.position, _kQueryRadius, ref _targetsCache);
		if (_targetsCache.Count <= 0)
		{
			return null;
		}
		// The integer Random.Range excludes its upper bound, so the index is always valid.
		return _targetsCache[Random.Range(0, _targetsCache.Count)];
	}

	private void SetAnimatorBool(string param_name, bool value)
	{
		if (!(_animator == null) && HasAnimatorParameter(param_name) && _animator.GetBool(param_name) != value)
		{
			_animator.SetBool(param_name, value);
		}
	}

	private void SetAnimatorTrigger(string param_name)
	{
		if (!(_animator == null) && HasAnimatorParameter(param_name))
		{
			_animator.SetTrigger(param_name);
		}
	}

	private bool HasAnimatorParameter(string param_name)
	{
		if (_animator == null)
		{
			return false;
		}
		// The parameter list is scanned linearly on every set call.
		AnimatorControllerParameter[] parameters = _animator.parameters;
		foreach (AnimatorControllerParameter animatorControllerParameter in parameters)
		{
			if (animatorControllerParameter.name.Equals(param_name))
			{
				return true;
			}
		}
		return false;
	}

	private void CheckDestruction()
	{
		_destructionTimer += Time.deltaTime;
		if (_destructionTimer > _kDestructionTime)
		{
			ObjectPoolManager.Instance.ReturnGameObject(base.gameObject);
		}
	}

	private void SendExplosionEvent()
	{
		if (!(_transform == null))
		{
			EvntGameExplosion e = EventManager.Instance.GetEvent<EvntGameExplosion>();
			if (e != null)
			{
				e.Owner = Owner;
				// The explosion event targets citizens only, unlike the meteor, which hits all
				// types.
				e.TargetType = Common.ETargetType.Citizen;
				e.Position = _transform.position;
				e.Damage = CalculateDamage();
				e.Radius = _kExplosionRadius;
				e.ExplosionForce = _kExplosionForce;
				e.ExplosionUpwardModifier = _kExplosionUpwardModifier;
				e.ExplosionEffectName = _kExplosionEffectName;
				e.ExplosionSoundName = _kExplosionSoundName;
				EventManager.Instance.QueueEvent(e);
			}
		}
	}
}
