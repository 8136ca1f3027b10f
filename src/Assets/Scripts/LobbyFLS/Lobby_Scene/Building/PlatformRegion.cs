/*
 * Runs a pooled lobby region that holds PlatformBuilding children and, while locked, a progress
 * panel with up to three unlock-condition gauges and an activation button. OnUsed reads the
 * region's info from CoreManager, shows and activates the buildings only if the region is
 * unlocked, lets each building subscribe, and then subscribes itself. OnReturnToObjectPool removes
 * its own two listeners. Opening the platform selection window recomputes each condition, can mark
 * conditions achieved, writes the info back, and enables the button once all three are met. The
 * button and clicks queue request events. The activation result switches the region to its
 * unlocked layout.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 플랫폼 영역
/// </summary>
public class PlatformRegion : SelectionEntry, IPointerDownHandler, IPointerClickHandler
{
    #region Public Variables
    public Sprite TitleSprite;

    /// <summary>
    /// Must be set before OnUsed. Every CoreManager lookup and event comparison uses this key.
    /// </summary>
    [HideInInspector]
    public string RegionKey;
    #endregion

    #region Variables
    private GameObject _buildings;
    private GameObject _progressPanel;

    private Transform _trBuildings;

    private Button _btnActivation;

    /// <summary>
    /// A value type. Each row is filled completely before it is added to the dictionary, because
    /// copies taken out later cannot change the stored entry.
    /// </summary>
    private struct ProgressGUI
    {
        public GameObject Progress;
        public RectTransform RttrGauge;
        public TMPro.TextMeshProUGUI TxtCount;
    }
    private System.Collections.Generic.Dictionary<int, ProgressGUI> _progresses;

    /// <summary>
    /// Taken only from the gauge in "Progress 1" and used as the full size for all three gauges. It
    /// stays zero if that gauge is missing.
    /// </summary>
    private Vector2 _kDefaultGaugeSize;
    #endregion

    /// <summary>
    /// <see cref="SelectionEntry.Awake()"/>
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        var tsfm = transform.FindChild("Buildings");
        if (tsfm != null)
        {
            _buildings = tsfm.gameObject;
            _trBuildings = tsfm;
        }

        InitializeProgress();
    }

    /// <summary>
    /// <see cref="ObjectPoolEntry.OnUsed(UnityEngine.Transform)"/>
    /// </summary>
    public override void OnUsed(Transform parent)
    {
        // If the info or data lookup fails, this returns before subscribing, so such a region
        // never reacts to the window or activation events.
        base.OnUsed(parent);

        Common.RegionInfo info;
        if (!CoreManager.Instance.GetRegionInfo(RegionKey, out info))
            return;

        var regionData = CoreManager.Instance.GetRegionData(RegionKey);
        if (regionData == null)
            return;

        if (_buildings != null)
            _buildings.SetActive(info.Unlocked);

        // Buildings are activated before WakeUpBuildings subscribes them, so this first sync
        // happens without their listeners.
        if (info.Unlocked)
            ActivateBuildings();

        WakeUpBuildings();

        EventManager.Instance.AddListener<EvntLobbyPlatformSelectionWindow>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyRegionActivationResult>(OnEvent);
    }

    /// <summary>
    /// <see cref="ObjectPoolEntry.OnReturnToObjectPool()"/>
    /// </summary>
    public override void OnReturnToObjectPool()
    {
        // Removes the same two listeners that OnUsed added for this region.
        base.OnReturnToObjectPool();

        EventManager.Instance.RemoveListener<EvntLobbyPlatformSelectionWindow>(OnEvent);
        EventManager.Instance.RemoveListener<EvntLobbyRegionActivationResult>(OnEvent);
    }

    /// <summary>
    /// IPointerDownHandler.OnPointerDown
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    /// <summary>
    /// IPointerClickHandler.OnPointerClick
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        // A click on the region queues a region-info selection event instead of changing anything
        // locally.
        SendRegionInfoSelectionEvent();
    }

    /// <summary>
    /// <see cref="SelectionEntry.OnSelected"/>
    /// </summary>
    public override void OnSelected()
    {
    }

    /// <summary>
    /// <see cref="SelectionEntry.OnDeselected"/>
    /// </summary>
    public override void OnDeselected()
    {
    }

    /// <summary>
    /// The dictionary is always created, so later lookups never see null. If "Progress Panel" is
    /// missing, the rows and the activation button are never found.
    /// </summary>
    private void InitializeProgress()
    {
        _progresses = new System.Collections.Generic.Dictionary<int, ProgressGUI>(4);

        var tsfm = transform.FindChild("Progress Panel");
        if (tsfm == null)
            return;

        _progressPanel = tsfm.gameObject;

        var child = tsfm.FindChild("Progress 1");
        if (child != null)
        {
            ProgressGUI progress;
            progress = new ProgressGUI();
            progress.Progress = child.gameObject;

            var gauge = child.FindChild("Gauge");
            if (gauge != null)
                progress.RttrGauge = gauge as RectTransform;

            var count = child.FindChild("Count");
            if (count != null)
                progress.TxtCount = count.GetComponent<TMPro.TextMeshProUGUI>();

            if (progress.RttrGauge != null)
                _kDefaultGaugeSize = progress.RttrGauge.sizeDelta;

            _progresses.Add(1, progress);
        }

        child = tsfm.FindChild("Progress 2");
        if (child != null)
        {
            ProgressGUI progress;
            progress = new ProgressGUI();
            progress.Progress = child.gameObject;

            var gauge = child.FindChild("Gauge");
            if (gauge != null)
                progress.RttrGauge = gauge as RectTransform;

            var count = child.FindChild("Count");
            if (count != null)
                progress.TxtCount = count.GetComponent<TMPro.TextMeshProUGUI>();

            _progresses.Add(2, progress);
        }

        child = tsfm.FindChild("Progress 3");
        if (child != null)
        {
            ProgressGUI progress;
            progress = new ProgressGUI();
            progress.Progress = child.gameObject;

            var gauge = child.FindChild("Gauge");
            if (gauge != null)
                progress.RttrGauge = gauge as RectTransform;

            var count = child.FindChild("Count");
            if (count != null)
                progress.TxtCount = count.GetComponent<TMPro.TextMeshProUGUI>();

            _progresses.Add(3, progress);
        }

        child = tsfm.FindChild("Activation Button");
        if (child != null)
        {
            _btnActivation = child.GetComponent<Button>();
            if (_btnActivation != null)
            {
                // Clearing first leaves a click wired only to the activation request.
                _btnActivation.onClick.RemoveAllListeners();
                _btnActivation.onClick.AddListener(() =>
                {
                    SendRegionActivationRequestEvent();
                });
            }
        }
    }

    /// <summary>
    /// An unlocked region shows its buildings and hides the panel without saving anything. A locked
    /// one recomputes all three conditions, updates the button and saves the info.
    /// </summary>
    private void UpdateProgress()
    {
        Common.RegionInfo info;
        if (!CoreManager.Instance.GetRegionInfo(RegionKey, out info))
            return;

        if (info.Unlocked)
        {
            if (_buildings != null)
                _buildings.SetActive(true);

            if (_progressPanel != null)
                _progressPanel.SetActive(false);
        }
        else
        {
            // The flags are passed by ref so each row can switch its flag to true once its count
            // reaches the target. The button check and UpdateRegionInfo both see the new values.
            UpdateProgress(1, ref info.AchieveCondition1);
            UpdateProgress(2, ref info.AchieveCondition2);
            UpdateProgress(3, ref info.AchieveCondition3);

            var enableActivation = (info.Unlocked == false)
                                    && (info.AchieveCondition1 == true)
                                    && (info.AchieveCondition2 == true)
                                    && (info.AchieveCondition3 == true);

            // set activation button
            UpdateActivationButton(enableActivation);

            // 업데이트된 상태정보 저장
            CoreManager.Instance.UpdateRegionInfo(RegionKey, info);
        }
    }

    /// <summary>
    /// Leaves the flag unchanged if there is no row for the index, no StringBuilder, no region
    /// data, or an index outside 1 to 3. A condition is recorded as achieved only when its row
    /// exists.
    /// </summary>
    private void UpdateProgress(int index, ref bool achieved)
    {
        if (_progresses == null)
            return;

        ProgressGUI progress;
        if (!_progresses.TryGetValue(index, out progress))
            return;

        var sb = ResourceManager.Instance.StringBuilder;
        if (sb == null)
            return;

        var regionData = CoreManager.Instance.GetRegionData(RegionKey);
        if (regionData == null)
            return;

        int unlockCondition = -1;
        int unlockConditionInt1 = -1;
        string unlockConditionString1 = string.Empty;

        switch (index)
        {
            case 1:
                unlockCondition = regionData.unlock_condition1;
                unlockConditionInt1 = regionData.unlock_condition1_int_1;
                unlockConditionString1 = regionData.unlock_condition1_string_1;
                break;
            case 2:
                unlockCondition = regionData.unlock_condition2;
                unlockConditionInt1 = regionData.unlock_condition2_int_1;
                unlockConditionString1 = regionData.unlock_condition2_string_1;
                break;
            case 3:
                unlockCondition = regionData.unlock_condition3;
                unlockConditionInt1 = regionData.unlock_condition3_int_1;
                unlockConditionString1 = regionData.unlock_condition3_string_1;
                break;
            default:
                return;
        }

        // A condition already achieved is not counted again. It shows a full gauge and the
        // localized "complete" text.
        if (achieved)
        {
            if (progress.Progress != null)
                progress.Progress.SetActive(true);

            if (progress.RttrGauge != null)
                progress.RttrGauge.sizeDelta = _kDefaultGaugeSize;

            if (progress.TxtCount != null)
                progress.TxtCount.SetText(I2.Loc.ScriptLocalization.Get("Common/complete"));
        }
        else
        {
            // A condition type of 0 or less hides the row and leaves its flag false.
            if (unlockCondition > 0)
            {
                var count = GameLogicUtility.CalculateRegionUnlockConditionCount(unlockCondition, unlockConditionInt1, unlockConditionString1);

                if (progress.Progress != null)
                    progress.Progress.SetActive(true);

                // The check on the target avoids division by zero. For example, a count of 3
                // against 10 fills 30% of the width, and 15 against 10 clamps to 100%.
                if (progress.RttrGauge != null && unlockConditionInt1 > 0)
                {
                    var percent = Mathf.Clamp01(count / (float)unlockConditionInt1);
                    var gaugeSizeX = percent * _kDefaultGaugeSize.x;

                    progress.RttrGauge.sizeDelta = new Vector2(gaugeSizeX, _kDefaultGaugeSize.y);
                }

                sb.Length = 0;
                // Reaching the target shows "complete" and sets the flag. Otherwise it shows count
                // and target, for example "1,200/5,000". A target of 0 or less counts as complete
                // at once.
                if (count >= unlockConditionInt1)
                {
                    sb.Append(I2.Loc.ScriptLocalization.Get("Common/complete"));
                    achieved = true;
                }
                else
                    sb.AppendFormat("{0:N0}/{1:N0}", count, unlockConditionInt1);

                if (progress.TxtCount != null)
                    progress.TxtCount.SetText(sb.ToString());
            }
            else
            {
                if (progress.Progress != null)
                    progress.Progress.SetActive(false);
            }
        }
    }

    private void UpdateActivationButton(bool enable)
    {
        if (_btnActivation != null)
            _btnActivation.interactable = enable;
    }

    /// <summary>
    /// Visits direct children only. Nested PlatformBuildings are not reached.
    /// </summary>
    private void WakeUpBuildings()
    {
        if (_trBuildings == null)
            return;

        for (int i = 0; i < _trBuildings.childCount; ++i)
        {
            var child = _trBuildings.GetChild(i);
            if (child == null)
                continue;

            var platformBuilding = child.GetComponent<PlatformBuilding>();
            if (platformBuilding == null)
                continue;

            platformBuilding.OnRegionCreated();
        }
    }

    private void ActivateBuildings()
    {
        if (_trBuildings == null)
            return;

        for (int i = 0; i < _trBuildings.childCount; ++i)
        {
            var child = _trBuildings.GetChild(i);
            if (child == null)
                continue;

            var platformBuilding = child.GetComponent<PlatformBuilding>();
            if (platformBuilding == null)
                continue;

            platformBuilding.OnRegionActivated();
        }
    }

    /// <summary>
    /// Sends this region's activation request through a pooled event. If GetEvent returns none,
    /// nothing is sent.
    /// </summary>
    private void SendRegionActivationRequestEvent()
    {
        var evnt = EventManager.Instance.GetEvent<EvntLobbyRegionActivationRequest>();
        if (evnt == null)
            return;

        evnt.RegionKey = RegionKey;

        EventManager.Instance.QueueEvent(evnt);
    }

    private void SendRegionInfoSelectionEvent()
    {
        var evnt = EventManager.Instance.GetEvent<EvntInputSelectRegionInfo>();
        if (evnt == null)
            return;

        evnt.RegionKey = RegionKey;

        EventManager.Instance.QueueEvent(evnt);
    }

    #region Event Handlers
    /// <summary>
    /// Recomputes only when the window opens. Closing it changes nothing here.
    /// </summary>
    private void OnEvent(EvntLobbyPlatformSelectionWindow e)
    {
        if (e.Open)
            UpdateProgress();
    }

    /// <summary>
    /// Only the region with the matching key switches its layout. Every subscribed region then
    /// re-reads its info and, if unlocked, re-activates its buildings. A null result key throws on
    /// Equals.
    /// </summary>
    private void OnEvent(EvntLobbyRegionActivationResult e)
    {
        if (e.RegionKey.Equals(RegionKey))
        {
            if (_buildings != null)
                _buildings.SetActive(true);

            if (_progressPanel != null)
                _progressPanel.SetActive(false);
        }

        Common.RegionInfo info;
        if (CoreManager.Instance.GetRegionInfo(RegionKey, out info))
        {
            if (info.Unlocked)
                ActivateBuildings();
        }
    }
    #endregion
}
