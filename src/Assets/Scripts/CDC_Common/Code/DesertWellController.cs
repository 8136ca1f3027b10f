/*
 * Each time the well is taken from the pool, it zeroes the rope's motion and puts the rope back at
 * its start pose. It then takes a bucket from the pool and hangs it from the rope with a hinge
 * joint at the "Joint Position" child.
 */
using UnityEngine;

public class DesertWellController : ObjectPoolEntry
{
    private Rigidbody _rbRope;

    private Transform _trRope;
    private Transform _trJointPosition;

	private readonly Vector3 _kInitialRopeLocalPosition = new Vector3(0.0f, 11.5f, 0.0f);
    
    protected override void Awake()
    {
		base.Awake();
		
        _trRope = transform.FindChild("Mesh/Rope");
        if (_trRope != null)
            _rbRope = _trRope.GetComponent<Rigidbody>();
        
        _trJointPosition = transform.FindChild("Joint Position");
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        ResetRope();
        CreateBucket();
    }
    
    private void ResetRope()
    {
        if (_rbRope != null)
        {
            _rbRope.velocity = Vector3.zero;
            _rbRope.angularVelocity = Vector3.zero;
        }
        
        if (_trRope != null)
        {
            _trRope.localPosition = _kInitialRopeLocalPosition;
            _trRope.rotation = Quaternion.identity;
        }
    }

    private void CreateBucket()
    {
        if (_transform == null)
            return;

        GameObject bucket = ObjectPoolManager.Instance.GetGameObject("D_Well_Bucket_01");
        if (bucket == null)
            return;

        Rigidbody rb = bucket.GetComponent<Rigidbody>();
        ObjectPoolEntry poolEntry = bucket.GetComponent<ObjectPoolEntry>();        
        if (rb == null || poolEntry == null)
        {
            // A bucket missing a Rigidbody or ObjectPoolEntry is destroyed rather than attached.
            Destroy(bucket);
            return;
        }

        HingeJoint joint = bucket.GetComponent<HingeJoint>();
        // Reuses a hinge left on the pooled bucket from an earlier use, otherwise adds one.
        if (joint == null)
            joint = bucket.AddComponent<HingeJoint>();

        bucket.transform.position = _trJointPosition.position;

        rb.angularVelocity = Vector3.zero;
        rb.velocity = Vector3.zero;

        joint.connectedBody = _rbRope;
        joint.anchor = new Vector3(0.0f, 1.56f, 0.0f);
        joint.autoConfigureConnectedAnchor = true;
        joint.axis = Vector3.one;
        // Under Unity's joint rules the hinge breaks once the force on it exceeds 2000, leaving
        // the bucket loose.
        joint.breakForce = 2000.0f;

        // The bucket is parented to the well's parent, not to the well, so it sits as a sibling
        // object.
        poolEntry.OnUsed(_transform.parent);
    }
}
