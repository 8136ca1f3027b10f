/*
 * Part of CoreManager that runs the base camp's delivery, studio and shop features on the saved
 * user data. The delivery is a small state machine. VisitDelivery may load three new rewards, then
 * DeliveryStep advances through two signals: the view reporting each finished animation through
 * EvntBasecampDeliveryPhase, and ProgressDelivery. It ends in a roulette that pays one reward.
 * Studio equipment is owned, then activated one item per category. Vehicles are bought for stars
 * or laid out in rental slots. Every random pick goes through PickRandomKey over a schema's data
 * keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GameDataEditor;

/// <summary>
/// 베이스캠프: 배달 업체가 가져온 보상들, 스튜디오 장비, 차량 상점의 뽑기와 렌탈 샵.
/// </summary>
public partial class CoreManager
{
    private partial class UserData
    {
        /// <summary>
        /// Saved with the rest of UserData: the current delivery's rewards with their Picked flags,
        /// the game count at which the next delivery may load, owned equipment, and active
        /// equipment keys.
        /// </summary>
        public List<Common.DeliveryRewardInfo> DeliveryRewards = new List<Common.DeliveryRewardInfo>();
        public int NextDeliveryGameCount;
        public List<Common.SEQInfo> OwnedSEQs = new List<Common.SEQInfo>();
        public List<string> ActivatedSEQs = new List<string>();
    }

    // 배달 업체의 진행: 트럭이 와서 상자를 여는 중 → 룰렛 대기 → 룰렛 → 보상을 집음
    private enum DeliveryStep
    {
        None,
        Unveil,
        Ready,
        Roll,
        Picked
    }

    /// <summary>
    /// Three rewards per delivery, three more games before the next delivery may load, and 300
    /// stars per vehicle pull.
    /// </summary>
    private const int kDeliveryRewardCount = 3;
    private const int kDeliveryGameInterval = 3;
    private const int kVehicleShopPrice = 300;
    private const int kRentalSlotCount = 3;

    private DeliveryStep _deliveryStep;
    /// <summary>
    /// -1 until a roulette picks a slot; after that it holds the last picked slot.
    /// </summary>
    private int _deliveryPickedSlot = -1;
    /// <summary>
    /// Set by PickVehicle for GachaBox to read when its box opens; cleared by FinalizeVehicleShop.
    /// </summary>
    private GDEVehicleData _pickedVehicleData;

    public ReadOnlyCollection<Common.DeliveryRewardInfo> DeliveryRewards
    {
        // A read-only wrapper over the live list, so it reflects later changes.
        get { return _user.DeliveryRewards.AsReadOnly(); }
    }

    public bool GetDeliveryRewardInfo(int slot_index, out Common.DeliveryRewardInfo info)
    {
        bool found = slot_index >= 0 && slot_index < _user.DeliveryRewards.Count;
        // An out-of-range slot returns false with a default info instead of throwing.
        info = found ? _user.DeliveryRewards[slot_index] : new Common.DeliveryRewardInfo();
        return found;
    }

    public bool IsPickedDeliveryReward()
    {
        // One picked reward marks the delivery as already visited.
        return _user.DeliveryRewards.Exists(reward => reward.Picked);
    }

    public int CalculateDeliveryRewardRemainCount()
    {
        return _user.DeliveryRewards.FindAll(reward => !reward.Picked).Count;
    }

    // 배달 업체에 들어오면: 남은 보상이 없고 판 수가 찼으면 새 배달을 싣는다. 처음이면 트럭이 오고, 이미 집어 본 배달이면 상자들이 바로 열려 있다.
    public void VisitDelivery()
    {
        EventManager.Instance.AddListener<EvntBasecampDeliveryPhase>(OnEvent);

        // A new delivery loads only when no unpicked reward remains. If the game count is still
        // below NextDeliveryGameCount, the step is reset and no phase is sent.
        if (CalculateDeliveryRewardRemainCount() <= 0 && !LoadNewDelivery())
        {
            _deliveryStep = DeliveryStep.None;
            return;
        }

        // A revisit skips the truck and goes straight to Ready; a fresh delivery waits in Unveil
        // for MovingMart_Ready.
        bool revisit = IsPickedDeliveryReward();
        _deliveryStep = revisit ? DeliveryStep.Ready : DeliveryStep.Unveil;
        SendDeliveryPhase(revisit ? EvntLobbyDeliveryPhase.PhaseType.Revisit : EvntLobbyDeliveryPhase.PhaseType.Unveil, -1);
    }

    // 배달 업체의 진행 버튼: 상자가 보이면 룰렛을 준비하고, 보상을 집었으면 마무리한다.
    public void ProgressDelivery()
    {
        // The button does nothing in any other step, including Unveil and Roll.
        if (_deliveryStep == DeliveryStep.Ready)
        {
            _deliveryStep = DeliveryStep.Roll;
            SendDeliveryPhase(EvntLobbyDeliveryPhase.PhaseType.RollReady, -1);
        }
        else if (_deliveryStep == DeliveryStep.Picked)
        {
            _deliveryStep = DeliveryStep.None;
            SendDeliveryPhase(EvntLobbyDeliveryPhase.PhaseType.Finalize, _deliveryPickedSlot);
        }
    }

    private bool LoadNewDelivery()
    {
        float game_count;
        // A missing statistic leaves game_count at 0.
        _user.GameStatistics.TryGetValue(Common.GameStatisticType.TotalGameCount, out game_count);
        if (game_count < _user.NextDeliveryGameCount)
        {
            return false;
        }

        // Drops every old reward; this runs only after the caller has found none left unpicked.
        _user.DeliveryRewards.Clear();
        for (int i = 0; i < kDeliveryRewardCount; ++i)
        {
            // Each reward is added before the next roll, so IsInDelivery stops one delivery from
            // repeating a vehicle or equipment key.
            _user.DeliveryRewards.Add(RollDeliveryReward());
        }
        // Loading at 7 total games makes the next delivery due at 10.
        _user.NextDeliveryGameCount = (int)game_count + kDeliveryGameInterval;
        SaveData();
        return true;
    }

    // 배달 보상 하나: 아직 없는 차량이나 열린 세트의 스튜디오 장비(등급은 그 데이터의 등급), 없으면 별이나 좋아요(등급에 따라 개수).
    private Common.DeliveryRewardInfo RollDeliveryReward()
    {
        // Random.Range with ints excludes the maximum, so 0 to 3 are drawn evenly and cast to a
        // reward type.
        Common.DeliveryRewardInfo info = new Common.DeliveryRewardInfo((Common.DeliveryRewardType)Random.Range(0, 4));
        if (info.RewardType == Common.DeliveryRewardType.Vehicle)
        {
            // An empty key comes back when every shop vehicle is owned or already in this
            // delivery.
            info.RewardDataKey = PickRandomKey("Vehicle", key => IsShopVehicle(key) && !IsOwnedVehicle(key) && !IsInDelivery(key));
            GDEVehicleData vehicle;
            if (GetVehicleData(info.RewardDataKey, out vehicle))
            {
                info.Rarity = GameLogicUtility.ConvertToRarity(vehicle.rarity);
            }
        }
        else if (info.RewardType == Common.DeliveryRewardType.StudioEquipment)
        {
            List<Common.SEQSetInfo> sets = new List<Common.SEQSetInfo>();
            GetSEQSetInfos(sets);
            // Equipment qualifies only if it is unowned, not already in the delivery, and part of
            // a set that some unlocked region opens.
            info.RewardDataKey = PickRandomKey("StudioEquipment", key => !IsOwnedSEQ(key) && !IsInDelivery(key)
                && sets.Exists(set => set.Owned && set.SetID == GetSEQData(key).set_id));
            GDEStudioEquipmentData seq = GetSEQData(info.RewardDataKey);
            if (seq != null)
            {
                info.Rarity = GameLogicUtility.ConvertToRarity(seq.rarity);
            }
        }

        // When no vehicle or equipment key was found, the reward becomes stars. This relies on
        // both types sorting at or below StudioEquipment.
        if (info.RewardType <= Common.DeliveryRewardType.StudioEquipment && string.IsNullOrEmpty(info.RewardDataKey))
        {
            info.RewardType = Common.DeliveryRewardType.Star;
        }
        if (info.RewardType == Common.DeliveryRewardType.Star || info.RewardType == Common.DeliveryRewardType.Like)
        {
            // Random.Range(1, 4) gives 1 to 3. The count is the rarity's value times 10 for stars
            // or 500 for likes, so a rarity valued 2 gives 20 stars or 1000 likes.
            info.Rarity = GameLogicUtility.ConvertToRarity(Random.Range(1, 4));
            info.Count = (int)info.Rarity * (info.RewardType == Common.DeliveryRewardType.Star ? 10 : 500);
        }
        return info;
    }

    private bool IsInDelivery(string data_key)
    {
        return _user.DeliveryRewards.Exists(reward => reward.RewardDataKey == data_key);
    }

    // 배달 보상을 한 번만 지급하고 저장한다.
    private void PayDeliveryReward(int slot_index)
    {
        // slot_index must be in range; the list indexer throws otherwise.
        Common.DeliveryRewardInfo info = _user.DeliveryRewards[slot_index];
        if (info.Picked)
        {
            return;
        }

        // Marked and stored before paying, so a second call for the same slot returns early and
        // pays nothing.
        info.Picked = true;
        _user.DeliveryRewards[slot_index] = info;
        switch (info.RewardType)
        {
            case Common.DeliveryRewardType.Vehicle:
                // AcquireVehicle ignores a vehicle already owned, and such a reward then grants
                // nothing.
                AcquireVehicle(info.RewardDataKey);
                break;
            case Common.DeliveryRewardType.StudioEquipment:
                AcquireSEQ(info.RewardDataKey);
                break;
            case Common.DeliveryRewardType.Star:
                _user.Star += info.Count;
                break;
            case Common.DeliveryRewardType.Like:
                _user.Like += info.Count;
                break;
        }
        SaveData();
    }

    // 트럭이 열리면 상자들을 하나씩 연다.
    private IEnumerator DeliveryUnveilProcess()
    {
        // One box opens per reward, 0.3 s apart. With three rewards they open at 0, 0.3 and 0.6 s,
        // and the step becomes Ready at 0.9 s.
        for (int i = 0; i < _user.DeliveryRewards.Count; ++i)
        {
            EvntLobbyDeliveryBox e = EventManager.Instance.GetEvent<EvntLobbyDeliveryBox>();
            e.Type = EvntLobbyDeliveryBox.EventType.Open;
            e.BoxSlotIndex = i;
            EventManager.Instance.QueueEvent(e);

            yield return new WaitForSeconds(0.3f);
        }

        _deliveryStep = DeliveryStep.Ready;
    }

    // 룰렛: 남은 상자들 위로 표시를 세 바퀴 넘게 돌리다가 뽑힌 상자에 멈추고, 그 보상을 지급한다.
    private IEnumerator DeliveryRollProcess()
    {
        // Only unpicked slots enter the roulette.
        List<int> slots = new List<int>();
        for (int i = 0; i < _user.DeliveryRewards.Count; ++i)
        {
            if (!_user.DeliveryRewards[i].Picked)
            {
                slots.Add(i);
            }
        }
        // With nothing left to roll, the coroutine ends and the step stays at Roll.
        if (slots.Count <= 0)
        {
            yield break;
        }

        int picked = Random.Range(0, slots.Count);
        // The marker walks the slots for three full laps, then on to the pick. With 3 slots and
        // picked = 1, it moves 11 times (steps 0 to 10) and stops on slots[1].
        for (int step = 0; step <= slots.Count * 3 + picked; ++step)
        {
            EvntLobbyDeliveryBoxRollIndex e = EventManager.Instance.GetEvent<EvntLobbyDeliveryBoxRollIndex>();
            e.Index = slots[step % slots.Count];
            EventManager.Instance.QueueEvent(e);

            yield return new WaitForSeconds(0.1f);
        }

        // The reward is paid and saved before the view hears Picked.
        _deliveryPickedSlot = slots[picked];
        PayDeliveryReward(_deliveryPickedSlot);
        _deliveryStep = DeliveryStep.Picked;
        SendDeliveryPhase(EvntLobbyDeliveryPhase.PhaseType.Picked, _deliveryPickedSlot);
    }

    private void SendDeliveryPhase(EvntLobbyDeliveryPhase.PhaseType phase, int slot_index)
    {
        EvntLobbyDeliveryPhase e = EventManager.Instance.GetEvent<EvntLobbyDeliveryPhase>();
        e.Phase = phase;
        e.PickedSlotIndex = slot_index;
        EventManager.Instance.QueueEvent(e);
    }

    // 베이스캠프의 연출이 끝날 때마다 다음 단계로 넘어간다.
    private void OnEvent(EvntBasecampDeliveryPhase e)
    {
        // MovingMart_Ready and Roll_Ready act only in the step they expect; Restart_Ready sets
        // Ready from any step.
        switch (e.Phase)
        {
            case EvntBasecampDeliveryPhase.PhaseType.MovingMart_Ready:
                if (_deliveryStep == DeliveryStep.Unveil)
                {
                    StartCoroutine(DeliveryUnveilProcess());
                }
                break;
            case EvntBasecampDeliveryPhase.PhaseType.Roll_Ready:
                if (_deliveryStep == DeliveryStep.Roll)
                {
                    SendDeliveryPhase(EvntLobbyDeliveryPhase.PhaseType.Roll, -1);
                    StartCoroutine(DeliveryRollProcess());
                }
                break;
            case EvntBasecampDeliveryPhase.PhaseType.Restart_Ready:
                _deliveryStep = DeliveryStep.Ready;
                break;
        }
    }

    /*****************************************************************
     * Studio
     *****************************************************************/
    public ReadOnlyCollection<Common.SEQInfo> OwnedSEQs
    {
        get { return _user.OwnedSEQs.AsReadOnly(); }
    }

    public ReadOnlyCollection<string> ActivatedSingleSEQs
    {
        get { return _user.ActivatedSEQs.AsReadOnly(); }
    }

    // 그 종류에 설치된 장비. 없으면 빈 문자열.
    public string GetActiveSingleSEQ(Common.StudioEquipmentType category)
    {
        // Find returns null when no active key matches, and that null becomes an empty string
        // here.
        return _user.ActivatedSEQs.Find(key => GameLogicUtility.ConvertToSEQType(GetSEQData(key).category) == category) ?? string.Empty;
    }

    // 가진 장비를 스튜디오에 설치한다. 같은 종류의 장비는 내려간다.
    public bool ActivateSEQ(string seq_key)
    {
        GDEStudioEquipmentData data = GetSEQData(seq_key);
        if (data == null || !IsOwnedSEQ(seq_key))
        {
            return false;
        }

        // Removing the category's current item first keeps one per category. With none active,
        // Remove gets the empty string and finds nothing. An item that is already active is
        // removed and added again.
        _user.ActivatedSEQs.Remove(GetActiveSingleSEQ(GameLogicUtility.ConvertToSEQType(data.category)));
        _user.ActivatedSEQs.Add(seq_key);
        SaveData();
        return true;
    }

    public void MarkSEQTouched(string seq_key)
    {
        int index = _user.OwnedSEQs.FindIndex(seq => seq.DataKey == seq_key);
        // Clears BrandNew once; an unowned or already seen key causes no save.
        if (index >= 0 && _user.OwnedSEQs[index].BrandNew)
        {
            _user.OwnedSEQs[index] = new Common.SEQInfo(seq_key, false);
            SaveData();
        }
    }

    // 세트 목록. 열린 지역이 풀어 준 세트(seq_unlock)는 가진 세트다.
    public void GetSEQSetInfos(List<Common.SEQSetInfo> infos)
    {
        // Clears the caller's list before refilling it, so one list can be reused.
        infos.Clear();

        List<string> keys;
        GDEDataManager.GetAllDataKeysBySchema("SEQSet", out keys);
        foreach (string key in keys)
        {
            Dictionary<string, object> dict;
            int set_id;
            // Records without a positive set_id are skipped.
            if (GDEDataManager.Get(key, out dict) && dict.TryGetInt("set_id", out set_id) && set_id > 0)
            {
                infos.Add(new Common.SEQSetInfo(key, set_id, IsUnlockedSEQSet(key)));
            }
        }
    }

    private bool IsUnlockedSEQSet(string set_key)
    {
        // A set is unlocked when any unlocked region names it in one of its three seq_unlock
        // fields.
        foreach (KeyValuePair<string, Common.RegionInfo> region in _user.Regions)
        {
            GDERegionData data = GetRegionData(region.Key);
            if (region.Value.Unlocked && data != null
                && (data.seq_unlock_1 == set_key || data.seq_unlock_2 == set_key || data.seq_unlock_3 == set_key))
            {
                return true;
            }
        }
        return false;
    }

    private bool IsOwnedSEQ(string seq_key)
    {
        return _user.OwnedSEQs.Exists(seq => seq.DataKey == seq_key);
    }

    private void AcquireSEQ(string seq_key)
    {
        // Unknown or already owned keys are ignored; new ones start as BrandNew until
        // MarkSEQTouched.
        if (GetSEQData(seq_key) != null && !IsOwnedSEQ(seq_key))
        {
            _user.OwnedSEQs.Add(new Common.SEQInfo(seq_key, true));
        }
    }

    /*****************************************************************
     * Garage, Vehicle Shop, Rental Shop
     *****************************************************************/
    public GDEBrandData GetBrandData(string brand_key)
    {
        Dictionary<string, object> dict;
        string schema;
        // Returns null unless the key exists and its record's _gdeSchema is Brand, so a key of
        // another schema is never read as a brand.
        if (string.IsNullOrEmpty(brand_key) || !GDEDataManager.Get(brand_key, out dict)
            || !dict.TryGetString("_gdeSchema", out schema) || schema != "Brand")
        {
            return null;
        }
        return new GDEBrandData(brand_key);
    }

    public Camera LobbyCamera
    {
        get { return LobbyCameraController != null ? LobbyCameraController.GetComponent<Camera>() : null; }
    }

    public GDEVehicleData PickedVehicleData
    {
        get { return _pickedVehicleData; }
    }

    // 차량 상점: 별을 내고 아직 없는 차량 한 대를 뽑는다. 뽑은 차량은 바로 가지고 현재 차량이 되며, 뽑기 기계가 움직인다.
    public bool PickVehicle()
    {
        // The pick comes before the price check: with under 300 stars, or no vehicle left to win,
        // no stars are spent and false is returned.
        string key = PickRandomKey("Vehicle", k => IsShopVehicle(k) && !IsOwnedVehicle(k));
        if (string.IsNullOrEmpty(key) || _user.Star < kVehicleShopPrice)
        {
            return false;
        }

        _user.Star -= kVehicleShopPrice;
        AcquireVehicle(key);
        _user.CurrentVehicleKey = key;
        SaveData();
        // Stored after saving, for GachaBox to read when its box opens.
        GetVehicleData(key, out _pickedVehicleData);

        EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntLobbyVehicleShopActivate>());
        return true;
    }

    // 뽑은 차량을 다 보고 나면 상점을 처음 상태로 돌린다.
    public void FinalizeVehicleShop()
    {
        _pickedVehicleData = null;
        EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntLobbyVehicleShopFinalize>());
    }

    // 렌탈 샵: 가지지 않은 차량을 슬롯마다 한 대씩 진열해 두고, 고른 슬롯의 차량을 빌려 차고에 보인다.
    public bool RentVehicle(int slot_index)
    {
        // Tops the rental shelf up to three vehicles, skipping owned and duplicate keys, and stops
        // early when no candidate remains.
        while (_user.RentalShopVehicles.Count < kRentalSlotCount)
        {
            string key = PickRandomKey("Vehicle", k => IsShopVehicle(k) && !IsOwnedVehicle(k) && !_user.RentalShopVehicles.Contains(k));
            if (string.IsNullOrEmpty(key))
            {
                break;
            }
            _user.RentalShopVehicles.Add(key);
        }

        // Fails when the chosen slot holds no vehicle, for example an index past the vehicles
        // found.
        if (string.IsNullOrEmpty(GetRentalShopVehicleKey(slot_index)))
        {
            return false;
        }

        _user.RentedSlotIndex = slot_index;
        SaveData();

        EvntLobbySelectRentalSlot e = EventManager.Instance.GetEvent<EvntLobbySelectRentalSlot>();
        e.SlotIndex = slot_index;
        EventManager.Instance.QueueEvent(e);
        return true;
    }

    private bool IsShopVehicle(string vehicle_key)
    {
        GDEVehicleData data;
        // A shop vehicle needs a rarity above 0 and any brand except brand_platforms.
        return GetVehicleData(vehicle_key, out data) && data.rarity > 0 && data.brand != "brand_platforms";
    }

    private void AcquireVehicle(string vehicle_key)
    {
        GDEVehicleData data;
        if (!GetVehicleData(vehicle_key, out data) || IsOwnedVehicle(vehicle_key))
        {
            return;
        }

        // A new vehicle is also listed as brand new, and an event with its brand is queued;
        // callers save afterwards.
        _user.OwnedVehicles.Add(vehicle_key);
        _user.BrandNewVehicles.Add(vehicle_key);

        EvntLobbyAcquiredVehicle e = EventManager.Instance.GetEvent<EvntLobbyAcquiredVehicle>();
        e.BrandKey = data.brand;
        e.VehicleKey = vehicle_key;
        EventManager.Instance.QueueEvent(e);
    }

    private static string PickRandomKey(string schema, System.Predicate<string> match)
    {
        List<string> keys;
        if (!GDEDataManager.GetAllDataKeysBySchema(schema, out keys))
        {
            return string.Empty;
        }
        keys = keys.FindAll(match);
        // Random.Range with ints excludes the upper bound, so each matching key has an equal
        // chance. An empty string means there was no match or no keys for the schema.
        return keys.Count > 0 ? keys[Random.Range(0, keys.Count)] : string.Empty;
    }
}
