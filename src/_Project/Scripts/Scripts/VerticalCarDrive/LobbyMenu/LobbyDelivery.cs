/*
 * A lobby menu that finds its child Panel once in Awake, shows it on enter and hides it on exit.
 * Entering also notifies CoreManager through VisitDelivery each time.
 */
using UnityEngine;

//로비 메뉴 - 배달 업체: 들어오면 Panel 을 보이고 나가면 숨긴다.
public class LobbyDelivery : LobbyMenu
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
        return Common.LobbyMenuType.Delivery;
    }

    public override void OnEnter()
    {
        if (_panel != null)
        {
            _panel.SetActive(true);
        }

        CoreManager.Instance.VisitDelivery();
    }

    public override void OnExit()
    {
        if (_panel != null)
        {
            _panel.SetActive(false);
        }
    }
}
