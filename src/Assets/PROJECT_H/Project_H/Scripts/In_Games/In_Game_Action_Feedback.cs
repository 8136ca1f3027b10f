/*
 * Turns gameplay events (citizen deaths, destroyed city objects, tick damage, jumps, traps, health
 * changes, near misses) into floating feedback labels and action-progress points for the
 * Attention, Devastator and Criminal categories. Feedback entries go into a list-based queue that
 * rejects types already queued or cooling down. Update pops at most one entry per 0.2 s tick,
 * plays a sound, starts that type's cooldown, spawns a pooled label and queues an
 * EvntGameActionFeedback. Progress points are scaled by the category's condition and a user
 * status, folded into GameManager's progress with level-ups, and shown as capped pooled particles
 * while each gauge image is animated toward the stored progress. Awake builds the containers,
 * OnStartGame resets the GUI, and OnEndGame clears the queue, fever objects and particle counts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Object = UnityEngine.Object;
using DarkTonic.MasterAudio;
using GameDataEditor;
using TMPro;

/// <summary>
/// In-Game action feedback UI class.
/// User use their action in game, this class show GUI of the action and queues an event for it.
/// </summary>
public class InGameActionFeedback
    : InGameBase
{
    /// <summary>
    /// Indexed by the integer value of ActionCategory in CreateActionProgressParticle; a category
    /// whose index is not below Length leaves the particle's sprite unassigned.
    /// </summary>
    public Sprite[] APParticleSprites;

    /// <summary>
    /// Set by the first InProgress jump event over 30 m and cleared on the Done phase or at game
    /// start, so one jump yields at most one Jump_Distance feedback and one progress award.
    /// </summary>
    private bool _jumpFeedback;

    /// <summary>
    /// Used first-in first-out through RemoveAt(0). PushToQueue rejects duplicates, so it holds at
    /// most one entry per ActionFeedbackType.
    /// </summary>
    private List<QueueEntryInfo> _entryQueue;
    /// <summary>
    /// Filled when an entry is shown. Since a type can't be pushed while queued or cooling, this
    /// holds at most one entry per type.
    /// </summary>
    private List<CoolDownInfo> _cooldown;

    /// <summary>
    /// Keeps growing while the queue is empty, so the first entry after a quiet spell is shown on
    /// the next UpdateQueue without waiting a full tick.
    /// </summary>
    private float _queueTimer;

    /// <summary>
    /// GUI references for the categories built in InitializeActionProgress; lookups for any other
    /// category fail and the callers then do nothing.
    /// </summary>
    private Dictionary<Common.ActionCategory, ActionProgressGUI> _ap;
    /// <summary>
    /// Live particle count per category: raised when particles are spawned, lowered on
    /// EvntGameAPParticleDestory or a failed spawn, reset at game end.
    /// </summary>
    private Dictionary<Common.ActionCategory, int> _apParticleCounts;

    /// <summary>
    /// Minimum seconds between two shown feedback entries.
    /// </summary>
    private readonly float _kQueueProcessTick = 0.2f;
    /// <summary>
    /// Base gauge fill rate in fill units (0..1) per second.
    /// </summary>
    private readonly float _kAPGaugeSpeed = 1.0f;
    /// <summary>
    /// Added to the per-category gauge acceleration each second while the gauge is catching up.
    /// </summary>
    private readonly float _kAPGaugeAcceleration = 0.2f;
    /// <summary>
    /// Cap on live progress particles per category.
    /// </summary>
    private readonly int _kMaxAPParticleCount = 6;


    // Actions ---------------------------------

    /// <summary> Awake, this is automatically called by Unity API. </summary>
    protected override void Awake()
    {
        // call base class Awake method.
        base.Awake();

        // create containers.
        _entryQueue = new List<QueueEntryInfo>();
        // Both lists must exist before Update and the event handlers run; every method that
        // touches them returns early on null instead.
        _cooldown = new List<CoolDownInfo>();

        // Finds child objects named "<Category>/Fever", "/Light Ring", "/Progress", "/Count" and
        // "/Condition" under this transform.
        InitializeActionProgress();
        InitializeActionProgressParticles();
    }

    // event resister
    void Start()
    {
        // Every handler is named OnEvent; overload resolution binds each listener to the overload
        // whose parameter matches the event type.
        EventManager.Instance.AddListener<EvntCitizenDead>(OnEvent);
        EventManager.Instance.AddListener<EvntGameAPParticleDestory>(OnEvent);
        EventManager.Instance.AddListener<EvntGameDestroyCityObject>(OnEvent);
        EventManager.Instance.AddListener<EvntGameTickDamage>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerJump>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerPassTrap>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerUpdateHealth>(OnEvent);
        EventManager.Instance.AddListener<EvntVehicleNearMiss>(OnEvent);
    }

    // game loop
    void Update()
    {
        // Cooldowns age before the queue runs, so a cooldown added by UpdateQueue in this frame
        // starts aging on the next frame.
        UpdateCoolDown();

        UpdateQueue();

        // Only these three categories are animated, matching the three categories given GUI
        // entries and particle counters.
        UpdateAPGauge(Common.ActionCategory.Attention);
        UpdateAPGauge(Common.ActionCategory.Devastator);
        UpdateAPGauge(Common.ActionCategory.Criminal);
    }

    /// <summary> Register GUI group info to UIManager. </summary>
    protected override void Register()
    {
        var info = new Common.InGameGUIInfo(gameObject, this);
        // Makes this component known to UIManager as the ActionFeedback GUI group.
        UIManager.Instance.RegisterIngameGUI(Common.InGameGUIType.ActionFeedback, info);
    }

    /// <summary> Event, called at the beginning of the game. </summary>
    public override void OnStartGame()
    {
        _jumpFeedback = false;
        _queueTimer = 0;

        if (_entryQueue != null)
        {
            _entryQueue.Clear();
        }

        // Sets each level label to Lv.1 and each gauge fill to 0, and shows the condition pips
        // from GameManager's current progress.
        InitiateProgressGauge();
    }

    /// <summary> Event, called at the end of the game. </summary>
    public override void OnEndGame()
    {
        if (_entryQueue != null)
        {
            _entryQueue.Clear();
        }

        // Stops any coroutines started on this behaviour.
        StopAllCoroutines();
        // Fever objects stay active from their level-up until here.
        ClearActionProgressFever();
        // Resetting to 0 lets the next game spawn the full six particles per category even if
        // destroy events for live particles never arrive.
        ClearAPParticleCounts();
    }

    #region Methods for Queue and Cooldown
    /// <summary>
    /// Silently drops the entry when its type is cooling down or already waiting. The cooldown only
    /// starts when the entry is shown, so between push and pop the queue check is what blocks
    /// duplicates.
    /// </summary>
    private void PushToQueue(QueueEntryInfo info)
    {
        if (IsCoolDownNow(info.Type))
        {
            return;
        }

        if (IsExistInQueue(info.Type))
        {
            return;
        }

        if (_entryQueue != null)
        {
            _entryQueue.Add(info);
        }
    }

    /// <summary>
    /// On an empty or missing queue, info is a default entry and the result is false.
    /// </summary>
    private bool PopFromQueue(out QueueEntryInfo info)
    {
        info = new QueueEntryInfo();

        if (_entryQueue == null)
        {
            return false;
        }

        if (_entryQueue.Count <= 0)
        {
            return false;
        }

        // pop! and remove entry
        info = _entryQueue[0];
        _entryQueue.RemoveAt(0);

        // done
        return true;
    }

    /// <summary>
    /// Linear scan; the queue never holds more entries than there are feedback types.
    /// </summary>
    private bool IsExistInQueue(Common.ActionFeedbackType type)
    {
        if (_entryQueue == null)
        {
            return false;
        }

        for (int i = 0; i < _entryQueue.Count; i++)
        {
            if (_entryQueue[i].Type.Equals(type))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Shows one entry per tick. For example, with two entries queued and the timer at 0.25, the
    /// first is shown and the timer resets to 0, so the second waits at least another 0.2 s.
    /// Resetting to 0 rather than subtracting discards any excess time, so no more than one entry
    /// is shown per frame.
    /// </summary>
    private void UpdateQueue()
    {
        if (_entryQueue == null)
        {
            return;
        }

        // update process "tick".
        _queueTimer += Time.deltaTime;

        // check queue count.
        if (_entryQueue.Count <= 0)
        {
            return;
        }

        // do not process feedback while too soon.
        if (_queueTimer < _kQueueProcessTick)
        {
            return;
        }

        // each _queueTimer process one entry and reset it.
        _queueTimer = 0;

        // pop entry from Queue.
        QueueEntryInfo entry;
        if (!PopFromQueue(out entry))
        {
            return;
        }

        // play sound
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("GUI_Ingame_ActionFeedback");

        // With no data for the type, no cooldown is added and the same type can be queued again
        // right after it is shown.
        GDEActionFeedbackData data = CoreManager.Instance.GetActionFeedbackData(entry.Type);
        if (data != null)
        {
            AddCoolDown(entry.Type, data.cooldown);
        }

        // Floating action feedback
        CreateActionFeedback(entry);

        // Send event
        SendActionFeedbackEvent(entry);
    }

    /// <summary>
    /// A cooldown's time is carried over between frames. The entry is removed once its elapsed time
    /// exceeds its duration.
    /// </summary>
    private void UpdateCoolDown()
    {
        if (_cooldown == null)
        {
            return;
        }

        // Update cooldown
        for (int i = _cooldown.Count - 1; i >= 0; --i)
        {
            // CoolDownInfo is a struct, so the copy must be written back into the list for the new
            // elapsed time to persist.
            CoolDownInfo entry = _cooldown[i];
            entry.TimeElapsed += Time.deltaTime;
            _cooldown[i] = entry;

            // expire
            if (entry.TimeElapsed > entry.Duration)
            {
                // Removal happens only once elapsed time is strictly greater than the duration; a
                // duration of 0 is removed on the first update with a positive deltaTime.
                _cooldown.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Does no duplicate check; the push rules already keep at most one cooldown per type.
    /// </summary>
    private void AddCoolDown(Common.ActionFeedbackType af_type, float duration)
    {
        if (_cooldown != null)
        {
            _cooldown.Add(new CoolDownInfo(af_type, duration));
        }
    }

    /// <summary>
    /// A type counts as cooling while any cooldown entry for it remains in the list.
    /// </summary>
    private bool IsCoolDownNow(Common.ActionFeedbackType af_type)
    {
        if (_cooldown == null)
        {
            return false;
        }

        for (int i = 0; i < _cooldown.Count; i++)
        {
            if (_cooldown[i].Type.Equals(af_type))
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    #region Methods for Action Progress
    /// <summary>
    /// Builds one ActionProgressGUI for each category whose integer value is 0, 1 or 2, using the
    /// category name as the child path prefix. Missing children leave the matching fields null, and
    /// all later users check for null. If the shared StringBuilder is missing, _ap stays empty and
    /// every GUI update becomes a no-op.
    /// </summary>
    private void InitializeActionProgress()
    {
        // 8 is only the initial capacity.
        _ap = new Dictionary<Common.ActionCategory, ActionProgressGUI>(8);

        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        if (sb == null)
        {
            return;
        }

        int begin = 0;
        int end = 2;
        for (int i = begin; i <= end; i++)
        {
            var gui = new ActionProgressGUI();

            var cat = (Common.ActionCategory)i;

            // The StringBuilder is shared through ResourceManager, so its length is reset before
            // each path is built.
            sb.Length = 0;
            sb.AppendFormat("{0}/Fever", cat.ToString());
            Transform t1 = transform.FindChild(sb.ToString());
            if (t1 != null)
            {
                gui.Fever = t1.gameObject;
            }

            sb.Length = 0;
            sb.AppendFormat("{0}/Light Ring", cat.ToString());
            Transform t2 = transform.FindChild(sb.ToString());
            if (t2 != null)
            {
                gui.AnimatorLightRing = t2.GetComponent<Animator>();
            }

            sb.Length = 0;
            sb.AppendFormat("{0}/Progress", cat.ToString());
            Transform t3 = transform.FindChild(sb.ToString());
            if (t3 != null)
            {
                gui.ImgGauge = t3.GetComponent<UnityEngine.UI.Image>();
            }

            sb.Length = 0;
            sb.AppendFormat("{0}/Count", cat.ToString());
            Transform t4 = transform.FindChild(sb.ToString());
            if (t4 != null)
            {
                gui.TxtCount = t4.GetComponent<TextMeshProUGUI>();
            }

            sb.Length = 0;
            sb.AppendFormat("{0}/Condition", cat.ToString());
            Transform t5 = transform.FindChild(sb.ToString());
            if (t5 != null)
            {
                // Each category has three condition pips, found as "Condition/Good/1" to
                // "Condition/Good/3".
                var count = 3;
                var gauge = new GameObject[count];

                gui.ConditionGUI = new Common.APConditionGUI(gauge);

                Transform t51 = t5.FindChild("Good");

                if (t51 != null)
                {
                    for (int j = 0; j < count; j++)
                    {
                        if (gui.ConditionGUI.GaugeGood == null)
                        {
                            break;
                        }
                        if (gui.ConditionGUI.GaugeGood.Length < j)
                        {
                            break;
                        }

                        // Pip children are named by their 1-based position.
                        Transform t = t51.FindChild((j + 1).ToString());
                        if (t != null)
                        {
                            gui.ConditionGUI.GaugeGood[j] = t.gameObject;
                        }
                    }
                }
            }

            _ap.Add(cat, gui);
        }
    }

    /// <summary>
    /// Called from OnStartGame only, after GameManager's progress is expected to be ready for the
    /// new game.
    /// </summary>
    private void InitiateProgressGauge()
    {
        UpdateAPLevelText(Common.ActionCategory.Attention, 1);
        UpdateAPLevelText(Common.ActionCategory.Devastator, 1);
        UpdateAPLevelText(Common.ActionCategory.Criminal, 1);

        InitiateActionProgressGauge(Common.ActionCategory.Attention);
        InitiateActionProgressGauge(Common.ActionCategory.Devastator);
        InitiateActionProgressGauge(Common.ActionCategory.Criminal);

        InitiateActionProgressCondition(Common.ActionCategory.Attention);
        InitiateActionProgressCondition(Common.ActionCategory.Devastator);
        InitiateActionProgressCondition(Common.ActionCategory.Criminal);
    }

    private void InitiateActionProgressGauge(Common.ActionCategory action_category)
    {
        ActionProgressGUI gui;
        if (!GetActionProgressGUI(action_category, out gui))
        {
            return;
        }

        if (gui.ImgGauge != null)
        {
            gui.ImgGauge.fillAmount = 0;
        }
    }

    /// <summary>
    /// Pip i is active when i is less than the category's Condition. For example, Condition 2 shows
    /// pips 0 and 1 and hides pip 2, and Condition 0 or below hides all three.
    /// </summary>
    private void InitiateActionProgressCondition(Common.ActionCategory action_category)
    {
        ActionProgressGUI gui;
        if (!GetActionProgressGUI(action_category, out gui))
        {
            return;
        }

        Common.ActionProgressInfo info;
        if (!GameManager.Instance.GetActionProgress(action_category, out info))
        {
            return;
        }

        var count = 3;
        for (int i = 0; i < count; i++)
        {
            if (gui.ConditionGUI.GaugeGood == null)
            {
                break;
            }

            if (gui.ConditionGUI.GaugeGood.Length < i)
            {
                break;
            }

            if (gui.ConditionGUI.GaugeGood[i] == null)
            {
                continue;
            }

            if (i < info.Condition)
            {
                gui.ConditionGUI.GaugeGood[i].SetActive(true);
            }
            else
            {
                gui.ConditionGUI.GaugeGood[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns false with a default struct when the category has no GUI entry. The returned struct
    /// is a copy, but its fields reference scene objects, so changes made through them are visible.
    /// </summary>
    private bool GetActionProgressGUI(Common.ActionCategory category, out ActionProgressGUI gui)
    {
        gui = new ActionProgressGUI();

        if (_ap == null)
        {
            return false;
        }

        if (!_ap.TryGetValue(category, out gui))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Uses the player vehicle's position as the particle source when the event has no location of
    /// its own.
    /// </summary>
    private void AddActionProgress(Common.ActionCategory action_category, int progress)
    {
        // Get vehicle location
        var location = GameManager.Instance.GetVehiclePosition();
        AddActionProgress(action_category, location, progress);
    }

    /// <summary>
    /// Scales the raw points, then spends them across as many level-ups as they cover. For example,
    /// with Max 10, Progress 8 and 15 scaled points, the first 2 points fill the level, so Level
    /// rises, Progress becomes 0 and Max is recomputed. If the new Max were 20, the remaining 13
    /// become Progress. Each level-up updates the label, checks fever, queues a level-up event and
    /// plays a sound. Nothing is added once the game is over.
    /// </summary>
    private void AddActionProgress(Common.ActionCategory action_category, Vector3 location, int progress)
    {
        if (GameManager.Instance.GameOver)
        {
            return;
        }

        Common.ActionProgressInfo info;
        if (!GameManager.Instance.GetActionProgress(action_category, out info))
        {
            return;
        }

        int progressModified = CalculateModifiedProgress(progress, info.Condition);
        int progressRemainder = progressModified;

        while (progressRemainder > 0)
        {
            // Uses <= so that exactly filling the bar counts as a level-up instead of leaving
            // Progress equal to Max.
            if (info.Max - info.Progress <= progressRemainder)
            {
                // level up.
                progressRemainder -= (info.Max - info.Progress);

                info.Level++;
                info.Progress = 0;


                info.Max = GameManager.Instance.CalculateActionProgressMax(info.Level);
                UpdateAPLevelText(action_category, info.Level);
                ProcessActionProgressFever(action_category, info.Level);
                SendActionCategoryLevelUpEvent(action_category, info.Level);
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("GUI_Ingame_AP_LevelUp");
            }
            else
            {
                info.Progress += progressRemainder;
                progressRemainder = 0;
            }
        }

        // Writes back the new level, progress and max; UpdateAPGauge then animates the image
        // toward them frame by frame.
        GameManager.Instance.UpdateActionProgress(action_category, info);

        // One particle per scaled point, limited by the per-category cap; zero scaled points spawn
        // none.
        CreateActionProgressParticle(action_category, location, progressModified, info.Condition, info.Level);
    }

    /// <summary>
    /// Fever turns on at level 6 and above and is not turned off until OnEndGame.
    /// </summary>
    private void ProcessActionProgressFever(Common.ActionCategory category, int level)
    {
        if (level < 6)
        {
            return;
        }

        ActionProgressGUI gui;
        if (!GetActionProgressGUI(category, out gui))
        {
            return;
        }

        if (gui.Fever != null)
        {
            gui.Fever.SetActive(true);
        }
    }

    private void ClearActionProgressFever()
    {
        if (_ap == null)
        {
            return;
        }

        foreach (var entry in _ap)
        {
            if (entry.Value.Fever != null)
            {
                entry.Value.Fever.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Conditions 1, 2 and 3 scale by 1.5, 2 and 2.65, and any other value by 1. The scaled value
    /// is then raised by the AP_Positive_Increment status as a percent. For example, 5 points at
    /// condition 2 become 10, and with a status of 20 the result is 10 + 2 = 12. A negative
    /// condition skips the status step and leaves the result at 0. The final Max stops negative
    /// status values from producing negative points.
    /// </summary>
    private int CalculateModifiedProgress(int original, int condition)
    {
        float multiplier = 1;
        switch (condition)
        {
            case 1:
                multiplier = 1.5f;
                break;
            case 2:
                multiplier = 2f;
                break;
            case 3:
                multiplier = 2.65f;
                break;
            default:
                multiplier = 1f;
                break;
        }

        float modified = multiplier * original;

        int final = 0;
        if (condition >= 0)
        {
            float status = CoreManager.Instance.GetUserStatus(Common.UserStatusType.AP_Positive_Increment);
            final = Mathf.RoundToInt(modified + modified * (status * 0.01f));
        }

        return Mathf.Max(0, final);
    }

    /// <summary>
    /// The TextMeshPro rich-text size tag draws the "Lv." prefix 5 units smaller than the level
    /// number.
    /// </summary>
    private void UpdateAPLevelText(Common.ActionCategory action_category, int count)
    {
        ActionProgressGUI gui;
        if (!GetActionProgressGUI(action_category, out gui))
        {
            return;
        }

        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        if (gui.TxtCount != null && sb != null)
        {
            sb.Length = 0;
            sb.AppendFormat("<size=-5>Lv.</size>{0}", count);
            gui.TxtCount.SetText(sb.ToString());
        }
    }

    /// <summary>
    /// Moves the gauge image toward Progress/Max, with GaugeLevel tracking which level the gauge is
    /// showing. At the same level and less than 0.01 behind, or ahead, the fill snaps to the
    /// target. Otherwise it advances by (1 + acceleration) per second, and acceleration grows by
    /// 0.2 per second. When levels are pending, the fill passes 1, wraps to 0 and GaugeLevel rises,
    /// one level per wrap.
    /// </summary>
    private void UpdateAPGauge(Common.ActionCategory action_category)
    {
        ActionProgressGUI gui;
        if (!GetActionProgressGUI(action_category, out gui))
        {
            return;
        }

        Common.ActionProgressInfo info;
        if (!GameManager.Instance.GetActionProgress(action_category, out info))
        {
            return;
        }

        if (gui.ImgGauge == null)
        {
            return;
        }

        // increase AP gauge.
        float origGauge = gui.ImgGauge.fillAmount;
        float fillGauge = Mathf.Clamp01((float)info.Progress / (float)info.Max);

        // A negative difference also takes this branch, so a gauge that overshot its target, or
        // whose progress dropped, snaps straight to the target.
        if (info.Level == info.GaugeLevel && fillGauge - origGauge < 0.01f)
        {
            info.IdleTimeElapsed += Time.deltaTime;
            // Acceleration resets only after more than one continuous second without catching up,
            // so quick successive gains keep the built-up speed.
            if (info.IdleTimeElapsed > 1f)
            {
                info.GaugeAcceleration = 0f;
            }

            gui.ImgGauge.fillAmount = fillGauge;
        }
        else
        {
            info.IdleTimeElapsed = 0f;

            info.GaugeAcceleration += _kAPGaugeAcceleration * Time.deltaTime;
            float fillDelta = (_kAPGaugeSpeed + info.GaugeAcceleration) * Time.deltaTime;
            float fillNew = origGauge + fillDelta;

            // check gauge overflow.
            if (info.Level == info.GaugeLevel)
            {
                // At the current level, the fill is only clamped to the bar; any overshoot past
                // the target is snapped back on the next frame through the branch above.
                fillNew = Mathf.Clamp01(fillNew);
            }
            else
            {
                if (fillNew > 1f)
                {
                    info.GaugeLevel++;
                    info.GaugeAcceleration = 0;
                    fillNew = 0;
                }
            }

            gui.ImgGauge.fillAmount = fillNew;
        }

        // Persists IdleTimeElapsed, GaugeAcceleration and GaugeLevel so the animation continues
        // across frames.
        GameManager.Instance.UpdateActionProgress(action_category, info);
    }

    /// <summary>
    /// The chance in percent is 10 for each level above 2 plus 5 for each particle index above 4.
    /// For example, level 5 and index 5 give 30 + 5 = 35, so with a non-negative condition the
    /// result is type 4 with a 35% chance and type 3 otherwise. Random.Range(0, 100) returns 0..99,
    /// so a chance of 100 or more always picks the first type.
    /// </summary>
    private int CalculateAPParticleReactionType(int level, int condition, int index)
    {
        int minus = Mathf.Max(0, level - 2) * 10;
        minus += Mathf.Max(0, index - 4) * 5;

        if (condition < 0)
        {
            return (UnityEngine.Random.Range(0, 100) < minus) ? 1 : 2;
        }
        else
        {
            return (UnityEngine.Random.Range(0, 100) < minus) ? 4 : 3;
        }
    }

    /// <summary>
    /// Takes a label from the pool; if it lacks a RectTransform or the label component, it is
    /// destroyed instead of shown.
    /// </summary>
    private void CreateActionFeedback(QueueEntryInfo info)
    {
        GameObject parent = ObjectPoolManager.Instance.GetGameObject("Action_Feedback_01");
        if (parent == null)
        {
            return;
        }

        RectTransform rt = parent.transform as RectTransform;
        InGameFloatingActionFeedback af = parent.GetComponent<InGameFloatingActionFeedback>();
        if (rt == null || af == null)
        {
            Destroy(parent);
            return;
        }

        af.Type = info.Type;
        af.Int1 = info.Int1;
        af.Float1 = info.Float1;

        // Scale is forced to one after OnUsed has placed the label under the 3D canvas.
        af.OnUsed(UIManager.Instance.RttrCanvas3D);
        rt.localScale = Vector3.one;
    }

    /// <summary>
    /// Only these three categories have counters; for any other category
    /// GetAvailableAPParticleCount returns 0, so no particles are spawned.
    /// </summary>
    private void InitializeActionProgressParticles()
    {
        _apParticleCounts = new Dictionary<Common.ActionCategory, int>
            {
                { Common.ActionCategory.Attention, 0 },
                { Common.ActionCategory.Devastator, 0 },
                { Common.ActionCategory.Criminal, 0 }
            };
    }

    private void AddAPParticleCount(Common.ActionCategory action_category, int count)
    {
        if (_apParticleCounts == null)
        {
            return;
        }

        int origCount;
        if (!_apParticleCounts.TryGetValue(action_category, out origCount))
        {
            return;
        }

        // The cap is not checked here; callers first limit the amount with
        // GetAvailableAPParticleCount.
        _apParticleCounts[action_category] = origCount + count;
    }

    private void SubtractAPParticleCount(Common.ActionCategory action_category)
    {
        if (_apParticleCounts == null)
        {
            return;
        }

        int origCount;
        if (!_apParticleCounts.TryGetValue(action_category, out origCount))
        {
            return;
        }

        // Clamped at 0 so that a destroy event without a matching spawn can't drive the count
        // negative.
        _apParticleCounts[action_category] = Mathf.Max(0, origCount - 1);
    }

    private int GetAvailableAPParticleCount(Common.ActionCategory action_category)
    {
        if (_apParticleCounts == null)
        {
            return 0;
        }

        int count;
        if (!_apParticleCounts.TryGetValue(action_category, out count))
        {
            return 0;
        }

        // For example, with 4 live particles, 2 more may be spawned.
        return Mathf.Max(0, _kMaxAPParticleCount - count);
    }

    private void ClearAPParticleCounts()
    {
        if (_apParticleCounts == null)
        {
            return;
        }

        if (_apParticleCounts.ContainsKey(Common.ActionCategory.Attention))
        {
            _apParticleCounts[Common.ActionCategory.Attention] = 0;
        }

        if (_apParticleCounts.ContainsKey(Common.ActionCategory.Devastator))
        {
            _apParticleCounts[Common.ActionCategory.Devastator] = 0;
        }

        if (_apParticleCounts.ContainsKey(Common.ActionCategory.Criminal))
        {
            _apParticleCounts[Common.ActionCategory.Criminal] = 0;
        }
    }

    /// <summary>
    /// Reserves the slots before spawning. For example, 15 points with 2 live particles spawn 4. A
    /// spawned object missing its components is destroyed and its slot released.
    /// </summary>
    private void CreateActionProgressParticle(Common.ActionCategory category, Vector3 location, int count, int condition, int level)
    {
        int available = GetAvailableAPParticleCount(category);
        int amount = Mathf.Min(available, count);
        AddAPParticleCount(category, amount);

        for (int i = 0; i < amount; i++)
        {
            GameObject parent = ObjectPoolManager.Instance.GetGameObject("Action_Progress_Particle_01");
            if (parent == null)
            {
                continue;
            }

            RectTransform rt = parent.transform as RectTransform;
            InGameActionProgressParticle ap = parent.GetComponent<InGameActionProgressParticle>();
            if (rt == null || ap == null)
            {
                Destroy(parent);
                SubtractAPParticleCount(category);
                continue;
            }

            int indexCat = (int)category;
            if (APParticleSprites != null)
            {
                if (APParticleSprites.Length > indexCat)
                {
                    ap.IconSprite = APParticleSprites[indexCat];
                }
            }

            ap.Category = category;
            ap.SourceLocation = location;
            ap.SpredDirection = UnityEngine.Random.insideUnitCircle;
            // The loop index feeds the reaction chance, so later particles in a burst are more
            // likely to get the alternate reaction.
            ap.ReactionType = CalculateAPParticleReactionType(level, condition, i);

            ap.OnUsed(UIManager.Instance.RttrParticles);
            rt.localScale = Vector3.one;
        }
    }
    #endregion

    /// <summary>
    /// Copies the entry's type and arguments into a pooled event and hands it to the EventManager
    /// queue.
    /// </summary>
    private void SendActionFeedbackEvent(QueueEntryInfo info)
    {
        // Create event.
        var e = EventManager.Instance.GetEvent<EvntGameActionFeedback>();
        if (e == null)
        {
            return;
        }

        // Set args.
        e.Type = info.Type;
        e.Int1 = info.Int1;
        e.Float1 = info.Float1;

        EventManager.Instance.QueueEvent(e);
    }

    /// <summary>
    /// Sent once for every level gained, so one large gain that crosses several levels sends
    /// several events.
    /// </summary>
    private void SendActionCategoryLevelUpEvent(Common.ActionCategory category, int level)
    {
        EvntGameActionCategoryLevelUp e = EventManager.Instance.GetEvent<EvntGameActionCategoryLevelUp>();
        if (e == null)
        {
            return;
        }

        e.Category = category;
        e.Level = level;

        EventManager.Instance.QueueEvent(e);
    }

    #region Local Event Functions
    /// <summary>
    /// Progress is added whenever a qualifying kill occurs, even if the feedback entry is dropped
    /// by the queue or cooldown rules.
    /// </summary>
    private void OnEvent(EvntCitizenDead e)
    {
        switch (e.Type)
        {
            case Common.ECitizenType.Police:
                // The squared distance is compared against 25 squared, so a police death within 25
                // m of the player counts.
                float sqrHypotenuse = MathUtility.SqrDistanceFromPlayer(e.Location);
                // Killed by player or player car
                if (e.Killer != null && e.Killer.tag.Equals("Player") || sqrHypotenuse < (25f * 25f))
                {
                    PushToQueue(new QueueEntryInfo(Common.ActionFeedbackType.Eliminate_Police));
                    AddActionProgress(Common.ActionCategory.Criminal, e.Location, 5);
                }
                break;
            case Common.ECitizenType.PeacefulCitizen:
                if (e.Killer != null && e.Killer.tag.Equals("Player"))
                {
                    PushToQueue(new QueueEntryInfo(Common.ActionFeedbackType.Attack_Citizen));
                    AddActionProgress(Common.ActionCategory.Criminal, e.Location, 1);
                }
                break;
            case Common.ECitizenType.HostileCitizen:
                if (e.Killer != null && e.Killer.tag.Equals("Player"))
                {
                    PushToQueue(new QueueEntryInfo(Common.ActionFeedbackType.Eliminate_Hostile_Citizen));
                    AddActionProgress(Common.ActionCategory.Criminal, e.Location, 2);
                }
                break;
        }
    }

    /// <summary>
    /// Plays the light-ring animation for the category and frees one particle slot.
    /// </summary>
    private void OnEvent(EvntGameAPParticleDestory e)
    {
        ActionProgressGUI gui;
        if (!GetActionProgressGUI(e.Category, out gui))
        {
            return;
        }

        if (gui.AnimatorLightRing != null)
        {
            gui.AnimatorLightRing.SetTrigger("On");
        }

        SubtractAPParticleCount(e.Category);
    }

    /// <summary>
    /// Only kills by an object tagged Player count.
    /// </summary>
    private void OnEvent(EvntGameDestroyCityObject e)
    {
        if (e.Killer == null)
        {
            return;
        }

        // Destroyed by player or player car
        if (!e.Killer.tag.Equals("Player"))
        {
            return;
        }

        switch (e.Type)
        {
            case Common.CityObjectType.Desert_Bone:
            case Common.CityObjectType.Desert_Pot:
            case Common.CityObjectType.Junkyard_BrokenCar:
            case Common.CityObjectType.Junkyard_CarStack:
            case Common.CityObjectType.Junkyard_TireStack:
                PushToQueue(new QueueEntryInfo(Common.ActionFeedbackType.Destruction_Env));
                break;
            case Common.CityObjectType.Common_Wall:
                PushToQueue(new QueueEntryInfo(Common.ActionFeedbackType.Destruction_Fence));
                break;
            case Common.CityObjectType.Common_Tree:
                PushToQueue(new QueueEntryInfo(Common.ActionFeedbackType.Destruction_Tree));
                break;
            case Common.CityObjectType.Common_Explosive_Prop:
                PushToQueue(new QueueEntryInfo(Common.ActionFeedbackType.Destruction_Bomb));
                break;
        }

        // Every qualifying destruction adds 1 Devastator point, including object types that have
        // no feedback entry above.
        AddActionProgress(Common.ActionCategory.Devastator, e.Position, 1);
    }

    /// <summary>
    /// Every tick adds 5 Attention points whatever the damage type; only flame and poison ticks
    /// also queue feedback.
    /// </summary>
    private void OnEvent(EvntGameTickDamage e)
    {
        if (GameManager.Instance.GameOver)
        {
            return;
        }

        switch (e.Info.DamageType)
        {
            case Common.HealthType.Damage_Flame:
                PushToQueue(new QueueEntryInfo(Common.ActionFeedbackType.Damage_Flame));
                break;
            case Common.HealthType.Damage_Poison:
                PushToQueue(new QueueEntryInfo(Common.ActionFeedbackType.Damage_Poision));
                break;
        }

        // add fixed amount: 5.
        AddActionProgress(Common.ActionCategory.Attention, 5);
    }

    private void OnEvent(EvntPlayerJump e)
    {
        switch (e.Phase)
        {
            case EvntPlayerJump.PhaseType.InProgress:
                // check jump distance, more than 30m
                if (!_jumpFeedback && e.Distance > 30f)
                {
                    _jumpFeedback = true;

                    // floating action feedback
                    var info = new QueueEntryInfo(Common.ActionFeedbackType.Jump_Distance);
                    PushToQueue(info);

                    // amount of AP increases as distance increases
                    int amount = Mathf.RoundToInt(e.Distance * 0.1f);
                    AddActionProgress(Common.ActionCategory.Attention, amount);
                }
                break;
            case EvntPlayerJump.PhaseType.Done:
                _jumpFeedback = false;
                break;
        }
    }

    /// <summary>
    /// Only a successful pass gives feedback and progress.
    /// </summary>
    private void OnEvent(EvntPlayerPassTrap e)
    {
        if (e.Succeed)
        {
            PushToQueue(new QueueEntryInfo(Common.ActionFeedbackType.Pass_Trap));

            // add fixed amount: 5.
            AddActionProgress(Common.ActionCategory.Attention, 5);
        }
    }

    /// <summary>
    /// Other health types are ignored.
    /// </summary>
    private void OnEvent(EvntPlayerUpdateHealth e)
    {
        switch (e.HealthType)
        {
            case Common.HealthType.Damage_Explosion:
                PushToQueue(new QueueEntryInfo(Common.ActionFeedbackType.Damage_Explosion));
                AddActionProgress(Common.ActionCategory.Attention, 5);
                break;
            case Common.HealthType.Damage_Crash:
                PushToQueue(new QueueEntryInfo(Common.ActionFeedbackType.Damage_Crash));
                AddActionProgress(Common.ActionCategory.Attention, 5);
                break;
        }
    }

    /// <summary>
    /// Every near miss adds progress, even when its feedback is dropped by cooldown or duplicate
    /// rules.
    /// </summary>
    private void OnEvent(EvntVehicleNearMiss e)
    {
        PushToQueue(new QueueEntryInfo(Common.ActionFeedbackType.NearMiss));

        // add fixed amount: 3.
        AddActionProgress(Common.ActionCategory.Attention, 3);
    }
    #endregion


    #region Local Structures
    /// <summary>
    /// A feedback request. Int1 and Float1 are forwarded unchanged to the floating label and the
    /// sent event; the handlers here use only the type-only constructor, so both stay 0.
    /// </summary>
    private struct QueueEntryInfo
    {
        public Common.ActionFeedbackType Type;
        public int Int1;
        public float Float1;

        public QueueEntryInfo(Common.ActionFeedbackType type)
        {
            Type = type;
            Int1 = 0;
            Float1 = 0;
        }

        public QueueEntryInfo(Common.ActionFeedbackType type, int int_1)
        {
            Type = type;
            Int1 = int_1;
            Float1 = 0;
        }

        public QueueEntryInfo(Common.ActionFeedbackType type, float float_1)
        {
            Type = type;
            Int1 = 0;
            Float1 = float_1;
        }
    }

    /// <summary>
    /// Per-type cooldown timer; the entry is removed once TimeElapsed exceeds Duration.
    /// </summary>
    private struct CoolDownInfo
    {
        public Common.ActionFeedbackType Type;
        public float Duration;
        public float TimeElapsed;

        public CoolDownInfo(Common.ActionFeedbackType af_type, float duration)
        {
            Type = af_type;
            Duration = duration;
            TimeElapsed = 0;
        }
    }

    /// <summary>
    /// Scene references for one category's GUI. Because this is a struct, copies returned by
    /// GetActionProgressGUI still point to the same scene objects.
    /// </summary>
    private struct ActionProgressGUI
    {
        public GameObject Fever;
        public Animator AnimatorLightRing;
        public UnityEngine.UI.Image ImgGauge;
        public TextMeshProUGUI TxtCount;
        public Common.APConditionGUI ConditionGUI;
    }
    #endregion
}
