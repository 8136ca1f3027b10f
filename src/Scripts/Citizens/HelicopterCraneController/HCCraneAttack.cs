/*
 * Turns the crane into a short melee weapon. Fire plays the parent's "Attack" animation, stops the
 * parent vehicle's AI and enables the child "Damage Point" object. While that object is active,
 * any Player-layer body entering the trigger gets a queued damage event with a knockback force.
 * Each body struck is remembered for just over one second, so repeated trigger entries in one
 * swing do not hit it again. The parent's "End_Damage_Check" animation event disables the damage
 * point. CanAttack gates Fire with a cooldown and a check that the player's vehicle lies in an arc
 * of radius 8.5 and angle 60 ahead of the parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class HCCraneAttack : HCWeapon
{
	/// <summary>
	/// Assigned to the cooldown on every Fire, so CanAttack stays false until Update has counted it
	/// down to zero or below.
	/// </summary>
	public float RateOfFire;

	private Transform _transform;
	private Transform _trDamagePoint;

	/// <summary>
	/// These three are read from the parent in Awake and stay null without one; every use checks
	/// for null first.
	/// </summary>
	private EventController _ec;
	private AIVehicleController _ac;
	private Animator _animator;

	/// <summary>
	/// Victims that were struck recently. Each entry ages by deltaTime in Update and is dropped
	/// once its age passes one second.
	/// </summary>
	private List<VictimInfo> _victims;

	/// <summary>
	/// Keeps decreasing below zero; only its sign is tested in CanAttack.
	/// </summary>
	private float _cooldownTime;

	/// <summary>
	/// This is a value type, so UpdateVictims must write a modified copy back into the list.
	/// </summary>
	private struct VictimInfo
	{
		public GameObject Target;
		public float TimeElpased;
	}

	private void Awake ()
	{
		_transform = transform;
		_trDamagePoint = transform.Find ("Damage Point");
		_victims = new List<VictimInfo> ();
		if (transform.parent != null) {
			_ec = transform.parent.GetComponent<EventController> ();
			_ac = transform.parent.GetComponent<AIVehicleController> ();
			_animator = transform.parent.GetComponentInChildren<Animator> ();
		}
	}

	private void Start ()
	{
		// Starts disabled, so no damage is dealt before the first Fire.
		DeactivateWeapon ();
		if (_ec != null) {
			_ec.AddListener<EvntInternalAnimationEvent> (OnEvent);
		}
	}

	private void Update ()
	{
		_cooldownTime -= Time.deltaTime;
		UpdateVictims ();
	}

	private void OnTriggerEnter (Collider other)
	{		
		// A victim is identified by its rigidbody's GameObject, so several colliders on one body
		// count as one victim.
		GameObject go = other.attachedRigidbody.gameObject;
		int layer = other.gameObject.layer;
		if (layer == LayerMask.NameToLayer ("Player")) {
			if (IsExistVictim (go) == false) { 
				Vector3 destination = other.ClosestPointOnBounds (_transform.position);
				Vector3 position = _transform.position + new Vector3 (0, -1.5f, 0);
				float power = 15;
				// Both forward vectors are unit length, so a dot above 0.5 means the player faces
				// within 60 degrees of the parent's heading. In that case the push drops from 15
				// to 3.
				if (Vector3.Dot (go.transform.forward, base.transform.parent.forward) > 0.5f) {
					power = 3;
				}
				// The force points from 1.5 units below the crane's pivot toward the closest point
				// on the player's bounds, and its length equals power.
				Vector3 forceDirection = (destination - position).normalized * power;
				SendAttackEvent (forceDirection, destination);
				AddVictim (go);
			}
		} else if (layer == LayerMask.NameToLayer ("Vehicle")) {
		}
	}

	private void UpdateVictims ()
	{
		if (_victims == null) {
			return;
		}

		// Walks backwards so that RemoveAt does not shift entries that are still unvisited.
		for (int i = _victims.Count - 1; i >= 0; --i) {
			VictimInfo info = _victims [i];
			info.TimeElpased += Time.deltaTime;
			_victims [i] = info;
			if (info.TimeElpased > 1) {
				_victims.RemoveAt (i);
			}
		}
	}

	private void AddVictim (GameObject victim)
	{
		if (_victims == null) {
			return;
		}

		if (victim == null) {
			return;
		}
		
		VictimInfo info = new VictimInfo ();
		info.Target = victim;
		info.TimeElpased = 0;
		_victims.Add (info);
	}

	private bool IsExistVictim (GameObject victim)
	{
		if (_victims == null) {
			return false;
		}

		if (victim == null) {
			return false;
		}

		for (int i = 0; i < _victims.Count; ++i) {
			if (_victims [i].Target.Equals (victim)) { 
				return true;
			}
		}
		
		return false;
	}

	public override bool CanAttack ()
	{
		if (_transform == null || _transform.parent == null) {
			return false;
		}

		if (_cooldownTime > 0) {
			return false;
		}
		
		Transform tr = _transform.parent;
		Vector3 position = tr.position; 
		Vector3 forward = tr.forward;
		Vector3 target = GameManager.Instance.GetVehiclePosition ();
		if (MathUtility.IsInsideArc (position, forward, target, 8.5f, 60) == false) {
			return false;
		}
		
		return true;
	}

	public override void Fire ()
	{
		// Restarts the cooldown.
		_cooldownTime = RateOfFire;
		if (_animator != null) {
			_animator.SetTrigger ("Attack");
		}

		if (_ac != null) {
			_ac.Stop = true;
		}

		ActivateWeapon ();
	}

	private void ActivateWeapon ()
	{
		if (_trDamagePoint == null) {
			return;
		}

		if (_trDamagePoint.gameObject == null) {
			return;
		}
		
		_trDamagePoint.gameObject.SetActive (true);
	}

	private void DeactivateWeapon ()
	{
		if (_trDamagePoint == null) {
			return;
		}

		if (_trDamagePoint.gameObject == null) {
			return;
		}
		
		_trDamagePoint.gameObject.SetActive (false);
	}

	private void SendAttackEvent (Vector3 force, Vector3 force_position)
	{
		// If no event is available, no damage is sent, but OnTriggerEnter still records the
		// victim.
		EvntHCAttackDamage e = EventManager.Instance.GetEvent<EvntHCAttackDamage> ();
		if (e == null) {
			return;
		}
		
		e.HostileCitizen = this.gameObject;
		e.Damage = 20;
		e.UseForce = true;
		e.Force = force;
		e.ForcePosition = force_position;

		EventManager.Instance.QueueEvent (e);
	}

	private void OnEvent (EvntInternalAnimationEvent e)
	{
		if (e.EventName.Equals ("End_Damage_Check")) {
			DeactivateWeapon ();
		}
	}
}
