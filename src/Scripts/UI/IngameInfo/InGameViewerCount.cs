/*
 * Runs the viewer-count display. Each frame, Update steps the shown count toward
 * GameManager.CurrentViewerCount with the same proportional catch-up used for the top-bar
 * counters. Each EvntGameUpdateViewer restarts a coloured "+N" or "-N" label that rises 30 units
 * while fading. EvntGameUpdateViewerIncrement rewrites the per-second rate text. OnEndGame zeroes
 * the shown count, hides the label and stops the label coroutine.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using System.Text;

public class InGameViewerCount : InGameBase
{
    GameObject _viewerVariation = null;
    RectTransform _rttrViewerVariation = null;
    TextMeshProUGUI _txtViewerCount = null;
    TextMeshProUGUI _txtViewerVariation = null;
    TextMeshProUGUI _txtViewerIncrement = null;
    int _currentViewerCount = 0;

    /// <summary>
    /// One unit added to every step, so the count still moves when the proportional part rounds to
    /// zero.
    /// </summary>
    readonly int _kDefaultViewerVariation = 1;


    #region MonoBehaviour Function
    protected override void Awake()
    {
        base.Awake();

        InitializeViewerCount();
    }

    void Start()
    {
        EventManager.Instance.AddListener<EvntGameUpdateViewer>(OnEvent);
        EventManager.Instance.AddListener<EvntGameUpdateViewerIncrement>(OnEvent);
    }

    void Update()
    {
        UpdateViewerCount();
    }
    #endregion // MonoBehaviour Function


    #region InGameBase Member
    protected override void Register()
    {
        var gui_info = new Common.InGameGUIInfo(gameObject, this);
        UIManager.Instance.RegisterIngameGUI(Common.InGameGUIType.ViewerCount, gui_info);
    }

    public override void OnStartGame()
    {
        if (_txtViewerCount != null)
        {
            _txtViewerCount.SetText("0");
        }
        // Shows the current rate at once, instead of waiting for the next increment event.
        UpdateViewerIncrement(GameManager.Instance.ViewerIncrement);

        _currentViewerCount = 0;
    }

    public override void OnEndGame()
    {
        _currentViewerCount = 0;

        if (_viewerVariation != null)
        {
            _viewerVariation.SetActive(false);
        }

        if (_txtViewerCount != null)
        {
            _txtViewerCount.SetText(_currentViewerCount.ToString());
        }

        // Stops any VariationProcess in progress. Its label has already been hidden above.
        StopAllCoroutines();
    }
    #endregion // InGameBase Member


    void InitializeViewerCount()
    {
        _currentViewerCount = 0;

        var count = transform.FindChild("Count");
        if (count != null)
        {
            _txtViewerCount = count.GetComponent<TextMeshProUGUI>();
        }

        var variation = transform.FindChild("Variation");
        if (variation != null)
        {
            _viewerVariation = variation.gameObject;
            _rttrViewerVariation = variation as RectTransform;
            _txtViewerVariation = variation.GetComponent<TextMeshProUGUI>();

            // The label stays hidden until a viewer change starts VariationProcess.
            if (_viewerVariation != null)
            {
                _viewerVariation.SetActive(false);
            }
        }

        var increment = transform.FindChild("Increment");
        if (increment != null)
        {
            _txtViewerIncrement = increment.GetComponent<TextMeshProUGUI>();
        }
    }

    void UpdateViewerCount()
    {
        if (_txtViewerCount == null)
        {
            return;
        }

        var target = GameManager.Instance.CurrentViewerCount;
        if (_currentViewerCount == target)
        {
            return;
        }

        // Same rule as the top-bar counters. With a gap of 40 at 60 fps, speed 310 gives 5.17,
        // which rounds to 5, plus 1 makes a step of 6.
        var speed = ((target - _currentViewerCount) * 7.5f) + 10f;
        var variation = Mathf.RoundToInt(speed * Time.deltaTime);

        if (_currentViewerCount > target)
        {
            // The downward step is bounded only by zero, not by the target.
            var amount = _currentViewerCount + (variation - _kDefaultViewerVariation);
            _currentViewerCount = Mathf.Max(0, amount);
        }
        else
        {
            var amount = _currentViewerCount + (variation + _kDefaultViewerVariation);
            _currentViewerCount = Mathf.Min(target, amount);
        }

        _txtViewerCount.SetText(_currentViewerCount.ToString("N0"));
    }

    /// <summary>
    /// Exits without showing anything if a label part is missing or the change is zero. Gains are
    /// green with an explicit plus, and losses are red with their own minus sign.
    /// </summary>
    IEnumerator VariationProcess(int variation)
    {
        if (_viewerVariation == null)
        {
            yield break;
        }
        if (_rttrViewerVariation == null)
        {
            yield break;
        }
        if (_txtViewerVariation == null)
        {
            yield break;
        }
        if (variation == 0)
        {
            yield break;
        }

        var sb = ResourceManager.Instance.StringBuilder;
        if (sb == null)
        {
            yield break;
        }

        _viewerVariation.SetActive(true);

        sb.Length = 0;
        if (variation > 0)
        {
            sb.AppendFormat("<#01bf13>+{0:N0}</color>", variation);
        }
        else
        {
            sb.AppendFormat("<#f13a3a>{0:N0}</color>", variation);
        }
        _txtViewerVariation.SetText(sb.ToString());

        var start = new Vector2(0f, 0f);
        var dest = new Vector2(0f, 30f);
        var deceleration = 0f;
        var gap = 30f;

        _rttrViewerVariation.anchoredPosition = start;
        _txtViewerVariation.alpha = 1f;
        // Rise speed is max(70 − 200t, 30) units per second, so it slows to 30 after 0.2 s. That
        // covers the first 10 units; the other 20 take about 0.67 s. Alpha falls 0.5 per second,
        // so it is still about 0.57 when the label is hidden after roughly 0.87 s.
        while (gap > 0.1f)
        {
            deceleration += 200f * Time.deltaTime;

            var amount = Mathf.Max(70f - deceleration, 30f) * Time.deltaTime;
            var ap = _rttrViewerVariation.anchoredPosition;
            ap.y = Mathf.Min(ap.y + amount, dest.y);
            gap = Mathf.Abs(ap.y - dest.y);
            _rttrViewerVariation.anchoredPosition = ap;

            var alpha = _txtViewerVariation.alpha;
            _txtViewerVariation.alpha = Mathf.Max(0f, alpha - 0.5f * Time.deltaTime);

            yield return null;
        }

        _rttrViewerVariation.anchoredPosition = dest;

        _viewerVariation.SetActive(false);
    }

    void UpdateViewerIncrement(float total_increment)
    {
        if (_txtViewerIncrement == null)
        {
            return;
        }

        var sb = ResourceManager.Instance.StringBuilder;
        if (sb == null)
        {
            return;
        }

        sb.Length = 0;
        // One decimal place: a rate of 3 is shown as "+3.0/s".
        sb.AppendFormat("+{0:F1}/s", total_increment);
        _txtViewerIncrement.SetText(sb.ToString());
    }


    #region Listener
    void OnEvent(EvntGameUpdateViewer e)
    {
        // Started and stopped by name, so the stop finds the running label and each new change
        // restarts it from the bottom at full alpha.
        StopCoroutine("VariationProcess");
        StartCoroutine("VariationProcess", e.Variation);
    }

    void OnEvent(EvntGameUpdateViewerIncrement e)
    {
        UpdateViewerIncrement(e.TotalIncrement);
    }
    #endregion // Listener 
}
