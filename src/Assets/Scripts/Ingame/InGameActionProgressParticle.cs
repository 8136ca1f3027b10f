/*
 * Drives a pooled UI particle that appears at a world position projected into its parent's rect,
 * flies outward, pauses, then homes in on the action progress gauge for its category. OnUsed
 * resets the motion state, picks random speeds, places the particle and shows the matching face.
 * Update then advances it through the Spread, Freeze and Absorb phases each frame. On arrival it
 * queues a destroy event carrying its category and returns itself to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InGameActionProgressParticle : ObjectPoolEntry
{

    /// <summary>
    /// Added to the projected local point to get the start position.
    /// </summary>
    public Vector2 InitialOffset  = new Vector2(0f, 0f);
    public float SpreadDuration = 0.6f;
    public float SpreadStartMinSpeed = 50f;
    public float SpreadStartMaxSpeed = 300f;
    public float FreezeDuration = 0.4f;

    [HideInInspector]
    public Common.ActionCategory Category;
    [HideInInspector]
    public Sprite IconSprite;
    [HideInInspector]
    public Vector2 SpredDirection;
    [HideInInspector]
    public Vector3 SourceLocation;
    /// <summary>
    /// Compared against face grades 1 to 4; any other value hides every face.
    /// </summary>
    [HideInInspector]
    public int ReactionType;

    // 재사용 필드
    private RectTransform _rttr;
    /// <summary>
    /// Coordinate space for both the start position and the destination, captured in OnUsed.
    /// </summary>
    private RectTransform _rttrParent;
    private Animator _animator;

    // 하위 리소스
    private Image _imgIcon;

    private PhaseType _phase;

    private List<ReactionInfo> _reactions;
    private float _spreadSpeed;
    private float _acceleration;
    private float _deceleration;
    /// <summary>
    /// Reset to zero on every phase change, so each duration is measured from the start of its own
    /// phase.
    /// </summary>
    private float _timeElapsed;
    private float _spreadAcceleration;
    private Vector2 _destination;

    protected override void Awake()
    {
        base.Awake();
        _rttr = transform as RectTransform;
        _animator = GetComponent<Animator>();

        Transform tr = transform.FindChild("Icon");
        if (tr != null)
        {
            _imgIcon = tr.GetComponent<Image>();
        }

        InitializeReactions();
    }

    private void Update()
    {
        if (_rttr == null)
        {
            return;
        }

        _timeElapsed += Time.deltaTime;

        Vector2 position = _rttr.anchoredPosition;

        switch (_phase)
        {
            case PhaseType.Spread:
                {
                    // Speed grows linearly: starting at 100 with a spread acceleration of 200 per
                    // second gives about 220 units per second after a 0.6 second spread.
                    _acceleration += _spreadAcceleration * Time.deltaTime;

                    float spreadSpeed = _spreadSpeed + _acceleration;

                    Vector2 velocity = SpredDirection.normalized * (spreadSpeed * Time.deltaTime);
                    _rttr.anchoredPosition += velocity;

                    if (_timeElapsed > SpreadDuration)
                    {
                        _phase = PhaseType.Freeze;
                        _timeElapsed = 0f;
                        _acceleration = 0f;

                        // The destination is computed once here, so later gauge movement is not
                        // followed.
                        RectTransform gauge = UIManager.Instance.GetActionProgressGauge(Category);
                        _destination = MathUtility.ConvertAnchoredPosition(gauge, _rttrParent);
                    }
                }
                break;
            case PhaseType.Freeze:
                {
                    if (_timeElapsed > FreezeDuration)
                    {
                        _phase = PhaseType.Absorb;
                        _timeElapsed = 0f;
                        _acceleration = 0f;

                        if (_animator != null)
                        {
                            _animator.SetTrigger("Absorb");
                        }
                    }
                }
                break;
            case PhaseType.Absorb:
                {

                    // The pull toward the gauge grows by 600 per second each second, while the
                    // outward drift starts at 200 and falls by 100 per second, reaching zero after
                    // 2 seconds; after 1 second the pull is 600 and the drift is 100.
                    float acceleration = 600f;
                    _acceleration += acceleration * Time.deltaTime;

                    float deceleration = 100f;
                    _deceleration += deceleration * Time.deltaTime;

                    // Both steps use the position read before this frame's move.
                    float absorb = (0f + _acceleration) * Time.deltaTime;
                    float spread = Mathf.Max(0f, 200f - _deceleration) * Time.deltaTime;

                    Vector2 spreadVelocity = SpredDirection.normalized * spread;
                    Vector2 absorbVelocity = (_destination - position).normalized * absorb;

                    float distance = (_destination - position).magnitude;
                    // Clamping to the remaining distance stops a single frame from overshooting
                    // the destination.
                    Vector2 velocity = Vector2.ClampMagnitude(spreadVelocity + absorbVelocity, distance);

                    _rttr.anchoredPosition += velocity;

                    // A squared distance under 5 means within about 2.24 units.
                    if ((_rttr.anchoredPosition - _destination).sqrMagnitude < 5f)
                    {
                        SendDestroyEvent();
                        
                        // The event is queued before the object goes back to the pool.
                        ObjectPoolManager.Instance.ReturnGameObject(gameObject);
                    }
                }
                break;
        }
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);


        // Pooled instances keep values from their previous use, so all phase state is reset here.
        _phase = PhaseType.Spread;

        _acceleration = 0f;
        _deceleration = 0f;
        _timeElapsed = 0f;
        _spreadSpeed = Random.Range(SpreadStartMinSpeed, SpreadStartMaxSpeed);
        _spreadAcceleration = Random.Range(100f, 300f);

        if (_rttr != null)
        {
            // Read after base.OnUsed(parent), so it is whatever parent the transform has at that
            // point.
            _rttrParent = _rttr.parent as RectTransform;
            // Assigning a Vector2 sets local z to zero.
            _rttr.localPosition = CalculateInitialPosition();
        }

        if (_animator != null)
        {
            _animator.Play("Spread", 0, 0f);
        }

        if (_imgIcon != null)
        {
            _imgIcon.sprite = IconSprite;
        }

        UpdateReaction();
    }

    /// <summary>
    /// Projects SourceLocation to the screen with Camera.main, then into the parent's local space
    /// with a null camera. Returns zero if there is no parent or the conversion fails.
    /// </summary>
    private Vector2 CalculateInitialPosition()
    {
        if (_rttrParent == null)
        {
            return Vector2.zero;
        }

        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, SourceLocation);

        Vector2 localPoint = Vector2.zero;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_rttrParent, screenPoint, null, out localPoint))
        {
            return Vector2.zero;
        }

        return localPoint + InitialOffset;
    }

    /// <summary>
    /// Collects up to four face children by path, skipping any that are missing, so the list can be
    /// shorter.
    /// </summary>
    private void InitializeReactions()
    {
        _reactions = new List<ReactionInfo>();

        Transform tr = transform.FindChild("Face/1");
        if (tr != null)
        {
            _reactions.Add(new ReactionInfo(1, tr.gameObject));
        }

        tr = transform.FindChild("Face/2");
        if (tr != null)
        {
            _reactions.Add(new ReactionInfo(2, tr.gameObject));
        }

        tr = transform.FindChild("Face/3");
        if (tr != null)
        {
            _reactions.Add(new ReactionInfo(3, tr.gameObject));
        }

        tr = transform.FindChild("Face/4");
        if (tr != null)
        {
            _reactions.Add(new ReactionInfo(4, tr.gameObject));
        }
    }

    private void UpdateReaction()
    {
        if(_reactions == null)
        {
            return;
        }

        for (int i = 0; i < _reactions.Count; ++i)
        {
            ReactionInfo info = _reactions[i];
            if( info.Reaction != null)
            {
                // At most one face stays active, the one whose grade equals ReactionType.
                info.Reaction.SetActive(ReactionType == info.Grade);
            }
        }
    }

    private void SendDestroyEvent()
    {
        // With no event instance nothing is queued, but the caller still returns the particle to
        // the pool.
        EvntGameAPParticleDestory e = EventManager.Instance.GetEvent<EvntGameAPParticleDestory>();
        if(e == null)
        {
            return;
        }

        e.Category = Category;

        EventManager.Instance.QueueEvent(e);
    }

    private struct ReactionInfo
    {
        public int Grade;
        public GameObject Reaction;

        public ReactionInfo(int grade, GameObject reaction)
        {
            Grade = grade;
            Reaction = reaction;
        }
    }

    /// <summary>
    /// Phases only move forward; OnUsed is the only way back to Spread.
    /// </summary>
    private enum PhaseType
    {
        Spread,
        Freeze,
        Absorb,
    }
}
