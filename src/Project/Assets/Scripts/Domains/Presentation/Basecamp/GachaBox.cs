/*
 * A pooled capsule for the vehicle shop's draw machine. Picked and FailIndex must be set before
 * OnUsed, which plays the matching animation. A picked box waits OpenDelay seconds, queues the
 * box-open event and the result event carrying CoreManager's picked vehicle, and returns to the
 * pool. A failed box instead gets a lifespan of FailLifespan seconds.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 차량 상점의 뽑기 기계가 떨어뜨리는 상자. 뽑힌 상자는 내려앉은 뒤 열려서 뽑은 차량을 보이고, 실패한 상자는 잠시 뒤 사라진다.
/// </summary>
public class GachaBox : ObjectPoolEntry
{
    [HideInInspector]
    public bool Picked;
    [HideInInspector]
    public int FailIndex;

    public float OpenDelay = 1.0f;
    public float FailLifespan = 2.0f;

    private Animator _animator;

    protected override void Awake()
    {
        base.Awake();

        // The Animator sits on the child named Mesh; without it the box still opens or expires,
        // only without animation.
        Transform tr_mesh = transform.FindChild("Mesh");
        if (tr_mesh != null)
        {
            _animator = tr_mesh.GetComponent<Animator>();
        }
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // Cancels an open left pending from this object's earlier use in the pool.
        StopAllCoroutines();

        if (_animator != null)
        {
            _animator.SetInteger("Fail Index", FailIndex);
            _animator.SetTrigger(Picked ? "Picked" : "Fail");
        }

        if (Picked)
        {
            StartCoroutine(OpenProcess());
        }
        else
        {
            AssignLifespan(FailLifespan);
        }
    }

    private IEnumerator OpenProcess()
    {
        yield return new WaitForSeconds(OpenDelay);

        EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntLobbyVehicleShopBoxOpen>());

        EvntLobbyVehicleShopResult e = EventManager.Instance.GetEvent<EvntLobbyVehicleShopResult>();
        // Reads PickedVehicleData when the box opens, so FinalizeVehicleShop, which clears it,
        // must come after OpenDelay.
        e.PickedVehicleData = CoreManager.Instance.PickedVehicleData;
        EventManager.Instance.QueueEvent(e);

        ObjectPoolManager.Instance.ReturnGameObject(gameObject);
    }
}
