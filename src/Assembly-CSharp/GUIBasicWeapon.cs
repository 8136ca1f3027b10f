/*
 * Shows the basic weapon's ammo pips, label states and a draining gauge, driven by four global
 * events subscribed in Start. Selecting a vehicle reads its maximum ammo count from game data and
 * draws the pips. Activation marks the current pip, swaps labels and starts a coroutine that
 * drains the gauge and blinks a highlight over that pip. Deactivation and skill-count events clear
 * or redraw pips. _currentAmmoIndex and _activated are shared by the handlers and UpdateAmmo, so
 * activation state is set before pips are redrawn.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class GUIBasicWeapon : MonoBehaviour
{
	/// <summary>
	/// Fixed slots are read from these arrays. AmmoSprites needs three entries: 0 for pips at or
	/// past the count, 1 for pips below it, 2 for the current pip while active. Each label array
	/// needs two: 0 when inactive, 1 when active.
	/// </summary>
	public Sprite[] AmmoSprites;
	public Sprite[] AmmoLabel;
	public Sprite[] OnLabel;
	public Sprite[] OffLabel;

	private Transform[] _trAmmo;
	private Transform _trAmmoHighlight;

	private Image _gauge;
	private Image[] _imgAmmo;
	private Image _ammoHighlight;
	private Image _ammoLabel;
	private Image _onLabel;
	private Image _offLabel;

	/// <summary>
	/// Set on vehicle selection; until then it is zero, UpdateAmmo accepts only a count of 0, and
	/// no pip is drawn.
	/// </summary>
	private int _maxAmmoCount;
	/// <summary>
	/// Equals the last remaining count, i.e. the first pip past the ones below the count; the
	/// highlight is placed over it.
	/// </summary>
	private int _currentAmmoIndex;
	private bool _activated;

	private RectTransform _rttr;

	//---------------------------------------------
	// Unity Methods
	//---------------------------------------------
	private void Awake()
	{
		// Must be set before InitializeLabels, which searches through it.
		_rttr = transform as RectTransform;

		Transform trGauge = transform.FindChild("Gauge");
		if (trGauge != null)
		{
			_gauge = trGauge.GetComponent<Image>();
			// The gauge starts empty and fills only when activation starts the coroutine.
			_gauge.fillAmount = 0f;
		}

		InitializeLabels();
		InitializeAmmo();
	}

	private void Start()
	{
		EventManager.Instance.AddListener<EvntGameSelectVehicle>(OnEvent);
		EventManager.Instance.AddListener<EvntPlayerActivateBasicWeapon>(OnEvent);
		EventManager.Instance.AddListener<EvntPlayerDeactivateBasicWeapon>(OnEvent);
		EventManager.Instance.AddListener<EvntPlayerUpdateSkillCount>(OnEvent);
	}
	//---------------------------------------------
	// Private Methods
	//---------------------------------------------
	private void InitializeAmmo()
	{
		var stringBuilder = ResourceManager.Instance.StringBuilder;
		if (stringBuilder == null) return;

		// sprite
		_trAmmo = new Transform[10];
		_imgAmmo = new Image[10];
		// Ten pip slots are looked up as Ammo/1 to Ammo/10. Missing ones stay null and are
		// skipped, and all start hidden until UpdateAmmo enables them.
		for (int i = 0; i < 10; i++)
		{
			stringBuilder.Length = 0;
			stringBuilder.AppendFormat("Ammo/{0}", (i + 1));
			Transform tr = transform.FindChild(stringBuilder.ToString());
			if (tr == null) continue;

			_trAmmo[i] = tr;
			_imgAmmo[i] = tr.GetComponent<Image>();

			if (_imgAmmo[i] != null) _imgAmmo[i].enabled = false;
		}

		// highlight
		_trAmmoHighlight = transform.FindChild("Ammo/Highlight");
		if (_trAmmoHighlight != null)
		{
			_ammoHighlight = _trAmmoHighlight.GetComponent<Image>();
			if (_ammoHighlight != null) _ammoHighlight.enabled = false;
		}
	}

	private void InitializeLabels()
	{
		Transform ammo = _rttr.Find("Ammo Label");
		if (ammo != null) _ammoLabel = ammo.GetComponent<Image>();

		Transform off = _rttr.Find("Off Label");
		if (off != null) _offLabel = off.GetComponent<Image>();

		Transform on = _rttr.Find("On Label");
		if (on != null) _onLabel = on.GetComponent<Image>();
	}

	private void UpdateLabels(bool activated)
	{
		// Each image is resized by SetNativeSize to fit its new sprite.
		int index = activated ? 1 : 0;

		// ammo label
		if (_ammoLabel != null)
		{
			_ammoLabel.sprite = AmmoLabel[index];
			_ammoLabel.SetNativeSize();
		}

		// on label
		if (_onLabel != null)
		{
			_onLabel.sprite = OnLabel[index];
			_onLabel.SetNativeSize();
		}

		// off label
		if (_offLabel != null)
		{
			_offLabel.sprite = OffLabel[index];
			_offLabel.SetNativeSize();
		}
	}

	private void UpdateAmmo(int remain_count)
	{
		// Counts outside 0..max are ignored and leave the pips unchanged.
		if (remain_count < 0) return;
		if (remain_count > _maxAmmoCount) return;

		_currentAmmoIndex = remain_count;

		// Example with max 5 and count 3: pips 0-2 use AmmoSprites[1], pip 3 uses [2] if active or
		// [0] otherwise, and pip 4 uses [0]. A count equal to max matches no pip, so every pip
		// shows [1].
		for (int i = 0; i < _maxAmmoCount; i++)
		{
			Image img = _imgAmmo[i];
			if (img == null) continue;

			if (!img.enabled) img.enabled = true;

			if (i == remain_count)
			{
				if (_activated)
				{
					img.sprite = AmmoSprites[2];
				}
				else
				{
					img.sprite = AmmoSprites[0];
				}
			}
			else if (i < remain_count)
			{
				img.sprite = AmmoSprites[1];
			}
			else
			{
				img.sprite = AmmoSprites[0];
			}
		}
	}

	private void ClearActiveAmmo()
	{
		// Only the current pip is reset to sprite 0; when the count equals max there is no current
		// pip and nothing changes.
		if (_currentAmmoIndex < 0) return;
		if (_currentAmmoIndex >= _maxAmmoCount) return;

		_imgAmmo[_currentAmmoIndex].sprite = AmmoSprites[0];
	}
	//---------------------------------------------
	// Event Handlers
	//---------------------------------------------
	private void OnEvent(EvntGameSelectVehicle e)
	{
		PlayerVehicleController vehicle = e.Vehicle.GetComponent<PlayerVehicleController>();
		if (vehicle == null) return;

		var gdeVehicleData = new GameDataEditor.GDEVehicleData(vehicle.DataKey);
		if (gdeVehicleData == null) return;

		// The maximum serves both as the limit and as the starting count, so a newly selected
		// vehicle shows every pip with sprite 1.
		_maxAmmoCount = gdeVehicleData.max_ammo_count;

		// update
		UpdateAmmo(gdeVehicleData.max_ammo_count);
	}

	private void OnEvent(EvntPlayerActivateBasicWeapon e)
	{
		if (e.Success)
		{
			// _activated is set before UpdateAmmo so the current pip gets the active sprite. Any
			// running gauge coroutine is stopped first so only one drains at a time.
			_activated = true;
			UpdateAmmo(e.RemainCount);

			StopAllCoroutines();
			StartCoroutine(GaugeProcess(e.Duration));
		}
		else
		{
			// A failed activation leaves pips as they are and only switches the labels to the
			// inactive set.
			_activated = false;
		}

		UpdateLabels(e.Success);
	}

	private void OnEvent(EvntPlayerDeactivateBasicWeapon e)
	{
		_activated = false;
		// Resets the current pip's sprite and switches the labels to the inactive set.
		ClearActiveAmmo();
		UpdateLabels(false);
	}

	private void OnEvent(EvntPlayerUpdateSkillCount e)
	{
		UpdateAmmo(e.AmmoCount);
	}
	//---------------------------------------------
	// Coroutines
	//---------------------------------------------
	private System.Collections.IEnumerator GaugeProcess(float duration)
	{
		// The gauge drains linearly from full to 0.24 over duration; halfway through it reads
		// 0.62.
		float minFillAmount = 0.24f;
		float highlightBlinkTime = 0.4f;
		float timeElapsed = 0f;
		float highlightTimeElapsed = 0f;
		bool plusAlphaHighlight = true;

		if (_gauge != null) _gauge.fillAmount = 1f;

		if (_ammoHighlight != null && _trAmmoHighlight != null)
		{
			_ammoHighlight.enabled = true;

			// The highlight moves only when the index is inside the pip array; at 10 or more it
			// stays where it was.
			if (_currentAmmoIndex < _trAmmo.Length)
			{
				Transform cur = _trAmmo[_currentAmmoIndex];
				if (cur != null)
				{
					_trAmmoHighlight.position = cur.position;
				}
			}
		}

		while (timeElapsed < duration)
		{
			timeElapsed += Time.deltaTime;
			highlightTimeElapsed += Time.deltaTime;
			float ratio = timeElapsed / duration;
			
			// gauge
			if (_gauge != null)
			{
				float fill = Mathf.Lerp(1f, minFillAmount, ratio);
				_gauge.fillAmount = fill;
			}

			// ammo highlight
			if (_ammoHighlight != null)
			{
				// Alpha ramps from 0 to 1 over 0.4 s, then back to 0 over the next 0.4 s,
				// repeating. Any time past 0.4 s is dropped at each flip.
				float alpha = highlightTimeElapsed / highlightBlinkTime;
				Color color = _ammoHighlight.color;
				if (plusAlphaHighlight)
				{
					color.a = Mathf.Lerp(0f, 1f, alpha);
				}
				else
				{
					color.a = Mathf.Lerp(1f, 0f, alpha);
				}
				_ammoHighlight.color = color;

				if (alpha >= 1f)
				{
					highlightTimeElapsed = 0f;
					plusAlphaHighlight = !plusAlphaHighlight;
				}
			}
			yield return null;
		}

		// The gauge is left at its last fill, 0.24 once the ratio reaches 1 because Lerp clamps
		// it; only the highlight is hidden.
		if (_ammoHighlight != null) _ammoHighlight.enabled = false;
	}
}
