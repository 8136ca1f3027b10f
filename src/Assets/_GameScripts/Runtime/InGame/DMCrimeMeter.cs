/// <summary>
/// 한 판에 오른 범죄 단계 기록.
/// </summary>
public class DMCrimeMeter : DailyMission
{
    public DMCrimeMeter(int category, int sub_category) : base(category, sub_category)
    {
    }

    public override void Initiate()
    {
        EventManager.Instance.AddListener<EvntGameCrimeLevel>(OnEvent);
    }

    public override void OnDestroy()
    {
        EventManager.Instance.RemoveListener<EvntGameCrimeLevel>(OnEvent);
    }

    private void OnEvent(EvntGameCrimeLevel e)
    {
        // Hands each reported level to RecordCount rather than adding to a count. Listening lasts
        // from Initiate until OnDestroy.
        RecordCount(e.Level);
    }
}
