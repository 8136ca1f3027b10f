/*
 * Builds and tears down the streamed map around the player. Sector layouts are read once from JSON
 * text assets into a lookup. Each time the player's coordinate changes, a coroutine picks a model
 * for every missing cell of the surrounding 3x3 block, fills a pooled sector container with its
 * content, and then returns far sectors to the pool piece by piece over several frames. The model
 * chosen depends on the platform's allowed area types, the current crime level and weighted random
 * draws. The scratch list _integerCache is shared by the tile type, role and model selectors, so
 * each one clears and refills it before use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Common;
using Common.ObjectModel;

/// <summary>
/// Scene component reached through Instance; besides streaming sectors it answers radius queries
/// for hostile citizens, peaceful citizens, fences and trees.
/// </summary>
public class WorldManager : MonoBehaviour
{
    //
    // Properties
    //
    // [Singleton Property]
    private static WorldManager _instance;
    /// <summary>
    /// Found with FindObjectOfType on first access and cached; while no WorldManager exists in the
    /// scene it returns null and searches again on the next access.
    /// </summary>
    public static WorldManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(WorldManager)) as WorldManager;
            }
            return _instance;
        }
    }
    // [Common Property]
    private WorldManager.WorldInfo _worldInfo;
    /// <summary>
    /// Every sector model loaded from Data/Map, keyed by the hash code of its Name; when two names
    /// share a hash the model loaded first is kept.
    /// </summary>
    private Dictionary<int, WorldSectorModel> _sectorsLookup;
    /// <summary>
    /// Keys of _sectorsLookup, filled in InitializeSectorsLookup in dictionary enumeration order.
    /// </summary>
    private List<int> _sectorKeys;
    /// <summary>
    /// Concept types drawn from the platform's area list by SelectMainTileType and
    /// SelectSubTileType; both hold the enum default until LoadPlatformSettings has picked them.
    /// </summary>
    private WorldSectorCreator.ConceptType _mainTileType;
    private WorldSectorCreator.ConceptType _subTileType;
    /// <summary>
    /// Next IDs to hand out; both start at 1, so 0 is not issued unless the counter wraps.
    /// </summary>
    private int _citizenIndex = 1;
    private int _itemIndex = 1;

    //
    // Members
    //
    private Dictionary<int, GameObject> _sectors;
    /// <summary>
    /// True while ClearSectors runs; OnEvent(EvntPlayerUpdateCoord) checks it so no new streaming
    /// starts during a full clear.
    /// </summary>
    private bool _clearingSector;
    /// <summary>
    /// Sector that RemoveTilesProcess has already taken out of _sectors but not yet finished
    /// returning; ClearSectors completes it because it can no longer be reached through the
    /// dictionary.
    /// </summary>
    private GameObject _removingSector;

    // [Cache]
    private List<int> _integerCache;
    /// <summary>
    /// Keys of _sectors marked for removal by CalculateClearTiles.
    /// </summary>
    private List<int> _tileClearCache;
    /// <summary>
    /// Candidate models built in GetConnectableSector side by side with their weights; index i here
    /// matches index i of _integerCache.
    /// </summary>
    private List<WorldSectorModel> _sectorCache;

    //
    // Mono
    //
    private void Awake()
    {
        // TileTypes starts as an empty list rather than null, so LoadPlatformSettings can fill it.
        _worldInfo = new WorldInfo(new List<KeyValuePair<int, bool>>());

        _sectors = new Dictionary<int, GameObject>();

        _integerCache = new List<int>();
        _tileClearCache = new List<int>();
        _sectorCache = new List<WorldSectorModel>();
        // Map data is loaded in Awake so the lookup exists before any sector is assembled.
        InitializeSectorsLookup();
    }
    private void Start()
    {
        // Crime level changes may reselect the sub tile type; coordinate changes drive the sector
        // streaming.
        EventManager.Instance.AddListener<EvntGameCrimeLevel>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerUpdateCoord>(OnEvent);
    }

    //
    // Method
    //
    public int IssueCitizenID()
    {
        // Post-increment returns the current value and then advances: the first call returns 1,
        // the next 2. Past int.MaxValue the counter wraps in C#'s default unchecked context.
        return _citizenIndex++;
    }

    public int IssueItemID()
    {
        return _itemIndex++;
    }

    /// <summary>
    /// Replaces the tile type list with the current platform's nonzero areas, each flagged unused,
    /// then draws the main and sub types from it. Clearing the list also drops all used flags, so a
    /// reload can pick any area again.
    /// </summary>
    public void LoadPlatformSettings()
    {
        // Guard for a call made before Awake has created the list.
        if (_worldInfo.TileTypes == null)
        {
            return;
        }

        GameDataEditor.GDEPlatformData data = CoreManager.Instance.GetCurrentPlatformData();
        if (data == null)
        {
            return;
        }

        // Example: area_1 = 2, area_2 = 0, area_3 = 4 gives [(2,false),(4,false)]; the zero area
        // is not added, so it can never be picked.
        _worldInfo.TileTypes.Clear();

        if (data.area_1 > 0) _worldInfo.TileTypes.Add(new KeyValuePair<int, bool>(data.area_1, false));
        if (data.area_2 > 0) _worldInfo.TileTypes.Add(new KeyValuePair<int, bool>(data.area_2, false));
        if (data.area_3 > 0) _worldInfo.TileTypes.Add(new KeyValuePair<int, bool>(data.area_3, false));

        // Main is drawn first and marks its entry used, so the sub type comes from the remaining
        // entries; with a single area the sub type keeps its previous value.
        SelectMainTileType();
        SelectSubTileType();
    }

    /// <summary>
    /// No inner radius: a min_radius of 0 means only the outer bound filters.
    /// </summary>
    public void GetHostileCitizens(Vector3 base_position, float radius, ref List<GameObject> hostile_citizens)
    {
        GetHostileCitizens(base_position, 0f, radius, ref hostile_citizens);
    }
    /// <summary>
    /// Scans GameManager's hostile list, not limited to the player's sector, and appends live,
    /// active citizens whose distance lies within [min_radius, max_radius], both ends inclusive.
    /// Squared distances are compared against squared radii, so no square root is taken. The list
    /// is appended to, not cleared.
    /// </summary>
    public void GetHostileCitizens(Vector3 base_position, float min_radius, float max_radius, ref List<GameObject> hostile_citizens)
    {
        var info = GameManager.Instance.HostileCitizens;
        for (int i = 0; i < info.Count; ++i)
        {
            GameObject citizen = info[i];
            if (citizen == null)
            {
                continue;
            }

            // Inactive or dead citizens are skipped, so hidden pooled ones never appear in the
            // result.
            if (!citizen.activeInHierarchy)
            {
                continue;
            }

            HostileCitizen hc = citizen.GetComponent<HostileCitizen>();
            if (hc == null)
            {
                continue;
            }

            if (!hc.Alive)
            {
                continue;
            }

            // Example: a citizen at (3,0,4) with base at the origin gives 25; with min 2 and max 5
            // it passes, since 4 <= 25 <= 25.
            float distance = (citizen.transform.position - base_position).sqrMagnitude;
            if (distance < min_radius*min_radius)
            {
                continue;
            }

            if (distance > max_radius*max_radius)
            {
                continue;
            }

            hostile_citizens.Add(citizen);
        }
    }
    public void GetCitizensInRadius(Vector3 base_position, float radius, ref List<GameObject> citizens)
    {
        GetCitizensInRadius(base_position, 0f, radius, ref citizens);
    }
    /// <summary>
    /// Unlike the hostile query, only citizens in the player's current sector are considered,
    /// reached through that sector's citizen group controllers; neighbouring sectors are not
    /// searched even if they fall inside the radius. Results are appended.
    /// </summary>
    public void GetCitizensInRadius(Vector3 base_position, float min_radius, float max_radius, ref List<GameObject> citizens)
    {
        if (citizens == null)
        {
            return;
        }

        // Returns nothing when the player's cell has no loaded sector, which includes Coord.Zero,
        // a cell AssembleSectors never builds.
        GameObject sector = GetSector(GameManager.Instance.GetPlayerCoord());
        if (sector == null)
        {
            return;
        }

        WorldSector world_sector = sector.GetComponent<WorldSector>();
        if (world_sector == null)
        {
            return;
        }

        foreach (CitizenGroupController cgc in world_sector.CitizenGroupControllers)
        {
            if (cgc == null)
            {
                continue;
            }

            for (int inner = 0; inner < cgc.Citizens.Count; ++inner)
            {
                GameObject citizen = cgc.Citizens[inner];
                if (citizen == null)
                {
                    continue;
                }

                if (!citizen.activeInHierarchy)
                {
                    continue;
                }

                PeacefulCitizen pc = citizen.GetComponent<PeacefulCitizen>();
                if (pc == null)
                {
                    continue;
                }

                if (!pc.Alive)
                {
                    continue;
                }

                Vector3 test_position = citizen.transform.position;
                float distance = (test_position - base_position).sqrMagnitude;
                if (distance < min_radius*min_radius)
                {
                    continue;
                }

                if (distance > max_radius*max_radius)
                {
                    continue;
                }
                    
                citizens.Add(citizen);
            }
        }
    }
    public void GetFenceInRadius(Vector3 base_position, float radius, ref List<GameObject> fence)
    {
        GetFenceInRadius(base_position, 0f, radius, ref fence);
    }
    /// <summary>
    /// Same sector-limited scan as the citizen query, over fence group entries. Groups with a null
    /// Entries list are skipped, and only activeInHierarchy is tested, with no aliveness check.
    /// </summary>
    public void GetFenceInRadius(Vector3 base_position, float min_radius, float max_radius, ref List<GameObject> fence)
    {
        if (fence == null)
        {
            return;
        }

        GameObject sector = GetSector(GameManager.Instance.GetPlayerCoord());
        if (sector == null)
        {
            return;
        }

        WorldSector world_sector = sector.GetComponent<WorldSector>();
        if (world_sector == null)
        {
            return;
        }

        foreach (FenceGroupController entry in world_sector.FenceGroups)
        {
            if (entry == null)
            {
                continue;
            }

            var entries = entry.Entries;
            if (entries == null)
            {
                continue;
            }

            for (int i = 0; i < entries.Count; ++i)
            {
                GameObject fence_obstacle = entries[i];
                if (fence_obstacle == null)
                {
                    continue;
                }

                if (!fence_obstacle.activeInHierarchy)
                {
                    continue;
                }

                Vector3 test_position = fence_obstacle.transform.position;
                float distance = (test_position - base_position).sqrMagnitude;
                if (distance < min_radius*min_radius)
                {
                    continue;
                }

                if (distance > max_radius*max_radius)
                {
                    continue;
                }
                    
                fence.Add(fence_obstacle);
            }
        }
    }
    public void GetTreesInRadius(Vector3 base_position, float radius, ref List<GameObject> trees)
    {
        GetTreesInRadius(base_position, 0f, radius, ref trees);
    }
    /// <summary>
    /// Same sector-limited scan over the entries of the player sector's tree groups; results are
    /// appended.
    /// </summary>
    public void GetTreesInRadius(Vector3 base_position, float min_radius, float max_radius, ref List<GameObject> trees)
    {
        if (trees == null)
        {
            return;
        }

        GameObject sector = GetSector(GameManager.Instance.GetPlayerCoord());
        if (sector == null)
        {
            return;
        }

        WorldSector world_sector = sector.GetComponent<WorldSector>();
        if (world_sector == null)
        {
            return;
        }

        foreach (EnvironmentsController entry in world_sector.TreeGroups)
        {
            if (entry == null)
            {
                continue;
            }

            var entries = entry.Entries;
            if (entries == null)
            {
                continue;
            }

            for (int i = 0; i < entries.Count; ++i)
            {
                GameObject tree = entries[i];
                if (tree == null)
                {
                    continue;
                }

                if (!tree.activeInHierarchy)
                {
                    continue;
                }

                Vector3 test_position = tree.transform.position;
                float distance = (test_position - base_position).sqrMagnitude;
                if (distance < min_radius*min_radius)
                {
                    continue;
                }

                if (distance > max_radius*max_radius)
                {
                    continue;
                }
                    
                trees.Add(tree);
            }
        }
    }
    /// <summary>
    /// Walks the 3x3 block centred on base_coord from (-1,-1) to (1,1) and builds each cell that
    /// has no sector yet. It yields one frame after each AddSector call, even when that call built
    /// nothing, so the work is spread over frames.
    /// </summary>
    public IEnumerator AssembleSectors(Coord base_coord)
    {
        for (int xid = -1; xid <= 1; ++xid)
        {
            for (int yid = -1; yid <= 1; ++yid)
            {
                Coord coord = new Coord(xid + base_coord.x, yid + base_coord.y);
                // Coord.Zero is skipped whatever base_coord is. Example: base (1,1) visits (0,0)
                // to (2,2), skips (0,0) and so adds at most 8 sectors.
                if (coord.Equals(Coord.Zero))
                {
                    continue;
                }

                // Keys are Coord hash codes, the same key AddSector stores, so cells that are
                // already loaded are left alone.
                if (_sectors.ContainsKey(coord.GetHashCode()))
                {
                    continue;
                }

                AddSector(coord);
                yield return null;
            }
        }
    }
    /// <summary>
    /// Tears down every loaded sector and empties _sectors. The flag is raised first so coordinate
    /// events arriving during the many yielded frames do not start new streaming work.
    /// </summary>
    public IEnumerator ClearSectors()
    {
        _clearingSector = true;
        // Stops this component's running coroutines, such as an UpdateTilesProcess halfway through
        // assembling or removing, so none of them edits _sectors while it is being walked below.
        StopAllCoroutines();

        // A sector caught mid-removal was already taken out of _sectors, so the loop below would
        // miss it; its removal is finished here.
        if (_removingSector != null)
        {
            GameObject pending = _removingSector;
            _removingSector = null;
            yield return StartCoroutine(RemoveSector(pending));
        }

        foreach (KeyValuePair<int, GameObject> elem in _sectors)
        {
            GameObject sector = elem.Value;
            if (sector == null)
            {
                continue;
            }

            // ProceedRedeemProcess is advanced once for each non-null sector, before that sector
            // is removed.
            CoreManager.Instance.ProceedRedeemProcess(8);
            yield return StartCoroutine(RemoveSector(elem.Value));
        }

        // Entries are cleared only after every removal has finished, so the dictionary is not
        // modified while it is being enumerated across yields.
        _sectors.Clear();
        _clearingSector = false;
    }

    //
    // Sub Method
    //
    private IEnumerator UpdateTilesProcess(Coord base_coord)
    {
        // Far sectors are listed against the new base coord first. New cells are then built, and
        // only afterwards are the far ones returned, so the player's surroundings are filled
        // before cleanup starts.
        CalculateClearTiles(base_coord);

        yield return StartCoroutine(AssembleSectors(base_coord));
        yield return StartCoroutine(RemoveTilesProcess());
    }
    /// <summary>
    /// Returns each sector listed in _tileClearCache to the pool, one removal coroutine at a time.
    /// A key is dropped from _sectors before its removal starts, so queries and AssembleSectors
    /// stop seeing it. _removingSector records the sector until its removal completes, so
    /// ClearSectors can finish it if this coroutine is stopped.
    /// </summary>
    private IEnumerator RemoveTilesProcess()
    {
        if (_sectors == null)
        {
            yield break;
        }

        if (_tileClearCache == null)
        {
            yield break;
        }

        for (int i = 0; i < _tileClearCache.Count; ++i)
        {
            GameObject sector;
            // Keys no longer present, for example ones an earlier update already removed, are
            // skipped.
            if (!_sectors.TryGetValue(_tileClearCache[i], out sector))
            {
                continue;
            }

            _sectors.Remove(_tileClearCache[i]);
            _removingSector = sector;
            yield return StartCoroutine(RemoveSector(sector));
            _removingSector = null;
        }
    }
    /// <summary>
    /// Reads every TextAsset under Resources/Data/Map as JSON into a WorldSectorModel. Null assets,
    /// files that deserialize to null, and names whose hash is already present are skipped.
    /// </summary>
    private void InitializeSectorsLookup()
    {
        if (_sectorsLookup == null)
        {
            _sectorsLookup = new Dictionary<int, WorldSectorModel>();
        }

        TextAsset[] readers = Resources.LoadAll<TextAsset>("Data/Map");
        // TypeNameHandling.All makes Json.NET honour type names embedded in the text, so derived
        // model types inside a file come back as those types.
        JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All
        };

        for (int i = 0; i < readers.Length; ++i)
        {
            TextAsset reader = readers[i];
            if (reader == null)
            {
                continue;
            }

            // Text that is not valid JSON for this type makes DeserializeObject throw; nothing
            // here catches it.
            WorldSectorModel model_data = JsonConvert.DeserializeObject<WorldSectorModel>(reader.text, settings);
            if (model_data == null)
            {
                continue;
            }

            if (_sectorsLookup.ContainsKey(model_data.Name.GetHashCode()))
            {
                continue;
            }

            _sectorsLookup.Add(model_data.Name.GetHashCode(), model_data);
        }

        if (_sectorKeys == null)
        {
            _sectorKeys = new List<int>();
        }

        foreach (KeyValuePair<int, WorldSectorModel> elem in _sectorsLookup)
        {
            _sectorKeys.Add(elem.Key);
        }
    }
    /// <summary>
    /// Looks up the loaded container for a cell by its Coord hash code key; returns null when the
    /// dictionary is missing or the cell is not loaded.
    /// </summary>
    private GameObject GetSector(Coord coord)
    {
        if (_sectors == null)
        {
            return null;
        }

        GameObject sector;
        if (!_sectors.TryGetValue(coord.GetHashCode(), out sector))
        {
            return null;
        }

        return sector;
    }
    /// <summary>
    /// Builds one sector: picks a model, takes a pooled World_Sector container, fills each named
    /// child group from the model, places the container on the grid and registers it. Registration
    /// in _sectors is the last step, so any early return leaves the cell unloaded and a later
    /// update may try it again.
    /// </summary>
    private void AddSector(Coord coord)
    {
        if (_sectors.ContainsKey(coord.GetHashCode()))
        {
            return;
        }

        WorldSectorModel model = GetConnectableSector(coord);
        if (model == null)
        {
            return;
        }

        GameObject container = ObjectPoolManager.Instance.GetGameObject("World_Sector");
        if (container == null)
        {
            return;
        }

        WorldSector world_sector = container.GetComponent<WorldSector>();
        if (world_sector == null)
        {
            return;
        }

        world_sector.Coord = coord;

        // Each child group is optional; a container lacking a named child simply gets none of that
        // content.
        Transform object_buildings = container.transform.FindChild("Buildings");
        if (object_buildings != null)
        {
            LoadBuildings(object_buildings, model.Builidings);
        }

        Transform object_citizens = container.transform.FindChild("Citizens");
        if (object_citizens != null)
        {
            LoadCitizens(object_citizens, model.CitizenGroups);
        }

        Transform object_floors = container.transform.FindChild("Floors");
        if (object_floors != null)
        {
            LoadGameObjects(object_floors, model.Floors);
        }

        Transform object_items = container.transform.FindChild("Items");
        if (object_items != null)
        {
            LoadItems(object_items, model.ItemGroups);
        }

        // Fence, Traps and Misc are looked up under Props, not directly under the container. Misc
        // props use the same environment loader as trees.
        Transform object_props = container.transform.FindChild("Props");
        if (object_props != null)
        {
            object_props.transform.SetParent(container.transform);

            Transform object_fence = object_props.transform.FindChild("Fence");
            if (object_fence != null)
            {
                LoadFence(object_fence, model.FenceGroups);
            }

            Transform object_traps = object_props.transform.FindChild("Traps");
            if (object_traps != null)
            {
                LoadTraps(object_traps, model.Traps);
            }

            Transform object_misc = object_props.transform.FindChild("Misc");
            if (object_misc != null)
            {
                LoadEnvironments(object_misc, model.PropGroups);
            }
        }

        Transform object_trees = container.transform.FindChild("Trees");
        if (object_trees != null)
        {
            LoadEnvironments(object_trees, model.TreeGroups);
        }

        Transform object_vehicles = container.transform.FindChild("Vehicles");
        if (object_vehicles != null)
        {
            LoadVehicles(object_vehicles, model.Vehicles);
        }

        // The world position comes from the grid cell: coord (2,-1) lands at (2*TileWidth, 0,
        // -TileHeight).
        float xOffset = Globals.TileWidth * coord.x;
        float zOffset = Globals.TileHeight * coord.y;

        // The shared StringBuilder is reset before use, and the name reads like (2,-1) followed by
        // the model name; if the builder is null, the container keeps its pooled name.
        var builder = GameManager.Instance.StringBuilder;
        if (builder != null)
        {
            builder.Length = 0;
            builder.AppendFormat("({0},{1}) {2}", world_sector.Coord.x, world_sector.Coord.y, model.Name);
            container.name = builder.ToString();
        }
        container.transform.position = new Vector3(xOffset, 0f, zOffset);

        // OnUsed receives GameManager's tile parent; only after that is the container recorded
        // under the coord's hash key.
        world_sector.OnUsed(GameManager.Instance.ParentTiles);

        _sectors.Add(coord.GetHashCode(), container);
    }
    /// <summary>
    /// Chooses the model for a new cell. The type comes from SelectTileType and the level from the
    /// crime level. A role comes from SelectTileRole only when MathUtility.RandomWeighted(100, 250)
    /// returns 1; any other result keeps None. Both selectors clear and reuse _integerCache, so
    /// they must run before the candidate weights are written into it below.
    /// </summary>
    private WorldSectorModel GetConnectableSector(Coord base_coord)
    {
        if (_sectorCache == null)
        {
            return null;
        }

        if (_integerCache == null)
        {
            return null;
        }

        WorldSectorCreator.ConceptType tile_type = SelectTileType();

        WorldSectorCreator.RoleType tile_role = WorldSectorCreator.RoleType.None;
        int tile_level = 1;

        int rolechance = MathUtility.RandomWeighted(100, 250);
        if (rolechance == 1)
        {
            tile_role = SelectTileRole(tile_type);
        }

        // Crime level maps to a target level clamped to 1..5: 0 or below gives 1, 3 gives 3, and 7
        // gives 5.
        int crime = GameManager.Instance.CrimeLevel;
        if (crime <= 1)         tile_level = 1;
        else if (crime <= 2)    tile_level = 2;
        else if (crime <= 3)    tile_level = 3;
        else if (crime <= 4)    tile_level = 4;
        else                    tile_level = 5;

        // Every loaded model with exactly this concept and role, and a level not above the target,
        // becomes a candidate alongside its weight.
        _sectorCache.Clear();
        _integerCache.Clear();

        foreach (KeyValuePair<int, WorldSectorModel> keyvalue in _sectorsLookup)
        {
            if (!keyvalue.Value.Concept.Equals(tile_type))
            {
                continue;
            }

            if (!keyvalue.Value.Role.Equals(tile_role))
            {
                continue;
            }

            // Models above the target level are excluded, so the level difference below is never
            // negative.
            if (keyvalue.Value.Level > tile_level)
            {
                continue;
            }

            // The weight falls by 75 per level below the target. With target 3, a level-3 model
            // gets 200, level 2 gets 125 and level 1 gets 50. With target 5, level 1 gives a raw
            // -100, which is clamped up to 1 so the model stays in the list with the smallest
            // weight.
            int probability = Mathf.FloorToInt(200f - (tile_level - keyvalue.Value.Level) * 75f);
            probability = Mathf.Clamp(probability, 1, 200);

            _integerCache.Add(probability);
            _sectorCache.Add(keyvalue.Value);
        }

        // The drawn index is checked against both lists. Empty lists or an index past the end fall
        // back to the model named Tile_Desert_L01_None_001, or to null when that model was not
        // loaded.
        int index = MathUtility.RandomWeighted(_integerCache);
        if ((_integerCache.Count<=0) || (_sectorCache.Count<=0) || (_sectorCache.Count<=index))
        {
            WorldSectorModel temp;
            if (_sectorsLookup.TryGetValue("Tile_Desert_L01_None_001".GetHashCode(), out temp))
            {
                Debug.LogError("Can't found connected sector. Default tile Tile_Desert_L01_None_001 is selected.");
                Debug.LogFormat("Tile Type:{0}, Tile Role:{1}, Tile Level:{2}", tile_type.ToString(), tile_role.ToString(), tile_level.ToString());
                return temp;
            }

            Debug.LogError("Can't found connected sector. No tile.");
            return null;
        }

        return _sectorCache[index];
    }
    /// <summary>
    /// Takes a sector apart group by group, returning every pooled piece before the container
    /// itself, with yields between groups to spread the work over frames. Citizen, fence and
    /// environment groups have their coroutines stopped and then run their deactivation coroutine
    /// to completion before going back to the pool. GetComponentsInChildren is called with true, so
    /// inactive pieces are returned as well.
    /// </summary>
    private IEnumerator RemoveSector(GameObject sector)
    {
        Transform object_buildings = sector.transform.FindChild("Buildings");
        if (object_buildings != null)
        {
            ObjectPoolEntry[] opes = object_buildings.GetComponentsInChildren<ObjectPoolEntry>(true);
            for (int i = 0; i < opes.Length; ++i)
            {
                ObjectPoolManager.Instance.ReturnGameObject(opes[i].gameObject);
            }
        }
        yield return null;

        Transform object_citizens = sector.transform.FindChild("Citizens");
        if (object_citizens != null)
        {
            CitizenGroupController[] cgcs = object_citizens.GetComponentsInChildren<CitizenGroupController>(true);
            for (int i = 0; i < cgcs.Length; ++i)
            {
                cgcs[i].StopAllCoroutines();
                yield return StartCoroutine(cgcs[i].CitizenDeactivationProcess());
                ObjectPoolManager.Instance.ReturnGameObject(cgcs[i].gameObject);
            }
        }
        yield return null;

        Transform object_floors = sector.transform.FindChild("Floors");
        if (object_floors != null)
        {
            ObjectPoolEntry[] opes = object_floors.GetComponentsInChildren<ObjectPoolEntry>(true);
            for (int i = 0; i < opes.Length; ++i)
            {
                ObjectPoolManager.Instance.ReturnGameObject(opes[i].gameObject);
            }
        }

        Transform object_items = sector.transform.FindChild("Items");
        if (object_items != null)
        {
            ItemSpawnSpotController[] ctrls = object_items.GetComponentsInChildren<ItemSpawnSpotController>(true);
            for (int i = 0; i < ctrls.Length; ++i)
            {
                ObjectPoolManager.Instance.ReturnGameObject(ctrls[i].gameObject);
            }
        }

        Transform object_props = sector.transform.FindChild("Props");
        if (object_props != null)
        {
            Transform object_fence = object_props.transform.FindChild("Fence");
            if (object_fence != null)
            {
                FenceGroupController[] ctrls = object_fence.GetComponentsInChildren<FenceGroupController>(true);
                for (int i = 0; i < ctrls.Length; ++i)
                {
                    ctrls[i].StopAllCoroutines();
                    yield return StartCoroutine(ctrls[i].DeactivateFence());
                    ObjectPoolManager.Instance.ReturnGameObject(ctrls[i].gameObject);
                }
            }
            yield return null;

            Transform object_traps = object_props.transform.FindChild("Traps");
            if (object_traps != null)
            {
                TrapController[] tc = object_traps.GetComponentsInChildren<TrapController>(true);
                for (int i = 0; i < tc.Length; ++i)
                {
                    ObjectPoolManager.Instance.ReturnGameObject(tc[i].gameObject);
                }
            }
            yield return null;

            Transform object_misc = object_props.transform.FindChild("Misc");
            if (object_misc != null)
            {
                EnvironmentsController[] ctrls = object_misc.GetComponentsInChildren<EnvironmentsController>(true);
                for (int i = 0; i < ctrls.Length; ++i)
                {
                    ctrls[i].StopAllCoroutines();
                    yield return StartCoroutine(ctrls[i].DeactivateEnvironments());
                    ObjectPoolManager.Instance.ReturnGameObject(ctrls[i].gameObject);
                }
            }
        }
        yield return null;

        Transform object_trees = sector.transform.FindChild("Trees");
        if (object_trees != null)
        {
            EnvironmentsController[] ctrls = object_trees.GetComponentsInChildren<EnvironmentsController>(true);
            for (int i = 0; i < ctrls.Length; ++i)
            {
                ctrls[i].StopAllCoroutines();
                yield return StartCoroutine(ctrls[i].DeactivateEnvironments());
                ObjectPoolManager.Instance.ReturnGameObject(ctrls[i].gameObject);
            }
        }
        yield return null;

        Transform object_vehicles = sector.transform.FindChild("Vehicles");
        if (object_vehicles != null)
        {
            ObjectPoolEntry[] opes = object_vehicles.GetComponentsInChildren<ObjectPoolEntry>(true);
            for (int i = 0; i < opes.Length; ++i)
            {
                ObjectPoolManager.Instance.ReturnGameObject(opes[i].gameObject);
            }
        }
        yield return null;

        // The container goes back last, after all its children have been handed to the pool.
        ObjectPoolManager.Instance.ReturnGameObject(sector);
    }
    /// <summary>
    /// Lists every loaded sector whose coord lies outside the 3x3 block around base_coord. If
    /// Coord.sqrMagnitude is x*x + y*y, a diagonal neighbour gives 1+1 = 2 and is kept, while
    /// offsets (2,0) and (2,1) give 4 and 5 and are cleared.
    /// </summary>
    private void CalculateClearTiles(Coord base_coord)
    {
        if (_tileClearCache == null)
        {
            return;
        }

        if (_sectors == null)
        {
            return;
        }

        _tileClearCache.Clear();

        foreach (KeyValuePair<int, GameObject> elem in _sectors)
        {
            // Null entries and containers without a WorldSector are not listed, so they stay in
            // _sectors.
            if (elem.Value == null)
            {
                continue;
            }

            WorldSector sector = elem.Value.GetComponent<WorldSector>();
            if (sector == null)
            {
                continue;
            }

            if ((base_coord - sector.Coord).sqrMagnitude > 2)
            {
                _tileClearCache.Add(elem.Key);
            }
        }
    }
    /// <summary>
    /// Picks at random among TileTypes entries that have a positive area id and are not yet used,
    /// marks the chosen one used, and converts its area id to a concept by subtracting one.
    /// Example: with area ids [2,4] and none used, if Random.Range(0,2) returns 1, entry (4,false)
    /// becomes (4,true) and the main type is (ConceptType)3. When no entry is free, the main type
    /// is left unchanged.
    /// </summary>
    private void SelectMainTileType()
    {
        if (_integerCache == null)
        {
            return;
        }

        if (_worldInfo.TileTypes == null)
        {
            return;
        }

        _integerCache.Clear();

        // Indices are collected rather than area ids, so the chosen entry can be written back in
        // place.
        for (int i = 0; i < _worldInfo.TileTypes.Count; ++i)
        {
            KeyValuePair<int, bool> elem = _worldInfo.TileTypes[i];
            if (elem.Key <= 0)
            {
                continue;
            }

            if (elem.Value)
            {
                continue;
            }

            _integerCache.Add(i);
        }

        if (_integerCache.Count <= 0)
        {
            return;
        }

        // Random.Range with int arguments excludes the upper bound, so the result is always a
        // valid position in _integerCache.
        int index = _integerCache[UnityEngine.Random.Range(0, _integerCache.Count)];
        if (index < 0 || _worldInfo.TileTypes.Count <= index)
        {
            return;
        }

        KeyValuePair<int, bool> kv = _worldInfo.TileTypes[index];
        // KeyValuePair is immutable, so the used flag is set by storing a new pair.
        _worldInfo.TileTypes[index] = new KeyValuePair<int, bool>(kv.Key, true);
        _mainTileType = (WorldSectorCreator.ConceptType)(kv.Key - 1);
    }
    /// <summary>
    /// Same draw as SelectMainTileType over the entries still free, storing the result as the sub
    /// type. Used entries stay used until LoadPlatformSettings rebuilds the list, so each call
    /// consumes another area; once none is left, the sub type stays as it was.
    /// </summary>
    private void SelectSubTileType()
    {
        if (_integerCache == null)
        {
            return;
        }

        if (_worldInfo.TileTypes == null)
        {
            return;
        }

        _integerCache.Clear();

        for (int i = 0; i < _worldInfo.TileTypes.Count; ++i)
        {
            KeyValuePair<int, bool> elem = _worldInfo.TileTypes[i];
            if (elem.Key <= 0)
            {
                continue;
            }

            if (elem.Value)
            {
                continue;
            }

            _integerCache.Add(i);
        }

        if (_integerCache.Count <= 0)
        {
            return;
        }

        int index = _integerCache[UnityEngine.Random.Range(0, _integerCache.Count)];
        if (index < 0 || _worldInfo.TileTypes.Count <= index)
        {
            return;
        }

        KeyValuePair<int, bool> kv = _worldInfo.TileTypes[index];
        _worldInfo.TileTypes[index] = new KeyValuePair<int, bool>(kv.Key, true);
        _subTileType = (WorldSectorCreator.ConceptType)(kv.Key - 1);
    }
    /// <summary>
    /// Up to crime level 2 only the main type is returned. From level 3 up, a weighted draw over
    /// two entries, 130 at index 0 and 100 at index 1, returns main on 0 and sub otherwise.
    /// </summary>
    private WorldSectorCreator.ConceptType SelectTileType()
    {
        int level = GameManager.Instance.CrimeLevel;
        if (level <= 2)
        {
            return _mainTileType;
        }

        if (_integerCache == null)
        {
            return _mainTileType;
        }

        _integerCache.Clear();
        _integerCache.Add(130);
        _integerCache.Add(100);

        if (MathUtility.RandomWeighted(_integerCache) == 0)
        {
            return _mainTileType;
        }
        else
        {
            return _subTileType;
        }
    }
    /// <summary>
    /// Fills six weights, one per index, and casts the drawn index directly to RoleType, so entry k
    /// stands for RoleType value k. Concepts not listed return None without a draw.
    /// </summary>
    private WorldSectorCreator.RoleType SelectTileRole(WorldSectorCreator.ConceptType tile_type)
    {
        if (_integerCache == null)
        {
            return WorldSectorCreator.RoleType.None;
        }

        _integerCache.Clear();

        switch (tile_type)
        {
            case WorldSectorCreator.ConceptType.Desert:
                _integerCache.Add(10);
                _integerCache.Add(0);
                _integerCache.Add(100);
                _integerCache.Add(100);
                _integerCache.Add(0);
                _integerCache.Add(0);
                break;
            case WorldSectorCreator.ConceptType.Grass:
                _integerCache.Add(10);
                _integerCache.Add(100);
                _integerCache.Add(100);
                _integerCache.Add(0);
                _integerCache.Add(0);
                _integerCache.Add(0);
                break;
            case WorldSectorCreator.ConceptType.Junkyard:
                _integerCache.Add(0);
                _integerCache.Add(0);
                _integerCache.Add(0);
                _integerCache.Add(100);
                _integerCache.Add(100);
                _integerCache.Add(0);
                break;
            case WorldSectorCreator.ConceptType.SF:
                _integerCache.Add(10);
                _integerCache.Add(0);
                _integerCache.Add(100);
                _integerCache.Add(100);
                _integerCache.Add(0);
                _integerCache.Add(0);
                break;
            case WorldSectorCreator.ConceptType.Arcade:
                _integerCache.Add(10);
                _integerCache.Add(0);
                _integerCache.Add(100);
                _integerCache.Add(100);
                _integerCache.Add(0);
                _integerCache.Add(0);
                break;
            default:
                return WorldSectorCreator.RoleType.None;
        }

        return (WorldSectorCreator.RoleType)MathUtility.RandomWeighted(_integerCache);
    }

    /// <summary>
    /// Buildings are not spawned here. Each model becomes a DeployController entry on the Buildings
    /// child, which does the placing, and nothing is registered when that child has no
    /// DeployController.
    /// </summary>
    private void LoadBuildings(Transform parent, List<WorldObjectModel> container)
    {
        if (parent == null)
        {
            return;
        }

        if (container == null)
        {
            return;
        }

        DeployController deploy = parent.GetComponent<DeployController>();
        if (deploy == null)
        {
            return;
        }

        for (int i = 0; i < container.Count; ++i)
        {
            WorldObjectModel model = container[i];
            if (model == null)
            {
                continue;
            }

            DeployController.Entry entry = new DeployController.Entry();
            entry.PrefabName = model.PrefabName;
            entry.Position = model.Position;
            entry.Rotation = model.Rotation;
            entry.LocalScale = model.Scale;
            deploy.RegisterEntry(entry);
        }
    }
    /// <summary>
    /// For each group model, takes a pooled Citizen_Group, copies the group's area shape and
    /// capacity, adds one deploy record per citizen, and activates the group under parent. OnUsed
    /// is called only after all settings and records are in place.
    /// </summary>
    private void LoadCitizens(Transform parent, List<CitizenGroupModel> container)
    {
        if (parent == null)
        {
            return;
        }

        if (container == null)
        {
            return;
        }

        for (int index = 0; index < container.Count; ++index)
        {
            CitizenGroupModel model = container[index];
            if (model == null)
            {
                continue;
            }

            GameObject go = ObjectPoolManager.Instance.GetGameObject("Citizen_Group");
            if (go == null)
            {
                continue;
            }

            CitizenGroupController controller = go.GetComponent<CitizenGroupController>();
            if (controller == null)
            {
                continue;
            }

            go.transform.position = model.Position;
            controller.CitizenType = model.CitizenType;
            controller.Type = model.CitizenAreaType;
            controller.Radius = model.CitizenRadius;
            controller.XSize = model.CitizenXSize;
            controller.ZSize = model.CitizenZSize;
            controller.Capacity = model.CitizenCapacity;
            for (int i = 0; i < model.Citizens.Count; ++i)
            {
                CitizenModel cm = model.Citizens[i];
                if (cm == null)
                {
                    continue;
                }

                CitizenGroupController.DeployInfo info = new CitizenGroupController.DeployInfo();
                info.Position = cm.Position;
                // Only the yaw of the stored rotation is kept, taken from its euler angles.
                info.Yaw = cm.Rotation.eulerAngles.y;
                info.CanWalk = cm.CanWalk;
                info.WalkRadius = cm.WalkRadius;
                controller.DeployInformations.Add(info);
            }

            controller.OnUsed(parent);
        }
    }
    /// <summary>
    /// Spawns floors directly from the pool by prefab name, placing each with its stored position,
    /// rotation and scale; pooled objects lacking an ObjectPoolEntry are not placed.
    /// </summary>
    private void LoadGameObjects(Transform parent, List<WorldObjectModel> container)
    {
        if (container == null)
        {
            return;
        }

        for (int index = 0; index < container.Count; ++index)
        {
            WorldObjectModel model = container[index];
            if (model == null)
            {
                continue;
            }

            GameObject go = ObjectPoolManager.Instance.GetGameObject(model.PrefabName);
            if (go == null)
            {
                continue;
            }

            ObjectPoolEntry entry = go.GetComponent<ObjectPoolEntry>();
            if (entry == null)
            {
                continue;
            }

            go.transform.position = model.Position;
            go.transform.rotation = model.Rotation;
            go.transform.localScale = model.Scale;
            entry.OnUsed(parent);
        }
    }
    /// <summary>
    /// Environment groups, trees or misc props, are pooled Environment_Group controllers given the
    /// layout settings plus one entry per stored environment object. Only the positions of those
    /// objects are passed on.
    /// </summary>
    private void LoadEnvironments(Transform parent, List<EnvironmentsGroupModel> container)
    {
        if (container == null)
        {
            return;
        }

        for (int index = 0; index < container.Count; ++index)
        {
            EnvironmentsGroupModel model = container[index];
            if (model == null)
            {
                continue;
            }

            GameObject go = ObjectPoolManager.Instance.GetGameObject("Environment_Group");
            if (go == null)
            {
                continue;
            }

            EnvironmentsController controller = go.GetComponent<EnvironmentsController>();
            if (controller == null)
            {
                continue;
            }

            go.transform.position = model.Position;
            controller.PrefabName = model.PrefabName;
            controller.Rotation = model.Rotation;
            controller.Rows = model.Rows;
            controller.CountPerRow = model.CountPerRow;
            controller.HorizontalSpace = model.HorizontalSpace;
            controller.VerticalSpace = model.VerticalSpace;
            controller.AttachFloor = model.AttachFloor;
            controller.BreakForce = model.BreakForce;
            controller.BreakTorque = model.BreakTorque;

            for ( int i = 0; i < model.Environments.Count; ++i )
            {
                WorldObjectModel cm = model.Environments[i];
                if (cm == null)
                {
                    continue;
                }

                controller.DeployInformations.Add(cm.Position);
            }

            controller.OnUsed(parent);
        }
    }
    /// <summary>
    /// Fence groups carry per-side flags, test points and break limits. Deploy records come from
    /// each direction model whose Name matches a child of the pooled group; a direction with no
    /// such child adds nothing. Records from all directions go into one list.
    /// </summary>
    private void LoadFence(Transform parent, List<FenceGroupModel> container)
    {
        if (container == null)
        {
            return;
        }

        for (int index = 0; index < container.Count; ++index)
        {
            FenceGroupModel model = container[index];
            if (model == null)
            {
                continue;
            }

            GameObject go = ObjectPoolManager.Instance.GetGameObject("Fence_Group");
            if (go == null)
            {
                continue;
            }

            FenceGroupController controller = go.GetComponent<FenceGroupController>();
            if (controller == null)
            {
                continue;
            }

            go.transform.position = model.Position;
            controller.PrefabName = model.PrefabName;
            controller.HorizontalCount = model.HorizontalCount;
            controller.VerticalCount = model.VerticalCount;
            controller.East = model.East;
            controller.West = model.West;
            controller.South = model.South;
            controller.North = model.North;
            controller.BreakForce = model.BreakForce;
            controller.BreakTorque = model.BreakTorque;
            // AddRange appends the model's test points to whatever the controller's list already
            // holds.
            controller.ActivateTestPoints.AddRange(model.ActivateTestPoints);

            for (int i = 0; i < model.Directions.Count; ++i)
            {
                FenceDirectionModel dm = model.Directions[i];
                if (dm == null)
                {
                    continue;
                }

                Transform dt = go.transform.FindChild(dm.Name);
                if (dt == null)
                {
                    continue;
                }

                for (int k = 0; k < dm.Fence.Count; ++k)
                {
                    WorldObjectModel wom = dm.Fence[k];
                    if (wom == null)
                    {
                        continue;
                    }

                    FenceGroupController.DeployInfo cm = new FenceGroupController.DeployInfo();
                    cm.Position = wom.Position;
                    cm.Rotation = wom.Rotation;
                    controller.DeployInformations.Add(cm);
                }
            }

            controller.OnUsed(parent);
        }
    }
    /// <summary>
    /// Item spawn spots copy an item list only when its spawn flag is set, so disabled categories
    /// stay empty.
    /// </summary>
    private void LoadItems(Transform parent, List<ItemModel> container)
    {
        if (container == null)
        {
            return;
        }

        for (int index = 0; index < container.Count; ++index)
        {
            ItemModel model = container[index];
            if (model == null)
            {
                continue;
            }

            GameObject go = ObjectPoolManager.Instance.GetGameObject("Item_Spawn_Spot");
            if (go == null)
            {
                continue;
            }

            ItemSpawnSpotController controller = go.GetComponent<ItemSpawnSpotController>();
            if (controller == null)
            {
                continue;
            }

            go.transform.position = model.Position;
            controller.Offset = model.Offset;
            controller.UseIntervalChange = model.UseIntervalChange;
            controller.ItemChangeInterval = model.ItemChangeInterval;
            controller.NoItemWeight = model.NoItemWeight;
            controller.SpawnHealth = model.SpawnHealth;
            controller.SpawnAmmunition = model.SpawnAmmunition;
            controller.SpawnMoney = model.SpawnMoney;
            controller.SpawnTrap = model.SpawnTrap;
            controller.SpawnViewer = model.SpawnViewer;
            if (controller.SpawnHealth)
            {
                controller.HealthItems.AddRange(model.HealthItems);
            }

            if (controller.SpawnAmmunition)
            {
                controller.AmmunitionItems.AddRange(model.AmmunitionItems);
            }

            if (controller.SpawnMoney)
            {
                controller.MoneyItems.AddRange(model.MoneyItems);
            }

            if (controller.SpawnTrap)
            {
                controller.TrapItems.AddRange(model.TrapItems);
            }

            if (controller.SpawnViewer)
            {
                controller.ViewerItems.AddRange(model.ViewerItems);
            }

            controller.OnUsed(parent);
        }
    }
    /// <summary>
    /// Vehicle spots receive the whole model. A pooled object without a VehicleDeployController is
    /// destroyed with Destroy instead of being handed back to the pool.
    /// </summary>
    private void LoadVehicles(Transform parent, List<VehicleModel> container)
    {
        if (container == null)
        {
            return;
        }

        for (int index = 0; index < container.Count; ++index)
        {
            VehicleModel model = container[index];
            if (model == null)
            {
                continue;
            }

            GameObject go = ObjectPoolManager.Instance.GetGameObject("Vehicle_Spawn_Spot");
            if (go == null)
            {
                continue;
            }

            VehicleDeployController controller = go.GetComponent<VehicleDeployController>();
            if (controller == null)
            {
                Destroy(go);
                continue;
            }

            controller.Model = model;
            controller.OnUsed(parent);
        }
    }
    /// <summary>
    /// Traps use the same DeployController registration as buildings, on the Traps child under
    /// Props.
    /// </summary>
    private void LoadTraps(Transform parent, List<TrapModel> container)
    {
        if (parent == null)
        {
            return;
        }

        if (container == null)
        {
            return;
        }

        DeployController deploy = parent.GetComponent<DeployController>();
        if (deploy == null)
        {
            return;
        }

        for (int i = 0; i < container.Count; ++i)
        {
            TrapModel model = container[i];
            if (model == null)
            {
                continue;
            }

            DeployController.Entry entry = new DeployController.Entry();
            entry.PrefabName = model.PrefabName;
            entry.Position = model.Position;
            entry.Rotation = model.Rotation;
            entry.LocalScale = model.Scale;
            deploy.RegisterEntry(entry);
        }
    }

    //
    // Event Handler
    //
    private void OnEvent(EvntGameCrimeLevel e)
    {
        if (e.Level == 5)
        {
            SelectSubTileType();
        }
    }
    /// <summary>
    /// Each coordinate change starts its own streaming coroutine; none is started while
    /// ClearSectors is running.
    /// </summary>
    private void OnEvent(EvntPlayerUpdateCoord e)
    {
        if (_clearingSector)
        {
            return;
        }

        StartCoroutine(UpdateTilesProcess(e.Coord));
    }

    //
    // Structure
    // 
    private struct WorldInfo
    {
        /// <summary>
        /// Pairs of a platform area id and a flag set once that id has been picked as the main or
        /// sub type. The struct holds only the list reference, so changes made through
        /// _worldInfo.TileTypes edit that shared list.
        /// </summary>
        public List<KeyValuePair<int, bool>> TileTypes;

        public WorldInfo(List<KeyValuePair<int, bool>> container)
        {
            TileTypes = container;
        }
    }
}
