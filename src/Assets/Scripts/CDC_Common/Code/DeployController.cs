/*
 * Queues spawn requests and creates them from the object pool in batches. Update runs a deployment
 * pass each time the check interval elapses. Each pass spawns every pending entry and empties the
 * queue. The interval is set when the sector is taken from the pool and updated from global
 * player-coordinate events while in use, with shorter intervals when the player is in this sector.
 * Returning to the pool clears the queue and drops the global listener.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeployController : MonoBehaviour
{
    public struct Entry
    {
        public string PrefabName;
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 LocalScale;
    }

    private Transform _transform;
    private EventController _ec;
    private WorldSector _ws;

    private List<Entry> _entries;

    private float _timeElapsed;
    /// <summary>
    /// This is 0 until the first EvntInternalOnUsed, so until then any frame with positive delta
    /// time runs a pass.
    /// </summary>
    private float _deployCheckInterval;
    
    private void Awake()
    {
        _transform = transform;
        _entries = new List<Entry>();

        _ec = GetComponentInParent<EventController>();
        _ws = GetComponentInParent<WorldSector>();
        if (_ec != null)
        {
            _ec.AddListener<EvntInternalOnUsed>(OnEvent);
            _ec.AddListener<EvntInternalOnReturnToObjectPool>(OnEvent);
        }
    }

    private void Update()
    {
        _timeElapsed += Time.deltaTime;
        if (_timeElapsed > _deployCheckInterval)
        {
            _timeElapsed = 0.0f;
            ProcessDeployment();
        }
    }

    public void RegisterEntry(Entry info)
    {
        _entries.Add(info);
    }
    
    private void ProcessDeployment()
    {
        // Goes backward so RemoveAt keeps the remaining indices valid. Entries spawn in reverse
        // order of registration, and one whose pool lookup fails is removed anyway.
        for (int i = _entries.Count - 1; i >= 0; --i)
        {
            Deploy(_entries[i]);
            _entries.RemoveAt(i);
        }
    }

    private void Deploy(Entry info)
    {
        GameObject obj = ObjectPoolManager.Instance.GetGameObject(info.PrefabName);
        if (obj == null)
            return;

        ObjectPoolEntry entry = obj.GetComponent<ObjectPoolEntry>();
        if (entry == null)
            return;
        
        // Entry positions are local to this controller and converted to world space. Rotation is
        // applied as a world rotation.
        obj.transform.position = _transform.TransformPoint(info.Position);
        obj.transform.rotation = info.Rotation;
        obj.transform.localScale = info.LocalScale;
        entry.OnUsed(_transform);
    }
    
    private void OnEvent(EvntInternalOnUsed e)
    {
        _timeElapsed = 0.0f;

        Common.Coord playerCoord = GameManager.Instance.GetPlayerCoord();
        // Uses 0.05 s if the player is in this sector when it is used and 0.2 s otherwise. Later
        // coordinate updates switch it to 0.1 s or 1.0 s.
        if (_ws != null && playerCoord.Equals(_ws.Coord))
            _deployCheckInterval = 0.05f;
        else
            _deployCheckInterval = 0.2f;

        EventManager.Instance.AddListener<EvntPlayerUpdateCoord>(OnEvent);
    }

    private void OnEvent(EvntInternalOnReturnToObjectPool e)
    {
        if (_entries != null)
            _entries.Clear();

        EventManager.Instance.RemoveListener<EvntPlayerUpdateCoord>(OnEvent);
    }

    // External Event
    private void OnEvent(EvntPlayerUpdateCoord e)
    {
        if (_ws == null)
            return;

        // State가 Update될 때마다 CheckInterval 갱신
        if (e.Coord.Equals(_ws.Coord))
            _deployCheckInterval = 0.1f;
        else
            _deployCheckInterval = 1.0f;
    }
}
