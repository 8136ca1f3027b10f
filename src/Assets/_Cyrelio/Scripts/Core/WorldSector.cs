/*
 * Pooled world sector that finds its citizen groups, fences, tree groups and floor rigidbody under
 * fixed child paths. A missing child gives an empty array or null. Returning it to the pool moves
 * it back to the origin.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;

[RequireComponent(typeof(EventController))]
public class WorldSector : ObjectPoolEntry
{
    [HideInInspector]
    public Coord Coord;

    public IEnumerable<CitizenGroupController> CitizenGroupControllers
    {
        get { return GetControllers<CitizenGroupController>("Citizens"); }
    }

    public IEnumerable<FenceGroupController> FenceGroups
    {
        get { return GetControllers<FenceGroupController>("Props/Fence"); }
    }

    public IEnumerable<EnvironmentsController> TreeGroups
    {
        get { return GetControllers<EnvironmentsController>("Trees"); }
    }

    public Rigidbody GetFloorRigidbody()
    {
        Transform floors = _transform.FindChild("Floors");
        return (floors != null) ? floors.GetComponent<Rigidbody>() : null;
    }

    public override void OnReturnToObjectPool()
    {
        base.OnReturnToObjectPool();

        // 다음 섹터는 원점에서 조립된 뒤 제자리로 옮겨진다.
        _transform.position = Vector3.zero;
    }

    private T[] GetControllers<T>(string path)
    {
        Transform parent = _transform.FindChild(path);
        // GetComponentsInChildren without includeInactive returns only components on active
        // objects, including any on the path object itself.
        return (parent != null) ? parent.GetComponentsInChildren<T>() : new T[0];
    }
}
