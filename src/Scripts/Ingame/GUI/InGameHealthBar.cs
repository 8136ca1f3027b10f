using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 차량 체력의 갱신에 대한 표현을 담당하는 클래스입니다.
/// </summary>
public class InGameHealthBar : InGameBase {
    /// <summary>
    /// 위치 값의 갱신을 위한 트랜스폼 캐시.
    /// </summary>
    private RectTransform _rttr;

    #region Object_Caches.
    private Image _imgHealthCurrent;
    private Image _imgHealthDecrement;
    private TextMeshProUGUI _txtHealth;
    #endregion Object_Caches.

    /// <summary>
    /// 감소형 체력바의 채움량을 결정하는 체력 값입니다.
    /// </summary>
    private float _decrementHealth;
    private float _currentHealth;
    private float _maxHealth;

    /// <summary>
    /// 기본적으로 설정된 체력바의 화면 위치입니다.
    /// </summary>
    private readonly Vector2 _kDefaultPosition = new Vector2(0.0f, 60.0f);
    #region Unity_Callbacks.
    /// <summary>
    /// 캐시 세팅 메서드입니다.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        _rttr = transform as RectTransform;

        Transform currentRatio = transform.FindChild("Current");
        if (currentRatio != null) {
            _imgHealthCurrent = currentRatio.GetComponent<Image>();
        }

        Transform decrementBar = transform.FindChild("Decrement");
        if (decrementBar != null) {
            _imgHealthDecrement = decrementBar.GetComponent<Image>();
        }

        Transform hpText = transform.FindChild("Text");
        if (hpText != null) {
            _txtHealth = hpText.GetComponent<TextMeshProUGUI>();
        }

        // 이벤트 리스너 추가.
        EventManager.Instance.AddListener<EvntPlayerUpdateHealth>(OnEvent);
    }
    #endregion Unity_Callbacks.

    #region InGameBase_Functions.
    /// <summary>
    /// 해당 클래스의 초기화를 수행합니다.
    /// </summary>
    protected override void Register() {
        Common.InGameGUIInfo info = new Common.InGameGUIInfo(gameObject, this);
        UIManager.Instance.RegisterIngameGUI(Common.InGameGUIType.HealthBar, info);
    }

    /// <summary>
    /// 게임 시작 시 호출됩니다.
    /// </summary>
    public override void OnStartGame() {
        // 최대 체력으로 초기화 처리.
        _maxHealth = GameLogicUtility.CalculateMaxHP();
        _currentHealth = _maxHealth;
        // Both bars start full, so the trailing bar has nothing to drain until the first damage
        // event.
        _decrementHealth = _maxHealth;

        // 체력 텍스트 갱신.
        int hp = Mathf.RoundToInt(_maxHealth);
        // The max is rounded for display, so a max of 99.6 shows "100 / 100".
        UpdateHealthText(hp, hp);

        // Fillamount 위치 초기화.
        if(_imgHealthCurrent != null) {
            _imgHealthCurrent.fillAmount = 1.0f;
        }
        if(_imgHealthDecrement != null) {
            _imgHealthDecrement.fillAmount = 1.0f;
        }

        // 갱신될 위치도 초기화.
        if (_rttr != null) {
            // This resets y to 60, the spot Enter later moves to from -60.
            _rttr.anchoredPosition = _kDefaultPosition;
        }
    }

    /// <summary>
    /// 게임 종료 시 호출됩니다.
    /// </summary>
    public override void OnEndGame() {
        StopAllCoroutines();
    }

    /// <summary>
    /// 등장 연출을 수행합니다.
    /// </summary>
    public override void Enter() {
        StartCoroutine(EnterProcess(true));
    }
    #endregion InGameBase_Functions.



    /// <summary>
    /// 체력텍스트 표시를 갱신합니다.
    /// </summary>
    /// <param name="current"></param>
    /// <param name="max"></param>
    private void UpdateHealthText(int current, int max) {
        // 표시 텍스트 정보가 없는 경우.
        if (_txtHealth == null) {
            return;
        }

        // StringBuilder 인스턴스가 없는 경우.
        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        if (sb == null) {
            return;
        }

        // Example: a current of -5 with a max of 100 shows "0 / 100".
        int clamped_hp = Mathf.Clamp(current, 0, max);
        sb.Length = 0;
        sb.AppendFormat("{0} / {1}", clamped_hp, max);
        _txtHealth.SetText(sb.ToString());
    }

    /// <summary>
    /// 체력바 표시를 갱신합니다.
    /// </summary>
    /// <param name="current"></param>
    /// <param name="max"></param>
    private void UpdateHealthBar(int variation, int current, int max) {
        // 체력 정보 이벤트가 넘어왔다는 것은 무언가 이상.
        if (max <= 0) {
            // OnEvent still updates the text after this return; only the bars keep their old fill.
            return;
        }

        float currentRatio = Mathf.Clamp01((float)current / max);
        if (_imgHealthCurrent != null) {
            _imgHealthCurrent.fillAmount = currentRatio;
        }

        // This stops any drain in progress, so each hit restarts the one-second hold. It also
        // stops EnterProcess if that is still running.
        StopAllCoroutines();
        // Zero variation counts as damage and starts a drain.
        if (variation > 0) {
            // 회복 상황.
            _decrementHealth = _currentHealth;
            if(_imgHealthDecrement != null) {
                _imgHealthDecrement.fillAmount = currentRatio;
            }
        }
        else {
            // 감소 상황.
            StartCoroutine(HealthBarProcess());
        }
    }


    #region Callbacks.
    /// <summary>
    /// 등장/퇴장 연출을 담당하는 코루틴입니다.
    /// </summary>
    /// <param name="enter"></param>
    /// <returns></returns>
    private IEnumerator EnterProcess(bool enter) {
        if (_rttr == null) {
            yield break;
        }

        // 체력바의 핵심 목표 위치입니다.
        Vector2 pos1 = new Vector2(_rttr.anchoredPosition.x, -_kDefaultPosition.y);
        Vector2 pos2 = new Vector2(_rttr.anchoredPosition.x, _kDefaultPosition.y);
        // x is kept from the current position; only y moves, between -60 and 60.
        Vector2 start = enter ? pos1 : pos2;
        Vector2 dest = enter ? pos2 : pos1;

        float acceleration = 0.0f;
        Vector2 position = start;
        _rttr.anchoredPosition = position;
        // Speed is 200 + 400t units per second, so the 120-unit move takes about 0.42 s. The clamp
        // stops exactly at dest, which ends the loop.
        while (Mathf.Abs(dest.y - position.y) > 0.1f) {
            acceleration += 400.0f * Time.deltaTime;
            float amount = (200.0f + acceleration) * Time.deltaTime;
            if (dest.y > start.y) {
                position.y = Mathf.Clamp(position.y + amount, start.y, dest.y);
            }
            else {
                position.y = Mathf.Clamp(position.y - amount, dest.y, start.y);
            }
            _rttr.anchoredPosition = position;
            yield return null;
        }
        _rttr.anchoredPosition = dest;
    }

    /// <summary>
    /// 감소형 체력바 표시를 담당하는 코루틴입니다.
    /// </summary>
    /// <returns></returns>
    private IEnumerator HealthBarProcess() {
        if(_imgHealthDecrement == null) {
            yield break;
        }
        // The trailing bar holds for one second before it starts to drain.
        yield return new WaitForSeconds(1.0f);
        float acc = 0.0f;
        float ratio = 0.0f;
        while (_decrementHealth > _currentHealth) {
            acc += Time.deltaTime * 50.0f;
            // The drain speed is 5 + 50t health per second, for example 55 after one second of
            // draining, and the bar never drops below _currentHealth.
            float amount = (acc + 5.0f) * Time.deltaTime;
            _decrementHealth = Mathf.Max(_decrementHealth - amount, _currentHealth);
            ratio = Mathf.Clamp01(_decrementHealth / _maxHealth);
            _imgHealthDecrement.fillAmount = ratio;

            yield return null;
        }
        ratio = Mathf.Clamp01(_currentHealth / _maxHealth);
        _imgHealthDecrement.fillAmount = ratio;
    }

    /// <summary>
    /// 이벤트 발생 시 호출되는 메서드입니다.
    /// </summary>
    /// <param name="e"></param>
    private void OnEvent(EvntPlayerUpdateHealth e) {
        // Health events after game over are ignored, so the bars stay as they were.
        if (GameManager.Instance.GameOver) {
            return;
        }

        // 체력 정보 갱신.
        _currentHealth = e.Health;
        // These are stored before UpdateHealthBar, which reads _currentHealth for the heal snap
        // and as the drain target.
        _maxHealth = e.Max;

        this.UpdateHealthBar(e.Variation, e.Health, e.Max);
        this.UpdateHealthText(e.Health, e.Max);
    }
    #endregion Callbacks.
}    
