/*
 * Spins a lobby vehicle model and repeatedly plays its skill animation with effects. OnUsed plays
 * a selection sound and the Appear clip and starts an idle phase. During idle in garage mode,
 * Update turns the model. After two seconds, Update ends idle, enables the effects and fires the
 * Show Skill trigger. OnSkillAnimationEnd restarts idle and hides the effects again, so the cycle
 * depends on that call.
 */
using UnityEngine;
using Vectrosity;
using DarkTonic.MasterAudio;

public class LobbyModel : DeliveryReward
{
	#region Constants

	private readonly float _kRotationSpeed = 40.0f;
	private readonly float _kIdleDuration = 2.0f;

	#endregion
	
	#region Variables
	
	[HideInInspector]
	public bool GarageMode = true;

	private GameObject _effects;
	private Animator _animator;
	private LobbyModelEffect[] _lmes;
	private bool _idle = false;
	private float _timeElapsed = 0.0f;

	#endregion

	#region MonoBehaviour functions

	protected override void Awake()
	{
		base.Awake();

		var meshTransform = transform.FindChild("Mesh");
		if (meshTransform != null)
		{
			_animator = meshTransform.GetComponent<Animator>();
		}

		var effectTransform = transform.FindChild("Effects");
		if (effectTransform != null)
		{
			_effects = effectTransform.gameObject;
			if (_effects != null)
			{
				_effects.SetActive(false);
			}
		}

		// Passing true includes components on inactive children, which matters because the Effects
		// object was just deactivated.
		_lmes = GetComponentsInChildren<LobbyModelEffect>(true);
	}
	
	protected override void Update()
	{
		base.Update();

		if (GarageMode && _idle)
		{
			var degress = Time.deltaTime * _kRotationSpeed;
			// The model turns in place about its own up axis at 40 degrees per second, for example
			// about 0.67 degrees per frame at 60 fps.
			_transform.RotateAround(_transform.position, _transform.up, degress);

			_timeElapsed += Time.deltaTime;
			if (_timeElapsed > _kIdleDuration)
			{
				_timeElapsed = 0.0f;

				_idle = false;
				if (_animator != null)
				{
					StartEffects();
					
					_animator.SetTrigger("Show Skill");
				}
			}
		}
	}
	
	#endregion
	
	#region Event functions

	public override void OnUsed(Transform parent)
	{
		base.OnUsed(parent);

		_idle = true;
		_timeElapsed = 0.0f;
		
		MasterAudio.PlaySound("UI_VehicleSelection");
		
		if (_animator != null)
		{
			_animator.Play("Appear", 0, 0.0f);
		}
	}

	public void OnSkillAnimationEnd()
	{
		_idle = true;
		StopEffects();
	}

	#endregion

	#region Private functions

	private void StartEffects()
	{
		if (_lmes == null)
			return;

		if (_effects == null)
			return;
		
		// The Effects parent is enabled before each effect starts calculating, and StopEffects
		// reverses this order.
		_effects.SetActive(true);
		for (int i = 0; i < _lmes.Length; ++i)
		{
			var lme = _lmes[i];
			if (lme == null)
				continue;
			
			lme.StartCalculation();
		}
	}

	private void StopEffects()
	{
		if (_lmes == null)
			return;
		
		if (_effects == null)
			return;
		
		for (int i = 0; i < _lmes.Length; ++i)
		{
			var lme = _lmes[i];
			if (lme == null)
				continue;
			
			lme.StopCalculation();
		}
		_effects.SetActive(false);
	}

	#endregion
}
