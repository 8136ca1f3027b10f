/*
 * A traffic-signal bollard trap that cycles Green, Yellow and Red using the three durations from
 * its record. Update adds frame time and calls ShiftPhase whenever the current phase's duration is
 * exceeded. ShiftPhase turns off all signals and lights the next one with its particles. It fires
 * Activate on entering Red and Deactivate on entering Green. OnUsed restarts the cycle in Green,
 * and OnReturnToObjectPool stops the particles and resets the bollards.
 */
using UnityEngine;

/// <summary>
/// 시간에 따라 신호를 바꾸며 볼라드 트랩을 작동시키는 스크립트
/// </summary>
public class TrapRisingBollard : TrapController 
{
    private enum PhaseType
    {
          Green
        , Yellow
        , Red
    }

    private float _kGreenDuration;
    private float _kYellowDuration;
    private float _kRedDuration;
    private Transform _bollards;
    private Animator _animator;
    private ParticleSystem _psGreen;
    private ParticleSystem _psYellow;
    private ParticleSystem _psRed;
    private GameObject _green;
    private GameObject _yellow;
    private GameObject _red;

    /// <summary>
    /// Current signal, paired with _duration, the length of that phase.
    /// </summary>
    private PhaseType _phase;
    private float _timeElapsed;
    private float _duration;

    // ------------------------------------------------------------------------------------------ //

    protected override void Awake()
    {
        base.Awake();

        // The body, the bollard bar and each signal are optional; a missing child leaves its field
        // null, and every use checks for that.
        Transform tf = _transform.FindChild("Mesh/Body");
        if (tf != null)
        {
            _animator = tf.GetComponent<Animator>();
        }

        _bollards = _transform.FindChild("Mesh/Body/Aspalt_TrapBar");

        tf = _transform.FindChild("Mesh/Signal/Green");
        if (tf != null)
        {
            _green = tf.gameObject;
            _psGreen = tf.GetComponent<ParticleSystem>();
        }

        tf = _transform.FindChild("Mesh/Signal/Yellow");
        if (tf != null)
        {
            _yellow = tf.gameObject;
            _psYellow = tf.GetComponent<ParticleSystem>();
        }

        tf = _transform.FindChild("Mesh/Signal/Red");
        if (tf != null)
        {
            _red = tf.gameObject;
            _psRed = tf.GetComponent<ParticleSystem>();
        }
    }

    // ------------------------------------------------------------------------------------------ //

    void Update()
    {
        _timeElapsed += Time.deltaTime;

        // The overshoot past the duration is dropped when the timer resets, so each phase can run
        // up to one frame longer than its setting.
        if (_timeElapsed > _duration)
        {
            _timeElapsed = 0.0f;
            ShiftPhase();
        }
    }

    // ------------------------------------------------------------------------------------------ //

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        _kGreenDuration = _trapData.float_1;
        _kYellowDuration = _trapData.float_2;
        _kRedDuration = _trapData.float_3;

        _phase = PhaseType.Green;
        // The timer starts at a random point inside Green, so instances placed together change
        // signal at different times. Example: a 4-second Green with a random start of 3 reaches
        // Yellow after about one second.
        _timeElapsed = Random.Range(0.0f, _kGreenDuration);
        _duration = _kGreenDuration;

        // All signals go off first, so only Green is lit when a reused trap comes back.
        ClearSignals();

        if (_animator != null)
        {
            // Restarts the Idle state on layer 0 from its beginning and puts the bar back at its
            // local origin, undoing a previous Red.
            _animator.Play("Idle", 0, 0.0f);
        }

        if (_bollards != null)
        {
            _bollards.localPosition = Vector3.zero;
        }

        if (_green != null)
        {
            _green.SetActive(true);
        }

        if (_psGreen != null)
        {
            _psGreen.Play();
        }
    }

    // ------------------------------------------------------------------------------------------ //

    public override void OnReturnToObjectPool()
    {
        base.OnReturnToObjectPool();

        if (_bollards != null)
        {
            _bollards.localPosition = Vector3.zero;
        }

        if (_psGreen != null)
        {
            _psGreen.Stop();
            // Clear(true) also clears child particle systems, so no leftover particles show when
            // the pooled object is reused.
            _psGreen.Clear(true);
        }

        if (_psYellow != null)
        {
            _psYellow.Stop();
            _psYellow.Clear(true);
        }

        if (_psRed != null)
        {
            _psRed.Stop();
            _psRed.Clear(true);
        }

        ClearSignals();
    }

    // ------------------------------------------------------------------------------------------ //
    
    private void ShiftPhase()
    {
        // Every shift starts from all signals off and lights exactly one.
        ClearSignals();

        switch (_phase)
        {
            case PhaseType.Green:
                {
                    _phase = PhaseType.Yellow;
                    _duration = _kYellowDuration;

                    if (_yellow != null)
                    {
                        _yellow.SetActive(true);
                    }

                    if (_psYellow != null)
                    {
                        _psYellow.Play();
                    }
                }
                break;

            case PhaseType.Yellow:
                {
                    _phase = PhaseType.Red;
                    _duration = _kRedDuration;

                    if (_red != null)
                    {
                        _red.SetActive(true);
                    }

                    if (_psRed != null)
                    {
                        _psRed.Play();
                    }

                    if (_animator != null)
                    {
                        // Entering Red fires the Activate trigger and entering Green fires
                        // Deactivate; Yellow leaves the animator alone.
                        _animator.SetTrigger("Activate");
                    }
                }
                break;

            case PhaseType.Red:
                {
                    _phase = PhaseType.Green;
                    _duration = _kGreenDuration;

                    if (_green != null)
                    {
                        _green.SetActive(true);
                    }

                    if (_psGreen != null)
                    {
                        _psGreen.Play();
                    }

                    if (_animator != null)
                    {
                        _animator.SetTrigger("Deactivate");
                    }
                }
                break;

            default:
                break;
        }
    }

    // ------------------------------------------------------------------------------------------ //
    
    private void ClearSignals()
    {
        if (_green != null)
        {
            _green.SetActive(false);
        }

        if (_yellow != null)
        {
            _yellow.SetActive(false);
        }

        if (_red != null)
        {
            _red.SetActive(false);
        }
    }
}
