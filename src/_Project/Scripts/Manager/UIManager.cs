using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

using GameDataEditor;

using I2.Loc;
using Vectrosity;

public partial class UIManager : MonoBehaviour
{
	//Unity API

	private void Awake()
	{
		_ingameGUI = new Dictionary<Common.InGameGUIType, Common.InGameGUIInfo>();
		_floatingHealthBars = new Dictionary<int, GameObject>();

		// A leading slash limits the search to root objects in the scene.
		GameObject cobj_canvas = GameObject.Find("/Canvas");
		if (cobj_canvas != null)
			_trCanvas = cobj_canvas.transform;

		GameObject cobj_canvas_3d = GameObject.Find("/Canvas 3D");
		if (cobj_canvas_3d != null)
			_trCanvas3D = cobj_canvas_3d.transform;

		Transform tr_loading_screen = _trCanvas.FindChild("Loading Screen");
		if (tr_loading_screen != null)
		{
			_loadingScreen = tr_loading_screen.gameObject;
		}

		GameObject cobj_basecamp = GameObject.Find("/BaseCamp");
		if (cobj_basecamp != null)
		{
			_ctrlBasecamp = cobj_basecamp.GetComponent<BaseCampController>();
		}

		Transform tr_tutorial = _trCanvas.FindChild("Tutorial");
		if (tr_tutorial != null)
		{
			_ctrlTutorial = tr_tutorial.GetComponent<GUITutorial>();
		}

		InitializeInput();
		InitializeActionProgress();
		InitializeBlackScreen();
		InitializeFloatingMarks();
		InitializeDamagedOutline();

		// This listener is added in Awake, so it exists before any Start runs. The other listeners
		// wait for Start.
		EventManager.Instance.AddListener<EvntGameInitialLoading>(OnEvent);
	}

	// Use this for initialization
	void Start()
	{
		InitializeModalPanel();
		InitializeLobbyGUI();
		InitializeInGameGUI();
		_fadeInProcess = false;

		//Events
		EventManager.Instance.AddListener<EvntGameGetMapItem>				(OnEvent);
		EventManager.Instance.AddListener<EvntGameObtainMoney>				(OnEvent);
		EventManager.Instance.AddListener<EvntGameOver>						(OnEvent);
		EventManager.Instance.AddListener<EvntGameReturnToLobbyProcess>		(OnEvent);
		EventManager.Instance.AddListener<EvntGameStartProcess>				(OnEvent);
		EventManager.Instance.AddListener<EvntGameUpdateViewerIncrement>	(OnEvent);
		EventManager.Instance.AddListener<EvntLobbyAcquiredVehicle>			(OnEvent);
		EventManager.Instance.AddListener<EvntPlayerInvincible>				(OnEvent);
		EventManager.Instance.AddListener<EvntPlayerUpdateHealth>			(OnEvent);
		EventManager.Instance.AddListener<EvntPlayerUpdateSkillCount>		(OnEvent);
		EventManager.Instance.AddListener<EvntVehicleReversing>				(OnEvent);
	}

	// Update is called once per frame
	void Update()
	{
		Common.GamePhaseType phase_type = CoreManager.Instance.Phase;

		//안드로이드 백 버튼 처리
		//완전 종료와 다이얼로그 닫기에만 사용하자
		if (Input.GetKeyDown(KeyCode.Escape) && phase_type.Equals(Common.GamePhaseType.Lobby))
		{
			bool enable_exit_process = false;

			//다이얼로그 창이 열려있는 경우 닫기만 한다.
			if (IsOpendDialogue())
			{
				//닫기
				CloseDialogue();
				return;
			}

			//설정 창이 열려 있는 경우
			if (_ctrlLobbyOption != null && _ctrlLobbyOption.IsOpenPanel())
			{
				_ctrlLobbyOption.HidePanelAutomatically();
				return;
			}

			//상태 창이 열려 있는 경우
			if (_ctrlLobbyStatus != null && _ctrlLobbyStatus.IsOpenPanel())
			{
				_ctrlLobbyStatus.HidePanel();
				return;
			}

			//일일 미션 창이 열려 있는 경우
			if (_ctrlLobbyDailyMission != null && _ctrlLobbyDailyMission.IsOpenPanel())
			{
				_ctrlLobbyDailyMission.HidePanel();
				return;
			}

			//상점 창이 열려 있는 경우
			if (_ctrlLobbyShop != null && _ctrlLobbyShop.IsOpenPanel())
			{
				_ctrlLobbyShop.HidePanel();
				return;
			}

			//방송국 창이 열려 있는 경우
			if (_ctrlLobbyPlatform != null && _ctrlLobbyPlatform.IsOpenPanel())
			{
				_ctrlLobbyPlatform.HidePanelAutomatically();
				return;
			}

			//모든 상황이 아닌 경우 대기 중
			enable_exit_process = true;

			//종료 프로세스가 가능한 경우에만 처리한다.
			if (enable_exit_process)
			{
				//게임을 종료하면 경고 창 띄우기
				string warning_message = ScriptLocalization.Get("Common/game_exit_message");

				//YES
				UnityAction yes_action = delegate ()
				{
					//데이터를 먼저 저장하고 게임을 종료한다.
					CoreManager.Instance.SaveData();
					Application.Quit();
				};

				//NO
				UnityAction no_action = delegate ()
				{
					//아무것도 하지 않는다.
				};

				//모달 창 열기
				UIManager.Instance.ShowModalPanel(warning_message, yes_action, no_action);
			}
		}
	}











	//Public API

	//튜토리얼 진행
	public void ProgressDelivery()
	{
		CoreManager.Instance.ProgressDelivery();
	}

	//튜토리얼 보여주기
	public void ShowTutorial(Common.UserBehaviourCheckType tutorial_type,
							bool use_pause, float delay_time)
	{
		if (_ctrlTutorial != null)
		{
			_ctrlTutorial.ShowTutorial(tutorial_type, use_pause, delay_time);
		}
	}

	//일시 정지
	public void PauseGame()
	{
		//일시 정지 버튼은 진행 중인 게임 화면에만 있다.
		if (CoreManager.Instance.Phase != Common.GamePhaseType.InGame || GameManager.Instance.GameOver)
		{
			return;
		}

		if (_pauseScreen != null)
		{
			_pauseScreen.SetActive(true);
		}

		//배너 광고를 생성한다.
		CoreManager.Instance.ShowBannerAd();

		//Event(Game Pause)
		EvntGamePause cevent = EventManager.Instance.GetEvent<EvntGamePause>();
		// If no event object is available, the pause screen and banner still change but no pause
		// event is sent.
		if (cevent != null)
		{
			EventManager.Instance.QueueEvent(cevent);
		}
	}

	//이어 하기
	public void ResumeGame()
	{
		//배너 광고를 제거한다.
		CoreManager.Instance.HideBannerAd();

		if (_pauseScreen != null)
		{
			_pauseScreen.SetActive(false);
		}

		//Event(Game Resume)
		EvntGameResume cevent = EventManager.Instance.GetEvent<EvntGameResume>();
		if (cevent != null)
		{
			EventManager.Instance.QueueEvent(cevent);
		}
	}

	//별을 소비해서 현재 차량을 구매한다.
	public void BuyVehicleByStar()
	{
		bool bought = CoreManager.Instance.BuyCurrentVehicle();

		if (!bought)
		{
			string warning_message_id = "Lobby/modal_not_enough_star";
			// The localized text stores line breaks as a literal backslash-n, which is turned into
			// a real newline here.
			string warning_message = ScriptLocalization.Get(warning_message_id).Replace("\\n", "\n");

			//Yes에 대한 입장
			UnityAction yes_action = delegate ()
			{
				//상점 창을 띄운다.
				ShowShopPanel();
			};

			//No 액션
			UnityAction no_action = delegate ()
			{
				//아무 것도 하지 않음
			};

			//모달 창 열기
			ShowModalPanel(warning_message, yes_action, no_action);
		}
	}

	//How To Play를 보여 준다.
	public void ShowPlatformPanel()
	{
		if (_ctrlLobbyPlatform != null)
		{
			_ctrlLobbyPlatform.ShowPanel();
		}
	}

	//화폐 교환소 화면을 보여 준다.
	public void ShowShopPanel()
	{
		if (_ctrlLobbyShop != null)
		{
			_ctrlLobbyShop.ShowPanel(1);
		}
	}

	//설정을 보여 준다.
	public void ShowOptionPanel()
	{
		if (_ctrlLobbyOption != null)
		{
			_ctrlLobbyOption.ShowPanel();
		}
	}

	//차고지 메뉴는 2가지 상황에서 접근할 수 있습니다.
	//1) 방송국 메뉴를 통해 접근할 수 있다.
	//2) 각 메뉴의 상단에서 항상 접근할 수 있어야 한다.
	public void MoveToGarage()
	{
		//이미 메뉴 이동 프로세스를 실행 중인 경우 요청을 무시한다.
		if (_onMenuMove)
		{
			return;
		}

		//현재 선택된 메뉴가 존재하지 않는 경우
		//일단은 요청을 무시한다.
		if (_currentLobbyMenu == null)
		{
			return;
		}

		Common.LobbyMenuType cur_menu_type = _currentLobbyMenu.GetMenuType();

		//배달 업체에서 받지 않은 보상이 남아 있으면 경고 메시지를 보여 준다.
		switch (cur_menu_type)
		{
		case Common.LobbyMenuType.Delivery:
			bool is_picked_reward = CoreManager.Instance.IsPickedDeliveryReward();
			int reward_remain_count = CoreManager.Instance.CalculateDeliveryRewardRemainCount();

			// A warning is shown only when a reward has been picked and some rewards still remain.
			// Otherwise the move starts at once.
			if (is_picked_reward && reward_remain_count > 0)
			{
				//경고 메시지를 보여 준다.
				string message_id = "Lobby/delivery_exit_warning_remain_reward";
				string message = ScriptLocalization.Get(message_id).Replace("\\n", "\n");

				//Yes 액션
				UnityAction yes_action = delegate ()
				{

					StartCoroutine(MoveToGarageProcess());
				};

				//No 액션
				UnityAction no_action = delegate ()
				{
					//아무동작도 하지 않음
				};

				//모달 창 열기
				ShowModalPanel(message, yes_action, no_action);
			}
			else
			{
				StartCoroutine(MoveToGarageProcess());
			}
			break;

		default:
			StartCoroutine(MoveToGarageProcess());
			break;
		}
	}

	//방송국으로 이동한다.
	public void MoveToBroadcasting()
	{
		//이미 메뉴 이동 프로세스를 실행 중인 경우 요청을 무시한다.
		if (_onMenuMove)
		{
			return;
		}

		StartCoroutine(MoveToBroadcastingProcess());
	}

	//배달업체로 이동한다.
	public void MoveToDelivery()
	{
		//이미 메뉴 이동 프로세스를 실행 중인 경우 요청을 무시한다.
		if (_onMenuMove)
		{
			return;
		}

		StartCoroutine(MoveToDeliveryProcess());
	}

	//차량 상점으로 이동한다.
	public void MoveToVehicleShop()
	{
		//이미 메뉴 이동 프로세스를 실행 중인 경우 요청을 무시한다.
		if (_onMenuMove)
		{
			return;
		}

		StartCoroutine(MoveToVehicleShopProcess());
	}

	//게임 중 UI를 하나 등록한다.
	public void RegisterIngameGUI(Common.InGameGUIType gui_type, Common.InGameGUIInfo info)
	{
		//조기 리턴
		if (_ingameGUI == null)
		{
			return;
		}

		// The first registration for a type wins, and later ones are ignored. Registrations made
		// before Awake creates the dictionary are dropped.
		if (_ingameGUI.ContainsKey(gui_type))
		{
			//이미 존재하는 UI인 경우 패스
			return;
		}

		//해당 UI를 추가한다.
		_ingameGUI.Add(gui_type, info);
	}

	//인게임 UI 를 보여 준다.
	void ShowInGameGUI(Common.InGameGUIType gui_type)
	{
		Common.InGameGUIInfo cinfo = new Common.InGameGUIInfo();

		// An unregistered type does nothing.
		if (!_ingameGUI.TryGetValue(gui_type, out cinfo))
		{
			return;
		}

		//UI 보이기
		if (cinfo.Gui != null)
		{
			cinfo.Gui.SetActive(true);
		}

		//관리자 명령
		if (cinfo.Controller != null)
		{
			cinfo.Controller.Enter();
		}
	}

	//인게임 UI 를 전부 숨긴다.
	public void HideAllInGameGUI()
	{
		//조기 리턴
		if (_ingameGUI == null)
		{
			return;
		}

		//게임 UI를 전부 숨긴다.
		var enumer = _ingameGUI.GetEnumerator();
		while (enumer.MoveNext())
		{
			var val = enumer.Current;

			//UI 숨기기
			if (val.Value.Gui != null)
			{
				val.Value.Gui.SetActive(false);
			}
		}
	}

	//인게임 UI를 전부 보여 줌
	public void ShowAllInGameGUI()
	{
		//조기 리턴
		if (_ingameGUI == null)
		{
			return;
		}

		var enumer = _ingameGUI.GetEnumerator();
		while (enumer.MoveNext())
		{
			var val = enumer.Current;

			//UI 보이기
			if (val.Value.Gui != null)
			{
				val.Value.Gui.SetActive(true);
			}
		}
	}

	//게임 시작 시에 어떤 동작을 수행해야 할 인게임 UI 들에 대한 처리루틴
	private void DispatchOnStartGameEvent()
	{
		//조기 리턴
		if (_ingameGUI == null)
		{
			return;
		}

		//등록된 게임 UI에 게임 시작을 알린다.
		var enumer = _ingameGUI.GetEnumerator();
		while (enumer.MoveNext())
		{
			var val = enumer.Current;

			//UI 보이기
			if (val.Value.Gui != null)
			{
				// The GUI is activated before OnStartGame, so each controller starts with its
				// object active.
				val.Value.Gui.SetActive(true);
			}

			//게임 시작 이벤트 보내주기
			if (val.Value.Controller != null)
			{
				val.Value.Controller.OnStartGame();
			}
		}
	}

	//게임 종료 시에 어떤 동작을 수행해야 할 인게임 UI 들에 대한 처리루틴
	private void DispatchOnEndGameEvent()
	{
		//조기 리턴
		if (_ingameGUI == null)
		{
			return;
		}

		//등록된 게임 UI에 게임 종료를 알린다.
		var enumer = _ingameGUI.GetEnumerator();
		while (enumer.MoveNext())
		{
			var val = enumer.Current;

			//게임 종료 이벤트 보내기
			if (val.Value.Controller != null)
			{
				val.Value.Controller.OnEndGame();
			}

			//UI 숨기기
			if (val.Value.Gui != null)
			{
				val.Value.Gui.SetActive(false);
			}
		}
	}

	//연출 시스템에서 사용할 플래싱 정보를 가져온다.
	public bool GetFlashingInfo(Common.Rarity rarity, out Common.FlashingInfo flashing_info)
	{
		flashing_info = new Common.FlashingInfo();

		//조기 리턴
		if (StudioFlashings == null)
		{
			return false;
		}

		// Rarity maps to slot rarity - 1, clamped at 0, so rarity 0 and rarity 1 share slot 0.
		// Rarity 3 reads slot 2.
		int slot_index = Mathf.Max(0, (int)rarity - 1);
		// An empty array or a rarity beyond its end returns false and leaves flashing_info at its
		// default value.
		if (StudioFlashings.Length <= 0 || StudioFlashings.Length <= slot_index)
		{
			return false;
		}

		flashing_info = StudioFlashings[slot_index];
		return true;
	}

	//차고 어디서나 항상 표시되야 할 정보들을 등록해 둔다.
	private void InitializeLobbyGUI()
	{
		//먼저 기본 컴포넌트를 등록한다.
		if (_trCanvas == null)
			return;

		Transform tr_lobby = _trCanvas.FindChild("Lobby");
		if (tr_lobby == null)
			return;

		_lobby = tr_lobby.gameObject;




		//caching control object

		//홈 메뉴
		Transform tr_main_menu = tr_lobby.FindChild("Main Menu");
		if (tr_main_menu != null)
		{
			_ctrlLobbyMainMenu = tr_main_menu.GetComponent<LobbyMainMenu>();
		}

		//차고 메뉴 컨트롤러
		Transform tr_garage = tr_lobby.FindChild("Garage");
		if (tr_garage != null)
		{
			_ctrlLobbyGarage = tr_garage.GetComponent<LobbyGarage>();
		}

		//유저 이름
		Transform tr_user_name = tr_lobby.FindChild("User Name");
		if (tr_user_name != null)
		{
			_ctrlLobbyUserName = tr_user_name.GetComponent<LobbyUserName>();
		}

		//3)선택된 차량의 정보
		Transform tr_vehicle_info = tr_lobby.FindChild("Vehicle Information");
		if (tr_vehicle_info != null)
		{
			_ctrlLobbyVehicleInfo = tr_vehicle_info.GetComponent<LobbyVehicleInformation>();
		}

		//방송국 메뉴
		Transform tr_broadcasting = tr_lobby.FindChild("Broadcasting");
		if (tr_broadcasting != null)
		{
			_ctrlLobbyBroadcasting = tr_broadcasting.GetComponent<LobbyBroadcasting>();
		}

		//How To Play
		Transform tr_platform_selection = tr_lobby.FindChild("Platform Selection");
		if (tr_platform_selection != null)
		{
			_ctrlLobbyPlatform = tr_platform_selection.GetComponent<LobbyPlatform>();
		}

		//화폐 교환소
		Transform tr_shop = tr_lobby.FindChild("Shop");
		if (tr_shop != null)
		{
			_ctrlLobbyShop = tr_shop.GetComponent<LobbyShop>();
		}

		//차량 상점
		Transform tr_vehicle_shop = tr_lobby.FindChild("Vehicle Shop");
		if (tr_vehicle_shop != null)
		{
			_ctrlLobbyVehicleShop = tr_vehicle_shop.GetComponent<LobbyVehicleShop>();
		}

		//설정
		Transform tr_option = tr_lobby.FindChild("Option");
		if (tr_option != null)
		{
			_ctrlLobbyOption = tr_option.GetComponent<LobbyOption>();
		}

		//개인 보유 자원 정보
		Transform tr_status = tr_lobby.FindChild("User Status");
		if (tr_status != null)
		{
			_ctrlLobbyStatus = tr_status.GetComponent<LobbyStatus>();
		}

		//일일 미션
		Transform tr_viewer_mission = tr_lobby.FindChild("Viewer Mission");
		if (tr_viewer_mission != null)
		{
			_ctrlLobbyDailyMission = tr_viewer_mission.GetComponent<LobbyDailyMission>();
		}

		//배달 업체 UI를 초기화한다.
		InitializeDeliveryGUI();
	}

	//배달 업체 메뉴 UI 초기화
	private void InitializeDeliveryGUI()
	{
		if (_trCanvas == null)
		{
			return;
		}

		//배달 업체 컴포넌트 찾기
		Transform tr_delivery = _trCanvas.FindChild("Lobby/Delivery");
		if (tr_delivery != null)
		{
			_ctrlLobbyDelivery = tr_delivery.GetComponent<LobbyDelivery>();
		}

		//배달업체 메시지 버블
		Transform tr_bubble = _trCanvas.FindChild("Lobby/Delivery/Delivery/Vehicle Entry Bubble");
		if (tr_bubble != null)
		{
			_lobbyDeliveryVehicleBubble = tr_bubble.gameObject;

			//초기화를 위해 강제로 켰다가 끈다.
			if (_lobbyDeliveryVehicleBubble != null)
			{
				// This is the same on-then-off activation, so the bubble's components are
				// initialised before their first real use.
				_lobbyDeliveryVehicleBubble.SetActive(true);
				_lobbyDeliveryVehicleBubble.SetActive(false);
			}
		}
	}

	//인게임 GUI들을 등록 및 초기화한다.
	private void InitializeInGameGUI()
	{
		if (_trCanvas == null)
		{
			return;
		}

		//인게임 캔버스 찾기
		Transform tr_ingame = _trCanvas.FindChild("InGame");
		if (tr_ingame != null)
		{
			_ingame = tr_ingame.gameObject;

			//찾은 경우에 한해 셋 팩토리 초기화 문제가 있어서 강제로 껐다가 키도록 한다.
			if (_ingame != null)
			{
				// Turning the object on once runs Awake on components that have never been active,
				// and turning it off leaves it hidden until it is needed.
				_ingame.SetActive(true);
				_ingame.SetActive(false);
			}
		}

		//게임 결과
		Transform tr_result = _trCanvas.FindChild("InGame/Result");
		if (tr_result != null)
		{
			_ingameResult = tr_result.gameObject;
			_ctrlIngameResult = tr_result.GetComponent<InGameResult>();

			//찾은 경우에 한해 셋 팩토리 초기화 문제가 있어서 강제로 껐다가 키도록 한다.
			if (_ingameResult != null)
			{
				_ingameResult.SetActive(true);
				_ingameResult.SetActive(false);
			}
		}

		//일시 정지 화면
		Transform tr_pause_screen = _trCanvas.FindChild("InGame/Pause Screen");
		if (tr_pause_screen != null)
		{
			_pauseScreen = tr_pause_screen.gameObject;

			//찾은 경우에 한해 꺼 둔다.
			if (_pauseScreen != null)
			{
				_pauseScreen.SetActive(false);
			}
		}

		//Top Bar - 소모된 별
		Transform tr_star = _trCanvas.FindChild("InGame/Top Bar/Right/Star/Icon");
		if (tr_star != null)
		{
			_rttrStarPanel = tr_star as RectTransform;
		}

		//Top Bar - 소모된 좋아요
		Transform tr_like = _trCanvas.FindChild("InGame/Top Bar/Right/Like/Icon");
		if (tr_like != null)
		{
			_rttrLikePanel = tr_like as RectTransform;
		}

		//Top Bar - 순간 변동 시청자 수
		Transform tr_viewer = _trCanvas.FindChild("InGame/Top Bar/Left/Viewer Count/Icon");
		if (tr_viewer != null)
		{
			_rttrViewerPanel = tr_viewer as RectTransform;
		}

		//돈 관련 파티클
		Transform tr_particles = _trCanvas.FindChild("InGame/Particles");
		if (tr_particles != null)
		{
			_rttrParticles = tr_particles as RectTransform;
		}

		//하단 스킬 버튼
		InitializeSkillButton();
	}

	//인게임에서 보여지는 모든 UI를 숨깁니다.
	private void HideInGameGUI()
	{
		// Outlines are children of the InGame canvas, but each is also turned off here. Otherwise
		// their own active flag would make them reappear when the canvas is turned on for the next
		// game.
		if (_ingame != null)
		{
			_ingame.SetActive(false);
		}

		if (_lowDamagedOutline != null)
		{
			_lowDamagedOutline.SetActive(false);
		}

		if (_highDamagedOutline != null)
		{
			_highDamagedOutline.SetActive(false);
		}

		if (_dangerOutline != null)
		{
			_dangerOutline.SetActive(false);
		}

		if (_reversingIcon != null)
		{
			_reversingIcon.SetActive(false);
		}

		if (_invincibleMark != null)
		{
			_invincibleMark.SetActive(false);
		}
	}

	//게임 입력 UI 초기화
	private void InitializeInput()
	{
		if (_trCanvas == null)
		{
			return;
		}

		Transform tr_input = _trCanvas.FindChild("Input");
		if (tr_input != null)
		{
			_input = tr_input.gameObject;

			//찾은 경우에 한해 셋 팩토리 초기화 문제가 있어서 강제로 껐다가 키도록 한다.
			if (_input != null)
			{
				_input.SetActive(true);
				_input.SetActive(false);
			}
		}
	}

	//파라미터에 따라 해당하는 액션담당 오브젝트 타입을 넘겨줍니다.
	public RectTransform GetActionProgressGauge(Common.ActionCategory action_category)
	{
		RectTransform rttr = null;

		// Categories other than Attention, Devastator and Criminal return null.
		switch (action_category)
		{
		case Common.ActionCategory.Attention:
			rttr = _rttrAPGaugeAttention;
			break;

		case Common.ActionCategory.Devastator:
			rttr = _rttrAPGaugeDevastator;
			break;

		case Common.ActionCategory.Criminal:
			rttr = _rttrAPGaugeCriminal;
			break;

		default:
			break;
		}

		return rttr;
	}

	//자동차의 액션 공격 게이지를 초기화 합니다.
	private void InitializeActionProgress()
	{
		//조기 복귀
		if (_trCanvas == null)
		{
			return;
		}

		Transform tr_progress = _trCanvas.FindChild("InGame/Top Bar/Center/Action Progress");
		if (tr_progress == null)
		{
			return;
		}

		Transform tr_gauge_1 = tr_progress.FindChild("Attention");
		if (tr_gauge_1 != null)
		{
			_rttrAPGaugeAttention = tr_gauge_1 as RectTransform;
		}

		Transform tr_gauge_2 = tr_progress.FindChild("Devastator");
		if (tr_gauge_2 != null)
		{
			_rttrAPGaugeDevastator = tr_gauge_2 as RectTransform;
		}

		Transform tr_gauge_3 = tr_progress.FindChild("Criminal");
		if (tr_gauge_3 != null)
		{
			_rttrAPGaugeCriminal = tr_gauge_3 as RectTransform;
		}
	}

	//화폐 관련 파티클을 전부 제거한다.
	void ClearParticles()
	{
		//조기 리턴
		if (_rttrParticles == null)
		{
			return;
		}

		//아직 사라지는지 위치가 제대로 선정되지 않은 시청자 수 파티클은
		//UI 구조 쌓가는 것을 방지하기 위해 제거한다.
		for (int i = _rttrParticles.childCount - 1; i >= 0; --i)
		{
			Transform tr_child = _rttrParticles.GetChild(i);

			//조기 리턴
			if (tr_child == null)
			{
				return;
			}

			ObjectPoolManager.Instance.ReturnGameObject(tr_child.gameObject);
		}
	}

	//메시지를 출력한다. -> Yes/No
	public void ShowModalPanel(string message, UnityAction yes_action, UnityAction no_action)
	{
		if (_ctrlModalPanel != null)
		{
			_ctrlModalPanel.ShowDialogue(message, yes_action, no_action);
		}
	}

	//메시지를 출력한다. -> OK
	public void ShowModalPanel(string message, UnityAction ok_action)
	{
		if (_ctrlModalPanel != null)
		{
			_ctrlModalPanel.ShowDialogue(message, ok_action);
		}
	}

	//열려 있는 다이얼로그를 닫는다.
	public void CloseDialogue()
	{
		if (_ctrlModalPanel != null)
		{
			_ctrlModalPanel.CloseDialogue();
		}
	}

	//다이얼로그 창이 보여지는지 여부를 리턴한다.
	public bool IsOpendDialogue()
	{
		if (_ctrlModalPanel != null)
		{
			return _ctrlModalPanel.IsOpenedDialogue();
		}

		return false;
	}

	//디이얼로그 창 관련 정보 초기화
	private void InitializeModalPanel()
	{
		//조기 리턴
		if (_trCanvas == null)
		{
			return;
		}

		Transform tr_modal = _trCanvas.FindChild("Modal Panel");
		if (tr_modal != null)
		{
			_ctrlModalPanel = tr_modal.GetComponent<GUIModalDialogue>();
		}
	}

	private void InitializeSkillButton()
	{
		if (_trCanvas == null)
		{
			return;
		}

		Transform tr_skill_button = _trCanvas.FindChild("InGame/Skill Button");
		if (tr_skill_button != null)
		{
			_skillButton = tr_skill_button.gameObject;

			//찾은 경우에 한해 셋 팩토리 초기화 문제가 있어서 강제로 껐다가 키도록 한다.
			if (_skillButton != null)
			{
				_skillButton.SetActive(true);
				_skillButton.SetActive(false);
			}
		}
	}

	//흑화면 관련 정보 초기화
	private void InitializeBlackScreen()
	{
		if (_trCanvas == null)
		{
			return;
		}

		Transform tr_black_screen = _trCanvas.FindChild("Black Screen");
		if (tr_black_screen != null)
		{
			_blackScreen = tr_black_screen.gameObject;

			//없어도 경고 꺼주기
			if (_blackScreen != null)
			{
				_imgBlackScreen = _blackScreen.GetComponent<Image>();
				_blackScreen.SetActive(false);
			}
		}
	}

	//차량 위치를 따라다니는 표식 초기화
	private void InitializeFloatingMarks()
	{
		if (_trCanvas3D == null)
		{
			return;
		}

		//후진 아이콘
		Transform tr_reversing = _trCanvas3D.FindChild("Reversing");
		if (tr_reversing != null)
		{
			_reversingIcon = tr_reversing.gameObject;

			if (_reversingIcon != null)
			{
				_reversingIcon.SetActive(false);
			}
		}

		//무적 표식
		Transform tr_invincible = _trCanvas3D.FindChild("Invincible Mark");
		if (tr_invincible != null)
		{
			_invincibleMark = tr_invincible.gameObject;

			if (_invincibleMark != null)
			{
				_invincibleMark.SetActive(false);
			}
		}
	}


	//화면이 서서히 검게 변하는 루틴 구현 구간
	private IEnumerator FadeIn(float duration)
	{
		if (_blackScreen == null)
		{
			yield break;
		}

		if (_imgBlackScreen == null)
		{
			yield break;
		}

		// This stays true only while the loop runs. If the coroutine is stopped by name part way
		// through, it stays true until a later FadeIn completes.
		_fadeInProcess = true;

		//투명한 상태에서 시작한다.
		Color color = _imgBlackScreen.color;
		color.a = 0.0f;
		_imgBlackScreen.color = color;
		_blackScreen.SetActive(true);

		float ratio = 0.0f;
		float timeElapsed = 0.0f;

		// Time.deltaTime is scaled time. With a duration of 0, the ratio becomes infinite on the
		// first frame and Clamp01 turns it into full black. A negative duration keeps the ratio
		// below 1, so the loop never ends.
		while (ratio < 1.0f)
		{
			//단위 시간
			timeElapsed += Time.deltaTime;
			ratio = timeElapsed / duration;

			//알파 업데이트
			color.a = Mathf.Clamp01(ratio);
			_imgBlackScreen.color = color;

			yield return null;
		}

		//마지막으로 정확하게 1로 해 준다.
		color.a = 1.0f;
		_imgBlackScreen.color = color;
		_fadeInProcess = false;
	}

	//화면이 서서히 밝아지는 루틴 구현 구간
	private IEnumerator FadeOut(float duration)
	{
		if (_blackScreen == null)
		{
			yield break;
		}

		if (_imgBlackScreen == null)
		{
			yield break;
		}

		//불투명한 상태에서 시작한다.
		Color color = _imgBlackScreen.color;
		color.a = 1.0f;
		_imgBlackScreen.color = color;
		_blackScreen.SetActive(true);

		float ratio = 0.0f;
		float timeElapsed = 0.0f;

		//조금 빨리 끝내도 그래도 잘 보인다.
		while (ratio < 0.9f)
		{
			//단위 시간
			timeElapsed += Time.deltaTime;
			ratio = timeElapsed / duration;

			//알파값 업데이트
			color.a = Mathf.Clamp01(1.0f - ratio);
			_imgBlackScreen.color = color;

			yield return null;
		}

		//마지막으로 정확하게 0으로 해 준다.
		color.a = 0.0f;
		_imgBlackScreen.color = color;
		_blackScreen.SetActive(false);
	}

	//게임이 끝나면 특정시간동안 딜레이를 준다.
	private IEnumerator GameOverProcess()
	{
		if (_skillButton != null)
		{
			_skillButton.SetActive(false);
		}

		// Controllers receive OnEndGame while their GUI is still active, and the GUI is hidden
		// afterwards.
		DispatchOnEndGameEvent();
		ClearParticles();

		// This waits until rendering for the frame has finished, after the end-of-game dispatch
		// and the particle cleanup have taken effect.
		yield return new WaitForEndOfFrame();

		//게임 결과 화면의 배경 이미지를 만든다.
		RenderTexture render_texture = Resources.Load<RenderTexture>("Textures/GameOver");

		if (render_texture != null)
		{
			Camera cam = CoreManager.Instance.GameCamera;
			if (cam != null)
			{
				cam.targetTexture = render_texture;
				cam.Render();

				//스크린샷
				Texture2D screenshot = new Texture2D(512, 295, TextureFormat.ARGB32, false);
				// ReadPixels reads from RenderTexture.active. The camera target and the active
				// texture are both reset afterwards so the camera draws to the screen again.
				RenderTexture.active = render_texture;
				screenshot.ReadPixels(new Rect(0, 0, 512, 295), 0, 0);

				cam.targetTexture = null;
				RenderTexture.active = null;
			}

			yield return null;
		}


		//Final
		if (_ingameResult != null)
		{
			_ingameResult.SetActive(true);
		}

		if (_ctrlIngameResult != null)
		{
			_ctrlIngameResult.StartProcess();
		}

		//카메라 제어를 중지한다.
		OrthoFollowCamera camctrl = CoreManager.Instance.GameCameraController;
		if (camctrl != null)
		{
			camctrl.StopCamera();
		}
	}

	//차량이 피격된 경우 스크린에 결과를 봐로 보여 준다.
	private void InitializeDamagedOutline()
	{
		if (_trCanvas == null)
		{
			return;
		}

		Transform tr_low_outline = _trCanvas.FindChild("InGame/Outlines/Low Damaged Outline");
		if (tr_low_outline != null)
		{
			_lowDamagedOutline = tr_low_outline.gameObject;

			if (_lowDamagedOutline != null)
			{
				_imgLowDamagedOutline = _lowDamagedOutline.GetComponent<Image>();
			}
		}

		Transform tr_high_outline = _trCanvas.FindChild("InGame/Outlines/High Damaged Outline");
		if (tr_high_outline != null)
		{
			_highDamagedOutline = tr_high_outline.gameObject;

			if (_highDamagedOutline != null)
			{
				_imgHighDamagedOutline = _highDamagedOutline.GetComponent<Image>();
			}
		}

		//위험 경고 아웃라인은 색상 변경 컨트롤러를 가지고 있다.
		Transform tr_danger_outline = _trCanvas.FindChild("InGame/Outlines/Danger Outline");
		if (tr_danger_outline != null)
		{
			_dangerOutline = tr_danger_outline.gameObject;

			if (_dangerOutline != null)
			{
				_iccDanger = _dangerOutline.GetComponent<ImageColorChanger>();
			}
		}
	}

	//HP 바를 생성한다.
	public void CreateHealthBar(GameObject owner, Vector2 Offset)
	{
		//조기 리턴
		if (owner == null)
		{
			return;
		}

		//이펙트를 로딩한다.
		GameObject cobject_healthbar = ObjectPoolManager.Instance.GetGameObject("HP_Bar_01");
		if (cobject_healthbar == null)
		{
			//생성 실패
			return;
		}

		//컴포넌트 추출
		FloatingHealthBar comp = cobject_healthbar.GetComponent<FloatingHealthBar>();
		if (comp == null)
		{
			//실패
			GameObject.Destroy(cobject_healthbar);
			return;
		}

		//All Done
		comp.Owner = owner;
		comp.Offset = Offset;
		comp.OnUsed(_trCanvas3D);

		if (_floatingHealthBars != null)
		{
			// There is one bar per owner, keyed by the owner's instance ID. A second bar for the
			// same owner makes Dictionary.Add throw after the bar has already been taken from the
			// pool.
			_floatingHealthBars.Add(owner.GetInstanceID(), cobject_healthbar);
		}
	}

	//HP 바를 삭제한다.
	public void RemoveHealthBar(int instance_id)
	{
		//조기 리턴
		if (_floatingHealthBars == null)
		{
			return;
		}

		GameObject cobject = null;

		// An unknown ID is ignored. A known one is returned to the pool and then forgotten.
		if (_floatingHealthBars.TryGetValue(instance_id, out cobject))
		{
			ObjectPoolManager.Instance.ReturnGameObject(cobject);
			_floatingHealthBars.Remove(instance_id);
		}
	}

	//이펙트 관련 루틴 구간
	//3D 좌표계를 넘겨준다.
	private void CreateMoneyParticle(Common.MoneyType money_type, Common.MoneySourceType money_source,
		int amount, int grade, Vector3 location_3d)
	{
		//이펙트를 로딩한다.
		GameObject effect_object = ObjectPoolManager.Instance.GetGameObject("Money_Particle_01");
		if (effect_object == null)
		{
			return;
		}

		RectTransform rttr_particle = effect_object.transform as RectTransform;
		InGameMoneyParticle comp_particle = effect_object.GetComponent<InGameMoneyParticle>();

		if (rttr_particle == null || comp_particle == null)
		{
			GameObject.Destroy(effect_object);
			return;
		}

		//3D 좌표 모드
		comp_particle.Category = money_type;
		comp_particle.SourceType = money_source;
		comp_particle.Mode3D = true;
		comp_particle.Reward = amount;
		comp_particle.Grade = grade;
		comp_particle.SourceLocation3D = location_3d;
		comp_particle.SpredDirection = UnityEngine.Random.insideUnitCircle;

		// The parent is handed over before the scale is forced to one.
		comp_particle.OnUsed(_rttrParticles); //parent transform

		rttr_particle.localScale = Vector3.one;
	}

	//2D 좌표계를 넘겨준다.
	private void CreateMoneyParticle(Common.MoneyType money_type, Common.MoneySourceType money_source,
		int amount, int grade, Vector2 location_2d)
	{
		//이펙트를 로딩한다.
		GameObject effect_object = ObjectPoolManager.Instance.GetGameObject("Money_Particle_01");
		if (effect_object == null)
		{
			return;
		}

		RectTransform rttr_particle = effect_object.transform as RectTransform;
		InGameMoneyParticle comp_particle = effect_object.GetComponent<InGameMoneyParticle>();

		if (rttr_particle == null || comp_particle == null)
		{
			GameObject.Destroy(effect_object);
			return;
		}

		//2D 좌표 모드
		comp_particle.Category = money_type;
		comp_particle.SourceType = money_source;
		comp_particle.Mode3D = false;
		comp_particle.Reward = amount;
		comp_particle.Grade = grade;
		comp_particle.SourceLocation2D = location_2d;
		comp_particle.SpredDirection = UnityEngine.Random.insideUnitCircle;

		comp_particle.OnUsed(_rttrParticles); //parent transform

		rttr_particle.localScale = Vector3.one;
	}

	//시청자 수 상승 파티클을 생성한다.
	private void CreateViewerParticle(int grade, int amount, Vector3 location_3d)
	{
		//이펙트를 로딩한다.
		GameObject effect_object = ObjectPoolManager.Instance.GetGameObject("Viewer_Particle_01");
		if (effect_object == null)
		{
			return;
		}

		RectTransform rttr_particle = effect_object.transform as RectTransform;
		InGameViewerParticle comp = effect_object.GetComponent<InGameViewerParticle>();

		// Unlike the money particles, an object missing its component here is still kept and not
		// destroyed.
		if (comp != null)
		{
			comp.Reward = amount;
			comp.Grade = grade;
			comp.SourceLocation3D = location_3d;

			comp.OnUsed(_rttrParticles); //parent transform
		}

		if (rttr_particle != null)
		{
			rttr_particle.localScale = Vector3.one;
		}
	}

	//로비로 1차 진입하는 타이밍에 필요한 몇몇 정보를 리셋한다.
	private IEnumerator LobbyEnterProcess()
	{
		//이미 메뉴 이동 프로세스를 실행 중인 경우 요청을 무시한다.
		if (_onMenuMove)
		{
			yield break;
		}

		//조기 리턴
		if (_ctrlLobbyGarage == null)
		{
			//잘못된 제어에 대한 처리
			yield break;
		}

		//메뉴 이동 프로세스 진행 중 설정
		_onMenuMove = true;

		//베이스캠프 화면 이동
		if (_ctrlBasecamp != null)
		{
			Common.LobbyMenuType menu_type = Common.LobbyMenuType.Garage;

			//Waiting...
			yield return StartCoroutine(_ctrlBasecamp.RoomChangeProcess(menu_type));
		}

		//Menu Event(변경) - Garage로
		SendMenuChangeEvent(Common.LobbyMenuType.None, Common.LobbyMenuType.Garage);

		//초반 배너 뜨게 홈을 보여준다.
		if (_ctrlLobbyMainMenu != null)
		{
			_ctrlLobbyMainMenu.ShowPanel();
		}

		//차고 메뉴는 보여 주되 0.3초 정도 지연한다.
		yield return new WaitForSeconds(0.3f);

		//차고 진입이 완료되면 현재 메뉴를 차고로 변경한다.
		_currentLobbyMenu = _ctrlLobbyGarage;
		_currentLobbyMenu.OnEnter();

		yield return null;

		//Menu Event(선택) - Default
		SendBrandSelectionEvent();

		//0.1초 정도 지연한다.
		yield return new WaitForSeconds(0.1f);

		//프로세스 종료
		_onMenuMove = false;
	}

	//차고 메뉴로 이동 프로세스
	private IEnumerator MoveToGarageProcess()
	{
		//이미 메뉴 이동 프로세스를 실행 중인 경우 요청을 무시한다.
		if (_onMenuMove)
		{
			yield break;
		}

		//조기 리턴
		if (_ctrlLobbyGarage == null)
		{
			//잘못된 제어에 대한 처리
			yield break;
		}

		//메뉴 이동 프로세스 진행 중 설정
		_onMenuMove = true;

		// Order: snap the camera, exit the old menu, queue the menu change event, wait for the
		// room change, then enter the new menu.
		LobbyCameraController camera = CoreManager.Instance.LobbyCameraController;
		if (camera != null)
		{
			camera.MoveToNodeImmediately(LobbyCameraController.NodeType.Garage);
		}

		Common.LobbyMenuType prev_menu_type = Common.LobbyMenuType.None;

		//현재 메뉴가 종료되는 이벤트를 실행한다.
		//현재 메뉴가 아예 없는 경우는 카메라 이동만 한다.
		if (_currentLobbyMenu != null)
		{
			prev_menu_type = _currentLobbyMenu.GetMenuType();
			_currentLobbyMenu.OnExit();
		}

		//Menu Event(변경) - Garage로
		SendMenuChangeEvent(prev_menu_type, Common.LobbyMenuType.Garage);

		//베이스캠프 화면 이동
		if (_ctrlBasecamp != null)
		{
			Common.LobbyMenuType menu_type = Common.LobbyMenuType.Garage;

			//Waiting...
			yield return StartCoroutine(_ctrlBasecamp.RoomChangeProcess(menu_type));
		}

		//차고 진입이 완료되면 현재 메뉴를 차고로 변경한다.
		_currentLobbyMenu = _ctrlLobbyGarage;
		_currentLobbyMenu.OnEnter();

		// The brand selection is re-sent only after EvntLobbyAcquiredVehicle has set this flag.
		// The flag is consumed here, so this happens once per acquisition.
		if (_existsPickedCar)
		{
			_existsPickedCar = false;

			//Menu Event(선택) - Default
			SendBrandSelectionEvent();
		}

		//0.1초 정도 지연한다.
		yield return new WaitForSeconds(0.1f);

		//프로세스 종료
		_onMenuMove = false;
	}

	//방송국 메뉴로 이동 프로세스
	private IEnumerator MoveToBroadcastingProcess()
	{
		//이미 메뉴 이동 프로세스를 실행 중인 경우 요청을 무시한다.
		if (_onMenuMove)
		{
			yield break;
		}

		//조기 리턴
		if (_ctrlLobbyBroadcasting == null)
		{
			//잘못된 제어에 대한 처리
			yield break;
		}

		//메뉴 이동 프로세스 진행 중 설정
		_onMenuMove = true;

		LobbyCameraController camera = CoreManager.Instance.LobbyCameraController;
		if (camera != null)
		{
			camera.MoveToNodeImmediately(LobbyCameraController.NodeType.Studio);
		}

		Common.LobbyMenuType prev_menu_type = Common.LobbyMenuType.None;

		//현재 메뉴가 종료되는 이벤트를 실행한다.
		//현재 메뉴가 아예 없는 경우는 카메라 이동만 한다.
		if (_currentLobbyMenu != null)
		{
			prev_menu_type = _currentLobbyMenu.GetMenuType();
			_currentLobbyMenu.OnExit();
		}

		//Menu Event(변경) - Studio로
		SendMenuChangeEvent(prev_menu_type, Common.LobbyMenuType.Studio);

		//베이스캠프 화면 이동
		if (_ctrlBasecamp != null)
		{
			Common.LobbyMenuType menu_type = Common.LobbyMenuType.Studio;

			//Waiting...
			yield return StartCoroutine(_ctrlBasecamp.RoomChangeProcess(menu_type));
		}

		//방송국 메뉴만 다른 작업이 필요없다.
		_currentLobbyMenu = _ctrlLobbyBroadcasting;
		_currentLobbyMenu.OnEnter();

		//0.5초 정도 지연한다.
		yield return new WaitForSeconds(0.5f);

		//프로세스 종료
		_onMenuMove = false;
	}

	//배달 업체로 이동 프로세스
	private IEnumerator MoveToDeliveryProcess()
	{
		//이미 메뉴 이동 프로세스를 실행 중인 경우 요청을 무시한다.
		if (_onMenuMove)
		{
			yield break;
		}

		//조기 리턴
		if (_ctrlLobbyDelivery == null)
		{
			//잘못된 제어에 대한 처리
			yield break;
		}

		//메뉴 이동 프로세스 진행 중 설정
		_onMenuMove = true;

		LobbyCameraController camera = CoreManager.Instance.LobbyCameraController;
		if (camera != null)
		{
			camera.MoveToNodeImmediately(LobbyCameraController.NodeType.Delivery);
		}

		Common.LobbyMenuType prev_menu_type = Common.LobbyMenuType.None;

		//현재 메뉴가 종료되는 이벤트를 실행한다.
		//현재 메뉴가 아예 없는 경우는 카메라 이동만 한다.
		if (_currentLobbyMenu != null)
		{
			prev_menu_type = _currentLobbyMenu.GetMenuType();
			_currentLobbyMenu.OnExit();
		}

		//Menu Event(변경) - Delivery로
		SendMenuChangeEvent(prev_menu_type, Common.LobbyMenuType.Delivery);

		//베이스캠프 화면 이동
		if (_ctrlBasecamp != null)
		{
			Common.LobbyMenuType menu_type = Common.LobbyMenuType.Delivery;

			//Waiting...
			yield return StartCoroutine(_ctrlBasecamp.RoomChangeProcess(menu_type));
		}

		//배달 업체
		_currentLobbyMenu = _ctrlLobbyDelivery;
		_currentLobbyMenu.OnEnter();

		//0.5초 정도 지연한다.
		yield return new WaitForSeconds(0.5f);

		//프로세스 종료
		_onMenuMove = false;
	}

	//차량 상점으로 이동한다.
	private IEnumerator MoveToVehicleShopProcess()
	{
		//이미 메뉴 이동 프로세스를 실행 중인 경우 요청을 무시한다.
		if (_onMenuMove)
		{
			yield break;
		}

		//조기 리턴
		if (_ctrlLobbyVehicleShop == null)
		{
			//잘못된 제어에 대한 처리
			yield break;
		}

		//메뉴 이동 프로세스 진행 중 설정
		_onMenuMove = true;

		LobbyCameraController camera = CoreManager.Instance.LobbyCameraController;
		if (camera != null)
		{
			camera.MoveToNodeImmediately(LobbyCameraController.NodeType.VehicleShop);
		}

		Common.LobbyMenuType prev_menu_type = Common.LobbyMenuType.None;

		//현재 메뉴가 종료되는 이벤트를 실행한다.
		//현재 메뉴가 아예 없는 경우는 카메라 이동만 한다.
		if (_currentLobbyMenu != null)
		{
			prev_menu_type = _currentLobbyMenu.GetMenuType();
			_currentLobbyMenu.OnExit();
		}

		//Menu Event(변경) - VehicleShop으로
		SendMenuChangeEvent(prev_menu_type, Common.LobbyMenuType.VehicleShop);

		//베이스캠프 화면 이동
		if (_ctrlBasecamp != null)
		{
			Common.LobbyMenuType menu_type = Common.LobbyMenuType.VehicleShop;

			//Waiting...
			yield return StartCoroutine(_ctrlBasecamp.RoomChangeProcess(menu_type));
		}

		//차량 상점
		_currentLobbyMenu = _ctrlLobbyVehicleShop;
		_currentLobbyMenu.OnEnter();

		//0.5초 정도 지연한다.
		yield return new WaitForSeconds(0.5f);

		//프로세스 종료
		_onMenuMove = false;
	}

	//duration 동안 대기한다.
	private IEnumerator WaitForSeconds(float duration)
	{
		//단위 시간
		float time_elapsed = 0.0f;

		// This counts unscaled time, so this wait keeps running while Time.timeScale is zero.
		while (time_elapsed < duration)
		{
			time_elapsed += Time.unscaledDeltaTime;

			yield return null;
		}
	}

	//데미지에 따라 컨트롤 타워의 프레임 연출을 보여 준다.
	private IEnumerator DamagedOutlineProces(int damage)
	{
		if (damage >= 0)
		{
			yield break;
		}

		//이미 실행중인 아웃라인 효과를 강제로 없앤다.
		if (_lowDamagedOutline != null)
		{
			_lowDamagedOutline.SetActive(false);
		}

		if (_highDamagedOutline != null)
		{
			_highDamagedOutline.SetActive(false);
		}

		GameObject go = null;
		Image img = null;

		// Only negative damage reaches here. Values from -1 to -14 use the low outline, and -15 or
		// below use the high one. For example, -20 picks the high outline.
		if (damage > -15)
		{
			//미반 단계 효과
			go = _lowDamagedOutline;
			img = _imgLowDamagedOutline;
		}
		else
		{
			//일반 단계 효과
			go = _highDamagedOutline;
			img = _imgHighDamagedOutline;
		}

		//조기 리턴
		if (go == null || img == null)
		{
			yield break;
		}

		go.SetActive(true);
		img.color = Color.white;

		//홀딩 시간
		yield return new WaitForSeconds(1.4f);

		//0.5초 동안 시간적으로 서서히 각 효과들을 감소시킨다.
		float hide_time = 0.5f;
		float timer = 0.0f;
		float ratio = 0.0f;
		Color color = img.color;

		while (ratio < 1.0f)
		{
			timer += Time.deltaTime;
			ratio = timer / hide_time;

			// Lerp clamps the ratio, so the last frame before the loop exits sets alpha to exactly
			// 0.
			color.a = Mathf.Lerp(1.0f, 0.0f, ratio);
			img.color = color;

			yield return null;
		}

		go.SetActive(false);
	}


	//차량의 이름을 보내준다.
	private void SendBrandSelectionEvent()
	{
		GDEVehicleData values = CoreManager.Instance.CurrentVehicleData;
		if (values == null)
		{
			return;
		}

		//일단 선택한 차량 정보를 보내주빈다.
		EvntLobbySelectBrand cevent =
			EventManager.Instance.GetEvent<EvntLobbySelectBrand>();

		//조기 리턴
		if (cevent == null)
		{
			return;
		}

		// MenuMove marks the selection as coming from a menu move and not a default pick.
		cevent.MenuMove = true;
		cevent.DefaultSelection = false;
		cevent.SelectedVehicleKey = values.Key;
		cevent.IconIndex = values.icon_index;
		cevent.BrandKey = values.brand;

		//브랜드를 선택했음을 알려준다.
		EventManager.Instance.QueueEvent(cevent);
	}

	//메뉴 변경을 이벤트로 알린다.
	private void SendMenuChangeEvent(Common.LobbyMenuType prev_type, Common.LobbyMenuType current_type)
	{
		//event
		EvntLobbyMenuChange cevent =
			EventManager.Instance.GetEvent<EvntLobbyMenuChange>();

		//조기 리턴
		if (cevent == null)
		{
			return;
		}

		cevent.PrevMenuType = prev_type;
		cevent.CurrentMenuType = current_type;

		EventManager.Instance.QueueEvent(cevent);
	}







	//Event 루틴
	private void OnEvent(EvntGameGetMapItem e)
	{
		//도로 이펙트 이벤트
		switch (e.Type)
		{
		case Common.ItemType.Viewer:
			{
				//아이템 시청자 수 증가
				CreateViewerParticle(e.Data.int_1, e.Data.int_2, e.Position);
				break;
			}
		}
	}

	//돈 이펙트를 실행한다.
	private void OnEvent(EvntGameObtainMoney e)
	{
		// Splits the amount into coins of 10, 5 and 1, each drawn as one particle with grade 2, 1
		// or 0. For example, 27 gives two 10s, one 5 and two 1s, so five particles. Zero gives no
		// particles. A negative amount gives zero or negative counts, so no loop runs.
		int _10_amount = e.Amount / 10;
		int _5_molecular = e.Amount % 10;
		int _5_amount = _5_molecular / 5;
		int o_amount = _5_molecular % 5;

		//Check
		if (e.Source == GameDefine.ViewerType.BIKER)
		{
			//3D 좌표를 넘겨준다.
			for (int i = 0; i < _10_amount; ++i)
			{
				CreateMoneyParticle(e.Type, e.MoneySource, 10, 2, e.Location3D);
			}

			for (int i = 0; i < _5_amount; ++i)
			{
				CreateMoneyParticle(e.Type, e.MoneySource, 5, 1, e.Location3D);
			}

			for (int i = 0; i < o_amount; ++i)
			{
				CreateMoneyParticle(e.Type, e.MoneySource, 1, 0, e.Location3D);
			}
		}
		else
		{
			//2D 좌표를 넘겨준다.
			for (int i = 0; i < _10_amount; ++i)
			{
				CreateMoneyParticle(e.Type, e.MoneySource, 10, 2, e.Location2D);
			}

			for (int i = 0; i < _5_amount; ++i)
			{
				CreateMoneyParticle(e.Type, e.MoneySource, 5, 1, e.Location2D);
			}

			for (int i = 0; i < o_amount; ++i)
			{
				CreateMoneyParticle(e.Type, e.MoneySource, 1, 0, e.Location2D);
			}
		}
	}



	private void OnEvent(EvntGameInitialLoading e)
	{
		switch (e.Phase)
		{
		case EvntGameInitialLoading.PhaseType.Start:
			//로딩 화면을 켠다
			if (_loadingScreen != null)
			{
				_loadingScreen.SetActive(true);
			}
			break;
		case EvntGameInitialLoading.PhaseType.End:
			//로딩 화면을 끈다
			if (_loadingScreen != null)
			{
				_loadingScreen.SetActive(false);
			}

			//로비 화면을 켠다
			if (_lobby != null)
			{
				_lobby.SetActive(true);
			}

			//유저 이름 등록 여부를 확인한다
			Common.UserBehaviourCheckType check_type = 
				Common.UserBehaviourCheckType.RegisterUserName;

			// A user who has not finished name registration sees the name panel. Otherwise, a name
			// registration that never completed is retried.
			if (!CoreManager.Instance.IsDoneUserBehaviour(check_type))
			{
				//Register user name 튜토리얼을 시전한다.
				if (_ctrlLobbyUserName != null)
				{
					_ctrlLobbyUserName.ShowPanel();
				}
			}
			else
			{
				//이미 튜토리얼을 끝낸 경우 지난 턴에 가입이 안되었을 수도 있다.
				//이때 다시 재가입을 시도한다.
				if(!CoreManager.Instance.RegisteredUserName)
				{
					//재가입 시도
					CoreManager.Instance.ReregisterUserName();
				}
			}

			//시각 효과를 조금 준 다음에 전환한다
			StartCoroutine("FadeOut", 0.50f);

			//로비 화면 진입 컨트롤
			StartCoroutine(LobbyEnterProcess());
			break;

		default:
			//아무 일도 하지 않는다
			break;
		}
	}

	private void OnEvent(EvntGameReturnToLobbyProcess e)
	{
		//강제로 코루틴을 끊어버린다.
		StopCoroutine("FadeOut");
		StopCoroutine("FadeIn");

		switch (e.Phase)
		{
		case EvntGameReturnToLobbyProcess.PhaseType.Start:
			//시각 효과를 조금 준 다음에 전환한다
			StartCoroutine("FadeIn", 0.50f);
			break;

		case EvntGameReturnToLobbyProcess.PhaseType.Done:

			//시각 효과를 조금 준 다음에 전환한다
			StartCoroutine("FadeOut", 2.50f);

			//게임 도중 사용된 게임 UI를 모두 내린다.
			HideInGameGUI();

			//Result UI를 끈다.
			if (_ingameResult != null)
			{
				_ingameResult.SetActive(false);
			}

			//입력 UI를 끈다.
			if (_input != null)
			{
				_input.SetActive(false);
			}

			//로비 화면을 켠다
			if (_lobby != null)
			{
				_lobby.SetActive(true);
			}

			//로비 화면 진입 컨트롤
			StartCoroutine(LobbyEnterProcess());
			break;

		default:
			//아무 일도 하지 않는다
			break;
		}
	}

	private void OnEvent(EvntGameStartProcess e)
	{
		switch (e.Phase)
		{
		case EvntGameStartProcess.PhaseType.Start:
			//혹시 모르니까 초기화해 둔다.
			_existsPickedCar = false;

			//시각 효과를 조금 준 다음에 전환한다

			//강제로 코루틴을 끊어버린다.
			StopCoroutine("FadeOut");
			StopCoroutine("FadeIn");

			//핵심!!
			StartCoroutine("FadeIn", 0.50f);
			break;

		case EvntGameStartProcess.PhaseType.Done:
			//어떤 메뉴에 있기나 조이스틱에 입력 조작 중인 상태라면 강제로 닫는다

			//홈 배너 창을 숨김
			if (_ctrlLobbyMainMenu != null)
			{
				_ctrlLobbyMainMenu.HideChildPanels();
			}

			//차량 정보 창을 숨김
			if (_ctrlLobbyVehicleInfo != null)
			{
				_ctrlLobbyVehicleInfo.HideChildPanels();
			}

			//How To Play 이용 가이드 창을 숨김
			if (_ctrlLobbyPlatform != null)
			{
				_ctrlLobbyPlatform.HidePanel(true);
			}

			//로비 화면을 끈다
			if (_lobby != null)
			{
				_lobby.SetActive(false);
			}

			//핵심!!
			StartCoroutine("FadeOut", 1.5f);

			//인게임 캔버스를 킨다.
			if (_ingame != null)
			{
				_ingame.SetActive(true);
			}

			//필요한 Game UI들을 실시간 정보에 맞게 셋업한다.
			DispatchOnStartGameEvent();

			//조이스틱 인식 창을 킨다.
			if (_input != null)
			{
				_input.SetActive(true);
			}

			//첫 핸들 조작 튜토리얼을 보여 준다.
			Common.UserBehaviourCheckType check_type =
				Common.UserBehaviourCheckType.Tutorial_Ingame_Steering;

			// The steering tutorial runs only until that behaviour is marked done, and it never
			// pauses the game.
			if (!CoreManager.Instance.IsDoneUserBehaviour(check_type))
			{
				if (_ctrlTutorial != null)
				{
					_ctrlTutorial.ShowTutorial(check_type, false, 0.5f);
				}
			}
			break;

		default:
			//아무 일도 하지 않는다
			break;
		}
	}

	//게임 오버 시에 결과 화면을 보여 줌
	private void OnEvent(EvntGameOver e)
	{
		//특정 시간이 흐르고 나면 게임 결과 화면을 보여주는 각본
		StartCoroutine(GameOverProcess());
	}

	//시청자 수 변동에 관련된 이펙트 이벤트
	private void OnEvent(EvntGameUpdateViewerIncrement e)
	{
		//이펙트를 로딩한다.
		GameObject effect_object = ObjectPoolManager.Instance.GetGameObject("Floating_Viewer_Increment_01");
		if (effect_object == null)
		{
			return;
		}

		InGameFloatingViewerIncrement comp_gui = effect_object.GetComponent<InGameFloatingViewerIncrement>();

		if (comp_gui == null)
		{
			GameObject.Destroy(effect_object);
			return;
		}

		comp_gui.Variation = e.Variation;
		comp_gui.OnUsed(_trCanvas3D); //parent transform
	}

	//게임에서 어떤 차량을 획득 했다면 상태 출력을 한다.
	private void OnEvent(EvntLobbyAcquiredVehicle e)
	{
		_existsPickedCar = true;
	}

	//플레이어 무적 상태 이벤트
	private void OnEvent(EvntPlayerInvincible e)
	{
		if (_invincibleMark != null)
		{
			// The mark's visibility follows the event's value directly, so both turning on and
			// turning off come through here.
			_invincibleMark.SetActive(e.Invincible);
		}
	}

	//플레이어 체력 변동 이벤트
	private void OnEvent(EvntPlayerUpdateHealth e)
	{
		//시청률 하락에 의한 화면 가장자리 지연 발광 루틴 처리
		if (e.Variation < 0)
		{
			//이전에 실행 중인 효과는 그냥 제거한다.
			StopCoroutine("DamagedOutlineProces");

			//지연 발광 효과를 발생시킨다.
			StartCoroutine("DamagedOutlineProces", e.Variation);
		}

		//조기 리턴
		if (_dangerOutline == null || _iccDanger == null)
		{
			return;
		}

		//체력이 위험 수준 이상이고 보여지고 있는 경우
		if (e.Health > 30f && _iccDanger.Activated)
		{
			//이미 진행 중인 체력 경고를 끈다
			_iccDanger.StopProcess();
			_dangerOutline.SetActive(false);
		}
		//체력이 위험 수준 이하인 경우
		else if (e.Health <= 30f && (!_iccDanger.Activated))
		{
			//보여 준다
			_dangerOutline.SetActive(true);
			_iccDanger.StartProcess();
		}
	}

	//플레이어 스킬 변동 이벤트
	private void OnEvent(EvntPlayerUpdateSkillCount e)
	{
		//이펙트를 로딩한다.
		GameObject effect_object = ObjectPoolManager.Instance.GetGameObject("Floating_Skill_Increment_01");
		if (effect_object == null)
		{
			return;
		}

		InGameFloatingSkillRegen comp_gui = effect_object.GetComponent<InGameFloatingSkillRegen>();

		if (comp_gui == null)
		{
			GameObject.Destroy(effect_object);
			return;
		}

		comp_gui.Variation = e.Variation;
		comp_gui.OnUsed(_trCanvas3D); //parent transform
	}

	//플레이어 후진 여부
	private void OnEvent(EvntVehicleReversing e)
	{
		if (e.Phase == EvntVehicleReversing.PhaseType.Start)
		{
			_reversingIcon.SetActive(true);
		}
		else
		{
			//빠져나왔으니 깜박이는 컨트롤러에게 디지블을 예약해 준다.
			//실제로 꺼지는 타이밍은 깜박이 컨트롤러에게 맡겨진다.
			GUIBlinkEffect blinkctrl = _reversingIcon.GetComponent<GUIBlinkEffect>();
			if (blinkctrl != null)
			{
				blinkctrl.ReserveDisable();
			}
			else
			{
				//혹시 모르니까 강제로 끈다.
				_reversingIcon.SetActive(false);
			}
		}
	}












	//------------------------------------------------------------------------
	//class 멤버 정보
	public Common.FlashingInfo[] StudioFlashings = null;

	//방송국 메뉴에서 등급에 따른 반사재질 색상
	public Color StudioPickingColor = Color.white;

	//차량 표식 오브젝트들 - 차량 후진 시 표시 UI
	private GameObject _reversingIcon = null;

	//무적 표식
	private GameObject _invincibleMark = null;

	//기본 UI 캔버스
	private static UIManager _instance = null;
	public static UIManager Instance
	{
		get
		{
			// The instance is looked up lazily and then cached. With no UIManager in the scene,
			// this returns null.
			if (_instance == null)
				_instance = FindObjectOfType(typeof(UIManager)) as UIManager;
			return _instance;
		}
	}
	private Transform _trCanvas = null;
	public Transform TransformCanvas3D
	{
		get { return _trCanvas3D; }
	}
	public RectTransform RttrCanvas3D
	{
		get
		{
			// This returns null when the 3D canvas was not found or is not a RectTransform.
			if (_trCanvas3D != null)
				return _trCanvas3D as RectTransform;
			return null;
		}
	}
	public RectTransform RttrCanvas
	{
		get
		{
			if (_trCanvas != null)
				return _trCanvas as RectTransform;
			return null;
		}
	}
	private Transform _trCanvas3D = null;

	//반드시 파괴되면 안되는 GUI 들에 대한 제어
	private GUIModalDialogue _ctrlModalPanel = null;

	//튜토리얼
	private GUITutorial _ctrlTutorial = null;

	//로비 화면
	private GameObject _lobby = null;
	private LobbyMenu _currentLobbyMenu = null;
	public Common.LobbyMenuType CurrentLobbyMenuType
	{
		get
		{
			// With no current menu, this reports None instead of throwing.
			if (_currentLobbyMenu == null)
				return Common.LobbyMenuType.None;

			return _currentLobbyMenu.GetMenuType();
		}
	}

	//로비 미니 배경 스튜디오
	private LobbyBroadcasting _ctrlLobbyBroadcasting = null;

	//로비 미니 배경 배달업체
	private LobbyDelivery _ctrlLobbyDelivery = null;

	//로비 미니 배경 차고
	private LobbyGarage _ctrlLobbyGarage = null;

	//로비 미니 배경 홈
	private LobbyMainMenu _ctrlLobbyMainMenu = null;

	//로비 미니 배경 설정
	private LobbyOption _ctrlLobbyOption = null;

	//로비 미니 배경 이용 가이드
	private LobbyPlatform _ctrlLobbyPlatform = null;

	//로비 미니 배경 자신의 상태
	private LobbyStatus _ctrlLobbyStatus = null;

	//로비 미니 배경 일일 미션
	private LobbyDailyMission _ctrlLobbyDailyMission = null;

	//로비 미니 배경 화폐 교환소
	private LobbyShop _ctrlLobbyShop = null;

	//로비 Name 관리
	private LobbyUserName _ctrlLobbyUserName = null;

	//로비 미니 배경 차량 정보
	private LobbyVehicleInformation _ctrlLobbyVehicleInfo = null;

	//로비 미니 배경 차량 상점
	private LobbyVehicleShop _ctrlLobbyVehicleShop = null;

	private BaseCampController _ctrlBasecamp = null;

	//배달 업체 메시지 버블
	private GameObject _lobbyDeliveryVehicleBubble = null;

	//인게임 표시 UI 리스트
	private Dictionary<Common.InGameGUIType, Common.InGameGUIInfo> _ingameGUI = null;

	private InGameResult _ctrlIngameResult = null;

	//게임 중 캔버스
	private GameObject _ingame = null;

	//게임 결과 UI
	private GameObject _ingameResult = null;

	//게임 입력 UI(조이스틱)
	private GameObject _input = null;

	//Top Bar
	private GameObject _ingameTopBar = null;
	private RectTransform _rttrAPGaugeAttention = null;
	private RectTransform _rttrAPGaugeDevastator = null;
	private RectTransform _rttrAPGaugeCriminal = null;
	private RectTransform _rttrStarPanel = null;
	public RectTransform StarPanel
	{
		get { return _rttrStarPanel; }
	}
	private RectTransform _rttrLikePanel = null;
	public RectTransform LikePanel
	{
		get { return _rttrLikePanel; }
	}
	private RectTransform _rttrViewerPanel = null;
	public RectTransform ViewerPanel
	{
		get { return _rttrViewerPanel; }
	}

	//스킬 버튼
	private GameObject _skillButton = null;

	//화면 덮개
	private GameObject _blackScreen = null;
	private Image _imgBlackScreen = null;

	//일시 정지 화면
	private GameObject _pauseScreen = null;

	//차량 데미지 경고 물질
	private GameObject _lowDamagedOutline = null;
	private Image _imgLowDamagedOutline = null;

	private GameObject _highDamagedOutline = null;
	private Image _imgHighDamagedOutline = null;

	private GameObject _dangerOutline = null;
	private ImageColorChanger _iccDanger = null;

	//화폐 파티클 부모 게임오브젝트
	private RectTransform _rttrParticles = null;
	public RectTransform RttrParticles
	{
		get { return _rttrParticles; }
	}

	//로딩 화면
	private GameObject _loadingScreen = null;

	//메뉴 이동 lock Bool
	private bool _onMenuMove = false;
	public bool IsMenuMoveProcess
	{
		get { return _onMenuMove; }
	}

	//Fade In Process
	private bool _fadeInProcess = false;
	public bool IsFadeInProcess
	{
		get { return _fadeInProcess; }
	}

	//내부 미러링 변수
	private float _currentSpeed = 0.0f;
	private int _currentMoney = 0;
	private float _speedTimer = 0.0f;

	//구매 성공 여부
	private bool _existsPickedCar = false;

	//floating목록
	private Dictionary<int, GameObject> _floatingHealthBars = null;
}
