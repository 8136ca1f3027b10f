/*
 * Runs a grinder trap course. The player starts a run by entering one of two entrance points and
 * succeeds by leaving through the other one. Touching a grinder or leaving the active area fails
 * the run. State lives in _phase and _entranceIndex, which the trigger callbacks wired in Awake
 * read and change. FinalizeProcess reports the result, keeps the result effects up for three
 * seconds, then returns to Normal. Grinder contacts also damage and slow players and Vehicle-layer
 * objects that the victim controller does not already list. OnUsed reloads trap data, restarts
 * every child grinder and resets the run state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Assertions;

public class JYGrinderController : TrapController
{
    /// <summary>
    /// Run state. In Normal, either entrance can start a run. In Doing, a run is in progress and
    /// the grinder, area and exit triggers act on it. In Finalizing, all of those triggers are
    /// ignored until FinalizeProcess has waited its three seconds.
    /// </summary>
    enum PhaseType
    {
        Normal,
        Doing,
        Finalizing
    }

    /// <summary>
    /// Effect objects found under Effects/Point 1 or Effects/Point 2. Any of them may be missing,
    /// so each one is null-checked before SetActive.
    /// </summary>
    struct EntranceInfo
    {
        public GameObject NormalEffect;
        public GameObject DoingEffect;
        public GameObject SuccessEffect; // 엔트런스 & 그라인더 독립적.
        public GameObject FailureEffect;
    }

    /// <summary>
    /// Per-grinder entry held by value in _grinders. Only its references are read, so a copy taken
    /// out of the list is enough to toggle that grinder's effects.
    /// </summary>
    struct GrinderInfo
    {
        public JYGrinderChildController Controller;
        public GameObject ActiveEffect;
        public GameObject SuccessEffect;
        public GameObject FailureEffect;
    }

    // internal data
    int     _kDamage = 0;
    /// <summary>
    /// Both are read from trap data (float_4, float_5) in OnUsed and copied into the speed
    /// modification sent on grinder contact: how long the slowdown lasts and the speed ratio it
    /// applies.
    /// </summary>
    float   _kVictimSpeedStuckDuration = 0;
    float   _kVictimSpeedStuckRatio = 0;

    EntranceInfo    _entrance1;
    EntranceInfo    _entrance2;

    /// <summary>
    /// Built in child order under Mesh/Grinders. An index here matches both a Grinder Areas number
    /// minus one and a grinder's numeric name minus one. Stays null if no shared StringBuilder was
    /// available in Awake.
    /// </summary>
    List<GrinderInfo>   _grinders;
    /// <summary>
    /// Lists objects that already received grinder contact handling, so later trigger entries by a
    /// listed object send nothing more. Ticked every frame in Update and cleared on each OnUsed.
    /// </summary>
    VictimController    _victims;

    PhaseType   _phase = PhaseType.Normal;
    /// <summary>
    /// Entrance that started the current run. Leaving through that same point does not finish the
    /// run, and the result effects play at the other entrance.
    /// </summary>
    int         _entranceIndex = 0; // 1 or 2

    protected override void Awake()
    {
        base.Awake();

        _victims = new VictimController();
        _victims.MaintenanceDuration = 3.0f;

        // Each initializer looks up fixed child paths. A missing child or dispatcher just leaves
        // that trigger or effect unwired.
        InitializeTriggerArea();
        InitializeEntrances();
        InitializeChildGrinders();
    }

    void Update()
    {
        if(_victims != null)
        {
            // Ticks the victim list every frame, whether or not a run is active.
            _victims.UpdateVictims();
        }
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // default value
        if(_trapData != null)
        {
            // int_1 is the grinder damage. Each child grinder's Activate reads float_1 to float_3
            // of the same data as its move speed, acceleration and stay time.
            _kDamage    = _trapData.int_1;
            _kVictimSpeedStuckDuration  = _trapData.float_4;
            _kVictimSpeedStuckRatio     = _trapData.float_5;
        }

        // child grinders
        if(_grinders != null && _trapData != null)
        {
            // Every child gets the same data and picks its own random start position and starting
            // direction.
            for(int i = 0; i < _grinders.Count; i++)
            {
                // 아직 비활성화 일 수 있음.
                if(_grinders[i].Controller != null)
                {
                    _grinders[i].Controller.Activate(_trapData);
                }
            }
        }

        // Clears run state left from an earlier use, including a run that was still in Doing.
        _phase = PhaseType.Normal;
        _entranceIndex = 0;

        if(_victims != null)
        {
            _victims.Clear();
        }

        // Entrances show their idle effect, and all grinder effects stay off until a player enters
        // a point.
        PlayNormalEntranceEffect();
        DeactivateGrinderEffects();
    }

    /* Initialize */

    void InitializeEntrances()
    {
        // Effects start null and stay null for any path not found under Effects.
        _entrance1 = new EntranceInfo();
        _entrance2 = new EntranceInfo();

        Transform t;

        // normal
        t = transform.FindChild("Effects/Point 1/Normal");
        if(t != null)
        {
            _entrance1.NormalEffect = t.gameObject;
        }

        t = transform.FindChild("Effects/Point 2/Normal");
        if(t != null)
        {
            _entrance2.NormalEffect = t.gameObject;
        }

        // doing
        t = transform.FindChild("Effects/Point 1/Doing");
        if(t != null)
        {
            _entrance1.DoingEffect = t.gameObject;
        }

        t = transform.FindChild("Effects/Point 2/Doing");
        if(t != null)
        {
            _entrance2.DoingEffect = t.gameObject;
        }

        // success
        t = transform.FindChild("Effects/Point 1/Success");
        if(t != null)
        {
            _entrance1.SuccessEffect = t.gameObject;
        }

        t = transform.FindChild("Effects/Point 2/Success");
        if(t != null)
        {
            _entrance2.SuccessEffect = t.gameObject;
        }

        // failure
        t = transform.FindChild("Effects/Point 1/Failure");
        if(t != null)
        {
            _entrance1.FailureEffect = t.gameObject;
        }

        t = transform.FindChild("Effects/Point 2/Failure");
        if(t != null)
        {
            _entrance2.FailureEffect = t.gameObject;
        }
    }

    /* Play Entrance Effect */

    void PlayNormalEntranceEffect()
    {
        // Idle look: each entrance shows only its Normal effect.
        if(_entrance1.NormalEffect != null)
        {
            _entrance1.NormalEffect.SetActive(true);
        }

        if(_entrance1.DoingEffect != null)
        {
            _entrance1.DoingEffect.SetActive(false);
        }

        if(_entrance1.SuccessEffect != null)
        {
            _entrance1.SuccessEffect.SetActive(false);
        }

        if(_entrance1.FailureEffect != null)
        {
            _entrance1.FailureEffect.SetActive(false);
        }

        if(_entrance2.NormalEffect != null)
        {
            _entrance2.NormalEffect.SetActive(true);
        }

        if(_entrance2.DoingEffect != null)
        {
            _entrance2.DoingEffect.SetActive(false);
        }

        if(_entrance2.SuccessEffect != null)
        {
            _entrance2.SuccessEffect.SetActive(false);
        }

        if(_entrance2.FailureEffect != null)
        {
            _entrance2.FailureEffect.SetActive(false);
        }
    }

    void PlayDoingEntranceEffect(int entrance_index)
    {
        // Only the chosen entrance shows Doing, and both Normal effects turn off. An index other
        // than 1 or 2 therefore leaves every entrance effect off.
        bool e1 = (entrance_index == 1);
        bool e2 = (entrance_index == 2);

        if(_entrance1.NormalEffect != null)
        {
            _entrance1.NormalEffect.SetActive(false);
        }

        if(_entrance1.DoingEffect != null)
        {
            _entrance1.DoingEffect.SetActive(e1);
        }

        if(_entrance1.SuccessEffect != null)
        {
            _entrance1.SuccessEffect.SetActive(false);
        }

        if(_entrance1.FailureEffect != null)
        {
            _entrance1.FailureEffect.SetActive(false);
        }


        if(_entrance2.NormalEffect != null)
        {
            _entrance2.NormalEffect.SetActive(false);
        }

        if(_entrance2.DoingEffect != null)
        {
            _entrance2.DoingEffect.SetActive(e2);
        }

        if(_entrance2.SuccessEffect != null)
        {
            _entrance2.SuccessEffect.SetActive(false);
        }

        if(_entrance2.FailureEffect != null)
        {
            _entrance2.FailureEffect.SetActive(false);
        }
    }

    void PlaySuccessEntranceEffect()
    {
        // The result plays at the exit. A run started at entrance 1 shows it on entrance 2; any
        // other index (2 in practice) shows it on entrance 1. Only the exit's effects are touched,
        // so the starting entrance keeps its Doing effect until PlayNormalEntranceEffect runs.
        if(_entranceIndex == 1)
        {
            if(_entrance2.NormalEffect != null)
            {
                _entrance2.NormalEffect.SetActive(false);
            }

            if(_entrance2.DoingEffect != null)
            {
                _entrance2.DoingEffect.SetActive(false);
            }

            if(_entrance2.SuccessEffect != null)
            {
                _entrance2.SuccessEffect.SetActive(true);
            }

            if(_entrance2.FailureEffect != null)
            {
                _entrance2.FailureEffect.SetActive(false);
            }
        }
        else
        {
            if(_entrance1.NormalEffect != null)
            {
                _entrance1.NormalEffect.SetActive(false);
            }

            if(_entrance1.DoingEffect != null)
            {
                _entrance1.DoingEffect.SetActive(false);
            }

            if(_entrance1.SuccessEffect != null)
            {
                _entrance1.SuccessEffect.SetActive(true);
            }

            if(_entrance1.FailureEffect != null)
            {
                _entrance1.FailureEffect.SetActive(false);
            }
        }
    }

    void PlayFailureEntranceEffect()
    {
        // Uses the same entrance choice as PlaySuccessEntranceEffect but turns on the Failure
        // effect, so a failure from the active area or a grinder also shows at the entrance
        // opposite the start.
        if(_entranceIndex == 1)
        {
            if(_entrance2.NormalEffect != null)
            {
                _entrance2.NormalEffect.SetActive(false);
            }

            if(_entrance2.DoingEffect != null)
            {
                _entrance2.DoingEffect.SetActive(false);
            }

            if(_entrance2.SuccessEffect != null)
            {
                _entrance2.SuccessEffect.SetActive(false);
            }

            if(_entrance2.FailureEffect != null)
            {
                _entrance2.FailureEffect.SetActive(true);
            }
        }
        else
        {
            if(_entrance1.NormalEffect != null)
            {
                _entrance1.NormalEffect.SetActive(false);
            }

            if(_entrance1.DoingEffect != null)
            {
                _entrance1.DoingEffect.SetActive(false);
            }

            if(_entrance1.SuccessEffect != null)
            {
                _entrance1.SuccessEffect.SetActive(false);
            }

            if(_entrance1.FailureEffect != null)
            {
                _entrance1.FailureEffect.SetActive(true);
            }
        }
    }

    void InitializeChildGrinders()
    {
        // Shared builder from the resource manager. Without one, no grinder list is built and
        // every grinder loop returns early.
        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        if(sb == null)
        {
            return;
        }

        _grinders = new List<GrinderInfo>();

        Transform parent = transform.FindChild("Mesh/Grinders");
        if(parent == null)
        {
            return;
        }

        // Every child under Mesh/Grinders becomes one entry, even without a controller or effects,
        // so list indices stay aligned with child order.
        for(int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if(child == null)
            {
                continue;
            }

            GrinderInfo t = new GrinderInfo();
            
            // 라인트랩은 파츠가 단순하고 기능이 독립되어 있지 않으므로, 
            // 8개의 이펙트를 그라인더 하나의 구동체가 가진다.
            t.Controller = child.GetComponent<JYGrinderChildController>();

            // Clearing the shared builder first keeps earlier text out of the path. For child "2"
            // the lookup path is Effects/Grinders/2.
            sb.Length = 0;
            sb.AppendFormat("Effects/Grinders/{0}", child.name);

            Transform grinder_effects = transform.FindChild(sb.ToString());
            if(grinder_effects != null)
            {
                Transform etmp = grinder_effects.FindChild("Active");
                if(etmp != null)
                {
                    t.ActiveEffect = etmp.gameObject;
                }

                etmp = grinder_effects.FindChild("Failure");
                if(etmp != null)
                {
                    t.FailureEffect = etmp.gameObject;
                }

                etmp = grinder_effects.FindChild("Success");
                if(etmp != null)
                {
                    t.SuccessEffect = etmp.gameObject;
                }
            }

            // Contact handler for this grinder, built as a closure over child so it knows which
            // grinder was hit.
            CollisionEventDispatcher collisionEvents = child.GetComponent<CollisionEventDispatcher>();
            if(collisionEvents != null)
            {
                // send damage & speed down event (subtle)
                collisionEvents.OnTriggerEnterCallback =
                    delegate (GameObject target)
                    {
                        int layer_player = LayerMask.NameToLayer("Player");
                        int layer_citizen = LayerMask.NameToLayer("Vehicle");

                        // During a run, the player touching any grinder fails it. This grinder
                        // shows its Failure effect, using its name as a 1-based number (child "3"
                        // maps to index 2). The coroutine sets Finalizing before StartCoroutine
                        // returns, so further hits in the same run do not start a second
                        // finalization.
                        if(_phase == PhaseType.Doing)
                        {
                            if(target.layer == layer_player)
                            {
                                PlayFailureEffect(int.Parse(child.name) - 1);
                                StartCoroutine(FinalizeProcess(false));
                            }
                        }

                        // 피해자가 이미 관리되고 있으면 더 이상 처리하지않음
                        if(_victims != null && _victims.IsExistVictim(target) == true)
                        {
                            return;
                        }

                        // 아직 죽지 않은 대상만 감지 (플레이어 or 시민)
                        // 그리고 더 이상 죽지 않는다.
                        if(target.layer == layer_player)
                        {
                            // The contact that failed a run above still damages and slows the
                            // player here, unless the player is already listed as a victim.
                            SendPlayerDamageEvent();
                            SendSpeedModificationEvent(target);
                        }
                        else if(target.layer == layer_citizen)
                        {
                            SendCitizenDamageEvent(target);
                            SendSpeedModificationEvent(target);
                        }
                        // 그 밖에 오브젝트는 InternalvictimID 를 가지지 않고,
                        // 서버로 메시지를 보내지 않음.

                        // exit tunnel 조건 체크를 위한 victim 목록 추가
                        if(_victims != null)
                        {
                            // Every object that reaches this point is listed, including ones on
                            // other layers that received nothing. Later entries by the same object
                            // stop at the check above.
                            _victims.AddVictim(target);
                        }
                    };
            }

            _grinders.Add(t);
        }
    }

    /// <summary>
    /// Run-start look for every grinder: Active on, Success and Failure off.
    /// </summary>
    void ActivateGrinderEffects()
    {
        if(_grinders == null)
        {
            return;
        }

        for(int i = 0; i < _grinders.Count; i++)
        {
            GrinderInfo effects = _grinders[i];

            if(effects.ActiveEffect != null)
            {
                effects.ActiveEffect.SetActive(true);
            }

            if(effects.FailureEffect != null)
            {
                effects.FailureEffect.SetActive(false);
            }

            if(effects.SuccessEffect != null)
            {
                effects.SuccessEffect.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Turns every grinder effect off. Used when the trap is reused and after a run's result has
    /// been shown.
    /// </summary>
    void DeactivateGrinderEffects()
    {
        if(_grinders == null)
        {
            return;
        }

        for(int i = 0; i < _grinders.Count; i++)
        {
            GrinderInfo effects = _grinders[i];

            if(effects.ActiveEffect != null)
            {
                effects.ActiveEffect.SetActive(false);
            }

            if(effects.FailureEffect != null)
            {
                effects.FailureEffect.SetActive(false);
            }

            if(effects.SuccessEffect != null)
            {
                effects.SuccessEffect.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Negative or out-of-range indices and a missing list are ignored, so an area with no matching
    /// grinder does nothing. Otherwise the grinder switches from Active to Success.
    /// </summary>
    void PlaySuccessEffect(int index)
    {
        if(index < 0)
        {
            return;
        }

        if(_grinders == null)
        {
            return;
        }

        if(_grinders.Count <= index)
        {
            return;
        }

        GrinderInfo g = _grinders[index];
        if(g.ActiveEffect != null)
        {
            g.ActiveEffect.SetActive(false);
        }

        if(g.FailureEffect != null)
        {
            g.FailureEffect.SetActive(false);
        }

        if(g.SuccessEffect != null)
        {
            g.SuccessEffect.SetActive(true);
        }
    }

    /// <summary>
    /// Same bounds checks as PlaySuccessEffect, but the grinder switches from Active to Failure. A
    /// grinder can show Success and then Failure in one run, because each call sets all three of
    /// its effects.
    /// </summary>
    void PlayFailureEffect(int index)
    {
        if(index < 0)
        {
            return;
        }

        if(_grinders == null)
        {
            return;
        }

        if(_grinders.Count <= index)
        {
            return;
        }

        GrinderInfo g = _grinders[index];
        if(g.ActiveEffect != null)
        {
            g.ActiveEffect.SetActive(false);
        }

        if(g.FailureEffect != null)
        {
            g.FailureEffect.SetActive(true);
        }

        if(g.SuccessEffect != null)
        {
            g.SuccessEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Wires the run triggers. Every callback ignores null and non-Player targets and checks _phase
    /// first. As a result they do nothing in Finalizing, and in Normal only the point entries act.
    /// </summary>
    void InitializeTriggerArea()
    {
        Transform go;

        // Active area
        // 그라인더가 활성화된 공간에서 나가면 실패 처리한다.
        go = transform.FindChild("Colliders/Active Area");
        if(go != null)
        {
            CollisionEventDispatcher active_area = go.GetComponent<CollisionEventDispatcher>();
            if(active_area != null)
            {
                active_area.OnTriggerExitCallback = delegate (GameObject target)
                {
                    if(target == null)
                    {
                        return;
                    }

                    // 플레이어가 벗어나야 함.
                    int layer_player = LayerMask.NameToLayer("Player");
                    if(target.layer != layer_player)
                    {
                        return;
                    }

                    // 활성화된 상태에서만
                    if(_phase != PhaseType.Doing)
                    {
                        return;
                    }

                    // Leaving the whole active area during a run fails it, whichever entrance
                    // started it.
                    StartCoroutine(FinalizeProcess(false));
                };
            }
        }

        // Point 1
        go = transform.FindChild("Colliders/Point 1");
        if(go != null)
        {
            CollisionEventDispatcher point1 = go.GetComponent<CollisionEventDispatcher>();
            if(point1 != null)
            {
                point1.OnTriggerEnterCallback = delegate (GameObject target)
                {
                    if(target == null)
                    {
                        return;
                    }
	
                    int layer_player = LayerMask.NameToLayer("Player");
                    if(target.layer != layer_player)
                    {
                        return;
                    }

                    // 플레이 가능 상태일때만 활성화 시킴
                    if(_phase != PhaseType.Normal)
                    {
                        return;
                    }

                    // Starts the run from entrance 1. The Normal check above means a second entry
                    // during a run cannot switch entrances.
                    _phase = PhaseType.Doing;
                    _entranceIndex = 1;

                    PlayDoingEntranceEffect(1);
                    ActivateGrinderEffects();
                };

                point1.OnTriggerExitCallback = delegate (GameObject target)
                {
                    if(target == null)
                    {
                        return;
                    }

                    int layer_player = LayerMask.NameToLayer("Player");
                    if(target.layer != layer_player)
                    {
                        return;
                    }

                    if(_phase != PhaseType.Doing)
                    {
                        return;
                    }

                    // 동일한 포인트에서 나와도 성공 처리하지 않음.
                    // 즉, 실패 목록에 리스트됨.
                    if(_entranceIndex == 1)
                    {
                        return;
                    }

                    
                    // Leaving point 1 after starting at point 2 counts as crossing the course.
                    StartCoroutine(FinalizeProcess(true));
                };
            }
        }

        // Point 2
        go = transform.FindChild("Colliders/Point 2");
        if(go != null)
        {
            CollisionEventDispatcher point2 = go.GetComponent<CollisionEventDispatcher>();
            if(point2 != null)
            {
                point2.OnTriggerEnterCallback = delegate (GameObject target)
                {
                    if(target == null)
                    {
                        return;
                    }

                    int layer_player = LayerMask.NameToLayer("Player");
                    if(target.layer != layer_player)
                    {
                        return;
                    }

                    // 플레이 가능한 상태일때만 활성화 시킴.
                    if(_phase != PhaseType.Normal)
                    {
                        return;
                    }

                    _phase = PhaseType.Doing;
                    _entranceIndex = 2;

                    PlayDoingEntranceEffect(2);
                    ActivateGrinderEffects();
                    
                    Debug.Log("Enter Point 2 - Start Doing");
                };

                point2.OnTriggerExitCallback = delegate (GameObject target)
                {
                    if(target == null)
                    {
                        return;
                    }

                    int layer_player = LayerMask.NameToLayer("Player");
                    if(target.layer != layer_player)
                    {
                        return;
                    }

                    if(_phase != PhaseType.Doing)
                    {
                        return;
                    }

                    // Mirror of point 1: only a run started at entrance 1 can succeed here.
                    if(_entranceIndex == 2)
                    {
                        return;
                    }

                    StartCoroutine(FinalizeProcess(true));
                };
            }
        }

        // Grinder Success Area
        go = transform.FindChild("Colliders/Grinder Areas/1");
        // Leaving Grinder Area N during a run marks grinder N-1 as passed with its Success effect.
        // The run itself continues until an exit point, the active area or a grinder contact ends
        // it.
        if(go != null)
        {
            CollisionEventDispatcher area1 = go.GetComponent<CollisionEventDispatcher>();
            if(area1 != null)
            {
                area1.OnTriggerExitCallback = delegate (GameObject target)
                {
                    if(target == null)
                    {
                        return;
                    }

                    int layer_player = LayerMask.NameToLayer("Player");
                    if(target.layer != layer_player)
                    {
                        return;
                    }

                    if(_phase != PhaseType.Doing)
                    {
                        return;
                    }

                    PlaySuccessEffect(0);
                };
            }
        }

        go = transform.FindChild("Colliders/Grinder Areas/2");
        if(go != null)
        {
            CollisionEventDispatcher area2 = go.GetComponent<CollisionEventDispatcher>();
            if(area2 != null)
            {
                area2.OnTriggerExitCallback = delegate (GameObject target)
                {
                    if(target == null)
                    {
                        return;
                    }

                    int layer_player = LayerMask.NameToLayer("Player");
                    if(target.layer != layer_player)
                    {
                        return;
                    }

                    if(_phase != PhaseType.Doing)
                    {
                        return;
                    }

                    PlaySuccessEffect(1);
                };
            }
        }

        go = transform.FindChild("Colliders/Grinder Areas/3");
        if(go != null)
        {
            CollisionEventDispatcher area3 = go.GetComponent<CollisionEventDispatcher>();
            if(area3 != null)
            {
                area3.OnTriggerExitCallback = delegate (GameObject target)
                {
                    if(target == null)
                    {
                        return;
                    }

                    int layer_player = LayerMask.NameToLayer("Player");
                    if(target.layer != layer_player)
                    {
                        return;
                    }

                    if(_phase != PhaseType.Doing)
                    {
                        return;
                    }

                    PlaySuccessEffect(2);
                };
            }
        }

        go = transform.FindChild("Colliders/Grinder Areas/4");
        if(go != null)
        {
            CollisionEventDispatcher area4 = go.GetComponent<CollisionEventDispatcher>();
            if(area4 != null)
            {
                area4.OnTriggerExitCallback = delegate (GameObject target)
                {
                    if(target == null)
                    {
                        return;
                    }

                    int layer_player = LayerMask.NameToLayer("Player");
                    if(target.layer != layer_player)
                    {
                        return;
                    }

                    if(_phase != PhaseType.Doing)
                    {
                        return;
                    }

                    PlaySuccessEffect(3);
                };
            }
        }
    }

    /// <summary>
    /// Runs as a coroutine. The code before the yield runs inside StartCoroutine, so _phase is
    /// already Finalizing when the triggering callback returns.
    /// </summary>
    IEnumerator FinalizeProcess(bool success)
    {
        _phase = PhaseType.Finalizing;

        if(success == true)
        {
            // Only success is reported as an event; a failure changes effects only.
            SendSuccessEvent();
            PlaySuccessEntranceEffect();
        }
        else
        {
            PlayFailureEntranceEffect();
        }

        // The result effects stay up for three seconds, and the triggers stay inert meanwhile
        // because the phase is Finalizing.
        yield return new WaitForSeconds(3.0f);

        PlayNormalEntranceEffect();
        DeactivateGrinderEffects();

        // Back to Normal so either entrance can start a new run.
        _phase = PhaseType.Normal;
        _entranceIndex = 0;
    }

    void SendPlayerDamageEvent()
    {
        // Localplayer 가 자신이므로 playerID 를 설정하지 않아도 됨(int.MinValue) 
        EvntGameTrapDamage evtDamage = EventManager.Instance.GetEvent<EvntGameTrapDamage>();
        // Queued on the global EventManager instead of being raised on a target, with only the
        // damage value set.
        if(evtDamage != null)
        {
            evtDamage.Damage = _kDamage;
            EventManager.Instance.QueueEvent(evtDamage);
        }
    }

    /// <summary>
    /// Raised on the target's own EventController, so an object without one receives no damage.
    /// </summary>
    void SendCitizenDamageEvent(GameObject target)
    {
        if(target == null)
        {
            return;
        }

        EventController events = target.GetComponent<EventController>();
        if(events == null)
        {
            return;
        }

        // do not retain event instance in internal victim
        // it needs object to be sent
        EvntGameTrapDamage evtDamage = events.GetEvent<EvntGameTrapDamage>();
        if(evtDamage != null)
        {
            evtDamage.Damage = _kDamage;
            events.Raise(evtDamage);
        }
    }

    /// <summary>
    /// Slows the target with a time-limited Ratio modification built from the stuck duration and
    /// ratio in trap data. It is raised on the target's EventController; without one, nothing is
    /// sent.
    /// </summary>
    void SendSpeedModificationEvent(GameObject target)
    {
        if(target == null)
        {
            return;
        }

        EventController events = target.GetComponent<EventController>();
        if(events == null)
        {
            return;
        }

        EvntInternalModifyVehicleSpeed evtChange =
             events.GetEvent<EvntInternalModifyVehicleSpeed>();

        if(evtChange != null)
        {
            // A new info object per call, so each target gets its own settings.
            Common.VehicleModInfo info = new Common.VehicleModInfo();

            info.DisappearType = Common.VehicleModInfo.EDisappearType.Time;
            info.Duration = _kVictimSpeedStuckDuration;
            info.SpeedType = Common.VehicleModInfo.ModificationType.Ratio;
            info.SpeedValue = _kVictimSpeedStuckRatio;

            evtChange.Info = info;

            events.Raise(evtChange);
        }
    }

    /// <summary>
    /// Queues a pass-trap event marked as succeeded under this trap's name. Nothing is sent if the
    /// event manager returns no event.
    /// </summary>
    void SendSuccessEvent()
    {
        EvntPlayerPassTrap evtSuccess = EventManager.Instance.GetEvent<EvntPlayerPassTrap>();
        if(evtSuccess == null)
        {
            return;
        }

        evtSuccess.Succeed = true;
        evtSuccess.TrapName = "Junkyard Grinder";

        EventManager.Instance.QueueEvent(evtSuccess);
    }
}
