/*
 * Controls a pooled reward particle on the UI canvas. OnUsed places it at the screen projection of
 * SourceLocation3D inside its parent rect and picks a random direction, start speed and
 * acceleration. It reads Grade and SourceLocation3D, so both must be set first. Update pushes the
 * particle outward for 0.25 s (Spread). It then pulls the particle toward the viewer panel's
 * position, converted into parent space (Absorb). On arrival the particle queues an
 * EvntGameObtainViewerParticle carrying Reward and returns itself to the pool.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameViewerParticle : ObjectPoolEntry
{
    [HideInInspector]
    public int Reward = 0;
    [HideInInspector]
    public int Grade = 0;
    [HideInInspector]
    public Vector3 SourceLocation3D;

    enum PhaseType { Spread, Absorb }
    PhaseType _phase = PhaseType.Spread;

    RectTransform _rttr = null;
    RectTransform _rttrParent = null;

    Image _imgIcon = null;

    /// <summary>
    /// A random point inside the unit circle, normalized wherever it is used.
    /// </summary>
    Vector2 _spredDirection = Vector2.zero;
    float _spreadAcceleration;

    float _spreadSpeed = 0f;
    float _acceleration = 0f;
    float _deceleration = 0f;
    float _timeElapsed = 0f;

    readonly Vector2 _kInitialOffset = new Vector2(0f, 0f);
    /// <summary>
    /// Spread lasts 0.25 s. The start speed is drawn from 50–100, and OnUsed adds 600–1200 per
    /// second, each second.
    /// </summary>
    readonly float _kSpreadDuration = 0.25f;
    readonly float _kSpreadStartMinSpeed = 50f;
    readonly float _kSpreadStartMaxSpeed = 100f;

    Vector2 _destination = Vector2.zero;


    protected override void Awake()
    {
        base.Awake();

        _rttr = transform as RectTransform;
        var icon = transform.FindChild("Icon");
        if (icon != null)
        {
            _imgIcon = icon.GetComponent<Image>();
        }
    }

    void Update()
    {
        if (_rttr == null)
        {
            return;
        }

        _timeElapsed += Time.deltaTime;

        var anchoredPosition = _rttr.anchoredPosition;
        switch (_phase)
        {
            case PhaseType.Spread:
                _acceleration += _spreadAcceleration * Time.deltaTime;
                var speed = _spreadSpeed + _acceleration;
                var amount = _spredDirection.normalized * (speed * Time.deltaTime);
                _rttr.anchoredPosition += amount;

                // The destination is worked out once, when Absorb begins, so later movement of the
                // panel is not followed.
                if (_timeElapsed > _kSpreadDuration)
                {
                    _phase = PhaseType.Absorb;
                    _timeElapsed = 0f;
                    _acceleration = 0f;

                    var panel = UIManager.Instance.ViewerPanel;
                    _destination = MathUtility.ConvertAnchoredPosition(panel, _rttrParent);
                }
                break;

            case PhaseType.Absorb:
                // In Absorb, the pull toward the destination gains 800 per second, each second.
                // The outward drift along the spread direction starts at 200 per second, drops by
                // 80 per second each second and reaches zero after 2.5 s.
                _acceleration += 800f * Time.deltaTime;
                _deceleration += 80f * Time.deltaTime;

                var default_speed = 0f;
                var acceleration = (default_speed + _acceleration) * Time.deltaTime;
                var initial_deceleration = 200f;
                var deceleration = Mathf.Max(0f, initial_deceleration - _deceleration) * Time.deltaTime;

                var s = _spredDirection.normalized * deceleration;
                var a = (_destination - anchoredPosition).normalized * acceleration;
                var gap = (_destination - anchoredPosition).magnitude;
                // The combined step is never longer than the remaining distance, so a frame cannot
                // carry the particle past the destination's range.
                var m = Vector2.ClampMagnitude(s + a, gap);

                _rttr.anchoredPosition += m;

                // A squared distance under 5 means within about 2.24 units.
                if ((_rttr.anchoredPosition - _destination).sqrMagnitude < 5f)
                {
                    SendObtainEvent();
                    ObjectPoolManager.Instance.ReturnGameObject(gameObject);
                }
                break;
        }
    }


    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        _phase = PhaseType.Spread;
        _spredDirection = Random.insideUnitCircle;
        _acceleration = 0f;
        _deceleration = 0f;
        _timeElapsed = 0f;

        _spreadSpeed = Random.Range(_kSpreadStartMinSpeed, _kSpreadStartMaxSpeed);
        _spreadAcceleration = Random.Range(600f, 1200f);

        if (_rttr != null)
        {
            _rttrParent = _rttr.parent as RectTransform;
            _rttr.localPosition = CalculateInitialPosition();
        }

        if (_imgIcon != null)
        {
            // Grade 1 maps to sprite index 0.
            _imgIcon.sprite = ResourceManager.Instance.GetViewerParticle(Grade - 1);
            _imgIcon.SetNativeSize();
        }
    }

    Vector2 CalculateInitialPosition()
    {
        if (_rttrParent == null)
        {
            return Vector2.zero;
        }

        // Projects through Camera.main and then maps into the parent with a null camera, as for an
        // overlay canvas. If the mapping fails, the particle starts at the parent's origin.
        var screen_position = RectTransformUtility.WorldToScreenPoint(Camera.main, SourceLocation3D);
        var localPosition = Vector2.zero;
        var success = RectTransformUtility.ScreenPointToLocalPointInRectangle(_rttrParent, screen_position, null, out localPosition);
        if (!success)
        {
            return Vector2.zero;
        }

        return localPosition + _kInitialOffset;
    }

    void SendObtainEvent()
    {
        var e = EventManager.Instance.GetEvent<EvntGameObtainViewerParticle>();
        if (e == null)
        {
            return;
        }

        // Reward is read only here, on arrival, so it may be set at any time before then.
        e.Amount = Reward;

        EventManager.Instance.QueueEvent(e);
    }
}
