/*
 * Shows a sliding lobby panel for one vehicle, with four stat gauges, an ability line and a
 * separate name and rarity panel. Awake caches child transforms by path. Start empties the gauges,
 * hides both panels and registers the lobby event handlers. Events that pick a vehicle call
 * AssignCurrentData, then UpdateAbilityPanel and UpdateNamePanel, then Slide. AssignCurrentData
 * resets the gauge flags, so Update regrows each gauge toward its share of the default width.
 * Slide restarts the SlideProcess coroutine, which moves the panel between x -400 and x 0.
 */
using UnityEngine;
using Common;
using GameDataEditor;

public class LobbyVehicleInformation : MonoBehaviour
{   
    GameObject _panel;
    GameObject _namePanel;
    
    GameObject _ability1;

    RectTransform _rttrPanel;
    RectTransform _rttrSpeedGauge;
    RectTransform _rttrHandlingGauge;
    RectTransform _rttrAccelerationGauge;
    RectTransform _rttrHealthGauge;

    TMPro.TextMeshProUGUI _txtAbility1;
    TMPro.TextMeshProUGUI _txtRarity;
    TMPro.TextMeshProUGUI _txtName;

    /// <summary>
    /// Direction of the last slide that passed SlideProcess's checks; it is cleared by
    /// HideChildPanels. Slide uses it to drop a request in the same direction.
    /// </summary>
    bool _activated;

    /// <summary>
    /// Each gauge has a done flag and a ramp accumulator. The accumulator grows by 500 per second,
    /// so fill speed starts at 150 units per second and keeps rising until the flag is set.
    /// </summary>
    bool _doneSpeedGauge;
    float _accSpeedGauge;

    bool _doneHandlingGauge;
    float _accHandlingGauge;

    bool _doneAccelerationGauge;
    float _accAccelerationGauge;

    bool _doneHealthGauge;
    float _accHealthGauge;

    /// <summary>
    /// Speed gauge's rect size taken in Awake; all four gauges use its width as full scale and its
    /// height as their fixed height.
    /// </summary>
    Vector2 _defaultGaugeSize;
    GDEVehicleData _currentVehicleData;

    /// <summary>
    /// Normalized 0..1 gauge fractions from AssignCurrentData; they stay 0 until data arrives, so
    /// gauges rest at zero width.
    /// </summary>
    float _speed;
    float _handling;
    float _acceleration;
    float _health;

    void Awake()
    {
        var panel = transform.FindChild("Panel");
        if (panel != null)
        {
            _panel = panel.gameObject;
            _rttrPanel = panel as RectTransform;
        }

        var speed_gauge = transform.FindChild("Panel/Speed/Gauge");
        if (speed_gauge != null)
        {
            _rttrSpeedGauge = speed_gauge as RectTransform;
        }

        var handling_gauge = transform.FindChild("Panel/Handling/Gauge");
        if (handling_gauge != null)
        {
            _rttrHandlingGauge = handling_gauge as RectTransform;
        }

        var acceleration_gauge = transform.FindChild("Panel/Acceleration/Gauge");
        if (acceleration_gauge != null)
        {
            _rttrAccelerationGauge = acceleration_gauge as RectTransform;
        }

        var health_gauge = transform.FindChild("Panel/Health/Gauge");
        if (health_gauge != null)
        {
            _rttrHealthGauge = health_gauge as RectTransform;
        }

        // Only the speed gauge is measured; without it the default size stays zero and every gauge
        // gets zero width and height.
        if (_rttrSpeedGauge != null)
        {
            _defaultGaugeSize = _rttrSpeedGauge.rect.size;
        }

        // 커스텀 패널 초기화
        InitializeAbilityPanel();
        InitializeNamePanel();
    }

    void Start()
    {
        if (_rttrSpeedGauge != null)
        {
            // Starting from zero width makes the first assigned vehicle's gauges grow in from
            // empty.
            _rttrSpeedGauge.sizeDelta = new Vector2(0.0f, _defaultGaugeSize.y);
        }
        if (_rttrHandlingGauge != null)
        {
            _rttrHandlingGauge.sizeDelta = new Vector2(0.0f, _defaultGaugeSize.y);
        }
        if (_rttrAccelerationGauge != null)
        {
            _rttrAccelerationGauge.sizeDelta = new Vector2(0.0f, _defaultGaugeSize.y);
        }
        if (_rttrHealthGauge != null)
        {
            _rttrHealthGauge.sizeDelta = new Vector2(0.0f, _defaultGaugeSize.y);
        }

        if (_panel != null)
        {
            // Activating and then deactivating leaves the panel hidden, but its children have been
            // active once, so their Awake has already run before the first slide.
            _panel.SetActive(true);
            _panel.SetActive(false);
        }

        if (_namePanel != null)
        {
            _namePanel.SetActive(true);
            _namePanel.SetActive(false);
        }

        // All six handlers share the overloaded name OnEvent, and the type argument picks the
        // overload.
        EventManager.Instance.AddListener<EvntLobbyMenuChange>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyPlatformInfoOpen>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbySelectRentalSlot>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbySelectVehicle>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyVehicleShopFinalize>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyVehicleShopResult>(OnEvent);
    }

    /// <summary>
    /// A gauge animates only while its done flag is false; AssignCurrentData clears the flags to
    /// start a new run.
    /// </summary>
    void Update()
    {
        if (!_doneSpeedGauge)
        {
            UpdateSpeedGauge();
        }
        if (!_doneHandlingGauge)
        {
            UpdateHandlingGauge();
        }
        if (!_doneAccelerationGauge)
        {
            UpdateAccelerationGauge();
        }
        if (!_doneHealthGauge)
        {
            UpdateHealthGauge();
        }
    }

    /// <summary>
    /// Reports the panel's active state, not _activated; during a slide-out the panel stays active
    /// until SlideProcess ends.
    /// </summary>
    public bool IsActivated()
    {
        if (_panel == null)
        {
            return false;
        }

        return _panel.activeSelf;
    }

    /// <summary>
    /// Hides both panels at once with no animation and clears _activated, so the next Slide(true)
    /// is not ignored.
    /// </summary>
    public void HideChildPanels()
    {
        if (_panel != null)
        {
            _panel.SetActive(false);
        }
        if (_namePanel != null)
        {
            _namePanel.SetActive(false);
        }
        _activated = false;
    }

    /// <summary>
    /// Null input keeps the previous data and gauges. Widths are not reset, so each gauge moves
    /// from its current width to the new target with a freshly restarted ramp.
    /// </summary>
    public void AssignCurrentData(GDEVehicleData data)
    {
        if (data == null)
        {
            return;
        }

        _doneSpeedGauge = false;
        _accSpeedGauge = 0.0f;
        // E.g. max_speed 90 gives 0.5; 270 gives 1.5, clamped to 1.
        _speed = Mathf.Clamp01(data.max_speed / 180.0f);

        _doneHandlingGauge = false;
        _accHandlingGauge = 0.0f;
        // Average steer angle, divided by angular_drag over 0.5, divided by 20. E.g. angles 30 and
        // 10 average 20; angular_drag 0.5 gives 1, so 20/1/20 = 1; angular_drag 1 gives 0.5.
        var steer_angle = (data.low_speed_steer_angle + data.high_speed_steer_angle) * (1.0f / 2.0f);
        var rigidbody_angular_drag = data.angular_drag / 0.5f;
        _handling = Mathf.Clamp01(steer_angle / rigidbody_angular_drag / 20.0f);

        _doneAccelerationGauge = false;
        _accAccelerationGauge = 0.0f;
        // E.g. acceleration 2500 gives 0.5.
        _acceleration = Mathf.Clamp01(data.acceleration / 5000.0f);

        _doneHealthGauge = false;
        _accHealthGauge = 0.0f;
        // E.g. max_health 100 gives 0.5.
        _health = Mathf.Clamp01(data.max_health / 200.0f);

        // Stored last; the panel updates and SlideProcess read this field, and SlideProcess exits
        // early while it is null.
        _currentVehicleData = data;
    }

    /// <summary>
    /// Ability text is read from the ability object itself, not from a child.
    /// </summary>
    void InitializeAbilityPanel()
    {
        var ability = transform.FindChild("Panel/Ability/Ability 1");
        if (ability != null)
        {
            _ability1 = ability.gameObject;
            _txtAbility1 = ability.GetComponent<TMPro.TextMeshProUGUI>();
        }
    }

    /// <summary>
    /// A record with an empty Key leaves the panel as it was. ability_1_key above 0 shows the line
    /// with its assembled text; 0 or below hides it.
    /// </summary>
    void UpdateAbilityPanel()
    {
        if (_currentVehicleData == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(_currentVehicleData.Key))
        {
            return;
        }

        var ability_key = _currentVehicleData.ability_1_key;
        if (ability_key > 0)
        {
            if (_ability1 != null)
            {
                _ability1.SetActive(true);
            }

            if (_txtAbility1 != null)
            {
                var user_status = GameLogicUtility.ConvertToUserStatus(ability_key);
                var value = _currentVehicleData.ability_1_value;

                _txtAbility1.SetText(GameLogicUtility.AssembleAbilityString(user_status, value));
            }
        }
        else
        {
            if (_ability1 != null)
            {
                _ability1.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The name panel sits beside Panel, not inside it, and SlideProcess shows or hides it
    /// separately.
    /// </summary>
    void InitializeNamePanel()
    {
        var name_panel = transform.FindChild("Name Panel");
        if (name_panel != null)
        {
            _namePanel = name_panel.gameObject;
        }

        var name_text = transform.FindChild("Name Panel/Name");
        if (name_text != null)
        {
            _txtName = name_text.GetComponent<TMPro.TextMeshProUGUI>();
        }

        var rarity = transform.FindChild("Name Panel/Rarity");
        if (rarity != null)
        {
            _txtRarity = rarity.GetComponent<TMPro.TextMeshProUGUI>();
        }
    }

    void UpdateNamePanel()
    {
        if (_currentVehicleData == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(_currentVehicleData.Key))
        {
            return;
        }

        // Shared StringBuilder from ResourceManager; setting Length to 0 clears earlier contents,
        // and a name "X" is shown as "- X -".
        var text = ResourceManager.Instance.StringBuilder;
        if (_txtName != null && text != null)
        {
            text.Length = 0;
            text.AppendFormat("- {0} -", _currentVehicleData.name);

            _txtName.SetText(text.ToString());
        }

        if (_txtRarity != null)
        {
            var rarity = GameLogicUtility.ConvertToRarity(_currentVehicleData.rarity);

            // Shows the rarity enum's name upper-cased, tinted with that rarity's color.
            _txtRarity.SetText(rarity.ToString().ToUpper());
            _txtRarity.color = GameLogicUtility.GetRarityColor(rarity);
        }
    }

    /// <summary>
    /// A request matching _activated is dropped, so repeated Slide(true) calls don't restart the
    /// delay. A reverse request stops every coroutine on this component and starts a new slide from
    /// the current position.
    /// </summary>
    void Slide(bool enter, float delay = 0.0f)
    {
        if (enter && _activated)
        {
            return;
        }

        if (!enter && !_activated)
        {
            return;
        }

        StopAllCoroutines();
        StartCoroutine(SlideProcess(enter, delay));
    }

    System.Collections.IEnumerator SlideProcess(bool enter, float delay)
    {
        if (_panel == null)
        {
            yield break;
        }

        if (_rttrPanel == null)
        {
            yield break;
        }

        if (_currentVehicleData == null)
        {
            yield break;
        }

        // Set before the delay, so a second Slide(true) during the wait is dropped. The early
        // exits above leave _activated unchanged.
        _activated = enter;

        if (enter)
        {
            yield return new WaitForSeconds(delay);
        }

        // x -400 is the hidden spot and x 0 the shown spot; y stays at 75.
        Vector2 pos1 = new Vector2(-400.0f, 75.0f);
        Vector2 pos2 = new Vector2(0.0f, 75.0f);
        // Starting from the current position lets a reversed slide go on from where the stopped
        // one left off.
        Vector2 start = _rttrPanel.anchoredPosition;
        Vector2 dest = enter ? pos2 : pos1;
        float acceleration = 0.0f;

        Vector2 position = start;

        // Panel is active in both directions so the slide-out is visible; the name panel shows
        // only on entry and hides as soon as an exit begins.
        _panel.SetActive(true);
        _rttrPanel.anchoredPosition = position;

        if (_namePanel != null)
        {
            _namePanel.SetActive(enter);
        }

        yield return null;

        // Speed is 2500 units per second plus 2000 per second per second. At 60 fps the first step
        // is (2500 + 33.3) / 60, about 42 units. Clamping to the start..dest range prevents
        // overshoot, and if start already equals dest the loop is skipped.
        while (Mathf.Abs(dest.x - position.x) > 0.1f)
        {
            acceleration += 2000.0f * Time.deltaTime;

            float amount = (2500.0f + acceleration) * Time.deltaTime;

            if (dest.x > start.x)
            {
                position.x = Mathf.Clamp(position.x + amount, start.x, dest.x);
            }
            else
            {
                position.x = Mathf.Clamp(position.x - amount, dest.x, start.x);
            }

            _rttrPanel.anchoredPosition = position;

            yield return null;
        }

        _rttrPanel.anchoredPosition = dest;

        // A finished exit deactivates the panel; a finished entry leaves it active.
        _panel.SetActive(enter);
    }

    /// <summary>
    /// Mathf.MoveTowards takes a step of (150 + ramp) × deltaTime in either direction. At 60 fps
    /// the first step is (150 + 8.3) / 60, about 2.6 units. The gauge is done within 1 unit of the
    /// target, leaving that last gap unfilled.
    /// </summary>
    void UpdateSpeedGauge()
    {
        if (_rttrSpeedGauge == null)
        {
            return;
        }

        _accSpeedGauge += Time.deltaTime * 500.0f;

        Vector2 size = _rttrSpeedGauge.sizeDelta;
        float target_size_x = _defaultGaugeSize.x * _speed;
        float delta = (150.0f + _accSpeedGauge) * Time.deltaTime;

        float calc_x = Mathf.MoveTowards(size.x, target_size_x, delta);

        _rttrSpeedGauge.sizeDelta = new Vector2(calc_x, _defaultGaugeSize.y);
        if (Mathf.Abs(target_size_x - calc_x) < 1.0f)
        {
            _doneSpeedGauge = true;
        }
    }

    /// <summary>
    /// Same ramped approach as UpdateSpeedGauge, toward the _handling share of the default width.
    /// </summary>
    void UpdateHandlingGauge()
    {
        if (_rttrHandlingGauge == null)
        {
            return;
        }

        _accHandlingGauge += Time.deltaTime * 500.0f;

        Vector2 size = _rttrHandlingGauge.sizeDelta;
        float target_size_x = _defaultGaugeSize.x * _handling;
        float delta = (150.0f + _accHandlingGauge) * Time.deltaTime;

        float calc_x = Mathf.MoveTowards(size.x, target_size_x, delta);

        _rttrHandlingGauge.sizeDelta = new Vector2(calc_x, _defaultGaugeSize.y);
        if (Mathf.Abs(target_size_x - calc_x) < 1.0f)
        {
            _doneHandlingGauge = true;
        }
    }

    /// <summary>
    /// Same ramped approach as UpdateSpeedGauge, toward the _acceleration share of the default
    /// width.
    /// </summary>
    void UpdateAccelerationGauge()
    {
        if (_rttrAccelerationGauge == null)
        {
            return;
        }

        _accAccelerationGauge += Time.deltaTime * 500.0f;

        Vector2 size = _rttrAccelerationGauge.sizeDelta;
        float target_size_x = _defaultGaugeSize.x * _acceleration;
        float delta = (150.0f + _accAccelerationGauge) * Time.deltaTime;

        float calc_x = Mathf.MoveTowards(size.x, target_size_x, delta);

        _rttrAccelerationGauge.sizeDelta = new Vector2(calc_x, _defaultGaugeSize.y);
        if (Mathf.Abs(target_size_x - calc_x) < 1.0f)
        {
            _doneAccelerationGauge = true;
        }
    }

    /// <summary>
    /// Same ramped approach as UpdateSpeedGauge, toward the _health share of the default width.
    /// </summary>
    void UpdateHealthGauge()
    {
        if (_rttrHealthGauge == null)
        {
            return;
        }

        _accHealthGauge += Time.deltaTime * 500.0f;

        Vector2 size = _rttrHealthGauge.sizeDelta;
        float target_size_x = _defaultGaugeSize.x * _health;
        float delta = (150.0f + _accHealthGauge) * Time.deltaTime;

        float calc_x = Mathf.MoveTowards(size.x, target_size_x, delta);

        _rttrHealthGauge.sizeDelta = new Vector2(calc_x, _defaultGaugeSize.y);
        if (Mathf.Abs(target_size_x - calc_x) < 1.0f)
        {
            _doneHealthGauge = true;
        }
    }

    /// <summary>
    /// Entering Garage slides in after 0.8 s, leaving Garage slides out, and other menu changes are
    /// ignored.
    /// </summary>
    void OnEvent(EvntLobbyMenuChange e)
    {
        if (e.CurrentMenuType.Equals(LobbyMenuType.Garage))
        {
            Slide(true, 0.8f);
        }
        else if (e.PrevMenuType.Equals(LobbyMenuType.Garage))
        {
            Slide(false);
        }
    }

    /// <summary>
    /// Opening platform info slides out and closing it slides back in, but only in the Lobby phase.
    /// </summary>
    void OnEvent(EvntLobbyPlatformInfoOpen e)
    {
        if (CoreManager.Instance.Phase != GamePhaseType.Lobby)
        {
            return;
        }

        Slide(!e.Open);
    }

    /// <summary>
    /// Maps the slot index to a vehicle key and then to data; any failed lookup leaves the panel
    /// untouched.
    /// </summary>
    void OnEvent(EvntLobbySelectRentalSlot e)
    {
        var vehicle_key = CoreManager.Instance.GetRentalShopVehicleKey(e.SlotIndex);
        if (string.IsNullOrEmpty(vehicle_key))
        {
            return;
        }

        GDEVehicleData data;
        if (!CoreManager.Instance.GetVehicleData(vehicle_key, out data))
        {
            return;
        }

        if (data == null)
        {
            return;
        }
        AssignCurrentData(data);
        UpdateAbilityPanel();
        UpdateNamePanel();
        Slide(true);
    }

    /// <summary>
    /// A null VehicleData is ignored by AssignCurrentData, so the panels keep the previous vehicle
    /// while Slide(true) still runs.
    /// </summary>
    void OnEvent(EvntLobbySelectVehicle e)
    {
        AssignCurrentData(e.VehicleData);
        UpdateAbilityPanel();
        UpdateNamePanel();
        Slide(true);
    }

    void OnEvent(EvntLobbyVehicleShopFinalize e)
    {
        if (UIManager.Instance.CurrentLobbyMenuType != LobbyMenuType.VehicleShop)
        {
            return;
        }

        Slide(false);
    }

    /// <summary>
    /// Shows the picked vehicle, sliding in after 0.7 s, but only while the vehicle shop menu is
    /// current.
    /// </summary>
    void OnEvent(EvntLobbyVehicleShopResult e)
    {
        if (UIManager.Instance.CurrentLobbyMenuType != LobbyMenuType.VehicleShop)
        {
            return;
        }

        AssignCurrentData(e.PickedVehicleData);
        UpdateAbilityPanel();
        UpdateNamePanel();
        Slide(true, 0.7f);
    }

    /// <summary>
    /// Replaces any non-empty I2 Localization MainTranslation with the current vehicle's ability
    /// string, so the localized term shows that text.
    /// </summary>
    public void OnModifyLocalization()
    {
        if (string.IsNullOrEmpty(I2.Loc.Localize.MainTranslation))
        {
            return;
        }

        if (_currentVehicleData == null)
        {
            return;
        }

        var ability_key = _currentVehicleData.ability_1_key;
        var value = _currentVehicleData.ability_1_value;
        var user_status = GameLogicUtility.ConvertToUserStatus(ability_key);

        I2.Loc.Localize.MainTranslation = GameLogicUtility.AssembleAbilityString(user_status, value);
    }
}
