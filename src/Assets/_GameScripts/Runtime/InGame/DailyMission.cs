/// <summary>
/// 게임 중에 일일 미션의 진행을 세는 추적기. InGameDailyMission 이 미션의 분류에 맞는 것을 만든다.
/// </summary>
public abstract class DailyMission
{
    protected readonly int _category;
    protected readonly int _subCategory;

    protected DailyMission(int category, int sub_category)
    {
        _category = category;
        _subCategory = sub_category;
    }

    // 이벤트로 세는 미션은 여기서 리스너를 걸고 OnDestroy 에서 뗀다.
    public virtual void Initiate()
    {
    }

    public virtual void OnDestroy()
    {
    }

    // 매 프레임 세는 미션만 쓴다.
    public virtual void Update()
    {
    }

    // 누적형: 진행 수치를 더한다.
    protected void AddCount(int amount)
    {
        // Every tracker adds to the one current mission count in CoreManager; the category is not
        // passed.
        CoreManager.Instance.AddDailyMissionCount(amount);
    }

    // 기록형: 이번 판의 기록이 지금까지의 수치보다 크면 그만큼 올린다.
    protected void RecordCount(int value)
    {
        // A record of 12 over a current 8 adds 4; a record of 5 adds nothing.
        int diff = value - CoreManager.Instance.GetDailyMissionInfo().CurrentCount;
        if (diff > 0)
        {
            AddCount(diff);
        }
    }
}
