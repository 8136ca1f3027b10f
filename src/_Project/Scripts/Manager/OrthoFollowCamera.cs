/*
 * Keeps the camera at a fixed world offset from a target. StartCamera places and aims it once.
 * LateUpdate then moves it with the target every frame without turning it, until StopCamera clears
 * the target.
 */
using UnityEngine;

/// <summary>
/// 게임 중 플레이어 차량을 일정한 거리에서 따라가는 카메라.
/// </summary>
public class OrthoFollowCamera : MonoBehaviour
{
    public Vector3 Offset = new Vector3(0.0f, 60.0f, -45.0f);

    private Transform _target;

    public void StartCamera(Transform target)
    {
        _target = target;
        if (_target != null)
        {
            transform.position = _target.position + Offset;
            transform.LookAt(_target);
        }
    }

    public void StopCamera()
    {
        _target = null;
    }

    void LateUpdate()
    {
        if (_target == null)
        {
            return;
        }

        transform.position = _target.position + Offset;
    }
}
