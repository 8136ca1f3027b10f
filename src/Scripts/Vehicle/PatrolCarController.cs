/*
 * A police AI vehicle built on AIVehicleController. When taken from the pool, it faces the
 * player's vehicle, starts its behavior tree, siren effect and sounds, and after 0.1 s receives a
 * 30-unit velocity kick toward the player. Every 0.2 s it recomputes _additionalMaxSpeed from its
 * squared distance to the player, so it can catch up when far behind. Its forward check box-casts
 * for Player, Block and Floor colliders. Pool return disables the behavior tree and stops sounds;
 * death stops the car and hides the siren.
 */
using System.Collections;
using UnityEngine;
using BehaviorDesigner.Runtime;
using DarkTonic.MasterAudio;

public class PatrolCarController : AIVehicleController
{
	/// <summary>
	/// These values are fixed at construction and exposed only through the read-only properties
	/// below.
	/// </summary>
	private float _fieldOfViewDistance = 15;
	private float _fieldOfViewAngle = 90;

	private float _obstructDistance = 20;

	private BehaviorTree _bt;

	private GameObject _sirenEffect;

	/// <summary>
	/// Set to 1 on use, so the first Update recomputes the speed bonus at once.
	/// </summary>
	private float _maxSpeedTimer;

	public float FieldOfViewDistance {
		get {
			return _fieldOfViewDistance;
		}
	}

	public float FieldOfViewAngle {
		get {
			return _fieldOfViewAngle;
		}
	}

	public float ObstructDistance {
		get {
			return _obstructDistance;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();

		_bt = GetComponent<BehaviorTree> ();

		// Leaves the tree stopped and the component off until EvntInternalOnUsed enables both.
		_bt.EnableBehavior ();
		_bt.DisableBehavior ();
		_bt.enabled = false;

		InitializeParticles ();
	}

	protected override void Update ()
	{
		// A dead car also skips the base update.
		if (_alive == false) {
			return;
		}

		base.Update ();
	
		UpdateAdditionalMaxSpeed ();
	}

	protected override Common.ECitizenType GetVehicleType ()
	{
		return Common.ECitizenType.Police;
	}

	protected override bool CanMoveForward ()
	{
		if (_raycastCache == null) {
			return true;
		}
		System.Array.Clear (_raycastCache, 0, _raycastCache.Length);

		int layerMask = LayerMask.GetMask ("Player", "Block", "Floor");
		float height = 1.0f;
		// The cast reaches 8 units past the front bounds. Its half-extents are the bounds' width
		// plus 0.5, a height of 0.3 and a depth of 0.2, centred at world height 1.
		float distance = _bounds.extents.z + 8;
		Vector3 position = _transform.position;
		position.y = height;

		Vector3 size = new Vector3 (_bounds.extents.x + 0.5f, 0.3f, 0.2f);
		Vector3 direction = _transform.forward;
		int count = Physics.BoxCastNonAlloc (position, size, direction, _raycastCache,
			                        Quaternion.identity, distance, layerMask);
		// Any hit at all blocks forward movement.
		if (count > 0) {
			return false;
		}

		return true;
	}
	
	public override void ApplyInitialVelocity ()
	{
		if (_transform == null) {
			return;
		}

		if (_rigidbody == null) {
			return;
		}

		Vector3 vehiclePosition = GameManager.Instance.GetVehiclePosition ();
		Vector3 direction = (vehiclePosition - _transform.position).normalized;
		// VelocityChange ignores mass, so this adds _initialVelosity units per second directly
		// toward the player.
		_rigidbody.AddForce (direction * _initialVelosity, ForceMode.VelocityChange);
	}

	private void InitializeParticles ()
	{
		Transform tr = _transform.FindChild ("Effects/Siren");
		if (tr != null) {
			_sirenEffect = tr.gameObject;
		}
	}

	private void UpdateAdditionalMaxSpeed ()
	{
		if (_transform == null) {
			return;
		}

		if (_vehicleData == null) {
			return;
		}

		_maxSpeedTimer += Time.deltaTime;
		// Recomputes only every 0.2 s.
		if (_maxSpeedTimer > 0.2f) {
			_maxSpeedTimer = 0;
			
			float maxSpeed = _vehicleData.max_speed;
			float sqrMagnitude = MathUtility.SqrDistanceFromPlayer (_transform.position);
			if (_reversing == true) {
				_additionalMaxSpeed = 0;
			} else if (sqrMagnitude > 2500) {
				float vehicleMaxSpeed = GameManager.Instance.GetVehicleMaxSpeed ();
				float additionalMaxSpeed = Mathf.Clamp (sqrMagnitude * 0.015f, 10, 40);
				_additionalMaxSpeed = Mathf.Max (0, vehicleMaxSpeed + additionalMaxSpeed - maxSpeed);
			} else if (sqrMagnitude > 25) {
				float vehicleOriMaxSpeed = GameManager.Instance.GetVehicleOriginalMaxSpeed ();
				if (maxSpeed < vehicleOriMaxSpeed) {
					_additionalMaxSpeed = vehicleOriMaxSpeed - maxSpeed + 20;
				} else {
					_additionalMaxSpeed = 0;
				}
			} else {
				_additionalMaxSpeed = 0;
			}
		}
	}
	
	private IEnumerator SpawnProcess ()
	{
		_reversing = false;
		if (_rigidbody != null) {
			_rigidbody.velocity = Vector3.zero;
			_rigidbody.angularVelocity = Vector3.zero;	
		}
		// The car waits 0.1 s after zeroing its velocity before the kick is applied.
		yield return new WaitForSeconds (0.1f);
		
		_maxSpeedTimer = 1;
		_initialVelosity = 30;
		
		ApplyInitialVelocity ();
	}

	protected override void OnEvent (EvntInternalOnUsed e)
	{
		base.OnEvent (e);

		if (_transform != null) {
			Vector3 destination = GameManager.Instance.GetVehiclePosition ();
			Vector3 position = _transform.position;
			// Zeroing both heights makes the spawn rotation a pure yaw toward the player.
			destination.y = position.y = 0;
			_transform.rotation = Quaternion.LookRotation (destination - position);
		}

		if (_bt != null) {
			_bt.enabled = true;
			_bt.EnableBehavior ();
		}

		if (_sirenEffect != null) {
			_sirenEffect.SetActive (true);
		}

		_maxSpeedTimer = 1;
		_initialVelosity = 30;
		
		StartCoroutine (SpawnProcess ());

		MasterAudio.PlaySound3DAtTransformAndForget ("Ingame_PatrolCar_Radio", _transform);
		MasterAudio.PlaySound3DFollowTransformAndForget ("Ingame_PatrolCar_Siren", _transform);
	}
	
	protected override void OnEvent (EvntInternalOnReturnToObjectPool e)
	{
		base.OnEvent (e);

		if (_transform == null) {
			return;
		}

		if (_bt != null) {
			_bt.DisableBehavior ();
			_bt.enabled = false;
		}

		MasterAudio.StopAllSoundsOfTransform (_transform);
	}

	protected override void OnEvent (EvntInternalDead e)
	{
		base.OnEvent (e);

		// On death the car is stopped and its linear velocity is zeroed; angular velocity is left
		// as is.
		Stop = true;

		if (_rigidbody != null) {
			_rigidbody.velocity = Vector3.zero;
		}

		if (_sirenEffect != null) {
			_sirenEffect.SetActive (false);
		}
	}
}
