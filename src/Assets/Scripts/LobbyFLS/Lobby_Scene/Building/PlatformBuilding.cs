/*
 * Drives one clickable platform building in the lobby, identified by DataKey. It shows or hides
 * optional child visuals (selection, outline, active sign, sign, lock), sets the Animator's
 * "Select" bool and "Activate" trigger, and draws a reward progress gauge. Awake caches children
 * by fixed names. PlatformRegion later calls OnRegionCreated to subscribe to lobby events and, if
 * the region is unlocked, OnRegionActivated to match the visuals to CoreManager's current platform
 * key and stored platform info. A click only queues an EvntInputSelectPlatform event. The building
 * changes its selection only when the select or window events come back through OnEvent.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 플랫폼 건물
/// </summary>
public class PlatformBuilding : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
    #region Public Variables
    /// <summary>
    /// Looks up this building's info and data in CoreManager and is compared with the current and
    /// selected platform keys. It is also passed as the final argument of the selection sound call.
    /// </summary>
    public string DataKey;
    #endregion

    #region Variables
    /// <summary>
    /// Each cached child may stay null if that child is absent, and every use checks for null
    /// first.
    /// </summary>
    private GameObject _selection;
    private GameObject _outline;
    private GameObject _activeSign;
    private GameObject _sign;
    private GameObject _lock;
    private Animator _animator;

    private GameObject _progress;
    private RectTransform _rttrProgress;
    private TMPro.TextMeshProUGUI _txtProgress;

    /// <summary>
    /// True between OnSelected and the next deselection, so that deselection work only runs on the
    /// building that was selected.
    /// </summary>
    private bool _selected;
    /// <summary>
    /// Full width of the gauge fill, read once before any resize, and used as the 100% width. It
    /// stays 0 if the gauge is missing or is not a RectTransform, and then the fill collapses to
    /// zero width.
    /// </summary>
    private float _kDefaultProgressGaugeWidth;
    #endregion

    #region MonoBehaviour Methods
    /// <summary>
    /// Caches the Animator and the child objects, then sets up the progress UI. The other methods
    /// read these fields, so Awake must run first.
    /// </summary>
    private void Awake()
    {
        _animator = GetComponent<Animator>();

        var tsfm = transform.FindChild("Selection");
        if (tsfm != null)
            _selection = tsfm.gameObject;

        tsfm = transform.FindChild("Outline");
        if (tsfm != null)
            _outline = tsfm.gameObject;

        tsfm = transform.FindChild("Active Sign");
        if (tsfm != null)
            _activeSign = tsfm.gameObject;

        tsfm = transform.FindChild("Lock");
        if (tsfm != null)
            _lock = tsfm.gameObject;

        tsfm = transform.FindChild("Sign");
        if (tsfm != null)
            _sign = tsfm.gameObject;

        InitializeProgress();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Does not change local state. Selection happens only when the queued input comes back as an
    /// EvntLobbyPlatformSelect.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        SendSelectionEvent();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Marks the building selected and shows its selection visuals. Any selection sound still
    /// playing is stopped before the new one starts, so repeated selections don't stack copies.
    /// </summary>
    private void OnSelected()
    {
        _selected = true;

        if (_animator != null)
            _animator.SetBool("Select", true);

        if (_selection != null)
            _selection.SetActive(true);

        if (_sign != null)
            _sign.SetActive(true);

        // 사운드 재생
        MasterAudio.StopAllOfSound("Platform_Selection");
        MasterAudio.PlaySoundAndForget("Platform_Selection", 1f, null, 0f, DataKey);
    }

    /// <summary>
    /// Reverses OnSelected without sound. It leaves the outline and active sign alone, because
    /// those follow activation, not selection.
    /// </summary>
    private void OnDeselected()
    {
        _selected = false;

        if (_animator != null)
            _animator.SetBool("Select", false);

        if (_selection != null)
            _selection.SetActive(false);

        if (_sign != null)
            _sign.SetActive(false);
    }

    /// <summary>
    /// Subscribes this building's three handlers. Each call adds them to EventManager again.
    /// </summary>
    public void OnRegionCreated()
    {
        EventManager.Instance.AddListener<EvntLobbyPlatformActivate>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyPlatformSelect>(OnEvent);

        EventManager.Instance.AddListener<EvntLobbyPlatformSelectionWindow>(OnEvent);
    }

    /// <summary>
    /// Syncs every visual to CoreManager's state. It returns before touching anything if no current
    /// platform key is set.
    /// </summary>
    public void OnRegionActivated()
    {
        var currentPlatformKey = CoreManager.Instance.CurrentPlatformKey;

        if (string.IsNullOrEmpty(currentPlatformKey))
            return;

        var isCurrentActivated = currentPlatformKey.Equals(DataKey);

        Common.PlatformInfo platformInfo;
        // The lock is updated only if the info lookup succeeds. Otherwise it keeps its previous
        // state.
        if (CoreManager.Instance.GetPlatformInfo(DataKey, out platformInfo))
        {
            if (_lock != null)
                _lock.SetActive(!platformInfo.Unlocked);
        }

        if (_selection != null)
            _selection.SetActive(false);

        if (_sign != null)
            _sign.SetActive(false);

        if (_outline != null)
            _outline.SetActive(isCurrentActivated);

        if (_activeSign != null)
            _activeSign.SetActive(isCurrentActivated);

        // Refreshes the gauge whether or not this is the current platform.
        UpdateProgress();

        // For the current platform, a brand-new entry plays "Activate" and asks CoreManager to
        // mark it touched, and the building is then selected. Any other platform is deselected
        // only if it was selected.
        if (isCurrentActivated)
        {
            if (platformInfo.BrandNew)
            {
                if (_animator != null)
                    _animator.SetTrigger("Activate");

                CoreManager.Instance.RequestMarkPlatformTouched(DataKey);
            }

            OnSelected();
        }
        else
        {
            if (_selected)
                OnDeselected();
        }
    }

    /// <summary>
    /// Maps reward numbers 1 to 6 to their "On" icons, matching AchieveReward1 to AchieveReward6.
    /// Icons without a child have no entry.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, GameObject> _progressOnIcons;
    private const int kProgressOnIconCount = 6;

    /// <summary>
    /// Uses the shared StringBuilder from ResourceManager, resetting its Length before each use. If
    /// the builder is null, no reward icons are registered, but the gauge and count text are still
    /// cached.
    /// </summary>
    private void InitializeProgress()
    {
        var sb = ResourceManager.Instance.StringBuilder;

        _progressOnIcons = new System.Collections.Generic.Dictionary<int, GameObject>(kProgressOnIconCount);

        var tsfm = transform.FindChild("Progress");
        if (tsfm != null)
            _progress = tsfm.gameObject;

        if (sb != null)
        {
            for (int i = 1; i <= kProgressOnIconCount; ++i)
            {
                sb.Length = 0;
                // For example, i = 3 gives the path "Progress/3/On".
                sb.AppendFormat("Progress/{0}/On", i);

                tsfm = transform.FindChild(sb.ToString());
                if (tsfm == null)
                    continue;

                _progressOnIcons.Add(i, tsfm.gameObject);
            }
        }

        tsfm = transform.FindChild("Progress/Gauge/Current");
        if (tsfm != null)
        {
            // The cast yields null for a plain Transform, which leaves the default width at 0.
            _rttrProgress = tsfm as RectTransform;

            if (_rttrProgress != null)
                _kDefaultProgressGaugeWidth = _rttrProgress.sizeDelta.x;
        }

        tsfm = transform.FindChild("Progress/Gauge/Count");
        if (tsfm != null)
            _txtProgress = tsfm.GetComponent<TMPro.TextMeshProUGUI>();
    }

    /// <summary>
    /// Returns early when the info or data lookup fails. A locked platform hides its progress and
    /// stops here, so icons and gauge keep their old values.
    /// </summary>
    private void UpdateProgress()
    {
        Common.PlatformInfo platformInfo;
        if (!CoreManager.Instance.GetPlatformInfo(DataKey, out platformInfo))
            return;

        var platformData = CoreManager.Instance.GetPlatformData(DataKey);
        if (platformData == null)
            return;

        if (_progress != null)
            _progress.SetActive(platformInfo.Unlocked);

        if (!platformInfo.Unlocked)
            return;

        if (_progressOnIcons != null)
        {
            GameObject iconObj;

            if (_progressOnIcons.TryGetValue(1, out iconObj) && iconObj != null)
                iconObj.SetActive(platformInfo.AchieveReward1);
            if (_progressOnIcons.TryGetValue(2, out iconObj) && iconObj != null)
                iconObj.SetActive(platformInfo.AchieveReward2);
            if (_progressOnIcons.TryGetValue(3, out iconObj) && iconObj != null)
                iconObj.SetActive(platformInfo.AchieveReward3);
            if (_progressOnIcons.TryGetValue(4, out iconObj) && iconObj != null)
                iconObj.SetActive(platformInfo.AchieveReward4);
            if (_progressOnIcons.TryGetValue(5, out iconObj) && iconObj != null)
                iconObj.SetActive(platformInfo.AchieveReward5);
            if (_progressOnIcons.TryGetValue(6, out iconObj) && iconObj != null)
                iconObj.SetActive(platformInfo.AchieveReward6);
        }

        var sb = ResourceManager.Instance.StringBuilder;

        // The fill ratio is TotalViewer over the sixth reward's threshold, clamped to 0..1. For
        // example, 750 / 1000 gives 0.75, the text "75%", and a fill 0.75 times the default width.
        // Counts above the threshold stay at 100%.
        float percent = Mathf.Clamp01((int)platformInfo.TotalViewer / (float)platformData.reward_6_threshold);
        // Flooring shows 99.9% as 99, so 100% appears only at or above the threshold.
        int percentInt = Mathf.FloorToInt(percent * 100f);
        float gaugeSizeX = percent * _kDefaultProgressGaugeWidth;

        if (_txtProgress != null && sb != null)
        {
            sb.Length = 0;
            sb.AppendFormat("{0}%", percentInt);

            _txtProgress.SetText(sb.ToString());
        }

        if (_rttrProgress != null)
            _rttrProgress.sizeDelta = new Vector2(gaugeSizeX, _rttrProgress.sizeDelta.y);
    }

    /// <summary>
    /// Unlike OnRegionActivated, this does not check for an empty key. A null current key throws on
    /// Equals.
    /// </summary>
    private bool IsCurrentActivatedPlatform()
    {
        var currentPlatformKey = CoreManager.Instance.CurrentPlatformKey;
        return currentPlatformKey.Equals(DataKey);
    }

    /// <summary>
    /// Fills a pooled event from EventManager.GetEvent and queues it. If no event is returned,
    /// nothing is sent.
    /// </summary>
    private void SendSelectionEvent()
    {
        var evnt = EventManager.Instance.GetEvent<EvntInputSelectPlatform>();
        if (evnt == null)
            return;

        evnt.DataKey = DataKey;

        EventManager.Instance.QueueEvent(evnt);
    }
    #endregion

    #region Event Handlers
    /// <summary>
    /// Moves only the outline and active sign to the newly activated platform. Empty keys are
    /// ignored.
    /// </summary>
    private void OnEvent(EvntLobbyPlatformActivate e)
    {
        if (string.IsNullOrEmpty(e.PlatformKey))
            return;

        var isCurrentActivated = e.PlatformKey.Equals(DataKey);

        if (_outline != null)
            _outline.SetActive(isCurrentActivated);

        if (_activeSign != null)
            _activeSign.SetActive(isCurrentActivated);
    }

    /// <summary>
    /// A matching key selects again, replaying the sound even if the building is already selected.
    /// A null PlatformKey throws on Equals.
    /// </summary>
    private void OnEvent(EvntLobbyPlatformSelect e)
    {
        var equalPlatform = e.PlatformKey.Equals(DataKey);

        if (equalPlatform)
        {
            // selection
            OnSelected();
        }
        else
        {
            // deselection
            if (_selected)
                OnDeselected();
        }
    }

    /// <summary>
    /// When the window opens, this refreshes the lock and progress and plays the brand-new
    /// activation once, as OnRegionActivated does. When it closes, it clears selection visuals and
    /// the flag but, unlike OnDeselected, leaves the Animator's "Select" bool as it is.
    /// </summary>
    private void OnEvent(EvntLobbyPlatformSelectionWindow e)
    {
        if (e.Open)
        {
            Common.PlatformInfo platformInfo;
            if (!CoreManager.Instance.GetPlatformInfo(DataKey, out platformInfo))
                return;

            if (_lock != null)
                _lock.SetActive(!platformInfo.Unlocked);

            if (platformInfo.BrandNew)
            {
                if (_animator != null)
                    _animator.SetTrigger("Activate");

                // brand new -> touched
                CoreManager.Instance.RequestMarkPlatformTouched(DataKey);
            }

            UpdateProgress();
        }
        else
        {
            if (_selected)
            {
                _selected = false;

                if (_selection != null)
                    _selection.SetActive(false);

                if (_sign != null)
                    _sign.SetActive(false);
            }
        }
    }
    #endregion
}
