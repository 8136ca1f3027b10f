/*
 * Records the horizontal distance of each finished jump, floored to a whole number, from player
 * jump events. Start and in-progress phases are ignored.
 */
using UnityEngine;

/// <summary>
/// 한 번에 점프한 거리 기록.
/// </summary>
public class DMJumpDistance : DailyMission
{
    public DMJumpDistance(int category, int sub_category) : base(category, sub_category)
    {
    }

    public override void Initiate()
    {
        EventManager.Instance.AddListener<EvntPlayerJump>(OnEvent);
    }

    public override void OnDestroy()
    {
        EventManager.Instance.RemoveListener<EvntPlayerJump>(OnEvent);
    }

    private void OnEvent(EvntPlayerJump e)
    {
        if (e.Phase == EvntPlayerJump.PhaseType.Done)
        {
            RecordCount(Mathf.FloorToInt(e.Distance));
        }
    }
}
