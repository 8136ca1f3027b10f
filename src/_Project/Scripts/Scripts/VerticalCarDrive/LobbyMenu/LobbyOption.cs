/*
 * Finds its child Panel in Awake and shows or hides it on request. IsOpenPanel reads the panel's
 * own active flag, so it can be true while a parent is inactive, and it is false when no Panel
 * exists.
 */
using UnityEngine;

//설정 창
public class LobbyOption : MonoBehaviour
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

    public bool IsOpenPanel()
    {
        return _panel != null && _panel.activeSelf;
    }

    public void ShowPanel()
    {
        if (_panel != null)
        {
            _panel.SetActive(true);
        }
    }

    public void HidePanelAutomatically()
    {
        if (_panel != null)
        {
            _panel.SetActive(false);
        }
    }
}
