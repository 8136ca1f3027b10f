/*
 * Finds its child Panel in Awake. ShowPanel turns on only that panel, while HideChildPanels turns
 * off every direct child, the Panel included.
 */
using UnityEngine;

//로비 홈 메뉴: 배너 Panel 과 그 밖의 자식 창들
public class LobbyMainMenu : MonoBehaviour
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

    public void ShowPanel()
    {
        if (_panel != null)
        {
            _panel.SetActive(true);
        }
    }

    public void HideChildPanels()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
