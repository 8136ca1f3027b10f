using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using TMPro;

/// <summary>
/// 게임 내 부유형태로 표시될 SKILL+ 에 대한 표시를 담당하는 클래스입니다.
/// Poolable<InGameFloatingSkillRegenStateMessage>을 직접 상속받지 않는 이유는
/// 이 클래스에서 사용하지도 않는 메세지를 위해 불필요한 인터페이스를 구현해야 하기 때문입니다.
/// </summary>
public class InGameFloatingSkillRegen : ObjectPoolEntry {
    /// <summary>
    /// 스킬 회복량입니다.
    /// </summary>
    [HideInInspector]
    public int Variation;

    #region Cache.
    private RectTransform _rttr;
    private RectTransform _rttrCanvas3D;
    private TextMeshProUGUI _txtVariation;
    #endregion Cache.

    #region Constants.
    /// <summary>
    /// 대상에 대한 표시 정보의 화면상의 오프셋 값입니다.
    /// </summary>
    private readonly Vector2 _kOffset = new Vector2(-10.0f, 20.0f);

    /// <summary>
    /// 초기 이동 거리.
    /// </summary>
    private readonly float _kMoveDistance = 35.0f;
    private readonly float _kSlideSpeed = 100.0f;
    private readonly float _kMinSlideSpeed = 30.0f;
    private readonly float _kSlideDecceleration = 100.0f;

    #region Animation.
    /// <summary>
    /// 애니메이션 시작 시의 스케일 값입니다.
    /// </summary>
    private readonly float _kStartScale = 0.8f;

    /// <summary>
    /// 첫 번째 확대 애니메이션 시 마지막 스케일 값입니다.
    /// </summary>
    private readonly float _kExpandScale = 1.25f;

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
    #endregion Constants.

    #region Unity_Callbacks.
    /// <summary>
    /// 캐시 세팅 메서드입니다.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        _rttr = transform as RectTransform;
        // SlideProcess uses this cached canvas, while CalculatePosition reads it from UIManager on
        // each call.
        _rttrCanvas3D = UIManager.Instance.RttrCanvas3D;

        // 캐시 세팅.
        Transform trText = transform.FindChild("Text");
        if (trText != null) {
            _txtVariation = trText.GetComponent<TextMeshProUGUI>();
        }
    }
    #endregion Unity_Callbacks.

    #region Public_Functions.
    /// <summary>
    /// 풀에서 사용하기 위해 활성화될 때 호출됩니다.
    /// </summary>
    /// <param name="parent"></param>
    public override void OnUsed(Transform parent) {
        // Variation must be set before this call; the text is built from it once here and is not
        // refreshed while showing.
        base.OnUsed(parent);

        // 스킬 회복량 갱신.
        UpdateVariation();
        StartCoroutine(ShowingProcess());
    }
    #endregion Public_Functions.

    #region Private_Functions.
    /// <summary>
    /// 스킬 회복량 표시를 갱신합니다.
    /// </summary>
    private void UpdateVariation() {
        // 표시정보가 없는 경우, 정상적인 표시가 불가능한 상태이므로 함수를 종료시킨다.
        if (_txtVariation == null) {
            return;
        }

        // StringBuilder 인스턴스가 없는 경우, 정상적인 결과를 기대할 수 없으므로 함수를 종료시킨다.
        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        if (sb == null) {
            return;
        }

        // 증가로 표시.
        sb.Length = 0;
        // Example: 15 shows "SKILL+15".
        sb.AppendFormat("SKILL+{0}", Variation);
        _txtVariation.SetText(sb.ToString());
    }

    /// <summary>
    /// 위로 튀어오르듯이 등장하는 애니메이션을 수행을 담당하는 코루틴입니다.
    /// </summary>
    private IEnumerator ShowingProcess() {
        // The pop finishes before the slide starts, and the object returns to the pool only after
        // both.
        yield return StartCoroutine(PopUpProcess());
        yield return StartCoroutine(SlideProcess());

        // 풀 반환.
        ObjectPoolManager.Instance.ReturnGameObject(gameObject);
    }

    /// <summary>
    /// 팝업표시 애니메이션을 수행하는 코루틴 함수입니다.
    /// </summary>
    private IEnumerator PopUpProcess() {
        if (_rttr == null) {
            yield break;
        }

        // 확대 시간동안 반복.
        float ratio = 0.0f;
        // ratio grows by deltaTime / 0.17, so the grow takes about 0.17 s. Lerp clamps ratio at 1,
        // and the line after the loop snaps to the exact end scale.
        while (ratio < 1.0f) {
            // 확대.
            ratio += Time.deltaTime * (1.0f / _kExpandDuration);
            float scale = Mathf.Lerp(_kStartScale, _kExpandScale, ratio);
            _rttr.localScale = Vector3.one * scale;

            // 위치 계산.
            CalculatePosition();
            yield return null;
        }

        // 혹시 오버된 경우 하드코딩으로 잡음.
        _rttr.localScale = Vector3.one * _kExpandScale;

        // 축소 시간동안 반복.
        ratio = 0.0f;
        // The shrink from 1.25 back to 1.0 takes about 0.1 s.
        while (ratio < 1.0f) {
            // 축소.
            ratio += Time.deltaTime * (1.0f / _kContractDuration);
            float scale = Mathf.Lerp(_kExpandScale, _kContractScale, ratio);
            _rttr.localScale = Vector3.one * scale;

            // 위치 계산.
            CalculatePosition();
            yield return null;
        }

        // 혹시 오버된 경우 하드코딩으로 잡음.
        _rttr.localScale = Vector3.one * _kContractScale;
    }

    /// <summary>
    /// 슬라이드 효과를 수행을 담당하는 코루틴입니다.
    /// </summary>
    private IEnumerator SlideProcess() {
        // Speed is 100 - 100t per second, so the 35 units are covered after about 0.45 s, while
        // the speed is still about 55, above the floor of 30.
        float deceleration = 0.0f;
        float moveDistance = 0.0f;
        while (moveDistance < _kMoveDistance) {
            // 감속.
            deceleration += Time.deltaTime * _kSlideDecceleration;
            float amount = Mathf.Max(_kSlideSpeed - deceleration, _kMinSlideSpeed) * Time.deltaTime;
            // 이동 거리 추가.
            moveDistance += amount;

            // 위치 계산.
            Vector3 vp = GameManager.Instance.GetVehiclePosition();
            // The label tracks the point GetVehiclePosition returns, not an owner object.
            Vector2 screen = RectTransformUtility.WorldToScreenPoint(Camera.main, vp);

            // 캔버스로 좌표를 설정한다.
            Vector2 local_point = Vector2.zero;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_rttrCanvas3D, screen, null, out local_point)) {
                // If the point cannot be mapped onto the canvas, the slide ends early and
                // ShowingProcess returns the object to the pool at once.
                break;
            }
            // The offset and the distance so far are added to a freshly mapped point, so the label
            // rises 35 units while still tracking the vehicle.
            _rttr.localPosition = local_point + _kOffset + new Vector2(0.0f, moveDistance);
            yield return null;
        }
    }

    /// <summary>
    /// 프리팹으로부터 인스턴스화된 오브젝트의 초기위치를 계산합니다.
    /// </summary>
    private void CalculatePosition() {
        Vector3 vp = GameManager.Instance.GetVehiclePosition();
        RectTransform rttr = UIManager.Instance.RttrCanvas3D;
        Vector2 screen = RectTransformUtility.WorldToScreenPoint(Camera.main, vp);

        // 캔버스로 좌표를 설정한다.
        Vector2 local_point = Vector2.zero;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rttr, screen, null, out local_point)) {
            return;
        }
        // If the mapping fails, the label keeps its last position.
        _rttr.localPosition = local_point + _kOffset;
    }
    #endregion Private_Functions.


}
