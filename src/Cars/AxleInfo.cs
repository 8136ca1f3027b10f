/*
 * Pairs one axle's left and right wheel colliders with their visual transforms.
 */
using System;
using UnityEngine;


/// <summary>
/// Serializable lets Unity show and save these fields in the Inspector.
/// </summary>
[Serializable]
public class AxleInfo
{
    public WheelCollider ColliderLeft;
    public WheelCollider ColliderRight;
    public Transform TransformLeft;
    public Transform TransformRight;
}
