/*
 * Shows one pooled garage tile for the vehicle named by VehicleDataKey. OnUsed looks up the
 * vehicle data, then sets the icon, rarity badge and new mark, and the owned, rented and locked
 * overlays. It also registers for acquisition events, which are unregistered when the tile returns
 * to the pool. Selection toggles a highlight and clears a brand-new mark through CoreManager. A
 * click queues an EvntInputSelectVehicle with the tile's Index, brand and key. While the Garage
 * menu shows this tile's vehicle as current, an acquisition event re-queries the ownership state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Common;

public class VehicleSelectionEntry : SelectionEntry
    , IPointerDownHandler
    , IPointerClickHandler
{
    [HideInInspector]
    public string VehicleDataKey;

    GameObject _selected = null;
    GameObject _owned = null;
    GameObject _newIcon = null;
    GameObject _locked = null;
    GameObject _rentedKey = null;
    GameObject _rentedBack = null;
    Image _icon = null;
    Image _imgRarityBadge = null;
    /// <summary>
    /// Filled by OnUsed from VehicleDataKey, and read by clicks and acquisition events.
    /// </summary>
    GameDataEditor.GDEVehicleData _vehicleData = null;

    public GameDataEditor.GDEVehicleData VehicleData { get { return _vehicleData; } }

    //============================================================
    // unity methods
    //------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        // The Selected and Lock overlays start hidden. Awake runs once per pooled instance, so
        // OnUsed resets whatever changes between uses.
        var selected = transform.FindChild("Selected");
        if (selected != null)
        {
            _selected = selected.gameObject;
            if (_selected != null)
                _selected.SetActive(false);
        }
        var owned = transform.FindChild("Owned Back");
        if (owned != null)
            _owned = owned.gameObject;
        var back_rental = transform.FindChild("Rental Back");
        if (back_rental != null)
            _rentedBack = back_rental.gameObject;
        var locked = transform.FindChild("Lock");
        if (locked != null)
        {
            _locked = locked.gameObject;
            if (_locked != null)
                _locked.SetActive(false);
        }
        var key_rental = transform.FindChild("Rental Key");
        if (key_rental != null)
            _rentedKey = key_rental.gameObject;
        var icon = transform.FindChild("Icon");
        if (icon != null)
            _icon = icon.GetComponent<Image>();
        var newIcon = transform.FindChild("New Icon");
        if (newIcon != null)
            _newIcon = newIcon.gameObject;
        var rarityBadge = transform.FindChild("Rarity Badge");
        if (rarityBadge != null)
            _imgRarityBadge = rarityBadge.GetComponent<Image>();
    }
    
    //============================================================
    // public methods
    //------------------------------------------------------------
    /// <summary>
    /// 엔트리에 표시할 정보를 준비한다.
    /// </summary>
    /// <param name="parent"></param>
    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // VehicleDataKey must be set before the entry is used. If the lookup fails, nothing is
        // refreshed and no listener is added.
        if (CoreManager.Instance.GetVehicleData(VehicleDataKey, out _vehicleData) == false)
            return;

        if (_icon != null)
            _icon.sprite = ResourceManager.Instance.GetVehicleIcon(_vehicleData.icon_index);
        if (_selected != null)
            _selected.SetActive(false);
        if (_newIcon != null)
            _newIcon.SetActive(CoreManager.Instance.IsBrandNewVehicle(VehicleDataKey));
        if (_imgRarityBadge != null)
        {
            var rarity = GameLogicUtility.ConvertToRarity(_vehicleData.rarity);
            _imgRarityBadge.sprite = ResourceManager.Instance.GetRarityBadge(rarity);
        }

        var flag_owned = CoreManager.Instance.IsOwnedVehicle(VehicleDataKey);
        if (_owned != null)
        {
            _owned.SetActive(flag_owned);
        }

        // Rented means a rental slot is active (index 0 or more) and its vehicle key equals this
        // entry's key. A negative slot index means there is no rental.
        var flag_rentd = false;
        var slot_index = CoreManager.Instance.RentedSlotIndex;
        if (slot_index >= 0)
        {
            var key = CoreManager.Instance.GetRentalShopVehicleKey(slot_index);
            flag_rentd = VehicleDataKey.Equals(key);
        }

        // The lock shows only when the vehicle is neither owned nor rented. For example, an
        // unowned vehicle in the active rental slot shows the rental key and back instead of the
        // lock.
        if (_locked != null)
            _locked.SetActive(flag_owned == false && flag_rentd == false);
        if (_rentedKey != null)
            _rentedKey.SetActive(flag_rentd);
        if (_rentedBack != null)
            _rentedBack.SetActive(flag_rentd);

        // The listener is added on each use and removed in OnReturnToObjectPool.
        EventManager.Instance.AddListener<EvntLobbyAcquiredVehicle>(OnEvent);
    }

    /// <summary>
    /// 엔트리가 object pool로 돌아갈 준비가 되었을 때 호출된다.
    /// </summary>
    public override void OnReturnToObjectPool()
    {
        base.OnReturnToObjectPool();

        // remove listener
        EventManager.Instance.RemoveListener<EvntLobbyAcquiredVehicle>(OnEvent);
    }

    /// <summary>
    /// on selected
    /// </summary>
    public override void OnSelected()
    {
        // selected icon 활성화
        if (_selected != null)
            _selected.SetActive(true);

        // Selecting a brand-new vehicle hides its new mark and asks CoreManager to record the
        // vehicle as touched.
        var flag_new = CoreManager.Instance.IsBrandNewVehicle(VehicleDataKey);
        if (flag_new)
        {
            if (_newIcon != null)
                _newIcon.SetActive(false);

            CoreManager.Instance.RequestMarkVehicleTouched(VehicleDataKey);
        }
    }

    /// <summary>
    /// on deselected
    /// </summary>
    public override void OnDeselected()
    {
        // selected icon 비활성화
        if (_selected != null)
            _selected.SetActive(false);

        // The new mark is hidden unconditionally. For a vehicle that was new, OnSelected has
        // already cleared it.
        if (_newIcon != null)
            _newIcon.SetActive(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
       
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks before the vehicle data is loaded are ignored.
        if (_vehicleData == null)
            return;
        
        var evt = EventManager.Instance.GetEvent<EvntInputSelectVehicle>();
        if (evt != null)
        {
            evt.Index = Index;
            evt.BrandName = _vehicleData.brand;
            evt.VehicleKey = _vehicleData.Key;
            EventManager.Instance.QueueEvent(evt);
        }
    }

    //============================================================
    // private methods
    //------------------------------------------------------------
    /// <summary>
    /// 이벤트를 받았을 때 호출된다.
    /// </summary>
    /// <param name="e"></param>
    private void OnEvent(EvntLobbyAcquiredVehicle e)
    {
        // Reacts only in the Garage menu, and only on the tile of CoreManager's current vehicle.
        // The event's own fields are not read; the state is re-queried instead.
        if (UIManager.Instance.CurrentLobbyMenuType != LobbyMenuType.Garage)
            return;
        if (_vehicleData == null)
            return;
        var data = CoreManager.Instance.CurrentVehicleData;
        if (data == null)
            return;

        if (data.Key.Equals(_vehicleData.Key) == false)
            return;

        var flag_owned = CoreManager.Instance.IsOwnedVehicle(_vehicleData.Key);
        var flag_new = CoreManager.Instance.IsBrandNewVehicle(_vehicleData.Key);

        // Here the lock depends on ownership alone, without the rental check used in OnUsed.
        if (_locked != null)
            _locked.SetActive(flag_owned == false);
        if (_owned != null)
            _owned.SetActive(flag_owned);
        if (_newIcon != null)
            _newIcon.SetActive(flag_new);
    }
}
