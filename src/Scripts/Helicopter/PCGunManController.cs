/*
 * Runs a gunman through phases in Update. In Searching, every search cooldown it checks whether
 * the player's vehicle lies inside its firing arc. If it does, AttackProcess switches to
 * Activation, turns the gunman toward the vehicle, shows an exclamation effect, waits, then
 * triggers the "Attack" animation. That animation's "Shoot" event starts ShootingProcess, which
 * fires a burst of pooled projectiles at a point ahead of the player, then enters Cooldown and
 * returns to Searching. Tuning values load from game data on EvntInternalOnUsed, which also resets
 * the phase. Death sets Dead, which Update does not handle, and stops all coroutines.
 */
using System.Collections;
using UnityEngine;

public class PCGunManController : MonoBehaviour
{
	/// <summary>
	/// Fixed parameters
	/// </summary>
	private int _kBulletsPerShot;
	/// <summary>
	/// All of these fields are zero until EvntInternalOnUsed loads them from the data named by
	/// DataKey.
	/// </summary>
	private float _kSearchCooldownTime;
	private float _kFireCooldownTime;
	private float _kFireRadius;
	private float _kFireAngle;
	private float _kFireRate;
	private float _kBulletVelocity;
	private float _kMinForwardRatio;
	private float _kMaxForwardRatio;
	private float _kFireStuckTime;
	/// <summary>
	/// Turn rate in degrees per second, shared by the Activation and Firing phases.
	/// </summary>
	private readonly float _kActivationAngularSpeed = 640;
	private string _kBulletDataKey;

	private Transform _transform;
	private EventController _ec;
	private Animator _animator;
	private Transform _trFireHole;

	private GameDataEditor.GDECustomData _data;
	protected GameDataEditor.GDEProjectileData _bulletData;

	/// <summary>
	/// Defaults to Searching, the first enum member.
	/// </summary>
	private PhaseType _phase;
	/// <summary>
	/// The timer for both Searching and Cooldown, zeroed at each transition.
	/// </summary>
	private float _timeElapsed;

	/// <summary>
	/// The last aim point chosen by Shoot. UpdateForFiring turns toward it between shots.
	/// </summary>
	private Vector3 _fireDestination;

	public string DataKey;

	private void Awake ()
	{
		_transform = transform;

		_ec = GetComponent<EventController> ();

		Transform traMesh = transform.FindChild ("Mesh");
		if (traMesh != null) {
			_animator = traMesh.GetComponent<Animator> ();
		}

		_trFireHole = transform.FindChild ("FireHole");

		if (_ec != null) {
			_ec.AddListener<EvntInternalAnimationEvent> (OnEvent);
			_ec.AddListener<EvntInternalDead> (OnEvent);
			_ec.AddListener<EvntInternalOnUsed> (OnEvent);
		}
	}

	private void Update ()
	{
		if (_transform == null) {
			return;
		}

		_timeElapsed += Time.deltaTime;
		switch (_phase) {
		case PhaseType.Searching:
			if (_timeElapsed > _kSearchCooldownTime) {
				_timeElapsed = 0;

				// Check for attacking condition
				Vector3 position = _transform.position;
				Vector3 forward = _transform.forward;
				Vector3 target = GameManager.Instance.GetVehiclePosition ();
				if (MathUtility.IsInsideArc (position, forward, target, _kFireRadius, _kFireAngle)) {
					// AttackProcess sets the phase to Activation at once, so Searching cannot
					// start a second attack.
					StartCoroutine (AttackProcess ());
				}
			}
			break;
		// The phase leaves Activation only when the "Shoot" animation event starts
		// ShootingProcess.
		case PhaseType.Activation:
			UpdateForActivation ();	
			break;
		case PhaseType.Firing:
			UpdateForFiring ();
			break;
		case PhaseType.Cooldown:
			// Counts from the end of the burst, because ShootingProcess zeroes the timer.
			if (_timeElapsed > _kFireCooldownTime) {
				_timeElapsed = 0;
				_phase = PhaseType.Searching;
			}
			break;
		}
	}

	private void OnDrawGizmos ()
	{
		if (_transform == null) {
			return;
		}

		float radius = _kFireRadius;
		float theta = _kFireAngle * 0.5f;
		// The gizmo draws the two edges of the firing arc at height 1.
		Vector3 origin = new Vector3 (_transform.position.x, 1, _transform.position.z);
		Vector3 left = origin + Quaternion.AngleAxis (-theta, Vector3.up) * _transform.forward * radius;
		Vector3 right = origin + Quaternion.AngleAxis (theta, Vector3.up) * _transform.forward * radius;
		left.y = right.y = 1;
		Gizmos.DrawLine (origin, left);
		Gizmos.DrawLine (origin, right);
	}
	
	private void UpdateForActivation ()
	{
		Vector3 position = GameManager.Instance.GetVehiclePosition ();
		Quaternion current = _transform.rotation;
		Quaternion look = Quaternion.LookRotation (position - _transform.position);
		float speed = _kActivationAngularSpeed * Time.deltaTime;
		_transform.rotation = Quaternion.RotateTowards (current, look, speed);
	}
	
	private void UpdateForFiring ()
	{
		Quaternion current = _transform.rotation;
		Quaternion look = Quaternion.LookRotation (_fireDestination - _transform.position);
		float speed = _kActivationAngularSpeed * Time.deltaTime;
		_transform.rotation = Quaternion.RotateTowards (current, look, speed);
	}
	
	private IEnumerator AttackProcess ()
	{
		// Activation for attack
		_phase = PhaseType.Activation;

		// Exclamation
		CreateExclamation ();
		yield return new WaitForSeconds (_kFireStuckTime);

		// Attack
		if (_animator != null) {
			_animator.SetTrigger ("Attack");
		}
	}
	
	private IEnumerator ShootingProcess ()
	{
		_phase = PhaseType.Firing;

		// Example: 3 bullets at a fire rate of 0.1 fire at 0, 0.1 and 0.2 s. Cooldown begins at
		// 0.3 s.
		for (int i = 0; i < _kBulletsPerShot; ++i) {
			Shoot ();
			yield return new WaitForSeconds (_kFireRate);
		}

		_phase = PhaseType.Cooldown;
		_timeElapsed = 0;
	}

	private void Shoot ()
	{
		if (_transform == null) {
			return;
		}

		GameObject bullet = ObjectPoolManager.Instance.GetGameObject (_bulletData.prefab_name);
		if (bullet == null) {
			return;
		}

		ProjectileController controller = bullet.GetComponent<ProjectileController> ();
		if (controller == null) {
			// A pooled object without a ProjectileController is destroyed rather than returned to
			// the pool.
			Destroy (bullet);
			return;
		}

		// Calculate attack vector
		Vector3 vehicleDirection = GameManager.Instance.GetVehicleForwardDirection ();
		Vector3 fireDirection = (GameManager.Instance.GetVehiclePosition () - _transform.position).normalized;
		float dot = Vector3.Dot (vehicleDirection, fireDirection);
		float forwardRatio = 0;
		// A dot below -0.866 means the vehicle is heading within 30° of straight at the gunman. In
		// that case a fixed small lead of 0.05 is used instead of a random one.
		if (dot < -0.866f) {
			forwardRatio = 0.05f;
		} else {
			forwardRatio = Random.Range (_kMinForwardRatio, _kMaxForwardRatio);
		}
		_fireDestination = MathUtility.CalculateForwardLocationOfPlayer (1, forwardRatio);
		// The velocity direction is measured from the gunman's pivot, while the rotation is
		// measured from the fire hole.
		Vector3 direction = (_fireDestination - _transform.position).normalized;
		Quaternion look = Quaternion.LookRotation (_fireDestination - _trFireHole.position, Vector3.up);

		// Initialize
		bullet.transform.position = _trFireHole.position;
		bullet.transform.rotation = look;
		controller.PrjData = _bulletData;
		controller.Owner = this.gameObject;
		// The bullet's speed equals _kBulletVelocity.
		controller.Velocity = direction * _kBulletVelocity;
		controller.OnUsed (GameManager.Instance.ParentProjectiles);
	}
	
	private void CreateExclamation ()
	{
		if (_transform == null) {
			return;
		}

		Vector3 position = _transform.position + _transform.up * 5.0f;
		Quaternion rotation = Quaternion.identity;
		string key = "Emotion_Exclamation_02";
		ParticleController.EDestroyType type = ParticleController.EDestroyType.OnEndPlay;
		GameManager.Instance.CreateEffect (null, position, rotation, key, type, 0.0f);
	}

	private void OnEvent (EvntInternalAnimationEvent e)
	{
		if (e.EventName.Equals ("Shoot")) {
			StartCoroutine (ShootingProcess ());
		}
	}

	private void OnEvent (EvntInternalDead e)
	{
		_phase = PhaseType.Dead;
		// Stops an attack or burst that is in progress.
		StopAllCoroutines ();
	}

	private void OnEvent (EvntInternalOnUsed e)
	{
		if (string.IsNullOrEmpty (DataKey)) {
			return;
		}

		_data = new GameDataEditor.GDECustomData (DataKey);
		// If the key does not resolve, the previous tuning values are kept.
		if (_data != null && string.IsNullOrEmpty (_data.Key) == false) {
			_kBulletsPerShot = _data.int_1;
			_kSearchCooldownTime = _data.float_1;
			_kFireCooldownTime = _data.float_2;
			_kFireRadius = _data.float_3;
			_kFireAngle = _data.float_4;
			_kFireRate = _data.float_5;
			_kBulletVelocity = _data.float_6;
			_kMinForwardRatio = _data.float_7;
			_kMaxForwardRatio = _data.float_8;
			_kFireStuckTime = _data.float_9;
			_kBulletDataKey = _data.string_1;
		}

		// Bullet data is rebuilt only when a bullet key is set.
		if (string.IsNullOrEmpty (_kBulletDataKey) == false) {
			_bulletData = new GameDataEditor.GDEProjectileData (_kBulletDataKey);
		}

		_phase = PhaseType.Searching;
		_timeElapsed = 0;
	}

	enum PhaseType
	{
		Searching,
		Activation,
		Firing,
		Cooldown,
		Dead,
	}
}
