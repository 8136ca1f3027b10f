/// <summary>
/// 고리 함정을 통과한 수: 태양 고리(41-1), 타이어 고리(41-2).
/// </summary>
public class DMPassTrap : DailyMission
{
    public DMPassTrap(int category, int sub_category) : base(category, sub_category)
    {
    }

    /// <summary>
    /// Initiate and OnDestroy add and remove the same handler, so the two calls must stay paired.
    /// </summary>
    public override void Initiate()
    {
        EventManager.Instance.AddListener<EvntPlayerPassTrap>(OnEvent);
    }

    public override void OnDestroy()
    {
        EventManager.Instance.RemoveListener<EvntPlayerPassTrap>(OnEvent);
    }

    private void OnEvent(EvntPlayerPassTrap e)
    {
        // Failed passes and events without a trap name are not counted.
        if (!e.Succeed || string.IsNullOrEmpty(e.TrapName))
        {
            return;
        }

        // Sub-category 1 matches names containing "sun" and any other value matches "tire";
        // lowercasing lets "SunRing" match.
        string ring = _subCategory == 1 ? "sun" : "tire";
        if (e.TrapName.ToLowerInvariant().Contains(ring))
        {
            AddCount(1);
        }
    }
}
