/*
 * Alternates the flag between an idle phase and an action phase, each lasting a random time drawn
 * from its inspector range, and mirrors the phase into the Animator's "Action" bool. Start begins
 * in idle. Update adds frame time and, once that exceeds the current duration, switches phase,
 * draws a new duration and resets the timer.
 */
using UnityEngine;

public class BCFlagController : MonoBehaviour
{
    private Animator _animator;

    public float MinIdleDuration = 1.0f;
    public float MaxIdleDuration = 5.0f;
    public float MinActionDuration = 3.0f;
    public float MaxActionDuration = 10.0f;

    private enum PhaseType
    {
        Idle,
        Action
    }

    private PhaseType _phase;
    private float _duration;
    private float _timeElapsed;

    private void Awake()
    {
        // The Animator may be missing; Update still runs the phase timer and only skips the
        // SetBool calls.
        _animator = GetComponent<Animator>();
    }

    private void Start()
    {
        _phase = PhaseType.Idle;
        _duration = CalculateIdleDuration();
        _timeElapsed = 0.0f;
    }

    private void Update()
    {
        _timeElapsed += Time.deltaTime;
        switch (_phase)
        {
            case PhaseType.Idle:
                // The check is strictly greater, so a phase lasts at least its drawn duration plus
                // part of one frame.
                if (_timeElapsed > _duration)
                {
                    _phase = PhaseType.Action;
                    _duration = CalculateActionDuration();
                    _timeElapsed = 0.0f;

                    if (_animator != null)
                        _animator.SetBool("Action", true);
                }
                break;

            case PhaseType.Action:
                if (_timeElapsed > _duration)
                {
                    _phase = PhaseType.Idle;
                    _duration = CalculateIdleDuration();
                    _timeElapsed = 0.0f;

                    if (_animator != null)
                        _animator.SetBool("Action", false);
                }
                break;
        }
    }

    /// <summary>
    /// '아무것도 하지 않는 시간'을 구합니다.
    /// </summary>
    private float CalculateIdleDuration()
    {
        // The float overload of Random.Range can return either bound, e.g. any value from 1 to 5
        // seconds with the defaults.
        return Random.Range(MinIdleDuration, MaxIdleDuration);
    }

    /// <summary>
    /// Action Mode일 때의 Delay를 구합니다.
    /// </summary>
    private float CalculateActionDuration()
    {
        return Random.Range(MinActionDuration, MaxActionDuration);
    }
}
