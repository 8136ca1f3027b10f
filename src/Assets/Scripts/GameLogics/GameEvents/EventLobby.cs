/*
 * Payload classes for lobby events: vehicle acquisition, delivery and basecamp phases, delivery
 * box interaction, roll index and progress, menu changes, region and platform activation, brand
 * and vehicle selection, studio equipment, daily missions, the vehicle shop and rental slots. Most
 * carry only keys, indices or flags, and several carry no fields and serve as plain signals.
 * Request and result pairs, such as region activation or rental slot selection and rent result,
 * share the same key or index field.
 */
using UnityEngine;


public class EvntLobbyAcquiredVehicle : GameEvent
{
    public string BrandKey;
    public string VehicleKey;
    public bool BuyImmediately = false;
}


public class EvntBasecampDeliveryPhase : GameEvent
{
    public enum PhaseType
    {
        MovingMart_Ready = 0,
        Roll_Ready,
        Restart_Ready
    }

    /// <summary>
    /// Defaults to MovingMart_Ready, the enum's zero value, when the sender does not set it.
    /// </summary>
    public PhaseType Phase = PhaseType.MovingMart_Ready;
}

public class EvntBasecampPickedSEQ : GameEvent
{
    public bool Picked = false;
    public Vector3 WorldPosition = new Vector3();
    public string DataKey;
}


public class EvntLobbyDeliveryPhase : GameEvent
{
    /// <summary>
    /// Values start at 0 and rise by one in declared order, from Unveil to Finalize.
    /// </summary>
    public enum PhaseType
    {
        Unveil = 0,
        UnveilEnd,
        Revisit,
        RollReady,
        Roll,
        Picked,
        Finalize
    }

    /// <summary>
    /// No initializer, so a newly created event reads as Unveil, the zero value, until the sender
    /// sets a phase.
    /// </summary>
    public PhaseType Phase;

    public int PickedSlotIndex;
}

public class EvntLobbyDeliveryBox : GameEvent
{
    public enum EventType
    {
        /// <summary>
        /// 빈박스에 커서가 플레이어가 근접하여 뚜껑을 오픈.
        /// </summary>
        Open = 0,

        /// <summary>
        /// 보상이 담긴 박스를 획득, 애니메이션이 종료되면 해당 박스는 화면에서 사라지게 된다.
        /// </summary>
        Picked,

        /// <summary>
        /// 빈박스에서 플래이어가 벗어나 뚜껑을 닫는다.
        /// </summary>
        Close
    }

    public EventType Type = EventType.Open;
    /// <summary>
    /// Slot of the box that the Type action refers to.
    /// </summary>
    public int BoxSlotIndex;
}

public class EvntLobbyDeliveryBoxRollIndex : GameEvent
{
    public int Index;
}

public class EvntLobbyDeliveryProgress : GameEvent
{
    /// <summary>
    /// Progress travels with its upper bound, so a receiver can show a ratio such as 3 of 10
    /// without other state.
    /// </summary>
    public int Progress;
    public int MaxProgress;
}


public class EvntLobbyMenuChange : GameEvent
{
    /// <summary>
    /// Both menus are sent, so a listener sees the transition without tracking the previous menu
    /// itself.
    /// </summary>
    public Common.LobbyMenuType PrevMenuType;
    public Common.LobbyMenuType CurrentMenuType;
}

public class EvntLobbyRegionActivationRequest : GameEvent
{
    public string RegionKey;
}

public class EvntLobbyRegionActivationResult : GameEvent
{
    public string RegionKey;
}

public class EvntLobbyPlatformActivate : GameEvent
{
    public string PlatformKey;
}

public class EvntLobbyPlatformInfoOpen : GameEvent
{
    public bool Open = false;
}

public class EvntLobbyPlatformSelectionWindow : GameEvent
{
    public bool Open = false;
}


public class EvntLobbyPlatformSelect : GameEvent
{
    public string PlatformKey;
}

public class EvntLobbySelectBrand : GameEvent
{
    public string BrandKey;
    public int IconIndex;

    /// <summary>
    /// 기본 차량 잠금 보조 해제를 통해 강제 선택했는가?
    /// </summary>
    public bool DefaultSelection = false;

    public string SelectedVehicleKey;

    public bool MenuMove = false;
}

public class EvntLobbySelectVehicle : GameEvent
{
    /// <summary>
    /// Stays null unless the sender assigns a vehicle record.
    /// </summary>
    public GameDataEditor.GDEVehicleData VehicleData = null;
}

public class EvntLobbyStudioActivateSEQ : GameEvent
{
    public Common.StudioEquipmentType Category;
    public GameDataEditor.GDEStudioEquipmentData Data = null;
}

public class EvntLobbyStudioReturnSEQ : GameEvent
{
}

public class EvntLobbyStudioSelectSEQ : GameEvent
{
    public GameDataEditor.GDEStudioEquipmentData Data = null;
}

public class EvntLobbyDailyMissionCreated : GameEvent
{
}



public class EvntLobbyVehicleShopActivate : GameEvent
{
}

public class EvntLobbyVehicleShopBoxOpen : GameEvent
{
}

public class EvntLobbyVehicleShopResult : GameEvent
{
    /// <summary>
    /// Null until the shop result is filled in by the sender.
    /// </summary>
    public GameDataEditor.GDEVehicleData PickedVehicleData = null;
}

public class EvntLobbyVehicleShopFinalize : GameEvent
{
}


/// <summary>
/// Selection carries a slot index that the matching rent result reports back in the same form.
/// </summary>
public class EvntLobbySelectRentalSlot : GameEvent
{
    public int SlotIndex;
}

public class EvntLobbyRentResult : GameEvent
{
    public int SlotIndex;
}
