/*
 * Debug panel that shows live readings of the player vehicle and lets sliders tune its four
 * friction stiffness values. Awake finds the sliders and text labels by child path, then
 * subscribes to the game-start event. Nothing is shown or changed until that event's Done phase
 * stores the vehicle controller in _pvc and copies its current friction values into the sliders
 * and labels. After that, Update redraws the information texts every frame through one shared
 * StringBuilder. Slider callbacks write new values back to the controller and refresh the matching
 * label.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class DebugVehiclePanel : MonoBehaviour
{
	// friction
	private Slider _sliderNormalFFS;
	private Slider _sliderNormalSFS;
	private Slider _sliderDriftFFS;
	private Slider _sliderDriftSFS;
	private TMPro.TextMeshProUGUI _txtNormalFFS;
	private TMPro.TextMeshProUGUI _txtNormalSFS;
	private TMPro.TextMeshProUGUI _txtDriftFFS;
	private TMPro.TextMeshProUGUI _txtDriftSFS;

	// informations
	private GameObject _driftInfo;
	private TMPro.TextMeshProUGUI _txtFrictionInfo;
	private TMPro.TextMeshProUGUI _txtSpeedInfo;
	private TMPro.TextMeshProUGUI _txtSteerInfo;
	private TMPro.TextMeshProUGUI _txtTorqueInfo;
	private TMPro.TextMeshProUGUI _txtBrakeFrontInfo;
	private TMPro.TextMeshProUGUI _txtBrakeRearInfo;

	/// <summary>
	/// Stays null until the start event reaches its Done phase; until then Update returns at once
	/// and every slider callback does nothing.
	/// </summary>
	private PlayerVehicleController _pvc;
	//----------------------------------------------------
	// Unity Methods
	//----------------------------------------------------
	private void Awake()
	{
		//-----------------------------------------------
		// friction (normal, drift - ffs & sfs)
		Transform trSliderNFFS = transform.FindChild("Normal/FFS/Slider");
		// Each lookup is optional: a missing child leaves its field null, and every later use
		// checks for null before touching it.
		if (trSliderNFFS != null) _sliderNormalFFS = trSliderNFFS.GetComponent<Slider>();

		Transform trValueNFFS = transform.FindChild("Normal/FFS/Value");
		if (trValueNFFS != null) _txtNormalFFS = trValueNFFS.GetComponent<TMPro.TextMeshProUGUI>();

		Transform trSliderNSFS = transform.FindChild("Normal/SFS/Slider");
		if (trSliderNSFS != null) _sliderNormalSFS = trSliderNSFS.GetComponent<Slider>();

		Transform trValueNSFS = transform.FindChild("Normal/SFS/Value");
		if (trValueNSFS != null) _txtNormalSFS = trValueNSFS.GetComponent<TMPro.TextMeshProUGUI>();

		InitializeDriftPanel();
		InitializeInfoPanel();

		// The listener is added only after all lookups above and in the two helpers, so the Done
		// handler always finds the widgets already resolved.
		EventManager.Instance.AddListener<EvntGameStartProcess>(OnEvent);
	}

	private void Start()
	{
		
	}

	private void Update()
	{
		if (_pvc == null) return;
		// One StringBuilder from ResourceManager is reused for every label, so each block below
		// clears it with Length = 0 before formatting; otherwise text from the previous label or
		// another caller would carry over.
		var stringBuilder = ResourceManager.Instance.StringBuilder;
		if (stringBuilder == null) return;

		// update friction info
		if (_txtFrictionInfo != null)
		{
			var frontAxle = _pvc.FrontWheel;
			var rearAxle = _pvc.RearWheel;
			if (frontAxle != null && rearAxle != null)
			{
				stringBuilder.Length = 0;
				// Forward and sideways stiffness for the colliders in the order front-left,
				// front-right, rear-left, rear-right, each with one decimal, e.g. 1.26 shows as
				// 1.3.
				stringBuilder.AppendFormat("FL - FSF ({0:F1}), SFS ({1:F1})\nFR - FSF ({2:F1}), SFS ({3:F1})\nRL - FSF ({4:F1}), SFS ({5:F1})\nRR - FSF ({6:F1}), SFS ({7:F1})\n",
										frontAxle.ColliderLeft.forwardFriction.stiffness, frontAxle.ColliderLeft.sidewaysFriction.stiffness, frontAxle.ColliderRight.forwardFriction.stiffness, frontAxle.ColliderRight.sidewaysFriction.stiffness,
										rearAxle.ColliderLeft.forwardFriction.stiffness, rearAxle.ColliderLeft.sidewaysFriction.stiffness, rearAxle.ColliderRight.forwardFriction.stiffness, rearAxle.ColliderRight.sidewaysFriction.stiffness);

				// update text
				_txtFrictionInfo.SetText(stringBuilder.ToString());
			}
		}

		if (_txtSpeedInfo != null)
		{
			stringBuilder.Length = 0;
			// The 000 format rounds and pads to three digits inside a larger size tag, so 7.6 km/h
			// reads 008.
			stringBuilder.AppendFormat("<size=+20>{0:000}</size> km/h", _pvc.Speed);
			_txtSpeedInfo.SetText(stringBuilder.ToString());
		}

		if (_txtSteerInfo != null)
		{
			// Negative steering shows L and zero or positive shows R, followed by the magnitude
			// only: -0.42 becomes "L 0.4" and 0 becomes "R 0.0".
			string direction = _pvc.Steering < 0 ? "L" : "R";

			stringBuilder.Length = 0;
			stringBuilder.AppendFormat("{0} {1:F1}", direction, Mathf.Abs(_pvc.Steering));
			_txtSteerInfo.SetText(stringBuilder.ToString());
		}

		if (_txtTorqueInfo != null)
		{
			stringBuilder.Length = 0;
			stringBuilder.AppendFormat("<size=+15>{0:F1}</size> N", _pvc.Torque);
			_txtTorqueInfo.SetText(stringBuilder.ToString());
		}

		// brake
		if (_txtBrakeFrontInfo != null)
		{
			stringBuilder.Length = 0;
			// The front label shows BrakeFL and the rear label BrakeRL; the front text was found
			// under the child Brake L and the rear under Brake R.
			stringBuilder.AppendFormat("BRAKE-FRONT\n<size=+15>{0:F1}</size> N", _pvc.BrakeFL);
			_txtBrakeFrontInfo.SetText(stringBuilder.ToString());
		}
		if (_txtBrakeRearInfo != null)
		{
			stringBuilder.Length = 0;
			stringBuilder.AppendFormat("BRAKE-REAR\n<size=+15>{0:F1}</size> N", _pvc.BrakeRL);
			_txtBrakeRearInfo.SetText(stringBuilder.ToString());
		}

		// drift
		if (_driftInfo != null) _driftInfo.SetActive(_pvc.Drifting);
	}

	/// <summary>
	/// Writes to the controller first, then refreshes only the label. Passing false keeps the
	/// slider from being set again while it is itself the source of the change. A move made before
	/// _pvc exists is dropped and leaves the label unchanged.
	/// </summary>
	public void OnChangedNormalFFS(float value)
	{
		if (_pvc != null)
		{
			_pvc.NormalFFS = value;
			UpdateNormalFFS(value, false);
		}
	}

	public void OnChangedNormalSFS(float value)
	{
		if (_pvc != null)
		{
			_pvc.NormalSFS = value;
			UpdateNormalSFS(value, false);
		}
	}

	/// <summary>
	/// Drift sliders set DriftFFS and DriftSFS on the controller; the DriftMin helpers update the
	/// drift slider and label the same way the normal helpers do.
	/// </summary>
	public void OnChangedDriftFFS(float value)
	{
		if (_pvc != null)
		{
			_pvc.DriftFFS = value;
			UpdateDriftMinFFS(value, false);
		}
	}

	public void OnChangedDriftSFS(float value)
	{
		if (_pvc != null)
		{
			_pvc.DriftSFS = value;
			UpdateDriftMinSFS(value, false);
		}
	}

	//----------------------------------------------------
	// utility methods
	//----------------------------------------------------
	private void UpdateNormalFFS(float value, bool change_slider = true)
	{
		// change_slider defaults to true for the start-event path, where the slider must be moved
		// to match the controller; callbacks pass false. The label shows one decimal, e.g. 0.87
		// shows as 0.9.
		if (change_slider && _sliderNormalFFS != null) _sliderNormalFFS.value = value;

		if (_txtNormalFFS != null) _txtNormalFFS.SetText(value.ToString("F1"));
	}

	private void UpdateNormalSFS(float value, bool change_slider = true)
	{
		if (change_slider && _sliderNormalSFS != null) _sliderNormalSFS.value = value;

		if (_txtNormalSFS != null) _txtNormalSFS.SetText(value.ToString("F1"));
	}

	private void UpdateDriftMinFFS(float value, bool change_slider = true)
	{
		if (change_slider && _sliderDriftFFS != null) _sliderDriftFFS.value = value;

		if (_txtDriftFFS != null) _txtDriftFFS.SetText(value.ToString("F1"));
	}

	private void UpdateDriftMinSFS(float value, bool change_slider = true)
	{
		if (change_slider && _sliderDriftSFS != null) _sliderDriftSFS.value = value;

		if (_txtDriftSFS != null) _txtDriftSFS.SetText(value.ToString("F1"));
	}

	private void InitializeDriftPanel()
	{
		// Same child-path pattern as the normal section, under Drift/; a missing child leaves its
		// field null.
		Transform trSliderNFFS = transform.FindChild("Drift/FFS/Slider");
		if (trSliderNFFS != null) _sliderDriftFFS = trSliderNFFS.GetComponent<Slider>();

		Transform trSliderNSFS = transform.FindChild("Drift/SFS/Slider");
		if (trSliderNSFS != null) _sliderDriftSFS = trSliderNSFS.GetComponent<Slider>();

		Transform trValueNFFS = transform.FindChild("Drift/FFS/Value");
		if (trValueNFFS != null) _txtDriftFFS = trValueNFFS.GetComponent<TMPro.TextMeshProUGUI>();

		Transform trValueNSFS = transform.FindChild("Drift/SFS/Value");
		if (trValueNSFS != null) _txtDriftSFS = trValueNSFS.GetComponent<TMPro.TextMeshProUGUI>();
	}

	private void InitializeInfoPanel()
	{
		// Only Friction reads from a Value child. The other info texts sit directly on their named
		// nodes, and Drift is kept as a GameObject to be toggled.
		Transform trFriction = transform.FindChild("Information/Friction/Value");
		if (trFriction != null) _txtFrictionInfo = trFriction.GetComponent<TMPro.TextMeshProUGUI>();

		Transform trSpeed = transform.FindChild("Information/Speed");
		if (trSpeed != null) _txtSpeedInfo = trSpeed.GetComponent<TMPro.TextMeshProUGUI>();

		Transform trSteer = transform.FindChild("Information/Steer");
		if (trSteer != null) _txtSteerInfo = trSteer.GetComponent<TMPro.TextMeshProUGUI>();

		Transform trTorque = transform.FindChild("Information/Torque");
		if (trTorque != null) _txtTorqueInfo = trTorque.GetComponent<TMPro.TextMeshProUGUI>();

		Transform trDrift = transform.FindChild("Information/Drift");
		if (trDrift != null) _driftInfo = trDrift.gameObject;

		Transform trBF = transform.FindChild("Information/Brake L");
		if (trBF != null) _txtBrakeFrontInfo = trBF.GetComponent<TMPro.TextMeshProUGUI>();

		Transform trBR = transform.FindChild("Information/Brake R");
		if (trBR != null) _txtBrakeRearInfo = trBR.GetComponent<TMPro.TextMeshProUGUI>();
	}

	//----------------------------------------------------
	// Event Handlers
	//----------------------------------------------------
	private void OnEvent(EvntGameStartProcess e)
	{
		// Earlier phases are ignored. The direct cast throws if GameManager holds a controller of
		// another type. Once a controller is found, its four friction values are pushed into both
		// sliders and labels.
		if (e.Phase == EvntGameStartProcess.PhaseType.Done)
		{
			_pvc = (PlayerVehicleController)GameManager.Instance.VehicleController;
			if (_pvc != null)
			{
				UpdateNormalFFS(_pvc.NormalFFS);
				UpdateNormalSFS(_pvc.NormalSFS);
				UpdateDriftMinFFS(_pvc.DriftFFS);
				UpdateDriftMinSFS(_pvc.DriftSFS);
			}
		}
	}
}
