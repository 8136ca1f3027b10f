/// <summary>
/// Declares payloads for input selections, each holding only the key, ID, type or index of the
/// chosen item, with no behaviour.
/// </summary>
public class EvntInputSelectPlatform : GameEvent
{
    public string DataKey;
}

public class EvntInputSelectRegionInfo : GameEvent
{
    public string RegionKey;
}

public class EvntInputSelectSEQCategory : GameEvent
{
    public Common.StudioEquipmentType Type = Common.StudioEquipmentType.None;
}

public class EvntInputSelectSEQSet : GameEvent
{
    public int SetID;
}

public class EvntInputSelectShopProduct : GameEvent
{
    public string ProductID;
}

public class EvntInputSelectVehicle : GameEvent
{
    public int Index;
    public string BrandName;
    public string VehicleKey;
}
