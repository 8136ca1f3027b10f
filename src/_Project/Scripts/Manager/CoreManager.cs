/*
 * Holds the game data and the user record for the whole app. Awake initializes the GDE data store
 * from kGameDataPath. Start runs the boot coroutine, which announces loading, reads the user
 * record from PlayerPrefs, shows the intro to a new user, moves to the Lobby phase and announces
 * the end of loading. The record is stored as JSON. A missing record, or one without a UUID, is
 * replaced by a fresh one with a new GUID and saved at once; it is saved again on request and on
 * quit.
 */
using UnityEngine;
using System;
using System.Collections;
using GameDataEditor;
using Newtonsoft.Json;

/// <summary>
/// 게임 데이터와 유저 데이터를 들고 있는 관리자. 부팅 시 데이터를 읽고 유저 데이터를 복구한다.
/// </summary>
public partial class CoreManager : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs 에 저장되는 유저 데이터
    /// </summary>
    private partial class UserData
    {
        public string UUID;
        public int Star;
        public int Like;
    }

    private const string kGameDataPath = "gde_data";
    private const string kUserDataKey = "user_data";

    /// <summary>
    /// Replace makes deserialization build new collections instead of filling the ones created by
    /// field initializers, such as GameStatistics.
    /// </summary>
    private static readonly JsonSerializerSettings _kUserDataSettings = new JsonSerializerSettings
    {
        ObjectCreationHandling = ObjectCreationHandling.Replace
    };

    private static CoreManager _instance;

    private UserData _user;
    /// <summary>
    /// Stays None until the boot coroutine finishes, so StartGame is ignored while loading.
    /// </summary>
    private Common.GamePhaseType _phase = Common.GamePhaseType.None;

    public static CoreManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // FindObjectOfType finds only active objects; until one exists, the search repeats
                // on every access.
                _instance = FindObjectOfType(typeof(CoreManager)) as CoreManager;
            }
            return _instance;
        }
    }

    public Common.GamePhaseType Phase
    {
        get { return _phase; }
    }

    public string UUID
    {
        get { return _user != null ? _user.UUID : string.Empty; }
    }

    public int CurrentStar
    {
        get { return _user != null ? _user.Star : 0; }
    }

    public int CurrentLike
    {
        get { return _user != null ? _user.Like : 0; }
    }

    void Awake()
    {
        GDEDataManager.Init(kGameDataPath);
    }

    void Start()
    {
        StartCoroutine(InitialLoadingProcess());
    }

    private IEnumerator InitialLoadingProcess()
    {
        SendInitialLoadingEvent(EvntGameInitialLoading.PhaseType.Start);
        // Yields a frame so the queued Start event can be handled before the load begins.
        yield return null;

        bool new_user = LoadData();

        // 처음 온 유저에게는 인트로를 보여 준다.
        GUIIntro intro = FindObjectOfType<GUIIntro>();
        // An existing user, or a scene without GUIIntro, goes straight to the Lobby. The intro
        // object is disabled only after its coroutine ends.
        if (new_user && intro != null)
        {
            yield return StartCoroutine(intro.IntroProcess());
            intro.gameObject.SetActive(false);
        }

        _phase = Common.GamePhaseType.Lobby;

        SendInitialLoadingEvent(EvntGameInitialLoading.PhaseType.End);
    }

    private void SendInitialLoadingEvent(EvntGameInitialLoading.PhaseType phase)
    {
        EvntGameInitialLoading evt = EventManager.Instance.GetEvent<EvntGameInitialLoading>();
        evt.Phase = phase;
        EventManager.Instance.QueueEvent(evt);
    }

    // 새 유저면 true
    private bool LoadData()
    {
        string json = PlayerPrefs.GetString(kUserDataKey, string.Empty);
        if (!string.IsNullOrEmpty(json))
        {
            // A stored JSON null deserializes to null and falls into the new-user branch below.
            _user = JsonConvert.DeserializeObject<UserData>(json, _kUserDataSettings);
        }

        // A record without a UUID counts as new, and any stars and likes in it are discarded.
        if (_user == null || string.IsNullOrEmpty(_user.UUID))
        {
            _user = new UserData();
            _user.UUID = Guid.NewGuid().ToString();
            SaveData();
            return true;
        }
        return false;
    }

    public void SaveData()
    {
        if (_user == null)
        {
            return;
        }
        PlayerPrefs.SetString(kUserDataKey, JsonConvert.SerializeObject(_user, _kUserDataSettings));
        // PlayerPrefs.Save writes to disk now instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }

    void OnApplicationQuit()
    {
        SaveData();
    }
}
