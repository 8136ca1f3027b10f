/*
 * Drives the on-screen skill button for the current vehicle. At game start it places the button
 * and sets its icon and counter, slides it in when the ready sequence ends, and queues a
 * weapon-input event when it is pressed. The skill is not fired here: EventManager events report
 * back success, remaining count and duration, which set the _activated flag, the "X{n}" counter
 * and a draining cooldown fill. A press is ignored while _activated is true. A vehicle without a
 * skill gets the button disabled at game start.
 */
using Common;
using GameDataEditor;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InGameSkillButton : InGameBase, IPointerDownHandler
{
    private RectTransform _rttr;
    private Image _imgSkillIcon;
    private Image _imgTimer;
    private TMPro.TextMeshProUGUI _txtRemainCount;

    /// <summary>
    /// True from a successful activation event until a deactivation event or game end, and blocks
    /// new presses meanwhile.
    /// </summary>
    private bool _activated;

	protected override void Awake()
	{
        base.Awake();

        _rttr = transform as RectTransform;

        Transform iconTransform = transform.FindChild("Icon");
        if (iconTransform != null)
        {
            _imgSkillIcon = iconTransform.GetComponent<Image>();
        }

        Transform timerTransform = transform.FindChild("Count/Timer");
        if (timerTransform != null)
        {
            _imgTimer = timerTransform.GetComponent<Image>();
        }

        Transform countTransform = transform.FindChild("Count/Count");
        if (countTransform != null)
        {
            _txtRemainCount = countTransform.GetComponent<TMPro.TextMeshProUGUI>();
        }

        _activated = false;

        // Listeners are added once in Awake, and each of the four event types routes to its
        // matching OnEvent overload below.
        EventManager.Instance.AddListener<EvntGameInGameReadyProcess>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerActivateBasicWeapon>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerDeactivateBasicWeapon>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerUpdateSkillCount>(OnEvent);
    }
	
    public void OnPointerDown(PointerEventData eventData)
    {
        if (_activated == false)
        {
            SendWeaponActivationEvent();
        }
    }

    protected override void Register()
    {
        InGameGUIInfo info = new InGameGUIInfo(gameObject, this);
		UIManager.Instance.RegisterIngameGUI(InGameGUIType.SkillButton, info);
    }
	
    public override void OnStartGame()
    {
        // Without an icon the whole setup is skipped, including the skill check that would disable
        // the button.
        if (_imgSkillIcon == null)
        {
            return;
        }

        if (_rttr != null)
        {
            _rttr.anchoredPosition = new Vector2(170, 300);
        }

        GDEVehicleData vData = CoreManager.Instance.CurrentVehicleData;

        // A missing vehicle, or one without a skill, hides the whole button.
        if (vData == null || !vData.has_skill)
        {
            gameObject.SetActive(false);
            return;
        }

        if (_imgSkillIcon != null)
        {
            _imgSkillIcon.sprite = ResourceManager.Instance.GetVehicleSkillIcon(vData.skill_icon_index);
        }

        if (_imgTimer != null)
        {
            _imgTimer.fillAmount = 0.0f;
        }

        // The counter starts at the maximum skill count; later values come from activation and
        // skill-count events.
        UpdateRemainCount(GameLogicUtility.CalculateMaxSkillCount());
    }

    public override void Enter()
    {
        StartCoroutine(EnterProcess(true));
    }

    public override void OnEndGame()
    {
        _activated = false;
    }

    /// <summary>
    /// Tutorial overlays forward their BaseEventData here. The cast yields null for non-pointer
    /// data, and OnPointerDown never reads its argument.
    /// </summary>
    public void OnTutorialPointerDown(BaseEventData data)
    {
        OnPointerDown(data as PointerEventData);
    }

    private void UpdateRemainCount(int count)
    {
        if (_txtRemainCount == null)
        {
            return;
        }

        StringBuilder builder = ResourceManager.Instance.StringBuilder;

        if (builder == null)
        {
            return;
        }

        // The builder is shared through ResourceManager, so it is cleared before use; a count of 3
        // shows "X3".
        builder.Length = 0;
        builder.AppendFormat("X{0}", count);

        _txtRemainCount.SetText(builder.ToString());
    }

    /// <summary>
    /// Slides the button horizontally at a speed that ramps up each frame. The acceleration grows
    /// by 400 per second and each frame moves (250 + acceleration) * deltaTime, so at 60 fps the
    /// first step is about 4.3 units. With enter true both points share y 350, so the else branch
    /// runs and x falls from 170 to -30, clamped so it cannot overshoot, then snaps to dest.
    /// </summary>
    private IEnumerator EnterProcess(bool enter)
    {
        if (_rttr == null)
        {
            yield break;
        }

        Vector2 pos1 = new Vector2(170.0f, 350.0f);
        Vector2 pos2 = new Vector2(-30.0f, 350.0f);

        Vector2 start = enter == true ? pos1 : pos2;
        Vector2 dest = enter == true ? pos2 : pos1;

        float acceleratiion = 0.0f;
        Vector2 position = start;

        _rttr.anchoredPosition = position;

        while (Mathf.Abs(dest.x - position.x) > 0.1f)
        {
            acceleratiion += 400.0f * Time.deltaTime;

            float value = (250.0f + acceleratiion) * Time.deltaTime;

            if (dest.y > start.y)
            {
                position.x = Mathf.Clamp(position.x + value, start.x, dest.x);
            }
            else
            {
                position.x = Mathf.Clamp(position.x - value, dest.x, start.x);
            }

            _rttr.anchoredPosition = position;
            yield return null;
        }

        _rttr.anchoredPosition = dest;
    }

    /// <summary>
    /// Cooldown overlay whose fill starts full and drains linearly to empty over duration. With 4
    /// s, one second in gives ratio 0.25 and fill 0.75. The last assignment leaves exactly 0 even
    /// if the final frame overshot.
    /// </summary>
    private IEnumerator TimerProcess(float duration)
    {
        float timeElapsed = 0.0f;

        if (_imgTimer != null)
        {
            _imgTimer.fillAmount = 1.0f;
        }

        while (timeElapsed < duration)
        {
            timeElapsed += Time.deltaTime;

            float ratio = timeElapsed / duration;

            if (_imgTimer != null)
            {
                float fill = Mathf.Lerp(1f, 0f, ratio);

                _imgTimer.fillAmount = fill;
            }

            yield return null;
        }

        if (_imgTimer != null)
        {
            _imgTimer.fillAmount = 0f;
        }
    }

    /// <summary>
    /// Input goes through the EventManager queue rather than being handled here. If GetEvent
    /// returns null, the press is dropped.
    /// </summary>
    private void SendWeaponActivationEvent()
    {
        EvntInputBasciWeapon evt = EventManager.Instance.GetEvent<EvntInputBasciWeapon>();

        if (evt != null)
        {
            EventManager.Instance.QueueEvent(evt);
        }
    }

    private void OnEvent(EvntGameInGameReadyProcess e)
    {
        GDEVehicleData vData = CoreManager.Instance.CurrentVehicleData;

        // A null vehicle does not stop this handler; only a vehicle known to have no skill does.
        if (vData != null && !vData.has_skill)
        {
            return;
        }

        if (e.Phase == EvntGameInGameReadyProcess.PhaseType.End)
        {
            UserBehaviourCheckType type = UserBehaviourCheckType.Tutorial_Ingame_Skill;

            if (CoreManager.Instance.IsDoneUserBehaviour(type) == false)
            {
                UIManager.Instance.ShowTutorial(type, true, 1f);
            }

            // Stopping all coroutines also halts any running TimerProcess before the slide-in
            // restarts.
            StopAllCoroutines();
            StartCoroutine(EnterProcess(true));
        }
    }

    private void OnEvent(EvntPlayerActivateBasicWeapon e)
    {
        _activated = e.Success;
        UpdateRemainCount(e.RemainCount);

        // The timer runs only for a successful activation with a positive duration, so
        // TimerProcess never divides by zero.
        if (e.Duration > 0f && e.Success)
        {
            StartCoroutine(TimerProcess(e.Duration));
        }
    }

    private void OnEvent(EvntPlayerDeactivateBasicWeapon e)
    {
        _activated = false;
    }

    private void OnEvent(EvntPlayerUpdateSkillCount e)
    {
        UpdateRemainCount(e.AmmoCount);
    }
}
