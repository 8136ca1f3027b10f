/*
 * Pooled floating damage number that pops up, flies sideways along a ballistic arc, faces the game
 * camera and fades out. OnUsed captures the start position, picks a randomized flight direction
 * and a display time from the public fields, which must be set before OnUsed, styles the text by
 * damage type and starts the scale-up. Each frame moves the text, turns it to the camera, switches
 * to the fade-out once the display time passes, and returns it to the pool when it drops below
 * world height zero.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using TMPro;

public class DamageText : ObjectPoolEntry
{
    #region attribute
    [HideInInspector]
    public Common.HealthType DamageType;

    [HideInInspector]
    public int Damage;

    /// <summary>
    /// Only its direction matters; it is normalized before the random yaw is applied.
    /// </summary>
    [HideInInspector]
    public Vector3 Direction;

    // 수평 이동 속도
    [HideInInspector]
    public float HorizontalSpeed;

    // 수직 상승 속도
    [HideInInspector]
    public float VerticalSpeed;

    TextMeshPro _text;

    /// <summary>
    /// Seconds since OnUsed; drives both the vertical arc and the fade-out check.
    /// </summary>
    float _timeElapsed;
    float _currentScale;

    /// <summary>
    /// Set when the fade-out starts, so it starts once per use.
    /// </summary>
    bool _down;

    /// <summary>
    /// Height is rebuilt from this start height each frame, while sideways movement accumulates on
    /// the current position.
    /// </summary>
    Vector3 _initialPosition;
    Vector3 _flyingDirection;

    // 표시 시간
    float _displayDuration;

    // 중력
    readonly float _kGravity = 20f;

    /// <summary>
    /// The flight direction is turned by a random yaw in this range, up to 55 degrees either side.
    /// </summary>
    readonly float _kMinRandomAngle = -55f;
    readonly float _kMaxRandomAngle = 55f;
    #endregion

    #region method
    protected override void Awake()
    {
        base.Awake();

        _text = GetComponentInChildren<TextMeshPro>();
    }

    void Update()
    {
        _timeElapsed += Time.deltaTime;

        UpdatePosition();
        LookCamera();

        CheckScaleDown();
        CheckDestruction();
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        _timeElapsed = 0f;
        _currentScale = 1f;
        _down = false;
        _initialPosition = _transform.position;
        _flyingDirection = CalculateFlyingDirection();
        _displayDuration = CalculateDisplayDuration();

        if (_text != null)
        {
            _text.color = GetTextColor();
            _text.fontSize = GetFontSize();
            _text.SetText(Damage.ToString());
        }

        StartCoroutine(ScaleUpEffect());
    }

    void UpdatePosition()
    {
        Vector3 flying = _flyingDirection * (HorizontalSpeed * Time.deltaTime);
        Vector3 pos = _transform.position + flying;

        // Height follows y0 + v t - g t²/2; VerticalSpeed 10 with gravity 20 peaks 2.5 units up at
        // 0.5 s and is back at y0 at 1 s.
        float v_dist = VerticalSpeed * _timeElapsed;
        float g_dist = _kGravity * 0.5f * _timeElapsed * _timeElapsed;

        pos.y = v_dist - g_dist + _initialPosition.y;
        _transform.position = pos;
    }

    void LookCamera()
    {
        GameObject camera_object = CoreManager.Instance.GameCameraObject;
        if (camera_object == null)
        {
            return;
        }

        // Copies the camera rotation instead of aiming at its position, so every number stays
        // parallel to the view.
        _transform.rotation = camera_object.transform.rotation;
    }

    Vector3 CalculateFlyingDirection()
    {
        // 양 옆으로 각도를 틀어 주기 위함
        float angle = Random.Range(_kMinRandomAngle, _kMaxRandomAngle);
        Quaternion q = Quaternion.AngleAxis(angle, Vector3.up);

        return q * Direction.normalized;
    }

    float CalculateDisplayDuration()
    {
        // Time to the apex plus a per-type buffer: VerticalSpeed 10 gives 0.5 + 0.2 = 0.7 s for
        // bullets and 0.8 s for explosions.
        return Mathf.Max(0f, (VerticalSpeed/_kGravity) + GetHighestBufferTime());
    }

    float CalculateExtinctionDuration()
    {
        // Full arc time back to the start height, minus the display time, plus 0.1 s:
        // VerticalSpeed 10 with 0.7 s shown gives 1.0 - 0.7 + 0.1 = 0.4 s of fade.
        float expel_duration = (VerticalSpeed/ _kGravity) * 2f;
        return Mathf.Max(0f, expel_duration - _displayDuration + 0.1f);
    }

    void CheckDestruction()
    {
        if (_transform == null)
        {
            return;
        }

        // Return depends on world height, not time; text that starts below zero can go back on its
        // first frame.
        if (_transform.position.y < 0f)
        {
            ObjectPoolManager.Instance.ReturnGameObject(gameObject);
        }
    }

    void CheckScaleDown()
    {
        if (_down)
        {
            return;
        }

        if (_timeElapsed > _displayDuration)
        {
            _down = true;

            // Stops a still-running scale-up so the two coroutines do not both write localScale.
            StopAllCoroutines();

            StartCoroutine(ScaleDownEffect());
        }
    }

    IEnumerator ScaleUpEffect()
    {
        if (_transform == null)
        {
            yield break;
        }

        float startScale = 0.5f;
        float expandScale = 2.3f;

        float expandDuration = GetExpandDuration();
        float ratio = 0f;
        while (ratio < 1f)
        {
            // Ratio grows by deltaTime divided by the duration, reaching 1 after about that many
            // seconds, such as 0.35 s for bullets.
            ratio += Time.deltaTime * (1f / expandDuration);
            _currentScale = Mathf.Lerp(startScale, expandScale, ratio);
            _transform.localScale = Vector3.one * _currentScale;

            yield return null;
        }

        _currentScale = expandScale;
        _transform.localScale = Vector3.one * _currentScale;
    }

    IEnumerator ScaleDownEffect()
    {
        if (_transform == null)
        {
            yield break;
        }

        if (_text == null)
        {
            yield break; 
        }

        Color textColor = _text.color;

        float contractScale = 1.0f;
        float contractTime = CalculateExtinctionDuration();

        float ratio = 0f;

        while (ratio < 1f)
        {
            ratio += Time.deltaTime * (1f / contractTime);

            // Lerps from the current, already shrinking scale, so the shrink eases out instead of
            // running linearly.
            _currentScale = Mathf.Lerp(_currentScale, contractScale, ratio);
            _transform.localScale = Vector3.one * _currentScale;

            // Alpha falls linearly from 1 to 0 with ratio while the original RGB is kept.
            float alpha = Mathf.Lerp(1f, 0f, ratio);
            _text.color = new Color(textColor.r, textColor.g, textColor.b, alpha);

            yield return null;
        }

        _currentScale = contractScale;
        _transform.localScale = Vector3.one * _currentScale;
    }

    /// <summary>
    /// Per-type seconds for the scale-up; explosions take slightly longer.
    /// </summary>
    float GetExpandDuration()
    {
        switch (DamageType)
        {
            case Common.HealthType.Damage_Explosion:
                return 0.39f;

            case Common.HealthType.Damage_Collision:
            case Common.HealthType.Damage_Heavy_Bullet:
            case Common.HealthType.Damage_Car_Weapon:
            case Common.HealthType.Damage_Bullet:
                return 0.35f;

            case Common.HealthType.Damage_Poison:
            case Common.HealthType.Damage_Flame:
                return 0.25f;

            default:
                return 0.35f;
        }
    }

    float GetHighestBufferTime()
    {
        // Extra seconds after the apex before fading: 0.3 for explosion, poison and flame, 0.2
        // otherwise.
        switch (DamageType)
        {
            case Common.HealthType.Damage_Explosion:
                return 0.3f;

            case Common.HealthType.Damage_Poison:
            case Common.HealthType.Damage_Flame:
                return 0.3f;

            case Common.HealthType.Damage_Collision:
            case Common.HealthType.Damage_Heavy_Bullet:
            case Common.HealthType.Damage_Car_Weapon:
            case Common.HealthType.Damage_Bullet:
            default:
                return 0.2f;
        }
    }

    Color GetTextColor()
    {
        // Collision, bullet and weapon damage share the default white; only explosion, flame and
        // poison get their own colors.
        switch (DamageType)
        {
            case Common.HealthType.Damage_Explosion:
                return new Color32(0xFF, 0xC5, 0x47, 0xFF);

            case Common.HealthType.Damage_Flame:
                return new Color32(0xFB, 0x29, 0x29, 0xFF);

            case Common.HealthType.Damage_Poison:
                return new Color32(0xB3, 0x47, 0xEC, 0xFF);

            case Common.HealthType.Damage_Collision:
            case Common.HealthType.Damage_Heavy_Bullet:
            case Common.HealthType.Damage_Car_Weapon:
            case Common.HealthType.Damage_Bullet:
            default:
                {
                    return Color.white;
                }
        }
    }

    float GetFontSize()
    {
        // Explosions get the larger font; every other type resolves to 12.
        switch (DamageType)
        {
            case Common.HealthType.Damage_Explosion:
                return 18f;

            case Common.HealthType.Damage_Poison:
            case Common.HealthType.Damage_Flame:
                return 12f;

            case Common.HealthType.Damage_Collision:
            case Common.HealthType.Damage_Heavy_Bullet:
            case Common.HealthType.Damage_Car_Weapon:
            case Common.HealthType.Damage_Bullet:
                return 12f;

            default:
                return 12f;
        }
    }
    #endregion
}
