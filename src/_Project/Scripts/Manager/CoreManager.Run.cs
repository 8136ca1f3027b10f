/*
 * Runs one play session from the lobby to the result screen and back. StartGame is accepted only
 * in the Lobby phase with nothing in progress; GameStartProcess then waits for the fade, resets
 * the game, assembles the world around the origin, loads the vehicle, starts the follow camera and
 * switches to InGame. A game-over event marks the run as over and starts RedeemProcess.
 * RedeemProcess pays out stars and likes after the commission and bonus from CalculateRunEarnings,
 * saves, clears the world and waits out any frames the world asks for before announcing the end.
 * ReturnToLobby needs that game-over event to have arrived; it waits for the fade, resets the game
 * and switches back to Lobby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameDataEditor;

/// <summary>
/// 한 판의 흐름: 로비에서 게임 시작, 게임 오버 정산(redeem), 로비 복귀와 인게임 카메라들.
/// </summary>
public partial class CoreManager
{
    private partial class UserData
    {
        /// <summary>
        /// Running totals per statistic type. A key that is missing simply means nothing has been
        /// added for that type yet.
        /// </summary>
        public Dictionary<Common.GameStatisticType, float> GameStatistics = new Dictionary<Common.GameStatisticType, float>();
    }

    private GameObject _gameCameraObject;
    private GameObject _photoCameraObject;
    private LobbyCameraController _lobbyCameraController;
    /// <summary>
    /// Built on the first GetActionFeedbackData call and kept afterwards, keyed by each record's
    /// integer type.
    /// </summary>
    private Dictionary<int, GDEActionFeedbackData> _actionFeedbacks;
    /// <summary>
    /// True from the first step of a start or return coroutine until its Done event. StartGame and
    /// ReturnToLobby refuse to begin while it is set, so the two flows never overlap.
    /// </summary>
    private bool _runProcess;
    /// <summary>
    /// Set by the game-over event and cleared when a new run starts. ReturnToLobby requires it, so
    /// the result screen cannot be left during the slow motion before game over is announced.
    /// </summary>
    private bool _runOver;
    /// <summary>
    /// Frames RedeemProcess must still wait after the sectors are cleared. ProceedRedeemProcess
    /// only ever raises it, and RedeemProcess counts it down to zero.
    /// </summary>
    private int _redeemFrames;

    public GameObject GameCameraObject
    {
        get
        {
            // Unity's overloaded null test also treats a destroyed object as null, so a destroyed
            // camera is searched for again on the next access.
            if (_gameCameraObject == null)
            {
                _gameCameraObject = FindCameraObject("Game Camera");
            }
            return _gameCameraObject;
        }
    }

    public Camera GameCamera
    {
        // The component is looked up on every call rather than cached. The result is null when the
        // camera object is missing or has no Camera.
        get { return GameCameraObject != null ? GameCameraObject.GetComponent<Camera>() : null; }
    }

    public OrthoFollowCamera GameCameraController
    {
        get { return GameCameraObject != null ? GameCameraObject.GetComponent<OrthoFollowCamera>() : null; }
    }

    public GameObject PhotoCameraObject
    {
        get
        {
            if (_photoCameraObject == null)
            {
                _photoCameraObject = FindCameraObject("Photo Camera");
            }
            return _photoCameraObject;
        }
    }

    public LobbyCameraController LobbyCameraController
    {
        get
        {
            // If the Lobby Camera object is missing or lacks the component, the field stays null
            // and the search is repeated on the next access.
            if (_lobbyCameraController == null)
            {
                GameObject obj = FindCameraObject("Lobby Camera");
                if (obj != null)
                {
                    _lobbyCameraController = obj.GetComponent<LobbyCameraController>();
                }
            }
            return _lobbyCameraController;
        }
    }

    // 카메라는 꺼져 있을 수 있으므로 "/Cameras" 아래에서 찾는다.
    private GameObject FindCameraObject(string name)
    {
        // The leading slash limits the search to root objects. The Cameras root itself must be
        // active, since GameObject.Find skips inactive objects.
        GameObject cameras = GameObject.Find("/Cameras");
        if (cameras == null)
        {
            return null;
        }

        // FindChild matches direct children by name, whether or not they are active.
        Transform tr = cameras.transform.FindChild(name);
        return tr != null ? tr.gameObject : null;
    }

    public void AddGameStatistics(Common.GameStatisticType type, float value)
    {
        float current;
        // TryGetValue leaves current at 0 for a new key, so the first add stores the value itself:
        // adding 3 and then 2 gives 5.
        _user.GameStatistics.TryGetValue(type, out current);
        _user.GameStatistics[type] = current + value;
    }

    public GDEActionFeedbackData GetActionFeedbackData(Common.ActionFeedbackType type)
    {
        if (_actionFeedbacks == null)
        {
            _actionFeedbacks = new Dictionary<int, GDEActionFeedbackData>();

            List<string> keys;
            // If the schema yields no keys, the dictionary stays empty but not null. The data is
            // then never read again, and every lookup returns null.
            if (GDEDataManager.GetAllDataKeysBySchema("ActionFeedback", out keys))
            {
                for (int i = 0; i < keys.Count; ++i)
                {
                    GDEActionFeedbackData data = new GDEActionFeedbackData(keys[i]);
                    // Records with a type of 0 or below are skipped. For duplicate types, the
                    // first key in list order wins.
                    if (data.type > 0 && !_actionFeedbacks.ContainsKey(data.type))
                    {
                        _actionFeedbacks.Add(data.type, data);
                    }
                }
            }
        }

        GDEActionFeedbackData found;
        // An unknown type gives null, so callers must check the result.
        _actionFeedbacks.TryGetValue((int)type, out found);
        return found;
    }

    // 한 판이 남기는 별과 좋아요: 별에서는 방송국 수수료를 떼고, 좋아요에는 결과 보너스를 더한다.
    public void CalculateRunEarnings(int star, int like, out int kept_star, out int kept_like)
    {
        GDEPlatformData platform_data = GetCurrentPlatformData();
        float commission = platform_data != null ? platform_data.commission : 0.0f;
        // The user's decrement is subtracted before clamping. A 30 percent commission with a 10
        // point decrement becomes 20. A decrement larger than the commission gives 0 rather than a
        // negative cut.
        commission = Mathf.Clamp(commission - GetUserStatus(Common.UserStatusType.Commission_Decrement), 0.0f, 100.0f);

        // The cut is floored, so the player keeps the remainder. 25 stars at 20 percent lose
        // floor(5.0) = 5 and keep 20; 7 stars at 20 percent lose floor(1.4) = 1 and keep 6.
        kept_star = star - Mathf.FloorToInt(star * commission * 0.01f);
        // The bonus is floored too: 7 likes with a 50 percent bonus gain floor(3.5) = 3, for a
        // total of 10.
        kept_like = like + Mathf.FloorToInt(like * GetUserStatus(Common.UserStatusType.Like_Result_Bonus) * 0.01f);
    }

    //로비에서 게임을 시작한다.
    public void StartGame()
    {
        // Besides the phase, both a running start/return and a running settlement block the start,
        // so repeated presses begin only one run.
        if (_phase != Common.GamePhaseType.Lobby || _runProcess || _redeemProgress)
        {
            return;
        }

        StartCoroutine(GameStartProcess());
    }

    //결과 화면에서 로비로 돌아간다.
    public void ReturnToLobby()
    {
        // 결과 화면은 게임 오버가 알려지고(정산 시작) 나서야 뜬다: 그 전의 슬로 모션 동안은 돌아가지 않는다.
        if (_phase != Common.GamePhaseType.InGame || _runProcess || !GameManager.Instance.GameOver || !_runOver)
        {
            return;
        }

        StartCoroutine(ReturnToLobbyProcess());
    }

    private IEnumerator GameStartProcess()
    {
        _runProcess = true;
        // Cleared here so the new run cannot be left before its own game-over event arrives.
        _runOver = false;
        EventManager.Instance.AddListener<EvntGameOver>(OnEvent);

        SendGameStartProcessEvent(EvntGameStartProcess.PhaseType.Start);
        // The game is reset and the world rebuilt only after the screen has gone dark.
        yield return StartCoroutine(WaitForFadeIn());

        GameManager game = GameManager.Instance;
        game.ResetManager();

        WorldManager world = WorldManager.Instance;
        // Without a WorldManager the run still starts, but no platform settings or sectors are
        // loaded.
        if (world != null)
        {
            world.LoadPlatformSettings();
            yield return StartCoroutine(world.AssembleSectors(Common.Coord.Zero));
        }

        // 차량부터 시작 알림까지는 한 프레임 안에: 차량 선택과 시작 완료가 같은 프레임에 전달된다.
        GameObject vehicle = game.LoadVehicle();
        game.InitiateActionProgress();
        game.CalculateInitialViewerIncrement();

        OrthoFollowCamera camera = GameCameraController;
        // With no vehicle or no follow camera, the camera is not started, but the phase still
        // switches to InGame.
        if (camera != null && vehicle != null)
        {
            camera.StartCamera(vehicle.transform);
        }

        // The phase changes only after everything is loaded, so ReturnToLobby cannot act on a
        // half-built run.
        _phase = Common.GamePhaseType.InGame;
        _runProcess = false;

        SendGameStartProcessEvent(EvntGameStartProcess.PhaseType.Done);
    }

    private IEnumerator ReturnToLobbyProcess()
    {
        _runProcess = true;

        SendReturnToLobbyEvent(EvntGameReturnToLobbyProcess.PhaseType.Start);
        yield return StartCoroutine(WaitForFadeIn());

        // The world's sectors are cleared by RedeemProcess, not here.
        GameManager.Instance.ResetManager();

        _phase = Common.GamePhaseType.Lobby;
        _runProcess = false;

        SendReturnToLobbyEvent(EvntGameReturnToLobbyProcess.PhaseType.Done);
    }

    // 게임 오버 정산: 번 돈을 저장하고, 월드를 풀로 회수한 뒤 끝났음을 알린다.
    private IEnumerator RedeemProcess()
    {
        // StartGame refuses to run while this is set.
        _redeemProgress = true;

        int star;
        int like;
        // Earnings come from the counts at the moment the game-over event is handled, and are
        // added once to the stored totals.
        CalculateRunEarnings(GameManager.Instance.CurrentStarCount, GameManager.Instance.CurrentLikeCount, out star, out like);
        _user.Star += star;
        _user.Like += like;
        CountDailyMissionTry();
        // Saved before the world is cleared, so the payout is already stored while the rest of the
        // settlement runs.
        SaveData();

        if (WorldManager.Instance != null)
        {
            yield return StartCoroutine(WorldManager.Instance.ClearSectors());
        }

        // Waits one frame per pass. ProceedRedeemProcess calls made meanwhile can raise the count
        // again and extend the wait; with 3 pending and no new calls, three frames pass before the
        // end event.
        while (_redeemFrames > 0)
        {
            --_redeemFrames;
            yield return null;
        }

        // The flag drops before the end event is queued, so a listener reacting to that event can
        // already start a new game.
        _redeemProgress = false;
        EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntGameEndRedeemProcess>());
    }

    // 월드가 섹터를 하나 회수할 때마다 알린다: 정산은 그 뒤로 frames 프레임 더 이어진다.
    public void ProceedRedeemProcess(int frames)
    {
        // Takes the larger value instead of adding: calls asking for 5 and then 3 frames leave 5,
        // not 8.
        _redeemFrames = Mathf.Max(_redeemFrames, frames);
    }

    // 페이드 인 이벤트가 전달되고 화면이 다 어두워질 때까지 기다린다.
    private IEnumerator WaitForFadeIn()
    {
        // The first frame lets the queued event reach the UI and start the fade, which a check
        // made at once could miss. With no UIManager, only that one frame passes.
        yield return null;

        while (UIManager.Instance != null && UIManager.Instance.IsFadeInProcess)
        {
            yield return null;
        }
    }

    private void SendGameStartProcessEvent(EvntGameStartProcess.PhaseType phase)
    {
        EvntGameStartProcess e = EventManager.Instance.GetEvent<EvntGameStartProcess>();
        e.Phase = phase;
        EventManager.Instance.QueueEvent(e);
    }

    private void SendReturnToLobbyEvent(EvntGameReturnToLobbyProcess.PhaseType phase)
    {
        EvntGameReturnToLobbyProcess e = EventManager.Instance.GetEvent<EvntGameReturnToLobbyProcess>();
        e.Phase = phase;
        EventManager.Instance.QueueEvent(e);
    }

    private void OnEvent(EvntGameOver e)
    {
        // Setting this before the settlement starts lets ReturnToLobby proceed as soon as the
        // event is handled, even while the settlement is still running.
        _runOver = true;
        StartCoroutine(RedeemProcess());
    }
}
