/*
 * Presents the rewards granted when a lobby region is activated, one dialogue at a time. The
 * region-activation handler reads up to three item rewards and up to three unlock texts from the
 * region data and passes each one to AddToRewardQueue. If no dialogue is visible, that method
 * shows the entry at once; otherwise it appends the entry to a first-in, first-out list.
 * OnClickNextReward takes the oldest queued entry and displays it, or closes every part of the
 * window once the list is empty. Item rewards use the icon-and-count dialogue, unlock texts use
 * the single-line dialogue, and only one of the two is active at a time.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

public class GUIRewardDialogue : MonoBehaviour
{
    //===============================================================
    // Fields
    //===============================================================
    #region Private Fields

    private struct RewardQueueInfo
    {
        /// <summary>
        /// For Reward entries, Category and String1 select the icon and name and Int1 is the count;
        /// single-line entries carry -1 in both numbers and the finished text in String1.
        /// </summary>
        public DialogueType Type;
        public int Category;
        public int Int1;
        public string String1;

        public RewardQueueInfo(DialogueType type, int category, int int_1, string string_1)
        {
            this.Type = type;
            this.Category = category;
            this.Int1 = int_1;
            this.String1 = string_1;
        }
    }

    /// <summary>
    /// None matches no case in the show switches, so an entry of that type displays nothing.
    /// </summary>
    private enum DialogueType
    {
        None,
        Reward,
        RewardSingleLine,
    }


    /// <summary>
    /// The background, back light and touch area are shared by both dialogue kinds and are switched
    /// on and off together.
    /// </summary>
    private GameObject _background;
    private GameObject _backLight;

    private GameObject _rewardDialogue;
    private GameObject _singleLineDialogue;

    private GameObject _rewardTouchArea;

    private Animator _animatorRewardDialogue;
    private Animator _animatorSingleLineDialogue;

    private Image _imgBackground;
    private Image _imgRewardIcon;

    private TMPro.TextMeshProUGUI _txtRewardName;
    private TMPro.TextMeshProUGUI _txtRewardCount;
    private TMPro.TextMeshProUGUI _txtSingleLine;

    /// <summary>
    /// Index 0 is always the next entry to show; entries are only ever removed from the front.
    /// </summary>
    private List<RewardQueueInfo> _rewardQueue;

    #endregion Private Fields

    //===============================================================
    // Unity
    //===============================================================
    #region Unity Has

    private void Awake()
    {
        // The background's Image is cached for the fade; if the child is missing, both references
        // stay null and the fade is skipped.
        Transform tr_background = transform.FindChild("Background");
        if (tr_background != null)
        {
            this._background = tr_background.gameObject;
            this._imgBackground = this._background.GetComponent<Image>();
        }
        Transform tr_back_light = transform.FindChild("Back Light");
        if (tr_back_light != null)
        {
            this._backLight = tr_back_light.gameObject;
        }
        Transform tr_reward_touch_area = transform.FindChild("Reward Touch Area");
        if (tr_reward_touch_area != null)
        {
            this._rewardTouchArea = tr_reward_touch_area.gameObject;
        }

        // The queue is created in InitializeRewardDialogue, and AddToRewardQueue drops every entry
        // while it is still null.
        this.InitializeRewardDialogue();
        this.InitializeSingleLineDialogue();
    }

    private void Start()
    {
        // Rewards reach this dialogue through the region activation result handled below.
        EventManager.Instance.AddListener<EvntLobbyRegionActivationResult>(OnEvent);
    }

    #endregion Unity Has

    //===============================================================
    // Public Methods
    //===============================================================
    #region Public Methods

    public void OnClickNextReward()
    {
        // 현재까지 예약된 보상을 우선 보인다.
        RewardQueueInfo info;
        if (this.PopFromRewardQueue(out info) == true)
        {
            // Each entry type maps to one dialogue, and the window content is filled only after
            // ShowDialogue has switched that dialogue on.
            switch (info.Type)
            {
                case DialogueType.Reward:
                    // Queued entries pass false, so the background does not fade in again between
                    // consecutive rewards.
                    this.ShowDialogue(DialogueType.Reward, false);
                    this.UpdateRewardWindow(info);
                    break;
                case DialogueType.RewardSingleLine:
                    this.ShowDialogue(DialogueType.RewardSingleLine, false);
                    this.UpdateSingleLineWindow(info.String1);
                    break;
            }
        }
        // 보상이 모두 지급되면 창을 모두 닫는다.
        else
        {
            // With the queue empty, this also closes a dialogue that was shown directly, because
            // HideDialogue clears every element.
            this.HideDialogue();
        }
    }

    #endregion Public Methods

    //===============================================================
    // General
    //===============================================================
    #region Private Methods

    private void ShowDialogue(DialogueType dialogue_type, bool first_dialogue)
    {
        if (this._background != null)
        {
            this._background.SetActive(true);
        }
        // On the first dialogue of a run, the background alpha is reset to 0 and faded to full
        // over 0.1 seconds; CrossFadeAlpha with ignoreTimeScale false follows scaled time.
        if (first_dialogue == true)
        {
            if (this._imgBackground != null)
            {
                this._imgBackground.canvasRenderer.SetAlpha(0.0f);
                this._imgBackground.CrossFadeAlpha(1.0f, 0.1f, false);
            }
        }

        if (this._backLight != null)
        {
            this._backLight.SetActive(true);
        }

        // The touch area is active whenever any dialogue is shown.
        if (this._rewardTouchArea != null)
        {
            this._rewardTouchArea.SetActive(true);
        }

        // The two dialogue kinds are kept mutually exclusive, and the Enter trigger is set on
        // every call, including when the same dialogue was already visible.
        switch (dialogue_type)
        {
            case DialogueType.Reward:
                {
                    if (this._rewardDialogue != null)
                    {
                        this._rewardDialogue.SetActive(true);
                    }
                    if (this._singleLineDialogue != null)
                    {
                        this._singleLineDialogue.SetActive(false);
                    }

                    // 연출 시작
                    if (this._animatorRewardDialogue != null)
                    {
                        this._animatorRewardDialogue.SetTrigger("Enter");
                    }
                }
                break;
            case DialogueType.RewardSingleLine:
                {
                    if (this._rewardDialogue != null)
                    {
                        this._rewardDialogue.SetActive(false);
                    }
                    if (this._singleLineDialogue != null)
                    {
                        this._singleLineDialogue.SetActive(true);
                    }

                    // 연출 시작
                    if (this._animatorSingleLineDialogue != null)
                    {
                        this._animatorSingleLineDialogue.SetTrigger("Enter");
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Deactivates everything ShowDialogue activates; since AddToRewardQueue tests dialogue
    /// visibility, the next reward after this is shown immediately, with the fade.
    /// </summary>
    private void HideDialogue()
    {
        if (this._background != null)
        {
            this._background.SetActive(false);
        }
        if (this._backLight != null)
        {
            this._backLight.SetActive(false);
        }
        if (this._rewardTouchArea != null)
        {
            this._rewardTouchArea.SetActive(false);
        }
        if (this._rewardDialogue != null)
        {
            this._rewardDialogue.SetActive(false);
        }
        if (this._singleLineDialogue != null)
        {
            this._singleLineDialogue.SetActive(false);
        }
    }

    /// <summary>
    /// Visibility of either dialogue decides between queuing and showing, so within one event the
    /// first reward opens a dialogue and every later one finds it active and is queued. For
    /// example, a region with two item rewards and one unlock text shows reward 1 at once; two
    /// clicks then show reward 2 and the unlock text, and a third click closes the window.
    /// </summary>
    private void AddToRewardQueue(DialogueType type, int category, int int_1, string string_1)
    {
        // An entry that arrives before InitializeRewardDialogue has run is dropped rather than
        // shown.
        if (this._rewardQueue == null)
        {
            return;
        }

        RewardQueueInfo info = new RewardQueueInfo(type, category, int_1, string_1);

        // 화면이 활성화 된 상태에서는 큐에 우선 저장한다.
        if ((this._rewardDialogue != null && this._rewardDialogue.activeSelf == true) ||
            (this._singleLineDialogue != null && this._singleLineDialogue.activeSelf == true))
        {
            this._rewardQueue?.Add(info);
        }
        // 화면이 비활성화 된 상태에서는 바로 보여준다.
        else
        {
            switch (info.Type)
            {
                case DialogueType.Reward:
                    // Showing directly passes true, so only the first reward of a run fades the
                    // background in.
                    this.ShowDialogue(DialogueType.Reward, true);
                    this.UpdateRewardWindow(info);
                    break;
                case DialogueType.RewardSingleLine:
                    this.ShowDialogue(DialogueType.RewardSingleLine, true);
                    this.UpdateSingleLineWindow(info.String1);
                    break;
            }
        }
    }

    /// <summary>
    /// Entries come out in the order they were added; on failure, info is left as a default value.
    /// </summary>
    private bool PopFromRewardQueue(out RewardQueueInfo info)
    {
        info = new RewardQueueInfo();
        if (this._rewardQueue == null)
        {
            return false;
        }
        if (this._rewardQueue.Count <= 0)
        {
            return false;
        }

        // Removing index 0 shifts the remaining entries forward, so the next call returns the
        // following entry.
        info = this._rewardQueue[0];
        this._rewardQueue.RemoveAt(0);

        return true;
    }

    #endregion Private Methods

    //===============================================================
    // Reward Dialogue
    //===============================================================
    #region Private Methods

    private void InitializeRewardDialogue()
    {
        // The queue is created here, so it exists from Awake onward.
        this._rewardQueue = new List<RewardQueueInfo>();

        Transform tr_reward_dialogue = transform.FindChild("Reward Dialogue");
        if (tr_reward_dialogue != null)
        {
            this._rewardDialogue = tr_reward_dialogue.gameObject;
            this._animatorRewardDialogue = tr_reward_dialogue.GetComponent<Animator>();
        }

        // Paths are relative to this object, so this is the Icon child nested inside the Icon
        // object of Reward Dialogue.
        Transform tr_reward_icon = transform.FindChild("Reward Dialogue/Icon/Icon");
        if (tr_reward_icon != null)
        {
            this._imgRewardIcon = tr_reward_icon.GetComponent<Image>();
        }
        Transform tr_name = transform.FindChild("Reward Dialogue/Name");
        if (tr_name != null)
        {
            this._txtRewardName = tr_name.GetComponent<TMPro.TextMeshProUGUI>();
        }
        Transform tr_count = transform.FindChild("Reward Dialogue/Count");
        if (tr_count != null)
        {
            this._txtRewardCount = tr_count.GetComponent<TMPro.TextMeshProUGUI>();
        }
    }


    private void UpdateRewardWindow(RewardQueueInfo info)
    {
        // GameLogicUtility resolves both the sprite and the display name from the category and the
        // string key.
        this.UpdateRewardIcon(GameLogicUtility.GetRewardItemIcon(info.Category, info.String1));
        this.UpdateRewardName(GameLogicUtility.GetRewardItemName(info.Category, info.String1));
        this.UpdateRewardCount(info.Int1);
    }

    private void UpdateRewardIcon(Sprite sprite)
    {
        if (this._imgRewardIcon != null)
        {
            this._imgRewardIcon.sprite = sprite;
        }
    }

    private void UpdateRewardName(string name)
    {
        if (this._txtRewardName != null)
        {
            this._txtRewardName.SetText(name);
        }
    }

    private void UpdateRewardCount(int count)
    {
        if (this._txtRewardCount == null)
        {
            return;
        }

        // The builder is shared through ResourceManager, so its Length is cleared before
        // formatting instead of allocating a new one.
        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        if (count > 0 && sb != null)
        {
            sb.Length = 0;
            // N0 adds group separators and no decimals, so 1500 becomes "X1,500" under a culture
            // that uses commas; a count of zero or less leaves the label empty.
            sb.AppendFormat("X{0:N0}", count);
            this._txtRewardCount.SetText(sb.ToString());
        }
        else
        {
            // This branch is also taken when the shared builder is unavailable, leaving the label
            // blank.
            this._txtRewardCount.SetText(string.Empty);
        }
    }

    #endregion Private Methods

    //===============================================================
    // Single Line Dialogue
    //===============================================================
    #region Private Methods

    private void InitializeSingleLineDialogue()
    {
        Transform tr_single_line_dialogue = transform.FindChild("Single Line Dialogue");
        if (tr_single_line_dialogue != null)
        {
            this._singleLineDialogue = tr_single_line_dialogue.gameObject;
            this._animatorSingleLineDialogue = tr_single_line_dialogue.GetComponent<Animator>();
        }

        Transform tr_line_1 = transform.FindChild("Single Line Dialogue/Description");
        if (tr_line_1 != null)
        {
            this._txtSingleLine = tr_line_1.GetComponent<TMPro.TextMeshProUGUI>();
        }
    }

    private void UpdateSingleLineWindow(string text)
    {
        if (this._txtSingleLine != null)
        {
            this._txtSingleLine.SetText(text);
        }
    }

    #endregion Private Methods

    //===============================================================
    // Events
    //===============================================================
    #region Events

    private void OnEvent(EvntLobbyRegionActivationResult e)
    {
        // An unknown region key gives null here, and no reward is shown for that event.
        GameDataEditor.GDERegionData region_data = CoreManager.Instance.GetRegionData(e.RegionKey);
        if (region_data == null)
        {
            return;
        }

        // 획득할 보상에 종류에 따라 큐에 쌓기
        if (region_data.reward_1_category > 0)
        {
            // Item rewards are added before unlock texts and in slot order 1 to 3, which is the
            // order in which they are shown.
            this.AddToRewardQueue(DialogueType.Reward,
                                  region_data.reward_1_category,
                                  region_data.reward_1_int,
                                  region_data.reward_1_string);
        }

        if (region_data.reward_2_category > 0)
        {
            this.AddToRewardQueue(DialogueType.Reward,
                                  region_data.reward_2_category,
                                  region_data.reward_2_int,
                                  region_data.reward_2_string);
        }

        if (region_data.reward_3_category > 0)
        {
            this.AddToRewardQueue(DialogueType.Reward,
                                  region_data.reward_3_category,
                                  region_data.reward_3_int,
                                  region_data.reward_3_string);
        }

        // An unlock slot counts only when its string is non-empty and not the literal "none"; the
        // helper turns it into the displayed line, with -1 filling the unused category and count.
        if (string.IsNullOrEmpty(region_data.seq_unlock_1) == false && region_data.seq_unlock_1.Equals("none") == false)
        {
            string reward = GameLogicUtility.AssembleSEQSetRewardString(region_data.seq_unlock_1);
            this.AddToRewardQueue(DialogueType.RewardSingleLine,
                                  -1,
                                  -1,
                                  reward);
        }

        if (string.IsNullOrEmpty(region_data.seq_unlock_2) == false && region_data.seq_unlock_2.Equals("none") == false)
        {
            string reward = GameLogicUtility.AssembleSEQSetRewardString(region_data.seq_unlock_2);
            this.AddToRewardQueue(DialogueType.RewardSingleLine,
                                  -1,
                                  -1,
                                  reward);
        }

        if (string.IsNullOrEmpty(region_data.seq_unlock_3) == false && region_data.seq_unlock_3.Equals("none") == false)
        {
            string reward = GameLogicUtility.AssembleSEQSetRewardString(region_data.seq_unlock_3);
            this.AddToRewardQueue(DialogueType.RewardSingleLine,
                                  -1,
                                  -1,
                                  reward);
        }
        
    }


    #endregion Events
}
