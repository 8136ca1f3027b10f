/*
 * Keeps the lobby side of the user record in the nested UserData part (_user). The read properties
 * fall back to defaults when _user is null, while the methods that change it expect it to be set.
 * Many changes end in SaveData, so an edit is written out at once. Vehicle checks, purchase and
 * the status sums read game data through GDEDataManager and GDE wrapper objects. The daily mission
 * flow goes GetDailyMissionInfo, then AddDailyMissionCount, then RequestDailyMissionReward or
 * RequestChangeDailyMission, and both of the last two call AssignDailyMission to roll the next
 * mission.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

/// <summary>
/// 로비의 유저 정보: 차량, 능력치, 행동(튜토리얼) 기록, 일일 미션, 유저 이름, 업적과 광고.
/// </summary>
public partial class CoreManager
{
    private partial class UserData
    {
        /// <summary>
        /// A new user starts with the starter vehicle both current and owned. RentedSlotIndex -1
        /// means no rented slot.
        /// </summary>
        public string CurrentVehicleKey = kStarterVehicleKey;
        public List<string> OwnedVehicles = new List<string> { kStarterVehicleKey };
        public List<Common.UserBehaviourCheckType> DoneBehaviours = new List<Common.UserBehaviourCheckType>();
        /// <summary>
        /// A Category of 0 or less is read everywhere below as having no mission.
        /// </summary>
        public Common.DailyMissionInfo DailyMission;
        public string UserName = string.Empty;
        public bool RegisteredUserName;
        /// <summary>
        /// Running totals per achievement key, added to by ProgressAchievement.
        /// </summary>
        public Dictionary<string, int> Achievements = new Dictionary<string, int>();
        /// <summary>
        /// Vehicles granted but not yet touched in the garage, removed one by one by
        /// RequestMarkVehicleTouched.
        /// </summary>
        public List<string> BrandNewVehicles = new List<string>();
        public List<string> RentalShopVehicles = new List<string>();
        public int RentedSlotIndex = -1;
        /// <summary>
        /// Counts finished runs while the current mission is unfinished. It is reset to 0 when a
        /// new mission is assigned and compared with kDailyMissionCancelLimit.
        /// </summary>
        public int DailyMissionTryCount;
        public bool NoAds;
    }

    private const string kStarterVehicleKey = "vhc_SmallDevil_01";
    private const string kUserNameUrl = "http://ranking.example:3000/user/register";

    /// <summary>
    /// Counted tries a mission needs before RequestChangeDailyMission allows a swap.
    /// </summary>
    private const int kDailyMissionCancelLimit = 3;

    /// <summary>
    /// Cached wrapper for the current vehicle, rebuilt by CurrentVehicleData whenever its Key no
    /// longer matches the user's current key.
    /// </summary>
    private GDEVehicleData _currentVehicleData;
    /// <summary>
    /// Key last picked in the garage, owned or not. BuyCurrentVehicle buys this one, and uses the
    /// current key while it is null.
    /// </summary>
    private string _selectedVehicleKey;

    public GDEVehicleData CurrentVehicleData
    {
        get
        {
            if (_user == null || string.IsNullOrEmpty(_user.CurrentVehicleKey))
            {
                return null;
            }

            // Rebuilds only when the key changed, so a switch made by SelectVehicle or
            // BuyCurrentVehicle shows up on the next read.
            if (_currentVehicleData == null || _currentVehicleData.Key != _user.CurrentVehicleKey)
            {
                _currentVehicleData = new GDEVehicleData(_user.CurrentVehicleKey);
            }
            return _currentVehicleData;
        }
    }

    /// <summary>
    /// Returns true with a wrapper only when the key exists and its _gdeSchema field reads Vehicle.
    /// A key from another schema, such as a platform key, gives false and null.
    /// </summary>
    public bool GetVehicleData(string vehicle_key, out GDEVehicleData data)
    {
        data = null;
        Dictionary<string, object> dict;
        string schema;
        if (string.IsNullOrEmpty(vehicle_key) || !GDEDataManager.Get(vehicle_key, out dict)
            || !dict.TryGetString("_gdeSchema", out schema) || schema != "Vehicle")
        {
            return false;
        }

        data = new GDEVehicleData(vehicle_key);
        return true;
    }

    /// <summary>
    /// Clears the caller's list first, then adds every Vehicle key whose brand equals brand_key.
    /// Each key costs a new wrapper to read its brand.
    /// </summary>
    public void GetVehiclesOfBrand(string brand_key, ref List<string> vehicle_keys)
    {
        vehicle_keys.Clear();

        List<string> keys;
        GDEDataManager.GetAllDataKeysBySchema("Vehicle", out keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            if (new GDEVehicleData(keys[i]).brand == brand_key)
            {
                vehicle_keys.Add(keys[i]);
            }
        }
    }

    public bool IsOwnedVehicle(string vehicle_key)
    {
        return _user != null && _user.OwnedVehicles.Contains(vehicle_key);
    }

    // 새로 얻고 아직 차고에서 눌러 보지 않은 차량
    public bool IsBrandNewVehicle(string vehicle_key)
    {
        return _user != null && _user.BrandNewVehicles.Contains(vehicle_key);
    }

    public void RequestMarkVehicleTouched(string vehicle_key)
    {
        // Saves only when the key was in the list, so repeated touches write nothing.
        if (_user.BrandNewVehicles.Remove(vehicle_key))
        {
            SaveData();
        }
    }

    // 차고에서 고른 차량. 가지고 있는 차량이면 현재 차량이 된다.
    public void SelectVehicle(string vehicle_key)
    {
        // The selection is kept even for an unowned vehicle so BuyCurrentVehicle can buy it. The
        // current vehicle only changes, and only saves, when the vehicle is owned and different.
        _selectedVehicleKey = vehicle_key;
        if (IsOwnedVehicle(vehicle_key) && _user.CurrentVehicleKey != vehicle_key)
        {
            _user.CurrentVehicleKey = vehicle_key;
            SaveData();
        }
    }

    public int RentedSlotIndex
    {
        // -1 when there is no user or no slot is rented.
        get { return _user != null ? _user.RentedSlotIndex : -1; }
    }

    public string GetRentalShopVehicleKey(int slot_index)
    {
        // Null for a missing user or an index outside the list, e.g. slot 3 of a three-entry list.
        if (_user == null || slot_index < 0 || slot_index >= _user.RentalShopVehicles.Count)
        {
            return null;
        }
        return _user.RentalShopVehicles[slot_index];
    }

    public string UserName
    {
        get { return _user != null ? _user.UserName : string.Empty; }
    }

    public bool RegisteredUserName
    {
        get { return _user != null && _user.RegisteredUserName; }
    }

    public float GetUserStatus(Common.UserStatusType type)
    {
        // Equipment part plus vehicle part, e.g. equipment giving 2 and a vehicle ability giving
        // 1.5 yields 3.5.
        return GetUserDefaultStatus(type) + GetUserAdditionalStatus(type);
    }

    // 스튜디오에 설치한 장비들이 주는 유저 능력치
    public float GetUserDefaultStatus(Common.UserStatusType type)
    {
        float value = 0.0f;
        if (_user == null)
        {
            return value;
        }

        // Each activated equipment entry is checked on both ability slots, so one item whose two
        // abilities map to the same type adds both values.
        foreach (string seq in ActivatedSingleSEQs)
        {
            GDEStudioEquipmentData data = new GDEStudioEquipmentData(seq);
            if (GameLogicUtility.ConvertToUserStatus(data.ability_1_key) == type)
            {
                value += data.ability_1_value;
            }
            if (GameLogicUtility.ConvertToUserStatus(data.ability_2_key) == type)
            {
                value += data.ability_2_value;
            }
        }
        return value;
    }

    // 현재 차량의 능력이 주는 유저 능력치
    public float GetUserAdditionalStatus(Common.UserStatusType type)
    {
        GDEVehicleData vehicle = CurrentVehicleData;
        // None is filtered first, so it never matches a vehicle ability that maps to None.
        if (type == Common.UserStatusType.None || vehicle == null)
        {
            return 0.0f;
        }

        // Only the vehicle's first ability slot counts.
        return GameLogicUtility.ConvertToUserStatus(vehicle.ability_1_key) == type ? vehicle.ability_1_value : 0.0f;
    }

    public bool IsDoneUserBehaviour(Common.UserBehaviourCheckType type)
    {
        return _user != null && _user.DoneBehaviours.Contains(type);
    }

    public void MarkDoneUserBehaviour(Common.UserBehaviourCheckType type)
    {
        // A behaviour already recorded is neither added again nor saved.
        if (!_user.DoneBehaviours.Contains(type))
        {
            _user.DoneBehaviours.Add(type);
            SaveData();
        }
    }

    //별을 소비해서 차고에서 고른 차량을 구매하고, 현재 차량으로 삼는다.
    public bool BuyCurrentVehicle()
    {
        GDEVehicleData data;
        // Fails without spending when the key isn't a vehicle, the vehicle is already owned or the
        // stars are short, e.g. 120 stars against a price of 150 returns false.
        if (!GetVehicleData(_selectedVehicleKey ?? _user.CurrentVehicleKey, out data)
            || IsOwnedVehicle(data.Key) || _user.Star < data.price)
        {
            return false;
        }

        // The stars are taken, the vehicle is acquired and made current, and all of it is saved
        // once.
        _user.Star -= data.price;
        AcquireVehicle(data.Key);
        _user.CurrentVehicleKey = data.Key;
        SaveData();
        return true;
    }

    public int DailyMissionTryCount
    {
        get { return _user != null ? _user.DailyMissionTryCount : 0; }
    }

    // 완료한 일일 미션의 보상(RewardType 1: 별, 그 외: 좋아요)을 한 번 지급하고 다음 미션을 정한다.
    public bool RequestDailyMissionReward()
    {
        Common.DailyMissionInfo info = _user.DailyMission;
        GDEDailyMissionData data = GetDailyMissionData(info.Category, info.SubCategory);
        // Pays only for a completed mission whose data can be found.
        if (info.Category <= 0 || !info.Complete || data == null)
        {
            return false;
        }

        if (info.RewardType == 1)
        {
            // Reads the column for the mission level, so level 2 with RewardType 1 adds
            // lv2_star_reward. Any level other than 2 or 3 pays the level 1 amount.
            _user.Star += info.Level == 3 ? data.lv3_star_reward : (info.Level == 2 ? data.lv2_star_reward : data.lv1_star_reward);
        }
        else
        {
            _user.Like += info.Level == 3 ? data.lv3_like_reward : (info.Level == 2 ? data.lv2_like_reward : data.lv1_like_reward);
        }
        // Rolling the next mission also resets the try count and saves, which writes out the
        // reward just added.
        AssignDailyMission();
        return true;
    }

    // 세 판을 해도 끝내지 못한 일일 미션은 다른 미션으로 바꿀 수 있다.
    public bool RequestChangeDailyMission()
    {
        Common.DailyMissionInfo info = _user.DailyMission;
        // Needs a live, unfinished mission with at least three counted tries. With two tries it
        // returns false and keeps the mission.
        if (info.Category <= 0 || info.Complete || _user.DailyMissionTryCount < kDailyMissionCancelLimit)
        {
            return false;
        }

        AssignDailyMission();
        return true;
    }

    // 한 판이 끝날 때마다 아직 끝내지 못한 일일 미션의 도전 횟수를 센다.
    private void CountDailyMissionTry()
    {
        // Only unfinished live missions count, so runs after completion don't add tries. Nothing
        // is saved here.
        if (_user.DailyMission.Category > 0 && !_user.DailyMission.Complete)
        {
            _user.DailyMissionTryCount++;
        }
    }

    // 진행 중인 일일 미션. 없으면 하나를 정해 준다.
    public Common.DailyMissionInfo GetDailyMissionInfo()
    {
        // The first read with no mission assigns one, which also saves.
        if (_user.DailyMission.Category <= 0)
        {
            AssignDailyMission();
        }
        return _user.DailyMission;
    }

    /// <summary>
    /// Linear search over all DailyMission entries that returns the first whose category and
    /// sub_category both match, or null.
    /// </summary>
    public GDEDailyMissionData GetDailyMissionData(int category, int sub_category)
    {
        List<string> keys;
        if (!GDEDataManager.GetAllDataKeysBySchema("DailyMission", out keys))
        {
            return null;
        }

        for (int i = 0; i < keys.Count; ++i)
        {
            GDEDailyMissionData data = new GDEDailyMissionData(keys[i]);
            if (data.category == category && data.sub_category == sub_category)
            {
                return data;
            }
        }
        return null;
    }

    // 일일 미션의 진행 수치를 올리고, 목표에 닿으면 완료로 표시한다.
    public void AddDailyMissionCount(int amount)
    {
        Common.DailyMissionInfo info = _user.DailyMission;
        if (amount <= 0 || info.Category <= 0 || info.Complete)
        {
            return;
        }

        GDEDailyMissionData data = GetDailyMissionData(info.Category, info.SubCategory);
        if (data == null)
        {
            return;
        }

        // The goal uses the same level fallback as the reward. E.g. goal 10, count 8 and amount 3
        // give 11 and mark Complete.
        int goal = info.Level == 3 ? data.lv3_count : (info.Level == 2 ? data.lv2_count : data.lv1_count);
        info.CurrentCount += amount;
        info.Complete = info.CurrentCount >= goal;
        // The edited info is stored back on the user record, but not saved here.
        _user.DailyMission = info;

        // Queues an update event carrying the new progress for its listeners.
        EvntGameDailyMissionUpdate e = EventManager.Instance.GetEvent<EvntGameDailyMissionUpdate>();
        e.DailyMission = info;
        EventManager.Instance.QueueEvent(e);
    }

    private void AssignDailyMission()
    {
        List<string> keys;
        if (!GDEDataManager.GetAllDataKeysBySchema("DailyMission", out keys))
        {
            return;
        }
        // The dm_none entry is removed so it is never picked.
        keys.Remove("dm_none");
        GDEDailyMissionData current = GetDailyMissionData(_user.DailyMission.Category, _user.DailyMission.SubCategory);
        // The current mission is left out only while another choice remains, so with a single
        // entry the same mission can be assigned again.
        if (current != null && keys.Count > 1)
        {
            keys.Remove(current.Key);
        }
        if (keys.Count <= 0)
        {
            return;
        }

        // Int Random.Range excludes its upper bound, so the index runs from 0 to Count-1.
        GDEDailyMissionData data = new GDEDailyMissionData(keys[Random.Range(0, keys.Count)]);

        Common.DailyMissionInfo info = new Common.DailyMissionInfo();
        info.Category = data.category;
        info.SubCategory = data.sub_category;
        info.Level = 1;
        // Gives 1 or 2, so stars (1) and likes (2) are equally likely.
        info.RewardType = Random.Range(1, 3);
        _user.DailyMission = info;
        _user.DailyMissionTryCount = 0;
        SaveData();
    }

    // 지난번에 서버 등록이 안 된 유저 이름을 다시 보낸다.
    public void ReregisterUserName()
    {
        // Nothing to resend without a user or name, or once the server has accepted it.
        if (_user == null || string.IsNullOrEmpty(_user.UserName) || _user.RegisteredUserName)
        {
            return;
        }

        // Without a callback, success only sets the registered flag.
        PostUserName(null);
    }

    // 처음 정한 유저 이름을 저장하고(이름 등록은 끝난 행동) 게임 서버에 등록한다.
    public void RegisterInitialUserName(string user_name, System.Action<string> callback)
    {
        _user.UserName = user_name;
        // The name is saved as unregistered before the request, so a failed post leaves it for
        // ReregisterUserName.
        _user.RegisteredUserName = false;
        if (!_user.DoneBehaviours.Contains(Common.UserBehaviourCheckType.RegisterUserName))
        {
            _user.DoneBehaviours.Add(Common.UserBehaviourCheckType.RegisterUserName);
        }
        SaveData();

        PostUserName(callback);
    }

    public void MarkRegisteredUserName()
    {
        _user.RegisteredUserName = true;
        SaveData();
    }

    // 유저 이름을 게임 서버에 보내고, 서버가 받아 주면 등록된 것으로 표시한다.
    private void PostUserName(System.Action<string> callback)
    {
        // Sends the user's UUID and name as form fields.
        Dictionary<string, string> fields = new Dictionary<string, string>();
        fields.Add("userid", _user.UUID);
        fields.Add("name", _user.UserName);

        // MarkRegisteredUserName runs only when Post delivers a response, so a failure leaves the
        // flag false.
        Post(kUserNameUrl, fields, delegate (string text)
        {
            MarkRegisteredUserName();
            if (callback != null)
            {
                callback(text);
            }
        });
    }

    // 업적의 누적 수치를 올리고, 목표(Achievement.count) 대비 진행률을 업적 서비스에 알린다.
    public void ProgressAchievement(string key, int count)
    {
        int current;
        // TryGetValue leaves current at 0 for an unseen key, so the first call stores count
        // itself.
        _user.Achievements.TryGetValue(key, out current);
        current += count;
        _user.Achievements[key] = current;
        SaveData();

        Dictionary<string, object> dict;
        int goal = 0;
        if (GDEDataManager.Get(key, out dict))
        {
            dict.TryGetInt("count", out goal);
        }
        // Capped at 100 percent, e.g. a total of 7 against a count of 20 reports 35. With no count
        // field, or a count of 0, it reports 100.
        global::Achievements.AchievementService.ReportProgress(key, goal > 0 ? Mathf.Min(100.0f, current * 100.0f / goal) : 100.0);
    }

    public void CompleteAchievement(string key)
    {
        // Reports full progress and leaves the stored total untouched.
        global::Achievements.AchievementService.ReportProgress(key, 100.0);
    }

    // 한 번이라도 결제하면 광고가 사라진다.
    public bool NoAds
    {
        get { return _user != null && _user.NoAds; }
    }

    // 결제가 끝난 상품을 지급한다 (category 1: 별, 2: 좋아요).
    public void CompletePurchase(GDEInAppPurchaseData data)
    {
        // Base count plus bonus, e.g. 100 + 20 grants 120 stars for category 1. Any other category
        // grants likes.
        int amount = data.count + data.bonus_count;
        if (data.category == 1)
        {
            _user.Star += amount;
        }
        else
        {
            _user.Like += amount;
        }
        // Any completed purchase sets NoAds, which nothing here clears, and hides the banner at
        // once.
        _user.NoAds = true;
        SaveData();
        HideBannerAd();
    }

    public void ShowBannerAd()
    {
        // Skipped after a purchase. HideBannerAd has no such check.
        if (!NoAds)
        {
            Ads.BannerAd.Show();
        }
    }

    public void HideBannerAd()
    {
        Ads.BannerAd.Hide();
    }
}
