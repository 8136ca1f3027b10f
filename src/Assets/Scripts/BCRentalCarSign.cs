/*
 * Spins the sign about the world up axis at a steady 60 degrees per second, independent of frame
 * rate.
 */
using UnityEngine;

public class BCRentalCarSign : MonoBehaviour 
{
    private Transform _transform;

    private void Awake()
    {
        _transform = transform;
    }

    private void Update()
    {
        if (_transform != null)
            _transform.Rotate(Vector3.up, Time.deltaTime * -60.0f, Space.World);
    }
}
