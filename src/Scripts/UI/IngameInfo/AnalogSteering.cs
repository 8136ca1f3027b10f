/*
 * Runs an on-screen analog steering wheel. While the wheel is hidden, UpdateControlState waits for
 * a touch that begins in the lower-left quadrant of the canvas, moves the whole control to that
 * point, shows it and queues a Start steering event. Each drag then slides the Controller knob
 * sideways within half the background width, turns the Steering image by up to 45 degrees and
 * queues an InProgress event with the ratio from -1 to 1. Releasing the pointer recenters the
 * knob, hides the images and queues End, which lets a new touch place the wheel again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AnalogSteering : Steering, IPointerEnterHandler, IPointerUpHandler, IDragHandler
{
    RectTransform _rttrController = null;
    RectTransform _rttrSteering = null;

    Image _steeringImage = null;
    Image _backgroundImage = null;

    /// <summary>
    /// Half the background width. The knob's x is clamped to plus or minus this value, and the
    /// steer ratio is x divided by it. For example, a width of 200 gives 100, so a knob at x = 50
    /// gives a ratio of 0.5 and an angle of -22.5.
    /// </summary>
    float _clampWidth = 0f;

    /// <summary>
    /// Carries drag movement from one OnDrag to the next, so small pointer moves add up until they
    /// reach at least one unit.
    /// </summary>
    float _accumulatedSteering = 0f;


    #region MonoBehaviour Function
    protected override void Awake()
    {
        base.Awake();

        _rttrController = _rttr.FindChild("Controller") as RectTransform;
        _rttrSteering = _rttr.FindChild("Steering") as RectTransform;

        _steeringImage = _rttrSteering.GetComponent<Image>();
        _backgroundImage = _rttr.FindChild("Background").GetComponent<Image>();

        // Measured once in Awake, so later changes to the background size do not change the travel
        // range.
        _clampWidth = _backgroundImage.rectTransform.rect.width * 0.5f;
    }

    protected override void Start()
    {
        base.Start();

        _accumulatedSteering = 0f;
    }

    /// <summary>
    /// Claiming drag and press for this object sends this pointer's OnDrag and OnPointerUp here,
    /// even when the pointer went down somewhere else. While no game is playing, the pointer is not
    /// claimed.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!GameManager.Instance.IsPlaying)
        {
            return;
        }

        eventData.pointerDrag = gameObject;
        eventData.pointerPress = gameObject;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        HideSteering();
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Only half of the horizontal pointer delta is used. A delta of 1.5 adds 0.75, which is
        // under the threshold, so it is kept for the next drag.
        _accumulatedSteering += eventData.delta.x * 0.5f;

        if (Mathf.Abs(_accumulatedSteering) < 1f)
        {
            return;
        }

        var anchored_position = _rttrController.anchoredPosition;
        // When the drag moves further from centre, the step is divided by a ratio that falls from
        // 1 at centre to 0.8 at the edge, so the step grows by up to 1.25 times. With clamp 100, x
        // = 50 and a step of 2, the ratio is 0.9 and the step becomes about 2.22.
        if (eventData.delta.x * anchored_position.x > 0f)
        {
            var ratio = 1f - (Mathf.Abs(anchored_position.x / _clampWidth) * 0.2f);
            _accumulatedSteering /= ratio;
        }

        anchored_position.x = Mathf.Clamp(anchored_position.x + _accumulatedSteering, -_clampWidth, _clampWidth);
        _rttrController.anchoredPosition = anchored_position;

        // Uses the clamped position, so the ratio and the angle match the knob that is shown. A
        // positive ratio gives a negative z angle, which turns the image clockwise.
        var steer_ratio = Mathf.Clamp(anchored_position.x / _clampWidth, -1f, 1f);
        var angle = -45f * steer_ratio;
        _rttrSteering.eulerAngles = new Vector3(0f, 0f, angle);

        // When the event pool returns nothing, the knob and the wheel still move, but no input
        // reaches listeners for this drag.
        var e = EventManager.Instance.GetEvent<EvntInputSteering>();
        if (e != null)
        {
            e.Phase = EvntInputSteering.PhaseType.InProgress;
            e.SteerRatio = steer_ratio;
            EventManager.Instance.QueueEvent(e);
        }

        // The whole accumulated amount has just been applied, so it starts again from zero.
        _accumulatedSteering = 0f;
    }
    #endregion // MonoBehaviour Function


    #region Steering Member
    /// <summary>
    /// Does nothing while the wheel is shown, so a second finger cannot move it in the middle of a
    /// steer.
    /// </summary>
    protected override void UpdateControlState()
    {
        if (_visible)
        {
            return;
        }

        var local_position = Vector2.zero;
        var screen_position = Vector2.zero;
        if (!IsTouchOverJoystickArea(ref local_position, ref screen_position))
        {
            return;
        }

        // The point is local to the canvas rect and is written as this control's anchored
        // position.
        _rttr.anchoredPosition = local_position;

        ShowSteering();
    }

    protected override void ShowSteering()
    {
        _rttrController.gameObject.SetActive(true);
        _steeringImage.enabled = true;
        _backgroundImage.enabled = true;

        _visible = true;

        var e = EventManager.Instance.GetEvent<EvntInputSteering>();
        if (e != null)
        {
            e.Phase = EvntInputSteering.PhaseType.Start;
            e.SteerRatio = 0f;
            EventManager.Instance.QueueEvent(e);
        }
    }

    protected override void HideSteering()
    {
        // The knob is recentered before it is hidden, so the next ShowSteering starts from a zero
        // ratio.
        _rttrController.anchoredPosition = Vector2.zero;
        _rttrController.gameObject.SetActive(false);
        _steeringImage.enabled = false;
        _backgroundImage.enabled = false;

        _visible = false;

        var e = EventManager.Instance.GetEvent<EvntInputSteering>();
        if (e != null)
        {
            e.Phase = EvntInputSteering.PhaseType.End;
            e.SteerRatio = 0f;
            EventManager.Instance.QueueEvent(e);
        }
    }
    #endregion // Steering Member


    /// <summary>
    /// Returns true when a touch that began this frame lies in the steering area, and stops at the
    /// first such touch. local_position then holds its canvas-local point.
    /// </summary>
    bool IsTouchOverJoystickArea(ref Vector2 local_position, ref Vector2 screen_position)
    {
        var isTouching = false;
        var hasActivatingFinger = false;

        screen_position = Vector2.zero;

        var touch_count = GetTouchCount();
        for (var index = 0; index < touch_count && !isTouching; index++)
        {
            if (Input.GetTouch(index).phase == TouchPhase.Began)
            {
                screen_position = Input.GetTouch(index).position;
                hasActivatingFinger = true;
            }

            if (hasActivatingFinger)
            {
                if (IsSteeringArea(screen_position, ref local_position))
                {
                    isTouching = true;
                }
            }
        }

        return isTouching;
    }

    /// <summary>
    /// The camera is null, which RectTransformUtility treats as a Screen Space Overlay canvas. Only
    /// points with both local coordinates negative count, meaning below and left of the canvas
    /// pivot.
    /// </summary>
    bool IsSteeringArea(Vector2 screen_position, ref Vector2 local_position)
    {
        var success = RectTransformUtility.ScreenPointToLocalPointInRectangle(_rttrCanvas, screen_position, null, out local_position);
        if (!success)
        {
            return false;
        }

        if (local_position.y < 0f && local_position.x < 0f)
        {
            return true;
        }

        return false;
    }

    int GetTouchCount() { return Input.touchCount; }
}
