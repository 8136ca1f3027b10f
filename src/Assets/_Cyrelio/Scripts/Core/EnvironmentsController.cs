/*
 * Pooled marker for a group of environment props. Once its position is inside the activation area,
 * a coroutine fetches one pooled prefab per deploy position and places it in local space with a
 * shared rotation. It can also pin each prop to the sector floor with a breakable fixed joint. The
 * owning WorldSector is looked up in OnUsed, and DeactivateEnvironments returns every entry to the
 * pool over several frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class EnvironmentsController : ObjectPoolEntry
{
    [HideInInspector]
    public string PrefabName;
    [HideInInspector]
    public Quaternion Rotation = Quaternion.identity;
    [HideInInspector]
    public int Rows;
    [HideInInspector]
    public int CountPerRow;
    [HideInInspector]
    public float HorizontalSpace;
    [HideInInspector]
    public float VerticalSpace;
    [HideInInspector]
    public bool AttachFloor;
    /// <summary>
    /// Defaults to infinity, so unless set, the floor joint never breaks.
    /// </summary>
    [HideInInspector]
    public float BreakForce = float.PositiveInfinity;
    [HideInInspector]
    public float BreakTorque = float.PositiveInfinity;
    [HideInInspector]
    public List<Vector3> DeployInformations = new List<Vector3>();

    private WorldSector _ws;
    private List<GameObject> _entries;
    private bool _activated;

    public ReadOnlyCollection<GameObject> Entries
    {
        // Read-only view of the placed entries, or null before Awake has created the list.
        get { return (_entries != null) ? _entries.AsReadOnly() : null; }
    }

    protected override void Awake()
    {
        base.Awake();
        _entries = new List<GameObject>();
    }

    void Update()
    {
        if (_activated)
        {
            return;
        }

        if (GameLogicUtility.IsInsideActivationArea(_transform.position))
        {
            StartCoroutine(ActivateEnvironments());
        }
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        _activated = false;
        // The sector is found when the group is placed, so floor attachment needs the group to be
        // under a WorldSector at that point.
        _ws = GetComponentInParent<WorldSector>();
    }

    public override void OnReturnToObjectPool()
    {
        base.OnReturnToObjectPool();

        DeployInformations.Clear();
        _entries.Clear();
    }

    IEnumerator ActivateEnvironments()
    {
        _activated = true;

        for (int i = 0; i < DeployInformations.Count; ++i)
        {
            GameObject go = ObjectPoolManager.Instance.GetGameObject(PrefabName);
            if (go == null)
            {
                continue;
            }

            ObjectPoolEntry ope = go.GetComponent<ObjectPoolEntry>();
            if (ope == null)
            {
                // An object without ObjectPoolEntry is destroyed rather than returned to the pool.
                Destroy(go);
                continue;
            }

            go.transform.SetParent(_transform);
            go.transform.position = _transform.TransformPoint(DeployInformations[i]);
            go.transform.rotation = Rotation;

            FixedJoint joint = go.GetComponent<FixedJoint>();
            // Attachment needs the flag, a FixedJoint on the prefab and a known sector. Otherwise
            // the prop stands free.
            if (AttachFloor && joint != null && _ws != null)
            {
                joint.connectedBody = _ws.GetFloorRigidbody();
                joint.breakForce = BreakForce;
                joint.breakTorque = BreakTorque;
            }

            ope.OnUsed(_transform);
            _entries.Add(go);

            // Skipped positions take the continue path and never yield. Placed props yield after
            // index 0, 5, 10 and so on.
            if (i % 5 == 0)
            {
                yield return null;
            }
        }
    }

    public IEnumerator DeactivateEnvironments()
    {
        for (int i = 0; i < _entries.Count; ++i)
        {
            ObjectPoolManager.Instance.ReturnGameObject(_entries[i]);

            if (i % 10 == 0)
            {
                yield return null;
            }
        }
        _entries.Clear();
    }
}
