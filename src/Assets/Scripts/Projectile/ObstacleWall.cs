/*
 * Configures a pooled wall from game data named by WallDataKey each time it is used. Per the data,
 * it can set each child collider to ignore or collide with the player vehicle. It then either
 * expires after a set lifespan, or waits a delay, queues an explosion event owned by the player
 * vehicle, and returns to the pool.
 */
using GameDataEditor;
using System.Collections;
using UnityEngine;

public class ObstacleWall : ObjectPoolEntry
{
	public string WallDataKey;

	private Collider[] _colliders;

	private GDECustomData _wallData;

	private bool _kUseColliderIgnore;

	private bool _kUseExplosionDestroy;

	private Common.ETargetType _kExplosionTargetType;

	private int _kMinExplosionDamage;

	private int _kMaxExplosionDamage;

	private float _kLifeSpan;

	private float _kExplosionDelayTime;

	private float _kExplosionRadius;

	private float _kExplosionForce;

	private float _kExplosionUpwardModifier;

	private string _kExplosionEffectName;

	private string _kExplosionSoundName;

	protected override void Awake()
	{
		base.Awake();
		// Child colliders are collected once, so the collision setting can be reapplied to all of
		// them on every reuse.
		_colliders = GetComponentsInChildren<Collider>();
	}

	public override void OnUsed(Transform parent)
	{
		base.OnUsed(parent);
		if (string.IsNullOrEmpty(WallDataKey))
		{
			// With an empty key, the data load, collider setup and expiry scheduling are all
			// skipped.
			return;
		}
		_wallData = new GDECustomData(WallDataKey);
		if (_wallData != null)
		{
			_kUseColliderIgnore = _wallData.bool_1;
			_kUseExplosionDestroy = _wallData.bool_2;
			_kExplosionTargetType = (Common.ETargetType)_wallData.int_1;
			_kMinExplosionDamage = _wallData.int_2;
			_kMaxExplosionDamage = _wallData.int_3;
			_kLifeSpan = _wallData.float_1;
			_kExplosionDelayTime = _wallData.float_2;
			_kExplosionRadius = _wallData.float_3;
			_kExplosionForce = _wallData.float_4;
			_kExplosionUpwardModifier = _wallData.float_5;
			_kExplosionEffectName = _wallData.string_1;
			_kExplosionSoundName = _wallData.string_2;
		}
		if (_colliders != null)
		{
			for (int i = 0; i < _colliders.Length; i++)
			{
				Collider col = _colliders[i];
				if (!(col == null))
				{
					// The bool from the data is passed for each collider; whether collisions are
					// ignored or restored is up to GameManager.
					GameManager.Instance.IgnoreCollisionWithPlayerVehicle(_kUseColliderIgnore, col);
				}
			}
		}
		if (_kUseExplosionDestroy)
		{
			// Stopping by name only affects coroutines started by name. That is why both calls use
			// the string form, so a reused wall never has two timers running.
			StopCoroutine("ExplosionProcess");
			StartCoroutine("ExplosionProcess");
		}
		else
		{
			AssignLifespan(_kLifeSpan);
		}
	}

	private IEnumerator ExplosionProcess()
	{
		if (_kUseExplosionDestroy)
		{
			yield return new WaitForSeconds(_kExplosionDelayTime);
			SendExplosionEvent();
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
				// Min and max come from the wall data. Sound and effect names go into the event
				// and are not played here.
				int damage = GameLogicUtility.CalculateDamage(_kMinExplosionDamage, _kMaxExplosionDamage);
				e.Owner = GameManager.Instance.PlayerVehicle;
				e.TargetType = _kExplosionTargetType;
				e.Position = _transform.position;
				e.Damage = damage;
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
