/*
 * Runs a lobby screen where the player swipes between regions laid out side by side and picks a
 * platform inside an unlocked region. Region entries are taken from an object pool in
 * RegionSequence order. A per-frame lerp then snaps the scrolled content onto the selected entry.
 * A drag past RegionChangeThreshold switches to the neighbouring region, and once the snap lands
 * the region title and default platform are refreshed. Choosing a platform slides in the info
 * panel, fills it from CoreManager data and queues a selection event. A separate region info
 * panel, opened by an input event, lists a region's unlock conditions and rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using Common;

/// <summary>
/// Takes entry bookkeeping and snap state from ScrollSelection (_entries, _currentEntryIndex,
/// _snap, _snapPosition, _sr) and overrides its loading, dragging, snapping and per-frame steps.
/// </summary>
public class LobbyPlatformSelection : ScrollSelection {
  /// <summary>
  /// Horizontal distance the content must move from its drag-start position before the neighbouring
  /// region is selected; with 100, a content shift of -120 selects the next entry.
  /// </summary>
  public float RegionChangeThreshold;
  /// <summary>
  /// Added to the base snap position, so every snapped entry ends up shifted by this amount.
  /// </summary>
  public Vector2 SnapOffset;
  public Vector2 WallInfoPanelOffset;

  /// <summary>
  /// Slide-in tuning for the platform info panel: base speed in units per second, acceleration
  /// added per second, and start and destination positions. Only the y components are animated.
  /// </summary>
  public float     PlatformInfoPanelSpeed;
  public float     PlatformInfoPanelAcc;
  public Vector2   PlatformInfoPanelStart;
  public Vector2   PlatformInfoPanelDest;

  /// <summary>
  /// Region keys in display order. The array index, not the entry count, drives
  /// CalculateEntryPosition, so a key with no region data or prefab leaves its layout slot empty
  /// while _entries stays contiguous.
  /// </summary>
  public string[]  RegionSequence;

  // 메뉴 배경
  private GameObject _background;

  //--------------------------------------------------------------//
  // 디폴트 화면 GUI
  //--------------------------------------------------------------//

  // 지역 타이틀
  private Image _imgRegionTitle;

  // 창 닫기
  private Button _btnCloseWindow;

  // 현재 선택된 패널 정보
  private GameObject _platformInfoPanel;
  /// <summary>
  /// The same object as _platformInfoPanel viewed as a RectTransform; the slide coroutine moves it.
  /// </summary>
  private RectTransform _rttrPlatformInfoPanel;

  // 패널 정보 : 플랫폼 활성화 버튼
  private Button _btnActivatePlatform;

  // 패널 정보 : 선택된 플랫폼 이름
  private TextMeshProUGUI _txtSelectedPlatformName;

  // 패널 정보 : 선택된 플랫폼 별 개수
  private TextMeshProUGUI _txtSelectedPlatformStarCount;

  // 패널 정보 : 선택된 플랫폼 좋아요 개수
  private TextMeshProUGUI _txtSelectedPlatformLikeCount;

  // 패널 정보 : 선택된 플랫폼 시청자 수
  private TextMeshProUGUI _txtSelectedPlatformViewerCount;

  // 선택된 플랫폼 활성화 여부
  private TextMeshProUGUI _txtPlatformActivationButton;

  //--------------------------------------------------------------//
  // 잠금 화면 GUI
  //--------------------------------------------------------------//

  private GameObject _regionInfoPanel;

  // 지역 해금 조건 화면
  private GameObject _regionUnlockConditionPanel;

  // 지역 해금 보상 화면
  private GameObject _regionUnlockRewardPanel;

  // 해금 조건 탭
  private Button _btnTabRegionUnlockCondition;

  // 해금 보상 탭
  private Button _btnTabRegionUnlockReward;

  // 지역 해금 보상
  private TextMeshProUGUI _txtRewardSEQSet1;
  /// <summary>
  /// Second and third of the three text lines filled from the region's seq_unlock_1..3 values.
  /// </summary>
  private TextMeshProUGUI _txtRewardSEQSet2;
  private TextMeshProUGUI _txtRewardSEQSet3;

  // 지역 해금 조건 1
  private WallInfoUnlockConditionGUI _unlockCondition1;

  // 지역 해금 조건 2
  private WallInfoUnlockConditionGUI _unlockCondition2;

  // 지역 해금 조건 3
  private WallInfoUnlockConditionGUI _unlockCondition3;

  // 지역 해금 보상 아이템
  private List<WallInfoRewardGUI> _wiRewards;

  // 지역을 최초 로딩했는지 여부
  private bool _loadedRegion;

  // 선택된 플랫폼 키
  private string _selectedPlatformKey;
  /// <summary>
  /// Set when a drag crosses the threshold and switches region; Update consumes it only after the
  /// snap lands, so the default platform and title refresh after the motion ends. Cleared when the
  /// window closes.
  /// </summary>
  private bool _changedRegionOnDragging;

  /// <summary>
  /// Content anchored position captured at drag start; OnDragging measures the drag from here.
  /// </summary>
  private Vector2 _draggingStartPosition;

  /// <summary>
  /// Caches child objects by hierarchy path after base setup. A missing child leaves its field
  /// null, and every later use checks for null, so a trimmed prefab only disables that piece of UI.
  /// </summary>
  protected override void Awake() {
    base.Awake();

    Transform tf = null;
    tf = transform.FindChild("Background");
    if (tf != null) {
      _background = tf.gameObject;
    }

    tf = transform.FindChild("Close Button");
    if (tf != null) {
      _btnCloseWindow = tf.GetComponent<Button>();
    }

    tf = transform.FindChild("Selection/Region Title");
    if (tf != null) {
      _imgRegionTitle = tf.GetComponent<Image>();
    }

    // Both panel initialisers also run inside Awake, so their fields are ready before Start
    // subscribes to events that use them.
    InitializePlatformInfoPanel();
    InitializeRegionInfoPanel();

    _loadedRegion = false;
    _changedRegionOnDragging = false;
  }

  /// <summary>
  /// Subscribes to four event types, each routed to the matching OnEvent overload.
  /// </summary>
  void Start() {
    EventManager.Instance.AddListener<EvntInputSelectPlatform>(OnEvent);
    EventManager.Instance.AddListener<EvntInputSelectRegionInfo>(OnEvent);
    EventManager.Instance.AddListener<EvntLobbyRegionActivationResult>(OnEvent);
    EventManager.Instance.AddListener<EvntLobbyPlatformSelectionWindow>(OnEvent);
  }

  /// <summary>
  /// Replaces the base per-frame step and only moves the content while it is neither snapped nor
  /// being dragged, and only once the content and scroll component exist.
  /// </summary>
  protected override void Update() {
    if (_snap) {
      return;
    }

    if (_dragging) {
      return;
    }

    if (_rttrContents == null) {
      return;
    }

    if (_sr == null) {
      return;
    }

    Vector2 ap = _rttrContents.anchoredPosition;
    Vector2 sp = _snapPosition;
    // Within 3 units on both axes the content is placed exactly on the target and marked snapped.
    // Then _sr is re-enabled, which OnStopDragging had turned off.
    if (Mathf.Abs(ap.x - sp.x) < 3f &&
        Mathf.Abs(ap.y - sp.y) < 3f) {
      _rttrContents.anchoredPosition = _snapPosition;
      _snap = true;
      _sr.enabled = true;

      // A region change made by dragging waits until here, so the platform panel appears only
      // after the new region has settled.
      if (_changedRegionOnDragging) {
        _changedRegionOnDragging = false;
        ProcessDefaultPlatformSelection();
        UpdateRegionTitle();
      }
      return;
    }

    // 우측 또는 하단으로 스냅
    if (_sr.horizontal) {
      // Moves a fixed fraction of the remaining gap each frame. At 60 fps the factor is about
      // 0.117, so roughly 12% of the gap closes per frame. The approach never reaches the target
      // exactly, which is why the 3-unit check ends it.
      sp.x = Mathf.Lerp(ap.x, sp.x, Time.deltaTime * 7f);
    }
    if (_sr.vertical) {
      sp.y = Mathf.Lerp(ap.y, sp.y, Time.deltaTime * 7f);
    }

    _rttrContents.anchoredPosition = sp;
  }

  /// <summary>
  /// Builds one entry per resolvable region key. Each entry is tagged with its key, positioned by
  /// array index at unit scale, and added to _entries.
  /// </summary>
  protected override void LoadEntries() {
    if (RegionSequence == null) {
      return;
    }

    for (int i = 0; i < RegionSequence.Length; ++i) {
      var rk = RegionSequence[i];

      var rd = CoreManager.Instance.GetRegionData(rk);
      if (rd == null) {
        continue;
      }

      var item = ObjectPoolManager.Instance.GetGameObject(rd.prefab_id);
      if (item == null) {
        continue;
      }

      RectTransform rttr_item = item.transform as RectTransform;

      var pr = item.GetComponent<PlatformRegion>();
      if (pr != null) {
        pr.RegionKey = rd.Key;
        // Hands the entry the content transform before it is positioned, so its anchored position
        // is set in the content's space.
        pr.OnUsed(_rttrContents);
      }

      if (rttr_item != null) {
        rttr_item.anchoredPosition = CalculateEntryPosition(i, 0);
        rttr_item.localScale = Vector3.one;
      }

      if (_entries != null) {
        _entries.Add(item);
      }
    }

    // Index of the player's current region among the loaded entries, or -1 if it is absent.
    _initialEntryIndex = GetEntryIndexFromKey(CoreManager.Instance.CurrentRegionKey);

    // Prevents ShowPanel from loading the entries a second time.
    _loadedRegion = true;
  }
  
  /// <summary>
  /// Runs the base loading first, then refreshes the title and default platform, because both read
  /// the current entry, which only exists after loading.
  /// </summary>
  protected override IEnumerator LoadEntriesProcess() {
    yield return StartCoroutine(base.LoadEntriesProcess());

    UpdateRegionTitle();
    ProcessDefaultPlatformSelection();
  }

  // Event Handler --------------------------------------------------------- //
  public override void OnStartDragging() {
    // Clearing _snap here hands control of the content to dragging; Update resumes the lerp after
    // the drag stops.
    if (_rttrContents != null) {
      _draggingStartPosition = _rttrContents.anchoredPosition;

      _dragging = true;
      _snap = false;
    }
  }

  /// <summary>
  /// Works from the content's own anchored position relative to the drag start, not from the
  /// position argument.
  /// </summary>
  public override void OnDragging(Vector2 position) {
    if (!_dragging) {
      return;
    }

    if (_rttrContents == null) {
      return;
    }

    float d_delta_x = _rttrContents.anchoredPosition.x - _draggingStartPosition.x;
    if (Mathf.Abs(d_delta_x) > RegionChangeThreshold) {
      // Content moved right (positive delta) selects the previous region; moved left selects the
      // next. An index outside the entries does nothing, so the drag simply continues.
      int sel_next_index = d_delta_x > 0f ? _currentEntryIndex - 1 : _currentEntryIndex + 1;
      if (sel_next_index >= 0 &&
          sel_next_index < _entries.Count) {
        _changedRegionOnDragging = true;
        HideRegionInfoPanel();
        HidePlatformInfoPanel();

        // scrollbar 비활성화
        OnStopDragging();
        SelectEntry(sel_next_index);
      }
    }
  }

  /// <summary>
  /// Disables the scroll component while the snap lerp runs; Update turns it back on when the snap
  /// lands.
  /// </summary>
  public override void OnStopDragging() {
    _dragging = false;

    if (_sr != null) {
      _sr.enabled = false;
    }
  }
  
  /// <summary>
  /// Keeps the base snap target and adds the configured offset.
  /// </summary>
  protected override Vector2 CalculateSnapPosition(Vector2 ap) {
    return base.CalculateSnapPosition(ap) + SnapOffset;
  }

  /// <summary>
  /// Marks the button as selected and makes it non-interactable at once, before the activation
  /// event is handled. The event carries _selectedPlatformKey.
  /// </summary>
  public void ActivateCurrentPlatform() {
    if (_btnActivatePlatform != null) {
      _btnActivatePlatform.interactable = false;
    }
    if (_txtPlatformActivationButton != null) {
      _txtPlatformActivationButton.SetText(ScriptLocalization.Get("Common/selected"));
    }

    SendPlatformActivationEvent();
  }

  public void OnClickCloseRegionEnterPanel() {
    HideRegionInfoPanel();
  }

  /// <summary>
  /// On first show, hides both panels and stops running coroutines, including a slide in progress,
  /// then loads entries. On later shows it only re-selects the current region.
  /// </summary>
  public void ShowPanel() {
    if (!_loadedRegion) {
      HidePlatformInfoPanel();
      HideRegionInfoPanel();

      StopAllCoroutines();
      StartCoroutine(LoadEntriesProcess());
    }
    else {
      ProcessDefaultRegionSelection();
    }
  }

  // Local Function -------------------------------------------------------- //
  private void ProcessDefaultRegionSelection() {
    // Jumps straight to the current region without animation. Setting _snap before placing the
    // content keeps Update's lerp from running. The index is assigned directly instead of going
    // through SelectEntry.
    string region_key = CoreManager.Instance.CurrentRegionKey;
    
    int sel_entry_index = GetEntryIndexFromKey(region_key);
    var item = GetEntry(sel_entry_index);
    if (item == null) {
      return;
    }

    var rttr_item = item.transform as RectTransform;
    var pr = item.GetComponent<PlatformRegion>();
    if (pr == null) {
      return;
    }

    _prevEntryIndex = -1;
    _currentEntryIndex = sel_entry_index;

    _snap = true;
    _rttrContents.anchoredPosition = CalculateSnapPosition(rttr_item.anchoredPosition);

    pr.OnSelected();

    UpdateRegionTitle();
    ProcessDefaultPlatformSelection();
  }

  /// <summary>
  /// Only acts when the current region is unlocked. It picks the player's current platform if it is
  /// one of the region's five platform ids, otherwise the region's first platform.
  /// </summary>
  private void ProcessDefaultPlatformSelection() {
    string pk = CoreManager.Instance.CurrentPlatformKey;
    string rk = GetCurrentRegionKey();
    if (string.IsNullOrEmpty(pk) ||
        string.IsNullOrEmpty(rk)) {
      return;
    }

    RegionInfo ri;
    if (!CoreManager.Instance.GetRegionInfo(rk, out ri)) {
      return;
    }

    if (!ri.Unlocked) {
      return;
    }

    var rd = CoreManager.Instance.GetRegionData(rk);
    if (rd == null) {
      return;
    }
    
    // Clearing the key defeats the duplicate check in ProcessPlatformSelection, so the panel
    // refills and slides in again even when the same platform is chosen.
    _selectedPlatformKey = string.Empty;
    
    if (rd.platform_id_1.Equals(pk) ||
        rd.platform_id_2.Equals(pk) ||
        rd.platform_id_3.Equals(pk) ||
        rd.platform_id_4.Equals(pk) ||
        rd.platform_id_5.Equals(pk)) {
      ProcessPlatformSelection(pk);
    }
    else {
      ProcessPlatformSelection(rd.platform_id_1);
    }
  }

  /// <summary>
  /// Ignores empty keys and the key already selected. Otherwise it records the key, restarts the
  /// slide animation, fills the panel and queues a selection event.
  /// </summary>
  private void ProcessPlatformSelection(string platform_key) {
    if (string.IsNullOrEmpty(platform_key)) {
      return;
    }

    if (platform_key.Equals(_selectedPlatformKey)) {
      return;
    }
    
    _selectedPlatformKey = platform_key;

    // The string overload is used for both calls; Unity's StopCoroutine by name only stops
    // coroutines started by name.
    StopCoroutine("SlidePlatformInfoPanelProcess");
    StartCoroutine("SlidePlatformInfoPanelProcess");

    UpdatePlatformInfoPanel(platform_key);
    SendPlatformSelectionEvent(platform_key);
  }

  /// <summary>
  /// Shows the title sprite of the entry now current.
  /// </summary>
  private void UpdateRegionTitle() {
    var item = GetCurrentEntry();
    if (item == null) {
      return;
    }

    var pr = item.GetComponent<PlatformRegion>();
    if (pr == null) {
      return;
    }

    if (_imgRegionTitle != null) {
      _imgRegionTitle.sprite = pr.TitleSprite;
    }
  }

  /// <summary>
  /// Finds the platform info panel and its button, label and count texts by path. If the panel root
  /// is absent, every field stays null.
  /// </summary>
  private void InitializePlatformInfoPanel() {
    Transform tf_root = transform.FindChild("Selection/Platform Info Panel");
    if (tf_root == null) {
      return;
    }

    _platformInfoPanel = tf_root.gameObject;
    _rttrPlatformInfoPanel = tf_root as RectTransform;
    
    
    Transform tf_child = null;

    tf_child = tf_root.FindChild("Button");
    if (tf_child != null) {
      _btnActivatePlatform = tf_child.GetComponent<Button>();
    }

    tf_child = tf_root.FindChild("Button/Text");
    if (tf_child != null) {
      _txtPlatformActivationButton = tf_child.GetComponent<TextMeshProUGUI>();
    }

    tf_child = tf_root.FindChild("Name");
    if (tf_child != null) {
      _txtSelectedPlatformName = tf_child.GetComponent<TextMeshProUGUI>();
    }
    
    tf_child = tf_root.FindChild("Star/Count");
    if (tf_child != null) {
      _txtSelectedPlatformStarCount = tf_child.GetComponent<TextMeshProUGUI>();
    }
    
    tf_child = tf_root.FindChild("Like/Count");
    if (tf_child != null) {
      _txtSelectedPlatformLikeCount = tf_child.GetComponent<TextMeshProUGUI>();
    }
    
    tf_child = tf_root.FindChild("Viewer/Count");
    if (tf_child != null) {
      _txtSelectedPlatformViewerCount = tf_child.GetComponent<TextMeshProUGUI>();
    }
  }

  private void HidePlatformInfoPanel() {
    if (_platformInfoPanel != null) {
      _platformInfoPanel.SetActive(false);
    }
  }

  /// <summary>
  /// Fills the panel only when both runtime info and static data exist for the key. The button has
  /// three states: locked shows no_select and cannot be pressed; the active platform shows selected
  /// and cannot be pressed; any other unlocked platform shows select and can be pressed.
  /// </summary>
  private void UpdatePlatformInfoPanel(string platform_key) {
    if (string.IsNullOrEmpty(platform_key)) {
      return;
    }

    PlatformInfo pi;
    if (!CoreManager.Instance.GetPlatformInfo(platform_key, out pi)) {
      return;
    }

    var pd = CoreManager.Instance.GetPlatformData(platform_key);
    if (pd == null) {
      return;
    }
    
    string pk = CoreManager.Instance.CurrentPlatformKey;
    bool activatable = pi.Unlocked && (!platform_key.Equals(pk));

    // 플랫폼 활성화 여부
    if (_btnActivatePlatform != null) {
      _btnActivatePlatform.interactable = activatable;
    }

    if (_txtPlatformActivationButton != null) {
      if (!pi.Unlocked) {
        _txtPlatformActivationButton.SetText(ScriptLocalization.Get("Common/no_select"));
      }
      else if (platform_key.Equals(pk)) {
        _txtPlatformActivationButton.SetText(ScriptLocalization.Get("Common/selected"));
      }
      else {
        _txtPlatformActivationButton.SetText(ScriptLocalization.Get("Common/select"));
      }
    }

    // 플랫폼 이름
    if (_txtSelectedPlatformName != null) {
      _txtSelectedPlatformName.SetText(pd.name);
    }

    // 별 개수
    if (_txtSelectedPlatformStarCount != null) {
      // N0 adds group separators and no decimals; for example, 12345 becomes 12,345 in an English
      // culture.
      _txtSelectedPlatformStarCount.SetText(pi.TotalStarCount.ToString("N0"));
    }

    // 좋아요 개수
    if (_txtSelectedPlatformLikeCount != null) {
      _txtSelectedPlatformLikeCount.SetText(pi.TotalLikeCount.ToString("N0"));
    }

    // 시청자 수
    if (_txtSelectedPlatformViewerCount != null) {
      _txtSelectedPlatformViewerCount.SetText(pi.TotalViewer.ToString("N0"));
    }
  }

  /// <summary>
  /// Activates the panel at the start position and moves only its y toward the destination. Speed
  /// grows by PlatformInfoPanelAcc each second. With speed 1000, acceleration 2000 and a 0.02 s
  /// frame, the first step is (1000 + 40) × 0.02 = 20.8 units.
  /// </summary>
  private IEnumerator SlidePlatformInfoPanelProcess() {
    if (_platformInfoPanel == null) {
      yield break;
    }

    if (_rttrPlatformInfoPanel == null) {
      yield break;
    }

    Vector2 start = PlatformInfoPanelStart;
    Vector2 dest  = PlatformInfoPanelDest;

    float acceleration = 0f;
    Vector2 position = start;

    _platformInfoPanel.SetActive(true);
    _rttrPlatformInfoPanel.anchoredPosition = position;

    while (Mathf.Abs(dest.y - position.y) > 0.1f) {
      acceleration += (PlatformInfoPanelAcc * Time.deltaTime);

      // v = v0 + at
      float amount = (PlatformInfoPanelSpeed + acceleration) * Time.deltaTime;

      // p = p0 + vt
      position.y = Mathf.Clamp(position.y + amount, start.y, dest.y);

      // 위치 적용
      _rttrPlatformInfoPanel.anchoredPosition = position;

      yield return null;
    }

    // The loop stops within 0.1 units of the destination, so the final position is set exactly.
    _rttrPlatformInfoPanel.anchoredPosition = dest;
  }

  /// <summary>
  /// Finds the region info panel pieces and wires the two tab buttons to switch between the
  /// conditions view (1) and the rewards view (2).
  /// </summary>
  private void InitializeRegionInfoPanel() {
    Transform tf_root = transform.FindChild("Region Info Panel");
    if (tf_root == null) {
      return;
    }

    _regionInfoPanel = tf_root.gameObject;

    Transform tf_child = null;
    
    tf_child = tf_root.FindChild("Tabs/Condition");
    if (tf_child != null) {
      _btnTabRegionUnlockCondition = tf_child.GetComponent<Button>();

      if (_btnTabRegionUnlockCondition != null) {
        _btnTabRegionUnlockCondition.onClick.AddListener(delegate {
          ToggleRegionInfoPanel(1);
        });
      }
    }

    tf_child = tf_root.FindChild("Tabs/Reward");
    if (tf_child != null) {
      _btnTabRegionUnlockReward = tf_child.GetComponent<Button>();

      if (_btnTabRegionUnlockReward != null) {
        _btnTabRegionUnlockReward.onClick.AddListener(delegate {
          ToggleRegionInfoPanel(2);
        });
      }
    }

    // The condition GUIs are structs held in fields, so the member assignments below change the
    // fields themselves.
    _unlockCondition1 = default(WallInfoUnlockConditionGUI);
    _unlockCondition2 = default(WallInfoUnlockConditionGUI);
    _unlockCondition3 = default(WallInfoUnlockConditionGUI);

    tf_child = tf_root.FindChild("Unlock Condition");
    if (tf_child != null) {
      _regionUnlockConditionPanel = tf_child.gameObject;
    }

    tf_child = tf_root.FindChild("Unlock Condition/1");
    if (tf_child != null) {
      _unlockCondition1.Slot = tf_child.gameObject;

      // 제목
      Transform tf_grand = tf_child.FindChild("Title");
      if (tf_grand != null) {
        _unlockCondition1.TxtTitle = tf_grand.GetComponent<TextMeshProUGUI>();
      }

      // 달성정보 또는 목표정보
      tf_grand = tf_child.FindChild("Count");
      if (tf_grand != null) {
        _unlockCondition1.TxtCount = tf_grand.GetComponent<TextMeshProUGUI>();
      }

      // 성공
      tf_grand = tf_child.FindChild("Check/Check");
      if (tf_grand != null) {
        _unlockCondition1.CheckMark = tf_grand.gameObject;
      }
    }

    tf_child = tf_root.FindChild("Unlock Condition/2");
    if (tf_child != null) {
      _unlockCondition2.Slot = tf_child.gameObject;

      // 제목
      Transform tf_grand = tf_child.FindChild("Title");
      if (tf_grand != null) {
        _unlockCondition2.TxtTitle = tf_grand.GetComponent<TextMeshProUGUI>();
      }

      // 달성정보 또는 목표정보
      tf_grand = tf_child.FindChild("Count");
      if (tf_grand != null) {
        _unlockCondition2.TxtCount = tf_grand.GetComponent<TextMeshProUGUI>();
      }

      // 성공
      tf_grand = tf_child.FindChild("Check/Check");
      if (tf_grand != null) {
        _unlockCondition2.CheckMark = tf_grand.gameObject;
      }
    }

    tf_child = tf_root.FindChild("Unlock Condition/3");
    if (tf_child != null) {
      _unlockCondition3.Slot = tf_child.gameObject;

      // 제목
      Transform tf_grand = tf_child.FindChild("Title");
      if (tf_grand != null) {
        _unlockCondition3.TxtTitle = tf_grand.GetComponent<TextMeshProUGUI>();
      }

      // 달성정보 또는 목표정보
      tf_grand = tf_child.FindChild("Count");
      if (tf_grand != null) {
        _unlockCondition3.TxtCount = tf_grand.GetComponent<TextMeshProUGUI>();
      }

      // 성공
      tf_grand = tf_child.FindChild("Check/Check");
      if (tf_grand != null) {
        _unlockCondition3.CheckMark = tf_grand.gameObject;
      }
    }

    // Reward slots are added only when found, so list index 0..2 follows the found order of
    // Rewards 1/1..3.
    _wiRewards = new List<WallInfoRewardGUI>(4);

    tf_child = tf_root.FindChild("Rewards");
    if (tf_child != null) {
      _regionUnlockRewardPanel = tf_child.gameObject;
    }
    
    tf_child = tf_root.FindChild("Rewards/Rewards 1/1");
    if (tf_child != null) {
      WallInfoRewardGUI wir = new WallInfoRewardGUI();

      // 아이템 아이콘
      Transform tf_grand = tf_child.FindChild("Icon");
      if (tf_grand != null) {
        wir.Icon = tf_grand.gameObject;
        wir.ImgIcon = tf_grand.GetComponent<Image>();
      }

      // 아이템 이름
      tf_grand = tf_child.FindChild("Count");
      if (tf_grand != null) {
        wir.Count = tf_grand.gameObject;
        wir.TxtCount = tf_grand.GetComponent<TextMeshProUGUI>();
      }

      // The struct is added after it is filled, because the list keeps its own copy and later
      // changes to wir would not reach it.
      _wiRewards.Add(wir);
    }
    
    tf_child = tf_root.FindChild("Rewards/Rewards 1/2");
    if (tf_child != null) {
      WallInfoRewardGUI wir = new WallInfoRewardGUI();

      // 아이템 아이콘
      Transform tf_grand = tf_child.FindChild("Icon");
      if (tf_grand != null) {
        wir.Icon = tf_grand.gameObject;
        wir.ImgIcon = tf_grand.GetComponent<Image>();
      }

      // 아이템 이름
      tf_grand = tf_child.FindChild("Count");
      if (tf_grand != null) {
        wir.Count = tf_grand.gameObject;
        wir.TxtCount = tf_grand.GetComponent<TextMeshProUGUI>();
      }

      _wiRewards.Add(wir);
    }
    
    tf_child = tf_root.FindChild("Rewards/Rewards 1/3");
    if (tf_child != null) {
      WallInfoRewardGUI wir = new WallInfoRewardGUI();

      // 아이템 아이콘
      Transform tf_grand = tf_child.FindChild("Icon");
      if (tf_grand != null) {
        wir.Icon = tf_grand.gameObject;
        wir.ImgIcon = tf_grand.GetComponent<Image>();
      }

      // 아이템 이름
      tf_grand = tf_child.FindChild("Count");
      if (tf_grand != null) {
        wir.Count = tf_grand.gameObject;
        wir.TxtCount = tf_grand.GetComponent<TextMeshProUGUI>();
      }

      _wiRewards.Add(wir);
    }

    tf_child = tf_root.FindChild("Rewards/Rewards 2/1");
    if (tf_child != null) {
      _txtRewardSEQSet1 = tf_child.GetComponent<TextMeshProUGUI>();
    }

    tf_child = tf_root.FindChild("Rewards/Rewards 2/2");
    if (tf_child != null) {
      _txtRewardSEQSet2 = tf_child.GetComponent<TextMeshProUGUI>();
    }

    tf_child = tf_root.FindChild("Rewards/Rewards 2/3");
    if (tf_child != null) {
      _txtRewardSEQSet3 = tf_child.GetComponent<TextMeshProUGUI>();
    }
  }

  /// <summary>
  /// Opens the region info panel over the background on the conditions tab and disables the close
  /// button until HideRegionInfoPanel re-enables it.
  /// </summary>
  private void ProcessRegionInfoPanel(string region_key) {
    if (_btnCloseWindow != null) {
      _btnCloseWindow.interactable = false;
    }

    if (_regionInfoPanel != null) {
      _regionInfoPanel.SetActive(true);
    }
    
    if (_background != null) {
      _background.SetActive(true);
    }

    ToggleRegionInfoPanel(1);
    UpdateRegionInfoPanel(region_key);
  }

  private void HideRegionInfoPanel() {
    if (_btnCloseWindow != null) {
      _btnCloseWindow.interactable = true;
    }

    if (_regionInfoPanel != null) {
      _regionInfoPanel.SetActive(false);
    }

    if (_background != null) {
      _background.SetActive(false);
    }
  }

  // tab_index = 1 : 잠금조건 화면
  // tab_index = 2 : 보상 화면
  private void ToggleRegionInfoPanel(int tab_index) {
    // Shows one view and disables its own tab button, while enabling the other tab button. Any
    // other index changes nothing.
    switch (tab_index) {
    case 1:
      if (_regionUnlockRewardPanel != null) {
        _regionUnlockRewardPanel.SetActive(false);
      }
      
      if (_btnTabRegionUnlockCondition != null) {
        _btnTabRegionUnlockCondition.interactable = false;
      }

      if (_regionUnlockConditionPanel != null) {
        _regionUnlockConditionPanel.SetActive(true);
      }

      if (_btnTabRegionUnlockReward != null) {
        _btnTabRegionUnlockReward.interactable = true;
      }
      break;
    case 2:
      if (_regionUnlockConditionPanel != null) {
        _regionUnlockConditionPanel.SetActive(false);
      }

      if (_btnTabRegionUnlockReward != null) {
        _btnTabRegionUnlockReward.interactable = false;
      }

      if (_regionUnlockRewardPanel != null) {
        _regionUnlockRewardPanel.SetActive(true);
      }
      
      if (_btnTabRegionUnlockCondition != null) {
        _btnTabRegionUnlockCondition.interactable = true;
      }
      break;
    }
  }

  /// <summary>
  /// Needs a region key, the shared StringBuilder, region data and runtime info; if any is missing,
  /// the panel keeps its previous contents.
  /// </summary>
  private void UpdateRegionInfoPanel(string region_key) {
    if (string.IsNullOrEmpty(region_key)) {
      return;
    }

    StringBuilder sb = ResourceManager.Instance.StringBuilder;
    if (sb == null) {
      return;
    }

    var rd = CoreManager.Instance.GetRegionData(region_key);
    if (rd == null) {
      return;
    }

    RegionInfo ri;
    if (!CoreManager.Instance.GetRegionInfo(region_key, out ri)) {
      return;
    }

    // 잠금해제 조건 1
    if (rd.unlock_condition1 > 0) {
      int    uc1        = rd.unlock_condition1;
      int    uc1_int_1  = rd.unlock_condition1_int_1;
      string uc1_str_1  = rd.unlock_condition1_string_1;

      // The title is built before the count because the title helper also clears and refills the
      // shared StringBuilder; the count text is started only after the title string has been taken
      // out.
      string uc1_title = AssembleWallInfoUnlockConditionTitle(uc1, uc1_int_1, uc1_str_1);
      string uc1_count = string.Empty;

      // An achieved condition always shows target/target. Otherwise the live count is used: with
      // target 5, a count of 3 shows 3/5 with 3 tagged, 7 shows 5/5, and 0 shows plain 0/5.
      if (ri.AchieveCondition1) {
        sb.Length = 0;
        sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", uc1_int_1, uc1_int_1);
        uc1_count = sb.ToString();
      }
      else {
        int cnt = GameLogicUtility.CalculateRegionUnlockConditionCount(uc1, uc1_int_1, uc1_str_1);

        sb.Length = 0;
        if (cnt >= uc1_int_1) {
          sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", uc1_int_1, uc1_int_1);
        }
        else if (cnt > 0) {
          sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", cnt, uc1_int_1);
        }
        else {
          // Only index 1 is used in this format, so any count of zero or below prints as 0.
          sb.AppendFormat("0/{1:N0}", cnt, uc1_int_1);
        }
        uc1_count = sb.ToString();
      }

      if (_unlockCondition1.Slot != null) {
        _unlockCondition1.Slot.SetActive(true);
      }

      if (_unlockCondition1.TxtTitle != null) {
        _unlockCondition1.TxtTitle.SetText(uc1_title);
      }

      if (_unlockCondition1.TxtCount != null) {
        _unlockCondition1.TxtCount.SetText(uc1_count);
      }

      if (_unlockCondition1.CheckMark != null) {
        // The check mark follows the achieved flag only; a live count at or above the target shows
        // a full count with no check.
        _unlockCondition1.CheckMark.SetActive(ri.AchieveCondition1);
      }
    }
    else {
      if (_unlockCondition1.Slot != null) {
        _unlockCondition1.Slot.SetActive(false);
      }
    }

    // 잠금해제 조건 2
    if (rd.unlock_condition2 > 0) {
      int    uc2        = rd.unlock_condition2;
      int    uc2_int_1  = rd.unlock_condition2_int_1;
      string uc2_str_1  = rd.unlock_condition2_string_1;

      string uc2_title = AssembleWallInfoUnlockConditionTitle(uc2, uc2_int_1, uc2_str_1);
      string uc2_count = string.Empty;
      
      if (ri.AchieveCondition2) {
        sb.Length = 0;
        sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", uc2_int_1, uc2_int_1);
        uc2_count = sb.ToString();
      }
      else {
        int cnt = GameLogicUtility.CalculateRegionUnlockConditionCount(uc2, uc2_int_1, uc2_str_1);
      
        sb.Length = 0;
        if (cnt >= uc2_int_1) {
          sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", uc2_int_1, uc2_int_1);
        }
        else if (cnt > 0) {
          sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", cnt, uc2_int_1);
        }
        else {
          sb.AppendFormat("0/{1:N0}", cnt, uc2_int_1);
        }
        uc2_count = sb.ToString();
      }

      if (_unlockCondition2.Slot != null) {
        _unlockCondition2.Slot.SetActive(true);
      }

      if (_unlockCondition2.TxtTitle != null) {
        _unlockCondition2.TxtTitle.SetText(uc2_title);
      }

      if (_unlockCondition2.TxtCount != null) {
        _unlockCondition2.TxtCount.SetText(uc2_count);
      }

      if (_unlockCondition2.CheckMark != null) {
        _unlockCondition2.CheckMark.SetActive(ri.AchieveCondition2);
      }
    }
    else {
      if (_unlockCondition2.Slot != null) {
        _unlockCondition2.Slot.SetActive(false);
      }
    }

    // 잠금해제 조건 3
    if (rd.unlock_condition3 > 0) {
      int    uc3        = rd.unlock_condition3;
      int    uc3_int_1  = rd.unlock_condition3_int_1;
      string uc3_str_1  = rd.unlock_condition3_string_1;

      string uc3_title = AssembleWallInfoUnlockConditionTitle(uc3, uc3_int_1, uc3_str_1);
      string uc3_count = string.Empty;

      if (ri.AchieveCondition3) {
        sb.Length = 0;
        sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", uc3_int_1, uc3_int_1);
        uc3_count = sb.ToString();
      }
      else {
        int cnt = GameLogicUtility.CalculateRegionUnlockConditionCount(uc3, uc3_int_1, uc3_str_1);

        sb.Length = 0;
        if (cnt >= uc3_int_1) {
          sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", uc3_int_1, uc3_int_1);
        }
        else if (cnt > 0) {
          sb.AppendFormat("<#fe5e01>{0:N0}</color>/{1:N0}", cnt, uc3_int_1);
        }
        else {
          sb.AppendFormat("0/{1:N0}", cnt, uc3_int_1);
        }
        uc3_count = sb.ToString();
      }

      if (_unlockCondition3.Slot != null) {
        _unlockCondition3.Slot.SetActive(true);
      }

      if (_unlockCondition3.TxtTitle != null) {
        _unlockCondition3.TxtTitle.SetText(uc3_title);
      }

      if (_unlockCondition3.TxtCount != null) {
        _unlockCondition3.TxtCount.SetText(uc3_count);
      }

      if (_unlockCondition3.CheckMark != null) {
        _unlockCondition3.CheckMark.SetActive(ri.AchieveCondition3);
      }
    }
    else {
      if (_unlockCondition3.Slot != null) {
        _unlockCondition3.Slot.SetActive(false);
      }
    }

    // 잠금해제 보상
    UpdateWallInfoReward(0, rd.reward_1_category, rd.reward_1_int, rd.reward_1_string);
    UpdateWallInfoReward(1, rd.reward_2_category, rd.reward_2_int, rd.reward_2_string);
    UpdateWallInfoReward(2, rd.reward_3_category, rd.reward_3_int, rd.reward_3_string);

    // 잠금해제 시퀀스 1 - 플랫폼
    if (_txtRewardSEQSet1 != null) {
      // An empty value or the literal none leaves the line blank.
      string seq_set_reward_string = string.Empty;
      if (!string.IsNullOrEmpty(rd.seq_unlock_1) &&
          !rd.seq_unlock_1.Equals("none")) {
        seq_set_reward_string = GameLogicUtility.AssembleSEQSetRewardString(rd.seq_unlock_1);
      }
      _txtRewardSEQSet1.SetText(seq_set_reward_string);
    }

    // 잠금해제 시퀀스 2 - 스테이지
    if (_txtRewardSEQSet2 != null) {
      string seq_set_reward_string = string.Empty;
      if (!string.IsNullOrEmpty(rd.seq_unlock_2) &&
          !rd.seq_unlock_2.Equals("none")) {
        seq_set_reward_string = GameLogicUtility.AssembleSEQSetRewardString(rd.seq_unlock_2);
      }
      _txtRewardSEQSet2.SetText(seq_set_reward_string);
    }

    // 잠금해제 시퀀스 3 - 스테이지
    if (_txtRewardSEQSet3 != null) {
      string seq_set_reward_string = string.Empty;
      if (!string.IsNullOrEmpty(rd.seq_unlock_3) &&
          !rd.seq_unlock_3.Equals("none")) {
        seq_set_reward_string = GameLogicUtility.AssembleSEQSetRewardString(rd.seq_unlock_3);
      }
      _txtRewardSEQSet3.SetText(seq_set_reward_string);
    }
  }
  
  /// <summary>
  /// Returns early when the slot index is beyond the slots found in Awake. The struct copy is only
  /// read, since its members are references to scene objects.
  /// </summary>
  private void UpdateWallInfoReward(int slot_index, int category, int int_1, string string_1) {
    if (_wiRewards == null) {
      return;
    }

    if (_wiRewards.Count <= 0) {
      return;
    }

    if (_wiRewards.Count <= slot_index) {
      return;
    }

    var wir = _wiRewards[slot_index];
    if (category > 0) {
      if (wir.Icon != null) {
        wir.Icon.SetActive(true);
      }

      if (wir.Count != null) {
        wir.Count.SetActive(true);
      }

      if (wir.ImgIcon != null) {
        wir.ImgIcon.sprite = GameLogicUtility.GetRewardItemIcon(category, string_1);
      }

      if (wir.TxtCount != null) {
        wir.TxtCount.SetText(GameLogicUtility.GetRewardItemName(category, int_1, string_1));
      }
    }
    else {
      if (wir.Count != null) {
        wir.Count.SetActive(false);
      }

      if (wir.Icon != null) {
        wir.Icon.SetActive(false);
      }
    }
  }
  
  /// <summary>
  /// Looks up a localized template keyed by category and fills its placeholders. Categories 1, 3
  /// and 5 take a region key and fill {REGION} and {VALUE}; 2, 4 and 6 take a platform key and fill
  /// {PLATFORM} and {VALUE}. If the data lookup fails, the template is returned unfilled; any other
  /// category returns an error key.
  /// </summary>
  private string AssembleWallInfoUnlockConditionTitle(int category, int int_1, string string_1) {
    if (category <= 0) {
      return "err_region_unlock_condition_neg_category";
    }

    StringBuilder sb = ResourceManager.Instance.StringBuilder;
    if (sb == null) {
      return "err_region_unlock_condition_no_sb";
    }

    // 템플릿 번역 문구를 가져온다.
    sb.Length = 0;
    // For category 3 this produces Lobby/plf_region_unlock_condition_3.
    sb.AppendFormat("Lobby/plf_region_unlock_condition_{0}", category);
    string template_string = ScriptLocalization.Get(sb.ToString());

    switch (category) {
    case 1: // 비디오 시청하기
    case 3: // 지역에서 별 획득하기
    case 5: // 지역에서 좋아요 획득하기
      {
        var rd = CoreManager.Instance.GetRegionData(string_1);
        if (rd != null) {
          // WallInfoUnlockConditionGUI에 기술된 지역의 이름으로 치환한다.
          sb.Length = 0;
          // The region name is passed through localization, while the platform name below is
          // inserted as stored.
          sb.AppendFormat("<color=#3DA800FF>{0}</color>", ScriptLocalization.Get(rd.name));
          template_string = template_string.Replace("{REGION}", sb.ToString());

          // 목표 개수로 치환한다.
          sb.Length = 0;
          sb.AppendFormat("<color=#3DA800FF>{0:N0}</color>", int_1);
          template_string = template_string.Replace("{VALUE}", sb.ToString());
        }
      }
      break;
    case 2: // 미션 하나 클리어-[]에서
    case 4: // 플랫폼에서 별 획득하기
    case 6: // 플랫폼에서 좋아요 획득하기
      {
        var pd = CoreManager.Instance.GetPlatformData(string_1);
        if (pd != null) {
          // WallInfoUnlockConditionGUI에 기술된 플랫폼 이름으로 치환한다.
          sb.Length = 0;
          sb.AppendFormat("<color=#3DA800FF>{0}</color>", pd.name);
          template_string = template_string.Replace("{PLATFORM}", sb.ToString());

          // 목표 개수로 치환한다.
          sb.Length = 0;
          sb.AppendFormat("<color=#3DA800FF>{0:N0}</color>", int_1);
          template_string = template_string.Replace("{VALUE}", sb.ToString());
        }
      }
      break;
    default: // 잘못된 카테고리
      return "err_region_unlock_condition_no_category";
    }

    return template_string;
  }

  /// <summary>
  /// Linear search returning the first entry whose region key matches, skipping null entries and
  /// those without PlatformRegion, or -1 when none match.
  /// </summary>
  private int GetEntryIndexFromKey(string data_key) {
    if (_entries == null) {
      return -1;
    }

    for (int i = 0; i < _entries.Count; ++i) {
      var item = _entries[i];
      if (item == null) {
        continue;
      }

      var pr = item.GetComponent<PlatformRegion>();
      if (pr == null) {
        continue;
      }

      if (pr.RegionKey.Equals(data_key)) {
        return i;
      }
    }

    return -1;
  }

  /// <summary>
  /// Returns an empty string when there is no current entry, which callers treat as no region.
  /// </summary>
  private string GetCurrentRegionKey() {
    var item = GetCurrentEntry();
    if (item == null) {
      return string.Empty;
    }

    var pr = item.GetComponent<PlatformRegion>();
    if (pr == null) {
      return string.Empty;
    }

    return pr.RegionKey;
  }

  /// <summary>
  /// Sends whatever key was last selected, which is empty after the window has been closed.
  /// </summary>
  private void SendPlatformActivationEvent() {
    var e = EventManager.Instance.GetEvent<EvntLobbyPlatformActivate>();
    if (e == null) {
      return;
    }

    e.PlatformKey = _selectedPlatformKey;

    EventManager.Instance.QueueEvent(e);
  }

  private void SendPlatformSelectionEvent(string platform_key) {
    var e = EventManager.Instance.GetEvent<EvntLobbyPlatformSelect>();
    if (e == null) {
      return;
    }

    e.PlatformKey = platform_key;

    EventManager.Instance.QueueEvent(e);
  }

  // 터치한 플랫폼이 활성화된 지역에서 출현할 경우에는 해당 지역 페이지로 스크롤이 이동되며 해당 플랫폼을 선택한 상태로 동작한다.
  private void OnEvent(EvntInputSelectPlatform e) {
    // Ignored mid-drag. The tapped platform's region must be unlocked, and a current region must
    // exist. If the platform lies in another region, that region is selected first, then the
    // platform.
    if (_dragging) {
      return;
    }

    string rk = CoreManager.Instance.GetRegionKey(e.DataKey);
    string cr = GetCurrentRegionKey();
    if (string.IsNullOrEmpty(rk) ||
        string.IsNullOrEmpty(cr)) {
      return;
    }

    RegionInfo ri;
    if (!CoreManager.Instance.GetRegionInfo(rk, out ri)) {
      return;
    }

    if (!ri.Unlocked) {
      return;
    }

    if (!rk.Equals(cr)) {
      SelectEntry(GetEntryIndexFromKey(rk));
    }

    ProcessPlatformSelection(e.DataKey);
  }

  /// <summary>
  /// Opens the unlock conditions and rewards view for the region named by the input event.
  /// </summary>
  private void OnEvent(EvntInputSelectRegionInfo e) {
    ProcessRegionInfoPanel(e.RegionKey);
  }

  /// <summary>
  /// After a region activation, moves to that region, re-selects the current platform (skipped if
  /// it is already the selected key), plays the unlock sound and queues an activation event for the
  /// selected key.
  /// </summary>
  private void OnEvent(EvntLobbyRegionActivationResult e) {
    SelectEntry(GetEntryIndexFromKey(e.RegionKey));
    ProcessPlatformSelection(CoreManager.Instance.CurrentPlatformKey);
    DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Platform_Unlock_NewRegion");
    SendPlatformActivationEvent();
  }

  /// <summary>
  /// Only closing is handled. Clearing the selected key makes the next opening refill and slide the
  /// panel even for the same platform.
  /// </summary>
  private void OnEvent(EvntLobbyPlatformSelectionWindow e) {
    if (!e.Open) {
      _selectedPlatformKey = string.Empty;
      _changedRegionOnDragging = false;
      DeselectCurrentEntry();
    }
  }

  // Inner Class ----------------------------------------------------------- //
  #region Inner Class
  private struct WallInfoRewardGUI {
    /// <summary>
    /// Icon and Count are toggled as whole objects; ImgIcon and TxtCount are components read from
    /// those same objects.
    /// </summary>
    public GameObject Icon;
    public GameObject Count;

    public Image          ImgIcon;
    public TextMeshProUGUI TxtCount;
  }

  private struct WallInfoUnlockConditionGUI {
    /// <summary>
    /// Slot is hidden when the region does not use this condition; CheckMark shows only when the
    /// condition is marked achieved.
    /// </summary>
    public GameObject Slot;
    public GameObject CheckMark;

    public TextMeshProUGUI TxtTitle;
    public TextMeshProUGUI TxtCount;
  }
  #endregion Inner Class
}
