/*
 * Pooled marker for a citizen area that spawns its citizens lazily. Once its position is inside
 * the activation area, Update starts a coroutine that places citizens from the deploy list, then
 * fills any remaining capacity at random spots in a circle or rectangle. Spawning and the public
 * deactivation coroutine both spread pool work over several frames. OnUsed re-arms activation for
 * the next use, and returning to the pool clears both the deploy list and the citizen list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common.ObjectModel;

public class CitizenGroupController : ObjectPoolEntry
{
    /// <summary>
    /// A placement in the group's local space, plus a world-space yaw and the walking settings
    /// passed on to the citizen.
    /// </summary>
    public struct DeployInfo
    {
        public Vector3 Position;
        public float Yaw;
        public bool CanWalk;
        public float WalkRadius;
    }

    [HideInInspector]
    public string CitizenType;
    [HideInInspector]
    public CitizenAreaType Type;
    [HideInInspector]
    public float Radius;
    [HideInInspector]
    public float XSize;
    [HideInInspector]
    public float ZSize;
    [HideInInspector]
    public int Capacity;
    [HideInInspector]
    public List<DeployInfo> DeployInformations = new List<DeployInfo>();

    private List<GameObject> _citizens;
    /// <summary>
    /// Set at the start of the coroutine so Update does not start a second one on the next frame.
    /// Only OnUsed clears it.
    /// </summary>
    private bool _activated;

    public List<GameObject> Citizens
    {
        get { return _citizens; }
    }

    protected override void Awake()
    {
        base.Awake();
        _citizens = new List<GameObject>();
    }

    void Update()
    {
        if (_activated)
        {
            return;
        }

        if (GameLogicUtility.IsInsideActivationArea(_transform.position))
        {
            StartCoroutine(CitizenActivationProcess());
        }
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);
        _activated = false;
    }

    public override void OnReturnToObjectPool()
    {
        base.OnReturnToObjectPool();

        DeployInformations.Clear();
        _citizens.Clear();
    }

    IEnumerator CitizenActivationProcess()
    {
        _activated = true;

        // 배치 정보의 시민을 먼저 세우고, 남은 정원은 영역 안 임의의 위치에 세운다.
        int count = Mathf.Max(DeployInformations.Count, Capacity);
        // For example, 3 listed positions and capacity 8 give 3 listed plus 5 random citizens. A
        // capacity below the list length adds no random ones.
        for (int i = 0; i < count; ++i)
        {
            if (i < DeployInformations.Count)
            {
                Deploy(DeployInformations[i]);
            }
            else
            {
                // Random citizens keep the struct defaults, so they cannot walk and have a walk
                // radius of zero.
                DeployInfo info = new DeployInfo();
                info.Position = RandomPositionInArea();
                info.Yaw = Random.Range(0f, 360f);
                Deploy(info);
            }

            // Yields after items 0, 5, 10 and so on, so the first frame places one citizen and
            // later frames five each.
            if (i % 5 == 0)
            {
                yield return null;
            }
        }
    }

    public IEnumerator CitizenDeactivationProcess()
    {
        for (int i = 0; i < _citizens.Count; ++i)
        {
            ObjectPoolManager.Instance.ReturnGameObject(_citizens[i]);

            // Yields after items 0, 10, 20 and so on. The list is cleared only after the last
            // batch.
            if (i % 10 == 0)
            {
                yield return null;
            }
        }
        _citizens.Clear();
    }

    void Deploy(DeployInfo info)
    {
        GameObject go = ObjectPoolManager.Instance.GetGameObject(CitizenType);
        if (go == null)
        {
            return;
        }

        PeacefulCitizen citizen = go.GetComponent<PeacefulCitizen>();
        if (citizen == null)
        {
            ObjectPoolManager.Instance.ReturnGameObject(go);
            return;
        }

        go.transform.SetParent(_transform);
        // The local deploy position is converted to world space through the group transform, but
        // the yaw is applied as a world rotation, not relative to the group.
        go.transform.position = _transform.TransformPoint(info.Position);
        go.transform.rotation = Quaternion.Euler(0f, info.Yaw, 0f);

        // Each placed citizen gets a fresh ID from WorldManager, even when the pooled object is
        // reused.
        citizen.Identifier = WorldManager.Instance.IssueCitizenID();
        citizen.CanWalk = info.CanWalk;
        citizen.WalkRadius = info.WalkRadius;
        citizen.OnUsed(_transform);

        _citizens.Add(go);
    }

    Vector3 RandomPositionInArea()
    {
        if (Type == CitizenAreaType.Circle)
        {
            Vector2 point = Random.insideUnitCircle * Radius;
            return new Vector3(point.x, 0f, point.y);
        }

        // Range(-X, X) halved gives -X/2..X/2, so XSize and ZSize are full widths. For XSize 10, x
        // falls within ±5.
        return new Vector3(Random.Range(-XSize, XSize) * 0.5f, 0f, Random.Range(-ZSize, ZSize) * 0.5f);
    }
}
