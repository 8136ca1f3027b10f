/*
 * Runs the lobby's studio menu, where equipment is browsed in three panels under one selection
 * root: a category or set list, an equipment list, and an information panel, plus a floating
 * ability bubble. Input events and public UI calls stop every running coroutine, then start
 * slide-and-fade coroutines that move one panel out and the next one in, and tell that panel's
 * controller what to load. Three fields carry state between these calls: the sort mode, the
 * category whose information panel is open, and the category of the bubble on screen. Child
 * references found in Awake may stay null and are checked before use.
 */
using UnityEngine;
using System.Collections;

public class LobbyBroadcasting : LobbyMenu
{
  // UIs
  GameObject _selection;
  GameObject _seqCategorySelection;
  GameObject _seqSelection;
  GameObject _seqInformation;
  /// <summary>
  /// There are two bubble variants, one for speakers and one for every other category.
  /// UpdateAbilityBubble keeps at most one of them active.
  /// </summary>
  GameObject _seqAbilityBubble;
  GameObject _seqAbilityBubbleSpeaker;
  
  RectTransform _rttrSEQCategory;
  RectTransform _rttrSEQ;
  RectTransform _rttrSEQInformation;
  RectTransform _rttrSEQAbilityBubble;
  RectTransform _rttrSEQAbilityBubbleSpeaker;

  CanvasGroup _cgSEQCategory;
  CanvasGroup _cgSEQ;
  CanvasGroup _cgSEQInformation;

  TMPro.TextMeshProUGUI _txtBubbleAbility1;
  TMPro.TextMeshProUGUI _txtBubbleAbility2;
  TMPro.TextMeshProUGUI _txtSpeakerBubbleAbility1;
  TMPro.TextMeshProUGUI _txtSpeakerBubbleAbility2;

  // Controllers
  private SEQSetSelection _ctrlSEQCategorySelection;
  private SEQSelection _ctrlSEQSelection;
  private SEQInformation _ctrlSEQInformation;

  // Parameters
  public float CategoryOutDuration = 0.3f;
  public float CategoryOutSpeed = 200f;
  public float CategoryOutMinSpeed = 30f;
  public float CategoryOutDecceleration = 200f;
  public float CategoryOutAlphaSpeed = 1.5f;
  /// <summary>
  /// Used only by the sort-mode fade. Alpha rises at SortingChangeAlphaSpeed plus a bonus that
  /// grows by SortingChangeAlphaAcceleration every second.
  /// </summary>
  public float SortingChangeAlphaSpeed = 1.5f;
  public float SortingChangeAlphaAcceleration = 1.5f;

  /// <summary>
  /// Enter tuning, shared by all three Enter coroutines, which only move right. The defaults put
  /// EnterPosition and EnterDestination at the same point, so the enter loops exit at once and snap
  /// to full alpha. Real sliding happens only when EnterPosition.x is left of EnterDestination.x.
  /// For example, with x = -100 and speed 300 - 100t, the panel arrives in about 0.34 s.
  /// </summary>
  public Vector2 EnterPosition = new Vector2(0f, -40f);
  public Vector2 EnterDestination = new Vector2(0f, -40f);
  public float EnterSpeed = 300f;
  public float EnterMinSpeed = 200f;
  public float EnterDecceleration = 100f;
  public float EnterAlphaSpeed = 2f;

  /// <summary>
  /// Category of the equipment whose information panel is open; ReturnToSEQ resets it to None.
  /// </summary>
  Common.StudioEquipmentType _currentCategory;
  /// <summary>
  /// Category of the bubble on screen. None means no bubble is showing, which ReturnToSEQ and the
  /// select handler both test.
  /// </summary>
  Common.StudioEquipmentType _bubbleCategory;
  /// <summary>
  /// Read-only from outside. It changes only through AssignSortMode, and OnEnter resets it to Set.
  /// </summary>
  public Common.SEQSortMode SortMode
  {
    get
    {
      return _sortMode;
    }
  }
  Common.SEQSortMode _sortMode;

  /// <summary>
  /// Looks up children by path relative to this object. A cast with "as RectTransform" gives null
  /// when the child is not a RectTransform, and a missing component leaves its field null, which
  /// turns off that part of the animation.
  /// </summary>
  void Awake()
  {
    Transform bubble = transform.FindChild("Ability Bubble");
    if (bubble != null)
    {
      _seqAbilityBubble = bubble.gameObject;
      _rttrSEQAbilityBubble = bubble as RectTransform;
    }

    Transform bubbleAbility1 = transform.FindChild("Ability Bubble/Ability 1");
    Transform bubbleAbility2 = transform.FindChild("Ability Bubble/Ability 2");

    if (bubbleAbility1 != null)
    {
      _txtBubbleAbility1 = bubbleAbility1.GetComponent<TMPro.TextMeshProUGUI>();
    }

    if (bubbleAbility2 != null)
    {
      _txtBubbleAbility2 = bubbleAbility2.GetComponent<TMPro.TextMeshProUGUI>();
    }

    Transform bubbleAbility1Speaker = transform.FindChild("Ability Bubble Speaker/Ability 1");
    Transform bubbleAbility2Speaker = transform.FindChild("Ability Bubble Speaker/Ability 2");

    if (bubbleAbility1Speaker != null)
    {
      _txtSpeakerBubbleAbility1 = bubbleAbility1Speaker.GetComponent<TMPro.TextMeshProUGUI>();
    }

    if (bubbleAbility2Speaker != null)
    {
      _txtSpeakerBubbleAbility2 = bubbleAbility2Speaker.GetComponent<TMPro.TextMeshProUGUI>();
    }

    Transform bubbleSpeaker = transform.FindChild("Ability Bubble Speaker");
    if (bubbleSpeaker != null)
    {
      _seqAbilityBubbleSpeaker = bubbleSpeaker.gameObject;
      _rttrSEQAbilityBubbleSpeaker = bubbleSpeaker as RectTransform;
    }

    // Get all UIs
    Transform selection = transform.FindChild("Selection");
    if (selection != null)
    {
      _selection = selection.gameObject;
    }

    // Category panel: its RectTransform drives movement, its CanvasGroup drives fading, and its
    // controller loads the entries by sort mode.
    Transform seqCategory = transform.FindChild("Selection/SEQ Set");
    if (seqCategory != null)
    {
      _seqCategorySelection = seqCategory.gameObject;
      _rttrSEQCategory = seqCategory as RectTransform;
      _ctrlSEQCategorySelection = seqCategory.GetComponent<SEQSetSelection>();
      _cgSEQCategory = seqCategory.GetComponent<CanvasGroup>();
    }

    Transform seq = transform.FindChild("Selection/SEQ");
    if (seq != null)
    {
      _seqSelection = seq.gameObject;
      _rttrSEQ = seq as RectTransform;
      _ctrlSEQSelection = seq.GetComponent<SEQSelection>();
      _cgSEQ = seq.GetComponent<CanvasGroup>();
    }

    Transform seqInfo = transform.FindChild("Selection/SEQ Information");
    if (seqInfo != null)
    {
      _seqInformation = seqInfo.gameObject;
      _rttrSEQInformation = seqInfo as RectTransform;
      _cgSEQInformation = seqInfo.GetComponent<CanvasGroup>();
      _ctrlSEQInformation = seqInfo.GetComponent<SEQInformation>();
    }
  }

  /// <summary>
  /// Registers the four event overloads of OnEvent; the overload is chosen by event type.
  /// </summary>
  void Start()
  {
    EventManager.Instance.AddListener<EvntBasecampPickedSEQ>(OnEvent);
    EventManager.Instance.AddListener<EvntInputSelectSEQCategory>(OnEvent);
    EventManager.Instance.AddListener<EvntInputSelectSEQSet>(OnEvent);
    EventManager.Instance.AddListener<EvntLobbyStudioSelectSEQ>(OnEvent);
  }

  public override Common.LobbyMenuType GetMenuType()
  {
    return Common.LobbyMenuType.Studio;
  }

  /// <summary>
  /// Resets the sort mode to Set and snaps the list and information panels hidden. It also clears
  /// the bubble before ReturnToCategory starts the category slide-in and reloads the entries in Set
  /// order.
  /// </summary>
  public override void OnEnter()
  {
    _sortMode = Common.SEQSortMode.Set;

    if (_selection != null)
    {
      _selection.SetActive(true);
    }

    HideSEQImmediately();
    HideSEQInfoImmediately();
    HideAbilityBubbles();


    ReturnToCategory(true); // By default, the SEQ Category will be viewed
  }

  /// <summary>
  /// Stopping coroutines halts any slide in progress, which can leave a panel part-way. The next
  /// OnEnter resets the panels.
  /// </summary>
  public override void OnExit()
  {
    if (_selection != null)
    {
      _selection.SetActive(false);
    }

    HideAbilityBubbles();
    StopAllCoroutines();
  }

  /// <summary>
  /// A mode of 1 selects Set; every other value, including 0 or a negative number, selects
  /// Category. Running coroutines are stopped so the fade can restart from 0.1 without a competing
  /// slide on the same CanvasGroup.
  /// </summary>
  public void AssignSortMode(int mode)
  {
    if (mode == 1) // Sorting by Set
    {
      _sortMode = Common.SEQSortMode.Set;
    }
    else // Sorting by Category
    {
      _sortMode = Common.SEQSortMode.Category;
    }

    StopAllCoroutines();

    StartCoroutine(SEQCategorySortingChangeProcess());

    if (_ctrlSEQCategorySelection != null)
    {
      _ctrlSEQCategorySelection.LoadCategoryEntries(_sortMode);
    }
  }

  /// <summary>
  /// With true, the list disappears at once and returns to the origin; otherwise it slides out
  /// while the category panel slides in. The information panel is left as it is.
  /// </summary>
  public void ReturnToCategory(bool instant_hide_seq)
  {
    StopAllCoroutines();

    StartCoroutine(SEQCategoryEnterProcess());

    if (instant_hide_seq)
    {
      HideSEQImmediately();
    }
    else
    {
      StartCoroutine(SEQOutProcess());
    }

    if (_ctrlSEQCategorySelection != null)
    {
      _ctrlSEQCategorySelection.LoadCategoryEntries(_sortMode);
    }
  }

  /// <summary>
  /// Queues the return event first, then slides the list in while the information panel slides out.
  /// If a bubble is showing, it is refilled with the equipment that CoreManager reports as active
  /// for that category. This undoes any preview set by the select handler.
  /// </summary>
  public void ReturnToSEQ()
  {
    SendReturnSEQEvent();

    StopAllCoroutines();

    StartCoroutine(SEQEnterProcess());
    StartCoroutine(SEQInfoOutProcess());

    // Assign ability bubble
    if (_bubbleCategory.Equals(Common.StudioEquipmentType.None) == false)
    {
      string seqKey = CoreManager.Instance.GetActiveSingleSEQ(_bubbleCategory);

      GameDataEditor.GDEStudioEquipmentData data = CoreManager.Instance.GetSEQData(seqKey);
      UpdateAbilityBubble(data);
    }

    _currentCategory = Common.StudioEquipmentType.None;
  }

  /// <summary>
  /// Does nothing on null data. A speaker category uses the speaker bubble and its texts; any other
  /// category uses the general one. The unused variant is always hidden.
  /// </summary>
  private void UpdateAbilityBubble(GameDataEditor.GDEStudioEquipmentData data)
  {
    if (data == null)
    {
      return;
    }

    GameObject curBubble = null;
    GameObject notUsedBubble = null;

    TMPro.TextMeshProUGUI txtAbility1 = null;
    TMPro.TextMeshProUGUI txtAbility2 = null;

    Common.StudioEquipmentType type = GameLogicUtility.ConvertToSEQType(data.category);
    if (type.Equals(Common.StudioEquipmentType.Speaker))
    {
      curBubble = _seqAbilityBubbleSpeaker;
      notUsedBubble = _seqAbilityBubble;
      txtAbility1 = _txtSpeakerBubbleAbility1;
      txtAbility2 = _txtSpeakerBubbleAbility2;
    }
    else
    {
      curBubble = _seqAbilityBubble;
      notUsedBubble = _seqAbilityBubbleSpeaker;
      txtAbility1 = _txtBubbleAbility1;
      txtAbility2 = _txtBubbleAbility2;
    }

    if (curBubble != null)
    {
      curBubble.SetActive(true);
    }

    if (notUsedBubble != null)
    {
      notUsedBubble.SetActive(false);
    }

    // An ability key of 0 or less means the slot is empty. The first line then shows the localized
    // "no ability" text, while the second line is simply cleared.
    if (data.ability_1_key > 0 && txtAbility1 != null)
    {
      Common.UserStatusType ability1 = GameLogicUtility.ConvertToUserStatus(data.ability_1_key);
      string abilityStr = GameLogicUtility.AssembleAbilityString(ability1, data.ability_1_value);

      txtAbility1.SetText(abilityStr);
    }
    else if (txtAbility1 != null)
    {
      txtAbility1.SetText(I2.Loc.ScriptLocalization.Get("Lobby/delivery_no_ability"));
    }

    if (data.ability_2_key > 0 && txtAbility2 != null)
    {
      Common.UserStatusType ability2 = GameLogicUtility.ConvertToUserStatus(data.ability_2_key);
      string abilityStr = GameLogicUtility.AssembleAbilityString(ability2, data.ability_2_value);

      txtAbility2.SetText(abilityStr);
    }
    else if (txtAbility2 != null)
    {
      txtAbility2.SetText(string.Empty);
    }
  }

  /// <summary>
  /// Hides both variants and resets the bubble category to None, the flag other methods check.
  /// </summary>
  private void HideAbilityBubbles()
  {
    if (_seqAbilityBubble != null)
    {
      _seqAbilityBubble.SetActive(false);
    }

    if (_seqAbilityBubbleSpeaker != null)
    {
      _seqAbilityBubbleSpeaker.SetActive(false);
    }

    _bubbleCategory = Common.StudioEquipmentType.None;
  }

  /// <summary>
  /// Activates the panel before the RectTransform check, so it still appears when there is nothing
  /// to move. Each frame it moves right by max(EnterMinSpeed, EnterSpeed - accumulated
  /// deceleration) × deltaTime, clamped at the destination, and alpha rises by EnterAlphaSpeed per
  /// second.
  /// </summary>
  IEnumerator SEQCategoryEnterProcess()
  {
    if (_seqCategorySelection != null)
    {
      _seqCategorySelection.SetActive(true); 
    }

    if (_rttrSEQCategory == null)
    {
      yield break;
    }
    
    if (_cgSEQCategory != null)
    {
      _cgSEQCategory.alpha = 0f;
    }

    _rttrSEQCategory.anchoredPosition = EnterPosition;

    float decceleration = 0f;
    Vector2 destination = EnterDestination;

    // The loop stops once within 0.1 units of the destination. If the start is right of the
    // destination, the Min clamp jumps there on the first frame.
    while (Mathf.Abs(destination.x - _rttrSEQCategory.anchoredPosition.x) > 0.1f)
    {
      decceleration += (EnterDecceleration * Time.deltaTime);

      float mamount = Mathf.Max(EnterMinSpeed, EnterSpeed - decceleration);
      mamount *= Time.deltaTime;

      Vector2 ap = _rttrSEQCategory.anchoredPosition + new Vector2(mamount, 0f);

      ap.x = Mathf.Min(ap.x, destination.x);

      _rttrSEQCategory.anchoredPosition = ap;

      if (_cgSEQCategory != null)
      {
        float aamount = EnterAlphaSpeed * Time.deltaTime;
        _cgSEQCategory.alpha = Mathf.Clamp01(_cgSEQCategory.alpha + aamount);
      }

      yield return null;
    }

    // Snaps to the exact destination and full alpha, because the loop can end up to 0.1 short with
    // alpha below 1.
    _rttrSEQCategory.anchoredPosition = destination;

    if (_cgSEQCategory != null)
    {
      _cgSEQCategory.alpha = 1f; // Fully opaque
    }
  }

  /// <summary>
  /// This exit is bounded by time, not distance. It starts from EnterDestination at full alpha and
  /// moves left, then deactivates the panel after CategoryOutDuration whatever its alpha is.
  /// </summary>
  IEnumerator SEQCategoryOutProcess()
  {
    float duration = CategoryOutDuration;

    float timeElapsed = 0f;
    float decceleration = 0f;

    if (_rttrSEQCategory != null)
    {
      _rttrSEQCategory.anchoredPosition = EnterDestination;
    }

    if (_cgSEQCategory != null)
    {
      _cgSEQCategory.alpha = 1f;
    }

    while (timeElapsed < duration)
    {
      timeElapsed += Time.deltaTime;

      decceleration += (CategoryOutDecceleration * Time.deltaTime);

      float mamount = Mathf.Max(CategoryOutMinSpeed, CategoryOutSpeed - decceleration);
      mamount *= Time.deltaTime;

      if (_rttrSEQCategory != null)
      {
        _rttrSEQCategory.anchoredPosition -= new Vector2(mamount, 0f);
      }

      if (_cgSEQCategory != null)
      {
        float aamount = CategoryOutAlphaSpeed * Time.deltaTime;
        _cgSEQCategory.alpha = Mathf.Clamp01(_cgSEQCategory.alpha - aamount);
      }

      yield return null;
    }

    if (_seqCategorySelection != null)
    {
      _seqCategorySelection.SetActive(false);
    }
  }

  /// <summary>
  /// A fade-only refresh with no movement, used when the sort mode changes. It needs the
  /// CanvasGroup, otherwise it exits without activating the panel.
  /// </summary>
  IEnumerator SEQCategorySortingChangeProcess()
  {
    if (_cgSEQCategory == null)
    {
      yield break;
    }

    if (_seqCategorySelection != null)
    {
      _seqCategorySelection.SetActive(true);
    }

    // The fade starts at 0.1 rather than 0. With the defaults, alpha is 0.1 + 1.5t + 0.75t², which
    // reaches 0.99 after about 0.48 s.
    _cgSEQCategory.alpha = 0.1f;
    
    float acceleration = 0f;

    while (_cgSEQCategory.alpha < 0.99f)
    {
      acceleration += SortingChangeAlphaAcceleration * Time.deltaTime;
      float aamount = (SortingChangeAlphaSpeed + acceleration) * Time.deltaTime;

      _cgSEQCategory.alpha = Mathf.Clamp01(_cgSEQCategory.alpha + aamount);

      yield return null;
    }

    _cgSEQCategory.alpha = 1f;
  }

  /// <summary>
  /// Same right-moving slide and fade-in as the category panel, applied to the equipment list.
  /// </summary>
  IEnumerator SEQEnterProcess()
  {
    if (_seqSelection != null)
    {
      _seqSelection.SetActive(true);
    }

    float decceleration = 0f;

    if (_rttrSEQ == null)
    {
      yield break;
    }
    
    if (_cgSEQ != null)
    {
      _cgSEQ.alpha = 0f;
    }

    _rttrSEQ.anchoredPosition = EnterPosition;

    Vector2 destination = EnterDestination;

    while (Mathf.Abs(destination.x - _rttrSEQ.anchoredPosition.x) > 0.1f)
    {
      decceleration += (EnterDecceleration * Time.deltaTime);

      float mamount = Mathf.Max(EnterMinSpeed, EnterSpeed - decceleration);
      mamount *= Time.deltaTime;

      Vector2 ap = _rttrSEQ.anchoredPosition + new Vector2(mamount, 0f);

      ap.x = Mathf.Min(ap.x, destination.x);

      _rttrSEQ.anchoredPosition = ap;

      if (_cgSEQ != null)
      {
        float aamount = EnterAlphaSpeed * Time.deltaTime;
        _cgSEQ.alpha = Mathf.Clamp01(_cgSEQ.alpha + aamount);
      }

      yield return null;
    }

    _rttrSEQ.anchoredPosition = destination;

    if (_cgSEQ != null)
    {
      _cgSEQ.alpha = 1f; // Fully opaque
    }
  }

  /// <summary>
  /// Same time-bounded left slide and fade-out as the category panel, applied to the list; it then
  /// deactivates the list.
  /// </summary>
  IEnumerator SEQOutProcess()
  {
    float duration = CategoryOutDuration;

    float timeElapsed = 0f;
    float decceleration = 0f;

    if (_rttrSEQ != null)
    {
      _rttrSEQ.anchoredPosition = EnterDestination;
    }

    if (_cgSEQ != null)
    {
      _cgSEQ.alpha = 1f;
    }

    while (timeElapsed < duration)
    {
      timeElapsed += Time.deltaTime;

      decceleration += (CategoryOutDecceleration * Time.deltaTime);

      float mamount = Mathf.Max(CategoryOutMinSpeed, CategoryOutSpeed - decceleration);
      mamount *= Time.deltaTime;

      if (_rttrSEQ != null)
      {
        _rttrSEQ.anchoredPosition -= new Vector2(mamount, 0f);
      }

      if (_cgSEQ != null)
      {
        float aamount = CategoryOutAlphaSpeed * Time.deltaTime;
        _cgSEQ.alpha = Mathf.Clamp01(_cgSEQ.alpha - aamount);
      }

      yield return null;
    }

    if (_seqSelection != null)
    {
      _seqSelection.SetActive(false);
    }
  }

  /// <summary>
  /// Slide-in and fade-in for the information panel, with the same rules as the other Enter
  /// coroutines.
  /// </summary>
  IEnumerator SEQInfoEnterProcess()
  {
    if (_seqInformation != null)
    {
      _seqInformation.SetActive(true);
    }

    float decceleration = 0f;

    if (_rttrSEQInformation == null)
    {
      yield break;
    }
    
    if (_cgSEQInformation != null)
    {
      _cgSEQInformation.alpha = 0f;
    }

    _rttrSEQInformation.anchoredPosition = EnterPosition;

    Vector2 destination = EnterDestination;

    while (Mathf.Abs(destination.x - _rttrSEQInformation.anchoredPosition.x) > 0.1f)
    {
      decceleration += (EnterDecceleration * Time.deltaTime);

      float mamount = Mathf.Max(EnterMinSpeed, EnterSpeed - decceleration);
      mamount *= Time.deltaTime;

      Vector2 ap = _rttrSEQInformation.anchoredPosition + new Vector2(mamount, 0f);

      ap.x = Mathf.Min(ap.x, destination.x);

      _rttrSEQInformation.anchoredPosition = ap;

      if (_cgSEQInformation != null)
      {
        float aamount = EnterAlphaSpeed * Time.deltaTime;
        _cgSEQInformation.alpha = Mathf.Clamp01(_cgSEQInformation.alpha + aamount);
      }

      yield return null;
    }

    _rttrSEQInformation.anchoredPosition = destination;

    if (_cgSEQInformation != null)
    {
      _cgSEQInformation.alpha = 1f; // Fully opaque
    }
  }

  /// <summary>
  /// Time-bounded slide-out for the information panel; it deactivates the panel after
  /// CategoryOutDuration.
  /// </summary>
  IEnumerator SEQInfoOutProcess()
  {
    float duration = CategoryOutDuration;

    float timeElapsed = 0f;
    float decceleration = 0f;

    if (_rttrSEQInformation != null)
    {
      _rttrSEQInformation.anchoredPosition = EnterDestination;
    }

    if (_cgSEQInformation != null)
    {
      _cgSEQInformation.alpha = 1f;
    }

    while (timeElapsed < duration)
    {
      timeElapsed += Time.deltaTime;

      decceleration += (CategoryOutDecceleration * Time.deltaTime);

      float mamount = Mathf.Max(CategoryOutMinSpeed, CategoryOutSpeed - decceleration);
      mamount *= Time.deltaTime;

      if (_rttrSEQInformation != null)
      {
        _rttrSEQInformation.anchoredPosition -= new Vector2(mamount, 0f);
      }

      if (_cgSEQInformation != null)
      {
        float aamount = CategoryOutAlphaSpeed * Time.deltaTime;
        _cgSEQInformation.alpha = Mathf.Clamp01(_cgSEQInformation.alpha - aamount);
      }

      yield return null;
    }

    if (_seqInformation != null)
    {
      _seqInformation.SetActive(false);
    }
  }

  /// <summary>
  /// Resets the position to the origin, not EnterDestination. The next enter coroutine overwrites
  /// it with EnterPosition anyway.
  /// </summary>
  private void HideSEQImmediately()
  {
    if (_seqSelection != null)
    {
      _seqSelection.SetActive(false);
    }

    if (_rttrSEQ != null)
    {
      _rttrSEQ.anchoredPosition = Vector2.zero;
    }
  }

  private void HideSEQInfoImmediately()
  {
    if (_seqInformation != null)
    {
      _seqInformation.SetActive(false);
    }

    if (_rttrSEQInformation != null)
    {
      _rttrSEQInformation.anchoredPosition = Vector2.zero;
    }
  }

  /// <summary>
  /// Queues the event instead of handling it now, so listeners receive it whenever EventManager
  /// delivers queued events. If no event instance is available, nothing is sent.
  /// </summary>
  private void SendReturnSEQEvent()
  {
    EvntLobbyStudioReturnSEQ evt = EventManager.Instance.GetEvent<EvntLobbyStudioReturnSEQ>();

    if (evt == null)
    {
      return;
    }

    EventManager.Instance.QueueEvent(evt);
  }

  /// <summary>
  /// A pick shows the bubble for the picked equipment; an unpick hides both bubbles. The handler
  /// returns early, changing nothing, when the data or the lobby camera is missing.
  /// </summary>
  private void OnEvent(EvntBasecampPickedSEQ e)
  {
    if (e.Picked)
    {
      GameDataEditor.GDEStudioEquipmentData data = CoreManager.Instance.GetSEQData(e.DataKey);

      if (data == null)
      {
        return;
      }

      Camera cam = CoreManager.Instance.LobbyCamera;
      if (cam == null)
      {
        return;
      }

      Common.StudioEquipmentType type = GameLogicUtility.ConvertToSEQType(data.category);
      // Stored before positioning, so later handlers know which category the bubble belongs to
      // even if placement fails.
      _bubbleCategory = type;

      if (type.Equals(Common.StudioEquipmentType.Speaker))
      {
        if (_rttrSEQAbilityBubbleSpeaker != null)
        {
          // Projects the world position to the screen, then into the canvas's local space. A null
          // camera is passed for that second step, as is required for Screen Space - Overlay
          // canvases. The per-equipment studio_bubble_offset is then added.
          Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(cam, e.WorldPosition);
          
          RectTransform canvas = UIManager.Instance.RttrCanvas;
          Vector2 localPoint = Vector2.zero;
          Vector2 offsetPoint = data.studio_bubble_offset;
          
          // If the conversion fails, the bubble keeps its previous position, but its text is still
          // updated below.
          if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, screenPoint, null, out localPoint))
          {
            _rttrSEQAbilityBubbleSpeaker.localPosition = localPoint + offsetPoint;
          }
        }
      }
      else
      { 
        if (_rttrSEQAbilityBubble != null)
        {
          Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(cam, e.WorldPosition);

          Vector2 localPoint = Vector2.zero;
          RectTransform canvas = UIManager.Instance.RttrCanvas;
          
          if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, screenPoint, null, out localPoint))
          {
            _rttrSEQAbilityBubble.localPosition = localPoint + data.studio_bubble_offset;
          }
        }
      }

      UpdateAbilityBubble(data);
    }
    else
    {
      HideAbilityBubbles();
    }
  }

  /// <summary>
  /// Category chosen: the category panel slides out while the list slides in, both at once, and the
  /// list loads that category's equipment.
  /// </summary>
  private void OnEvent(EvntInputSelectSEQCategory e)
  {
    StopAllCoroutines();

    StartCoroutine(SEQCategoryOutProcess());
    StartCoroutine(SEQEnterProcess());

    if (_ctrlSEQSelection != null)
    {
      _ctrlSEQSelection.LoadCategorySEQEntries(e.Type);
    }
  }

  /// <summary>
  /// Set chosen: same transition as for a category, but the list loads equipment by set ID.
  /// </summary>
  private void OnEvent(EvntInputSelectSEQSet e)
  {
    StopAllCoroutines();

    StartCoroutine(SEQCategoryOutProcess());
    StartCoroutine(SEQEnterProcess());

    if (_ctrlSEQSelection != null)
    {
      _ctrlSEQSelection.LoadSetSEQEntries(e.SetID);
    }
  }

  /// <summary>
  /// Ignores selections with no data or an empty key. Otherwise the information panel slides in
  /// while the list slides out.
  /// </summary>
  private void OnEvent(EvntLobbyStudioSelectSEQ e)
  {
    if (e.Data == null || string.IsNullOrEmpty(e.Data.Key))
    {
      return;
    }

    StopAllCoroutines();

    StartCoroutine(SEQInfoEnterProcess());
    StartCoroutine(SEQOutProcess());

    // Save the current category so we can know which one to come back to when clicking
    // Back on selection
    _currentCategory = GameLogicUtility.ConvertToSEQType(e.Data.category);

    if (_ctrlSEQInformation != null)
    {
      string seqKey = CoreManager.Instance.GetActiveSingleSEQ(_currentCategory);

      GameDataEditor.GDEStudioEquipmentData data = CoreManager.Instance.GetSEQData(seqKey);
      // The panel is given two records: the equipment that CoreManager reports as active in the
      // same category, and the one just selected.
      _ctrlSEQInformation.ShowPanel(data, e.Data);
    }

    // Update the bubble based on the selected SEQ's category bubble and current showing bubble's category
    if(!_bubbleCategory.Equals(Common.StudioEquipmentType.None)
        && _currentCategory.Equals(_bubbleCategory))
    {
      UpdateAbilityBubble(e.Data);
    }
  }
}
