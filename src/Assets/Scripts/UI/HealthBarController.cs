/*
 * Shows the player's health as a fill bar and a "current/max" text, using the "Bar" and "Text"
 * child objects found in Awake. Listeners are registered in Start, after Awake has set up the
 * fields. A vehicle-selection event sets the text to full health, and a health-update event clamps
 * the health value and refreshes both the bar and the text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text;

public class HealthBarController : MonoBehaviour
{
    private Image _bar;
    private TextMeshProUGUI _txtHP;

    /// <summary>
    /// One builder kept per instance so text updates reuse it.
    /// </summary>
    private StringBuilder _sb;

    void Awake()
    {
        Transform t;

        t = transform.FindChild("Bar");

        if(t != null)
        {
            _bar = t.GetComponent<Image>();
        }

        t = transform.FindChild("Text");

        if(t != null)
        {
            _txtHP = t.GetComponent<TextMeshProUGUI>();
        }

        _sb = new StringBuilder();
    }

    private void Start()
    {
        EventManager.Instance.AddListener<EvntGameSelectVehicle>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerUpdateHealth>(OnEvent);
    }

    private void UpdateText(int current, int max)
    {
        if(_sb == null)
        {
            return;
        }

        if(_txtHP == null)
        {
            return;
        }

        _sb.Length = 0;

        _sb.AppendFormat("{0}/{1}", current, max);

        _txtHP.SetText(_sb.ToString());
    }

    private void UpdateBar(int current, int max)
    {
        if(_bar == null)
        {
            return;
        }

        // Float division, so 30 of 120 gives a fill of 0.25; the result is kept within 0 to 1.
        var ratio = Mathf.Clamp01((float)current / max);

        _bar.fillAmount = ratio;
    }

    private void OnEvent(EvntGameSelectVehicle e)
    {
        VehicleController vc = e.Vehicle.GetComponent<VehicleController>();

        if(vc == null)
        {
            return;
        }

        // Only the text is updated here; the bar's fill stays as it was.
        UpdateText(vc.MaxHealth, vc.MaxHealth);
    }

    private void OnEvent(EvntPlayerUpdateHealth e)
    {
        // A health of -5 with a max of 100 is shown as 0/100.
        var current = Mathf.Clamp(e.Health, 0, e.Max);
        var max = e.Max;

        UpdateBar(current, max);
        UpdateText(current, max);
    }
}
