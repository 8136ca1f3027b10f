/*
 * Shows a pooled aim indicator for one Owner, driven by EvntHCSniperAimInformation events. A Start
 * phase sets the aim point and duration and shows the indicator, InProgress moves the aim point,
 * and Cancel hides it. While active, Update fills the dot over the duration and hides it when time
 * runs out. LateUpdate projects the aim point onto the main canvas every frame. OnUsed registers
 * the listener and OnReturnToObjectPool removes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SniperRedDotController : ObjectPoolEntry
{
    [HideInInspector]
    public GameObject Owner;

    RectTransform _rttr = null;
    Image _dot = null;
    Image _border = null;
    Vector3 _aimingLocation = Vector3.zero;
    float _duration = 0f;
    bool _activated = false;
    float _timeElapsed = 0f;

    protected override void Awake()
    {
        base.Awake();

        _rttr = _transform as RectTransform;

        var dot = _transform.FindChild("Red Dot");
        if (dot != null)
            _dot = dot.GetComponent<Image>();
        var border = _transform.FindChild("Border");
        if (border != null)
            _border = border.GetComponent<Image>();
    }
    
    void Update()
    {
        if (_activated == false)
            return;

        _timeElapsed += Time.deltaTime;

        // The fill tracks elapsed time over duration, so 0.5 s into a 2 s aim gives 0.25. A zero
        // duration makes the ratio infinite, which Clamp01 turns into a full fill, and the dot
        // then hides on that frame.
        var ratio = Mathf.Clamp01(_timeElapsed / _duration);
        _dot.fillAmount = ratio;

        // 지속시간이 다 됐으면 숨긴다.
        if (_timeElapsed > _duration)
        {
            Hide();
        }
    }

    void LateUpdate()
    {
        // Runs whether or not the indicator is active, always following the latest aim point.
        var scenePosition = RectTransformUtility.WorldToScreenPoint(Camera.main, _aimingLocation);
        var localizedPosition = Vector2.zero;
        var canvas = UIManager.Instance.RttrCanvas;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, scenePosition, null, out localizedPosition) == false)
            return;

        _rttr.localPosition = localizedPosition;
    }
    
    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // Each use starts hidden with an empty fill and waits for a Start phase.
        _timeElapsed = 0f;
        _dot.fillAmount = 0f;
        Hide();

        EventManager.Instance.AddListener<EvntHCSniperAimInformation>(OnEvent);
    }

    public override void OnReturnToObjectPool()
    {
        EventManager.Instance.RemoveListener<EvntHCSniperAimInformation>(OnEvent);
    }

    void Show()
    {
        if (_dot != null)
        {
            _dot.enabled = true;
            _dot.fillAmount = 0f;
        }

        if (_border != null)
            _border.enabled = true;

        _timeElapsed = 0f;
        _activated = true;
    }

    void Hide()
    {
        if (_dot != null)
            _dot.enabled = false;
        if (_border != null)
            _border.enabled = false;

        _activated = false;
    }

    void OnEvent(EvntHCSniperAimInformation e)
    {
        // Only aim events from this indicator's Owner are handled.
        if (e.Owner == null || !e.Owner.Equals(Owner))
            return;

        switch (e.Phase)
        {
            // Start restarts the timer and fill through Show. InProgress only moves the aim point
            // and leaves the timer running. Cancel hides the indicator without waiting for the
            // duration.
            case EvntHCSniperAimInformation.PhaseType.Start:
                {
                    _aimingLocation = e.AimingLocation;
                    _duration = e.Duration;
                    Show();
                }
                break;
            case EvntHCSniperAimInformation.PhaseType.InProgress:
                {
                    _aimingLocation = e.AimingLocation;
                }
                break;
            case EvntHCSniperAimInformation.PhaseType.Cancel:
                {
                    Hide();
                }
                break;
        }
    }
}
