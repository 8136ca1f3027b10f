/// <summary>
/// 아슬아슬하게 피한(니어 미스) 수.
/// </summary>
public class DMNearMiss : DailyMission
{
    public DMNearMiss(int category, int sub_category) : base(category, sub_category)
    {
    }

    public override void Initiate()
    {
        EventManager.Instance.AddListener<EvntVehicleNearMiss>(OnEvent);
    }

    public override void OnDestroy()
    {
        EventManager.Instance.RemoveListener<EvntVehicleNearMiss>(OnEvent);
    }

    private void OnEvent(EvntVehicleNearMiss e)
    {
        // Each near-miss event adds one. The speed, phase and alive checks happen where the event
        // is sent, so nothing is filtered here.
        AddCount(1);
    }
}
