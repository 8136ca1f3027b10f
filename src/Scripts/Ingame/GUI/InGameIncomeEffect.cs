using UnityEngine;

/// <summary>
/// 시청자 증가치 이펙트의 출력을 담당하는 클래스입니다.
/// </summary>
public class InGameIncomeEffect : ObjectPoolEntry {
    #region Cache.
    private Animator _animator;
    #endregion Cache.
    #region Unity_Callbacks.
    protected override void Awake() {
        base.Awake();

        _animator = GetComponent<Animator>();
    }
    #endregion Unity_Callbacks.

    #region Public_Functions.
    /// <summary>
    /// 풀에서 사용하기 위해 활성화될 때 호출됩니다.
    /// </summary>
    /// <param name="parent"></param>
    public override void OnUsed(Transform parent) {
        base.OnUsed(parent);
        if (_animator != null) {
            // Idle restarts from its first frame on layer 0, since a reused instance may have been
            // left mid-animation.
            _animator.Play("Idle", 0, 0.0f);
        }
    }

    /// <summary>
    /// 애니메이션에 프레임 이벤트로 삽입된 메서드입니다.
    /// Animator가 호출할 것이므로 접근자 수정 지양.
    /// </summary>
    /// <param name="event_name">이벤트의 명칭입니다.</param>
    public void OnAnimationEvent(string event_name) {
        // 풀 반환.
        switch(event_name) {
            // The animation's End event returns the object to the pool, and other event names are
            // ignored; the method name must match the event.
            case "End": {
                ObjectPoolManager.Instance.ReturnGameObject(gameObject);
                break;
            }
        }
    }
    #endregion Public_Functions.
}
