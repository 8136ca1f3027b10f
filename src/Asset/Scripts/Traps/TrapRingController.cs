/*
 * A spinning ring trap that rewards a player for passing through it. Entering a success zone
 * starts Passing. Leaving through a zone with a different index within one second turns it into
 * Success: the effects switch, a pass event is queued and a sound plays, and after 10 seconds it
 * returns to Normal. Timing out or hitting the ring's own collider during Passing sends it to a
 * 3-second Cooldown before Normal again.
 */
using UnityEngine;

/// <summary>
/// 성공 지대 조작 스크립트
/// </summary>
public class TrapRingController : TrapController 
{
    private enum Phase
    {
        Normal,
        Passing,
        Success,
        Cooldown,
    }

    public string RingName;

    private float _kRotationSpeed;

    private GameObject _normalEffect;
    private GameObject _successEffect;

    private Phase _phase;
    private int _startZoneIndex;
    /// <summary>
    /// Shared timer for Passing, Success and Cooldown; it is reset on every phase change.
    /// </summary>
    private float _timeElapsed;

    // ------------------------------------------------------------------------------------------ //

    protected override void Awake()
    {
        base.Awake();

        Transform tf = transform.FindChild("Effects/Normal");
        if (tf != null)
        {
            _normalEffect = tf.gameObject;
        }

        tf = transform.FindChild("Effects/Success");
        if (tf != null)
        {
            _successEffect = tf.gameObject;
        }
    }

    // ------------------------------------------------------------------------------------------ //

    private void Update()
    {
        if (_transform != null)
        {
            float angle = Time.deltaTime * _kRotationSpeed;
            // Spins about its own up axis by float_1 degrees per second in every phase.
            _transform.RotateAround(_transform.position, _transform.up, angle);
        }

        switch (_phase)
        {
            case Phase.Normal:
                {
                }
                break;

            case Phase.Passing:
                {
                    _timeElapsed += Time.deltaTime;

                    // A player who enters a zone but does not exit through another within one
                    // second fails into Cooldown.
                    if (_timeElapsed > 1.0f)
                    {
                        ResetVariables();
                        _phase = Phase.Cooldown;
                    }
                }
                break;

            case Phase.Success:
                {
                    _timeElapsed += Time.deltaTime;

                    if (_timeElapsed > 10.0f)
                    {
                        ResetVariables();
                        StartNormalPhase();
                    }
                }
                break;

            case Phase.Cooldown:
                {
                    _timeElapsed += Time.deltaTime;

                    if (_timeElapsed > 3.0f)
                    {
                        ResetVariables();
                        StartNormalPhase();
                    }
                }
                break;
        }
    }

    // ------------------------------------------------------------------------------------------ //

    private void OnCollisionEnter(Collision collision)
    {
        // Only a physical collision during Passing counts as hitting the ring; hits in other
        // phases are ignored.
        if (_phase != Phase.Passing) return;

        if (collision.rigidbody == null) return;
        if (collision.rigidbody.gameObject == null) return;

        GameObject target = collision.rigidbody.gameObject;
        if (target == null) return;

        if (target.layer == LayerMask.NameToLayer("Player"))
        {
            ResetVariables();
            _phase = Phase.Cooldown;
        }
    }

    // ------------------------------------------------------------------------------------------ //

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        _kRotationSpeed = _trapData.float_1;

        ResetVariables();
        StartNormalPhase();
    }

    // ------------------------------------------------------------------------------------------ //

    public void OnEnterSuccessZone(int zone_index)
    {
        // Only the first zone entered in Normal counts; later entries while Passing do not move
        // the start zone.
        if (_phase != Phase.Normal) return;
        if (zone_index < 0) return;

        _phase = Phase.Passing;
        _startZoneIndex = zone_index;
        _timeElapsed = 0.0f;
    }

    // ------------------------------------------------------------------------------------------ //

    public void OnExitSuccessZone(int zone_index)
    {
        if (_phase != Phase.Passing) return;
        if (zone_index < 0) return;
        if (_startZoneIndex < 0) return;

        // Example: entering zone 0 and exiting zone 1 succeeds; leaving zone 0 again changes
        // nothing, so Passing keeps running until its one-second timeout.
        if (zone_index != _startZoneIndex)
        {
            // The timer restarts here, so the 10-second Success window counts from this moment.
            ResetVariables();
            _phase = Phase.Success;
            
            if (_normalEffect != null)
            {
                _normalEffect.SetActive(false);
            }

            if (_successEffect != null)
            {
                _successEffect.SetActive(true);
            }

            SendSuccessEvent();

            if (_trapData != null)
            {
                // string_1 of the trap record names the sound, which is played once at this
                // transform through MasterAudio.
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(_trapData.string_1, _transform);
            }
        }
    }

    // ------------------------------------------------------------------------------------------ //

    private void ResetVariables()
    {
        // -1 marks no start zone, which OnExitSuccessZone rejects.
        _startZoneIndex = -1;
        _timeElapsed = 0.0f;
    }

    // ------------------------------------------------------------------------------------------ //

    private void StartNormalPhase()
    {
        // Normal shows the normal effect and hides the success one, the reverse of Success.
        _phase = Phase.Normal;

        if (_normalEffect != null)
        {
            _normalEffect.SetActive(true);
        }

        if (_successEffect != null)
        {
            _successEffect.SetActive(false);
        }
    }

    // ------------------------------------------------------------------------------------------ //

    private void SendSuccessEvent()
    {
        EvntPlayerPassTrap evt = EventManager.Instance.GetEvent<EvntPlayerPassTrap>();
        if (evt == null) return;
        evt.Succeed = true;
        // The ring is identified by its RingName field, not by DataKey.
        evt.TrapName = RingName;
        EventManager.Instance.QueueEvent(evt);
    }
}
