/// <summary>
/// 시민(1-1, 11-*) 또는 경찰(1-2, 13-*)을 처치한 수. 11, 13 분류는 서브 분류가 시민의 SubTypeID 이다.
/// </summary>
public class DMDestroyCitizen : DailyMission
{
    public DMDestroyCitizen(int category, int sub_category) : base(category, sub_category)
    {
    }

    public override void Initiate()
    {
        EventManager.Instance.AddListener<EvntCitizenDead>(OnEvent);
    }

    public override void OnDestroy()
    {
        EventManager.Instance.RemoveListener<EvntCitizenDead>(OnEvent);
    }

    private void OnEvent(EvntCitizenDead e)
    {
        // Only deaths whose killer is tagged Player count.
        if (e.Killer == null || !e.Killer.tag.Equals("Player"))
        {
            return;
        }

        bool citizen = e.Type == Common.ECitizenType.PeacefulCitizen;
        // Hostile citizens count as police here.
        bool police = e.Type == Common.ECitizenType.Police || e.Type == Common.ECitizenType.HostileCitizen;

        bool counted;
        // Category 1 checks only the kind: sub 1 means peaceful citizens, and any other sub means
        // police. Category 11 matches peaceful citizens by SubTypeID, and any other category
        // matches police by SubTypeID, so (13, 4) counts police with SubTypeID 4.
        switch (_category)
        {
            case 1:
                counted = _subCategory == 1 ? citizen : police;
                break;
            case 11:
                counted = citizen && e.SubTypeID == _subCategory;
                break;
            default:
                counted = police && e.SubTypeID == _subCategory;
                break;
        }

        if (counted)
        {
            AddCount(1);
        }
    }
}
