/*
 * A lobby menu whose child Panel, found once in Awake, is shown when the menu is entered and
 * hidden when it is left. A missing Panel makes both do nothing.
 */
using UnityEngine;

//로비 메뉴 - 차량 상점: 들어오면 Panel 을 보이고 나가면 숨긴다.
public class LobbyVehicleShop : LobbyMenu
{
    private GameObject _panel;

    void Awake()
    {
        Transform tr_panel = transform.FindChild("Panel");
        if (tr_panel != null)
        {
            _panel = tr_panel.gameObject;
        }
    }

    public override Common.LobbyMenuType GetMenuType()
    {
        return Common.LobbyMenuType.VehicleShop;
    }

    public override void OnEnter()
    {
        if (_panel != null)
        {
            _panel.SetActive(true);
        }
    }

    public override void OnExit()
    {
        if (_panel != null)
        {
            _panel.SetActive(false);
        }
    }
}
