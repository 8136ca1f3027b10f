/// <summary>
/// 한 판에 모은 시청자 수 기록.
/// </summary>
public class DMViewerCount : DailyMission
{
    public DMViewerCount(int category, int sub_category) : base(category, sub_category)
    {
    }

    /// <summary>
    /// Listens for viewer updates from Initiate until OnDestroy removes the same handler.
    /// </summary>
    public override void Initiate()
    {
        EventManager.Instance.AddListener<EvntGameUpdateViewer>(OnEvent);
    }

    public override void OnDestroy()
    {
        EventManager.Instance.RemoveListener<EvntGameUpdateViewer>(OnEvent);
    }

    private void OnEvent(EvntGameUpdateViewer e)
    {
        // Passes the reported viewer value to RecordCount rather than adding to a count.
        RecordCount(e.Viewer);
    }
}
