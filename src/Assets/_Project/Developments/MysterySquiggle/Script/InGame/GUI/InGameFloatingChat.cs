/*
 * Shows a chat bubble that follows the player's vehicle on screen, fed by game events through a
 * queue of pending chats. Event handlers only push entries; Update, gated on the InGame phase,
 * moves the bubble, starts the next chat, ages pending entries and per-category cooldowns, and
 * rolls random crime warnings. Two coroutines do the showing: PanelEnterProcess grows the panel
 * from zero width for the first chat, and ChangeChatProcess slides the old text up and the new
 * text in for later chats. The flags _showing, _entering and _texting tell Update when a coroutine
 * is busy. Awake must run before Start, because Start fills the dictionaries that Awake creates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GameDataEditor;
using DarkTonic.MasterAudio;
using TMPro;

public class InGameFloatingChat : InGameBase
{
	/// <summary>
	/// Values are matched by name against each data row's chat_type string in InitializeChatData,
	/// so renaming a member breaks that match and Enum.Parse throws.
	/// </summary>
	private enum ChatType
	{
		None = -1,

		// Action Feedback : attention
		AF_Attention_NearMiss,
		AF_Attention_DamageFlame,
		AF_Attention_DamageExplosion,
		AF_Attention_DamagePoison,
		AF_Attention_DamageCrash,
		AF_Attention_JumpDistance,
		AF_Attention_PassTrap,

		// Action Feedback : destructionist
		AF_Devastator_Bomb,
		AF_Devastator_Env,
		AF_Devastator_Tree,
		AF_Devastator_Fence,

		// Action Feedback : criminal
		AF_Criminal_EliminatePolice,
		AF_Criminal_EliminateHostileCitizen,

		// Crime Meter
		CM_Police_Warning_Low,
		CM_Police_Warning_Mid,
		CM_Police_Warning_High,

		// Star
		Star_Reward,
	}

	/// <summary>
	/// Scene references for one chat slot. There are two instances, current and previous, found
	/// under the same child layout, and every use checks each field for null because a child that
	/// isn't found leaves it unset.
	/// </summary>
	private struct ChatGUI
	{
		public GameObject Chat;
		public GameObject NormalChat;
		public GameObject StarChat;
		public RectTransform RttrChat;
		public TextMeshProUGUI TxtNormalChat;
		public TextMeshProUGUI TxtStarChat;
		public List<GameObject> StarBackgrounds;
	}

	/// <summary>
	/// One pending or showing chat. Category, wait and cooldown are copied from data at push time.
	/// For star chats, Int1 is the identifier sent in the displayed event, Int2 is the shown count
	/// and picks the background tier, and Int3 is the viewer icon index.
	/// </summary>
	private struct ChatInfo
	{
		public ChatType Type;
		public int Category;
		public int Priority;
		public float WaitingTime;
		public float CooldownTime;
		public int Int1;
		public int Int2;
		public int Int3;
		public float Float1;
		public float TimeElapsed;
	}

	/// <summary>
	/// While an entry for a category is here, PushToChatQueue rejects every chat of that category;
	/// the entry is dropped once TimeElapsed passes CooldownTime.
	/// </summary>
	private struct CooldownInfo
	{
		public int Category;
		public float CooldownTime;
		public float TimeElapsed;
	}

	public Sprite PoliceSprite;

	// anchored positions based on chat's parent object
	public Vector2 CurrentChatStartPosition;
	/// <summary>
	/// ChangeChatProcess raises the outgoing slot's y toward this point and snaps its x to it.
	/// </summary>
	public Vector2 PrevChatDestPosition;
	/// <summary>
	/// Resting point of the showing slot; the outgoing slot starts here when a new chat replaces
	/// it.
	/// </summary>
	public Vector2 ChatCenterPosition;

	/// <summary>
	/// Speed in units per second, reduced by Decceleration times elapsed seconds and floored at
	/// MinSpeed.
	/// </summary>
	public float ChatMoveSpeed = 0f;
	public float ChatMoveMinSpeed = 0f;
	public float ChatMoveDecceleration = 0f;

	private GameObject _panel = null;
	private GameObject _thumbnail = null;
	private GameObject _policeThumbnailBack = null;
	private GameObject _starThumbnailBack = null;
	private RectTransform _rttr = null;
	private RectTransform _rttrPanel = null;
	private UnityEngine.UI.Image _imgFace = null;

	private ChatGUI _currentChat;
	private ChatGUI _prevChat;

	private Dictionary<ChatType, GDEInGameChatData> _datas;
	/// <summary>
	/// Each key is built from the data prefix plus a two-digit, one-based index.
	/// </summary>
	private Dictionary<ChatType, List<string>> _chats;  // dictionary < type, full-key-list > 
	/// <summary>
	/// At most one entry per ChatType; entries leave in push order or expire after their
	/// WaitingTime.
	/// </summary>
	private List<ChatInfo> _chatQueue;
	private ChatInfo _currentChatInfo;
	private List<CooldownInfo> _cooldownQueue;
	/// <summary>
	/// _showing is true while the panel holds a chat, _entering while the panel width grows, and
	/// _texting while text moves or is held; Update only advances when both of the last two are
	/// false.
	/// </summary>
	private bool _showing = false;
	private bool _entering = false;
	private bool _texting = false;

	/// <summary>
	/// Seconds since the last random crime warning roll.
	/// </summary>
	private float _crimeMeterTimer = 0f;

	/// <summary>
	/// Added to the vehicle's canvas-local point, so the bubble sits beside the vehicle rather than
	/// on it.
	/// </summary>
	public Vector2 _kOffset = new Vector2(100f, 10f);

	public float PanelEnterSpeed = 400f;
	public float PanelEnterMinSpeed = 100f;

	public float PanelEnterDecceleration = 400f;

	/// <summary>
	/// Width and height from the scene layout, read in Awake before any animation changes them; the
	/// enter animation grows the width back to this.
	/// </summary>
	private Vector2 _defaultPanelSize = Vector2.zero;

	// override : Mono //////////////////////////////////////////////////////////
	protected override void Awake()
	{
		// Queues and dictionaries are created here so that Start and any early event handler find
		// them non-null.
		base.Awake();

		_rttr = transform as RectTransform;

		InitializeChatQueue();
		InitializeCooldownQueue();
		InitializeChats();
	}

	// private : Mono ///////////////////////////////////////////////////////////
	private void Start()
	{
		// Needs _datas and _chats from Awake; if either is null it returns and no chat can ever be
		// pushed.
		InitializeChatData();

		// Hide panel - default
		if (_panel != null)
		{
			_panel.SetActive(false);
		}

		// All three handlers only push to the queue, so events that arrive while a chat shows wait
		// there.
		EventManager.Instance.AddListener<EvntGameActionFeedback>(OnEvent);
		EventManager.Instance.AddListener<EvntGameCrimeLevel>(OnEvent);
		EventManager.Instance.AddListener<EvntGameStarChat>(OnEvent);
	}

	private void Update()
	{
		// Outside InGame nothing ages: waiting times, cooldowns and the crime timer freeze.
		// Coroutines already started keep running because Update does not drive them.
		if (CoreManager.Instance.Phase != Common.GamePhaseType.InGame)
		{
			return;
		}

		// Position runs first, while _showing still reflects the last frame. Queue handling may
		// then start a coroutine before this frame's waiting times are aged.
		CalculatePosition();
		UpdateChatQueue();
		UpdateCooldownQueue();

		// crime meter
		UpdateCrimeMeterChat();
	}

	// override : InGameBase ////////////////////////////////////////////////////
	protected override void Register()
	{
		Common.InGameGUIInfo info = new Common.InGameGUIInfo(gameObject, this);
		UIManager.Instance.RegisterIngameGUI(Common.InGameGUIType.FloatingChat, info);
	}

	public override void OnStartGame()
	{
		// Flags may be left set by coroutines that OnEndGame stopped midway; clearing them lets
		// the next chat begin with a full panel enter.
		_showing = false;
		_entering = false;
		_texting = false;
	}

	public override void OnEndGame()
	{
		// Stopping the coroutines can freeze the panel mid-animation, which is why the panel is
		// hidden below and the flags are reset in OnStartGame.
		StopAllCoroutines();

		if (_chatQueue != null)
		{
			if (_chatQueue.Count > 0)
			{
				_chatQueue.Clear();
			}
		}

		if (_cooldownQueue != null)
		{
			if (_cooldownQueue.Count > 0)
			{
				_cooldownQueue.Clear();
			}
		}

		if (_panel != null)
		{
			_panel.SetActive(false);
		}
	}

	// public : wrapping - UI export event ///////////////////////////////////////////////////
	public void ShowPanel()
	{
		if (_panel != null)
		{
			_panel.SetActive(true);
		}
	}

	public void HidePanel()
	{
		if (_panel != null)
		{
			_panel.SetActive(false);
		}
	}

	// private : chat queue //////////////////////////////////////////////////////////////////
	private void InitializeChatQueue()
	{
		_chatQueue = new List<ChatInfo>();
	}

	/// <summary>
	/// StartCoroutine runs PanelEnterProcess up to its first yield at once, so it pops the queue
	/// and sets _showing before this method continues, and the next frame takes the else branch.
	/// </summary>
	private void UpdateChatQueue()
	{
		if (_chatQueue == null)
		{
			return;
		}

		// operate chat showing process
		ChatInfo info;
		if (!_showing)
		{
			if (_chatQueue.Count > 0)
			{
				StartCoroutine(PanelEnterProcess());
			}
		}
		else
		{
			// Runs once the 2.5 s hold of the last chat has ended. If the queue is empty, _showing
			// turns false and the panel hides; the next push then plays the full enter animation
			// again.
			if (!_entering && !_texting)
			{
				// continuous chat
				_showing = PopFromChatQueue(out info);
				if (_showing)
				{
					StartCoroutine(ChangeChatProcess(info));
				}

				// panel off
				if (_panel != null)
				{
					_panel.SetActive(_showing);
				}
			}
		}

		// update waiting time
		for (int i = _chatQueue.Count - 1; i >= 0; --i)
		{
			info = _chatQueue[i];
			info.TimeElapsed += Time.deltaTime;
			_chatQueue[i] = info;

			if (info.TimeElapsed > info.WaitingTime)
			{
				_chatQueue.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Arguments left out are passed as zero.
	/// </summary>
	private void PushToChatQueue(ChatType chat_type)
	{
		PushToChatQueue(chat_type, 0, 0, 0, 0f);
	}

	private void PushToChatQueue(ChatType chat_type, int int_1)
	{
		PushToChatQueue(chat_type, int_1, 0, 0, 0f);
	}

	private void PushToChatQueue(ChatType chat_type, int int_1, int int_2, int int_3)
	{
		PushToChatQueue(chat_type, int_1, int_2, int_3, 0f);
	}

	private void PushToChatQueue(ChatType chat_type, float float_1)
	{
		PushToChatQueue(chat_type, 0, 0, 0, float_1);
	}

	/// <summary>
	/// A push is dropped when the same type is already queued, when the type has no data row, or
	/// when its category is cooling down. Cooldown starts only when a chat is displayed, so two
	/// types of one category can both be queued, and the second is still shown.
	/// </summary>
	private void PushToChatQueue(ChatType chat_type, int int_1, int int_2, int int_3, float float_1)
	{
		if (_datas == null)
		{
			return;
		}

		if (_chatQueue == null)
		{
			return;
		}

		if (IsExistInQueue(chat_type))
		{
			// ignore same chat type
			return;
		}

		GDEInGameChatData data;
		if (!_datas.TryGetValue(chat_type, out data))
		{
			return;
		}

		// block chat in cooldown queue
		if (IsExistInCooldownQueue(data.category))
		{
			return;
		}

		ChatInfo info;
		info = new ChatInfo();
		info.Type = chat_type;
		info.Category = data.category;
		info.Priority = data.priority;
		info.WaitingTime = data.waiting_time;
		info.CooldownTime = data.cooldown_time;

		info.Int1 = int_1;
		info.Int2 = int_2;
		info.Int3 = int_3;

		info.Float1 = float_1;

		info.TimeElapsed = 0f;

		_chatQueue.Add(info);
	}
	/// <summary>
	/// Takes the front entry, so chats show in push order; on failure info is left default and
	/// false is returned.
	/// </summary>
	private bool PopFromChatQueue(out ChatInfo info)
	{
		info = new ChatInfo();

		if (_chatQueue == null)
		{
			return false;
		}

		if (_chatQueue.Count <= 0)
		{
			return false;
		}

		info = _chatQueue[0];

		_chatQueue.RemoveAt(0);

		return true;
	}

	/// <summary>
	/// Linear scan of the queue by type.
	/// </summary>
	private bool IsExistInQueue(ChatType chat_type)
	{
		if (_chatQueue == null)
		{
			return false;
		}

		for (int i = 0; i < _chatQueue.Count; ++i)
		{
			if (_chatQueue[i].Type == chat_type)
			{
				return true;
			}
		}

		return false;
	}

	// private : cooldown queue ////////////////////////////////////////////////////////////
	private void InitializeCooldownQueue()
	{
		_cooldownQueue = new List<CooldownInfo>();
	}

	private void UpdateCooldownQueue()
	{
		if (_cooldownQueue == null)
		{
			return;
		}

		CooldownInfo info;

		// update cooldown time
		for (int i = _cooldownQueue.Count - 1; i >= 0; --i)
		{
			info = _cooldownQueue[i];
			info.TimeElapsed += Time.deltaTime;
			_cooldownQueue[i] = info;

			// A cooldown of zero still blocks its category until the next Update ages it.
			if (info.TimeElapsed > info.CooldownTime)
			{
				_cooldownQueue.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// If the category is already cooling down, its running timer is kept and not restarted.
	/// </summary>
	private void AddToCooldownQueue(int category, float cooldown_time)
	{
		if (_cooldownQueue == null)
		{
			return;
		}

		// chat in cooldown queue
		if (IsExistInCooldownQueue(category))
		{
			return;
		}

		// init
		CooldownInfo info;
		info = new CooldownInfo();
		info.Category = category;
		info.CooldownTime = cooldown_time;
		info.TimeElapsed = 0f;

		_cooldownQueue.Add(info);
	}

	/// <summary>
	/// Linear scan of the cooldown list by category.
	/// </summary>
	private bool IsExistInCooldownQueue(int category)
	{
		if (_cooldownQueue == null)
		{
			return false;
		}

		for (int i = 0; i < _cooldownQueue.Count; ++i)
		{
			if (_cooldownQueue[i].Category == category)
			{
				return true;
			}
		}

		return false;
	}

	// private : chat ////////////////////////////////////////////////////////////////////////
	private void InitializeChats()
	{
		// Each child lookup can fail independently; the fields stay null and every later use
		// checks them.
		_datas = new Dictionary<ChatType, GDEInGameChatData>();
		_chats = new Dictionary<ChatType, List<string>>();

		// panel
		Transform tr = transform.FindChild("Panel");
		if (tr != null)
		{
			_panel = tr.gameObject;
			_rttrPanel = tr as RectTransform;
			if (_rttrPanel != null)
			{
				// Captured before the enter animation first sets the width to zero.
				_defaultPanelSize = _rttrPanel.sizeDelta;
			}
		}

		// thumbnail
		tr = transform.FindChild("Panel/Thumbnail");
		if (tr != null)
		{
			_thumbnail = tr.gameObject;
		}

		// face
		tr = transform.FindChild("Panel/Thumbnail/Face");
		if (tr != null)
		{
			_imgFace = tr.GetComponent<UnityEngine.UI.Image>();
		}
		// police
		tr = transform.FindChild("Panel/Thumbnail/Backgrounds/Police");
		if (tr != null)
		{
			_policeThumbnailBack = tr.gameObject;
		}
		// star
		tr = transform.FindChild("Panel/Thumbnail/Backgrounds/Star");
		if (tr != null)
		{
			_starThumbnailBack = tr.gameObject;
		}


		// chat
		InitializeCurrentChat();
		InitializePrevChat();
	}

	/// <summary>
	/// The current slot shows the new chat; ChangeChatProcess draws the previous chat into the
	/// other slot.
	/// </summary>
	private void InitializeCurrentChat()
	{
		_currentChat = new ChatGUI();

		Transform tr = transform.FindChild("Panel/Chat/Current");
		if (tr != null)
		{
			_currentChat.Chat = tr.gameObject;
			_currentChat.RttrChat = tr as RectTransform;

			Transform chat = tr.FindChild("Normal");
			if (chat != null)
			{
				_currentChat.NormalChat = chat.gameObject;
				_currentChat.TxtNormalChat = chat.GetComponent<TextMeshProUGUI>();
			}

			chat = tr.FindChild("Star");
			if (chat != null)
			{
				_currentChat.StarChat = chat.gameObject;
			}

			Transform bgs = tr.FindChild("Star/Backgrounds");
			if (bgs != null)
			{
				// Only children named 1, 2 and 3 are added, in that order, so list index 0–2 is
				// the tier chosen in UpdateCurrentChat. If one of them isn't found, the later ones
				// shift down an index.
				_currentChat.StarBackgrounds = new List<GameObject>(bgs.childCount);

				chat = bgs.FindChild("1");
				if (chat != null)
				{
					_currentChat.StarBackgrounds.Add(chat.gameObject);
				}
				chat = bgs.FindChild("2");
				if (chat != null)
				{
					_currentChat.StarBackgrounds.Add(chat.gameObject);
				}
				chat = bgs.FindChild("3");
				if (chat != null)
				{
					_currentChat.StarBackgrounds.Add(chat.gameObject);
				}
			}

			chat = tr.FindChild("Star/Count");
			if (chat != null)
			{
				_currentChat.TxtStarChat = chat.GetComponent<TextMeshProUGUI>();
			}
		}
	}

	/// <summary>
	/// Same lookup as InitializeCurrentChat, under the Prev child.
	/// </summary>
	private void InitializePrevChat()
	{
		_prevChat = new ChatGUI();

		Transform tr = transform.FindChild("Panel/Chat/Prev");
		if (tr != null)
		{
			_prevChat.Chat = tr.gameObject;
			_prevChat.RttrChat = tr as RectTransform;

			Transform chat = tr.FindChild("Normal");
			if (chat != null)
			{
				_prevChat.NormalChat = chat.gameObject;
				_prevChat.TxtNormalChat = chat.GetComponent<TextMeshProUGUI>();
			}

			chat = tr.FindChild("Star");
			if (chat != null)
			{
				_prevChat.StarChat = chat.gameObject;
			}

			Transform bgs = tr.FindChild("Star/Backgrounds");
			if (bgs != null)
			{
				_prevChat.StarBackgrounds = new List<GameObject>(bgs.childCount);

				chat = bgs.FindChild("1");
				if (chat != null)
				{
					_prevChat.StarBackgrounds.Add(chat.gameObject);
				}
				chat = bgs.FindChild("2");
				if (chat != null)
				{
					_prevChat.StarBackgrounds.Add(chat.gameObject);
				}
				chat = bgs.FindChild("3");
				if (chat != null)
				{
					_prevChat.StarBackgrounds.Add(chat.gameObject);
				}
			}

			chat = tr.FindChild("Star/Count");
			if (chat != null)
			{
				_prevChat.TxtStarChat = chat.GetComponent<TextMeshProUGUI>();
			}
		}
	}

	private void InitializeChatData()
	{
		if (_datas == null)
		{
			return;
		}

		if (_chats == null)
		{
			return;
		}

		// A shared builder, cleared by setting Length to zero before each key.
		StringBuilder sb = ResourceManager.Instance.StringBuilder;
		if (sb == null)
		{
			return;
		}

		// localized data
		List<string> keys;
		if (!GDEDataManager.GetAllDataKeysBySchema("InGameChat", out keys))
		{
			return;
		}

		// make data
		for (int i = 0; i < keys.Count; ++i)
		{
			GDEInGameChatData data = new GDEInGameChatData(keys[i]);
			if (data == null)
			{
				continue;
			}
			// This row is skipped and gets no ChatType entry.
			if (data.Key.Equals("chat_none"))
			{
				continue;
			}

			// localized string data
			List<string> localized_keys = new List<string>(data.total_count);
			for (int j = 0; j < data.total_count; ++j)
			{
				sb.Length = 0;
				// For example, prefix "abc_" with total_count 3 gives the keys "abc_01", "abc_02"
				// and "abc_03".
				sb.AppendFormat("{0}{1:D2}", data.prefix, j + 1);

				localized_keys.Add(sb.ToString());
			}

			// add to container
			ChatType type = (ChatType)System.Enum.Parse(typeof(ChatType), data.chat_type);

			_datas.Add(type, data);
			_chats.Add(type, localized_keys);
		}
	}

	/// <summary>
	/// Star chats show the count and pick a background tier from Int2: below 6 gives index 0, 6 to
	/// 15 gives index 1, and 16 or more gives index 2. For example, a count of 10 activates only
	/// the second background. Other chats show a random localized line.
	/// </summary>
	private void UpdateCurrentChat(ChatInfo chat_info)
	{
		bool star_chat = chat_info.Type.Equals(ChatType.Star_Reward);

		// change
		if (star_chat)
		{
			if (_currentChat.NormalChat != null)
			{
				_currentChat.NormalChat.SetActive(false);
			}

			if (_currentChat.StarChat != null)
			{
				_currentChat.StarChat.SetActive(true);
			}

			if (_currentChat.TxtStarChat != null)
			{
				_currentChat.TxtStarChat.SetText(chat_info.Int2.ToString());
			}

			if (_currentChat.StarBackgrounds != null)
			{
				int index = 0;
				if (chat_info.Int2 < 6)
				{
					index = 0;
				}
				else if (chat_info.Int2 < 16)
				{
					index = 1;
				}
				else
				{
					index = 2;
				}

				GameObject go = null;
				for (int i = 0; i < _currentChat.StarBackgrounds.Count; ++i)
				{
					go = _currentChat.StarBackgrounds[i];
					if (go == null)
					{
						continue;
					}
					go.SetActive(i == index);
				}
			}
		}
		else
		{
			if (_currentChat.StarChat != null)
			{
				_currentChat.StarChat.SetActive(false);
			}

			if (_currentChat.NormalChat != null)
			{
				_currentChat.NormalChat.SetActive(true);
			}

			if (_currentChat.TxtNormalChat != null)
			{
				_currentChat.TxtNormalChat.SetText(PickChat(chat_info));
			}
		}
	}

	/// <summary>
	/// Same logic as UpdateCurrentChat on the previous slot. ChangeChatProcess passes the outgoing
	/// chat, and PickChat chooses anew, so with more than one line the outgoing text can differ
	/// from what was shown.
	/// </summary>
	private void UpdatePrevChat(ChatInfo chat_info)
	{
		bool star_chat = chat_info.Type.Equals(ChatType.Star_Reward);

		// change
		if (star_chat)
		{
			if (_prevChat.NormalChat != null)
			{
				_prevChat.NormalChat.SetActive(false);
			}

			if (_prevChat.StarChat != null)
			{
				_prevChat.StarChat.SetActive(true);
			}

			if (_prevChat.TxtStarChat != null)
			{
				_prevChat.TxtStarChat.SetText(chat_info.Int2.ToString());
			}

			if (_prevChat.StarBackgrounds != null)
			{
				int index = 0;
				if (chat_info.Int2 < 6)
				{
					index = 0;
				}
				else if (chat_info.Int2 < 16)
				{
					index = 1;
				}
				else
				{
					index = 2;
				}

				GameObject go = null;
				for (int i = 0; i < _prevChat.StarBackgrounds.Count; ++i)
				{
					go = _prevChat.StarBackgrounds[i];
					if (go == null)
					{
						continue;
					}
					go.SetActive(i == index);
				}
			}
		}
		else
		{
			if (_prevChat.StarChat != null)
			{
				_prevChat.StarChat.SetActive(false);
			}

			if (_prevChat.NormalChat != null)
			{
				_prevChat.NormalChat.SetActive(true);
			}

			if (_prevChat.TxtNormalChat != null)
			{
				_prevChat.TxtNormalChat.SetText(PickChat(chat_info));
			}
		}
	}

	/// <summary>
	/// Picks one key uniformly, since the integer Random.Range excludes its upper bound. Lookup
	/// problems return readable error text instead of throwing.
	/// </summary>
	private string PickChat(ChatInfo info)
	{
		if (_chats == null)
		{
			return "error chat - null container";
		}

		List<string> keys;
		if (!_chats.TryGetValue(info.Type, out keys))
		{
			return "error chat - chat type";
		}

		string key = keys[Random.Range(0, keys.Count)];

		string data = I2.Loc.ScriptLocalization.Get(key);
		if (string.IsNullOrEmpty(data))
		{
			return "error chat - localized data";
		}

		return data;
	}

	// private : coroutine ///////////////////////////////////////////////////////////////////
	private IEnumerator PanelEnterProcess()
	{
		if (_panel == null)
		{
			yield break;
		}

		if (_rttrPanel == null)
		{
			yield break;
		}

		// start - enter chat process
		ChatInfo info;
		_showing = PopFromChatQueue(out info);
		if (!_showing)
		{
			yield break;
		}
		_currentChatInfo = info; // current chat info update
		_entering = true;
		_panel.SetActive(true);

		// panel reset
		_rttrPanel.sizeDelta = new Vector2(0f, _defaultPanelSize.y);

		// thumbnail refresh
		if (_thumbnail != null)
		{
			_thumbnail.SetActive(true);
		}
		UpdateFace(info);

		// chat reset
		if (_currentChat.Chat != null)
		{
			_currentChat.Chat.SetActive(false);
		}
		if (_prevChat.Chat != null)
		{
			_prevChat.Chat.SetActive(false);
		}

		// pos
		if (_currentChat.RttrChat != null)
		{
			_currentChat.RttrChat.anchoredPosition = ChatCenterPosition;
		}

		// sound
		if (info.Type.Equals(ChatType.Star_Reward))
		{
			MasterAudio.PlaySoundAndForget("GUI_Ingame_Chat_Star");
		}
		else
		{
			MasterAudio.PlaySoundAndForget("GUI_Ingame_Chat_Normal");
		}

		// thumbnail face animation (wait)
		yield return new WaitForSeconds(0.25f);

		// enter process
		float decceleration = 0f;
		// With the defaults 400, 100 and 400, speed is 400 − 400t until t = 0.75 s, when the width
		// is about 187.5 units, and then stays at 100 per second. Clamp keeps the last step from
		// overshooting.
		while (_rttrPanel.sizeDelta.x < _defaultPanelSize.x)
		{
			decceleration += PanelEnterDecceleration * Time.deltaTime;
			float speed = Mathf.Max(PanelEnterSpeed - decceleration, PanelEnterMinSpeed);
			float amount = speed * Time.deltaTime;

			float width = Mathf.Clamp(_rttrPanel.sizeDelta.x + amount, 0f, _defaultPanelSize.x);
			_rttrPanel.sizeDelta = new Vector2(width, _defaultPanelSize.y);

			yield return null;
		}
		// Snaps to the exact size, since the loop leaves width equal to the target only through
		// the clamp.
		_rttrPanel.sizeDelta = _defaultPanelSize;
		_entering = false;
		_texting = true;

		// start - show chat process
		if (_currentChat.Chat != null)
		{
			_currentChat.Chat.SetActive(true);
		}
		UpdateCurrentChat(info);

		// add to cooldown queue
		AddToCooldownQueue(info.Category, info.CooldownTime);

		// send event
		if (info.Type.Equals(ChatType.Star_Reward))
		{
			SendStarChatEvent(info.Int1);
		}

		// show chat (wait)
		yield return new WaitForSeconds(2.5f);

		_texting = false;
	}

	// continuous chat coroutine ( no panel animation )
	private IEnumerator ChangeChatProcess(ChatInfo chat_info)
	{
		// start - enter chat process
		_texting = true;

		// thumbnail refresh
		UpdateFace(chat_info);

		// data input but not show (hide process)
		UpdatePrevChat(_currentChatInfo);
		UpdateCurrentChat(chat_info);
		_currentChatInfo = chat_info; // current chat info update

		if (_currentChat.Chat != null)
		{
			_currentChat.Chat.SetActive(true);
		}
		if (_prevChat.Chat != null)
		{
			_prevChat.Chat.SetActive(true);
		}

		// set to actual initial pos ( before previous hide done )
		if (_prevChat.RttrChat != null)
		{
			_prevChat.RttrChat.anchoredPosition = ChatCenterPosition;
		}
		if (_currentChat.RttrChat != null)
		{
			_currentChat.RttrChat.anchoredPosition = CurrentChatStartPosition;
		}

		// sound
		if (chat_info.Type.Equals(ChatType.Star_Reward))
		{
			MasterAudio.PlaySoundAndForget("GUI_Ingame_Chat_Star");
		}
		else
		{
			MasterAudio.PlaySoundAndForget("GUI_Ingame_Chat_Normal");
		}

		// hide prev, show current
		bool done_prev = false;
		bool done_current = false;

		float decceleration = 0f;
		// The loop ends when both slots arrive; a slot without a RectTransform counts as arrived
		// at once.
		while (!done_prev || !done_current)
		{
			decceleration += ChatMoveDecceleration * Time.deltaTime;
			float speed = Mathf.Max(ChatMoveSpeed - decceleration, ChatMoveMinSpeed);
			float amount = speed * Time.deltaTime;

			// hide prev
			if (!done_prev)
			{
				if (_prevChat.RttrChat != null)
				{
					Vector2 cap = _prevChat.RttrChat.anchoredPosition;
					float x = PrevChatDestPosition.x;
					// Y only grows toward the target. If the start is already above it, Min sets
					// it to the target on the first frame and it finishes.
					float y = Mathf.Min(cap.y + amount, PrevChatDestPosition.y);
					_prevChat.RttrChat.anchoredPosition = new Vector2(x, y);

					// Within 2 units the slot snaps exactly to the target, which stops the loop
					// waiting on tiny minimum-speed steps.
					if (Mathf.Abs(y - PrevChatDestPosition.y) < 2f)
					{
						_prevChat.RttrChat.anchoredPosition = PrevChatDestPosition;
						done_prev = true;
					}
				}
				else
				{
					done_prev = true;
				}
			}

			// show current
			if (!done_current)
			{
				if (_currentChat.RttrChat != null)
				{
					Vector2 cap = _currentChat.RttrChat.anchoredPosition;
					float x = CurrentChatStartPosition.x;
					float y = Mathf.Min(cap.y + amount, ChatCenterPosition.y);
					_currentChat.RttrChat.anchoredPosition = new Vector2(x, y);

					if (Mathf.Abs(y - ChatCenterPosition.y) < 2f)
					{
						_currentChat.RttrChat.anchoredPosition = ChatCenterPosition;
						done_current = true;
					}
				}
				else
				{
					done_current = true;
				}
			}

			yield return null;
		}

		// prev finalize
		if (_prevChat.Chat != null)
		{
			// The outgoing slot stays visible until both moves end, then hides.
			_prevChat.Chat.SetActive(false);
		}

		// add to cooldown queue
		AddToCooldownQueue(chat_info.Category, chat_info.CooldownTime);

		// send event
		if (chat_info.Type.Equals(ChatType.Star_Reward))
		{
			SendStarChatEvent(chat_info.Int1);
		}

		// show chat (wait)
		yield return new WaitForSeconds(2.5f);

		_texting = false;
	}

	/// <summary>
	/// Only runs while a chat shows. velocity starts at zero on each call, so SmoothDamp carries no
	/// speed between frames and each frame takes a fresh damped step with a 0.1 s smooth time. If
	/// the screen point falls outside the canvas conversion, the bubble keeps its last position.
	/// </summary>
	private void CalculatePosition()
	{
		if (!_showing)
		{
			return;
		}

		Vector3 position = GameManager.Instance.GetVehiclePosition();

		RectTransform rttr_canvas = UIManager.Instance.RttrCanvas3D;
		Vector2 screen_point = RectTransformUtility.WorldToScreenPoint(Camera.main, position);

		Vector2 local_pos = Vector2.zero;
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rttr_canvas, screen_point, null, out local_pos))
		{
			return;
		}

		Vector3 velocity = Vector3.zero;
		Vector3 src = _rttr.localPosition;
		Vector2 dest = local_pos + _kOffset;

		_rttr.localPosition = Vector3.SmoothDamp(src, dest, ref velocity, 0.1f);
	}

	private void UpdateFace(ChatInfo chat_info)
	{
		// Police warnings use PoliceSprite with the police background, and star chats use the icon
		// at Int3 with the star background. Every other type gets a random icon index from 0 to 35
		// and neither background.
		switch (chat_info.Type)
		{
			case ChatType.CM_Police_Warning_Low:
			case ChatType.CM_Police_Warning_Mid:
			case ChatType.CM_Police_Warning_High:
				{
					if (_imgFace != null)
					{
						_imgFace.sprite = PoliceSprite;
					}
					if (_policeThumbnailBack != null)
					{
						_policeThumbnailBack.SetActive(true);
					}
					if (_starThumbnailBack != null)
					{
						_starThumbnailBack.SetActive(false);
					}
				}
				break;

			case ChatType.Star_Reward:
				{
					if (_imgFace != null)
					{
						_imgFace.sprite = ResourceManager.Instance.GetViewerIcon(chat_info.Int3);
					}
					if (_starThumbnailBack != null)
					{
						_starThumbnailBack.SetActive(true);
					}
					if (_policeThumbnailBack != null)
					{
						_policeThumbnailBack.SetActive(false);
					}
				}
				break;

			default:
				{
					if (_imgFace != null)
					{
						_imgFace.sprite = ResourceManager.Instance.GetViewerIcon(Random.Range(0, 36));
					}
					if (_starThumbnailBack != null)
					{
						_starThumbnailBack.SetActive(false);
					}
					if (_policeThumbnailBack != null)
					{
						_policeThumbnailBack.SetActive(false);
					}
				}
				break;
		}
	}

	// crime meter logic /////////////////////////////////////////////////////////////////////
	private void UpdateCrimeMeterChat()
	{
		_crimeMeterTimer += Time.deltaTime;
		if (_crimeMeterTimer > 10f)
		{
			_crimeMeterTimer = 0f;

			int crime = GameManager.Instance.CrimeLevel;
			int random = 15 + (crime * 10);
			if (Random.Range(0, 100) < random)
			{
				AddCrimeMeterChat(crime);
			}
		}
	}

	/// <summary>
	/// Levels 2–3 push the low warning, 4–5 the mid warning and 6 or more the high warning.
	/// </summary>
	private void AddCrimeMeterChat(int crime_level)
	{
		if (crime_level <= 1)
		{
			return;
		}

		if (crime_level <= 3)
		{
			PushToChatQueue(ChatType.CM_Police_Warning_Low);
		}
		else if (crime_level <= 5)
		{
			PushToChatQueue(ChatType.CM_Police_Warning_Mid);
		}
		else
		{
			PushToChatQueue(ChatType.CM_Police_Warning_High);
		}
	}

	// others ////////////////////////////////////////////////////////////////////////////////
	private void SendStarChatEvent(int identifier)
	{
		EvntGameStarChatDisplayed e = EventManager.Instance.GetEvent<EvntGameStarChatDisplayed>();
		if (e == null)
		{
			return;
		}

		// source
		RectTransform rttr_src = _currentChat.RttrChat;

		// dest
		RectTransform rttr_dest = UIManager.Instance.RttrParticles;

		Vector2 source_location = MathUtility.ConvertAnchoredPosition(rttr_src, rttr_dest);

		e.Identifier = identifier;
		e.SourceLocation = source_location;
		EventManager.Instance.QueueEvent(e);
	}

	// event handler /////////////////////////////////////////////////////////////////////////
	private void OnEvent(EvntGameActionFeedback e)
	{
		switch (e.Type)
		{
			//Action Feedback : Attentionist
			case Common.ActionFeedbackType.NearMiss:
				{
					PushToChatQueue(ChatType.AF_Attention_NearMiss);
				}
				break;

			case Common.ActionFeedbackType.Damage_Flame:
				{
					PushToChatQueue(ChatType.AF_Attention_DamageFlame);
				}
				break;

			case Common.ActionFeedbackType.Damage_Explosion:
				{
					PushToChatQueue(ChatType.AF_Attention_DamageExplosion);
				}
				break;

			case Common.ActionFeedbackType.Damage_Poision:
				{
					PushToChatQueue(ChatType.AF_Attention_DamagePoison);
				}
				break;

			case Common.ActionFeedbackType.Damage_Crash:
				{
					PushToChatQueue(ChatType.AF_Attention_DamageCrash);
				}
				break;

			case Common.ActionFeedbackType.Pass_Trap:
				{
					PushToChatQueue(ChatType.AF_Attention_PassTrap);
				}
				break;

			case Common.ActionFeedbackType.Jump_Distance:
				{
					PushToChatQueue(ChatType.AF_Attention_JumpDistance);
				}
				break;

			//Action Feedback : Destructionist
			case Common.ActionFeedbackType.Destruction_Bomb:
				{
					PushToChatQueue(ChatType.AF_Devastator_Bomb);
				}
				break;

			case Common.ActionFeedbackType.Destruction_Tree:
				{
					PushToChatQueue(ChatType.AF_Devastator_Tree);
				}
				break;

			case Common.ActionFeedbackType.Destruction_Env:
				{
					PushToChatQueue(ChatType.AF_Devastator_Env);
				}
				break;

			case Common.ActionFeedbackType.Destruction_Fence:
				{
					PushToChatQueue(ChatType.AF_Devastator_Fence);
				}
				break;

			//Action Feedback : Criminal
			case Common.ActionFeedbackType.Eliminate_Police:
				{
					PushToChatQueue(ChatType.AF_Criminal_EliminatePolice);
				}
				break;

			case Common.ActionFeedbackType.Eliminate_Hostile_Citizen:
				{
					PushToChatQueue(ChatType.AF_Criminal_EliminateHostileCitizen);
				}
				break;
		}
	}

	/// <summary>
	/// A crime level event pushes a warning at once, skipping the random roll but using the same
	/// level bands.
	/// </summary>
	private void OnEvent(EvntGameCrimeLevel e)
	{
		AddCrimeMeterChat(e.Level);
	}

	/// <summary>
	/// Identifier goes into Int1, Count into Int2 and IconIndex into Int3, where the coroutines,
	/// UpdateCurrentChat and UpdateFace read them.
	/// </summary>
	private void OnEvent(EvntGameStarChat e)
	{
		PushToChatQueue(ChatType.Star_Reward, e.Identifier, e.Count, e.IconIndex);
	}
}
