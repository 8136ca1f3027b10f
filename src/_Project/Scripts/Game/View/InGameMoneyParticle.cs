using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base InGame Money Particle Class
/// </summary>
public class InGameMoneyParticle : ObjectPoolEntry
{
    #region Member Variables

    /// <summary>
    /// The serialized property of money category, the type of this object.
    /// </summary>
    [HideInInspector]
    public Common.MoneyType Category;

    /// <summary>
    /// The serialized property of money source type, the origin where the particle came from.
    /// </summary>
    [HideInInspector]
    public Common.MoneySourceType SourceType;

    /// <summary>
    /// The serialized property of flag, which determines if it is 3d or 2d mode.
    /// </summary>
    [HideInInspector]
    public bool Mode3D;

    /// <summary>
    /// The serialized property of reward, which determines how much money it should give.
    /// </summary>
    [HideInInspector]
    public int Reward;

    /// <summary>
    /// The serialized property of grade, which determines its look.
    /// </summary>
    [HideInInspector]
    public int Grade;

    /// <summary>
    /// The serialized property of spread direction.
    /// </summary>
    [HideInInspector]
    public Vector2 SpredDirection;

    /// <summary>
    /// The serialized property of source location in 3D.
    /// </summary>
    [HideInInspector]
    public Vector3 SourceLocation3D;

    /// <summary>
    /// The serialized property of source location in 2D.
    /// </summary>
    [HideInInspector]
    public Vector3 SourceLocation2D;

    /// <summary>
    /// The property of particle phase.
    /// </summary>
    private enum PhaseType
    {
        /// <summary>
        /// Spread phase.
        /// </summary>
        Spread,

        /// <summary>
        /// Absorb phase.
        /// </summary>
        Absorb,
    }

    #endregion

    #region In game money particle's properties

    /// <summary>
    /// A reference to the rect transform of this particle object.
    /// </summary>
    private RectTransform _rttr;

    /// <summary>
    /// A reference to the parent of the rect transform of this particle object.
    /// </summary>
    private RectTransform _rttrParent;

    /// <summary>
    /// A reference to the image of this particle object.
    /// </summary>
    private Image _imgIcon;

    /// <summary>
    /// A reference to the current phase of the game money paritcle.
    /// </summary>
    private PhaseType _phase;

    /// <summary>
    /// A flag to determine its acceleration.
    /// </summary>
    private float _acceleration;

    /// <summary>
    /// A flag to determine its deceleration.
    /// </summary>
    private float _deceleration;

    /// <summary>
    /// A flag to determine its spread speed.
    /// </summary>
    private float _spreadSpeed;

    /// <summary>
    /// A flag to determine its spread acceleration.
    /// </summary>
    private float _spreadAcceleration;

    /// <summary>
    /// A flag to determine how much time passed since its spawn.
    /// </summary>
    private float _timeElapsed;

    /// <summary>
    /// A flag to determine the destination of the particle.
    /// </summary>
    private Vector2 _destination;

    /// <summary>
    /// The const value of the initial position offset.
    /// </summary>
    private readonly Vector2 _kInitialOffset = new Vector2(0.0f, 0.0f);

    /// <summary>
    /// The const value of duration for the spread phase.
    /// </summary>
    private readonly float _kSpreadDuration = 0.25f;

    /// <summary>
    /// The const value of minimal speed of the spread phase.
    /// </summary>
    private readonly float _kSpreadStartMinSpeed = 50.0f;

    /// <summary>
    /// The const value of maximal speed of the spread phase.
    /// </summary>
    private readonly float _kSpreadStartMaxSpeed = 100.0f;

    #endregion

    #region Behaviour overriding methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _rttr = transform as RectTransform;

        Transform icon = transform.FindChild("Icon");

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
        if (_rttr == null)
        {
            return;
        }

        _timeElapsed += Time.deltaTime;

        // Captured before this frame's move; only the absorb phase reads it, to aim at and measure
        // the distance to the destination.
        Vector2 currentPosition = _rttr.anchoredPosition;

        switch (_phase)
        {
            case PhaseType.Spread:
                {
                    // NOTE: The distance between the spawn point and the initial position is too far.
                    //       So the first spread phase is needed to spread.

                    _acceleration += _spreadAcceleration * Time.deltaTime;

                    // Speed is the random base of 50–100 plus acceleration growing at 600–1200 per
                    // second squared. For example, base 75 and rate 900 reach about 75 + 225 = 300
                    // after 0.25 s.
                    float speed = _spreadSpeed + _acceleration;

                    Vector2 distance = SpredDirection.normalized * (speed * Time.deltaTime);

                    _rttr.anchoredPosition += distance;

                    // The switch happens on the first frame past 0.25 s, so the spread lasts
                    // slightly longer, by up to one frame.
                    if (_timeElapsed > _kSpreadDuration)
                    {
                        _phase = PhaseType.Absorb;
                        // Timer and acceleration restart so the absorb phase builds its own track
                        // speed from zero.
                        _timeElapsed = 0.0f;
                        _acceleration = 0.0f;

                        RectTransform destination = null;

                        switch (Category)
                        {
                            case Common.MoneyType.Star:
                                {
                                    destination = UIManager.Instance.StarPanel;
                                    break;
                                }
                            case Common.MoneyType.Like:
                                {
                                    destination = UIManager.Instance.LikePanel;
                                    break;
                                }
                        }

                        if (destination != null)
                        {
                            // The destination is computed once, at the phase switch, in the
                            // parent's anchored space. It does not follow the panel if the panel
                            // moves later.
                            _destination = MathUtility.ConvertAnchoredPosition(destination, _rttrParent);
                        }
                    }

                    break;
                }

            case PhaseType.Absorb:
                {
                    // NOTE: The second phase directly goes to the pannel by calculating vector.
                    //       So it needs to has acceleration and deceleration based on spread phase result.

                    _acceleration += 800.0f * Time.deltaTime;

                    _deceleration += 80.0f * Time.deltaTime;

                    float trackSpeed = _acceleration;
                    // Drift along the spread direction starts at 200 and fades by 80 per second,
                    // reaching zero after 2.5 s. This makes the path curve instead of going
                    // straight.
                    float spreadSpeed = Mathf.Max(0.0f, 200.0f - _deceleration);

                    float trackMagnitude = (trackSpeed + 0.0f) * Time.deltaTime;
                    float spreadMagnitude = (spreadSpeed + 0.0f) * Time.deltaTime;

                    Vector2 spread = SpredDirection.normalized * spreadMagnitude;
                    Vector2 track = (_destination - currentPosition).normalized * trackMagnitude;

                    float remainLength = (_destination - currentPosition).magnitude;

                    // Clamping to the remaining distance means a fast frame lands on the
                    // destination instead of overshooting it.
                    Vector2 result = Vector2.ClampMagnitude(spread + track, remainLength);

                    _rttr.anchoredPosition += result;

                    // The squared distance is below 5, so the particle is within about 2.24 units.
                    if ((_rttr.anchoredPosition - _destination).sqrMagnitude < 5.0f)
                    {
                        // NOTE: Broadcast a money obtain event to money manager
                        //       when this particle touches the top panel and destory.
                        //       The accumulation will be handled in OnEvent function within MoneyManager class.

                        SendObtainEvent();
                        // The event is queued first, while Category, SourceType and Reward still
                        // describe this use of the pooled object.
                        ObjectPoolManager.Instance.ReturnGameObject(gameObject);
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// What should we do when this particle is used.
    /// </summary>
    /// <param name="parent"> Parent to add. </param>
    public override void OnUsed(Transform parent)
    {
        // Every field below is reset because pooled instances keep the values left by their
        // previous flight.
        base.OnUsed(parent);

        // Basic initialization.

        // NOTE: Reset to spread phase since it comes from the Object Pool.

        _phase = PhaseType.Spread;
        _acceleration = 0.0f;
        _deceleration = 0.0f;
        _timeElapsed = 0.0f;
        // Each particle gets its own speed and acceleration, so a burst fans out at different
        // rates.
        _spreadSpeed = UnityEngine.Random.Range(_kSpreadStartMinSpeed, _kSpreadStartMaxSpeed);
        _spreadAcceleration = UnityEngine.Random.Range(600.0f, 1200.0f);

        if (_rttr != null)
        {
            // This is read after base.OnUsed(parent). Both the 3D start point and the absorb
            // destination are expressed in this parent's space.
            _rttrParent = _rttr.parent as RectTransform;

            if (Mode3D)
            {
                // The Vector2 result is widened to a Vector3 with z = 0.
                _rttr.localPosition = CalculateInitialPosition();
            }
            else
            {
                // Only x and y of SourceLocation2D are used, since anchoredPosition is
                // two-dimensional.
                _rttr.anchoredPosition = SourceLocation2D;
            }
        }

        // NOTE: Set the default look of money particle.

        if (_imgIcon != null)
        {
            switch (Category)
            {
                case Common.MoneyType.Star:
                    {
                        _imgIcon.sprite = ResourceManager.Instance.GetStarParticle(Grade);
                        break;
                    }

                case Common.MoneyType.Like:
                    {
                        _imgIcon.sprite = ResourceManager.Instance.GetLikeParticle(Grade);
                        break;
                    }
            }

            // Runs after the sprite is chosen, so the size matches the sprite for this Grade.
            _imgIcon.SetNativeSize();
        }
    }

    /// <summary>
    /// Calculates the initial position by converting the world position to the ui position.
    /// </summary>
    /// <returns>The initial position.</returns>
    private Vector2 CalculateInitialPosition()
    {
        if (_rttrParent == null)
        {
            return Vector2.zero;
        }

        // NOTE: The camera which renders for 3D object.

        Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, SourceLocation3D);

        Vector2 localPosition = Vector2.zero;

        // A null camera is the form RectTransformUtility expects for a Screen Space Overlay
        // canvas. If the point cannot be mapped, the particle starts at zero.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rttrParent, screenPosition, null, out localPosition) == false)
        {
            return Vector2.zero;
        }

        return localPosition + _kInitialOffset;
    }

    #endregion

    #region Send In Game Money Particle's event methods

    /// <summary>
    /// Sends the obtain event.
    /// </summary>
    private void SendObtainEvent()
    {
        // If no event object is available, nothing is sent, and the particle is still returned to
        // the pool by the caller.
        EvntGameObtainMoneyParticle evnt = EventManager.Instance.GetEvent<EvntGameObtainMoneyParticle>();

        if (evnt == null)
        {
            return;
        }

        evnt.Type = Category;
        evnt.SourceType = SourceType;
        evnt.Amount = Reward;

        EventManager.Instance.QueueEvent(evnt);
    }

    #endregion
}
