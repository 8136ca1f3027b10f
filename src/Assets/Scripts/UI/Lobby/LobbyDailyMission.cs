/*
 * Runs the lobby daily mission panel. Awake caches child objects by fixed hierarchy paths.
 * ShowPanel fades in the background, opens the panel and fills it from CoreManager's current
 * mission through UpdatePanel. The reward and swap clicks send requests to CoreManager; on success
 * they lock the close button, show one of two effects and fire the animator's "Change" trigger. An
 * "Update_Panel" animation event then hides the effects, unlocks the close button and refreshes
 * the panel. Every cached reference is null-checked, so a missing child only skips its own part.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// 로비, 일일임무 패널
/// </summary>
public class LobbyDailyMission : MonoBehaviour
{
    //---------------------------------------------------------------------------------------------------
    // 내부 변수
    //---------------------------------------------------------------------------------------------------
    // 패널
    private GameObject _panel			= null;						// 패널
    
	/// <summary>
	/// The "Background" child is kept both as a GameObject and as an Image: ShowPanel and HidePanel
	/// toggle the object, and ShowPanel fades the image.
	/// </summary>
	private GameObject _background		= null;						// 배경
	private GameObject _check			= null;						// 체크표시
	/// <summary>
	/// Kept as a GameObject rather than a Button, so it is shown or hidden with SetActive instead
	/// of being made non-interactable.
	/// </summary>
	private GameObject _cancelButton	= null;						// 교체하기 버튼

	/// <summary>
	/// The same node also supplies _txtCancelMessage; the object is toggled and its text is
	/// rewritten in UpdatePanel.
	/// </summary>
	private GameObject _cancelMessage	= null;						// 교체하기 안내 메시지(남은 시간)

	/// <summary>
	/// Start hides both effects, each click handler shows exactly one of them, and OnAnimationEvent
	/// hides both again.
	/// </summary>
	private GameObject _effectChange    = null;						// 이펙트 교체
	private GameObject _effectClear     = null;						// 이펙트 성공

	private Image _imgBackground		= null;						// 배경 이미지
	private Image _imgMissionIcon		= null;						// 임무 아이콘
	private Image _imgProgressGauge		= null;						// 진행도 게이지
	private Image _imgViewerIcon		= null;						// 시청자 아이콘

	/// <summary>
	/// UpdatePanel sets this button's interactable state to the mission's Complete flag.
	/// </summary>
	private Button _btnReward			= null;						// 보상받기 버튼
	/// <summary>
	/// The click handlers disable this button while the "Change" animation plays; ShowPanel and
	/// OnAnimationEvent enable it again.
	/// </summary>
	private Button _btnClose			= null;						// 닫기 버튼

	/// <summary>
	/// Taken from this same GameObject. Both click handlers fire its "Change" trigger.
	/// </summary>
	private Animator _animator			= null;						// 애니메이터

	// 텍스트
	private TMPro.TextMeshProUGUI _txtMissionTitle	= null;			// 임무 제목
	/// <summary>
	/// Shows the localized progress text followed by the current and target counts.
	/// </summary>
	private TMPro.TextMeshProUGUI _txtProgress		= null;			// 별/좋아요 수 획득 현황
	/// <summary>
	/// Rich text: a sprite tag for the reward kind followed by the amount.
	/// </summary>
	private TMPro.TextMeshProUGUI _txtReward		= null;			// 보상 아이콘 + 개수
	private TMPro.TextMeshProUGUI _txtViewerScript	= null;			// 시청자 대사
	private TMPro.TextMeshProUGUI _txtCancelMessage	= null;			// 교체하기 안내 메시지
    
    //---------------------------------------------------------------------------------------------------
    // 함수
    //---------------------------------------------------------------------------------------------------
    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        // Awake runs before Start, so every object InitializePanel finds already exists when Start
        // hides the effects.
        _animator = GetComponent<Animator>();

        // 배경
        Transform findObject = transform.FindChild("Background");
        // If "Background" is absent, both background fields stay null and ShowPanel skips the
        // toggle and the fade.
        if (findObject != null)
        {
            _background = findObject.gameObject;
            _imgBackground = findObject.GetComponent<Image>();
        }

        // 패널
        InitializePanel();
    }

    /// <summary>
    /// Start
    /// </summary>
    private void Start()
    {
        // Hides both effects so neither is visible before a click has succeeded.
        if (null != _effectChange)
        {
            _effectChange.SetActive(false);
        }

        if (null != _effectClear)
        {
            _effectClear.SetActive(false);
        }
    }

    /// <summary>
    /// 보상받기 버튼 클릭
    /// </summary>
    public void OnClickRewardButton()
    {
        // Disabled before the request is sent. If the request fails, the button stays disabled
        // until UpdatePanel next sets it from data.Complete.
        if (_btnReward != null)
        {
            _btnReward.interactable = false;
        }

        // 보상받기
        if (true == CoreManager.Instance.RequestDailyMissionReward())
        {
            // Stays locked until OnAnimationEvent receives "Update_Panel".
            if (_btnClose != null)
            {
                _btnClose.interactable = false;
            }

            if (null != _effectClear)
            {
                _effectClear.SetActive(true);
            }

            if (null != _effectChange)
            {
                _effectChange.SetActive(false);
            }

            if (null != _animator)
            {
                // The reward path and the swap path fire the same trigger; only the visible effect
                // tells them apart.
                _animator.SetTrigger("Change");
            }

            // 업적 : 일일임무 성공하기
            CoreManager.Instance.ProgressAchievement("ach_dm_success_20", 1);
        }
    }

    /// <summary>
    /// 다른 일일임무로 교체하기 버튼 클릭
    /// </summary>
    public void OnClickCancelButton()
    {
        // Hidden before the request is sent. On failure it stays hidden until the next UpdatePanel
        // decides its visibility.
        if (_cancelButton != null)
        {
            _cancelButton.SetActive(false);
        }

        // 일일임무 교체하기
        if (true == CoreManager.Instance.RequestChangeDailyMission())
        {
            if (_btnClose != null)
            {
                _btnClose.interactable = false;
            }

            if (null != _effectClear)
            {
                _effectClear.SetActive(false);
            }

            if (null != _effectChange)
            {
                _effectChange.SetActive(true);
            }

            if (null != _animator)
            {
                // Fires the same "Change" trigger, so the refresh happens through
                // OnAnimationEvent.
                _animator.SetTrigger("Change");
            }

            // 업적 : 일일임무 교체하기
            CoreManager.Instance.CompleteAchievement("ach_dm_change");
        }
    }

    /// <summary>
    /// 화면 표시
    /// </summary>
    public void ShowPanel()
    {
        if (_background != null)
        {
            _background.SetActive(true);
        }

        // 배경
        if (_imgBackground != null)
        {
            // Alpha is set to 0 first so that CrossFadeAlpha fades from transparent to opaque over
            // 0.17 s; passing false makes the fade follow Time.timeScale.
            _imgBackground.canvasRenderer.SetAlpha(0f);
            _imgBackground.CrossFadeAlpha(1f, 0.17f, false);
        }

        // 패널
        if (_panel != null)
        {
            _panel.SetActive(true);
        }

        if (_btnClose != null)
        {
            // Re-enabled here because a click handler may have left it disabled when the panel was
            // last shown.
            _btnClose.interactable = true;
        }

        // 일일 임무 갱신
        UpdatePanel();

        // 광고 표시
        CoreManager.Instance.ShowBannerAd();
    }

    /// <summary>
    /// 화면 숨김
    /// </summary>
    public void HidePanel()
    {
        // Hides the panel first and then its background, the reverse of the order ShowPanel uses.
        if (_panel != null)
        {
            _panel.SetActive(false);
        }

        if (_background != null)
        {
            _background.SetActive(false);
        }

        // 광고 숨김
        CoreManager.Instance.HideBannerAd();
    }

    /// <summary>
    /// 일일임무 패널 활성화 여부
    /// </summary>
    /// <returns>활성화되었으면 true(표시중), 숨겨져 있으면 false(숨김)</returns>
    public bool IsOpenPanel()
    {
        bool result = false;
        if (_panel != null)
        {
            // activeInHierarchy also returns false when an ancestor is inactive; the method
            // returns false when "Panel" was never found.
            result = _panel.activeInHierarchy;
        }

        return result;
    }

    /// <summary>
    /// 진행현황 초기화
    /// </summary>
    private void InitializePanel()
    {
        // 패널
        Transform findObject = transform.FindChild("Panel");
        // All paths are relative to this transform. Any child that is not found leaves its field
        // null.
        if (findObject != null)
        {
            _panel = findObject.gameObject;
        }

        // 임무 제목
        findObject = transform.FindChild("Panel/Body/Mission Title");
        if (findObject != null)
        {
            _txtMissionTitle = findObject.GetComponent<TMPro.TextMeshProUGUI>();
        }

        // 임무 아이콘
        findObject = transform.FindChild("Panel/Body/Progress/Icon");
        if (findObject != null)
        {
            _imgMissionIcon = findObject.GetComponent<Image>();
        }

        // 진행도 수치
        findObject = transform.FindChild("Panel/Body/Progress/Title");
        if (findObject != null)
        {
            _txtProgress = findObject.GetComponent<TMPro.TextMeshProUGUI>();
        }

        // 진행도 게이지
        findObject = transform.FindChild("Panel/Body/Progress/Gauge");
        if (findObject != null)
        {
            _imgProgressGauge = findObject.GetComponent<Image>();
        }

        // 임무 체크표시
        findObject = transform.FindChild("Panel/Body/Progress/Checkbox/Check");
        if (findObject != null)
        {
            _check = findObject.gameObject;
        }

        // 임무 완료 보상받기 버튼
        findObject = transform.FindChild("Panel/Body/Progress/Reward Button");
        if (findObject != null)
        {
            _btnReward = findObject.GetComponent<Button>();
        }

        // 임무 완료 보상 아이콘 + 개수
        findObject = transform.FindChild("Panel/Body/Progress/Reward Button/Count");
        // The count text is a child of the reward button, so it follows that button's state.
        if (findObject != null)
        {
            _txtReward = findObject.GetComponent<TMPro.TextMeshProUGUI>();
        }

        // 다른 일일임무로 교체하기 버튼
        findObject = transform.FindChild("Panel/Body/Progress/Cancel Button");
        if (findObject != null)
        {
            _cancelButton = findObject.gameObject;
        }

        // 임무 시청자 대사
        findObject = transform.FindChild("Panel/Body/Viewer/Text");
        if (findObject != null)
        {
            _txtViewerScript = findObject.GetComponent<TMPro.TextMeshProUGUI>();
        }

        // 임무 시청자 아이콘
        findObject = transform.FindChild("Panel/Body/Viewer/Thumbnail/Icon");
        if (findObject != null)
        {
            _imgViewerIcon = findObject.GetComponent<Image>();
        }

        // 다른 일일임무로 교체하기 안내 메시지
        findObject = transform.FindChild("Panel/Body/Cancel Message");
        if (findObject != null)
        {
            _cancelMessage = findObject.gameObject;
            // The message GameObject and its text component come from the same node.
            _txtCancelMessage = findObject.GetComponent<TMPro.TextMeshProUGUI>();
        }

        // 이펙트 : 일일임무 교체
        findObject = transform.FindChild("Panel/Body/Change Mark/Mission Change");
        if (findObject != null)
        {
            _effectChange = findObject.gameObject;
        }

        // 이펙트 : 일일임무 성공
        findObject = transform.FindChild("Panel/Body/Change Mark/Mission Clear");
        if (findObject != null)
        {
            _effectClear = findObject.gameObject;
        }

        // 닫기 버튼
        findObject = transform.FindChild("Panel/Body/Close Button");
        if (findObject != null)
        {
            _btnClose = findObject.GetComponent<Button>();
        }
    }

    /// <summary>
    /// 일일임무 갱신
    /// </summary>
    private void UpdatePanel()
    {
        // 진행 중인 일일임무 정보
        Common.DailyMissionInfo data = CoreManager.Instance.GetDailyMissionInfo();
        // With a Category of 0 or less, the method returns at once and the panel keeps whatever it
        // showed before.
        if (data.Category <= 0)
        {
            return;
        }

        // 일일임무 데이터
        GameDataEditor.GDEDailyMissionData missionData = CoreManager.Instance.GetDailyMissionData(data.Category, data.SubCategory);
        if (missionData == null)
        {
            return;
        }

        // A shared builder owned by ResourceManager; each use below resets Length to 0 before
        // formatting.
        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        int missionCount = 0;			// 임무 수치
        int rewardValue = 0;			// 보상 수치

        // 일일임무 레벨별 수치/보상
        switch (data.Level)
        {
            // The level selects the target count and the reward amount. A RewardType of 1 reads
            // the star fields, any other value reads the like fields. For example, Level 2 with
            // RewardType 1 gives lv2_count and lv2_star_reward.
            case 1:
                {
                    missionCount = missionData.lv1_count;
                    rewardValue = (1 == data.RewardType) ? missionData.lv1_star_reward : missionData.lv1_like_reward;
                }
                break;

            case 2:
                {
                    missionCount = missionData.lv2_count;
                    rewardValue = (1 == data.RewardType) ? missionData.lv2_star_reward : missionData.lv2_like_reward;
                }
                break;

            case 3:
                {
                    missionCount = missionData.lv3_count;
                    rewardValue = (1 == data.RewardType) ? missionData.lv3_star_reward : missionData.lv3_like_reward;
                }
                break;

            // Any other level leaves both missionCount and rewardValue at 0.
            default:
                break;
        }

        // 임무 수치 조정
        int currentCount = Mathf.Min(data.CurrentCount, missionCount);

        // 임무 제목
        if (_txtMissionTitle != null && sb != null)
        {
            // [missionData.Key]
            sb.Length = 0;
            // Each localization key is built from the mission's Key with a fixed suffix: _title,
            // _progress or _script.
            sb.AppendFormat("DailyMission/{0}_title", missionData.Key);
            _txtMissionTitle.SetText(I2.Loc.ScriptLocalization.Get(sb.ToString()));
        }

        // 임무 아이콘
        if (_imgMissionIcon != null)
        {
            _imgMissionIcon.sprite = ResourceManager.Instance.GetDailyMissionIcon(missionData.icon_index);
        }

        // 진행도 텍스트
        if (_txtProgress != null && sb != null)
        {
            // [missionData.Key, currentCount, missionCount]
            sb.Length = 0;
            sb.AppendFormat("DailyMission/{0}_progress", missionData.Key);
            string progressText = I2.Loc.ScriptLocalization.Get(sb.ToString());
            sb.Length = 0;
            // The current count was capped at the target just above, so CurrentCount 12 against
            // target 10 shows "(10/10)". N0 adds group separators with no decimals, for example
            // 1,500.
            sb.AppendFormat("{0} ({1:N0}/{2:N0})", progressText, currentCount, missionCount);
            _txtProgress.SetText(sb.ToString());
        }

        // 진행도 게이지
        if (_imgProgressGauge != null)
        {
            // Uses the raw CurrentCount and lets Clamp01 cap the ratio; 3 of 10 gives 0.3, and 15
            // of 10 gives 1.
            float fillAmount = Mathf.Clamp01(data.CurrentCount / (float)missionCount);
            _imgProgressGauge.fillAmount = fillAmount;
        }

        // 완료 체크표시
        if (_check != null)
        {
            // The check mark, the reward button and the early return below all follow the same
            // Complete flag.
            _check.SetActive(data.Complete);
        }

        // 보상받기 버튼
        if (_btnReward != null)
        {
            _btnReward.interactable = data.Complete;
        }

        // 보상 텍스트
        if (_txtReward != null && sb != null)
        {
            // 별, 좋아요 스프라이트 아이콘
            // <sprite=0> 별
            // <sprite=1> 좋아요
            int spriteIndex = (1 == data.RewardType) ? 0 : 1;

            sb.Length = 0;
            // Sprite 0 is the star icon and sprite 1 the like icon; a star reward of 1500 becomes
            // "<sprite=0> 1,500".
            sb.AppendFormat("<sprite={0}> {1:N0}", spriteIndex, rewardValue);
            _txtReward.SetText(sb.ToString());
        }

        // 시청자 대사
        if (_txtViewerScript != null && sb != null)
        {
            // [missionData.Key]
            sb.Length = 0;
            sb.AppendFormat("DailyMission/{0}_script", missionData.Key);
            _txtViewerScript.SetText(I2.Loc.ScriptLocalization.Get(sb.ToString()));
        }

        // 시청자 아이콘
        if (_imgViewerIcon != null)
        {
            // The viewer portrait is chosen by the mission's ViewerIndex rather than by the
            // mission data.
            _imgViewerIcon.sprite = ResourceManager.Instance.GetViewerIcon(data.ViewerIndex);
        }

        // 완료
        if (true == data.Complete)
        {
            // 다른 일일임무로 교체하기 안내 메시지 비활성화
            if (_cancelMessage != null)
            {
                // A completed mission can no longer be swapped, so both the message and the swap
                // button are hidden before returning.
                _cancelMessage.SetActive(false);
            }

            // 다른 일일임무로 교체하기 버튼 비활성화
            if (_cancelButton != null)
            {
                _cancelButton.SetActive(false);
            }

            // Returning here skips the try-count logic entirely.
            return;
        }

        // 다른 일일임무로 교체 시도 횟수
        int tryCount = CoreManager.Instance.DailyMissionTryCount;

        // 일일임무 취소 가능 횟수 제한
        int cancelLimit = 3;

        // 다른 일일임무로 교체하기
        if (_cancelMessage != null)
        {
            // Reached only for an incomplete mission; the message is always shown in this case.
            _cancelMessage.SetActive(true);
        }

        // _cancelMessage
        if (false == data.Complete && _txtCancelMessage != null && sb != null)
        {
            sb.Length = 0;

            // With three or more tries, the "enable" text is shown, and the swap button further
            // down becomes visible under the same condition. Otherwise the "waiting" text shows
            // the tries still needed.
            if (tryCount >= cancelLimit)
            {
                _txtCancelMessage.SetText(I2.Loc.ScriptLocalization.Get("Lobby/vmission_cancel_enable"));
            }
            else
            {
                // 남은 횟수 : {VALUE}
                string message = I2.Loc.ScriptLocalization.Get("Lobby/vmission_cancel_waiting");
                // Example: tryCount 1 gives 3 - 1 = 2, which replaces {VALUE} in the localized
                // text.
                int cancelCountValue = Mathf.Max(0, cancelLimit - tryCount);

                _txtCancelMessage.SetText(message.Replace("{VALUE}", cancelCountValue.ToString()));
            }
        }

        // 다른 일일임무로 교체하기 버튼
        if (_cancelButton != null)
        {
            // 있으면 교체하기 버튼
            _cancelButton.SetActive(tryCount >= cancelLimit);
        }
    }

    /// <summary>
    /// 에니메이션 이벤트
    /// </summary>
    /// <param name="event_name"></param>
    private void OnAnimationEvent(string event_name)
    {
        // Only the "Update_Panel" event is handled; any other event name is ignored.
        if (event_name.Equals("Update_Panel") == true)
        {
            if (null != _effectChange)
            {
                _effectChange.SetActive(false);
            }

            if (null != _effectClear)
            {
                _effectClear.SetActive(false);
            }

            if (_btnClose != null)
            {
                _btnClose.interactable = true;
            }

            // Refreshes after the animation, so the new mission or the completed state appears
            // once the effect has played.
            UpdatePanel();
        }
    }
}
