/// <summary>
/// 차량이 받은 피해의 합: 전체(31-1), 회복한 체력(31-2), 충돌(31-3), 화염(31-4), 폭발(31-5).
/// </summary>
public class DMDamage : DailyMission
{
    public DMDamage(int category, int sub_category) : base(category, sub_category)
    {
    }

    public override void Initiate()
    {
        // Must pair with the RemoveListener in OnDestroy, or EventManager keeps calling this
        // tracker after its game.
        EventManager.Instance.AddListener<EvntPlayerUpdateHealth>(OnEvent);
    }

    public override void OnDestroy()
    {
        EventManager.Instance.RemoveListener<EvntPlayerUpdateHealth>(OnEvent);
    }

    /// <summary>
    /// Variation is the signed health change. Sub-category 1 sums losses as positive amounts and 2
    /// sums gains. Sub-categories 3 to 5 sum losses of one HealthType each. Any other sub-category
    /// counts nothing.
    /// </summary>
    private void OnEvent(EvntPlayerUpdateHealth e)
    {
        switch (_subCategory)
        {
            case 1:
                if (e.Variation < 0) AddCount(-e.Variation);
                break;
            case 2:
                if (e.Variation > 0) AddCount(e.Variation);
                break;
            case 3:
                AddDamage(e, Common.HealthType.Damage_Crash);
                break;
            case 4:
                AddDamage(e, Common.HealthType.Damage_Flame);
                break;
            case 5:
                AddDamage(e, Common.HealthType.Damage_Explosion);
                break;
        }
    }

    /// <summary>
    /// Negating Variation turns a loss into a positive count, so a Variation of -15 of the matching
    /// type adds 15.
    /// </summary>
    private void AddDamage(EvntPlayerUpdateHealth e, Common.HealthType type)
    {
        if (e.HealthType == type)
        {
            AddCount(-e.Variation);
        }
    }
}
