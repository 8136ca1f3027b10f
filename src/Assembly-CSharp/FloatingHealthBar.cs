/*
 * Pooled UI health bar that follows an owner object on the 3D canvas and appears only briefly
 * after health changes. Setting Owner caches its transform and EventController; OnUsed then
 * subscribes to the owner's health and death events, which resize the bar and show it. Update
 * hides the bar after two seconds with no event. If death was reported, Update returns the object
 * to the pool instead of hiding it. OnReturnToObjectPool restores full width and unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingHealthBar : ObjectPoolEntry
{
	/// <summary>
	/// Canvas-space offset added to the projected owner position; 50 on y lifts the bar above the
	/// owner.
	/// </summary>
	[HideInInspector] public Vector2 Offset = new Vector2(0f, 50f);

	private GameObject _owner;
	/// <summary>
	/// Owner has to be set before OnUsed, because OnUsed subscribes through the _ecOwner cached
	/// here.
	/// </summary>
	public GameObject Owner
	{
		get { return _owner; }
		set
		{
			_owner = value;
			_trOwner = (_owner != null) ? _owner.transform : null;
			_ecOwner = (_owner != null) ? _owner.GetComponent<EventController>() : null;;
		}
	}

	private Transform _trOwner;
	private EventController _ecOwner;
	private RectTransform _rttr;
	private RectTransform _rttrHealth;
	private RectTransform _rttrBorder;
	private Image _bar;
	private Image _border;

	private float _healthGaugeMaxWidth;
	private bool _appeared;
	private bool _reservedDestroy;
	private float _idleTimeElapsed;
	//---------------------------------------------
	// Unity Methods
	//---------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		_rttr = _transform as RectTransform;

		_rttrHealth = _rttr.FindChild("Bar") as RectTransform;
		_rttrBorder = _rttr.FindChild("Border") as RectTransform;

		if (_rttrHealth != null) _bar = _rttrHealth.GetComponent<Image>();
		if (_rttrBorder != null) _border = _rttrBorder.GetComponent<Image>();

		// Full bar width is read once from the prefab layout and serves as the 100% width for
		// every later ratio.
		_healthGaugeMaxWidth = _rttrHealth.rect.width;
	}

	private void Update()
	{
		if (!_appeared) return;

		// 타이머
		_idleTimeElapsed += Time.deltaTime;
		// The timer runs only while the bar is shown, and every health or death event resets it to
		// zero, so the bar stays up until two seconds pass with no event.
		if (_idleTimeElapsed > 2f)
		{
			_idleTimeElapsed = 0f;

			// 게이지 표현이 끝나더라도 hide하지 않고 return할 경우 hide.
			// 게이지 다 비었을 때는 해당 루틴에서 처리
			if (_reservedDestroy)
			{
				// After death the empty gauge stays visible for two seconds, then the object goes
				// back to the pool.
				ObjectPoolManager.Instance.ReturnGameObject(gameObject);
			}
			else
			{
				HideBar();
			}
		}
	}

	// 동작 중에도 owner가 움직일 수 있으므로 late update에서 처리함
	private void LateUpdate()
	{
		if (_rttr == null) return;
		if (Owner == null || _trOwner == null)
		{
			Debug.LogError("Owner is Null 2");
			return;
		}

		RectTransform rttrCanvas = UIManager.Instance.RttrCanvas3D;
		if (rttrCanvas == null) return;

		// 차량의 월드 좌표 를 스크린 좌표로 변환
		Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, _trOwner.position);
		Vector2 localPoint;

		// UI Canvas에 맞도록 스크린 좌표 변환
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rttrCanvas, screenPoint, null, out localPoint))
		{
			// If the point can't be mapped into the canvas rect, the bar keeps its last position
			// for this frame.
			return;
		}

		// Example: an owner projected to local (120, -40) with the default Offset puts the bar at
		// (120, 10).
		_rttr.localPosition = localPoint + Offset;
	}

	public override void OnUsed(Transform parent)
	{
		base.OnUsed(parent);

		// A reused entry starts hidden with the death flag and timer cleared, so nothing from its
		// previous owner carries over.
		_appeared = false;
		_reservedDestroy = false;
		_idleTimeElapsed = 0f;

		HideBar();

		// register event listener
		if (_ecOwner != null)
		{
			_ecOwner.AddListener<EvntInternalDead>(OnEvent);
			_ecOwner.AddListener<EvntInternalUpdateHealth>(OnEvent);
		}
	}

	public override void OnReturnToObjectPool()
	{
		base.OnReturnToObjectPool();

		// reset bar size
		if (_rttrHealth != null)
		{
			// Restores full width, since a death event may have shrunk the bar to zero.
			_rttrHealth.sizeDelta = new Vector2(_healthGaugeMaxWidth, _rttrHealth.rect.height);
		}

		// unregister event listener
		if (_ecOwner != null)
		{
			// Listeners are removed through the cached EventController, so Owner must not change
			// while the bar is in use.
			_ecOwner.RemoveListener<EvntInternalDead>(OnEvent);
			_ecOwner.RemoveListener<EvntInternalUpdateHealth>(OnEvent);
		}
	}
	//---------------------------------------------
	// Private Methods
	//---------------------------------------------
	private void ShowBar()
	{
		if (_bar != null) _bar.enabled = true;
		if (_border != null) _border.enabled = true;

		_appeared = true;
	}

	private void HideBar()
	{
		if (_bar != null) _bar.enabled = false;
		if (_border != null) _border.enabled = false;

		_appeared = false;
	}
	//---------------------------------------------
	// Event Handlers
	//---------------------------------------------
	private void OnEvent(EvntInternalDead e)
	{
		if (_rttrHealth != null )
		{
			// Death zeroes the gauge and sets the pool-return flag that Update acts on after the
			// idle time.
			_rttrHealth.sizeDelta = new Vector2(0f, _rttrHealth.rect.height);
		}

		_idleTimeElapsed = 0f;
		_reservedDestroy = true;

		ShowBar();
	}

	private void OnEvent(EvntInternalUpdateHealth e)
	{
		if (_rttrHealth == null) return;

		// Health over MaxHealth, clamped to 0..1, scales the stored full width: 30 of 120 with a
		// width of 200 gives 50.
		float ratio = Mathf.Clamp01((float)e.Health / (float)e.MaxHealth);
		float val = _healthGaugeMaxWidth * ratio;

		_rttrHealth.sizeDelta = new Vector2(val, _rttrHealth.rect.height);

		_idleTimeElapsed = 0f;

		ShowBar();
	}
}
