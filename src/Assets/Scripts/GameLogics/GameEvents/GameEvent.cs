/// <summary>
/// 모든 게임 이벤트의 기반. EventManager 와 EventController 가 타입별로 전달한다.
/// </summary>
public class GameEvent
{
}
