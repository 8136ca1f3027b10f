/*
 * Shows a platform's progress rewards as markers along a horizontal gauge. Awake collects the
 * marker objects and records the gauge's full size. After that, UpdateImmediately or the
 * UpdateProcess coroutine refreshes the markers' icons, threshold texts and check marks from the
 * platform data, places the markers in proportion to the last reward's threshold, and sizes the
 * gauge by the viewer total. UpdateProcess also animates the gauge from the previous viewer total
 * up to the current one and ticks rewards as their thresholds are passed. Reward slots are 0-based
 * in the list and in CalculateLastRewardIndex, but 1-based in the next-reward index and threshold
 * check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text;

public class GUIProgressReward : MonoBehaviour
{
    /// <summary>
    /// References to one marker's parts; any of them can be null when the matching child is
    /// missing. Being a struct, a copy taken from the list can't change the stored entry, but calls
    /// through its references still reach the shared objects.
    /// </summary>
    private struct RewardInfo
    {
        public GameObject Container;
        public GameObject CheckMark;
        public RectTransform RttrContainer;
        public Image IconImage;
        public TextMeshProUGUI ViewerCountText;
        public TextMeshProUGUI RewardCountText;
    }

    private RectTransform _rttrProgressGauge = null;
    private List<RewardInfo> _rewards = null;
    /// <summary>
    /// Size of the gauge as laid out when Awake ran, used as the full 100% width; the gauge's width
    /// is later set to a fraction of it, so it has to be read before any update shrinks the gauge.
    /// </summary>
    private Vector2 _defaultProgressGaugeSize;    

    /// <summary>
    /// Scratch objects rebuilt for each reward of the matching category in UpdateRewardInfo; only
    /// the last one built is kept.
    /// </summary>
    private GameDataEditor.GDEVehicleData _vehicleDataCache = null;
    private GameDataEditor.GDEPlatformData _platformDataCache = null;    
    private GameDataEditor.GDEStudioEquipmentData _seqDataCache = null;

    #region Public Methods

    public GUIProgressReward() { }        

    #endregion

    #region Private Methods

    private void Awake()
    {
        this.InitializeRewards();
        this.InitializeGauge();
    }

    /// <summary>
    /// Jumps straight to the current platform's state with no animation: markers, positions and
    /// gauge width all come from the current viewer total and achievement flags. Returns without
    /// change when either the platform info or its data can't be fetched.
    /// </summary>
    public void UpdateImmediately()
    {
        Common.PlatformInfo info;
        if (!CoreManager.Instance.GetCurrentPlatformInfo(out info))
        {
            return;
        }

        GameDataEditor.GDEPlatformData data = CoreManager.Instance.GetCurrentPlatformData();
        if (data == null)
        {
            return;
        }

        this.UpdateRewardInfo(info, data);
        this.LocateRewards(data);
        this.UpdateGaugeImmediately(info, data);
    }

    /// <summary>
    /// Reward data comes from platform_key while the end value comes from the current platform
    /// info. Markers and check marks are first drawn from prev_platform_info, so rewards already
    /// achieved before show as checked and the rest are ticked as the animated count passes them.
    /// </summary>
    public IEnumerator UpdateProcess(string platform_key, Common.PlatformInfo prev_platform_info)
    {
        Common.PlatformInfo info;
        if (!CoreManager.Instance.GetCurrentPlatformInfo(out info))
        {
            yield break;
        }
                
        // 진행도보상 데이터 가져오기
        GameDataEditor.GDEPlatformData data = CoreManager.Instance.GetPlatformData(platform_key);
        if (data == null)
        {
            yield break;
        }

        this.UpdateRewardInfo(prev_platform_info, data);
        this.LocateRewards(data);

        if (this._rttrProgressGauge == null)
        {
            yield break;
        }

        // The last reward's threshold is the gauge's 100% mark; with no positive threshold there
        // is nothing to scale against and the animation is skipped.
        int last_index = -1;
        int last_threshold = 0;
        if (!this.CalculateLastRewardIndex(data, out last_index, out last_threshold))
        {
            yield break;
        }

        int current_viewer = (int)prev_platform_info.TotalViewer;
        // 1-based slot of the first reward still ahead of the previous total, or -1 when none is
        // left; -1 makes the threshold check false, so nothing gets ticked.
        int next_reward_index = this.CalculateNextRewardIndex(prev_platform_info, data);
        // Speed is in viewers per second and grows by 200 each second, so the fill accelerates. At
        // 50 fps (deltaTime 0.02) the first frame gives speed 204 and a step of round(4.08) = 4
        // viewers. With very short frames the step can round to 0, but speed keeps growing until
        // the step reaches 1.
        float speed = 200.0f;

        while (current_viewer < (int)info.TotalViewer)
        {
            speed += (200.0f * Time.deltaTime);
            int variation = Mathf.RoundToInt(speed * Time.deltaTime);
            // Clamped so the count lands exactly on the current total and the loop ends.
            current_viewer = Mathf.Min((int)info.TotalViewer, current_viewer + variation);

            // Example: last threshold 1,000 and count 250 give ratio 0.25, so the gauge is a
            // quarter of its full width; counts past the last threshold stay at full width.
            float ratio = Mathf.Clamp01((float)current_viewer / (float)last_threshold);
            float width = this._defaultProgressGaugeSize.x * ratio;
            float height = this._rttrProgressGauge.sizeDelta.y;
            this._rttrProgressGauge.sizeDelta = new Vector2(width, height);

            // A loop rather than an if, so several thresholds crossed in one frame are all ticked.
            // next_reward_index is 1-based, hence the -1 for the 0-based list; after each hit the
            // next slot is tested, and slot 7 or -1 falls out of the switch as false.
            while (this.CheckExceedProgressThreshold(data, next_reward_index, current_viewer))
            {
                // 보상 획득 표시하기!
                this.MarkAchieved(next_reward_index - 1);
                next_reward_index++;
            }

            yield return null;
        }        
    }

    // 보상들의 참조를 설정한다: 프로세스 돌기전에 한번 해줌
    private void InitializeRewards()
    {
        // Looks up children named "Reward 1", "Reward 2" and so on up to the global maximum count.
        // A missing child is skipped, so later entries move down and a list position, not the
        // child's name, decides which reward fields fill it.
        this._rewards = new List<RewardInfo>(Common.Globals.MaxPlatformRewardCount);                
        StringBuilder sb = ResourceManager.Instance.StringBuilder;

        // Without the shared builder the list stays empty, and every later loop over _rewards does
        // nothing.
        if (sb == null)
        {
            return;
        }
                    
        // 진행도보상 읽어들이기
        for (int ii = 0; ii < Common.Globals.MaxPlatformRewardCount; ii++)
        {
            // The builder is shared through ResourceManager, so it is emptied before each use
            // rather than assumed empty.
            sb.Length = 0;
            sb.AppendFormat("Reward {0}", ii + 1);

            Transform reward_tr = this.transform.FindChild(sb.ToString());
            if (reward_tr == null)
            {
                continue;
            }

            RewardInfo reward_info = new RewardInfo();
            reward_info.Container = reward_tr.gameObject;
            reward_info.RttrContainer = reward_tr as RectTransform;

            Transform count_tr = reward_tr.FindChild("Count");
            if (count_tr != null)
            {
                reward_info.ViewerCountText = count_tr.GetComponent<TextMeshProUGUI>();
            }

            Transform icon_tr = reward_tr.FindChild("Bubble/Icon");
            if (icon_tr != null)
            {
                reward_info.IconImage = icon_tr.GetComponent<Image>();
            }

            Transform reward_count_tr = reward_tr.FindChild("Bubble/Count");
            if (reward_count_tr != null)
            {
                reward_info.RewardCountText = reward_count_tr.GetComponent<TextMeshProUGUI>();
            }

            Transform check_tr = reward_tr.FindChild("Bubble/Check");
            if (check_tr != null)
            {
                reward_info.CheckMark = check_tr.gameObject;

                if (reward_info.CheckMark != null)
                {
                    // Check marks start hidden; UpdateRewardInfo and MarkAchieved turn them on.
                    reward_info.CheckMark.SetActive(false);
                }
            }

            this._rewards.Add(reward_info);
        }
    }

    // 보상 정보를 갱신한다: 프로세스 돌기전에 한번 해줌
    private void UpdateRewardInfo(Common.PlatformInfo info, GameDataEditor.GDEPlatformData data)
    {
        if (data == null)
        {
            return;
        }        
        
        StringBuilder sb = ResourceManager.Instance.StringBuilder;

        // List position ii reads reward field set ii+1 of the data; positions past the sixth match
        // no case, keep threshold 0 and are hidden.
        for (int ii = 0; ii < this._rewards.Count; ii++)
        {
            RewardInfo reward_info = this._rewards[ii];
            int category = 0;
            int threshold = 0;
            int reward_int = 0;
            string reward_string = string.Empty;
            bool is_achived = false;

            switch (ii)
            {
                case 0:
                    category = data.reward_1_category;
                    threshold = data.reward_1_threshold;
                    reward_int = data.reward_1_int;
                    reward_string = data.reward_1_string;
                    is_achived = info.AchieveReward1;
                    break;
                case 1:
                    category = data.reward_2_category;
                    threshold = data.reward_2_threshold;
                    reward_int = data.reward_2_int;
                    reward_string = data.reward_2_string;
                    is_achived = info.AchieveReward2;
                    break;
                case 2:
                    category = data.reward_3_category;
                    threshold = data.reward_3_threshold;
                    reward_int = data.reward_3_int;
                    reward_string = data.reward_3_string;
                    is_achived = info.AchieveReward3;
                    break;
                case 3:
                    category = data.reward_4_category;
                    threshold = data.reward_4_threshold;
                    reward_int = data.reward_4_int;
                    reward_string = data.reward_4_string;
                    is_achived = info.AchieveReward4;
                    break;
                case 4:
                    category = data.reward_5_category;
                    threshold = data.reward_5_threshold;
                    reward_int = data.reward_5_int;
                    reward_string = data.reward_5_string;
                    is_achived = info.AchieveReward5;
                    break;
                case 5:
                    category = data.reward_6_category;
                    threshold = data.reward_6_threshold;
                    reward_int = data.reward_6_int;
                    reward_string = data.reward_6_string;
                    is_achived = info.AchieveReward6;
                    break;
                default:
                    break;
            }

            // A threshold of zero or less marks an unused slot, so its marker is hidden and
            // nothing else is set for it.
            if (threshold <= 0)
            {
                if (reward_info.Container != null)
                {
                    reward_info.Container.SetActive(false);
                }                
            }
            else
            {
                if (reward_info.Container != null)
                {
                    reward_info.Container.SetActive(true);
                }

                if (reward_info.IconImage != null)
                {
                    Sprite icon_sprite = null;
                    switch (category)
                    {
                        case 1: // vehicle
                            // Categories 1, 2 and 5 treat reward_string as the key of another data
                            // row and take its icon index; if the built row has an empty Key, the
                            // icon is left null.
                            this._vehicleDataCache = new GameDataEditor.GDEVehicleData(reward_string);
                            if (this._vehicleDataCache != null && !string.IsNullOrEmpty(this._vehicleDataCache.Key))
                            {
                                int icon_index = this._vehicleDataCache.icon_index;
                                icon_sprite = ResourceManager.Instance.GetVehicleIcon(icon_index);
                            }
                            break;
                        case 2: // platform
                            this._platformDataCache = new GameDataEditor.GDEPlatformData(reward_string);
                            if (this._platformDataCache != null && !string.IsNullOrEmpty(this._platformDataCache.Key))
                            {
                                int icon_index = this._platformDataCache.icon_index;
                                icon_sprite = ResourceManager.Instance.GetPlatformIcon(icon_index);
                            }
                            break;
                        case 3: // like
                            icon_sprite = ResourceManager.Instance.LikeSprite;
                            break;
                        case 4: // star
                            icon_sprite = ResourceManager.Instance.StarSprite;
                            break;
                        case 5: // studio equipment
                            this._seqDataCache = new GameDataEditor.GDEStudioEquipmentData(reward_string);
                            if (this._seqDataCache != null && !string.IsNullOrEmpty(this._seqDataCache.Key))
                            {
                                Common.StudioEquipmentType category0 = GameLogicUtility.ConvertToSEQType(this._seqDataCache.category);
                                int icon_index = this._seqDataCache.icon_index;
                                icon_sprite = ResourceManager.Instance.GetSEQIcon(category0, icon_index);
                            }
                            break;
                        default:
                            icon_sprite = null;
                            break;
                    }

                    // 리워드 정보
                    reward_info.IconImage.sprite = icon_sprite;
                }
                                
                if(reward_info.ViewerCountText != null && sb != null)
                {
                    sb.Length = 0;
                    // N0 prints the threshold with group separators and no decimals, e.g. 12500 as
                    // "12,500" under a culture that groups with commas.
                    sb.AppendFormat("{0:N0}", threshold);
                    reward_info.ViewerCountText.SetText(sb.ToString());
                }
                                
                if (reward_info.RewardCountText != null)
                {                    
                    // Only the like and star categories show an amount; other categories clear the
                    // text so a reused marker shows no stale number.
                    if(category == 3 || category == 4)
                    {
                        reward_info.RewardCountText.SetText(reward_int.ToString("N0"));
                    }
                    else
                    {
                        reward_info.RewardCountText.SetText(string.Empty);
                    }
                }
                
                // 상태 체크
                if (reward_info.CheckMark != null)
                {
                    // Sets the mark both ways, so a flag of false also hides a mark left on from
                    // an earlier update.
                    reward_info.CheckMark.SetActive(is_achived);
                }
            }            
        }
    }

    /// <summary>
    /// Turns on the check mark of a 0-based list slot; an index at or past the list count is
    /// ignored.
    /// </summary>
    private void MarkAchieved(int reward_index)
    {
        if(this._rewards == null)
        {
            return;
        }

        if(this._rewards.Count <= 0)
        {
            return;
        }

        if(this._rewards.Count <= reward_index)
        {
            return;
        }

        RewardInfo info = this._rewards[reward_index];
        if(info.CheckMark != null)
        {
            info.CheckMark.SetActive(true);
        }
    }

    // 위치 정보를 갱신한다: 프로세스 돌기전에 한번 해줌
    private void LocateRewards(GameDataEditor.GDEPlatformData platform_data)
    {
        if (platform_data == null)
        {
            return;
        }

        if (this._rttrProgressGauge == null)
        {
            return;
        }

        int last_index = -1;
        int last_threshold = 0;        
        if (!this.CalculateLastRewardIndex(platform_data, out last_index, out last_threshold))
        {
            return;
        }

        if(last_index < 0 || last_threshold <= 0)
        {
            return;
        }

        if(this._rewards == null)
        {
            return;
        }

        if(this._rewards.Count <= last_index)
        {
            return;
        }

        // The last reward sits at the gauge's right end: the gauge's x plus its full width.
        RewardInfo last_info = this._rewards[last_index];
        if (last_info.RttrContainer != null)
        {
            float x = this._rttrProgressGauge.anchoredPosition.x + this._defaultProgressGaugeSize.x;
            float y = last_info.RttrContainer.anchoredPosition.y;
            last_info.RttrContainer.anchoredPosition = new Vector2(x, y);
        }
        
        int current_index = last_index - 1;
        // 범위체크
        if (current_index < 0)
        {
            return;
        }

        // Earlier rewards are placed by their share of the last threshold. Example: gauge x 10,
        // full width 600, threshold 250 of 1,000 gives 10 + 600 × 0.25 = 160; a result under 40 is
        // raised to 40, so a zero threshold still sits at 40.
        for (int ii = current_index; ii >= 0; ii--)
        {
            RewardInfo info = this._rewards[ii];            
            int threshold = 0;            

            // The switch maps list slot ii to field set ii+1, the same pairing UpdateRewardInfo
            // uses.
            switch (ii)
            {                
                case 5:
                    threshold = platform_data.reward_6_threshold;
                    break;
                case 4:
                    threshold = platform_data.reward_5_threshold;
                    break;
                case 3:
                    threshold = platform_data.reward_4_threshold;
                    break;
                case 2:
                    threshold = platform_data.reward_3_threshold;
                    break;
                case 1:
                    threshold = platform_data.reward_2_threshold;
                    break;
                case 0:
                    threshold = platform_data.reward_1_threshold;
                    break;
                default:
                    break;
            }

            Vector2 pos = this._rttrProgressGauge.anchoredPosition;
            float ratio = Mathf.Clamp01((float)threshold / (float)last_threshold);
            float x = Mathf.Max(40f, pos.x + this._defaultProgressGaugeSize.x * ratio);
            // Only x changes; each marker keeps its laid-out height.
            float y = info.RttrContainer.anchoredPosition.y;
            info.RttrContainer.anchoredPosition = new Vector2(x, y);
        }        
    }

    // 게이지 정보를 초기화한다: 프로세스 돌기전에 한번 해줌
    private void InitializeGauge()
    {
        // The "Gauge/Current" child is the fill bar; if it is missing or not a RectTransform, the
        // gauge stays null and the placing and gauge steps stop early.
        Transform gauge_tr = this.transform.FindChild("Gauge/Current");
        if(gauge_tr != null)
        {
            this._rttrProgressGauge = gauge_tr as RectTransform;
            if(this._rttrProgressGauge != null)
            {
                this._defaultProgressGaugeSize = this._rttrProgressGauge.sizeDelta;
            }            
        }
    }

    // 게이지를 갱신한다
    private void UpdateGaugeImmediately(Common.PlatformInfo info, GameDataEditor.GDEPlatformData platform_data)
    {
        if(this._rttrProgressGauge == null)
        {
            return;
        }

        int last_index = -1;
        int last_threshold = 0;
        if (!this.CalculateLastRewardIndex(platform_data, out last_index, out last_threshold))
        {
            return;
        }

        if (last_threshold > 0)
        {
            // Width is the viewer total's share of the last threshold, clamped to 0–1: 1,500 of
            // 1,000 gives full width.
            float ratio = Mathf.Clamp01((float)(int)info.TotalViewer / (float)last_threshold);
            float width = this._defaultProgressGaugeSize.x * ratio;
            float height = this._rttrProgressGauge.sizeDelta.y;
            this._rttrProgressGauge.sizeDelta = new Vector2(width, height);
        }
    }
    
    // 보상 획득을 체크할 다음 인덱스 구하기
    private int CalculateNextRewardIndex(Common.PlatformInfo info, GameDataEditor.GDEPlatformData data)
    {
        if(data == null)
        {
            return -1;
        }

        // Rewards are checked in order 1 to 6; the first one still above the total, with a
        // category above 0 and not yet achieved, wins. Example: total 300 with thresholds 100 and
        // 500 skips reward 1 and returns 2. The result is 1-based.
        if(info.TotalViewer < data.reward_1_threshold && data.reward_1_category > 0 && !info.AchieveReward1)
        {
            return 1;
        }

        if (info.TotalViewer < data.reward_2_threshold && data.reward_2_category > 0 && !info.AchieveReward2)
        {
            return 2;
        }

        if (info.TotalViewer < data.reward_3_threshold && data.reward_3_category > 0 && !info.AchieveReward3)
        {
            return 3;
        }

        if (info.TotalViewer < data.reward_4_threshold && data.reward_4_category > 0 && !info.AchieveReward4)
        {
            return 4;
        }

        if (info.TotalViewer < data.reward_5_threshold && data.reward_5_category > 0 && !info.AchieveReward5)
        {
            return 5;
        }

        if (info.TotalViewer < data.reward_6_threshold && data.reward_6_category > 0 && !info.AchieveReward6)
        {
            return 6;
        }

        return -1;
    }

    // 마지막 보상 인덱스 구하기(범위까지 계산해서 반환)
    private bool CalculateLastRewardIndex(GameDataEditor.GDEPlatformData data, out int index, out int count)
    {
        index = -1;
        count = 0;

        if(data == null)
        {
            return false;
        }

        // Searched from slot 6 down, so the highest slot with a positive threshold is the last
        // reward; index is 0-based and count holds that threshold.
        if(data.reward_6_threshold > 0)
        {
            index = 5;
            count = data.reward_6_threshold;
            return true;
        }

        if (data.reward_5_threshold > 0)
        {
            index = 4;
            count = data.reward_5_threshold;
            return true;
        }

        if (data.reward_4_threshold > 0)
        {
            index = 3;
            count = data.reward_4_threshold;
            return true;
        }

        if (data.reward_3_threshold > 0)
        {
            index = 2;
            count = data.reward_3_threshold;
            return true;
        }

        if (data.reward_2_threshold > 0)
        {
            index = 1;
            count = data.reward_2_threshold;
            return true;
        }

        if (data.reward_1_threshold > 0)
        {
            index = 0;
            count = data.reward_1_threshold;
            return true;
        }
        
        return false;
    }

    // 진행도가 보상획득 임계값을 초과했는지 체크하기
    private bool CheckExceedProgressThreshold(GameDataEditor.GDEPlatformData data, int next_index, int count)
    {
        if(data == null)
        {
            return false;
        }

        // next_index is 1-based; a reward counts as passed once count reaches its threshold and
        // its category is above 0. Any other index, such as -1, returns false.
        switch(next_index)
        {
            case 1:
                if(count >= data.reward_1_threshold && data.reward_1_category > 0)
                {
                    return true;
                }
                break;
            case 2:
                if (count >= data.reward_2_threshold && data.reward_2_category > 0)
                {
                    return true;
                }
                break;
            case 3:
                if (count >= data.reward_3_threshold && data.reward_3_category > 0)
                {
                    return true;
                }
                break;
            case 4:
                if (count >= data.reward_4_threshold && data.reward_4_category > 0)
                {
                    return true;
                }
                break;
            case 5:
                if (count >= data.reward_5_threshold && data.reward_5_category > 0)
                {
                    return true;
                }
                break;
            case 6:
                if (count >= data.reward_6_threshold && data.reward_6_category > 0)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    #endregion
}
