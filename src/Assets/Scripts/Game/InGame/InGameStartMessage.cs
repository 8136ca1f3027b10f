/*
 * Shows the pre-game countdown and then the live banner, driven by EvntGameInGameReadyProcess.
 * OnStartGame fades the background in and hides the countdown and live parts. InProgress events
 * round the remaining time up; once it is five seconds or less, the countdown slides in and its
 * text is rewritten whenever the whole second changes. The End phase stops counting, fades the
 * background, slides the countdown out and, after half a second, swaps the background for the live
 * banner. OnStartGame resets _counting and _currentRemainSeconds, which the handler and the text
 * update share.
 */
using Common;
using DarkTonic.MasterAudio;
using I2.Loc;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class InGameStartMessage : InGameBase
{
    private GameObject _background;
    private GameObject _countdown;
    private GameObject _live;
    private RectTransform _rttrCountdown;
    private TMPro.TextMeshProUGUI _txtCountdown;
    private Image _imgBackground;

    /// <summary>
    /// Last second written to the text. It is -1 after OnStartGame, so the first counted value
    /// always differs.
    /// </summary>
    private int _currentRemainSeconds;
    private bool _counting;
    /// <summary>
    /// The countdown appears only once the rounded remaining time is at or below this many seconds.
    /// </summary>
    private readonly int _kMessageStartSecond = 5;

    protected override void Awake()
    {
        base.Awake();

        Transform countdown = transform.FindChild("Countdown");

        if (countdown != null)
        {
            _countdown = countdown.gameObject;
            _rttrCountdown = countdown as RectTransform;

            _txtCountdown = countdown.GetComponent<TMPro.TextMeshProUGUI>();
        }

        Transform background = transform.FindChild("Background");

        if (background != null)
        {
            _background = background.gameObject;
            _imgBackground = background.GetComponent<Image>();
        }

        Transform live = transform.FindChild("Live");

        if (live != null)
        {
            _live = live.gameObject;
        }

		EventManager.Instance.AddListener<EvntGameInGameReadyProcess>(OnEvent);
    }

    private void UpdateRemainTimeText(int time)
    {
        if (_txtCountdown == null)
        {
            return;
        }

        // Skipping repeats means the text and the count sound change only once per whole second,
        // even though events arrive more often.
        if (_currentRemainSeconds == time)
        {
            return;
        }

        if (_counting == false)
        {
            return;
        }

        _currentRemainSeconds = time;

        string text = ScriptLocalization.Get("InGame/start_message");

        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        StringBuilder builder = ResourceManager.Instance.StringBuilder;

        if (builder == null)
        {
            return;
        }

        builder.Length = 0;
        // The number is enlarged and coloured with TextMeshPro rich-text tags, then substituted
        // for the {VALUE} placeholder in the localized message.
        builder.AppendFormat("<size=+15><color=#e98c22>{0}</color></size>", time);

        _txtCountdown.SetText(text.Replace("{VALUE}", builder.ToString()));

        MasterAudio.PlaySoundAndForget("GUI_Ingame_Count");
    }

    /// <summary>
    /// Accelerating slide whose acceleration grows by 600 per second. Entering moves x from 330 to
    /// -10 and leaves the countdown shown. Leaving moves x back to 330 and deactivates the
    /// countdown at the end.
    /// </summary>
    private IEnumerator SlideCountDownProcess(bool enter)
    {
        if (_countdown == null)
        {
            yield break;
        }

        if (_rttrCountdown == null)
        {
            yield break;
        }

        Vector2 pos1 = new Vector2(330.0f, -140.0f);
        Vector2 pos2 = new Vector2(-10f, -140.0f);

        Vector2 start = enter == true ? pos1 : pos2;
        Vector2 dest = enter == true ? pos2 : pos1;

        float acceleratiion = 0.0f;
        Vector2 position = start;

        _countdown.SetActive(true);        
        _rttrCountdown.anchoredPosition = position;

        while (Mathf.Abs(dest.x - position.x) > 0.1f)
        {
            acceleratiion += 600.0f * Time.deltaTime;

            float value = (250.0f + acceleratiion) * Time.deltaTime;

            if (dest.x > start.x)
            {
                position.x = Mathf.Clamp(position.x + value, start.x, dest.x);
            }
            else
            {
                position.x = Mathf.Clamp(position.x - value, dest.x, start.x);
            }

            _rttrCountdown.anchoredPosition = position;
            yield return null;
        }

        _rttrCountdown.anchoredPosition = dest;

        _countdown.SetActive(enter);
    }

    private IEnumerator LiveProcess()
    {
        if(_imgBackground != null)
            _imgBackground.CrossFadeAlpha(0f, 1, false);

        // Waits for the slide-out to finish while the one-second background fade runs alongside
        // it.
        yield return StartCoroutine(SlideCountDownProcess(false));

        yield return new WaitForSeconds(0.5f);

        if (_background != null)
        {
            _background.SetActive(false);
        }

        if (_live != null)
        {
            _live.SetActive(true);
        }
    }

    protected override void Register()
    {
        InGameGUIInfo info = new InGameGUIInfo(gameObject, this);
        UIManager.Instance.RegisterIngameGUI(InGameGUIType.StartMessage, info);
    }

	public override void OnStartGame()
    {
        _currentRemainSeconds = -1;
        _counting = false;

        if (_background != null)
        {
            _background.SetActive(true);
        }

        if (_imgBackground != null)
        {
            // Alpha is first set to zero on the canvas renderer, so the half-second cross-fade
            // always starts from transparent.
            _imgBackground.canvasRenderer.SetAlpha(0f);
            _imgBackground.CrossFadeAlpha(1f, 0.5f, false);
        }

        if (_countdown != null)
        {
            _countdown.SetActive(false);
        }

        if (_live != null)
        {
            _live.SetActive(false);
        }
    }

    public override void OnEndGame()
    {

    }

	private void OnEvent(EvntGameInGameReadyProcess e)
	{
		switch (e.Phase)
		{
			case EvntGameInGameReadyProcess.PhaseType.InProgress:
				// Rounding up means 4.2 seconds remaining shows 5, so the first counted value
				// equals the start threshold.
				int time = Mathf.CeilToInt(e.InProgressTime);

				if (!_counting && time <= _kMessageStartSecond)
				{
					_counting = true;

					StartCoroutine(SlideCountDownProcess(true));
				}

				UpdateRemainTimeText(time);
				break;
			case EvntGameInGameReadyProcess.PhaseType.End:
				// Clearing the flag makes any later UpdateRemainTimeText call return early.
				_counting = false;
				StartCoroutine(LiveProcess());
				break;
		}
	}
}
