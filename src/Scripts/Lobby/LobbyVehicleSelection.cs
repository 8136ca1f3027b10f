/*
 * Turns a brand-filtered list of vehicle keys into pooled entries for the ScrollSelection base
 * class. A brand event refills the key cache from CoreManager, chooses the key to preselect and
 * restarts the base LoadEntriesProcess coroutine. LoadEntries builds one entry per key and records
 * the preselected index. Each SelectEntry queues an EvntLobbySelectVehicle with that entry's data,
 * which LobbyVehicleInformation shows.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using GameDataEditor;

public class LobbyVehicleSelection : ScrollSelection
{
    /// <summary>
    /// Keys for the current brand; GetVehiclesOfBrand refills this list by ref.
    /// </summary>
    List<string> _vehiclesKeyCache;
    /// <summary>
    /// LoadEntries calls Equals on this key, so a brand event must set it before entries load.
    /// </summary>
    string _initialVehicleKey;

    protected override void Awake()
    {
        base.Awake();

        _vehiclesKeyCache = new List<string>(64);
    }

    void Start()
    {
        EventManager.Instance.AddListener<EvntInputSelectVehicle>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbySelectBrand>(OnEvent);   
    }

    protected override void LoadEntries()
    {
        if (_entries == null)
        {
            return;
        }

        if (_vehiclesKeyCache == null)
        {
            return;
        }
        
        // Entry positions match cache positions. With duplicate keys the last match wins; with no
        // match _initialEntryIndex keeps its old value. A null entry is still added, and
        // GetEntryIndex skips it.
        for (int i = 0; i < _vehiclesKeyCache.Count; ++i)
        {
            var vehicle_key = _vehiclesKeyCache[i];
            if (_initialVehicleKey.Equals(vehicle_key))
            {
                _initialEntryIndex = i;
            }

            _entries.Add(CreateVehicleEntry(i));
        }
    }

    /// <summary>
    /// The base class picks the entry first, so GetCurrentEntry returns the new selection.
    /// </summary>
    protected override void SelectEntry(int index)
    {
        base.SelectEntry(index);

        var entry = GetCurrentEntry();
        if (entry != null)
        {
            var script = entry.GetComponent<VehicleSelectionEntry>();
            if (script != null)
            {
                SendVehicleSelectionEvent(script.VehicleData);
            }
        }
    }

    /// <summary>
    /// Returns null for an index outside the cache or when the pool yields nothing.
    /// </summary>
    GameObject CreateVehicleEntry(int index)
    {
        if (_vehiclesKeyCache == null)
        {
            return null;
        }

        if (index < 0)
        {
            return null;
        }

        if (_vehiclesKeyCache.Count <= index)
        {
            return null;
        }

        var entry = ObjectPoolManager.Instance.GetGameObject("Vehicle_Selection_Entry");
        if (entry == null)
        {
            return null;
        }

        var rttr = entry.GetComponent<RectTransform>();        
        var script = entry.GetComponent<VehicleSelectionEntry>();
        if (script != null)
        {
            script.Index = index;
            script.VehicleDataKey = _vehiclesKeyCache[index];
            script.OnUsed(_rttrContents);
        }

        if (rttr != null)
        {
            rttr.localScale = Vector3.one;
            // Placed at the base layout position for this index, with 0 as the second argument.
            rttr.anchoredPosition = CalculateEntryPosition(index, 0);
        }

        return entry;
    }

    /// <summary>
    /// Linear search by key over the built entries; -1 when nothing matches.
    /// </summary>
    int GetEntryIndex(string vehicle_key)
    {
        if (_entries == null)
        {
            return -1;
        }

        for (int i = 0; i < _entries.Count; ++i)
        {
            var entry = _entries[i];
            if (entry == null)
            {
                continue;
            }

            var script = entry.GetComponent<VehicleSelectionEntry>();
            if (script == null)
            {
                continue;
            }

            if (script.VehicleDataKey.Equals(vehicle_key))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// First owned key in list order, else the first key, or "none" when the cache is null or
    /// empty.
    /// </summary>
    string SearchInitialVehicleKey()
    {
        string key = "none";

        if (_vehiclesKeyCache == null)
        {
            return key;
        }

        if (_vehiclesKeyCache.Count <= 0)
        {
            return key;
        }

        for (int i = 0; i < _vehiclesKeyCache.Count; ++i)
        {
            var vehicle_key = _vehiclesKeyCache[i];
            if (!CoreManager.Instance.IsOwnedVehicle(vehicle_key))
            {
                continue;
            }

            return vehicle_key;
        }

        return _vehiclesKeyCache[0];
    }

    void SendVehicleSelectionEvent(GDEVehicleData data)
    {
        // Event object comes from EventManager and is queued, not sent right away.
        var e = EventManager.Instance.GetEvent<EvntLobbySelectVehicle>();
        if (e == null)
        {
            return;
        }

        e.VehicleData = data;
        EventManager.Instance.QueueEvent(e);
    }

    /// <summary>
    /// Initial index comes from the key, but selection uses e.Index; both come from the event.
    /// </summary>
    void OnEvent(EvntInputSelectVehicle e)
    {
        _initialEntryIndex = GetEntryIndex(e.VehicleKey);
        SelectEntry(e.Index);
    }

    /// <summary>
    /// DefaultSelection picks the first owned vehicle; otherwise the event's key is used.
    /// StopAllCoroutines cancels any unfinished load first.
    /// </summary>
    void OnEvent(EvntLobbySelectBrand e)
    {
        if (_vehiclesKeyCache != null)
        {
            CoreManager.Instance.GetVehiclesOfBrand(e.BrandKey, ref _vehiclesKeyCache);
        }

        if (e.DefaultSelection)
        {
            _initialVehicleKey = SearchInitialVehicleKey();
        }
        else
        {
            _initialVehicleKey = e.SelectedVehicleKey;
        }

        StopAllCoroutines();
        StartCoroutine(LoadEntriesProcess());
    }   
}
