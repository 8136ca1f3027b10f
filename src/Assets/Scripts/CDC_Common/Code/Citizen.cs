/*
 * Base for pooled citizens that carry health, take damage and report death. Awake subscribes to
 * tick-damage, player-attack and vehicle-crash events on the local event controller. OnUsed marks
 * the citizen alive and subscribes to global explosions, and OnReturnToObjectPool undoes that and
 * clears pending tick damage. Damage arrives as direct player attacks or as damage-over-time
 * entries advanced each Update. ProcessHealth applies the change and raises either an internal
 * health update or a queued global death event plus an internal death event. Subclasses supply the
 * citizen type and their explosion and crash handling.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(EventController))]
public abstract class Citizen : ObjectPoolEntry
{
	//! Common
	[HideInInspector]
	public int Identifier;

	[HideInInspector]
	public int Reward;

	[HideInInspector]
	public int CrimeScore;
	
	//! Health 관련
	public int SubTypeID;

	protected bool _alive;
	public bool Alive
	{
		get
		{
			return _alive;
		}
	}
    
    public int MaxHealth
	{
		get
		{
			return _maxHealth;
		}
		set
		{
			// Assigning the maximum also refills current health, so set it when the citizen is
			// spawned, not mid-fight.
			_maxHealth = value;
			_health = _maxHealth;
		}
	}
	protected int _maxHealth;
	protected int _health;

	/// <summary>
	/// Active damage-over-time effects, at most one per damage type because AddTickDamage rejects
	/// duplicates.
	/// </summary>
	protected List<Common.TickDamageInfo> _tickDamages;

	public abstract Common.ECitizenType GetCitizenType();


	//---------------------------------------------------------------------------------------------------
	// Override Functions (MonoBehaviour)
	//---------------------------------------------------------------------------------------------------
	//! Override Func
	protected override void Awake()
	{
		base.Awake();

		//! Health
		_tickDamages = new List<Common.TickDamageInfo>();

		if (_ec != null)
		{
			_ec.AddListener<EvntGameTickDamage>(OnEvent);
			_ec.AddListener<EvntPlayerAttack>(OnEvent);
			_ec.AddListener<EvntVehicleCrash>(OnEvent);
		}
	}
    
	protected virtual void Update()
	{
		if (_alive == false)
			return;

		// Tick Damage 갱신.
		UpdateTickDamages();
	}

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

		_alive = true;

		// The explosion listener lives on the global EventManager only while the citizen is in use
		// and is removed on return to the pool.
		EventManager.Instance.AddListener<EvntGameExplosion>(OnEvent);
    }

    public override void OnReturnToObjectPool()
	{
		base.OnReturnToObjectPool();

		if (_tickDamages != null)
			_tickDamages.Clear();

		EventManager.Instance.RemoveListener<EvntGameExplosion>(OnEvent);
    }

	//! Health
 	protected virtual void ProcessHealth(int variation, GameObject hit_object)
	{
		_health +=  variation;
        
		// Death needs health strictly below zero: with 10 health, 10 damage leaves 0 and only
		// sends a health update, while 11 damage kills.
		if (_health < 0)
		{
			_alive = false;
			SendDeadEvent(hit_object);
		}
		else
		{
			SendHealthEvent(variation);
		}
	}

	private void UpdateTickDamages()
	{
		if (_tickDamages == null)
			return;

		if (_tickDamages.Count <= 0)
			return;

		// Runs backward so RemoveAt does not shift entries not yet visited, and stops at once if a
		// tick kills the citizen.
		for (int i = _tickDamages.Count - 1; i >= 0 && _alive; --i)
		{
			var info = _tickDamages[i];
              
			// Both timers are advanced on the local copy and stored back into the list below.
			info.TimeElapsed += Time.deltaTime;
			info.TickTimeElapsed += Time.deltaTime;

			if (info.TimeElapsed > info.Duration)
			{
				_tickDamages.RemoveAt(i);
			}
			else
			{
				// With Tick 1.0, damage fires on the first frame the counter passes 1.0; resetting
				// to zero drops the overshoot.
				if (info.TickTimeElapsed > info.Tick)
				{
					info.TickTimeElapsed = 0.0f;

					int damage = GameLogicUtility.CalculateDamage(info.MinDamage, info.MaxDamage);

					CreateDamageText(info.DamageType, -damage);

					ProcessHealth(-damage, info.Owner);
				}

                // Note] 죽어버린 Citizen(e.g. GOU)이 GUI ('-5 ..' ) 등의 TickDamage를 계속해서 가지고 있는 등의 버그가 있었기 때문에 
				// 아래 조건을 삽입. 확인해보니 RemoveAt되어 Count가 변경되었음에도 for문이 끝까지 i값을 실행하여 _tickDmaages[i]의
				// 접근 시 에러가 났다.
				if (_alive == true && _tickDamages.Count > i)
					_tickDamages[i] = info;
			}    
		}
	}

	private void AddTickDamage(Common.TickDamageInfo info)
	{
		// A second effect of a type already present is ignored: it neither stacks nor restarts the
		// running one.
		if (HasTickDamageType(info.DamageType))
			return;

		if (_tickDamages != null)
			_tickDamages.Add(info);
	}
    
	private bool HasTickDamageType(Common.HealthType type)
	{
        if (_tickDamages == null)
            return false;

		for (int i = 0; i < _tickDamages.Count; ++i)
		{
			if (type == _tickDamages[i].DamageType)
				return true;
		}

		return false;
	}
    
    protected void CreateDamageText(Common.HealthType health_type, int variation)
    {
        // The floating number comes from the pool. A pooled object without InGameFloatingHealth is
        // destroyed rather than used.
        GameObject obj_fh = ObjectPoolManager.Instance.GetGameObject("Floating_Health_01");
        if (obj_fh == null)
            return;

        InGameFloatingHealth floatingHealth = obj_fh.GetComponent<InGameFloatingHealth>();
        if (floatingHealth == null)
        {
            Destroy(obj_fh);
            return;
        }

        floatingHealth.Owner = gameObject;
        floatingHealth.HealthType = health_type;
        floatingHealth.Variation = variation;
        floatingHealth.OnUsed(UIManager.Instance.TransformCanvas3D);
	}

	//! Helper Function
	private void SendHealthEvent(int variation)
	{
		if (_ec == null)
			return;

		EvntInternalUpdateHealth e = _ec.GetEvent<EvntInternalUpdateHealth>();
		if (e != null)
		{
			e.Health = _health;
			e.MaxHealth = _maxHealth;
			e.Variation = variation;
			_ec.Raise(e);
		}
	}
    
	protected virtual void SendDeadEvent(GameObject killer)
	{
        // The global death event is queued for later delivery, while the internal one below is
        // raised on the local controller right away.
        EvntCitizenDead e = EventManager.Instance.GetEvent<EvntCitizenDead>();
		if (e != null)
		{
			e.Type = GetCitizenType();
			e.SubTypeID = SubTypeID;
			e.Identifier = Identifier;
			e.Killer = killer;
			e.Location = _transform.position;
			e.Reward = Reward;
			e.CrimeScore = CrimeScore;
			EventManager.Instance.QueueEvent(e);
		}

		if (_ec != null)
		{
			EvntInternalDead e2 = _ec.GetEvent<EvntInternalDead>();
			if (e2 != null)
			{
				_ec.Raise(e2);
			}
		}
	}

	protected void SendExplosionEvent(EvntGameExplosion global_event)
	{
		if (_ec == null)
			return;

		if (global_event == null)
			return;

		EvntInternalExplosion e = _ec.GetEvent<EvntInternalExplosion>();
		if (e == null)
			return;

		e.TargetType = global_event.TargetType;
		e.Position = global_event.Position;
		e.Damage = global_event.Damage;
		e.Radius = global_event.Radius;
		e.ExplosionForce = global_event.ExplosionForce;
		e.ExplosionUpwardModifier = global_event.ExplosionUpwardModifier;
		_ec.Raise(e);
	}

	//---------------------------------------------------------------------------------------------------
	// Event Handlers
	//---------------------------------------------------------------------------------------------------
	private void OnEvent(EvntGameTickDamage e)
	{
		AddTickDamage(e.Info);
	}
    
	protected virtual void OnEvent(EvntPlayerAttack e)
	{
		if (e.Target == null)
			return;

		// Ignores attacks aimed at any other object.
		if (false == e.Target.Equals(this.gameObject))
			return;

		if (_alive == false)
			return;

		// The player's vehicle is credited as the killer if this attack is fatal.
		ProcessHealth(-e.Damage, GameManager.Instance.PlayerVehicle);
	}

	protected abstract void OnEvent(EvntGameExplosion e);
	
	protected abstract void OnEvent(EvntVehicleCrash e);
}
