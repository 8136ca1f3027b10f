/*
 * Keeps the user's records of platforms and regions, looks up their game data, and settles each
 * finished run. Game data from GDEDataManager is loaded into dictionaries keyed by data key on
 * first use and then cached. The user's saved records in UserData are changed here and saved with
 * SaveData after each change. On game over, RecordPlatformRun adds the run to the current
 * platform's totals, grants any newly reached progress rewards through GrantReward, then reports
 * the best viewer count through Post, which runs the HTTP request on a worker task and polls it
 * from a coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using GameDataEditor;

/// <summary>
/// 방송국(플랫폼): 현재 방송국의 데이터와 시청자 규칙, 게임 오버 정산 상태, 게임 서버 요청.
/// </summary>
public partial class CoreManager
{
    private partial class UserData
    {
        /// <summary>
        /// The default current platform is the one platform unlocked in Platforms below, so a new
        /// user starts on an unlocked platform.
        /// </summary>
        public string CurrentPlatformKey = "plf_desert_local_tv";

        // 새 유저는 사막 지역의 첫 방송국만 열려 있다.
        public Dictionary<string, Common.PlatformInfo> Platforms = new Dictionary<string, Common.PlatformInfo>
        {
            { "plf_desert_local_tv", new Common.PlatformInfo(true) }
        };

        /// <summary>
        /// A new user has only this region unlocked; other regions get a record when
        /// UpdateRegionInfo or a region unlock stores one.
        /// </summary>
        public Dictionary<string, Common.RegionInfo> Regions = new Dictionary<string, Common.RegionInfo>
        {
            { "rgn_desert_01", new Common.RegionInfo { Unlocked = true } }
        };
    }

    private const string kRankingReportUrl = "http://ranking.example:3000/ranking/report";

    /// <summary>
    /// One client shared by every instance and every request, used by PostAsync.
    /// </summary>
    private static readonly HttpClient _httpClient = new HttpClient();

    /// <summary>
    /// Cache for GetCurrentPlatformData, rebuilt whenever the user's current key differs from its
    /// Key.
    /// </summary>
    private GDEPlatformData _currentPlatformData;
    private bool _redeemProgress;
    /// <summary>
    /// Both are filled on first use by LoadAllData and kept afterwards, so keys added to
    /// GDEDataManager later are not seen.
    /// </summary>
    private Dictionary<string, GDEPlatformData> _platformDatas;
    private Dictionary<string, GDERegionData> _regionDatas;

    public bool IsRedeemProgress
    {
        get { return _redeemProgress; }
    }

    public GDEPlatformData GetCurrentPlatformData()
    {
        if (_user == null || string.IsNullOrEmpty(_user.CurrentPlatformKey))
        {
            return null;
        }

        // A new object is built only when the cache is empty or stale, for example after
        // OnEvent(EvntLobbyPlatformActivate) changes the key.
        if (_currentPlatformData == null || _currentPlatformData.Key != _user.CurrentPlatformKey)
        {
            _currentPlatformData = new GDEPlatformData(_user.CurrentPlatformKey);
        }
        return _currentPlatformData;
    }

    public int CalculatePlatformMaxViewerCount()
    {
        GDEPlatformData data = GetCurrentPlatformData();
        int max_viewer = data != null ? data.max_viewer : 0;
        // The platform's base maximum plus the Viewer_Max_Count status rounded to an int:
        // max_viewer 500 and a status of 49.6 give 500 + 50 = 550. With no platform data, only the
        // status counts.
        return max_viewer + Mathf.RoundToInt(GetUserStatus(Common.UserStatusType.Viewer_Max_Count));
    }

    // 10초마다 늘어나는 초당 시청자 증가량
    public float CalculatePlatformViewerIncrement()
    {
        GDEPlatformData data = GetCurrentPlatformData();
        float increment = data != null ? data.viewer_increment : 0.0f;
        // The platform's base increment plus the Viewer_Base_Increment status, with no rounding.
        return increment + GetUserStatus(Common.UserStatusType.Viewer_Base_Increment);
    }

    // 액션 카테고리의 우대 조건 단계(0~3): 방송국이 카테고리마다 정한 단계에서 유저의 AP_Condition_Increment 능력치만큼 오른다.
    public int GetActionCategoryCondition(string platform_key, Common.ActionCategory category)
    {
        GDEPlatformData data = GetPlatformData(platform_key);
        int condition = 0;
        if (data != null)
        {
            switch (category)
            {
                case Common.ActionCategory.Attention:
                    condition = data.condition_attention;
                    break;
                case Common.ActionCategory.Devastator:
                    condition = data.condition_devastator;
                    break;
                case Common.ActionCategory.Criminal:
                    condition = data.condition_criminal;
                    break;
            }
        }
        // Categories other than the three listed start at 0. Example: condition_criminal 2 and an
        // AP_Condition_Increment of 1.6 give 2 + 2 = 4, which is clamped to 3. A negative sum is
        // clamped to 0.
        return Mathf.Clamp(condition + Mathf.RoundToInt(GetUserStatus(Common.UserStatusType.AP_Condition_Increment)), 0, 3);
    }

    public string CurrentPlatformKey
    {
        get { return _user != null ? _user.CurrentPlatformKey : string.Empty; }
    }

    public string CurrentRegionKey
    {
        // Derived on each read by scanning every region, not stored.
        get { return GetRegionKey(CurrentPlatformKey); }
    }

    public GDEPlatformData GetPlatformData(string platform_key)
    {
        if (_platformDatas == null)
        {
            _platformDatas = LoadAllData("Platform", key => new GDEPlatformData(key));
        }

        GDEPlatformData data;
        // A null key is replaced with an empty string because a Dictionary lookup throws on a null
        // key. An unknown key returns null.
        _platformDatas.TryGetValue(platform_key ?? string.Empty, out data);
        return data;
    }

    public GDERegionData GetRegionData(string region_key)
    {
        GDERegionData data;
        RegionDatas.TryGetValue(region_key ?? string.Empty, out data);
        return data;
    }

    private Dictionary<string, GDERegionData> RegionDatas
    {
        get
        {
            if (_regionDatas == null)
            {
                _regionDatas = LoadAllData("Region", key => new GDERegionData(key));
            }
            return _regionDatas;
        }
    }

    public GDEStudioEquipmentData GetSEQData(string seq_key)
    {
        Dictionary<string, object> dict;
        string schema;
        // Returns null unless the key exists and its record's _gdeSchema is StudioEquipment, so
        // keys of other schemas never become studio equipment objects.
        if (string.IsNullOrEmpty(seq_key) || !GDEDataManager.Get(seq_key, out dict)
            || !dict.TryGetString("_gdeSchema", out schema) || schema != "StudioEquipment")
        {
            return null;
        }
        return new GDEStudioEquipmentData(seq_key);
    }

    // 방송국이 속한 지역
    public string GetRegionKey(string platform_key)
    {
        foreach (GDERegionData data in RegionDatas.Values)
        {
            // Each region lists up to five platforms. The first region the enumeration reaches
            // that contains the key wins, and a null or empty key never matches.
            if (!string.IsNullOrEmpty(platform_key) && Array.IndexOf(GetRegionPlatforms(data), platform_key) >= 0)
            {
                return data.Key;
            }
        }
        return string.Empty;
    }

    // 유저의 방송국 기록. 열지 않은 방송국은 잠긴 빈 기록이다.
    public bool GetPlatformInfo(string platform_key, out Common.PlatformInfo info)
    {
        // The result says only whether game data knows the platform. When the user has no record,
        // TryGetValue overwrites info with the type's default value and the method still returns
        // true.
        info = new Common.PlatformInfo(false);
        if (GetPlatformData(platform_key) == null)
        {
            return false;
        }

        _user.Platforms.TryGetValue(platform_key, out info);
        return true;
    }

    public bool GetCurrentPlatformInfo(out Common.PlatformInfo info)
    {
        return GetPlatformInfo(CurrentPlatformKey, out info);
    }

    public bool GetRegionInfo(string region_key, out Common.RegionInfo info)
    {
        info = new Common.RegionInfo();
        if (GetRegionData(region_key) == null)
        {
            return false;
        }

        // Same pattern as GetPlatformInfo: true for any known region, with default info when the
        // user has no record.
        _user.Regions.TryGetValue(region_key, out info);
        return true;
    }

    // 지역 해금 조건의 달성 상태를 저장한다.
    public void UpdateRegionInfo(string region_key, Common.RegionInfo info)
    {
        if (GetRegionData(region_key) == null)
        {
            return;
        }

        // Replaces the whole stored record, then saves. Unknown region keys are ignored.
        _user.Regions[region_key] = info;
        SaveData();
    }

    /// <summary>
    /// True when any unlocked platform still has its BrandNew flag, which UnlockPlatform sets and
    /// RequestMarkPlatformTouched clears.
    /// </summary>
    public bool IsExistBrandNewPlatform()
    {
        if (_user == null)
        {
            return false;
        }

        foreach (Common.PlatformInfo info in _user.Platforms.Values)
        {
            if (info.Unlocked && info.BrandNew)
            {
                return true;
            }
        }
        return false;
    }

    public void RequestMarkPlatformTouched(string platform_key)
    {
        Common.PlatformInfo info;
        // Saves only when the flag actually changes. Platforms without a user record are ignored.
        if (!_user.Platforms.TryGetValue(platform_key, out info) || !info.BrandNew)
        {
            return;
        }

        info.BrandNew = false;
        _user.Platforms[platform_key] = info;
        SaveData();
    }

    void OnEnable()
    {
        EventManager.Instance.AddListener<EvntLobbyPlatformActivate>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyRegionActivationRequest>(OnEvent);
        // RecordPlatformRun runs on each EvntGameOver, so every finished run is settled against
        // the platform that is current at that moment.
        EventManager.Instance.AddListener<EvntGameOver>(RecordPlatformRun);
    }

    private static Dictionary<string, T> LoadAllData<T>(string schema, Func<string, T> create)
    {
        Dictionary<string, T> datas = new Dictionary<string, T>();
        List<string> keys;
        GDEDataManager.GetAllDataKeysBySchema(schema, out keys);
        foreach (string key in keys)
        {
            // Each key from GetAllDataKeysBySchema gets one object built by create.
            datas[key] = create(key);
        }
        return datas;
    }

    private static string[] GetRegionPlatforms(GDERegionData data)
    {
        // platform_id_1 is the platform that a region unlock moves the user to.
        return new[] { data.platform_id_1, data.platform_id_2, data.platform_id_3, data.platform_id_4, data.platform_id_5 };
    }

    private static bool IsRegionConditionMet(int condition, int goal, string data_key)
    {
        // A condition of 0 or less means no requirement. Otherwise GameLogicUtility counts
        // progress, and a goal of 3, for example, is met at a count of 3 or more.
        return condition <= 0 || GameLogicUtility.CalculateRegionUnlockConditionCount(condition, goal, data_key) >= goal;
    }

    private void UnlockPlatform(string platform_key)
    {
        Common.PlatformInfo info;
        // Skips unknown platforms and platforms that are already unlocked, so BrandNew is not set
        // a second time.
        if (!GetPlatformInfo(platform_key, out info) || info.Unlocked)
        {
            return;
        }

        info.Unlocked = true;
        info.BrandNew = true;
        // Does not save. RecordPlatformRun and the region unlock handler call SaveData after their
        // rewards.
        _user.Platforms[platform_key] = info;
    }

    // 보상 카테고리: 1 차량, 2 방송국, 3 좋아요, 4 별, 5 스튜디오 장비
    private void GrantReward(int category, int amount, string data_key)
    {
        GDEVehicleData vehicle;
        switch (category)
        {
            // Categories 1, 2 and 5 use data_key, while 3 and 4 add amount; any other number
            // grants nothing. A vehicle is added, and its acquisition event queued, only when its
            // data exists and the user doesn't own it yet.
            case 1:
                if (GetVehicleData(data_key, out vehicle) && !IsOwnedVehicle(data_key))
                {
                    _user.OwnedVehicles.Add(data_key);
                    _user.BrandNewVehicles.Add(data_key);

                    EvntLobbyAcquiredVehicle e = EventManager.Instance.GetEvent<EvntLobbyAcquiredVehicle>();
                    e.BrandKey = vehicle.brand;
                    e.VehicleKey = data_key;
                    EventManager.Instance.QueueEvent(e);
                }
                break;
            case 2:
                UnlockPlatform(data_key);
                break;
            case 3:
                _user.Like += amount;
                break;
            case 4:
                _user.Star += amount;
                break;
            case 5:
                AcquireSEQ(data_key);
                break;
        }
    }

    private bool AchieveProgressReward(bool achieved, int total_viewer, int threshold, int category, int amount, string data_key)
    {
        // Each reward is granted at most once. A reward already achieved, a threshold of 0 or
        // less, or a total below the threshold all return the flag unchanged. Example: threshold
        // 1000, total 1200 and not yet achieved grants the reward and returns true.
        if (achieved || threshold <= 0 || total_viewer < threshold)
        {
            return achieved;
        }

        GrantReward(category, amount, data_key);
        return true;
    }

    // 한 판이 끝나면 현재 방송국의 누적 기록과 진행도 보상을 갱신하고, 시청자 기록을 랭킹 서버에 알린다.
    private void RecordPlatformRun(EvntGameOver e)
    {
        string key = CurrentPlatformKey;
        GDEPlatformData data = GetPlatformData(key);
        Common.PlatformInfo info;
        // Skips settlement when game data doesn't know the current platform.
        if (!GetPlatformInfo(key, out info))
        {
            return;
        }

        // The totals add this run's viewers, stars and likes, while ViewerRecord keeps only the
        // best single run.
        info.TotalViewer += e.ViewerCount;
        info.TotalStarCount += GameManager.Instance.CurrentStarCount;
        info.TotalLikeCount += GameManager.Instance.CurrentLikeCount;
        info.ViewerRecord = Mathf.Max(info.ViewerRecord, e.ViewerCount);

        // All six rewards are checked against the new cumulative total, so one long run can grant
        // several rewards at once.
        int total = info.TotalViewer;
        info.AchieveReward1 = AchieveProgressReward(info.AchieveReward1, total, data.reward_1_threshold, data.reward_1_category, data.reward_1_int, data.reward_1_string);
        info.AchieveReward2 = AchieveProgressReward(info.AchieveReward2, total, data.reward_2_threshold, data.reward_2_category, data.reward_2_int, data.reward_2_string);
        info.AchieveReward3 = AchieveProgressReward(info.AchieveReward3, total, data.reward_3_threshold, data.reward_3_category, data.reward_3_int, data.reward_3_string);
        info.AchieveReward4 = AchieveProgressReward(info.AchieveReward4, total, data.reward_4_threshold, data.reward_4_category, data.reward_4_int, data.reward_4_string);
        info.AchieveReward5 = AchieveProgressReward(info.AchieveReward5, total, data.reward_5_threshold, data.reward_5_category, data.reward_5_int, data.reward_5_string);
        info.AchieveReward6 = AchieveProgressReward(info.AchieveReward6, total, data.reward_6_threshold, data.reward_6_category, data.reward_6_int, data.reward_6_string);

        // The record is stored and saved before the report is sent, so a failed request does not
        // lose the run.
        _user.Platforms[key] = info;
        SaveData();

        Dictionary<string, string> form = new Dictionary<string, string>();
        form.Add("leaderboard", data.lb_name);
        form.Add("userid", UUID);
        // The score is the platform's best record, not this run's count, and it goes to the
        // leaderboard named by the platform data.
        form.Add("score", ((int)info.ViewerRecord).ToString());
        // No callback is given, so the reply is dropped and failures are only logged by
        // PostProcess.
        Post(kRankingReportUrl, form, null);
    }

    // 선택 창에서 고른 방송국을 현재 방송국으로 정한다.
    private void OnEvent(EvntLobbyPlatformActivate e)
    {
        Common.PlatformInfo info;
        // Only a platform known to game data and unlocked by the user can become current.
        if (!GetPlatformInfo(e.PlatformKey, out info) || !info.Unlocked)
        {
            return;
        }

        _user.CurrentPlatformKey = e.PlatformKey;
        SaveData();
    }

    // 해금 조건을 모두 채운 지역을 열고, 보상을 주고, 그 지역의 첫 방송국으로 옮긴다.
    private void OnEvent(EvntLobbyRegionActivationRequest e)
    {
        GDERegionData data = GetRegionData(e.RegionKey);
        Common.RegionInfo info;
        // Requires a known region that is still locked. data is then non-null, because
        // GetRegionInfo already checked it.
        if (!GetRegionInfo(e.RegionKey, out info) || info.Unlocked)
        {
            return;
        }

        // All three conditions must pass. A slot whose condition is 0 or less passes
        // automatically.
        if (!IsRegionConditionMet(data.unlock_condition1, data.unlock_condition1_int_1, data.unlock_condition1_string_1)
            || !IsRegionConditionMet(data.unlock_condition2, data.unlock_condition2_int_1, data.unlock_condition2_string_1)
            || !IsRegionConditionMet(data.unlock_condition3, data.unlock_condition3_int_1, data.unlock_condition3_string_1))
        {
            return;
        }

        info.Unlocked = true;
        info.AchieveCondition1 = true;
        info.AchieveCondition2 = true;
        info.AchieveCondition3 = true;
        _user.Regions[e.RegionKey] = info;

        // The region's first platform is unlocked and made current before the rewards, so a
        // platform reward for the same key finds it already unlocked.
        UnlockPlatform(data.platform_id_1);
        _user.CurrentPlatformKey = data.platform_id_1;

        // Three rewards come from the region data, and one SaveData then covers the region, the
        // platform and the rewards.
        GrantReward(data.reward_1_category, data.reward_1_int, data.reward_1_string);
        GrantReward(data.reward_2_category, data.reward_2_int, data.reward_2_string);
        GrantReward(data.reward_3_category, data.reward_3_int, data.reward_3_string);
        SaveData();

        // The result is queued only after saving, so listeners see the stored state.
        EvntLobbyRegionActivationResult result = EventManager.Instance.GetEvent<EvntLobbyRegionActivationResult>();
        result.RegionKey = e.RegionKey;
        EventManager.Instance.QueueEvent(result);
    }

    // 게임 서버에 폼을 보내고, 받은 답을 callback 에 넘긴다. url 의 호스트 대신 GAME_SERVER_URL 설정의 서버로 보낸다.
    public void Post(string url, Dictionary<string, string> fields, Action<string> callback)
    {
        string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        // Without the environment variable nothing is sent and the callback is never called.
        if (string.IsNullOrEmpty(server))
        {
            Debug.LogWarningFormat("Post {0}: GAME_SERVER_URL is not set, nothing sent", url);
            return;
        }

        // Only the path and query of url are kept, appended to the server value after its trailing
        // slashes are trimmed. url must be absolute, because the Uri constructor throws on a
        // relative string.
        string target = server.TrimEnd('/') + new Uri(url).PathAndQuery;
        // The fields are copied, so later changes by the caller don't affect the request.
        StartCoroutine(PostProcess(target, new Dictionary<string, string>(fields), callback));
    }

    private IEnumerator PostProcess(string url, Dictionary<string, string> fields, Action<string> callback)
    {
        // The request runs on a thread pool task while the coroutine polls it once per frame, so
        // the callback runs on Unity's main thread.
        Task<string> task = Task.Run(() => PostAsync(url, fields));
        while (!task.IsCompleted)
        {
            yield return null;
        }

        // A faulted or canceled task, including one from a non-success status code, logs a warning
        // and skips the callback.
        if (task.Status != TaskStatus.RanToCompletion)
        {
            Debug.LogWarningFormat("Post {0} failed: {1}", url, task.Exception != null ? task.Exception.GetBaseException().Message : "canceled");
            yield break;
        }

        if (callback != null)
        {
            callback(task.Result);
        }
    }

    private static async Task<string> PostAsync(string url, Dictionary<string, string> fields)
    {
        using (HttpResponseMessage response = await _httpClient.PostAsync(url, new FormUrlEncodedContent(fields)))
        {
            // Throws on a non-success status, which faults the task and leads to the warning in
            // PostProcess.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
    }
}
