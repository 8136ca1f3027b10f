using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 무적 상태일 때, 캐릭터 위에 표시되는 마크 오브젝트입니다.
/// </summary>
public class InGameInvincibleMark : MonoBehaviour {
    private Image _imgCurrentGauge;// 현재 남은 무적시간 게이지.

    private float _timeElapsed;// 플래그 생성으로부터 경과된 시간 카운트.

    private void Awake() {
        Transform current = transform.FindChild("Gauge/Current");
        if(current != null) {
            _imgCurrentGauge = current.GetComponent<Image>();
        }
    }

    private void OnEnable() {
        if(_imgCurrentGauge != null) {
            _imgCurrentGauge.fillAmount = 1.0f;
        }
        // Every enable restarts a full gauge.
        _timeElapsed = 0.0f;
    }

    private void Update() {
        _timeElapsed += Time.deltaTime;
        // 현재 남은 무적시간 게이지 갱신.
        if(_imgCurrentGauge != null) {
            // The gauge empties linearly over 5 s, for example 0.6 after 2 s, and stays at 0 after
            // that.
            _imgCurrentGauge.fillAmount = Mathf.Clamp01(1.0f - _timeElapsed / 5.0f);
        }
    }
}
