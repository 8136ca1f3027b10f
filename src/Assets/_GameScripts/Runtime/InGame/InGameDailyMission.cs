/*
 * Drives the in-game daily mission HUD, which has a sliding notification panel and a smaller
 * normal panel, and ticks the active mission object each frame. OnStartGame loads the mission
 * data, fills both panels, primes the threshold flags and builds the mission from its category. It
 * then slides the notification in. Update events refresh both panels and may start a notice
 * sequence at 25%, 50%, 75% or completion. Ready, pause and resume events restart, stop or replace
 * the coroutines that animate both panels. Every path that starts a new animation first calls
 * StopAllCoroutines, so the shared RectTransforms are only ever driven by one animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Collections;
using TMPro;
using DarkTonic.MasterAudio;

public class InGameDailyMission : InGameBase
{
    public Vector2 NormalEnterPosition;
    public Vector2 NormalEnterDestination;
    public Vector2 EnterPosition;
    public Vector2 ExitPosition;

    /// <summary>
    /// Child objects and components are looked up by path once in Awake. Any of them may stay null
    /// if the child is absent, so every use is null-checked.
    /// </summary>
    GameObject _normalPanel;
    GameObject _checkNotification;
    GameObject _checkNormal;
    GameObject _completeCoverNoti;
    RectTransform _rttrNotification;
    RectTransform _rttrNormal;
    CanvasGroup _cgNormal;
    Image _imgNotiProgressGauge;
    Image _imgNotiMissionIcon;
    Image _imgNormalMissionIcon;
    Image _imgNormalGauge;
    Animator _animatorNotiCompleteCover;
    TextMeshProUGUI _txtNotiProgress;
    TextMeshProUGUI _txtNormalMissionTitle;
    TextMeshProUGUI _txtNormalProgress;

    /// <summary>
    /// Row for the current mission, set in OnStartGame. GetTotalCount and both panel updates read
    /// its counts, icon index and localisation key.
    /// </summary>
    GameDataEditor.GDEDailyMissionData _data;
    DailyMission _mission;

    /// <summary>
    /// Each flag records that the notice for that threshold has already been shown in this game, so
    /// CheckNotification fires each one at most once.
    /// </summary>
    bool _notification25;
    bool _notification50;
    bool _notification75;
    bool _notificationComplete;
    /// <summary>
    /// True while NoticePanelProcess runs. It stops the end of the ready phase from cancelling a
    /// notice that is in progress.
    /// </summary>
    bool _notificationProcess;
    /// <summary>
    /// Gates Update and every event handler. It stays false when the tutorial is not done or there
    /// is no mission, so the HUD then ignores all events.
    /// </summary>
    bool _active;

    protected override void Awake()
    {
        base.Awake();

        InitializeNotificationPanel();
        InitializeNormalPanel();

        // Listeners are added in Awake, before any OnStartGame, so the handlers exist from the
        // start and rely on _active to ignore events early.
        EventManager.Instance.AddListener<EvntGameDailyMissionUpdate>(OnEvent);
        EventManager.Instance.AddListener<EvntGameInGameReadyProcess>(OnEvent);
        EventManager.Instance.AddListener<EvntGamePause>(OnEvent);
        EventManager.Instance.AddListener<EvntGameResume>(OnEvent);
    }

    void Update()
    {
        // Ticks the mission only after OnStartGame has set up a mission for this game. Unmatched
        // categories leave _mission null.
        if (_active == false)
            return;

        if (_mission != null)
            _mission.Update();
    }

    protected override void Register()
    {
        // Makes this component available through UIManager under the DailyMission GUI type.
        Common.InGameGUIInfo info = new Common.InGameGUIInfo(this.gameObject, this);
        UIManager.Instance.RegisterIngameGUI(Common.InGameGUIType.DailyMission, info);
    }

    public override void OnStartGame()
    {
        // Cleared first so that both early returns below leave the HUD inactive.
        _active = false;

        if (CoreManager.Instance.IsDoneUserBehaviour(Common.UserBehaviourCheckType.Tutorial_Ingame_Steering) == false)
        {
            if (_normalPanel != null)
                _normalPanel.SetActive(false);

            return;
        }

        Common.DailyMissionInfo info = CoreManager.Instance.GetDailyMissionInfo();

        // A category of zero or less is treated as "no mission today". The panels are then left
        // untouched and the HUD stays inactive.
        if (info.Category <= 0)
            return;

        // Must come before the panel updates and GetTotalCount, which all read _data.
        _data = CoreManager.Instance.GetDailyMissionData(info.Category, info.SubCategory);
        _notificationProcess = false;
        _active = true;

        if (_cgNormal != null)
            _cgNormal.alpha = 1f;

        // The normal panel stays hidden until EnterNormalPanelProcess shows it after the
        // notification slides back out.
        if (_normalPanel != null)
            _normalPanel.SetActive(false);

        UpdatePanel(info);
        UpdateNormalPanel(info);
        InitiateNotification(info);
        InitiateMission(info.Category, info.SubCategory);

        // Slides the notification panel in at once. The exit and the normal panel come later from
        // StartGameProcess, when the ready phase ends.
        StartCoroutine(PanelEnterProcess());
    }

    public override void OnEndGame()
    {
        if (_mission != null)
        {
            // Disposes of the mission object and stops all panel animations so that nothing
            // carries over to the next game.
            _mission.OnDestroy();
            _mission = null;
        }

        StopAllCoroutines();
    }

    void UpdatePanel(Common.DailyMissionInfo info)
    {
        StringBuilder builder = ResourceManager.Instance.StringBuilder;
        int totalCount = GetTotalCount(info.Level);
        // The text shows the count capped at the target, so 12 of 10 reads "(10/10)". The gauge
        // below uses the raw count, clamped to 0–1 instead.
        int count = Mathf.Min(info.CurrentCount, totalCount);

        // icon
        if (_imgNotiMissionIcon != null && _data != null)
        {
            _imgNotiMissionIcon.sprite = ResourceManager.Instance.GetDailyMissionIcon(_data.icon_index);
        }

        // count text
        if (_txtNotiProgress != null && builder != null && _data != null)
        {
            // The shared builder is reset before each use because other code uses it as well. The
            // first format builds the localisation key and the second builds the display line.
            builder.Length = 0;
            builder.AppendFormat("DailyMission/{0}_progress", _data.Key);

            string progress = I2.Loc.ScriptLocalization.Get(builder.ToString());
            
            builder.Length = 0;
            builder.AppendFormat("{0} ({1:N0}/{2:N0})", progress, count, totalCount);

            _txtNotiProgress.SetText(builder.ToString());
        }

        // gauge
        if (_imgNotiProgressGauge != null)
        {
            float progress = Mathf.Clamp01((float)(info.CurrentCount) / (float)(totalCount));
            _imgNotiProgressGauge.fillAmount = progress;
        }

        // check
        if (_checkNotification != null)
        {
            // The check mark and the complete cover both simply mirror the completion state on
            // every refresh.
            _checkNotification.SetActive(info.Complete);
        }

        if (_completeCoverNoti != null)
        {
            _completeCoverNoti.SetActive(info.Complete);
        }
    }

    /// <summary>
    /// Decides whether this progress update deserves a notice. It plays the sound and restarts the
    /// notice sequence only when a new threshold is crossed.
    /// </summary>
    void CheckNotification(Common.DailyMissionInfo info)
    {
        bool enableNotification = false;

        if (info.Complete == true)
        {
            if (_notificationComplete == false)
            {
                // Completion marks every lower threshold as shown too. That way a later update
                // can't fire a 25/50/75 notice after the complete one.
                _notification25 = true;
                _notification50 = true;
                _notification75 = true;
                _notificationComplete = true;

                enableNotification = true;
            }
        }
        else
        {
            int count = info.CurrentCount;
            int totalCount = GetTotalCount(info.Level);

            // A missing level or missing data gives a target of 0. No threshold can then be
            // checked, so no notice is shown.
            if (totalCount <= 0)
                return;

            float progress = (float)(count) / (float)(totalCount);

            // The else-if chain checks only the first threshold that has not fired yet, so one
            // update gives at most one notice. Example: with 2/20 already shown as nothing, an
            // update to 16/20 (0.8) fires only the 25% notice. The 50% and 75% notices wait for
            // later updates that are still at or above those values.
            if (_notification25 == false)
            {
                if (progress >= 0.25f)
                {
                    _notification25 = true;
                    enableNotification = true;
                }
            }
            else if (_notification50 == false)
            {
                if (progress >= 0.5f)
                {
                    _notification50 = true;
                    enableNotification = true;
                }
            }
            else if (_notification75 == false)
            {
                if (progress >= 0.75f)
                {
                    _notification75 = true;
                    enableNotification = true;
                }
            }
        }

        if (enableNotification == true)
        {
            string sound = info.Complete ? "GUI_Ingame_DM_Complete" : "GUI_Ingame_DM_Appear";
            MasterAudio.PlaySoundAndForget(sound);

            // Cancels whatever enter, exit or earlier notice animation is running, so the new
            // sequence starts from a known position.
            StopAllCoroutines();
            StartCoroutine(NoticePanelProcess());
        }
    }

    /// <summary>
    /// Caches the normal panel's parts by child path. If "Normal" is missing, everything for it
    /// stays null and the panel is never shown.
    /// </summary>
    void InitializeNormalPanel()
    {
        Transform normalPanel = transform.FindChild("Normal");

        if (normalPanel == null)
            return;

        _normalPanel = normalPanel.gameObject;
        _rttrNormal = normalPanel as RectTransform;
        _cgNormal = normalPanel.GetComponent<CanvasGroup>();

        Transform icon = normalPanel.FindChild("Icon");

        if (icon != null)
            _imgNormalMissionIcon = icon.GetComponent<Image>();

        Transform check = normalPanel.FindChild("Icon/Check");

        if (check != null)
            _checkNormal = check.gameObject;

        Transform gauge = normalPanel.FindChild("Gauge");

        if (gauge != null)
            _imgNormalGauge = gauge.GetComponent<Image>();

        Transform title = normalPanel.FindChild("Title");

        if (title != null)
            _txtNormalMissionTitle = title.GetComponent<TextMeshProUGUI>();

        Transform count = normalPanel.FindChild("Count");

        if (count != null)
            _txtNormalProgress = count.GetComponent<TextMeshProUGUI>();
    }

    void UpdateNormalPanel(Common.DailyMissionInfo info)
    {
        // Same counting rules as UpdatePanel. The count is capped at the target for the text, and
        // the gauge uses the clamped raw ratio.
        int totalCount = GetTotalCount(info.Level);
        int count = Mathf.Min(info.CurrentCount, totalCount);
        StringBuilder builder = ResourceManager.Instance.StringBuilder;

        if (_imgNormalMissionIcon != null)
        {
            _imgNormalMissionIcon.sprite = ResourceManager.Instance.GetDailyMissionIcon(_data.icon_index);
        }

        if (_checkNormal != null)
        {
            _checkNormal.SetActive(info.Complete);
        }

        if (_imgNormalGauge != null)
        {
            float progress = Mathf.Clamp01((float)(info.CurrentCount) / (float)(totalCount));
            _imgNormalGauge.fillAmount = progress;
        }

        if (_txtNormalMissionTitle != null && builder != null)
        {
            builder.Length = 0;
            builder.AppendFormat("DailyMission/{0}_progress", _data.Key);

            _txtNormalMissionTitle.SetText(I2.Loc.ScriptLocalization.Get(builder.ToString()));
        }

        if (_txtNormalProgress != null)
        {
            builder.Length = 0;
            builder.AppendFormat("{0:N0}/{1:N0}", count, totalCount);

            _txtNormalProgress.SetText(builder.ToString());
        }
    }

    /// <summary>
    /// Shows the normal panel and slides it leftward from NormalEnterPosition to
    /// NormalEnterDestination while fading it in.
    /// </summary>
    IEnumerator EnterNormalPanelProcess()
    {
        if (_normalPanel != null)
            _normalPanel.SetActive(true);

        if (_rttrNormal == null)
            yield break;

        if (_cgNormal != null)
            _cgNormal.alpha = 0f;

        _rttrNormal.anchoredPosition = NormalEnterPosition;

        // Speed starts at 200 units/s and drops by 200 each second, down to a floor of 100 that it
        // reaches after 0.5 s. Alpha rises 2 per second, so it is full after 0.5 s if the slide
        // lasts that long.
        float kEnterDecceleration = 200f;
        float kEnterMinSpeed = 100f;
        float kEnterSpeed = 200f;
        float kEnterAlphaSpeed = 2f;
        float decceleration = 0f;
        Vector2 destination = NormalEnterDestination;

        // Runs until x is within 0.1 of the destination. The clamp below keeps x between the
        // destination and start, so it can't overshoot. This relies on the destination x being the
        // smaller of the two.
        while (Mathf.Abs(_rttrNormal.anchoredPosition.x - destination.x) > 0.1f)
        {
            decceleration += kEnterDecceleration * Time.deltaTime;
            float mamount = Mathf.Max(kEnterMinSpeed, kEnterSpeed - decceleration);
            mamount *= Time.deltaTime;

            Vector2 ap = _rttrNormal.anchoredPosition - new Vector2(mamount, 0f);
            ap.x = Mathf.Clamp(ap.x, NormalEnterDestination.x, NormalEnterPosition.x);
            _rttrNormal.anchoredPosition = ap;

            if (_cgNormal != null)
            {
                float aamount = kEnterAlphaSpeed * Time.deltaTime;
                _cgNormal.alpha = Mathf.Clamp01(_cgNormal.alpha + aamount);
            }

            yield return null;
        }

        // Snaps to the exact end values, since the loop stops up to 0.1 short.
        _rttrNormal.anchoredPosition = destination;

        if (_cgNormal != null)
            _cgNormal.alpha = 1f;
    }

    /// <summary>
    /// Caches the notification panel's parts. A missing "Notification" child leaves
    /// _rttrNotification null, and NoticePanelProcess checks for that.
    /// </summary>
    void InitializeNotificationPanel()
    {
        Transform notification = transform.FindChild("Notification");

        if (notification == null)
            return;

        _rttrNotification = notification as RectTransform;

        Transform icon = notification.FindChild("Icon");

        if (icon != null)
            _imgNotiMissionIcon = icon.GetComponent<Image>();

        Transform gauge = notification.FindChild("Gauge");

        if (gauge != null)
            _imgNotiProgressGauge = gauge.GetComponent<Image>();

        Transform checkbox = notification.FindChild("Checkbox/Check");

        if (checkbox != null)
            _checkNotification = checkbox.gameObject;

        Transform title = notification.FindChild("Title");

        if (title != null)
            _txtNotiProgress = title.GetComponent<TextMeshProUGUI>();

        Transform cover = notification.FindChild("Complete Cover");

        if (cover != null)
        {
            _completeCoverNoti = cover.gameObject;
            _animatorNotiCompleteCover = cover.GetComponent<Animator>();
        }
    }

    /// <summary>
    /// Sets the threshold flags to match progress at game start, so thresholds already passed do
    /// not give a notice again.
    /// </summary>
    void InitiateNotification(Common.DailyMissionInfo info)
    {
        _notification25 = false;
        _notification50 = false;
        _notification75 = false;
        _notificationComplete = false;

        if (info.Complete == true)
        {
            _notification25 = true;
            _notification50 = true;
            _notification75 = true;
            _notificationComplete = true;
        }
        else
        {
            int count = info.CurrentCount;
            int totalCount = GetTotalCount(info.Level);

            if (totalCount <= 0)
                return;

            float progress = (float)(count) / (float)(totalCount);

            // These tests are strict while CheckNotification uses >=. Exactly 5/20 (0.25) at start
            // therefore leaves the 25% flag clear, and the next update at that count will still
            // fire the 25% notice.
            if (progress > 0.25f)
                _notification25 = true;

            if (progress > 0.5f)
                _notification50 = true;

            if (progress > 0.75f)
                _notification75 = true;
        }
    }

    /// <summary>
    /// Runs when the ready phase ends. It keeps the starting notification up for 1.5 s, slides it
    /// back out, then brings in the normal panel.
    /// </summary>
    IEnumerator StartGameProcess()
    {
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(PanelExitProcess());
        yield return StartCoroutine(EnterNormalPanelProcess());
    }

    /// <summary>
    /// Hides the normal panel and slides the notification in. It then triggers the cover animation,
    /// holds for 5 s, slides the notification out and brings the normal panel back.
    /// </summary>
    IEnumerator NoticePanelProcess()
    {
        if (_rttrNotification == null)
            yield break;

        _notificationProcess = true;

        if (_normalPanel != null)
            _normalPanel.SetActive(false);

        yield return StartCoroutine(PanelEnterProcess());

        if (_animatorNotiCompleteCover != null)
        {
            _animatorNotiCompleteCover.SetTrigger("Active");
        }

        yield return new WaitForSeconds(5f);

        yield return StartCoroutine(PanelExitProcess());
        yield return StartCoroutine(EnterNormalPanelProcess());

        _notificationProcess = false;
    }

    /// <summary>
    /// Moves the notification from EnterPosition to ExitPosition by decreasing x. It ends at
    /// ExitPosition, where the notice stays during its 5 s hold.
    /// </summary>
    IEnumerator PanelEnterProcess()
    {
        // Speed starts at 800 units/s, loses 300 each second and is floored at 250, which it
        // reaches after about 1.83 s. At 60 fps the first frame moves (800 − 5) × 1/60 ≈ 13.3
        // units.
        float kDeceleration = 300f;
        float kMinSpeed = 250f;
        float kSpeed = 800f;

        float acceleration = 0f;
        Vector2 position = EnterPosition;

        _rttrNotification.anchoredPosition = position;

        while (Mathf.Abs(ExitPosition.x - position.x) > 0.1f)
        {
            acceleration += kDeceleration * Time.deltaTime;
            float amount = Mathf.Max(kMinSpeed, kSpeed - acceleration) * Time.deltaTime;

            // Only x changes; y comes from EnterPosition. The clamp assumes ExitPosition.x ≤
            // EnterPosition.x.
            position.x = Mathf.Clamp(position.x - amount, ExitPosition.x, EnterPosition.x);
            _rttrNotification.anchoredPosition = position;

            yield return null;
        }

        _rttrNotification.anchoredPosition = ExitPosition;
    }

    /// <summary>
    /// Reverse of PanelEnterProcess. It moves x up from ExitPosition to EnterPosition, speeding up
    /// from 400 units/s by 1000 each second, so after 1 s it moves at 1400 units/s.
    /// </summary>
    IEnumerator PanelExitProcess()
    {
        float kAceleration = 1000f;
        float kStartSpeed = 400f;

        float acceleration = 0f;
        Vector2 position = ExitPosition;

        _rttrNotification.anchoredPosition = position;

        while (Mathf.Abs(EnterPosition.x - position.x) > 0.1f)
        {
            acceleration += kAceleration * Time.deltaTime;
            float amount = (kStartSpeed + acceleration) * Time.deltaTime;

            position.x = Mathf.Clamp(position.x + amount, ExitPosition.x, EnterPosition.x);
            _rttrNotification.anchoredPosition = position;

            yield return null;
        }

        _rttrNotification.anchoredPosition = EnterPosition;
    }

    /// <summary>
    /// Builds the mission object that tracks this category. Category/sub-category pairs that no
    /// case matches leave _mission null, so Update then does nothing.
    /// </summary>
    void InitiateMission(int category, int sub_category)
    {
        // Any previous mission is disposed of first, so its OnDestroy runs before it is replaced.
        if (_mission != null)
        {
            _mission.OnDestroy();
            _mission = null;
        }

        switch (category)
        {
            case 1:
                if (sub_category == 1 || sub_category == 2)
                {
                    _mission = new DMDestroyCitizen(category, sub_category);
                }
                else if (sub_category == 3 || sub_category == 4)
                {
                    _mission = new DMDestroyCityObject(category, sub_category);
                }
                break;

            case 11:
                _mission = new DMDestroyCitizen(category, sub_category);
                break;

            case 12:
                _mission = new DMDestroyCityObject(category, sub_category);
                break;

            case 13:
                _mission = new DMDestroyCitizen(category, sub_category);
                break;

            case 21:
                if (sub_category == 1)
                {
                    _mission = new DMViewerCount(category, sub_category);
                }
                else if (sub_category == 2)
                {
                    _mission = new DMGameTime(category, sub_category);
                }
                else if (sub_category == 3)
                {
                    _mission = new DMCrimeMeter(category, sub_category);
                }
                break;

            case 31:
                _mission = new DMDamage(category, sub_category);
                break;

            case 41:
                _mission = new DMPassTrap(category, sub_category);
                break;

            case 42:
                _mission = new DMNearMiss(category, sub_category);
                break;

            case 43:
                _mission = new DMJumpDistance(category, sub_category);
                break;
        }

        if (_mission != null)
        {
            // Initiate runs only after construction, and only when some case matched.
            _mission.Initiate();
        }
    }

    /// <summary>
    /// Maps levels 1–3 to the data's target counts. Any other level, or missing data, gives 0.
    /// </summary>
    int GetTotalCount(int level)
    {
        if (_data == null)
            return 0;

        switch (level)
        {
            case 1:
                return _data.lv1_count;

            case 2:
                return _data.lv2_count;

            case 3:
                return _data.lv3_count;
        }

        return 0;
    }

    #region EventHandler
    /// <summary>
    /// Refreshes both panels before CheckNotification, so a notice that starts shows the new
    /// values.
    /// </summary>
    void OnEvent(EvntGameDailyMissionUpdate e)
    {
        if (_active == false)
            return;

        UpdatePanel(e.DailyMission);
        UpdateNormalPanel(e.DailyMission);
        CheckNotification(e.DailyMission);
    }

    void OnEvent(EvntGameInGameReadyProcess e)
    {
        if (_active == false)
            return;

        // Only the end of the ready phase matters. It is ignored while a notice runs, so that
        // sequence can finish and bring in the normal panel itself.
        if (e.Phase.Equals(EvntGameInGameReadyProcess.PhaseType.End) == true)
        {
            if (_notificationProcess == false)
            {
                StopAllCoroutines();
                StartCoroutine(StartGameProcess());
            }
        }
    }

    void OnEvent(EvntGamePause e)
    {
        if (_active == false)
            return;

        // Stops every animation, hides the normal panel and snaps the notification to
        // ExitPosition.
        StopAllCoroutines();

        if (_normalPanel != null)
            _normalPanel.SetActive(false);

        if (_rttrNotification != null)
            _rttrNotification.anchoredPosition = ExitPosition;
    }

    void OnEvent(EvntGameResume e)
    {
        if (_active == false)
            return;

        // Resume is ignored unless the game is actually in progress.
        if (GameManager.Instance.Phase != Common.InGamePhaseType.InProgress)
            return;

        // Snaps the notification to EnterPosition and then slides in the normal panel, without
        // replaying a notice that was cut off by the pause.
        if (_rttrNotification != null)
            _rttrNotification.anchoredPosition = EnterPosition;

        StopAllCoroutines();
        StartCoroutine(EnterNormalPanelProcess());
    }
#endregion
}
