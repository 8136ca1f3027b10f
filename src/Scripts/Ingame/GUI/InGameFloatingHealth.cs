using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TMPro;

/// <summary>
/// 게임 내 부유형태로 표시될 체력의 증감표시를 담당하는 클래스입니다.
/// Poolable<InGameFloatingHealthStateMessage>을 직접 상속받지 않는 이유는
/// 이 클래스에서 사용하지도 않는 메세지를 위해 불필요한 인터페이스를 구현해야 하기 때문입니다.
/// </summary>
public class InGameFloatingHealth : ObjectPoolEntry {
    /// <summary>
    /// 체력 증감치를 표시할 대상입니다.
    /// </summary>
    [HideInInspector]
    public GameObject Owner;

    /// <summary>
    /// 체력 증감의 종류입니다.
    /// </summary>
    [HideInInspector]
    public Common.HealthType HealthType;

    /// <summary>
    /// 체력 증감치입니다.
    /// </summary>
    [HideInInspector]
    public int Variation;

    #region Cache.
    private RectTransform _rttr;
    private RectTransform _rttrCanvas3D;
    private TextMeshProUGUI _txtVariation;
    #endregion Cache.

    #region Constant.
    /// <summary>
    /// 대상에 대한 체력 정보의 화면상의 오프셋 값입니다.
    /// </summary>
    private readonly Vector2 _kOffset = new Vector2(0.0f, 20.0f);

    /// <summary>
    /// 처음 등장할 때 이동하는 거리입니다.
    /// </summary>
    private readonly float _kMoveDistance = 40.0f;

    #region Animation.
    /// <summary>
    /// 애니메이션 시작 시의 스케일 값입니다.
    /// </summary>
    private readonly float _kStartScale = 0.5f;

    /// <summary>
    /// 첫 번째 확대 애니메이션 시 마지막 스케일 값입니다.
    /// </summary>
    private readonly float _kExpandScale = 1.4f;

    /// <summary>
    /// 첫 번째 확대 애니메이션이 실행 되는 시간입니다.
    /// </summary>
    private readonly float _kExpandDuration = 0.17f;

    /// <summary>
    /// 축소 애니메이션 실행 시 마지막 스케일 값입니다.
    /// </summary>
    private readonly float _kContractScale = 1.0f;

    /// <summary>
    /// 축소 애니메이션이 실행 되는 시간입니다.
    /// </summary>
    private readonly float _kContractDuration = 0.1f;
    #endregion Animation.
    #endregion Constant.

    #region Unity_Callback.
    /// <summary>
    /// 캐시 세팅 메서드입니다.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        _rttr = transform as RectTransform;
        // The canvas is read once here, so UIManager and its 3D canvas must exist before the first
        // pooled instance wakes.
        _rttrCanvas3D = UIManager.Instance.RttrCanvas3D;

        // Without a child named Text the number is never shown, but the animation and the pool
        // return still run.
        Transform trText = transform.FindChild("Text");
        if (trText != null) {
            _txtVariation = trText.GetComponent<TextMeshProUGUI>();
        }
    }
    #endregion Unity_Callback.

    #region Public_Functions.
    /// <summary>
    /// 풀에서 사용하기 위해 활성화될 때 호출됩니다.
    /// </summary>
    /// <param name="parent"></param>
    public override void OnUsed(Transform parent) {
        base.OnUsed(parent);
        // Owner, HealthType and Variation must be set before this call, because the text and color
        // are built from them here and Owner is read on every frame.
        UpdateVariation();

        // 가능성은 희박하지만 혹시 모를 중복 코루틴 문제를 방지한다.
        StopAllCoroutines();
        // Zero counts as a decrease and takes the jumping damage path.
        if (Variation > 0) {
            // 회복형.
            StartCoroutine(HealthProcess());
        }
        else {
            // 감소형.
            StartCoroutine(DamageProcess());
        }
    }
    #endregion Public_Functions.

    #region Private_Functions.
    /// <summary>
    /// 체력 증감치의 값을 갱신합니다.
    /// </summary>
    private void UpdateVariation() {
        // 표시 정보의 텍스트가 없는 경우, 정상적인 표시가 불가능한 상태이므로 함수를 종료시킨다.
        if (_txtVariation == null) {
            return;
        }

        // StringBuilder 인스턴스가 없는 경우, 정상적인 결과를 기대할 수 없으므로 함수를 종료시킨다.
        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        if (sb == null) {
            return;
        }

        // The builder is shared through ResourceManager, so it is cleared before use and copied
        // out with ToString right away.
        sb.Length = 0;
        // Example: 25 shows "+25", while -25 and 0 show "25" and "0" with no sign; only the color
        // tells a heal from damage.
        if (Variation > 0) {
            // 증가로 표시.
            sb.AppendFormat("+{0}", Variation);
        }
        else {
            // 감소로 표시를 위해 + 부호만 제거.
            sb.AppendFormat("{0}", Mathf.Abs(Variation));
        }
        _txtVariation.SetText(sb.ToString());
        _txtVariation.color = GetTextColor();
    }

    /// <summary>
    /// 회복형 이펙트 출력을 담당하는 코루틴입니다.
    /// </summary>
    /// <returns></returns>
    private IEnumerator HealthProcess() {
        // The pop finishes before the slide starts, and the object goes back to the pool only
        // after both.
        yield return StartCoroutine(PopUpProcess());
        yield return StartCoroutine(SlideProcess());

        // 풀 반환.
        ObjectPoolManager.Instance.ReturnGameObject(gameObject);
    }

    /// <summary>
    /// 감소형 이펙트 출력을 담당하는 코루틴입니다.
    /// </summary>
    /// <returns></returns>
    /// <remarks>점프하는 움직임을 표현해야 해서 솔직히 효율은 꽝.</remarks>
    private IEnumerator DamageProcess() {
        // This is not waited on, so the scale pop runs alongside the jump; StopAllCoroutines in
        // OnUsed ends both.
        StartCoroutine(PopUpProcess());

        if (_rttr == null) {
            yield break;
        }

        // 기본 속력입니다.
        float hspeed = Random.Range(40.0f, 80.0f);
        // 방향을 결정합니다.
        hspeed *= Random.Range(0, 2) == 0 ? +1.0f : -1.0f;

        // Random.Range(0, 2) on ints gives 0 or 1, so hspeed is 40 to 80 units per second to
        // either side. Over 0.7 s that drifts the label 28 to 56 units sideways.
        float timeElapsed = 0.0f;
        float duration = 0.7f;// 한호흡..
        float x = 0.0f;
        while(timeElapsed < duration) {
            timeElapsed += Time.deltaTime;
            // The arc angle runs from 0 to 200 degrees. The label rises to 30 units at 90 degrees
            // and ends about 10 units below its start, since sin 200° ≈ -0.34.
            float ratio = Mathf.Clamp01(timeElapsed / duration);
            // 라디안 값으로 변환합니다.
            float angrad = ratio * 200.0f * Mathf.Deg2Rad;

            // The position is reset to the owner each frame without the offset, then x, the total
            // drift so far, is added, so the label follows a moving owner.
            CalculatePosition(false);
            x += hspeed * Time.deltaTime;
            var ap = _rttr.anchoredPosition;
            ap.x += x;
            ap.y += Mathf.Sin(angrad) * 30.0f;
            _rttr.anchoredPosition = ap;
            yield return null;
        }

        ObjectPoolManager.Instance.ReturnGameObject(gameObject);
    }

    /// <summary>
    /// 팝업표시 애니메이션을 수행하는 코루틴 함수입니다.
    /// </summary>
    private IEnumerator PopUpProcess() {
        if(_rttr == null) {
            yield break;
        }

        // 확대 시간동안 반복.
        float ratio = 0.0f;
        // ratio grows by deltaTime / 0.17, so the grow step takes about 0.17 s, about 10 frames at
        // 60 fps. Lerp clamps ratio, so the last frame cannot push the scale past 1.4.
        while(ratio < 1.0f) {
            // 확대.
            ratio += Time.deltaTime * (1.0f / _kExpandDuration);
            float scale = Mathf.Lerp(_kStartScale, _kExpandScale, ratio);
            _rttr.localScale = Vector3.one * scale;

            // 위치 계산.
            CalculatePosition(true);
            yield return null;
        }

        // 혹시 오버된 경우 하드코딩으로 잡음.
        _rttr.localScale = Vector3.one * _kExpandScale;

        // 축소 시간동안 반복.
        ratio = 0.0f;
        while (ratio < 1.0f) {
            // 축소.
            ratio += Time.deltaTime * (1.0f / _kContractDuration);
            float scale = Mathf.Lerp(_kExpandScale, _kContractScale, ratio);
            _rttr.localScale = Vector3.one * scale;

            // 위치 계산.
            CalculatePosition(true);
            yield return null;
        }

        // 혹시 오버된 경우 하드코딩으로 잡음.
        _rttr.localScale = Vector3.one * _kContractScale;
    }

    /// <summary>
    /// 슬라이드 효과를 수행을 담당하는 코루틴입니다.
    /// </summary>
    private IEnumerator SlideProcess() {
        if (_rttr == null) {
            yield break;
        }

        // Speed starts at 150 and drops by 300 per second to a floor of 50. The first 33.3 units
        // take 1/3 s and the last 6.7 about 0.13 s, so the 40-unit slide lasts about 0.47 s.
        float deceleration = 0.0f;
        float moveDistance = 0.0f;
        while (moveDistance < _kMoveDistance) {
            // 감속.
            deceleration += Time.deltaTime * 300.0f;
            float amount = Mathf.Max(150.0f - deceleration, 50.0f) * Time.deltaTime;
            // 이동 거리 추가.
            moveDistance += amount;

            // 위치 계산.
            CalculatePosition(true);

            // 이동 처리.
            _rttr.localPosition += new Vector3(0.0f, moveDistance, 0.0f);
            yield return null;
        }
    }

    /// <summary>
    /// 프리팹으로부터 인스턴스화된 오브젝트의 초기위치를 계산합니다.
    /// </summary>
    private void CalculatePosition(bool use_offset) {
        // With no owner, or when the point cannot be mapped onto the canvas, the label keeps its
        // last position.
        if (Owner == null || Owner.transform == null) {
            return;
        }

        Vector3 owner_wp = Owner.transform.position;
        Vector2 owner_sp = RectTransformUtility.WorldToScreenPoint(Camera.main, owner_wp);

        // 캔버스로 좌표를 설정한다.
        Vector2 local_pixel = Vector2.zero;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_rttrCanvas3D, owner_sp, null, out local_pixel)) {
            return;
        }

        // The position is rebuilt from the owner on every call, and callers add their own motion
        // on top afterward.
        _rttr.localPosition = local_pixel;
        if (use_offset) {
            _rttr.localPosition += new Vector3(_kOffset.x, _kOffset.y);
        }
    }

    /// <summary>
    /// 표시중인 텍스트에 대한 색상 값을 반환합니다.
    /// </summary>
    /// <returns></returns>
    private Color GetTextColor() {
        switch (HealthType) {
            case Common.HealthType.Heal_Regeneration:
            case Common.HealthType.Heal_MapItem:
            case Common.HealthType.Heal_Skill: {
                return new Color32(11, 242, 41, 255); // #0BF229
            }
            case Common.HealthType.Damage_Explosion: {
                return new Color32(255, 197, 71, 255); // #FFC547
            }
            case Common.HealthType.Damage_Flame: {
                return new Color32(251, 41, 41, 255); // #FB2929
            }
            case Common.HealthType.Damage_Poison: {
                return new Color32(179, 71, 236, 255); // #B347EC
            }
        }
        // Types not listed above fall back to white.
        return Color.white;
    }
    #endregion Private_Functions.
}    
