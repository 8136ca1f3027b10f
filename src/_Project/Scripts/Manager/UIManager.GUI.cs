public partial class UIManager
{
    //방송국 창의 게임 시작 버튼
    public void StartGame()
    {
        CoreManager.Instance.StartGame();
    }

    //결과 화면에서 로비로 돌아간다.
    public void ReturnToLobby()
    {
        CoreManager.Instance.ReturnToLobby();
    }
}
