using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base In-Game Navigation Entry Class.
/// </summary>
public class InGameNavigationEntry : ObjectPoolEntry
{
    #region Member Variables

    /// <summary>
    /// The serialized property of target ID.
    /// </summary>
    [HideInInspector]
    public int TargetID;

    /// <summary>
    /// The serialized property of navigation indicator type.
    /// </summary>
    [HideInInspector]
    public Common.OffScreenIndicatorType Type;

    /// <summary>
    /// The serialized property of target position.
    /// </summary>
    [HideInInspector]
    public Vector3 TargetPosition;

    /// <summary>
    /// Indicates what should we do when this is destroyed.
    /// </summary>
    public Action OnDestroyCallback;
    
    #endregion

    #region InGameNavigationEntry's properties

    /// <summary>
    /// The indicator.
    /// </summary>
    private GameObject _indicator;

    /// <summary>
    /// The RectTransform.
    /// </summary>
    private RectTransform _rttr;

    /// <summary>
    /// The RectTransform of Indicator.
    /// </summary>
    private RectTransform _rttrIndicator;

    /// <summary>
    /// The indicator image.
    /// </summary>
    private Image _imgIcon;

    /// <summary>
    /// The main camera.
    /// </summary>
    private Camera _camera;

    /// <summary>
    /// Offset for spawning consideration.
    /// </summary>
    private readonly Vector2 _kOffset = new Vector2(30.0f, 30.0f);

    /// <summary>
    /// Half of the screen.
    /// </summary>
    private readonly Vector2 _kHalfScreen = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

    #endregion

    #region Monobehavior overriding methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _rttr = transform as RectTransform;

        // Initializes components.

        Transform indicator = transform.FindChild("Indicator");

        if (indicator != null)
        {
            _indicator = indicator.gameObject;
            _rttrIndicator = indicator as RectTransform;
        }

        Transform icon = transform.FindChild("Indicator/Icon");

        if (icon != null)
        {
            _imgIcon = icon.GetComponent<Image>();
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        PositionArrow();
    }

    #endregion

    #region Indicator overriding methods

    /// <summary>
    /// What should we do when this entry is used.
    /// </summary>
    /// <param name="parent"> Parent to add. </param>
    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // The camera is cached once per use. PositionArrow does nothing while it is null.
        _camera = Camera.main;

        // Attaches an event listener for the object provider.

        switch (Type)
        {
            case Common.OffScreenIndicatorType.Like:
                {
                    // Both indicator types listen to the same event. Other types never subscribe,
                    // so they are never returned by a matching pickup.
                    EventManager.Instance.AddListener<EvntGameGetMapItem>(OnEvent);

                    break;
                }

            case Common.OffScreenIndicatorType.Star:
                {
                    EventManager.Instance.AddListener<EvntGameGetMapItem>(OnEvent);

                    break;
                }
        }
    }

    /// <summary>
    /// What should we do when this entry returns to the object pool.
    /// </summary>
    public override void OnReturnToObjectPool()
    {
        base.OnReturnToObjectPool();

        // Detaches an event listener for the object provider.

        switch (Type)
        {
            case Common.OffScreenIndicatorType.Like:
            case Common.OffScreenIndicatorType.Star:

                // This mirrors the subscription in OnUsed, so a pooled entry never stays
                // subscribed between uses.
                EventManager.Instance.RemoveListener<EvntGameGetMapItem>(OnEvent);

                break;
        }

        // Calls the callback if exists.

        if (OnDestroyCallback != null)
        {
            OnDestroyCallback();
            // Cleared after running, so the callback fires at most once per use.
            OnDestroyCallback = null;
        }
    }

    #endregion

    #region In-Game Navigation's methods

    /// <summary>
    /// Positions the arrow at the edge of the screen.
    /// </summary>
    private void PositionArrow()
    {
        if (_rttr == null)
        {
            return;
        }

        if (_camera == null)
        {
            return;
        }

        Vector3 screenPosition = _camera.WorldToScreenPoint(TargetPosition);

        RotateIndicator(screenPosition);

        Vector2 position = new Vector2(screenPosition.x, screenPosition.y);

        // Coordinates are shifted so the origin is the screen centre. This lets the edge
        // projection treat the centre as the pivot.
        position -= _kHalfScreen;

        // The indicator is shown only while the target is off screen.
        if (IsOnScreen(position))
        {
            if (_indicator != null)
            {
                _indicator.SetActive(false);
            }

            return;
        }

        if (_indicator != null)
        {
            _indicator.SetActive(true);
        }

        float gradient = position.y / position.x;

        if (position.x > 0)
        {
            // The point is projected along the line from the centre onto the left or right edge.
            // For example, with a half screen of (960, 540), a centred point (1920, 270) has
            // gradient 0.140625 and lands at (960, 135).
            position = new Vector2(_kHalfScreen.x, gradient * _kHalfScreen.x);
        }
        else
        {
            position = new Vector2(-_kHalfScreen.x, gradient * -_kHalfScreen.x);
        }

        if (position.y > _kHalfScreen.y)
        {
            // If the side-edge hit is beyond the top or bottom, the top or bottom edge is used
            // instead. For example, a centred point (200, 1080) with gradient 5.4 gives (960,
            // 5184), which is then moved to (100, 540).
            position = new Vector2(_kHalfScreen.y / gradient, _kHalfScreen.y);
        }
        else
        {
            if (position.y < -_kHalfScreen.y)
            {
                position = new Vector2(-_kHalfScreen.y / gradient, -_kHalfScreen.y);
            }
        }

        // The arrow is pulled 30 units inward on each axis so it stays fully visible at the edge.
        ClampToOffset(ref position);

        // Converts back from centre-based coordinates. For example, (930, 105) becomes (1890, 645)
        // on a 1920×1080 screen.
        _rttr.anchoredPosition = position + _kHalfScreen;
    }

    /// <summary>
    /// Rotates the indicator.
    /// </summary>
    /// <param name="position"> Target Position. </param>
    private void RotateIndicator(Vector3 position)
    {
        if (_transform == null)
        {
            return;
        }

        Vector3 dir = (position - _transform.position).normalized;
        // This is the angle of the direction to the target's screen point, in degrees from the +x
        // axis, plus a 90° offset.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg + 90.0f;

        if (_rttrIndicator != null)
        {
            _rttrIndicator.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
        }
    }

    /// <summary>
    /// Determines whether the position in on screen.
    /// </summary>
    /// <returns><c>true</c>, if position in on screen, <c>false</c> otherwise.</returns>
    /// <param name="position"> Indicator position. </param>
    private bool IsOnScreen(Vector2 position)
    {
        // The bounds are inclusive, so a point exactly on an edge counts as on screen.
        if (position.x < -_kHalfScreen.x ||
            position.x > _kHalfScreen.x)
        {
            return false;
        }

        if (position.y < -_kHalfScreen.y ||
            position.y > _kHalfScreen.y)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Clamps the position within offset.
    /// </summary>
    /// <param name="position"> Indicator position. </param>
    private void ClampToOffset(ref Vector2 position)
    {
        // Zero counts as negative here, so a point at x = 0 or y = 0 is pushed in the positive
        // direction.
        if (position.x > 0)
        {
            position.x -= _kOffset.x;
        }
        else
        {
            position.x += _kOffset.x;
        }

        if (position.y > 0)
        {
            position.y -= _kOffset.y;
        }
        else
        {
            position.y += _kOffset.y;
        }
    }

    #endregion

    #region Receive In-Game Navigation Entry's event methods

    /// <summary>
    /// Raises the event event.
    /// </summary>
    /// <param name="e">The e.</param>
    private void OnEvent(EvntGameGetMapItem e)
    {
        // NOTE: Compares the identifier of event with the identifier of Object Pool Entry of Indicator.

        if (e.Identifier == TargetID)
        {
            // Every entry receives every pickup. Only the entry whose TargetID matches returns
            // itself to the pool.
            ObjectPoolManager.Instance.ReturnGameObject(gameObject);
        }
    }

    #endregion
}
