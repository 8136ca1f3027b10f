/*
 * Pooled controller that spawns a group of fence pieces from the pool once one of its test points
 * falls inside the activation area, and hands them back on demand. OnUsed resets state, picks a
 * polling interval from whether the player stands in this object's world sector, and subscribes to
 * player coordinate updates, which keep that interval current. Update polls the test points at
 * that interval and starts ActivateFence at the first hit; it places each deploy entry under this
 * transform and joins it to the sector floor. DeactivateFence returns the pieces, and
 * OnReturnToObjectPool clears the lists and unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class FenceGroupController : ObjectPoolEntry
{
    /// <summary>
    /// Local-space test point tagged by index; AddActivateInfo uses Index to reject duplicates.
    /// </summary>
    public struct ActivateInfo
    {
        public ActivateInfo(int index, Vector3 position)
        {
            Index = index;
            Position = position;
        }

        public int Index;
        public Vector3 Position;
    }

    /// <summary>
    /// Local position and rotation for one fence piece; ActivateFence converts Position with
    /// TransformPoint but assigns Rotation unchanged as the world rotation.
    /// </summary>
    public struct DeployInfo
    {
        public Vector3 Position;
        public Quaternion Rotation;
    }

    // 반드시 있어야함
    public GameObject Prefab;
    public Rigidbody Floor;
    public int HorizontalCount = 0;
    public int VerticalCount = 0;

    public bool East = true;
    public bool West = true;
    public bool South = true;
    public bool North = true;

    // 둘 다 0으로 하면 비활성화 시키지 못함..
    public float BreakForce = float.PositiveInfinity;
    public float BreakTorque = float.PositiveInfinity;

    //설정 불가능
    [HideInInspector]
    public string PrefabName;
    /// <summary>
    /// One entry per fence piece, walked in order by ActivateFence and emptied on pool return.
    /// </summary>
    [HideInInspector]
    public List<DeployInfo> DeployInformations = new List<DeployInfo>();
    /// <summary>
    /// Local-space points polled by Update until one lies inside the activation area.
    /// </summary>
    [HideInInspector]
    public List<ActivateInfo> ActivateTestPoints = new List<ActivateInfo>();

    #region attributes
    WorldSector _ws = null;
    List<GameObject> _fence = null;

    bool _activated = false;
    /// <summary>
    /// Seconds between activation checks: 0.1 while the player is in this sector, 1.0 otherwise,
    /// and zero until OnUsed runs.
    /// </summary>
    float _deployCheckInterval = 0f;
    float _updateTimer = 0f;
    #endregion

    #region property
    public ReadOnlyCollection<GameObject> Entries
    {
        get
        {
            // Null only before Awake; the view wraps the live list, so later adds and clears show
            // through it.
            return (_fence != null) ? _fence.AsReadOnly() : null;
        }
    }
    #endregion

    #region method
    protected override void Awake()
    {
        base.Awake();
        _fence = new List<GameObject>();
        _activated = false;
        _updateTimer = 0f;
    }

    void Update()
    {
        // 한 번 활성화되면 끝임
        if (_activated)
        {
            return;
        }

        if (ActivateTestPoints == null)
        {
            return;
        }

        // Throttles the scan; at a 1.0 s interval and 60 fps the points are checked about once
        // every 60 frames.
        _updateTimer += Time.deltaTime;
        if (_updateTimer < _deployCheckInterval)
        {
            return;
        }
        _updateTimer = 0f;

        for (int i = 0; i < ActivateTestPoints.Count; ++i)
        {
            // local 좌표 -> 월드 좌표 변환
            Vector3 world_position = _transform.TransformPoint(ActivateTestPoints[i].Position);

            if (GameLogicUtility.IsInsideActivationArea(world_position))
            {
                // ActivateFence sets _activated before its first yield, so following frames return
                // early and the fence spawns once per use.
                StartCoroutine(ActivateFence());
                return;
            }
        }
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        _activated = false;
        _updateTimer = 0f;

        // Looked up on each use because the parent passed to OnUsed can place this pooled object
        // in a different sector each time.
        _ws = GetComponentInParent<WorldSector>();        
        Common.Coord player_coord = GameManager.Instance.GetPlayerCoord();

        if (_ws != null && player_coord.Equals(_ws.Coord))
        {
            _deployCheckInterval = 0.1f;
        }
        else
        {
            _deployCheckInterval = 1.0f;
        }

        // Paired with the RemoveListener in OnReturnToObjectPool so the handler does not stay
        // registered after this use ends.
        EventManager.Instance.AddListener<EvntPlayerUpdateCoord>(OnEvent);
    }
    
    public override void OnReturnToObjectPool()
    {
        base.OnReturnToObjectPool();

        // Cleared here, so the list must be filled again before the next activation places
        // anything.
        DeployInformations.Clear();
        if (_fence != null)
        {
            // Emptying the list does not send the pieces back to the pool; DeactivateFence does
            // that.
            _fence.Clear();
        }

        EventManager.Instance.RemoveListener<EvntPlayerUpdateCoord>(OnEvent);
    }

    IEnumerator ActivateFence()
    {
        _activated = true;

        for (int i = 0; i != DeployInformations.Count; ++i)
        {
            DeployInfo info = DeployInformations[i];

            GameObject go = ObjectPoolManager.Instance.GetGameObject(PrefabName);
            if (go == null)
            {
                // A missing pooled object skips just that piece; the rest still deploy.
                continue;
            }

            ObjectPoolEntry ope = go.GetComponent<ObjectPoolEntry>();
            if (ope == null)
            {
                // An object without ObjectPoolEntry cannot take part in pooling, so it is
                // destroyed instead of used.
                DestroyObject(go);
                continue;
            }

            // Position and parent are set before OnUsed, so the piece starts in place under this
            // group.
            go.transform.position = _transform.TransformPoint(info.Position);
            go.transform.rotation = info.Rotation;
            go.transform.SetParent(_transform);

            FixedJoint joint = go.GetComponent<FixedJoint>();
            if (joint != null)
            {
                if (_ws != null)
                {
                    // Without a sector the joint keeps whatever connected body it already had;
                    // only the break limits are applied.
                    joint.connectedBody = _ws.GetFloorRigidbody();
                }

                joint.breakForce = BreakForce;
                joint.breakTorque = BreakTorque;
            }

            ope.OnUsed(_transform);

            if (_fence != null)
            {
                _fence.Add(go);
            }

            // Yields after indices 0, 5, 10 and so on, spreading the spawn over frames; 12 pieces
            // give three yields.
            if (i % 5 == 0)
            {
                yield return null;
            }
        }
    }

    public IEnumerator DeactivateFence()
    {
        if (_fence == null)
        {
            yield break;
        }

        int i = 0;
        for (; i < _fence.Count; ++i)
        {
            ObjectPoolManager.Instance.ReturnGameObject(_fence[i]);

            // Yields after indices 0, 10, 20 and so on; 25 pieces take three yields before the
            // list is cleared.
            if (i % 10 == 0)
            {
                yield return null;
            }
        }
        // Cleared only after the loop, so Entries still lists pieces already returned while the
        // coroutine runs.
        _fence.Clear();
    }

    /// <summary>
    /// A second call with an index already present is ignored and the first position kept.
    /// </summary>
    void AddActivateInfo(int point_index, Vector3 position)
    {
        if (ActivateTestPoints == null)
        {
            return;
        }

        // 중복 제거
        for (int i = 0; i < ActivateTestPoints.Count; ++i)
        {
            if (ActivateTestPoints[i].Index == point_index)
            {
                return;
            }
        }

        ActivateTestPoints.Add(new ActivateInfo(point_index, position));
    }

    /// <summary>
    /// Repeats the interval choice from OnUsed so polling speeds up and slows down as the player
    /// moves between sectors.
    /// </summary>
    void OnEvent(EvntPlayerUpdateCoord e)
    {
        if (_ws == null)
        {
            return;
        }

        if (e.Coord.Equals(_ws.Coord))
        {
            _deployCheckInterval = 0.1f;
        }
        else
        {
            _deployCheckInterval = 1.0f;
        }
    }
    #endregion
}
