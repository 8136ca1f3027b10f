using UnityEngine;

/// <summary>
/// 한 판의 방송 시간(초) 기록.
/// </summary>
public class DMGameTime : DailyMission
{
    public DMGameTime(int category, int sub_category) : base(category, sub_category)
    {
    }

    public override void Update()
    {
        RecordCount(Mathf.FloorToInt(GameManager.Instance.GameTime));
    }
}
