/*
 * Handles digital left/right steering. A press on the right half of this rect steers +1, and a
 * press on the left half steers -1. Up to two pointers are tracked: the newest press becomes
 * primary and the earlier one is kept as secondary, so releasing the newer finger goes back to the
 * older direction. While a primary pointer is held, UpdateControlState queues InProgress events on
 * a 0.05 s tick. Their ratio ramps with the time held, faster and from a higher start when the
 * vehicle has drift enabled. Start is sent on each change of direction, and End once no pointer
 * remains.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DigitalSteering : Steering, IPointerDownHandler, IPointerUpHandler
{
    #region Public Member Variables
    /// <summary>
    /// Only read by HideFullscreenButtons, which hides the Left and Right children when it is set.
    /// </summary>
    public bool FullscreenSteering = false;
    #endregion // Public Member Variables


    /// <summary>
    /// Hold _kNullPointerID when unused. OnEnable clears both, so the starting 0 is replaced before
    /// any input arrives.
    /// </summary>
    int _primaryPointerID = 0;
    int _secondaryPointerID = 0;

    int _direction = 0;
    int _secondaryDirection = 0;

    /// <summary>
    /// _updateTimer collects frame time toward the next tick. _timeElpased counts whole ticks since
    /// the current direction began, and feeds the ramp in CalculateSteerRatio.
    /// </summary>
    float _updateTimer = 0f;
    float _timeElpased = 0f;

    readonly float _kTick = 0.05f;
    /// <summary>
    /// Normal ramp: ratio = 0.15 + t / 0.1. The first tick (t = 0.05) gives 0.65, and the second (t
    /// = 0.1) gives 1.15, clamped to 1. Drift ramp: 0.5 + t / 0.2, which gives 0.75 and then 1.0.
    /// </summary>
    readonly float _timeToMaxDirection = 0.1f;
    readonly float _initialRatio = 0.15f;

    readonly float _timeToMaxDirectionForDrift = 0.2f;
    readonly float _initialRatioForDrift = 0.5f;

    readonly int _kNullPointerID = -9999;


    #region MonoBehaviour Function
    void OnEnable()
    {
        ClearVariables();
    }
    #endregion // MonoBehaviour Function 


    #region Interface Member
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!GameManager.Instance.IsPlaying)
        {
            return;
        }

        if (!IsAvailableSteering())
        {
            return;
        }

        // A press toward the direction already held is ignored, and so is its pointer id, so its
        // later release matches neither slot.
        var direction = CalculateTouchDirection(eventData.position, eventData.pressEventCamera);
        if (direction == _direction)
        {
            return;
        }

        _updateTimer = 0f;
        _timeElpased = 0f;

        // The held pointer is moved to the secondary slot. IsAvailableSteering has already turned
        // away the case where both slots are full.
        if (_primaryPointerID != _kNullPointerID)
        {
            _secondaryDirection = _direction;
            _secondaryPointerID = _primaryPointerID;
        }

        _primaryPointerID = eventData.pointerId;
        _direction = direction;

        // Elapsed time was just zeroed, so Start carries the initial ratio times the new
        // direction.
        SendSteeringEvent(EvntInputSteering.PhaseType.Start);
    }

    /// <summary>
    /// Releasing the primary pointer either promotes the secondary pointer, which keeps the ramp
    /// timers running and sends no new Start, or clears everything. ProcessPointerEndState then
    /// sends End only when no primary is left.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (_primaryPointerID == eventData.pointerId)
        {
            if (_secondaryPointerID != _kNullPointerID)
            {
                _primaryPointerID = _secondaryPointerID;
                _secondaryPointerID = _kNullPointerID;
                _direction = _secondaryDirection;
                _secondaryDirection = 0;
            }
            else
            {
                ClearVariables();
            }

            ProcessPointerEndState();
        }
        else if (_secondaryPointerID == eventData.pointerId)
        {
            _secondaryPointerID = _kNullPointerID;
            _secondaryDirection = 0;

            ProcessPointerEndState();
        }
    }
    #endregion // Interface Member 


    #region Steering Member
    /// <summary>
    /// Runs on a fixed tick and keeps the remainder. A frame of 0.07 s fires one tick and leaves
    /// 0.02, and at most one tick fires per frame.
    /// </summary>
    protected override void UpdateControlState()
    {
        if (_primaryPointerID == _kNullPointerID)
        {
            return;
        }

        _updateTimer += Time.deltaTime;

        if (_updateTimer < _kTick)
        {
            return;
        }

        _updateTimer -= _kTick;
        _timeElpased += _kTick;

        SendSteeringEvent(EvntInputSteering.PhaseType.InProgress);
    }
    #endregion // Steering Member


    /// <summary>
    /// Forwards the event as PointerEventData. Any other event type arrives as null.
    /// </summary>
    public void OnTutorialPointerDown(BaseEventData data)
    {
        OnPointerDown(data as PointerEventData);
    }

    public void OnTutorialPointerUp(BaseEventData data)
    {
        OnPointerUp(data as PointerEventData);
    }


    bool IsAvailableSteering()
    {
        if (_primaryPointerID != _kNullPointerID && _secondaryPointerID != _kNullPointerID)
        {
            return false;
        }

        return true;
    }

    void ProcessPointerEndState()
    {
        if (_primaryPointerID != _kNullPointerID)
        {
            return;
        }

        ClearVariables();
        SendSteeringEvent(EvntInputSteering.PhaseType.End);
    }

    /// <summary>
    /// Returns 0 when the point cannot be mapped. With nothing held, 0 equals _direction, so
    /// OnPointerDown ignores the press.
    /// </summary>
    int CalculateTouchDirection(Vector2 position, Camera camera)
    {
        if (_rttr == null)
        {
            return 0;
        }

        var local_position = Vector2.zero;
        var success = RectTransformUtility.ScreenPointToLocalPointInRectangle(_rttr, position, camera, out local_position);
        if (!success)
        {
            return 0;
        }

        // A point at exactly x = 0 counts as left.
        return local_position.x > 0f ? 1 : -1;
    }

    float CalculateSteerRatio()
    {
        var vehicle = GameManager.Instance.VehicleController;
        if (vehicle == null)
        {
            // With no vehicle, every event carries a ratio of 0.
            return 0f;
        }

        var initial_ratio = vehicle.EnableDrift ? _initialRatioForDrift : _initialRatio;
        var time_to_max = vehicle.EnableDrift ? _timeToMaxDirectionForDrift : _timeToMaxDirection;

        var steer_ratio = ((_timeElpased / time_to_max) + initial_ratio) * _direction;
        steer_ratio = Mathf.Clamp(steer_ratio, -1f, 1f);

        return steer_ratio;
    }

    void ClearVariables()
    {
        _primaryPointerID = _kNullPointerID;
        _secondaryPointerID = _kNullPointerID;

        _direction = 0;
        _secondaryDirection = 0;

        _updateTimer = 0f;
        _timeElpased = 0f;
    }

    void HideFullscreenButtons()
    {
        if (!FullscreenSteering)
        {
            return;
        }

        var left = _rttr.FindChild("Left");
        if (left != null)
        {
            left.gameObject.SetActive(false);
        }

        var right = _rttr.FindChild("Right");
        if (right != null)
        {
            right.gameObject.SetActive(false);
        }
    }

    void SendSteeringEvent(EvntInputSteering.PhaseType phase)
    {
        // When the event pool supplies nothing, this phase is dropped without notice.
        var e = EventManager.Instance.GetEvent<EvntInputSteering>();
        if (e == null)
        {
            return;
        }

        e.Phase = phase;
        e.SteerRatio = CalculateSteerRatio();

        EventManager.Instance.QueueEvent(e);
    }
}
