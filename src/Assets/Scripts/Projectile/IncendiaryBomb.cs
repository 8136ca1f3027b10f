/*
 * Drives a pooled bomb through three phases, Climb, Airborne and Explosion, using tuning values
 * loaded from PrjData in OnUsed. Update calls the handler for the current phase. Climb moves the
 * bomb forward at a speed that keeps dropping. Airborne holds it still until a timer runs out.
 * Explode then starts a coroutine that plays the sound and effect, waits, and sends a
 * player-attack event to every citizen, fence and tree in range. The object goes back to the pool
 * at the end of that coroutine. Only the Normal attack type starts that coroutine.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IncendiaryBomb : MissileController
{
	private enum AttackType
	{
		None,
		Normal,
		Poision,
		Fire
	}

	private enum PhaseType
	{
		Climb,
		Airborne,
		Explosion
	}

	private AttackType _kAttackType;

	private float _kMoveSpeed;

	private float _kMoveDecceleration;

	private float _kClimbDuration;

	private float _kAirborneDuration;

	private float _kExplosionRadius;

	private float _kDamageDelay;

	private string _kExplosionEffectName;

	private string _kExplosionSoundName;

	private PhaseType _phase;

	private float _timeElapsed;

	private float _decceleration;

	/// <summary>
	/// Reused buffer for the objects found in the blast, allocated once in Awake so pooled reuse
	/// does not allocate again.
	/// </summary>
	private List<GameObject> _targets;

	protected override void Awake()
	{
		base.Awake();
		_targets = new List<GameObject>();
	}

	private void Update()
	{
		switch (_phase)
		{
		case PhaseType.Climb:
			UpdateForClimb();
			break;
		case PhaseType.Airborne:
			UpdateForAirborne();
			break;
		}
	}

	private void OnDrawGizmos()
	{
		if (!(_transform == null) && _phase == PhaseType.Airborne)
		{
			Vector3 center = _transform.position;
			// CheckFloor writes the floor height into center.y, so the circle is drawn on the
			// ground under the hovering bomb.
			SceneUtility.CheckFloor(center, out center.y);
			DebugUtility.DrawCircleGizmo(center, 0.1f, _kExplosionRadius, Color.white);
		}
	}

	public override void OnUsed(Transform parent)
	{
		base.OnUsed(parent);
		// Pooled objects keep their state between uses, so the phase, timer and accumulated
		// slowdown are reset here before the data is read.
		_phase = PhaseType.Climb;
		_timeElapsed = 0f;
		_decceleration = 0f;
		if (PrjData != null)
		{
			_kAttackType = (AttackType)PrjData.int_1;
			_kMoveSpeed = PrjData.float_1;
			_kMoveDecceleration = PrjData.float_2;
			_kClimbDuration = PrjData.float_3;
			_kAirborneDuration = PrjData.float_4;
			_kExplosionRadius = PrjData.float_5;
			_kDamageDelay = PrjData.float_6;
			_kExplosionEffectName = PrjData.string_1;
			_kExplosionSoundName = PrjData.string_2;
		}
	}

	private void UpdateForClimb()
	{
		if (_transform == null)
		{
			_phase = PhaseType.Explosion;
			return;
		}
		_timeElapsed += Time.deltaTime;
		// The slowdown grows over time. For example, with speed 10 and deceleration 5 per second,
		// the speed is 5 after 1 s and 0 after 2 s; Max clamps it so the bomb never moves
		// backwards.
		_decceleration += _kMoveDecceleration * Time.deltaTime;
		float num = Mathf.Max(0f, _kMoveSpeed - _decceleration);
		_transform.position += _transform.forward * (num * Time.deltaTime);
		if (_timeElapsed > _kClimbDuration)
		{
			_timeElapsed = 0f;
			// The timer is reset here because Airborne measures its own duration from zero.
			_phase = PhaseType.Airborne;
		}
	}

	private void UpdateForAirborne()
	{
		_timeElapsed += Time.deltaTime;
		if (_timeElapsed > _kAirborneDuration)
		{
			Explode();
		}
	}

	private void Explode()
	{
		_phase = PhaseType.Explosion;
		// For any attack type other than Normal, the phase is set to Explosion, in which Update
		// does nothing.
		switch (_kAttackType)
		{
		case AttackType.Normal:
			StartCoroutine(NormalDamageProcess());
			break;
		}
	}

	private IEnumerator NormalDamageProcess()
	{
		if (!string.IsNullOrEmpty(_kExplosionSoundName) && !(_transform == null))
		{
			MasterAudio.PlaySound3DAtVector3AndForget(_kExplosionSoundName, _transform.position);
		}
		GameManager.Instance.CreateEffect(_transform.position, _kExplosionEffectName);
		// The sound and effect start at once, but damage is applied only after this delay.
		yield return new WaitForSeconds(_kDamageDelay);
		if (_targets != null && !(_transform == null))
		{
			// The buffer is cleared first because each query call below appends into the same
			// list.
			_targets.Clear();
			Vector3 center = _transform.position;
			// The blast centre is flattened to y = 0, so targets are queried at ground level even
			// though the bomb hovers.
			center.y = 0f;
			WorldManager.Instance.GetHostileCitizens(center, _kExplosionRadius, ref _targets);
			WorldManager.Instance.GetCitizensInRadius(center, _kExplosionRadius, ref _targets);
			WorldManager.Instance.GetFenceInRadius(center, _kExplosionRadius, ref _targets);
			WorldManager.Instance.GetTreesInRadius(center, _kExplosionRadius, ref _targets);
			for (int i = 0; i < _targets.Count; i++)
			{
				GameObject target = _targets[i];
				if (!(target == null))
				{
					SendDamageEvent(target);
				}
			}
		}
		// This runs even when the damage block was skipped, so the bomb is always returned once
		// the delay ends.
		ObjectPoolManager.Instance.ReturnGameObject(base.gameObject);
	}

	private void SendDamageEvent(GameObject target)
	{
		if (target == null || _transform == null)
		{
			return;
		}
		EventController eventController = target.GetComponent<EventController>();
		if (!(eventController == null))
		{
			EvntPlayerAttack eventGet = eventController.GetEvent<EvntPlayerAttack>();
			if (eventGet != null)
			{
				// The direction is not normalised, so its length equals the distance from the bomb
				// to the target.
				Vector3 attackDir = target.transform.position - _transform.position;
				eventGet.BasePosition = _transform.position;
				eventGet.AttackDirection = attackDir;
				eventGet.Target = target;
				eventGet.Damage = CalculateDamage();
				if (PrjData != null)
				{
					eventGet.HitEffectName = PrjData.hit_effect_name;
				}
				eventController.Raise(eventGet);
			}
		}
	}
}
