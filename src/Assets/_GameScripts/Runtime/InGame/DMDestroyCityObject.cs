/// <summary>
/// 도시 오브젝트를 부순 수: 나무(1-3), 울타리(1-4), 항아리, 차 더미, 타이어 더미, 뼈(12-1~4).
/// </summary>
public class DMDestroyCityObject : DailyMission
{
    private readonly Common.CityObjectType _target;

    public DMDestroyCityObject(int category, int sub_category) : base(category, sub_category)
    {
        // Category 1 picks tree for sub 3 and wall for anything else. Every other category maps
        // sub 1 to 3 as below and any other sub to bone, so (12, 2) targets Junkyard_CarStack.
        if (category == 1)
        {
            _target = sub_category == 3 ? Common.CityObjectType.Common_Tree : Common.CityObjectType.Common_Wall;
            return;
        }

        switch (sub_category)
        {
            case 1:
                _target = Common.CityObjectType.Desert_Pot;
                break;
            case 2:
                _target = Common.CityObjectType.Junkyard_CarStack;
                break;
            case 3:
                _target = Common.CityObjectType.Junkyard_TireStack;
                break;
            default:
                _target = Common.CityObjectType.Desert_Bone;
                break;
        }
    }

    public override void Initiate()
    {
        EventManager.Instance.AddListener<EvntGameDestroyCityObject>(OnEvent);
    }

    public override void OnDestroy()
    {
        EventManager.Instance.RemoveListener<EvntGameDestroyCityObject>(OnEvent);
    }

    private void OnEvent(EvntGameDestroyCityObject e)
    {
        // Counts one for each destroyed object of the target type whose killer is tagged Player.
        if (e.Type == _target && e.Killer != null && e.Killer.tag.Equals("Player"))
        {
            AddCount(1);
        }
    }
}
