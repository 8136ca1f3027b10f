/*
 * Runs scripted tutorial screens, each a child object whose "Sequences" children are shown one
 * step at a time. Awake builds a table that maps each tutorial type found to its settings.
 * ShowTutorial starts a coroutine that waits, fades in the background, activates the screen,
 * optionally pauses the game and shows step 0. ProceedCurrentTutorial then advances one step per
 * call; after the last step it finalizes, which records the tutorial as done, hides everything,
 * restores time scale to 1 and may start a chained tutorial. The waits between stages count
 * unscaled time, so they still advance while the game is paused.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UserBehaviourCheckType = Common.UserBehaviourCheckType;

public class GUITutorial : MonoBehaviour
{
    //===============================================================
    // Fields
    //===============================================================
    #region Private Fields

    private struct TutorialInfo
    {
        /// <summary>
        /// This is the screen's root object; its "Sequences" children are collected in hierarchy
        /// order, so a child's index is its step number.
        /// </summary>
        public GameObject Tutorial;
        public List<GameObject> Sequences;

        /// <summary>
        /// Unscaled seconds between hiding one step and showing the next.
        /// </summary>
        public float SequenceDelay;

        /// <summary>
        /// When set, Update finalizes the tutorial once MaxDuration unscaled seconds have passed
        /// since it became active, without waiting for ProceedCurrentTutorial.
        /// </summary>
        public bool UseMaxDuration;
        public float MaxDuration;

        /// <summary>
        /// When set, finalizing this tutorial calls ShowTutorial with NextTutorialType, the pause
        /// flag and the delay below.
        /// </summary>
        public bool UseNextTutorial;
        public UserBehaviourCheckType NextTutorialType;
        public bool UseNextTutorialPause;
        public float NextTutorialDelay;

        public TutorialInfo(GameObject tutorial)
        {
            this.Tutorial = tutorial;

            this.Sequences = new List<GameObject>();

            this.SequenceDelay = 0.0f;

            this.UseMaxDuration = false;
            this.MaxDuration = 0.0f;

            this.UseNextTutorial = false;
            this.NextTutorialType = UserBehaviourCheckType.None;
            this.UseNextTutorialPause = false;
            this.NextTutorialDelay = 0.0f;

            // This runs after the list is created, and the object initializers in Awake set the
            // other fields after the constructor returns.
            this.SearchSequences();
        }

        public void StopSequence(int seq)
        {
            // An index at or past the end of the list is ignored.
            if (this.Sequences == null || this.Sequences.Count <= seq)
            {
                return;
            }

            GameObject go_sequence = this.Sequences[seq];
            if (go_sequence != null)
            {
                go_sequence.SetActive(false);
            }
        }

        public void PlaySequence(int seq)
        {
            if (this.Sequences == null)
            {
                return;
            }

            for (int i = 0; i < this.Sequences.Count; i++)
            {
                GameObject go_seq = this.Sequences[i];
                if (go_seq != null)
                {
                    // Exactly the step at seq is activated and all others are hidden; a seq beyond
                    // the last step hides them all.
                    go_seq.SetActive(i == seq);
                }
            }
        }

        private void SearchSequences()
        {
            if (this.Sequences == null)
            {
                return;
            }
            if (Tutorial == null || Tutorial.transform == null)
            {
                return;
            }

            Transform tr_sequences = Tutorial.transform.FindChild("Sequences");
            if (tr_sequences == null)
            {
                return;
            }

            for (int i = 0; i < tr_sequences.childCount; i++)
            {
                Transform tr_child = tr_sequences.GetChild(i);
                if (tr_child == null || tr_child.gameObject == null)
                {
                    continue;
                }

                // Steps start hidden, so nothing shows until PlaySequence is called.
                tr_child.gameObject.SetActive(false);
                this.Sequences.Add(tr_child.gameObject);
            }
        }
    }


    private GameObject _background;
    private Image _imgBackground;

    /// <summary>
    /// Because TutorialInfo is a struct, lookups return copies; Sequences and Tutorial are
    /// references, so work done through a copy still reaches the shared objects.
    /// </summary>
    private Dictionary<UserBehaviourCheckType, TutorialInfo> _tutorialScreens;
    private UserBehaviourCheckType _currentTutorialType;
    private bool _activated;

    private int _sequenceIndex;
    private float _timeElapsed;

    #endregion Private Fields

    //===============================================================
    // Unity
    //===============================================================
    #region Unity Has

    private void Awake()
    {
        this._tutorialScreens = new Dictionary<UserBehaviourCheckType, TutorialInfo>();

        Transform tr_background = transform.FindChild("Background");
        if (tr_background != null)
        {
            this._background = tr_background.gameObject;
            this._imgBackground = this._background.GetComponent<Image>();
        }

        // Each screen is registered only if its named child exists, and a type without an entry is
        // ignored by every method that looks it up.
        Transform tr_mission = transform.FindChild("Lobby Ready");
        if (tr_mission != null)
        {
            UserBehaviourCheckType type = UserBehaviourCheckType.Tutorial_Lobby_Ready;
            TutorialInfo world_map = new TutorialInfo(tr_mission.gameObject)
            {
                SequenceDelay = 1.0f,
            };
            this._tutorialScreens.Add(type, world_map);
        }
        Transform tr_moving_mart = transform.FindChild("Lobby Moving Mart");
        if (tr_moving_mart != null)
        {
            UserBehaviourCheckType type = UserBehaviourCheckType.Tutorial_Lobby_MovingMart;
            TutorialInfo missions_main = new TutorialInfo(tr_moving_mart.gameObject);
            this._tutorialScreens.Add(type, missions_main);
        }
        Transform tr_daily_mission = transform.FindChild("Lobby Daily Mission");
        if (tr_daily_mission != null)
        {
            UserBehaviourCheckType type = UserBehaviourCheckType.Tutorial_Lobby_DailyMission;
            TutorialInfo missions_main = new TutorialInfo(tr_daily_mission.gameObject)
            {
                SequenceDelay = 0.1f,
            };
            this._tutorialScreens.Add(type, missions_main);
        }
        Transform tr_ingame_steering = transform.FindChild("Ingame Steering");
        if (tr_ingame_steering != null)
        {
            UserBehaviourCheckType type = UserBehaviourCheckType.Tutorial_Ingame_Steering;
            // The steering tutorial closes itself 3.5 unscaled seconds after it becomes active.
            TutorialInfo missions_main = new TutorialInfo(tr_ingame_steering.gameObject)
            {
                UseMaxDuration = true,
                MaxDuration = 3.5f
            };
            this._tutorialScreens.Add(type, missions_main);
        }
        Transform tr_ingame_skill = transform.FindChild("Ingame Skill");
        if (tr_ingame_skill != null)
        {
            UserBehaviourCheckType type = UserBehaviourCheckType.Tutorial_Ingame_Skill;
            // The skill tutorial chains into the Ingame UI tutorial, which starts paused after a
            // 2-second delay.
            TutorialInfo missions_main = new TutorialInfo(tr_ingame_skill.gameObject)
            {
                UseNextTutorial = true,
                NextTutorialType = UserBehaviourCheckType.Tutorial_Ingame_UI,
                UseNextTutorialPause = true,
                NextTutorialDelay = 2.0f,
            };
            this._tutorialScreens.Add(type, missions_main);
        }
        Transform tr_ingame_ui = transform.FindChild("Ingame UI");
        if (tr_ingame_ui != null)
        {
            UserBehaviourCheckType type = UserBehaviourCheckType.Tutorial_Ingame_UI;
            TutorialInfo missions_main = new TutorialInfo(tr_ingame_ui.gameObject)
            {
                SequenceDelay = 0.1f,
            };
            this._tutorialScreens.Add(type, missions_main);
        }
    }

    private void Start()
    {
        if (this._background != null)
        {
            this._background.SetActive(false);
        }
    }

    private void Update()
    {
        if (this._activated == false)
        {
            return;
        }

        TutorialInfo info;
        if (this.GetTutorial(this._currentTutorialType, out info) == false)
        {
            return;
        }

        if (info.UseMaxDuration == false)
        {
            return;
        }

        // Unscaled time keeps this counting while Time.timeScale is 0. Elapsed time starts at
        // activation, one second before step 0 appears, so a 3.5-second limit leaves step 0
        // visible for about 2.5 seconds.
        this._timeElapsed += Time.unscaledDeltaTime;
        if (this._timeElapsed > info.MaxDuration)
        {
            // FinalizeTutorialProcess does its work before any yield, so StartCoroutine runs it to
            // the end right away and clears _activated, which keeps the next frame from starting
            // it again.
            StartCoroutine(this.FinalizeTutorialProcess());
        }
    }

    #endregion Unity Has

    //===============================================================
    // Public Methods
    //===============================================================
    #region Public Methods

    public void ShowTutorial(UserBehaviourCheckType tutorial_type, bool use_pause, float delay_time)
    {
        StartCoroutine(this.StartTutorialProcess(tutorial_type, use_pause, delay_time));
    }

    public void ProceedCurrentTutorial()
    {
        TutorialInfo info;
        if (this.GetTutorial(this._currentTutorialType, out info) == false)
        {
            return;
        }

        // 튜토리얼이 끝났다면?
        if (this._sequenceIndex + 1 >= info.Sequences.Count)
        {
            // For example, with three steps, index 2 finalizes while index 0 or 1 advances; a
            // tutorial with no steps finalizes on the first call.
            StartCoroutine(this.FinalizeTutorialProcess());
        }
        // 다음 튜토리얼을 보여준다
        else
        {
            StartCoroutine(this.NextTutorialProcess());
        }
    }

    #endregion Public Methods

    //===============================================================
    // Private Methods
    //===============================================================
    #region Private Methods

    private bool GetTutorial(UserBehaviourCheckType tutorial_type, out TutorialInfo info)
    {
        info = new TutorialInfo();
        if (this._tutorialScreens == null)
        {
            return false;
        }

        if (this._tutorialScreens.TryGetValue(tutorial_type, out info) == false)
        {
            return false;
        }

        return true;
    }

    // 튜토리얼 시작 절차
    private IEnumerator StartTutorialProcess(UserBehaviourCheckType tutorial_type, bool use_pause, float delay_time)
    {
        // WaitForSeconds follows scaled time; chained calls arrive after FinalizeTutorialProcess
        // has already set the scale back to 1.
        yield return new WaitForSeconds(delay_time);
        
        TutorialInfo info;
        if (this.GetTutorial(tutorial_type, out info) == false)
        {
            yield break;
        }

        if (this._background != null)
        {
            this._background.SetActive(true);
        }
        if (this._imgBackground != null)
        {
            this._imgBackground.canvasRenderer.SetAlpha(0.0f);
            // The 0.6-second wait below outlasts this 0.5-second fade before the screen is
            // activated.
            this._imgBackground.CrossFadeAlpha(1.0f, 0.5f, false);
        }
        // 페이드인 대기
        yield return StartCoroutine(this.WaitProcess(0.6f));
        // 튜토리얼 활성화
        this._currentTutorialType = tutorial_type;
        // From here on, Update may count toward MaxDuration and ProceedCurrentTutorial acts on
        // this type.
        this._activated = true;
        this._timeElapsed = 0.0f;

        // 막 시작되는 싯점
        if (info.Tutorial != null)
        {
            info.Tutorial.SetActive(true);
        }
        if (use_pause == true)
        {
            // This pauses scaled time, and FinalizeTutorialProcess sets it back to 1 whether or
            // not the pause was used.
            Time.timeScale = 0.0f;
        }

        // 대기
        yield return StartCoroutine(this.WaitProcess(1.0f));

        // 스퀀스 시작
        info.PlaySequence(0);
        // For the chained Ingame UI tutorial the timeline is a 2 s delay, a 0.6 s fade wait and a
        // 1 s wait, so step 0 appears about 3.6 s after ShowTutorial.
        this._sequenceIndex = 0;
    }

    // 다음 튜토리얼 절차
    private IEnumerator NextTutorialProcess()
    {
        TutorialInfo info;
        if (this.GetTutorial(this._currentTutorialType, out info) == false)
        {
            yield break;
        }

        // The current step is hidden before the SequenceDelay wait, so no step is visible during
        // the gap.
        info.StopSequence(this._sequenceIndex);

        // 대기
        yield return StartCoroutine(this.WaitProcess(info.SequenceDelay));

        this._sequenceIndex++;

        info.PlaySequence(this._sequenceIndex);
    }

    // 튜토리얼 정리 절차
    private IEnumerator FinalizeTutorialProcess()
    {
        TutorialInfo info;
        if (this.GetTutorial(this._currentTutorialType, out info) == false)
        {
            yield break;
        }

        // 튜토리얼 끝남 처리
        CoreManager.Instance.MarkDoneUserBehaviour(this._currentTutorialType);

        // Only the current step needs hiding, because PlaySequence leaves at most one step active.
        info.StopSequence(this._sequenceIndex);
        if (info.Tutorial != null)
        {
            info.Tutorial.SetActive(false);
        }
        this._activated = false;
        this._sequenceIndex = 0;
        Time.timeScale = 1.0f;

        if (this._background != null)
        {
            // The background is switched off directly, without a fade.
            this._background.SetActive(false);
        }

        // 다음으로 볼 튜토리얼이 예약 되어 있다면
        if (info.UseNextTutorial == true)
        {
            // 재 진입
            this.ShowTutorial(info.NextTutorialType, info.UseNextTutorialPause, info.NextTutorialDelay);
        }
    }

    #endregion Private Methods

    //===============================================================
    // Processes
    //===============================================================
    #region Processes

    private IEnumerator WaitProcess(float duration)
    {
        float timeElapsed = 0.0f;
        // With a duration of zero or less, the loop body never runs.
        while (timeElapsed < duration)
        {
            // Unscaled time keeps these waits advancing while Time.timeScale is 0.
            timeElapsed += Time.unscaledDeltaTime;
            yield return null;
        }
    }

    #endregion Processes
}
