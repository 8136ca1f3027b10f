/*
 * Lets a fast vehicle knock a crane's rope. A collision with a Player or Vehicle layer body whose
 * VehicleController speed is above 40 gives the rope rigidbody a horizontal velocity change along
 * the car's forward direction.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class JYMagneticCraneController : ObjectPoolEntry
{
    private Rigidbody _rbRope = null;

    protected override void Awake()
    {
        base.Awake();

        // Without a Rope child that has a Rigidbody, collisions are still checked but nothing is
        // applied.
        Transform rope = transform.FindChild("Mesh/Rope");
        if(rope != null)
        {
            _rbRope = rope.GetComponent<Rigidbody>();
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if(collision.rigidbody == null)
        {
            return;
        }

        if(collision.rigidbody.gameObject == null)
        {
            return;
        }

        // check collied object are vehicle or player
        GameObject go = collision.rigidbody.gameObject;
        if(go == null || go.transform == null)
        {
            return;
        }

        if((go.layer == LayerMask.NameToLayer("Player") ||
            go.layer == LayerMask.NameToLayer("Vehicle")))
        {
            VehicleController vehicle = go.GetComponent<VehicleController>();
            if(vehicle != null && vehicle.Speed > 40.0f)
            {
                // 충돌 당시 자동차 진행 방향과 속력으로 크레인에 충격량 가한다.
                if(_rbRope != null)
                {
                    Vector3 v = go.transform.forward;

                    Vector3 forceCenter = _rbRope.worldCenterOfMass;
                    // Each horizontal axis of the car's forward vector is scaled by half its
                    // speed. At speed 60 heading along +X, the change is (30, 0, 0), applied three
                    // units below the rope's centre of mass.
                    Vector3 forceIntensity = new Vector3(v.x * vehicle.Speed * 0.5f, 0, v.z * vehicle.Speed * 0.5f);
                    Vector3 forceApplied = forceCenter + new Vector3(0, -3, 0); // 지렛대 원리처럼 로프 위치에서 중심축을 조금 변위시킨다.

                    _rbRope.AddForceAtPosition(forceIntensity, forceApplied, ForceMode.VelocityChange);
                }
            }
        }
    }

    /* Implement Base */

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);
        
    }
}
