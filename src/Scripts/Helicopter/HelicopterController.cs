/*
 * Flies a pooled helicopter toward the player's vehicle plus a formation offset issued on each
 * use. Five raycasts detect Vehicle and Block colliders, and the helicopter steers away from them.
 * Update runs the activation timer, the sensors, the position and then the rotation.
 * UpdatePosition reads this frame's _separation, and UpdateRotation reads _destination, so this
 * order matters. After ActivationTime seconds the helicopter switches to return mode and heads for
 * a fixed point roughly behind it. On death it spawns an explosion effect and goes back to the
 * pool.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class HelicopterController : MonoBehaviour
{
	public float NormalSpeed;
	public float SeparationSpeed;
	public float NearDistanceSpeed;
	public float NearDistanceThreshold;
	public float AngularSpeed;
	/// <summary>
	/// Limit on the absolute Euler x angle, applied after every rotation step.
	/// </summary>
	public float RotateLimitPitch;  
	public float VelocityDampingSpeed;
	public float ActivationTime;

	public SensorInfo Sensor;

	private Transform _transform;
	private EventController _ec;

	/// <summary>
	/// While this is true, _destination is frozen at the return point. Only EvntInternalOnUsed
	/// clears it.
	/// </summary>
	private bool _return;
	
	/// <summary>
	/// These limits clamp only the position's height each frame. Destinations, including the return
	/// height of 80, are left unclamped.
	/// </summary>
	private float _kMinFlyingHeight = 18;
	private float _kMaxFlyingHeight = 130;
	/// <summary>
	/// Reset on use and on each expiry. It keeps counting afterwards, so a new return destination
	/// is picked every ActivationTime seconds.
	/// </summary>
	private float _activationTimer;

	/// <summary>
	/// Issued by GameManager on each use; its y also becomes the helicopter's starting height.
	/// </summary>
	private Vector3 _offset;

	private Vector3 _velocity;
	/// <summary>
	/// A unit vector pointing away from the average position of the objects hit this frame, or zero
	/// when no ray hits anything.
	/// </summary>
	private Vector3 _separation;
	private Vector3 _destination;
			
	private void Awake ()
	{
		_transform = transform;
		_ec = GetComponent<EventController> ();
		if (_ec != null) {
			_ec.AddListener<EvntInternalOnUsed> (OnEvent);
			_ec.AddListener<EvntInternalOnReturnToObjectPool> (OnEvent);
			_ec.AddListener<EvntInternalDead> (OnEvent);
		}
	}

	private void Update ()
	{
		UpdateActivationTime ();
		UpdateSensors ();
		UpdatePosition ();
		UpdateRotation ();
	}

	private void UpdateSensors ()
	{
		// Separation calculation
		_separation = Vector3.zero;

		RaycastHit hit;
		int count = 0;
		float height = 0.3f;

		// Front sensors
		Vector3 origin = _transform.position;
		origin += _transform.forward * Sensor.FrontOffset;
		origin.y += height;

		// Raycast to front
		int layerMask = LayerMask.GetMask ("Vehicle", "Block");
		if (Physics.Raycast (origin, _transform.forward, out hit, Sensor.FrontLength, layerMask)) {
			// Uses the hit object's pivot position, not the hit point.
			_separation += hit.transform.position - _transform.position;
			count += 1;
			Debug.DrawLine (origin, hit.point, Color.white);
		}

		// Right Raycast
		origin += _transform.right * Sensor.FrontSideDistance;
		// The origin carries over from the front ray, so this ray starts FrontSideDistance to the
		// right and 0.6 above the pivot.
		origin.y += height;

		// Rotates forward by FrontAngle about the helicopter's up axis; the left ray below uses
		// the negative angle.
		Vector3 rightDirection = Quaternion.AngleAxis (Sensor.FrontAngle, _transform.up) * _transform.forward;
		if (Physics.Raycast (origin, rightDirection, out hit, Sensor.FrontLength, layerMask)) {
			_separation += hit.transform.position - _transform.position;
			count += 1;
			Debug.DrawLine (origin, hit.point, Color.white);
		}

		// Left Raycast
		origin = _transform.position;
		origin += _transform.forward * Sensor.FrontOffset;
		origin -= _transform.right * Sensor.FrontSideDistance;
		origin.y += height;

		Vector3 leftRirection = Quaternion.AngleAxis (-Sensor.FrontAngle, _transform.up) * _transform.forward;
		if (Physics.Raycast (origin, leftRirection, out hit, Sensor.FrontLength, layerMask)) {
			_separation += hit.transform.position - _transform.position;
			count += 1;
			Debug.DrawLine (origin, hit.point, Color.white);
		}
	
		// Side sensors
		origin = _transform.position;
		origin.y += height;

		// Right Raycast
		if (Physics.Raycast (origin, _transform.right, out hit, Sensor.SideLength, layerMask)) {
			_separation += hit.transform.position - _transform.position;
			count += 1;
			Debug.DrawLine (origin, hit.point, Color.white);
		}

		// Left Raycast
		if (Physics.Raycast (origin, -_transform.right, out hit, Sensor.SideLength, layerMask)) {
			_separation += hit.transform.position - _transform.position;
			count += 1;
			Debug.DrawLine (origin, hit.point, Color.white);
		}
		
		// The sum is averaged, negated and then normalized. Example: hits at offsets (4,0,0) and
		// (0,0,4) average to (2,0,2) and become about (-0.71,0,-0.71).
		if (count > 0) {
			_separation.x /= count;
			_separation.y /= count;
			_separation.z /= count;
			
			_separation.x *= -1;
			_separation.y *= -1;
			_separation.z *= -1;
			
			_separation.Normalize ();
		}
	}

	private void UpdatePosition ()
	{
		if (_transform == null) {
			return;
		}

		// Recalculate destination while not in return mode
		if (_return == false) {
			// While chasing, the destination is recalculated every frame.
			_destination = CalculateDestination ();			
		}

		// Calculate velocity
		Vector3 velocity = CalculateVelocity ();

		// Velocity smoothing
		_velocity = Vector3.Slerp (_velocity, velocity, Time.deltaTime * VelocityDampingSpeed);
		Vector3 position = _transform.position + _velocity * Time.deltaTime;

		// Clamp position into fixed area
		ClampPosition (ref position);

		// Set position
		_transform.position = position;
	}
  
	private void UpdateRotation ()
	{
		if (_transform == null) {
			return;
		}

		// Calculate rotation
		Vector3 position = GameManager.Instance.GetVehiclePosition ();
		// The look target takes the destination's height instead of the vehicle's.
		position.y = _destination.y;
		Quaternion look = Quaternion.LookRotation (position - _transform.position);
		float speed = AngularSpeed * Time.deltaTime;

		// Smoothing
		_transform.rotation = Quaternion.RotateTowards (_transform.rotation, look, speed);

		// Fixed pitch angular rotation
		Vector3 euler = MathUtility.AdjustRotation (_transform.localRotation.eulerAngles);
		euler.x = Mathf.Clamp (euler.x, -RotateLimitPitch, RotateLimitPitch);
		_transform.localRotation = Quaternion.Euler (euler);
	}

	/// <summary>
	/// Activation delay
	/// </summary>
	private void UpdateActivationTime ()
	{
		_activationTimer += Time.deltaTime;
		// On expiry the destination is computed once here, and UpdatePosition stops overwriting
		// it.
		if (_activationTimer > ActivationTime) {
			_activationTimer = 0;
			_return = true;
			_destination = CalculateReturnDestination ();
		}
	}

	private Vector3 CalculateVelocity ()
	{
		if (_transform == null) {
			return Vector3.zero;
		}

		Vector3 velocity = _destination - _transform.position;
		// Any separation takes priority over the distance checks. (normalized + separation) can
		// reach length 2 before it is scaled by SeparationSpeed.
		if (_separation.magnitude > 0) {
			return (velocity.normalized + _separation) * SeparationSpeed;
		} else if (velocity.sqrMagnitude < NearDistanceThreshold * NearDistanceThreshold) {
			return velocity.normalized * NearDistanceSpeed;
		} else {
			return velocity.normalized * NormalSpeed;
		}
	}

	private Vector3 CalculateDestination ()
	{
		Transform targetTransform = GameManager.Instance.VehicleTransform;
		Vector3 destination = targetTransform.position + _offset;
		ClampDestination (ref destination);
		return destination;
	}

	private Vector3 CalculateReturnDestination ()
	{
		// An angle of 135–225° about the up axis turns forward into a direction behind the
		// helicopter, within 45° of straight back.
		float angle = Random.Range (135.0f, 225.0f);
		Quaternion rotation = Quaternion.AngleAxis (angle, Vector3.up);
		Vector3 destination = _transform.position + (rotation * _transform.forward) * 100;
		destination.y = 80;
		return destination;
	}
	
	private void ClampDestination (ref Vector3 destination)
	{
		// Any axis within one unit of the current position is snapped to it, so that axis
		// contributes nothing to the velocity direction.
		if (Mathf.Abs (destination.x - _transform.position.x) < 1) {
			destination.x = _transform.position.x;
		}
		if (Mathf.Abs (destination.y - _transform.position.y) < 1) {
			destination.y = _transform.position.y;
		}
		if (Mathf.Abs (destination.z - _transform.position.z) < 1) {
			destination.z = _transform.position.z;
		}
	}
	
	private void ClampPosition (ref Vector3 position)
	{
		position.y = Mathf.Clamp (position.y, _kMinFlyingHeight, _kMaxFlyingHeight);
	}
	
	private void OnEvent (EvntInternalOnUsed e)
	{
		if (_transform == null) {
			return;
		}

		_offset = GameManager.Instance.IssueAircraftFormationOffset (this.gameObject);

		_return = false;
		_activationTimer = 0;

		if (_transform != null) {
			Vector3 position = transform.position;
			// Teleports the helicopter vertically to the formation height and keeps its x and z.
			position.y = _offset.y;
			_transform.position = position;
		}

		// The sound follows the transform and is stopped when the helicopter returns to the pool.
		MasterAudio.PlaySound3DFollowTransformAndForget ("Ingame_Helicopter", _transform);
	}

	private void OnEvent (EvntInternalOnReturnToObjectPool e)
	{
		MasterAudio.StopAllSoundsOfTransform (_transform);
	}
	
	protected void OnEvent (EvntInternalDead e)
	{
		GameManager.Instance.CreateEffect (_transform.position, "Parachute_Explosion_01");
		ObjectPoolManager.Instance.ReturnGameObject (this.gameObject);
	}
}
