/*
 * Pooled floor hazard that marks its area as an occupied attack location while in use and can
 * vanish on contact. OnUsed resets the modifier's elapsed time, registers the location under the
 * instance ID with the wider horizontal collider extent as its size, and assigns its lifespan;
 * OnReturnToObjectPool removes that registration. OnTriggerEnter reacts only to rigidbodies on the
 * Player or Vehicle layer: the player also triggers the optional sound, and both return this
 * object to the pool when the disappear type is Collision.
 */
using UnityEngine;
using System;

public class FloorEnvironments : ObjectPoolEntry
{
    public Common.ETargetType TargetType;
    public float LifeSpan = 0f;
    public Common.VehicleModInfo Modifier = new Common.VehicleModInfo();
    public string TriggerSound;

    private Collider _collider = null;

    protected override void Awake()
    {
        base.Awake();

        _collider = GetComponent<Collider>();
    }

    void OnTriggerEnter(Collider other)
    {
        // Colliders without a rigidbody, such as static geometry, are ignored.
        if (other.attachedRigidbody == null)
        {
            return;
        }

        GameObject other_go = other.attachedRigidbody.gameObject;
        if (other_go == null)
        {
            return;
        }

        if (other_go.layer == LayerMask.NameToLayer("Player"))
        {
            if (string.IsNullOrEmpty(TriggerSound) == false)
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget(TriggerSound, _transform.position);
            }
                
            if (Modifier.DisappearType.Equals(Common.VehicleModInfo.EDisappearType.Collision))
            {
                ObjectPoolManager.Instance.ReturnGameObject(this.gameObject);
            }
        }
        else if (other_go.layer == LayerMask.NameToLayer("Vehicle"))
        {
            if (Modifier.DisappearType.Equals(Common.VehicleModInfo.EDisappearType.Collision))
            {
                ObjectPoolManager.Instance.ReturnGameObject(this.gameObject);
            }
        }
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // If either component is missing, the location stays unregistered and no lifespan is
        // assigned for this use.
        if (_transform == null)
        {
            return;
        }

        if (_collider == null)
        {
            return;
        }

        Modifier.TimeElapsed = 0f;

        int id = gameObject.GetInstanceID();
        Vector3 position = _transform.position;
        // Uses the wider of the X and Z half-extents; a footprint 4 wide and 2 deep gives 2.
        float max_extent = Mathf.Max(_collider.bounds.extents.x, _collider.bounds.extents.z);

        GameManager.Instance.RequestOccupingAttackLocation(id, position, max_extent);

        AssignLifespan(LifeSpan);
    }

    public override void OnReturnToObjectPool()
    {
        base.OnReturnToObjectPool();


        GameManager.Instance.RemoveAttackLocation(gameObject.GetInstanceID());
    }
}
