/*
 * Pooled placeholder for a parked vehicle. OnUsed moves it to the position and rotation in its
 * Model. Once it is inside the activation area, Update instantiates the vehicle prefab named by
 * the Model at its pose and under the same parent, at most once per use.
 */
using UnityEngine;
using Common.ObjectModel;

public class VehicleDeployController : ObjectPoolEntry
{
    [HideInInspector]
    public VehicleModel Model;

    private bool _deployed;

    void Update()
    {
        if (_deployed || Model == null)
        {
            return;
        }

        if (GameLogicUtility.IsInsideActivationArea(_transform.position))
        {
            Deploy();
        }
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        _deployed = false;
        if (Model != null)
        {
            _transform.localPosition = Model.Position;
            _transform.localRotation = Model.Rotation;
        }
    }

    public override void OnReturnToObjectPool()
    {
        base.OnReturnToObjectPool();
        Model = null;
    }

    void Deploy()
    {
        // Set before loading so that a missing prefab or component is not retried every frame.
        _deployed = true;

        // 시민 차량은 풀에 없으므로 프리팹에서 만들고, 섹터가 지워질 때 함께 파괴된다.
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Vehicles/" + Model.PrefabName);
        if (prefab == null)
        {
            return;
        }

        GameObject go = Instantiate(prefab) as GameObject;
        ObjectPoolEntry entry = go.GetComponent<ObjectPoolEntry>();
        if (entry == null)
        {
            Destroy(go);
            return;
        }

        Transform parent = _transform.parent;
        go.transform.SetParent(parent);
        go.transform.position = _transform.position;
        go.transform.rotation = _transform.rotation;
        // Scale comes from the Model, not from the placeholder.
        go.transform.localScale = Model.Scale;
        entry.OnUsed(parent);
    }
}
