/*
 * Each time it is enabled, places the camera at Offset in the vehicle's local space, at least 18
 * units high, and points it at the vehicle.
 */
using UnityEngine;

public class InGamePhotoCamera : MonoBehaviour
{
    public Vector3 Offset = Vector3.zero;
    // Cache.
    private Transform _transform;

    void Awake()
    {
        _transform = transform;
    }

    void Update()
    {
    }

    void OnEnable()
    {
        UpdatePosition();
    }

    void UpdatePosition()
    {
        Transform trVehicle = GameManager.Instance.VehicleTransform;
        if (trVehicle == null)
            return;

        Vector3 pos = trVehicle.TransformPoint(Offset);
        // Example: an offset that lands at y 12 is raised to 18.
        pos.y = Mathf.Max(18.0f, pos.y);
        _transform.position = pos;
        _transform.LookAt(trVehicle);
    }
}
