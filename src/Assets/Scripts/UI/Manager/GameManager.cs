/*
 * Runs one in-game session as a Unity component. It loads and tracks the player vehicle and moves
 * from a Ready countdown into an InProgress phase. While in progress, each frame it accumulates
 * mileage, checks the arrest and fall conditions for game over, spawns pooled enemies according to
 * crime level, raises crime score over time, grows the viewer count and rolls random star chats.
 * Stars and likes are never added directly: the Process methods queue an obtain-money event, and
 * the counters change only when an EvntGameObtainMoneyParticle comes back to this class. Other
 * code reaches it through the static Instance and the listeners registered in Start; ResetManager
 * clears session state, and an EvntGameStartProcess Done event restarts the Ready phase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Linq;

using DarkTonic.MasterAudio;

using GameDataEditor;

using UnityStandardAssets.ImageEffects;

public class GameManager : MonoBehaviour {

	private static GameManager _instance;
	/// <summary>
	/// Drives Update: None after ResetManager, Ready after the start event, InProgress after the
	/// countdown, and GameOver once ProcessGameOver runs. Only Ready and InProgress do per-frame
	/// work.
	/// </summary>
	private Common.InGamePhaseType _phase;
	/// <summary>
	/// Only read by IsPlaying. Update never checks it; paused frames stop advancing because the
	/// pause handler sets Time.timeScale to 0, which makes Time.deltaTime zero.
	/// </summary>
	private bool _pause;

	/// <summary>
	/// Seconds spent InProgress. It also gates star chats, which start after 20 s, and picks the
	/// star chat tier at the 90 s and 210 s boundaries.
	/// </summary>
	private float _gameTimer;
	
	private readonly float _kReadyDuration = 7.0f;
	private float _readyTimer;

	/// <summary>
	/// Mileage is sampled every 0.2 s instead of every frame, so each sample measures a straight
	/// chord between two positions.
	/// </summary>
	private readonly float _kMileageCalculationPeriod = 0.2f;

	private BlurOptimized _blurEffect;
	/// <summary>
	/// One builder shared by LoadVehicle, SpawnHostileCitizens and any caller of the StringBuilder
	/// property. Every user resets Length to 0 first, so its contents are only valid until the next
	/// use.
	/// </summary>
	private StringBuilder _sb;

	private Transform _trCitizens;
	private Transform _trVehicles;
	private Transform _trEffects;
	private Transform _trItems;
	private Transform _trProjectiles;
	private Transform _trTiles;

	private GameObject _vehicle;
	private Transform _trPlayerVehicle;
	/// <summary>
	/// Captured once in LoadVehicle and used by IgnoreCollisionWithPlayerVehicle.
	/// </summary>
	private Collider[] _vehicleColliders;
	private VehicleController _vc;
	private PlayerController _pc;
	/// <summary>
	/// World-space box built by CalculateVehicleSize from the renderers under the vehicle's "Mesh"
	/// child.
	/// </summary>
	private Bounds _vehicleBounds;

	/// <summary>
	/// Taken from "/BaseCamp/Start Location" in Awake; LoadVehicle refuses to spawn without it.
	/// </summary>
	private Transform _vehicleStartLocation;

	/// <summary>
	/// Keyed by the caller's instance id. Each entry reserves a circle of Radius around Location,
	/// optionally tied to a Target object.
	/// </summary>
	private Dictionary<int, AttackLocationInfo> _attackLocations;

	/// <summary>
	/// Three fixed slots from InitializeAircraftFormations. Because the entries are structs,
	/// changing an Owner means writing the entry back into the list.
	/// </summary>
	private List<AircraftFormationOffsetInfo> _aircraftOffests;

	/// <summary>
	/// Live spawned enemies, keyed by the Identifier issued by WorldManager at spawn. Entries are
	/// removed on death and disappear events and returned to the pool on reset.
	/// </summary>
	private Dictionary<int, GameObject> _hostileCitizens;
	private Dictionary<HCType, HostileCitizenInfo> _hostileCitizensLookup;
	/// <summary>
	/// Parallel to _hcSpawnWeightCache: index i of one list pairs with index i of the other. Both
	/// are rebuilt on every spawn tick.
	/// </summary>
	private List<GDEHostileCitizenData> _hcSpawnCache;
	private List<int> _hcSpawnWeightCache;
	private float _hostileTimer;

	/// <summary>
	/// Vehicle position at the last mileage sample, seeded in LoadVehicle.
	/// </summary>
	private Vector3 _lastVehiclePosition;

	private float _mileageTimer;
	/// <summary>
	/// Distance driven since the current arrest started. It is zeroed when an arrest starts or is
	/// cancelled, and more than 10 units of it lets the vehicle escape.
	/// </summary>
	private float _mileageOfGameOver;
	private float _mileage;
	
	/// <summary>
	/// Together with _arrestTimer, this forms the state machine run by CheckGameOver.
	/// </summary>
	private bool _arresting;
	private float _arrestTimer;

	private float _heightCheckTimer;

	private int _crimeScore;
	private int _crimeLevel;
	private float _crimeScoreTimer;

	/// <summary>
	/// Over time alone the score grows by 10 every 3 s. Level 1's threshold of 50 is passed on the
	/// sixth tick (60 &gt; 50), about 18 s in.
	/// </summary>
	private readonly float _kTimeCrimeScoreTick = 3.0f;
	private readonly int _kTimeCrimeScorePerTick = 10;

	private Dictionary<Common.ActionCategory, Common.ActionProgressInfo> _actionProgresses;

	/// <summary>
	/// Factors of the progress formula in CalculateActionProgressMax: round((A*level)^2 + B).
	/// </summary>
	private readonly float _kActionProgressFactorA = 1.1f;
	private readonly float _kActionProgressFactorB = 9.0f;

	private int _viewerCount;
	/// <summary>
	/// Fractional viewers carried between the one-second viewer ticks, so an increment such as 2.5
	/// per second still adds up to whole viewers.
	/// </summary>
	private float _viewerRemainder;
	private int _currentStar;
	private int _currentLike;

	/// <summary>
	/// A struct held in a field, so the += in UpdateStar and the assignments in ResetManager change
	/// the field itself. The getters return plain ints.
	/// </summary>
	private StarIncomeCounter _starIncomeCounter;

	private float _viewerIncrement;
	private float _viewerTimer;
	private float _viewerIncrementTimer;

	private int _starChatIndex;
	private int _starChatTotal;
	/// <summary>
	/// Both timers count time since the last star chat roll; _starChatDuration is the random wait
	/// before the next roll.
	/// </summary>
	private float _starChatTimer;
	private float _starChatDuration;

	/// <summary>
	/// Pending star chats, mapping chat id to star count, until an EvntGameStarChatDisplayed pays
	/// them out.
	/// </summary>
	private Dictionary<int, int> _starChats;

	/// <summary>
	/// Reused dictionary for the end-of-game analytics event, so a new one is not allocated per
	/// game.
	/// </summary>
	private Dictionary<string, object> _analyticsCache;
	

	/// <summary>
	/// Lazily finds the scene's GameManager and caches it. While none exists it returns null and
	/// searches again on every call.
	/// </summary>
	public static GameManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(GameManager)) as GameManager;
			}
			return _instance;
		}
	}

	public Common.InGamePhaseType Phase {
		get {
			return _phase;
		}
	}

	public bool GameOver {
		get {
			return _phase == Common.InGamePhaseType.GameOver;
		}
	}

	/// <summary>
	/// Reflects only the pause flag, not the phase, so it is true during Ready and GameOver as
	/// well.
	/// </summary>
	public bool IsPlaying {
		get {
			return !_pause;
		}
	}

	public GameObject PlayerVehicle {
		get {
			return _vehicle;
		}
	}

	public Bounds VehicleBounds {
		get {
			return _vehicleBounds;
		}
	}

	public Transform VehicleTransform {
		get {
			return _trPlayerVehicle;
		}
	}
	
	public Transform ParentCitizens {
		get {
			return _trCitizens;
		}
	}

	public Transform ParentVehicles {
		get {
			return _trVehicles;
		}
	}

	public Transform ParentEffects {
		get {
			return _trEffects;
		}
	}

	public Transform ParentItems {
		get {
			return _trItems;
		}
	}

	public Transform ParentProjectiles {
		get {
			return _trProjectiles;
		}
	}

	public Transform ParentTiles {
		get {
			return _trTiles;
		}
	}

	/// <summary>
	/// This and the following pass-through getters return 0 or null instead of throwing when the
	/// player or vehicle was never found or loaded.
	/// </summary>
	public int AmmoCount {
		get {
			if (_pc == null) {
				return 0;
			}
			return _pc.AmmoCount;
		}
	}

	public VehicleController VehicleController {
		get {
			return _vc;
		}
	}

	public float VehicleSteering {
		get {
			if (_vc == null) {
				return 0.0f;
			}
			return _vc.Steering;
		}
	}

	public int PlayerHealth {
		get {
			if (_pc == null) {
				return 0;
			}
			return _pc.Health;
		}
	}

	public float GameTime {
		get {
			return _gameTimer;
		}
	}

	public float Mileage {
		get {
			return _mileage;
		}
	}

	public int CrimeLevel {
		get {
			return _crimeLevel;
		}
	}

	public StringBuilder StringBuilder {
		get {
			return _sb;
		}
	}

	public int CurrentViewerCount {
		get {
			return _viewerCount;
		}
	}

	public int CurrentStarCount {
		get {
			return _currentStar;
		}
	}	

	public int CurrentLikeCount {
		get {
			return _currentLike;
		}
	}

	public float ViewerIncrement {
		get {
			return _viewerIncrement;
		}
	}

	/// <summary>
	/// The four StarIncome getters break the star total down by source, as tallied in UpdateStar.
	/// Stars with any other source count only toward CurrentStarCount.
	/// </summary>
	public int StarIncomeActionProgress {
		get {
			return _starIncomeCounter.ActionProgress;
		}
	}

	public int StarIncomeMapItem {
		get {
			return _starIncomeCounter.MapItem;
		}
	}

	public int StarIncomeViewer {
		get {
			return _starIncomeCounter.Viewer;
		}
	}

	public int StarIncomeSkill {
		get {
			return _starIncomeCounter.Skill;
		}
	}

	/// <summary>
	/// Looks up scene objects by fixed hierarchy paths. A missing object leaves its field null, and
	/// the null checks elsewhere tolerate that. The collections are created here, before the
	/// initializers that fill them.
	/// </summary>
	void Awake() {
		GameObject player = GameObject.Find("/Game Objects/Player");
		if (player != null) {
			_pc = player.GetComponent<PlayerController>();
		}

		_sb = new StringBuilder();
		
		GameObject vehicleStartLocationGO = GameObject.Find("/BaseCamp/Start Location");
		if (vehicleStartLocationGO != null) {
			_vehicleStartLocation = vehicleStartLocationGO.transform;
		}

		_starIncomeCounter = new StarIncomeCounter();

		_attackLocations = new Dictionary<int, AttackLocationInfo>();

		_actionProgresses = new Dictionary<Common.ActionCategory, Common.ActionProgressInfo>();

		_analyticsCache = new Dictionary<string, object>();

		InitializeGameObjectParents();
		InitializeCamera();
		InitializeCrimeScore();
		
		InitializeHostileCitizens();
		InitializeAircraftFormations();
		
		InitializeStarChat();
	}

	/// <summary>
	/// Each event type is routed to the OnEvent overload that takes that type; C# overload
	/// resolution picks the handler from the generic argument.
	/// </summary>
	void Start() {
		EventManager.Instance.AddListener<EvntGameActionCategoryLevelUp>(OnEvent);
		EventManager.Instance.AddListener<EvntGameActionFeedback>(OnEvent);
		EventManager.Instance.AddListener<EvntGameDestroyCityObject>(OnEvent);
		EventManager.Instance.AddListener<EvntGameExplosion>(OnEvent);
		EventManager.Instance.AddListener<EvntGameGetMapItem>(OnEvent);
		EventManager.Instance.AddListener<EvntGameLifeSteal>(OnEvent);
		EventManager.Instance.AddListener<EvntGameObtainMoneyParticle>(OnEvent);
		EventManager.Instance.AddListener<EvntGameObtainViewerParticle>(OnEvent);
		EventManager.Instance.AddListener<EvntGamePause>(OnEvent);
		EventManager.Instance.AddListener<EvntGameResume>(OnEvent);
		EventManager.Instance.AddListener<EvntGameStarChatDisplayed>(OnEvent);
		EventManager.Instance.AddListener<EvntGameStartProcess>(OnEvent);

		EventManager.Instance.AddListener<EvntCitizenDead>(OnEvent);
		EventManager.Instance.AddListener<EvntHostileCitizenDisappear>(OnEvent);
		EventManager.Instance.AddListener<EvntPlayerInvincible>(OnEvent);
		EventManager.Instance.AddListener<EvntPlayerSkillScore>(OnEvent);
		EventManager.Instance.AddListener<EvntPlayerUpdateHealth>(OnEvent);
	}

	/// <summary>
	/// Phases other than Ready and InProgress, including GameOver, do nothing per frame.
	/// </summary>
	void Update() {
		switch (_phase) {
			case Common.InGamePhaseType.Ready:
			UpdateForReady();
			break;
			case Common.InGamePhaseType.InProgress:
			UpdateForInProgress();
			break;
		}
	}

	void OnDrawGizmos() {
		if (_phase != Common.InGamePhaseType.InProgress) {
			return;
		}

		if (_trPlayerVehicle == null) {
			return;
		}

		// Draws the same ring radius that SearchSpawnLocation uses. At speed 100 the radius is 70
		// + 15 = 85.
		float detecting_radius = 70.0f + GetVehicleSpeed() * 0.15f;
		DebugUtility.DrawCircleGizmo(_trPlayerVehicle.position,
		                                            1.0f,
		                                            detecting_radius,
		                                            Color.white);
	}

	/// <summary>
	/// Sends an InProgress ready event every frame so the UI can show the remaining time. For
	/// example, at _readyTimer 3 the event carries 7 - 3 = 4 s. Once the timer passes 7 s, the
	/// phase switches to InProgress and an End event is sent.
	/// </summary>
	void UpdateForReady() {
		_readyTimer += Time.deltaTime;

		if (_readyTimer > _kReadyDuration) {
			_readyTimer = 0.0f;

			_phase = Common.InGamePhaseType.InProgress;

			MasterAudio.PlaySoundAndForget("GUI_Ingame_OnAir");

			SendReadyProcessEvent(EvntGameInGameReadyProcess.PhaseType.End);

		} else {
			SendReadyProcessEvent(EvntGameInGameReadyProcess.PhaseType.InProgress);
		}
	}

	/// <summary>
	/// Mileage is updated before CheckGameOver so an arrest escape is judged on the newest
	/// distance.
	/// </summary>
	void UpdateForInProgress() {
		_gameTimer += Time.deltaTime;

		CalculateMileage();

		CheckGameOver();

		SpawnHostileCitizens();

		UpdateTimeCrimeScore();

		UpdateViewer();

		UpdateStarChat();
	}

	public void PhotoCamera() {
		// Starting by name lets a running copy be stopped first, so two copies never fight over
		// Time.timeScale.
		StopCoroutine ("PhotoCameraProcess");
		StartCoroutine ("PhotoCameraProcess");
	}

	IEnumerator PhotoCameraProcess() {
		GameObject cam = CoreManager.Instance.GameCameraObject;
		GameObject photo = CoreManager.Instance.PhotoCameraObject;
		if (photo != null) {
			photo.SetActive (true);
		}

		UIManager.Instance.HideAllInGameGUI ();

		// The loop counts unscaled time, so the half-speed slow motion lasts 1.5 real seconds. The
		// following WaitForSeconds uses scaled time, which is back at 1 by then.
		Time.timeScale = 0.5f;
		float timeElapsed = 0.0f;
		while (timeElapsed < 1.5f) {
			timeElapsed += Time.unscaledDeltaTime;
			yield return null;
		}
		Time.timeScale = 1.0f;

		yield return new WaitForSeconds (0.5f);

		if (cam != null) {
			cam.SetActive (true);
		}

		if (photo != null) {
			photo.SetActive (false);
		}

		UIManager.Instance.ShowAllInGameGUI ();
	}
	
	/// <summary>
	/// Adds a fixed 10000 viewers without the platform cap that UpdateViewer and the viewer
	/// particle handler apply.
	/// </summary>
	public void AddViewer() {
		int amount = 10000;
		_viewerCount += amount;
		
		SendViewerUpdateEvent(amount);
	}
	
	public void AddStaDebug() {
		// Shares the id counter with the real star chats, so ids stay unique. The integer
		// Random.Range excludes its upper bound: amounts run 1–34 and icons 0–35.
		int id = ++_starChatIndex;
		
		int amount = UnityEngine.Random.Range(1, 35);
		int icon_index = UnityEngine.Random.Range(0, 36);
		
		AddStarChat(id, amount);
		
		SendStarChatEvent(id, amount, icon_index);
	}
	
	public void AddLikeDebug() {
		if (_trPlayerVehicle == null) {
			return;
		}
		
		ProcessLike(1000, _trPlayerVehicle.position);
	}

	/// <summary>
	/// Returns the manager to a blank session: the phase goes to None, the vehicle is destroyed,
	/// reservations and formation slots are released, pooled enemies are returned, and counters are
	/// zeroed. Crime level restarts at 1, not 0.
	/// </summary>
	public void ResetManager() {
		_phase = Common.InGamePhaseType.None;

		_pause = false;

		if (_blurEffect != null) {
			_blurEffect.enabled = false;
		}

		if (_vehicle != null) {
			Destroy(_vehicle);
			_vehicle = null;
		}

		_trPlayerVehicle = null;
		_vc = null;

		if (_attackLocations != null) {
			_attackLocations.Clear();
		}

		if (_aircraftOffests != null) {
			// List entries are struct copies, so each cleared copy must be stored back or the
			// Owner would stay set.
			for (int i=0; i<_aircraftOffests.Count; i++) {
				AircraftFormationOffsetInfo info = _aircraftOffests[i];
				info.Owner = null;
				_aircraftOffests[i] = info;
			}
		}

		if (_hostileCitizens != null) {
			// Objects go back to the pool before the dictionary is cleared; clearing first would
			// lose the references.
			foreach (GameObject hc in _hostileCitizens.Values) ObjectPoolManager.Instance.ReturnGameObject(hc);
			_hostileCitizens.Clear();
		}
	
		if (_hcSpawnCache != null) {
			_hcSpawnCache.Clear();
		}

		if (_hcSpawnWeightCache != null) {
			_hcSpawnWeightCache.Clear();
		}

		if (_analyticsCache != null) {
			_analyticsCache.Clear();
		}

		_hostileTimer = 0.0f;

		_gameTimer = 0.0f;
		
		_lastVehiclePosition = Vector3.zero;
		
		_mileageTimer = 0.0f;
		_mileageOfGameOver = 0.0f;
		_mileage = 0.0f;
		
		_arresting = false;
		_arrestTimer = 0.0f;

		_heightCheckTimer = 0.0f;

		_crimeScore = 0;
		_crimeLevel = 1;
		_crimeScoreTimer = 0.0f;

		_viewerCount = 0;
		_currentStar = 0;
		_currentLike = 0;

		// Writes through the struct field directly; going through a copy would leave the counters
		// unchanged.
		_starIncomeCounter.ActionProgress = 0;
		_starIncomeCounter.MapItem = 0;
		_starIncomeCounter.Viewer = 0;
		_starIncomeCounter.Skill = 0;

		_starChatIndex = 0;
		_starChatTotal = 0;

		_starChatTimer = 0.0f;
		_starChatDuration = 0.0f;

		if (_starChats != null) {
			_starChats.Clear();
		}
	}

	/// <summary>
	/// Builds the Resources path from the vehicle's prefab_id, used as both the folder and the file
	/// name; for example, "X" gives "Prefabs/Vehicles/X/X". It returns null when the start
	/// location, the vehicle data or the prefab is missing. On success it caches the transform,
	/// controller and colliders and announces the vehicle.
	/// </summary>
	public GameObject LoadVehicle() {
		if (_vehicleStartLocation == null) {
			Debug.LogError("There is no vehicle start location");
			return null;
		}

		GDEVehicleData data = CoreManager.Instance.CurrentVehicleData;
		if (data == null) {
			return null;
		}

		_sb.Length = 0;
		_sb.AppendFormat("Prefabs/Vehicles/{0}/{1}", data.prefab_id, data.prefab_id);

		GameObject obj = Resources.Load<GameObject>(_sb.ToString());
		if (obj == null) {
			return null;
		}

		_vehicle = (GameObject)Instantiate(obj);
		if (_vehicle == null) {
			return null;
		}

		_trPlayerVehicle = _vehicle.transform;

		_vc = _vehicle.GetComponent<VehicleController>();

		_vehicleColliders = _vehicle.GetComponentsInChildren<Collider>();

		// Runs before the vehicle is moved, so the bounds reflect the pose the prefab is
		// instantiated in rather than the start location.
		CalculateVehicleSize();

		_vehicle.transform.position = _vehicleStartLocation.position;
		_vehicle.transform.rotation = _vehicleStartLocation.rotation;

		// Seeding here keeps the first mileage sample from counting the jump from the old position
		// to the start location.
		_lastVehiclePosition = _vehicle.transform.position;
		
		SendVehicleSelectionEvent(_vehicle);

		return _vehicle;
	}

	public Common.Coord GetPlayerCoord() {
		if (_pc != null) {
			return _pc.CurrentCoord;
		}
		return Common.Coord.Zero;
	}

	public Vector3 GetVehiclePosition() {
		if (_trPlayerVehicle == null) {
			return Vector3.zero;
		}
		return _trPlayerVehicle.position;
	}
	   
	public float GetVehicleSpeed() {
		if (_vc == null) {
			return 0.0f;
		}
		return _vc.Speed;
	}

	public float GetVehicleOriginalMaxSpeed() {
		if (_vc == null) {
			return 0.0f;
		}
		return _vc.OriginalMaxSpeed;
	}

	public float GetVehicleMaxSpeed() {
		if (_vc == null) {
			return 0.0f;
		}
		return _vc.MaxSpeed;
	}

	public Vector3 GetVehicleForwardDirection() {
		if (_trPlayerVehicle == null) {
			return Vector3.zero;
		}
		return _trPlayerVehicle.forward;
	}

	public Vector3 GetVehicleRightDirection() {
		if (_trPlayerVehicle == null) {
			return Vector3.zero;
		}
		return _trPlayerVehicle.right;
	}

	/// <summary>
	/// Applies Physics.IgnoreCollision between the given collider and every collider captured from
	/// the vehicle, skipping destroyed entries. Passing false restores collisions.
	/// </summary>
	public void IgnoreCollisionWithPlayerVehicle(bool ignore, Collider collider) {
		if (collider == null) {
			return;
		}

		if (_vehicleColliders == null) {
			return;
		}

		for (int i=0; i<_vehicleColliders.Length; i++) {
			Collider vehicle_collider = _vehicleColliders[i];
			if (vehicle_collider == null) {
				continue;
			}

			Physics.IgnoreCollision(vehicle_collider, collider, ignore);
		}
	}

	/// <summary>
	/// The bounds are seeded at the average of the renderer centers with zero size, then each
	/// renderer's bounds is encapsulated. Seeding at Vector3.zero would force the world origin into
	/// the box.
	/// </summary>
	void CalculateVehicleSize() {
		if (_trPlayerVehicle == null) {
			return;
		}
		
		Transform trMesh = _trPlayerVehicle.FindChild("Mesh");
		if (trMesh == null) {
			return;
		}
		
		Vector3 center = Vector3.zero;
		MeshRenderer[] meshRenderers = trMesh.GetComponentsInChildren<MeshRenderer>();
		
		for (int i=0;i<meshRenderers.Length;++i) {
			center += meshRenderers[i].bounds.center;
		}
		center /= meshRenderers.Length;
		
		_vehicleBounds = new Bounds(center, Vector3.zero);
		for (int i=0;i<meshRenderers.Length;++i) {
			_vehicleBounds.Encapsulate(meshRenderers[i].bounds);
		}
	}

	/// <summary>
	/// Adds the straight-line distance between the 0.2 s samples to both the session mileage and
	/// the arrest escape distance. At 30 units/s, each sample adds about 6.
	/// </summary>
	void CalculateMileage() {
		if (_trPlayerVehicle == null) {
			return;
		}

		_mileageTimer += Time.deltaTime;
		if (_mileageTimer < _kMileageCalculationPeriod) {
			return;
		}

		_mileageTimer = 0.0f;

		float distance = (_lastVehiclePosition - _trPlayerVehicle.position).magnitude;

		_mileage += distance;
		_mileageOfGameOver += distance;
		
		_lastVehiclePosition = _trPlayerVehicle.position;
	}

	/// <summary>
	/// Cached parents for spawned objects, found under the "Game Objects" root. Any missing child
	/// leaves its property null.
	/// </summary>
	void InitializeGameObjectParents() {
		GameObject parents = GameObject.Find("Game Objects");
		if (parents == null) {
			return;
		}

		_trCitizens = parents.transform.FindChild("Citizens");
		_trVehicles = parents.transform.FindChild("Vehicles");
		_trEffects = parents.transform.FindChild("Effects");
		_trItems = parents.transform.FindChild("Items");
		_trProjectiles = parents.transform.FindChild("Projectiles");
		_trTiles = parents.transform.FindChild("Tiles");
	}

	/// <summary>
	/// Blur starts disabled and is only switched on by the pause handler.
	/// </summary>
	void InitializeCamera() {
		GameObject camera = CoreManager.Instance.GameCameraObject;
		if (camera == null) {
			return;
		}
		_blurEffect = camera.GetComponent<BlurOptimized>();
		if (_blurEffect != null) {
			_blurEffect.enabled = false;
		}
	}

	/// <summary>
	/// Three slots with fixed offsets: left (-25), right (+25) and middle (0) on x, 20 up, and 20
	/// or 18 back on z.
	/// </summary>
	void InitializeAircraftFormations() {
		_aircraftOffests = new List<AircraftFormationOffsetInfo>();
		
		AircraftFormationOffsetInfo left = new AircraftFormationOffsetInfo(new Vector3(-25.0f, 20.0f, -20.0f));
		AircraftFormationOffsetInfo right = new AircraftFormationOffsetInfo(new Vector3(25.0f, 20.0f, -20.0f));
		AircraftFormationOffsetInfo middle = new AircraftFormationOffsetInfo(new Vector3(0.0f, 20.0f, -18.0f));
		
		_aircraftOffests.Add(left);
		_aircraftOffests.Add(right);
		_aircraftOffests.Add(middle);
	}

	/// <summary>
	/// Fills one bucket per HCType with the data rows of the "HostileCitizen" schema. The
	/// "hsl_none" row is skipped, and rows whose type has no bucket, such as None, are dropped. If
	/// the key lookup fails, every bucket stays empty and nothing will spawn.
	/// </summary>
	void InitializeHostileCitizens() {
		_hostileCitizens = new Dictionary<int, GameObject>();
		
		_hostileCitizensLookup = new Dictionary<HCType, HostileCitizenInfo>(4) {
			{ HCType.GroundChase, new HostileCitizenInfo() },
			{ HCType.GroundBuilding, new HostileCitizenInfo() },
			{ HCType.AirChase, new HostileCitizenInfo() },
			{ HCType.AirSupport, new HostileCitizenInfo() }	
		};
		
		_hcSpawnCache = new List<GDEHostileCitizenData>();
		_hcSpawnWeightCache = new List<int>();


		List<string> keys;
		if (!GDEDataManager.GetAllDataKeysBySchema("HostileCitizen", out keys)) {
			return;
		}
		
		for (int i=0; i<keys.Count; ++i) {
			string key = keys[i];
			GDEHostileCitizenData data = new GDEHostileCitizenData(key);
			if (data == null) {
				continue;
			}
			
			if (key.Equals("hsl_none")) {
				continue;
			}
			
			HCType hc_type = (HCType)data.type;
			HostileCitizenInfo info;
			if (_hostileCitizensLookup.TryGetValue(hc_type, out info)) {
				info.Datas.Add(data);
			}
		}
	}

	/// <summary>
	/// Idempotent per owner: the first loop returns the slot the owner already holds, and the
	/// second claims the first free slot. Once all three are taken it returns Vector3.zero; within
	/// this class, only ResetManager frees slots.
	/// </summary>
	public Vector3 IssueAircraftFormationOffset(GameObject owner) {
		if (owner == null) {
			return Vector3.zero;
		}
		
		for (int i=0; i<_aircraftOffests.Count; ++i) {
			AircraftFormationOffsetInfo info = _aircraftOffests[i];
			if (info.Owner == owner) {
				return info.Offset;
			}
		}
		
		for (int i=0; i<_aircraftOffests.Count; ++i) {
			AircraftFormationOffsetInfo info = _aircraftOffests[i];
			if (info.Owner == null) {
				info.Owner = owner;
				_aircraftOffests[i] = info;
				return info.Offset;
			}
		}
		
		return Vector3.zero;
	}

	public void CalculateInitialViewerIncrement() {
		_viewerIncrement = CoreManager.Instance.GetUserStatus(Common.UserStatusType.Viewer_Initial_Increment);
	}

	/// <summary>
	/// Every second the increment is added to the remainder and the whole part becomes new viewers.
	/// For example, with an increment of 2.5, tick one adds 2 and keeps 0.5, and tick two adds 3
	/// and keeps 0.
	/// </summary>
	void UpdateViewer() {
		_viewerTimer += Time.deltaTime;
		_viewerIncrementTimer += Time.deltaTime;

		if (_viewerTimer > 1.0f) {
			_viewerTimer = 0.0f;
			
			_viewerRemainder += _viewerIncrement;
			
			int new_viewer = Mathf.FloorToInt(_viewerRemainder);
			_viewerRemainder = Mathf.Max(0.0f, _viewerRemainder - new_viewer);
			
			int platform_max_viewer = CoreManager.Instance.CalculatePlatformMaxViewerCount();
			// Caps at the platform maximum. At 990 viewers with a maximum of 1000 and 15 new
			// viewers, only 10 are added. The update event is still sent when the amount is 0.
			if ((_viewerCount + new_viewer) > platform_max_viewer) {
				new_viewer = Mathf.Max(0, platform_max_viewer - _viewerCount);
			}
			
			_viewerCount += new_viewer;
			
			SendViewerUpdateEvent(new_viewer);
		}

		// Every 10 s the per-second increment itself grows by the platform variation, so growth
		// speeds up over a session.
		if (_viewerIncrementTimer > 10.0f) {
			float variation = CoreManager.Instance.CalculatePlatformViewerIncrement();
			
			_viewerIncrementTimer = 0.0f;
			_viewerIncrement += variation;
			
			SendViewerIncrementEvent(_viewerIncrement, variation);
		}
	}

	void InitializeStarChat() {
		_starChats = new Dictionary<int, int>();
	}

	/// <summary>
	/// Nothing happens in the first 20 s of play. After that there is one roll per random wait of
	/// 7–13 s, and the first wait of 10–20 s is set at game start. The roll is skipped once the
	/// stars already paid out exceed the platform limit.
	/// </summary>
	void UpdateStarChat() {
		if (_gameTimer < 20.0f) {
			return;
		}
		
		_starChatTimer += Time.deltaTime;
		if (_starChatTimer < _starChatDuration) {
			return;
		}

		GDEPlatformData platform_data = CoreManager.Instance.GetCurrentPlatformData();
		if (platform_data == null) {
			return;
		}

		if (_starChatTotal > platform_data.star_chat_limit) {
			return;
		}
		
		_starChatTimer = 0.0f;
		_starChatDuration = UnityEngine.Random.Range(7.0f, 13.0f);
		
		// Two independent rolls: 30% for a small chat of 1–3 stars, otherwise 10% of the remaining
		// 70% (7% overall) for a tier-sized chat. The timer restarts even when neither roll hits.
		if (UnityEngine.Random.Range(0, 100) < 30) {
			int id = ++_starChatIndex;
			int star_count = UnityEngine.Random.Range(1, 4);
			int icon_index = UnityEngine.Random.Range(0, 36);
			
			AddStarChat(id, star_count);
			
			SendStarChatEvent(id, star_count, icon_index);
		} else if (UnityEngine.Random.Range(0, 100) < 10) {
			int id = ++_starChatIndex;
			int star_count = CalculateStarChatCount();
			int icon_index = UnityEngine.Random.Range(0, 36);
			
			AddStarChat(id, star_count);
			
			SendStarChatEvent(id, star_count, icon_index);			
		}		
	}

	/// <summary>
	/// Picks the star range by game time: tier 1 below 90 s, tier 2 below 210 s, tier 3 after that.
	/// The integer Random.Range never returns the configured max itself.
	/// </summary>
	int CalculateStarChatCount() {
		GDEPlatformData platform_data = CoreManager.Instance.GetCurrentPlatformData();
		if (platform_data == null) {
			return 0;
		}
		
		if (_gameTimer < 90.0f) {
			return UnityEngine.Random.Range(platform_data.star_chat1_min, platform_data.star_chat1_max);
		} else if (_gameTimer < 210.0) {
			return UnityEngine.Random.Range(platform_data.star_chat2_min, platform_data.star_chat2_max);
		}
		
		return UnityEngine.Random.Range(platform_data.star_chat3_min, platform_data.star_chat3_max);
	}

	/// <summary>
	/// An id that is already pending is ignored, and its first amount is kept.
	/// </summary>
	void AddStarChat(int identifier, int count) {
		if (_starChats == null) {
			return;
		}
		
		if (_starChats.ContainsKey(identifier)) {
			return;
		}
		
		_starChats.Add(identifier, count);
	}

	/// <summary>
	/// Reserves a free spot for the caller. It fails if the circle overlaps an existing reservation
	/// or if the caller's id already holds one. A holder must call RemoveAttackLocation before
	/// requesting again.
	/// </summary>
	public bool RequestOccupingAttackLocation(int instance_id, Vector3 location, float radius) {
		if (!CanTakeAttackLocation(location, radius)) {
			return false;
		}
		
		if (!AssignAttackLoaction(instance_id, location, null, radius)) {
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Same as the location version, but bound to a target object. It also fails if any existing
	/// reservation already names that target, and it stores the target's position at request time.
	/// </summary>
	public bool RequestOccupingAttackLocation(int instance_id, GameObject target, float radius) {
		if (target == null) {
			return false;
		}
		
		if (!CanTakeAttackTarget(target, radius)) {
			return false;
		}
		
		Vector3 location = target.transform.position;
		if (!AssignAttackLoaction(instance_id, location, target, radius)) {
			return false;
		}
		
		return true;
	}

	public void RemoveAttackLocation(int instance_id) {
		if (_attackLocations != null) {
			_attackLocations.Remove(instance_id);
		}
	}

	/// <summary>
	/// Uses squared distances to avoid a square root. For example, an existing radius of 5 and a
	/// requested radius of 3 block anything closer than 8 units, which is a squared distance of 64.
	/// </summary>
	bool CanTakeAttackTarget(GameObject target, float distance) {
		if (target == null) {
			return false;
		}
		
		if (_attackLocations == null) {
			return false;
		}

		Vector3 location = target.transform.position;
		using (var iter = _attackLocations.GetEnumerator()) {
			while (iter.MoveNext()) {
				var item = iter.Current;
				if (item.Value.Target != null) {
					if (item.Value.Target.Equals(target)) {
						return false;
					}
				}
				float dist = (item.Value.Location - location).sqrMagnitude;
				float target_radius = item.Value.Radius + distance;
				if (dist < target_radius * target_radius) {
					return false;
				}
			}
		}
		
		return true;
	}

	/// <summary>
	/// Returns true when no reservation exists, and false only on overlap or when the dictionary is
	/// missing.
	/// </summary>
	public bool CanTakeAttackLocation(Vector3 location, float distance) {
		if (_attackLocations == null) {
			return false;
		}
		
		using (var iter = _attackLocations.GetEnumerator()) {
			while (iter.MoveNext()) {
				var item = iter.Current;
				float dist = (item.Value.Location - location).sqrMagnitude;
				float target_radius = item.Value.Radius + distance;
				if (dist < target_radius * target_radius) {
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Fails on a duplicate id, so an id can hold at most one reservation.
	/// </summary>
	bool AssignAttackLoaction(int instance_id, Vector3 location, GameObject target, float radius) {
		if (_attackLocations == null) {
			return false;
		}
		
		if (_attackLocations.ContainsKey(instance_id)) {
			return false;
		}
		
		var info = new AttackLocationInfo();
		info.Location = location;
		info.Target = target;
		info.Radius = radius;
		
		_attackLocations.Add(instance_id, info);
		
		return true;
	}

	/// <summary>
	/// A value type, so copies taken from _aircraftOffests must be written back after Owner
	/// changes.
	/// </summary>
	struct AircraftFormationOffsetInfo {
		public Vector3 Offset;
		public GameObject Owner;

		public AircraftFormationOffsetInfo(Vector3 offset) {
			Offset = offset;
			Owner = null;
		}
	}

	private struct AttackLocationInfo {
		public GameObject Target;
		public Vector3 Location;
		public float Radius;
	}

	/// <summary>
	/// While the player is invincible the whole check is skipped, including the fall check. When
	/// not arresting, any frame above speed 20 resets the timer, and more than 1 s in a row at or
	/// below 20 starts an arrest. While arresting, driving more than 10 units after the first
	/// second cancels it; otherwise more than 3 s ends the game.
	/// </summary>
	void CheckGameOver() {
		if (_pc != null && _pc.Invincible) {
			return;
		}
		
		if (_arresting) {
			if (_arrestTimer > 1.0f && _mileageOfGameOver > 10.0f) {
				_mileageOfGameOver = 0.0f;
				_arrestTimer = 0.0f;
				
				_arresting = false;
				
				SendArrestingEvent(EvntGameArresting.PhaseType.Cancel);
			} else {
				_arrestTimer += Time.deltaTime;
				
				if (_arrestTimer > 3.0f) {
					_arrestTimer = 0.0f;
					
					SendArrestingEvent(EvntGameArresting.PhaseType.Arrested);
					
					// ProcessGameOver switches the phase at once, so UpdateForInProgress, and with
					// it this check, stops on the next frame.
					StartCoroutine(ProcessGameOver());
				}
			}
		} else {
			_arrestTimer += Time.deltaTime;
			
			float speed = GetVehicleSpeed();
			
			if (speed > 20.0f) {
				_arrestTimer = 0.0f;
			} else if (_arrestTimer > 1.0f) {
				_arrestTimer = 0.0f;
				_mileageOfGameOver = 0.0f;
				
				_arresting = true;
				
				SendArrestingEvent(EvntGameArresting.PhaseType.Start);
			}
		}

		// Checked once per second: if the vehicle falls below y = -20, the game ends.
		_heightCheckTimer += Time.deltaTime;
		if (_heightCheckTimer > 1.0f) {
			if (_trPlayerVehicle != null) {
				if (_trPlayerVehicle.transform != null) {
					_heightCheckTimer = 0.0f;

					float height = _trPlayerVehicle.transform.position.y;
					if (height < -20.0f) {
						StartCoroutine(ProcessGameOver());
					}
				}
			}
		}
	}

	/// <summary>
	/// Called when invincibility starts. It clears a running arrest and tells listeners it was
	/// cancelled, so the arrest UI does not linger.
	/// </summary>
	void CancelGameOverCheck() {
		if (!_arresting) {
			return;
		}
		
		_mileageOfGameOver = 0.0f;
		_arrestTimer = 0.0f;
		
		_arresting = false;
		
		SendArrestingEvent(EvntGameArresting.PhaseType.Cancel);
	}

	/// <summary>
	/// The phase is set first so in-progress updates stop immediately. Time runs at 0.4 for one
	/// scaled second, which is 2.5 real seconds, before the game over event and statistics are
	/// sent.
	/// </summary>
	IEnumerator ProcessGameOver() {
		_phase = Common.InGamePhaseType.GameOver;
		
		_arrestTimer = 0.0f;
		
		_vc.enabled = false;
		
		Time.timeScale = 0.4f;
		
		yield return new WaitForSeconds(1.0f);
		
		Time.timeScale = 1.0f;

		SendGameOverEvent();
		
		ProcessGameStatics();
	}

	/// <summary>
	/// The Vector3 and Vector2 overloads differ only in the event source: World for a 3D position,
	/// GUI for a screen position.
	/// </summary>
	void ProcessStar(int variation, Vector3 position, Common.MoneySourceType money_source) {
		SendMoneyObtainEvent(Common.MoneyType.Star, money_source, variation, position);
	}

	void ProcessStar(int variation, Vector2 position, Common.MoneySourceType money_source) {
		SendMoneyObtainEvent(Common.MoneyType.Star, money_source, variation, position);
	}

	/// <summary>
	/// Adds to the total and to the per-source tally. Sources outside the four cases, such as None,
	/// count only toward the total.
	/// </summary>
	void UpdateStar(int variation, Common.MoneySourceType money_source) {
		_currentStar += variation;

		switch (money_source) {
			case Common.MoneySourceType.ActionProgress:
			_starIncomeCounter.ActionProgress += variation;
			break;
			case Common.MoneySourceType.MapItem:
			_starIncomeCounter.MapItem += variation;
			break;
			case Common.MoneySourceType.Viewer:
			_starIncomeCounter.Viewer += variation;
			break;
			case Common.MoneySourceType.Skill:
			_starIncomeCounter.Skill += variation;
			break;
		}
	}

	/// <summary>
	/// The amount is passed through GameLogicUtility.CalculateLike before being sent. The like is
	/// only counted once the money particle event returns.
	/// </summary>
	void ProcessLike(int variation, Vector3 position) {
		int amount = GameLogicUtility.CalculateLike(variation);
		
		SendMoneyObtainEvent(Common.MoneyType.Like, Common.MoneySourceType.None, amount, position);
	}

	void ProcessLike(int variation, Vector2 position) {
		int amount = GameLogicUtility.CalculateLike(variation);
		
		SendMoneyObtainEvent(Common.MoneyType.Like, Common.MoneySourceType.None, amount, position);
	}

	void UpdateLike(int variation) {
		_currentLike += variation;
	}

	#region Hostile citizens

	/// <summary>
	/// Builds a new list on every call, so the snapshot does not track later spawns or removals.
	/// </summary>
	public ReadOnlyCollection<GameObject> HostileCitizens {
		get {
			List<GameObject> list = _hostileCitizens.Values.ToList<GameObject>();
			return list.AsReadOnly();
		}
	}
	
	/// <summary>
	/// A reference type, so the instance returned by TryGetValue is the one stored in the
	/// dictionary, and adding to Datas changes it in place.
	/// </summary>
	private class HostileCitizenInfo {
		public int Capacity;
		public List<GDEHostileCitizenData> Datas;
		
		public HostileCitizenInfo() {
			Datas = new List<GDEHostileCitizenData>();
		}
	}

	/// <summary>
	/// The numeric values match the ints in the data rows' type field; SpawnHostileCitizens treats
	/// types above 2 as airborne.
	/// </summary>
	public enum HCType {
		None = 0,
		GroundChase = 1,
		GroundBuilding = 2,
		AirChase = 3,
		AirSupport = 4
	}
	
	/// <summary>
	/// Adds every row of the given type and level with weight 1000 - 7 * (crimeLevel - level),
	/// clamped to 0..1000. For example, crime level 5 and row level 2 give 979; a row level above
	/// the crime level would exceed 1000 and is clamped.
	/// </summary>
	private void AddHCToCache(HCType hc_type, int level) {	
		if (_hcSpawnCache == null) {
			return;
		}
		
		if (_hcSpawnWeightCache == null) {
			return;
		}
		
		int crimeLevel = _crimeLevel;
		
		HostileCitizenInfo info;
		if (_hostileCitizensLookup.TryGetValue(hc_type, out info)) {
		
		for (int i=0; i<info.Datas.Count; ++i) {
				GDEHostileCitizenData data = info.Datas[i];
				if (data == null) {
					continue;
				}			
				
				if (data.level != level) {
					continue;
				}
				
				int weight = (1000 - (crimeLevel - level) * 7);
				weight = Mathf.Clamp(weight, 0, 1000);
				
				_hcSpawnCache.Add(data);
				_hcSpawnWeightCache.Add(weight);
			}
		}
	}

	/// <summary>
	/// Scans all live enemies with GetComponent on each call; entries whose object is gone or has
	/// no HostileCitizen are skipped.
	/// </summary>
	private int CalculateGroundHCCount() {
		int count = 0;
		
		using (var iter = _hostileCitizens.GetEnumerator()) {
			while (iter.MoveNext()) {
				var item = iter.Current;
				if (item.Value == null) {
					continue;
				}
				
				HostileCitizen hc = item.Value.GetComponent<HostileCitizen>();
				if (hc == null) {
					continue;
				}
				
				if (hc.HCData.type == (int)HCType.GroundChase ||
					hc.HCData.type == (int)HCType.GroundBuilding) {
					++count;
				}
			}
		}
		
		return count;
	}

	private int CalculateAirHCCount() {
		int count = 0;
		
		using (var iter = _hostileCitizens.GetEnumerator()) {
			while (iter.MoveNext()) {
				var item = iter.Current;
				if (item.Value == null) {
					continue;
				}
				
				HostileCitizen hc = item.Value.GetComponent<HostileCitizen>();
				if (hc == null) {
					continue;
				}
				
				if (hc.HCData.type == (int)HCType.AirChase ||
					hc.HCData.type == (int)HCType.AirSupport) {
					++count;
				}
			}
		}
		
		return count;
	}

	/// <summary>
	/// Counts live enemies matching both type and level; it is called once per type and level pair
	/// on each spawn tick.
	/// </summary>
	private int GetHCCount(HCType hc_type, int level) {
		int count = 0;
		
		using (var iter = _hostileCitizens.GetEnumerator()) {
			while (iter.MoveNext()) {
				var item = iter.Current;
				if (item.Value == null) {
					continue;
				}
				
				HostileCitizen hc = item.Value.GetComponent<HostileCitizen>();
				if (hc == null) {
					continue;
				}
				
				if ((hc.HCData.type == (int)hc_type) && level == hc.HCData.level) {
					++count;
				}
			}
		}
		
		return count;
	}

	/// <summary>
	/// Every 0.5 s it reads the spawn table row "hcspw_" plus the crime level, such as "hcspw_3". A
	/// pair is added to the candidates when its configured count exceeds its live count, but only
	/// while the ground or air total is below that group's max. One weighted candidate is then
	/// placed and registered, so at most one enemy spawns per tick.
	/// </summary>
	void SpawnHostileCitizens() {
		_hostileTimer += Time.deltaTime;
		
		if (_sb == null) {
			return;
		}
		
		if (_crimeLevel <= 0) {
			return;
		}		
		
		if (_hostileTimer < 0.5f) {
			return;
		}
		
		_hostileTimer = 0.0f;

		_hcSpawnCache.Clear();
		_hcSpawnWeightCache.Clear();
		
		_sb.Length = 0;
		_sb.AppendFormat("hcspw_{0}", _crimeLevel);
		
		GDEHCSpawnData spawn_data = new GDEHCSpawnData(_sb.ToString());
		// An empty Key means no row exists for this crime level.
		if (spawn_data.Key == null || spawn_data.Key.Length <= 0) {
			return;
		}
		
		int gc_count = CalculateGroundHCCount();
		int ac_count = CalculateAirHCCount();
		
		if (gc_count < spawn_data.ground_max) {
			if (spawn_data.gc1 > GetHCCount(HCType.GroundChase, 1)) {
				AddHCToCache(HCType.GroundChase, 1);
			}
			if (spawn_data.gc2 > GetHCCount(HCType.GroundChase, 2)) {
				AddHCToCache(HCType.GroundChase, 2);
			}
			if (spawn_data.gc3 > GetHCCount(HCType.GroundChase, 3)) {
				AddHCToCache(HCType.GroundChase, 3);
			}
			if (spawn_data.gc4 > GetHCCount(HCType.GroundChase, 4)) {
				AddHCToCache(HCType.GroundChase, 4);
			}
			if (spawn_data.gc5 > GetHCCount(HCType.GroundChase, 5)) {
				AddHCToCache(HCType.GroundChase, 5);
			}
			if (spawn_data.gb1 > GetHCCount(HCType.GroundBuilding, 1)) {
				AddHCToCache(HCType.GroundBuilding, 1);
			}
			if (spawn_data.gb2 > GetHCCount(HCType.GroundBuilding, 2)) {
				AddHCToCache(HCType.GroundBuilding, 2);
			}
			if (spawn_data.gb3 > GetHCCount(HCType.GroundBuilding, 3)) {
				AddHCToCache(HCType.GroundBuilding, 3);
			}
			if (spawn_data.gb4 > GetHCCount(HCType.GroundBuilding, 4)) {
				AddHCToCache(HCType.GroundBuilding, 4);
			}
			if (spawn_data.gb5 > GetHCCount(HCType.GroundBuilding, 5)) {
				AddHCToCache(HCType.GroundBuilding, 5);
			}
		}
		
		if (ac_count < spawn_data.air_max) {
			if (spawn_data.ac1 > GetHCCount(HCType.AirChase, 1)) {
				AddHCToCache(HCType.AirChase, 1);
			}
			if (spawn_data.ac2 > GetHCCount(HCType.AirChase, 2)) {
				AddHCToCache(HCType.AirChase, 2);
			}
			if (spawn_data.ac3 > GetHCCount(HCType.AirChase, 3)) {
				AddHCToCache(HCType.AirChase, 3);
			}
			if (spawn_data.ac4 > GetHCCount(HCType.AirChase, 4)) {
				AddHCToCache(HCType.AirChase, 4);
			}
			if (spawn_data.ac5 > GetHCCount(HCType.AirChase, 5)) {
				AddHCToCache(HCType.AirChase, 5);
			}
			if (spawn_data.as1 > GetHCCount(HCType.AirSupport, 1)) {
				AddHCToCache(HCType.AirSupport, 1);
			}
			if (spawn_data.as2 > GetHCCount(HCType.AirSupport, 2)) {
				AddHCToCache(HCType.AirSupport, 2);
			}
			if (spawn_data.as3 > GetHCCount(HCType.AirSupport, 3)) {
				AddHCToCache(HCType.AirSupport, 3);
			}
			if (spawn_data.as4 > GetHCCount(HCType.AirSupport, 4)) {
				AddHCToCache(HCType.AirSupport, 4);
			}
			if (spawn_data.as5 > GetHCCount(HCType.AirSupport, 5)) {
				AddHCToCache(HCType.AirSupport, 5);
			}
		}
		
		if (_hcSpawnCache.Count <= 0) {
			return;
		}
		
		// MathUtility.RandomWeighted returns an index into the weight list, which is parallel to
		// _hcSpawnCache.
		GDEHostileCitizenData data = _hcSpawnCache[MathUtility.RandomWeighted(_hcSpawnWeightCache)];
		if (data == null) {
			return;
		}
		
		Vector3 location = Vector3.zero;
		if (!SearchSpawnLocation(data, out location)) {
			return;
		}
		
		// AirChase and AirSupport (types 3 and 4) spawn at a fixed height of 30 instead of on the
		// floor.
		if (data.type > 2) {
			location.y = 30.0f;
		}
		
		GameObject hc_prefab = ObjectPoolManager.Instance.GetGameObject(data.prefab_id);
		if (hc_prefab == null) {
			return;
		}
		
		HostileCitizen hc = hc_prefab.GetComponent<HostileCitizen>();
		
		Transform hc_tr = hc_prefab.transform;
		if (hc_tr != null) {
			hc_tr.position = location;
		}
		
		if (hc != null) {
			// The identifier is issued before registering, so later death and disappear events
			// carry the key this dictionary uses.
			hc.Identifier = WorldManager.Instance.IssueCitizenID();
			hc.HCData = data;
			hc.Level = data.level;
			hc.MaxHealth = data.max_health;
			hc.Reward = data.reward;
			hc.CrimeScore = data.crime_score;
			
			hc.OnUsed(_trCitizens);
		}
		
		_hostileCitizens.Add(hc.Identifier, hc_prefab);
	}

	/// <summary>
	/// Tries up to 30 random points on a ring ahead of the vehicle. The angle between the row's min
	/// and max spawn angles rotates the vehicle's forward direction around the up axis, and the
	/// distance is 70 + speed * 0.15, so 100 at speed 200. A point must be clear of city objects,
	/// blocks and vehicles and have floor below it. On failure the location is left at the last
	/// tried point.
	/// </summary>
	bool SearchSpawnLocation(GDEHostileCitizenData data, out Vector3 location) {
		location = Vector3.zero;
		
		if (_trPlayerVehicle == null) {
			return false;
		}
		
		if (data == null) {
			return false;
		}
		
		Camera camera = CoreManager.Instance.GameCamera;
		if (camera == null) {
			return false;
		}

		int layer_mask = LayerMask.GetMask("City Object", "Block", "Vehicle");
		
		float min_angle = data.min_spawn_angle;
		float max_angle = Mathf.Max(min_angle, data.max_spawn_angle);
		for (int i=0; i<30; ++i) {
			float angle = UnityEngine.Random.Range(min_angle, max_angle);
			
			float distance = 70.0f + GetVehicleSpeed() * 0.15f;
			
			Vector3 direction = Quaternion.AngleAxis(angle, Vector3.up) * _trPlayerVehicle.forward;
			location = _trPlayerVehicle.position + direction * distance;
			
			if (!GameLogicUtility.IsEmptyArea(location, data.radius, layer_mask)) {
				continue;
			}
			
			float floorHeight = 0.0f;
			if (!CheckFloor(location, out floorHeight)) {
				continue;
			}
			
			// CheckFloor already adds 0.05 above the hit, so the spawn sits 0.15 above the floor
			// surface.
			location.y = floorHeight + 0.1f;
			
			return true;
		}
		
		return false;
	}

	#endregion Hostile citizens

	#region Public helper methods

	/// <summary>
	/// The short overloads forward to the full CreateEffect: without a duration the effect ends
	/// when it finishes playing (OnEndPlay), and with one it lasts a fixed time.
	/// </summary>
	public void CreateEffect(Vector3 position, string effect_name) {
		ParticleController.EDestroyType destroy_type = ParticleController.EDestroyType.OnEndPlay;
		CreateEffect(null, position, Quaternion.identity, effect_name, destroy_type, 0.0f);
	}

	public void CreateEffect(Vector3 position, string effect_name, float duration) {
		ParticleController.EDestroyType destroy_type = ParticleController.EDestroyType.FixedDuration;
		CreateEffect(null, position, Quaternion.identity, effect_name, destroy_type, duration);
	}

	public void CreateEffect(Vector3 position, Quaternion rotation, string effect_name) {
		ParticleController.EDestroyType destroy_type = ParticleController.EDestroyType.OnEndPlay;
		CreateEffect(null, position, rotation, effect_name, destroy_type, 0.0f);
	}
		
	public void CreateEffect(Transform parent, string effect_name) {
		ParticleController.EDestroyType destroy_type = ParticleController.EDestroyType.OnEndPlay;
		CreateEffect(parent, Vector3.zero, Quaternion.identity, effect_name, destroy_type, 0.0f);
	}

	/// <summary>
	/// Takes a pooled object by effect name; an object without a ParticleController is destroyed
	/// and null is returned. With a parent, position and rotation are local and applied after
	/// OnUsed attaches it. Without one, they are world values and the effect goes under the shared
	/// effects parent.
	/// </summary>
	public GameObject CreateEffect(Transform parent, Vector3 position, Quaternion rotation, string effect_name, ParticleController.EDestroyType destroy_type, float duration = 0.0f) {		
		GameObject effect = ObjectPoolManager.Instance.GetGameObject(effect_name);
		if (effect == null) {
			return null;
		}
		
		ParticleController pc = effect.GetComponent<ParticleController>();
		if (pc == null) {
			Destroy(effect);
			return null;
		}
		
		pc.DestroyType = destroy_type;
		pc.Duration = duration;
		
		if (parent != null) {
			pc.OnUsed(parent);
			
			effect.transform.localPosition = position;
			effect.transform.localRotation = rotation;
		} else {
			effect.transform.position = position;
			effect.transform.rotation = rotation;
			
			pc.OnUsed(Instance.ParentEffects);
		}
		
		return effect;
	}
	
	/// <summary>
	/// The literal "none" and empty names are treated as no sound, so data rows can disable a
	/// sound. The transform check refers to this component's own transform.
	/// </summary>
	public void PlaySoundAndForget(string sound_name) {
		if (transform == null) {
			return;
		}	
		
		if (string.IsNullOrEmpty(sound_name)) {
			return;
		}
		
		if (sound_name.Equals("none")) {
			return;
		}	
		
		MasterAudio.PlaySoundAndForget(sound_name);
	}
	
	/// <summary>
	/// The parameter hides Component.transform, so the null check here tests the followed
	/// transform, not the manager's.
	/// </summary>
	public void PlaySound3DFollowTransformAndForget(string sound_name, Transform transform) {
		if (transform == null) {
			return;
		}

		if (string.IsNullOrEmpty(sound_name)) {
			return;
		}

		if (sound_name.Equals("none")) {
			return;
		}	
		
		MasterAudio.PlaySound3DFollowTransformAndForget(sound_name, transform);
	}
	
	public void PlaySound3DAtTransformAndForget(string sound_name, Transform transform) {
		if (transform == null) {
			return;
		}
		
		if (string.IsNullOrEmpty(sound_name)) {
			return;
		}
		
		if (sound_name.Equals("none")) {
			return;
		}	
		
		MasterAudio.PlaySound3DAtTransformAndForget(sound_name, transform);
	}

	public void PlaySound3DAtVector3AndForget(string sound_name, Vector3 position) {
		if (string.IsNullOrEmpty(sound_name)) {
			return;
		}
		
		if (sound_name.Equals("none")) {
			return;
		}	
		
		MasterAudio.PlaySound3DAtVector3AndForget(sound_name, position);
	}

	public void StopAllOfSound(string sound_name) {
		if (string.IsNullOrEmpty(sound_name)) {
			return;
		}
		
		if (sound_name.Equals("none")) {
			return;
		}	
		
		MasterAudio.StopAllOfSound(sound_name);
	}

	#endregion Public helper methods

	#region Crime score

	void InitializeCrimeScore() {
		_crimeLevel = 1;
	}

	/// <summary>
	/// Runs only while InProgress, so crime builds only during play.
	/// </summary>
	void UpdateTimeCrimeScore() {
		_crimeScoreTimer += Time.deltaTime;
		
		if (_crimeScoreTimer > _kTimeCrimeScoreTick) {
			_crimeScoreTimer = 0.0f;
			
			AddCrimeScore(_kTimeCrimeScorePerTick);
		}
	}

	/// <summary>
	/// Level 6 is the cap. The score is cumulative and never reset on level-up, and each call
	/// raises at most one level. For example, at level 1 with 140 points, adding 20 gives 160 and
	/// level 2; the next call with 160 &gt; 150 then gives level 3.
	/// </summary>
	void AddCrimeScore(int score) {
		if (_crimeLevel == 6) {
			return;
		}
		
		_crimeScore += score;
		
		int threshold = GetCrimeScoreThreshold();
		if (threshold < 0) {
			return;
		}
		
		if (_crimeScore > threshold) {
			_crimeLevel++;
			
			SendCrimeLevelEvent();
		}
	}

	/// <summary>
	/// Any level without a threshold returns -1, and AddCrimeScore then adds the score without
	/// leveling.
	/// </summary>
	int GetCrimeScoreThreshold() {
		switch (_crimeLevel) {
			case 1 : return 50;
			case 2 : return 150;
			case 3 : return 300;
			case 4 : return 500;
			case 5 : return 750;
		default: return -1;
		}
	}

	#endregion Crime score

	#region Action progress

	/// <summary>
	/// On a miss, info is the default value and the result is false.
	/// </summary>
	public bool GetActionProgress(Common.ActionCategory action_category, out Common.ActionProgressInfo info) {
		info = new Common.ActionProgressInfo();
		
		if (_actionProgresses == null) {
			return false;
		}
		
		return _actionProgresses.TryGetValue(action_category, out info);
	}

	/// <summary>
	/// Only categories created by InitiateActionProgress are updated; any other category is
	/// ignored.
	/// </summary>
	public void UpdateActionProgress(Common.ActionCategory action_category, Common.ActionProgressInfo info) {
		if (_actionProgresses == null) {
			return;
		}
		
		if (_actionProgresses.ContainsKey(action_category)) {
			_actionProgresses[action_category] = info;
		}
	}

	/// <summary>
	/// Level 1 gives round(1.21 + 9) = 10, level 5 gives round(30.25 + 9) = 39, and level 10 gives
	/// 130.
	/// </summary>
	public int CalculateActionProgressMax(int level) {
		float level_related = Mathf.Pow(_kActionProgressFactorA * level, 2.0f);
		
		return Mathf.RoundToInt(level_related + _kActionProgressFactorB);
	}

	/// <summary>
	/// Rebuilds the three categories at level 1 with a max of 10. Without platform data the
	/// dictionary is left empty, so later GetActionProgress calls fail.
	/// </summary>
	public void InitiateActionProgress() {
		if (_actionProgresses == null) {
			return;
		}
		
		_actionProgresses.Clear();
		
		GDEPlatformData platform_data = CoreManager.Instance.GetCurrentPlatformData();
		if (platform_data == null) {
			return;
		}
		
		int level = 1;
		int level_max = CalculateActionProgressMax(level);
		
		Common.ActionProgressInfo attention = new Common.ActionProgressInfo(level, level_max);
		Common.ActionProgressInfo devastator = new Common.ActionProgressInfo(level, level_max);
		Common.ActionProgressInfo criminal = new Common.ActionProgressInfo(level, level_max);
		
		attention.Condition = CoreManager.Instance.GetActionCategoryCondition(platform_data.Key, Common.ActionCategory.Attention);
		devastator.Condition = CoreManager.Instance.GetActionCategoryCondition(platform_data.Key, Common.ActionCategory.Devastator);
		criminal.Condition = CoreManager.Instance.GetActionCategoryCondition(platform_data.Key, Common.ActionCategory.Criminal);
		
		_actionProgresses.Add(Common.ActionCategory.Attention, attention);
		_actionProgresses.Add(Common.ActionCategory.Devastator, devastator);
		_actionProgresses.Add(Common.ActionCategory.Criminal, criminal);
	}

	/// <summary>
	/// The reward starts at the category's gauge, converted into the particles rect's anchored
	/// space, and goes through the GUI overload so the star flies from the gauge.
	/// </summary>
	void ProcessActionProgressLevelUp(Common.ActionCategory category, int level) {
		RectTransform rtr = UIManager.Instance.GetActionProgressGauge(category);
		if (rtr == null) {
			return;
		}
		
		Common.ActionProgressInfo info;
		if (!GetActionProgress(category, out info)) {
			return;
		}
		
		int amount = CalculateAPReward(level, info.Condition);
		
		RectTransform rtr_particles = UIManager.Instance.RttrParticles;
		
		Vector2 position = MathUtility.ConvertAnchoredPosition(rtr, rtr_particles);
		
		ProcessStar(amount, position, Common.MoneySourceType.ActionProgress);
	}

	/// <summary>
	/// The base is max(1, level - 2), and the bonus is floor(base * percent / 100). For example,
	/// level 6 with 50 gives base 4 plus floor(2.0) = 6. Levels 1 to 3 give base 1, so the bonus is
	/// 0 unless the percent reaches 100.
	/// </summary>
	int CalculateAPReward(int level, int conditition) {
		int base_amount = Mathf.Max(1, level - 2);
		
		float increasement = CoreManager.Instance.GetUserStatus(Common.UserStatusType.AP_LevelUp_Reward_Increment);
		int increasement_amount = Mathf.FloorToInt(base_amount * (increasement * 0.01f));
		
		return base_amount + increasement_amount;
	}

	#endregion Action progress

	private void CreateLifeStealParticle(Vector3 position, int steal_type, float steal_value, int original_damage) {
		GameObject life_steal_particle_pf = ObjectPoolManager.Instance.GetGameObject("LifeSteal_Particle_01");
		if (life_steal_particle_pf == null) {
			return;
		}
		
		LifeStealParticle life_steal_particle = life_steal_particle_pf.GetComponent<LifeStealParticle>();
		
		Transform life_steal_tr = life_steal_particle_pf.transform;
		if (life_steal_tr != null) {
			life_steal_tr.position = position;
		}
		
		if (life_steal_particle != null) {
			int amount = 0;
			// Type 1 is a flat amount, rounded down. Any other type is a fraction of the damage,
			// rounded up: damage 37 at 0.1 gives 3.7, which becomes 4.
			if (steal_type == 1) {
				amount = Mathf.FloorToInt(steal_value);
			} else {
				amount = Mathf.CeilToInt(original_damage * steal_value);
			}
			
			life_steal_particle.LifeAmount = amount;
			life_steal_particle.OnUsed(_trProjectiles);
		}
	}

	/// <summary>
	/// The ray starts 20 units above the point and reaches y + 25 down, hitting only the "Floor"
	/// layer. From y = 0 it searches from 20 down to -5. The result sits 0.05 above the hit point.
	/// </summary>
	public bool CheckFloor(Vector3 position, out float height) {
		height = 0.0f;
		
		float start_height = position.y + 20.0f;
		float height_margin = start_height + 5.0f;
		
		Vector3 start = new Vector3(position.x, start_height, position.z);
		RaycastHit hitInfo;
		int layer_mask = LayerMask.GetMask("Floor");
		
		if (!Physics.Raycast(start, Vector3.down, out hitInfo, height_margin, layer_mask)) {
			return false;
		}
		
		height = hitInfo.point.y + 0.05f;
		
		return true;
	}

	/// <summary>
	/// Adds this game's count, time and mileage to the stored statistics, sends the
	/// "Ingame.Statics" analytics event with platform, vehicle and score values ("Unknown" when
	/// data is missing), and advances the achievement by 1.
	/// </summary>
	void ProcessGameStatics() {
		CoreManager.Instance.AddGameStatistics(Common.GameStatisticType.TotalGameCount, 1);
		CoreManager.Instance.AddGameStatistics(Common.GameStatisticType.TotalGameTime, _gameTimer);
		CoreManager.Instance.AddGameStatistics(Common.GameStatisticType.TotalMileage, _mileage);

		if (_analyticsCache != null) {
			GDEPlatformData platform_data = CoreManager.Instance.GetCurrentPlatformData();
			GDEVehicleData vehicle_data = CoreManager.Instance.CurrentVehicleData;
			
			_analyticsCache.Clear();
			_analyticsCache.Add("Platform Name", platform_data != null ? platform_data.name : "Unknown");
			_analyticsCache.Add("Vehicle Name", vehicle_data != null ? vehicle_data.name : "Unknown");
			_analyticsCache.Add("Viewer Count", _viewerCount);

			_analyticsCache.Add("Game Time", _gameTimer);
			_analyticsCache.Add("Mileage", _mileage);
			
			_analyticsCache.Add("Star", _currentStar);
			_analyticsCache.Add("Like", _currentLike);
			
			UnityEngine.Analytics.Analytics.CustomEvent("Ingame.Statics", _analyticsCache);
		}

		CoreManager.Instance.ProgressAchievement("ach_games_3", 1);
	}

	#region Event senders

	/// <summary>
	/// Every sender follows the same pattern: fetch an event object from EventManager, fill it, and
	/// queue it. If no event object is returned, nothing is sent.
	/// </summary>
	void SendArrestingEvent(EvntGameArresting.PhaseType phase) {
		EvntGameArresting e = EventManager.Instance.GetEvent<EvntGameArresting>();
		if (e == null) {
			return;
		}
		
		e.Phase = phase;
	
		EventManager.Instance.QueueEvent(e);
	}

	void SendCrimeLevelEvent() {
		EvntGameCrimeLevel e = EventManager.Instance.GetEvent<EvntGameCrimeLevel>();
		if (e == null) {
			return;
		}
		
		e.Level = _crimeLevel;
		
		EventManager.Instance.QueueEvent(e);
	}

	void SendGameOverEvent() {		
		EvntGameOver e = EventManager.Instance.GetEvent<EvntGameOver>();
		if (e == null) {
			return;
		}
		
		e.ViewerCount = _viewerCount;
		
		EventManager.Instance.QueueEvent(e);
	}

	void SendMoneyObtainEvent(Common.MoneyType money_type, Common.MoneySourceType money_source, int amount, Vector3 location_3d) {
		EvntGameObtainMoney e = EventManager.Instance.GetEvent<EvntGameObtainMoney>();
		if (e == null) {
			return;
		}
		
		e.Type = money_type;
		e.MoneySource = money_source;
		e.Source = EvntGameObtainMoney.SrcType.World;
		e.Amount = amount;
		e.Location3D = location_3d;
		
		EventManager.Instance.QueueEvent(e);
	}

	void SendMoneyObtainEvent(Common.MoneyType money_type, Common.MoneySourceType money_source, int amount, Vector2 location_2d) {
		EvntGameObtainMoney e = EventManager.Instance.GetEvent<EvntGameObtainMoney>();
		if (e == null) {
			return;
		}
		
		e.Type = money_type;
		e.MoneySource = money_source;
		e.Source = EvntGameObtainMoney.SrcType.GUI;
		e.Amount = amount;
		e.Location2D = location_2d;
		
		EventManager.Instance.QueueEvent(e);
	}

	void SendReadyProcessEvent(EvntGameInGameReadyProcess.PhaseType phase) {
		EvntGameInGameReadyProcess e = EventManager.Instance.GetEvent<EvntGameInGameReadyProcess>();
		if (e == null) {
			return;
		}
		
		e.Phase = phase;
		// Remaining countdown seconds, clamped to 0..7 so the End frame never reports a negative
		// value.
		e.InProgressTime = Mathf.Clamp(_kReadyDuration - _readyTimer, 0.0f, _kReadyDuration);
		
		EventManager.Instance.QueueEvent(e);
	}

	void SendStarChatEvent(int identifier, int star_count, int icon_index) {
		EvntGameStarChat e = EventManager.Instance.GetEvent<EvntGameStarChat>();
		if (e == null) {
			return;
		}
		
		e.Identifier = identifier;
		e.Count = star_count;
		e.IconIndex = icon_index;
		
		EventManager.Instance.QueueEvent(e);
	}

	void SendVehicleSelectionEvent(GameObject vehicle) {
		EvntGameSelectVehicle e = EventManager.Instance.GetEvent<EvntGameSelectVehicle>();
		if (e == null) {
			return;
		}
		
		e.Vehicle = vehicle;
		
		EventManager.Instance.QueueEvent(e);
	}

	void SendViewerUpdateEvent(int variation) {
		EvntGameUpdateViewer e = EventManager.Instance.GetEvent<EvntGameUpdateViewer>();
		if (e == null) {
			return;
		}
		
		// Carries both the new total and the change, which may be 0 when the cap is reached.
		e.Viewer = _viewerCount;
		e.Variation = variation;
		
		EventManager.Instance.QueueEvent(e);
	}

	void SendViewerIncrementEvent(float total, float variation) {
		EvntGameUpdateViewerIncrement e = EventManager.Instance.GetEvent<EvntGameUpdateViewerIncrement>();
		if (e == null) {
			return;
		}
		
		e.TotalIncrement = total;
		e.Variation = variation;
		
		EventManager.Instance.QueueEvent(e);
	}

	#endregion Event senders

	#region Event handlers

	void OnEvent(EvntGameActionCategoryLevelUp e) {
		ProcessActionProgressLevelUp(e.Category, e.Level);
	}

	void OnEvent(EvntGameActionFeedback e) {
		if (_trPlayerVehicle == null) {
			return;
		}
		
		GDEActionFeedbackData action_feedback_data = CoreManager.Instance.GetActionFeedbackData(e.Type);
		if (action_feedback_data == null) {
			return;
		}
		
		ProcessLike(action_feedback_data.like_reward, _trPlayerVehicle.position);
	}

	/// <summary>
	/// Only the listed breakable object types count, and only when the killer is tagged "Player":
	/// each one gives 1 crime point and a like of base 1 at its position.
	/// </summary>
	void OnEvent(EvntGameDestroyCityObject e) {
		if (_phase != Common.InGamePhaseType.InProgress) {
			return;
		}

		switch (e.Type) {
			case Common.CityObjectType.Common_Wall:
			case Common.CityObjectType.Common_Tree:
			case Common.CityObjectType.Desert_Bone:
			case Common.CityObjectType.Desert_Pot:
			case Common.CityObjectType.Junkyard_BrokenCar:
			case Common.CityObjectType.Junkyard_CarStack:
			case Common.CityObjectType.Junkyard_TireStack:
			if (e.Killer != null) {
				if (e.Killer.tag.Equals("Player")) {
					AddCrimeScore(1);
					ProcessLike(1, e.Position);
				}
			}
			break;
		}
	}

	void OnEvent(EvntGameExplosion e) {
		if (!string.IsNullOrEmpty(e.ExplosionSoundName)) {
			MasterAudio.PlaySound3DAtVector3AndForget(e.ExplosionSoundName, e.Position);
		}
		
		if (!string.IsNullOrEmpty(e.ExplosionEffectName)) {
			CreateEffect(e.Position, e.ExplosionEffectName);
		}
	}

	void OnEvent(EvntGameGetMapItem e) {
		switch (e.Type) {
			case Common.ItemType.Like:
			ProcessLike(e.Data.int_1, e.Position);
			break;
			case Common.ItemType.Star:
			ProcessStar(e.Data.int_1, e.Position, Common.MoneySourceType.MapItem);
			break;
		}
	}

	void OnEvent(EvntGameLifeSteal e) {
		CreateLifeStealParticle(e.Position, e.StealType, e.StealValue, e.OriginalDamage);
	}

	/// <summary>
	/// The only place in this class where stars and likes actually change, when the money particle
	/// reports arrival.
	/// </summary>
	void OnEvent(EvntGameObtainMoneyParticle e) {
		switch (e.Type) {
			case Common.MoneyType.Like:
			MasterAudio.PlaySound("GUI_Ingame_Like_Obtain");
			UpdateLike(e.Amount);
			break;
			case Common.MoneyType.Star:
			MasterAudio.PlaySound("GUI_Ingame_Like_Obtain");
			UpdateStar(e.Amount, e.SourceType);
			break;
		}
	}

	/// <summary>
	/// Applies the same platform cap as UpdateViewer before adding.
	/// </summary>
	void OnEvent(EvntGameObtainViewerParticle e) {
		MasterAudio.PlaySound("GUI_Ingame_Like_Obtain");
		
		int platform_max_viewer = CoreManager.Instance.CalculatePlatformMaxViewerCount();
		
		int amount = e.Amount;
		if ((_viewerCount + amount) > platform_max_viewer) {
			amount = Mathf.Max(0, platform_max_viewer - _viewerCount);
		}
		
		_viewerCount += amount;
		SendViewerUpdateEvent(amount);
	}

	/// <summary>
	/// Setting timeScale to 0 freezes every deltaTime-driven timer in Update. The in-game loop bus
	/// is muted while paused.
	/// </summary>
	void OnEvent(EvntGamePause e) {
		_pause = true;
		
		Time.timeScale = 0.0f;
		
		if (_blurEffect != null) {
			_blurEffect.enabled = true;
		}
		
		MasterAudio.MuteBus("Ingame Loop");
	}

	void OnEvent(EvntGameResume e) {
		_pause = false;
		
		Time.timeScale = 1.0f;
		
		if (_blurEffect != null) {
			_blurEffect.enabled = false;
		}
		
		MasterAudio.UnmuteBus("Ingame Loop", true);
	}

	/// <summary>
	/// Pays out a pending chat once, from the chat's on-screen location. Unknown or already paid
	/// ids are ignored, and the paid amount counts toward the limit checked in UpdateStarChat.
	/// </summary>
	void OnEvent(EvntGameStarChatDisplayed e) {
		if (_starChats == null) {
			return;
		}
		
		if (_trPlayerVehicle == null) {
			return;
		}
		
		int amount;
		if (!_starChats.TryGetValue(e.Identifier, out amount)) {
			return;
		}
		
		ProcessStar(amount, e.SourceLocation, Common.MoneySourceType.Viewer);
		_starChats.Remove(e.Identifier);
		
		_starChatTotal += amount;
	}

	/// <summary>
	/// Done starts the Ready countdown, resets crime to level 1 and announces it, loads the
	/// starting viewers from user status rounded to a whole number, and sets the first star chat
	/// wait to 10–20 s.
	/// </summary>
	void OnEvent(EvntGameStartProcess e) {
		switch (e.Phase) {
			case EvntGameStartProcess.PhaseType.Done:
			
			_pause = false;
			
			_phase = Common.InGamePhaseType.Ready;
			
			SendReadyProcessEvent(EvntGameInGameReadyProcess.PhaseType.Start);
			
			_crimeLevel = 1;
			SendCrimeLevelEvent();
			
			float viewer_count = CoreManager.Instance.GetUserStatus(Common.UserStatusType.Viewer_Initial_Count);
			_viewerCount = Mathf.RoundToInt(viewer_count);

			_viewerTimer = 0.0f;
			
			_starChatTimer = 0.0f;
			_starChatDuration = UnityEngine.Random.Range(10.0f, 20.0f);
			
			break;
		}
	}

	/// <summary>
	/// Player kills add the event's crime score and a like reward at the death location. Registry
	/// removal comes after the phase check, so it only happens while InProgress.
	/// </summary>
	void OnEvent(EvntCitizenDead e) {
		if (_phase != Common.InGamePhaseType.InProgress) {
			return;
		}
		
		if (e.Killer != null) {
			if (e.Killer.tag.Equals("Player")) {
				AddCrimeScore(e.CrimeScore);
				
				ProcessLike(e.Reward, e.Location);
			}
		}
		
		if (_hostileCitizens != null && _hostileCitizens.ContainsKey(e.Identifier)) {
			_hostileCitizens.Remove(e.Identifier);
		}
	}

	/// <summary>
	/// Unlike deaths, disappearances are removed from the registry in any phase.
	/// </summary>
	void OnEvent(EvntHostileCitizenDisappear e) {
		if (_hostileCitizens != null && _hostileCitizens.ContainsKey(e.Identifier)) {
			_hostileCitizens.Remove(e.Identifier);
		}
	}

	void OnEvent(EvntPlayerInvincible e) {
		if (e.Invincible) {
			CancelGameOverCheck();
		}
	}

	void OnEvent(EvntPlayerSkillScore e) {
		switch (e.MoneyType) {
			case Common.MoneyType.Like:
			ProcessLike(e.Reward, e.Position);
			break;
			case Common.MoneyType.Star:
			ProcessStar(e.Reward, e.Position, Common.MoneySourceType.Skill);
			break;
		}
	}

	/// <summary>
	/// During play, health at or below 0 ends the game through the same path as an arrest.
	/// </summary>
	void OnEvent(EvntPlayerUpdateHealth e) {
		if (_phase != Common.InGamePhaseType.InProgress) {
			return;
		}
		
		if (e.Health <= 0) {
			StartCoroutine(ProcessGameOver());
		}
	}

	#endregion Event handlers

	/// <summary>
	/// The star total broken down by income source, reported by the StarIncome getters.
	/// </summary>
	private struct StarIncomeCounter {
		public int ActionProgress;
		public int MapItem;
		public int Viewer;
		public int Skill;
	}
}
