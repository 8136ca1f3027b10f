/*
 * Citizen car that drives straight ahead with maximum torque until it reaches max_speed and brakes
 * above it, without steering, sensors or waypoints, because neither base Update nor base
 * FixedUpdate is called. It moves only when Movable is already set at the time the reuse event
 * arrives. Any collision stops it until the next reuse.
 */
using UnityEngine;

/// <summary>
/// It is used for citizen, they moves with constant torque until they hit something.
/// </summary>
public class CitizenVehicleController : AIVehicleController
{
    public bool Movable;

    /// <summary>
    /// Set only by the reuse event while Movable is true, and cleared on collision.
    /// </summary>
    bool _activated;

    protected override void Update()
    {
        if (!Movable)
        {
            return;
        }

        if (!_activated)
        {
            return;
        }

        UpdateWheelTransform();
    }

    protected override void FixedUpdate()
    {
        if (_vehicleData == null)
        {
            return;
        }

        if (!_activated || !Movable)
        {
            _rearWheel.ColliderLeft.motorTorque = 0;
            _rearWheel.ColliderRight.motorTorque = 0;

            _rearWheel.ColliderLeft.brakeTorque = BrakeTorque;
            _rearWheel.ColliderRight.brakeTorque = BrakeTorque;
        }
        else
        {
            // Converts m/s to km/h and rounds it before comparing with max_speed.
            _speed = Mathf.Round(_rigidbody.velocity.magnitude * 3.6f);

            if (_speed < _vehicleData.max_speed)
            {
                _rearWheel.ColliderLeft.motorTorque = _vehicleData.max_torque;
                _rearWheel.ColliderRight.motorTorque = _vehicleData.max_torque;

                _rearWheel.ColliderLeft.brakeTorque = 0;
                _rearWheel.ColliderRight.brakeTorque = 0;
            }
            else
            {
                _rearWheel.ColliderLeft.motorTorque = 0;
                _rearWheel.ColliderRight.motorTorque = 0;

                _rearWheel.ColliderLeft.brakeTorque = BrakeTorque;
                _rearWheel.ColliderRight.brakeTorque = BrakeTorque;
            }

            // The front wheels are held straight, so the car keeps its heading.
            _frontWheel.ColliderLeft.steerAngle = 0;
            _frontWheel.ColliderRight.steerAngle = 0;

            float ffs = _vehicleData.forward_friction_stiffness;
            float sfs = _vehicleData.sideways_friction_stiffness;

            AssignRearSlip(ffs, sfs);
        }
    }

    /// <summary>
    /// Any collision clears both flags and zeroes velocity, so the car stays braked until it is
    /// reused with Movable set.
    /// </summary>
    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);

        Movable = false;
        _activated = false;
        _torque = 0;

        if (_rigidbody != null)
        {
            _rigidbody.velocity = Vector3.zero;
        }
    }

    protected override void OnDrawGizmos()
    {
    }

    /// <summary>
    /// After the base revive, the car is activated only if Movable was set beforehand, and its
    /// velocities are zeroed so a pooled instance starts at rest.
    /// </summary>
    protected override void OnEvent(EvntInternalOnUsed e)
    {
        base.OnEvent(e);

        if (Movable)
        {
            _activated = true;
            _torque = _vehicleData.max_torque;
        }

        if (_rigidbody != null)
        {
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.angularVelocity = Vector3.zero;
        }
    }
}
