/*
 * Drives the in-game top bar, which shows the user name, the star and like counts, and the game
 * time. Every frame, Update steps the shown star and like numbers toward GameManager's totals and
 * redraws the clock as mm:ss. EvntGameObtainMoneyParticle events fire the "Activate" trigger on
 * the star or like animator. OnStartGame resets the counters and texts. Enter clears the counts
 * and slides the bar from y = 150 down to its default position in a coroutine.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using System.Text;
using System;

public class InGameTopBar : InGameBase
{
    Animator _animatorStar = null;
    Animator _animatorLike = null;
    RectTransform _rttr = null;
    TextMeshProUGUI _txtUserName = null;
    TextMeshProUGUI _txtStar = null;
    TextMeshProUGUI _txtLike = null;
    TextMeshProUGUI _txtGameTimer = null;

    int _currentStar = 0;
    int _currentLike = 0;

    /// <summary>
    /// Resting anchored position. OnStartGame snaps the bar here, and EnterProcess slides it back
    /// here.
    /// </summary>
    readonly Vector2 _kDefaultPosition = Vector2.zero;
    /// <summary>
    /// One unit added to every counter step, so the count keeps moving even when the proportional
    /// step rounds to zero.
    /// </summary>
    readonly int _kDefaultMoneyVariation = 1;


    #region MonoBehaviour Function
    protected override void Awake()
    {
        base.Awake();

        _rttr = transform as RectTransform;
        var name = transform.FindChild("Left/Logo/Name");
        if (name != null)
        {
            _txtUserName = name.GetComponent<TextMeshProUGUI>();
        }

        var animator_star = transform.FindChild("Right/Star");
        if (animator_star != null)
        {
            _animatorStar = animator_star.GetComponent<Animator>();
        }

        var animator_like = transform.FindChild("Right/Like");
        if (animator_like != null)
        {
            _animatorLike = animator_like.GetComponent<Animator>();
        }

        var star = transform.FindChild("Right/Star/Count");
        if (star != null)
        {
            _txtStar = star.GetComponent<TextMeshProUGUI>();
        }

        var like = transform.FindChild("Right/Like/Count");
        if (like != null)
        {
            _txtLike = like.GetComponent<TextMeshProUGUI>();
        }

        var game_timer = transform.FindChild("Game Time");
        if (game_timer != null)
        {
            _txtGameTimer = game_timer.GetComponent<TextMeshProUGUI>();
        }
    }

    void Start()
    {
        // Only particle-obtained events drive the animators. The counter values themselves are
        // polled in Update.
        EventManager.Instance.AddListener<EvntGameObtainMoneyParticle>(OnEvent);
    }

    void Update()
    {
        UpdateStar();
        UpdateLike();
        UpdateGameTime();
    }
    #endregion // MonoBehaviour Function


    #region InGameBase Member
    protected override void Register()
    {
        var gui_info = new Common.InGameGUIInfo(gameObject, this);
        UIManager.Instance.RegisterIngameGUI(Common.InGameGUIType.TopBar, gui_info);
    }

    public override void OnStartGame()
    {
        // The shown counters go back to zero, so they climb from 0 to whatever totals GameManager
        // reports.
        _currentStar = 0;
        _currentLike = 0;

        ClearIncomeInformations();

        if (_rttr != null)
        {
            _rttr.anchoredPosition = _kDefaultPosition;
        }

        if (_txtUserName != null)
        {
            _txtUserName.SetText(CoreManager.Instance.UserName);
        }

        if (_txtGameTimer != null)
        {
            _txtGameTimer.SetText("00:00");
        }
    }

    public override void OnEndGame()
    {
    }

    public override void Enter()
    {
        ClearIncomeInformations();

        StartCoroutine(EnterProcess(true));
    }

    /// <summary>
    /// Moves only y, at 300 units per second plus a speed that grows by 600 per second, each
    /// second. At 60 fps the first frame moves about 5.2 units. The clamp between start and dest
    /// stops any overshoot, and the final assignment snaps the bar exactly into place. With enter
    /// set to false the same path runs upward.
    /// </summary>
    IEnumerator EnterProcess(bool enter)
    {
        if (_rttr == null)
        {
            yield break;
        }

        var pos1 = new Vector2(_rttr.anchoredPosition.x, 150f);
        var pos2 = new Vector2(_rttr.anchoredPosition.x, _kDefaultPosition.y);

        var start = enter ? pos1 : pos2;
        var dest = enter ? pos2 : pos1;

        var acceleration = 0f;
        var position = start;
        _rttr.anchoredPosition = position;
        while (Mathf.Abs(dest.y - position.y) > 0.1f)
        {
            acceleration += 600f * Time.deltaTime;

            var default_speed = 300f;
            var amount = (default_speed + acceleration) * Time.deltaTime;
            if (dest.y > start.y)
            {
                position.y = Mathf.Clamp(position.y + amount, start.y, dest.y);
            }
            else
            {
                position.y = Mathf.Clamp(position.y - amount, dest.y, start.y);
            }

            _rttr.anchoredPosition = position;

            yield return null;
        }

        _rttr.anchoredPosition = dest;
    }
    #endregion // InGameBase Member


    void ClearIncomeInformations()
    {
        if (_txtStar != null)
        {
            _txtStar.SetText("0");
        }
        if (_txtLike != null)
        {
            _txtLike.SetText("0");
        }
    }

    void UpdateStar()
    {
        if (_txtStar == null)
        {
            return;
        }

        var target = GameManager.Instance.CurrentStarCount;
        if (_currentStar == target)
        {
            return;
        }

        // Proportional catch-up: speed = 7.5 × gap + 10 per second, rounded each frame, plus one
        // unit. With a gap of 100 at 60 fps, 760 / 60 ≈ 12.67 rounds to 13, so the step is 14. Min
        // against the target stops overshoot when counting up.
        var speed = ((target - _currentStar) * 7.5f) + 10f;
        var variation = Mathf.RoundToInt(speed * Time.deltaTime);
        // When counting down, the gap is negative, so the step is too, and one more unit is taken
        // off. The lower bound here is zero, not the target.
        if (_currentStar > target)
        {
            _currentStar = Mathf.Max(0, _currentStar + (variation - _kDefaultMoneyVariation));
        }
        else
        {
            _currentStar = Mathf.Min(target, _currentStar + (variation + _kDefaultMoneyVariation));
        }

        _txtStar.SetText(_currentStar.ToString("N0"));
    }

    void UpdateLike()
    {
        if (_txtLike == null)
        {
            return;
        }

        var target = GameManager.Instance.CurrentLikeCount;
        if (_currentLike == target)
        {
            return;
        }

        var speed = ((target - _currentLike) * 7.5f) + 10f;
        var variation = Mathf.RoundToInt(speed * Time.deltaTime);
        if (_currentLike > target)
        {
            _currentLike = Mathf.Max(0, _currentLike + (variation - _kDefaultMoneyVariation));
        }
        else
        {
            _currentLike = Mathf.Min(target, _currentLike + (variation + _kDefaultMoneyVariation));
        }

        _txtLike.SetText(_currentLike.ToString("N0"));
    }

    void UpdateGameTime()
    {
        if (_txtGameTimer == null)
        {
            return;
        }

        // A shared builder is emptied with Length = 0 before it is written.
        var sb = ResourceManager.Instance.StringBuilder;
        if (sb == null)
        {
            return;
        }

        var game_time = GameManager.Instance.GameTime;
        // Only the Minutes and Seconds parts are shown, so whole hours drop out. For example, 3725
        // s is shown as 02:05.
        var time = TimeSpan.FromSeconds(game_time);

        sb.Length = 0;
        sb.AppendFormat("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
        _txtGameTimer.SetText(sb.ToString());
    }


    #region Listener
    void OnEvent(EvntGameObtainMoneyParticle e)
    {
        // Every money type other than Star animates the like counter.
        if (e.Type.Equals(Common.MoneyType.Star))
        {
            if (_animatorStar != null)
            {
                _animatorStar.SetTrigger("Activate");
            }
        }
        else
        {
            if (_animatorLike != null)
            {
                _animatorLike.SetTrigger("Activate");
            }
        }
    }
    #endregion // Listener


}
