/*
 * Spawns map pickups at a fixed spot once the spot enters the activation area. On use from the
 * pool it builds a weighted list from an "Empty" entry plus each enabled category list. Spawn
 * rolls that list to create a pooled FloatingItemController above the spot. With UseIntervalChange
 * the item is replaced every ItemChangeInterval seconds until a matching EvntGameGetMapItem marks
 * it consumed. Returning to the pool clears the configured lists and returns any live item.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct MapItem
{
    /// <summary>
    /// Name is the key for GDEMapItemData, or "Empty" for no item; Weight is its relative share of
    /// the roll.
    /// </summary>
    public string Name;
    public int Weight;

    public MapItem(string name, int weight)
    {
        Name = name;
        Weight = weight;
    }
}

public class ItemSpawnSpotController : ObjectPoolEntry
{
    public Vector3 Offset = new Vector3(0.0f, 1.0f, 0.0f);

    public bool UseIntervalChange;
    public float ItemChangeInterval = 5.0f;

    public bool SpawnHealth;
    public bool SpawnAmmunition;
    public bool SpawnMoney;
    public bool SpawnTrap;
    public bool SpawnViewer;

    public int NoItemWeight;

    public List<MapItem> HealthItems = new List<MapItem>();
    public List<MapItem> AmmunitionItems = new List<MapItem>();
    public List<MapItem> MoneyItems = new List<MapItem>();
    public List<MapItem> TrapItems = new List<MapItem>();
    public List<MapItem> ViewerItems = new List<MapItem>();

    private List<MapItem> _items;
    private int _sumOfWeights;
    /// <summary>
    /// Set once a roll is made, even an empty one, so Update stops trying to spawn.
    /// </summary>
    private bool _deployed;
    /// <summary>
    /// Set when the player takes the item, which stops interval replacement.
    /// </summary>
    private bool _comsumed;
    private float _intervalChangeTimer;
    private GameObject _item;

    protected override void Awake()
    {
        base.Awake();

        _items = new List<MapItem>();
    }

    void Update()
    {
        if (!_deployed)
        {
            if (GameLogicUtility.IsInsideActivationArea(_transform.position))
                Spawn();
        }
        else
        {
            // 아이템 교체 시간이 1분에 10회 미만이어서 Update()에서 처리해도 무방하다.
            if (UseIntervalChange && !_comsumed)
                UpdateIntervalChange();
        }
    }

    void OnDrawGizmos()
    {
        // Height check.
        float floorHeight = 0.0f;
        if (SceneUtility.CheckFloor(transform.position, out floorHeight) == false)
            return;

        Vector3 position = transform.position;
        position += Offset;
        Gizmos.DrawIcon(position, "Item Icon.png", true);
    }

	public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        _item = null;
        _deployed = false;
        _comsumed = false;
        _intervalChangeTimer = 0.0f;

        // The list is built here from the inspector lists as they stand at use time.
        InitializeItems();

        EventManager.Instance.AddListener<EvntGameGetMapItem>(OnEvent);
    }

	public override void OnReturnToObjectPool()
    {
        base.OnReturnToObjectPool();

        // The configuration is wiped, so these lists and NoItemWeight must be filled again before
        // the next OnUsed builds _items.
        NoItemWeight = 0;
        HealthItems.Clear();
        AmmunitionItems.Clear();
        MoneyItems.Clear();
        TrapItems.Clear();
        ViewerItems.Clear();

        if (_items != null)
            _items.Clear();

        RemoveItem();
    }

    void UpdateIntervalChange()
    {
        _intervalChangeTimer += Time.deltaTime;
        if (_intervalChangeTimer > ItemChangeInterval)
        {
            _intervalChangeTimer = 0.0f;
            RemoveItem();
            Spawn();
        }
    }

    void Spawn()
    {
        GameDataEditor.GDEMapItemData data = ChooseItem();
        if (data == null)
        {
            // An Empty roll counts as deployed with no item; interval replacement can still roll
            // again later.
            _deployed = true;
            return;
        }

        // Height check.
        float floorHeight = 0.0f;
        // With no floor under the spot, _deployed stays false and Update retries on a later frame.
        if (GameManager.Instance.CheckFloor(_transform.position, out floorHeight) == false)
            return;

        // Instantiate.
        _item = ObjectPoolManager.Instance.GetGameObject(data.prefab_id);
        if (_item == null)
            return;

        FloatingItemController ctrl = _item.GetComponent<FloatingItemController>();
        if (ctrl == null)
            return;

        _item.transform.position = _transform.position + Offset;
        // Identifier and MapItemData are set before OnUsed, which queues the creation event
        // carrying Identifier; FloatingItemExplosion also reads MapItemData there.
        ctrl.Identifier = WorldManager.Instance.IssueItemID();
        ctrl.MapItemData = data;
        ctrl.OnUsed(_transform);

        _deployed = true;
    }

    public void RemoveItem()
    {
        if (_item != null)
        {
            ObjectPoolManager.Instance.ReturnGameObject(_item);
            _item = null;
        }
    }

    void InitializeItems()
    {
        if (_items == null)
            return;

        _items.Clear();

        // Empty always comes first, so NoItemWeight is the share of rolls that yield no item.
        _items.Add(new MapItem("Empty", NoItemWeight));
        if (SpawnHealth) _items.AddRange(HealthItems);
        if (SpawnAmmunition) _items.AddRange(AmmunitionItems);
        if (SpawnMoney) _items.AddRange(MoneyItems);
        if (SpawnTrap) _items.AddRange(TrapItems);
        if (SpawnViewer) _items.AddRange(ViewerItems);

        _sumOfWeights = 0;
        for (int i = 0; i < _items.Count; i++)
            _sumOfWeights += _items[i].Weight;

        _deployed = false;
        _item = null;
    }

    GameDataEditor.GDEMapItemData ChooseItem()
    {
        if (_items.Count <= 0)
            return null;

        // Weighted pick: each weight is subtracted until the roll falls inside one. Example: Empty
        // 2, A 3, B 5, sum 10. A roll of 6 passes Empty (6 to 4) and A (4 to 1), then picks B
        // because 1 < 5.
        int random = UnityEngine.Random.Range(0, _sumOfWeights);
        string itemName = string.Empty;
        for (int i = 0; i < _items.Count; i++)
        {
            if (random < _items[i].Weight)
            {
                itemName = _items[i].Name;
                break;
            }

            random -= _items[i].Weight;
        }

        if (itemName.Equals("Empty"))
            return null;

        GameDataEditor.GDEMapItemData data = new GameDataEditor.GDEMapItemData(itemName);
        if (data == null)
            return null;

        // A missing prefab_id logs the key and every list entry, then yields no item.
        if (string.IsNullOrEmpty(data.prefab_id))
        {
            System.Text.StringBuilder stringBuilder = GameManager.Instance.StringBuilder;
            stringBuilder.Length = 0;
            stringBuilder.AppendFormat("Data Type is null : {0}", itemName);
            stringBuilder.AppendLine();
            stringBuilder.AppendLine("===========================================");
            stringBuilder.AppendLine("[Item List]");
            for (int i = 0; i < _items.Count; i++)
                stringBuilder.AppendFormat("{0}: {1}", i, _items[i].Name);
            Debug.LogError(stringBuilder.ToString());

            return null;
        }

        return data;
    }

    // 아래부터는 Event 처리에 관한 메서드.

    void OnEvent(EvntGameGetMapItem e)
    {
        if (_item == null)
            return;

        FloatingItemController ctrl = _item.GetComponent<FloatingItemController>();
        // Only the event for this spot's own item counts. The item returns itself to the pool, so
        // the reference is dropped without RemoveItem.
        if (ctrl != null && ctrl.Identifier == e.Identifier)
        {
            _item = null;
            _comsumed = true;
        }
    }
}
