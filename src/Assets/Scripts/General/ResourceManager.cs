/*
 * Acts as a scene-wide asset registry. In Awake it loads sprite sets and materials from Resources
 * folders into dictionaries and exposes lookup methods that return null on any miss. Most sprite
 * sets are keyed by their position in the array Resources.LoadAll returns; rarity sets are keyed
 * through GameLogicUtility.ConvertToRarity, and studio equipment sets are keyed by enum type or
 * material-name hash. It also prebuilds a pool of eight Vectrosity lines that callers borrow with
 * GetHCSniperLine and hand back with ReturnHCSniperLine. A shared StringBuilder is created first
 * in Awake so the loaders can use it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using Vectrosity;

/// <summary>
/// Must sit on a GameObject in the scene; Instance finds it there instead of creating one.
/// </summary>
public class ResourceManager : MonoBehaviour
{
    public Material VehicleDestroyedMaterial;
    public Material VehicleDamagedMaterial;
    public Material VehicleInvincibleMaterial;
    public Material PickedRewardMaterial;
    public Material StudioEquippedMaterial;
    public Sprite LikeSprite;
    public Sprite StarSprite;
    /// <summary>
    /// Indexed by grade through GetStarParticle, GetLikeParticle and GetViewerParticle, so grade 0
    /// is the first element.
    /// </summary>
    public Sprite[] StarParticleSprite;
    public Sprite[] LikeParticleSprite;
    public Sprite[] ViewerParticleSprite;

    /// <summary>
    /// Filled lazily by Instance.
    /// </summary>
    private static ResourceManager _instance = null;

    /// <summary>
    /// Every dictionary below stays null until Awake runs its loader, which is why each getter
    /// checks for null before looking up.
    /// </summary>
    private Dictionary<Common.Rarity, Sprite> _rarityBadges = null;
    private Dictionary<int, Sprite> _brandIcons = null;
    private Dictionary<int, Sprite> _vehicleIcons = null;
    private Dictionary<int, Sprite> _vehicleSkillIcons = null;
    private Dictionary<int, Sprite> _platformIcons = null;
    private Dictionary<int, Sprite> _platformTitleBanners = null;
    private Dictionary<int, Sprite> _seqSetIcons = null;
    private Dictionary<Common.StudioEquipmentType, Sprite> _seqCategoryIcons = null;
    /// <summary>
    /// Each non-None equipment type maps to all sprites from its own folder, and GetSEQIcon indexes
    /// into that list.
    /// </summary>
    private Dictionary<Common.StudioEquipmentType, List<Sprite>> _seqIcons = null;
    private Dictionary<Common.Rarity, Sprite> _seqRarityBars = null;
    private Dictionary<int, Sprite> _iapShopItemIcons = null;
    private Dictionary<int, Sprite> _normalViewers = null;
    private Dictionary<int, Sprite> _dailyMissionIcons = null;
    /// <summary>
    /// Only keys 1 and 2 are ever added, by LoadSkidMarkMaterials.
    /// </summary>
    private Dictionary<int, Material> _skidMarkMaterials = null;
    /// <summary>
    /// Keyed by string.GetHashCode of the material name, so lookups must hash the same name.
    /// </summary>
    private Dictionary<int, Material> _seqRoomMaterials = null;
    /// <summary>
    /// Fixed pool of eight entries built by CreateHCSniperLines; its entries are structs, so
    /// changes must be written back into the list.
    /// </summary>
    private List<HCSniperLine> _hcSniperLines = null;
    /// <summary>
    /// Shared scratch buffer that this class clears before each use; other users of the
    /// StringBuilder property should also reset Length before appending.
    /// </summary>
    private StringBuilder _sb = null;

    /// <summary>
    /// The first access searches the scene. If no ResourceManager exists it returns null and
    /// searches again on the next call. A destroyed instance compares equal to null under Unity's
    /// overloaded equality, so it triggers a fresh search as well.
    /// </summary>
    public static ResourceManager Instance
    {
        get
        {
            if (null == _instance)
            {
                _instance = (ResourceManager.FindObjectOfType(typeof(ResourceManager))) as ResourceManager;
            }
            return _instance;
        }
    }

    public StringBuilder StringBuilder
    {
        get { return _sb; }
    }

    /// <summary>
    /// _sb must be created before LoadStudioEquipmentsIcons, because that loader skips every
    /// per-type folder when _sb is null.
    /// </summary>
    void Awake()
    {
        _sb = new StringBuilder();

        LoadRarityIcons();
        LoadBrandIcons();
        LoadVehicleIcons();
        LoadVehicleSkillIcons();
        LoadPlatforms();
        LoadStudioEquipmentsIcons();
        LoadIAPShopItemIcons();
        LoadViewerIcons();
        LoadDailyMissionIcons();
        LoadSkidMarkMaterials();
        CreateHCSniperLines();
    }

    /// <summary>
    /// Rejects negative grades, a missing array and out-of-range grades. For example, with three
    /// sprites, grade 2 returns the last one and grade 3 returns null.
    /// </summary>
    public Sprite GetStarParticle(int grade)
    {
        if (0 > grade)
            return null;

        if (null == StarParticleSprite)
            return null;

        if (StarParticleSprite.Length <= grade)
            return null;

        return StarParticleSprite[grade];
    }

    public Sprite GetLikeParticle(int grade)
    {
        if (0 > grade)
            return null;

        if (null == LikeParticleSprite)
            return null;

        if (LikeParticleSprite.Length <= grade)
            return null;

        return LikeParticleSprite[grade];
    }

    public Sprite GetViewerParticle(int grade)
    {
        if (0 > grade)
            return null;

        if (null == ViewerParticleSprite)
            return null;

        if (ViewerParticleSprite.Length <= grade)
            return null;

        return ViewerParticleSprite[grade];
    }

    /**
     * GetRarityBadge()
     */
    public Sprite GetRarityBadge(Common.Rarity rarity)
    {
        if (null == _rarityBadges)
            return null;

        Sprite icon;
        if (false == _rarityBadges.TryGetValue(rarity, out icon))
            return null;

        return icon;
    }

    /**
     * LoadRarityIcons()
     */
    private void LoadRarityIcons()
    {
        _rarityBadges = new Dictionary<Common.Rarity, Sprite>();

        // Badge
        Sprite[] icons = Resources.LoadAll<Sprite>("Icons/Rarity/Badge");
        if (null != icons)
        {
            // The first sprite is stored under ConvertToRarity(1), the second under
            // ConvertToRarity(2), and so on. Dictionary.Add throws if two positions convert to the
            // same rarity.
            for (int i = 0; i < icons.Length; ++i)
                _rarityBadges.Add(GameLogicUtility.ConvertToRarity(i + 1), icons[i]);
        }
    }

    /**
     * LoadBrandIcons()
     */
    private void LoadBrandIcons()
    {
        _brandIcons = new Dictionary<int, Sprite>();

        // Thumbnails
        Sprite[] icons = Resources.LoadAll<Sprite>("Icons/Vehicle/Brand");
        if (null != icons)
        {
            // Keys are array positions 0 to n-1, so an icon_index must match where the sprite
            // lands in the loaded array.
            for (int i = 0; i < icons.Length; ++i)
                _brandIcons.Add(i, icons[i]);
        }
    }

    /**
     * GetBrandIcon()
     */
    public Sprite GetBrandIcon(int icon_index)
    {
        if (null == _brandIcons)
            return null;

        Sprite icon;
        if (false == _brandIcons.TryGetValue(icon_index, out icon))
            return null;

        return icon;
    }

    /**
     * LoadVehicleIcons()
     */
    private void LoadVehicleIcons()
    {
        _vehicleIcons = new Dictionary<int, Sprite>();

        // Thumbnails
        Sprite[] icons = Resources.LoadAll<Sprite>("Icons/Vehicle/Vehicle");
        if (null != icons)
        {
            for (int i = 0; i < icons.Length; ++i)
                _vehicleIcons.Add(i, icons[i]);
        }
    }

    /**
     * GetVehicleIcon()
     */
    public Sprite GetVehicleIcon(int icon_index)
    {
        if (null == _vehicleIcons)
            return null;

        Sprite icon;
        if (false == _vehicleIcons.TryGetValue(icon_index, out icon))
            return null;

        return icon;
    }

    /**
     * LoadVehicleSkillIcons()
     */
    private void LoadVehicleSkillIcons()
    {
        _vehicleSkillIcons = new Dictionary<int, Sprite>();

        // Thumbnails
        Sprite[] icons = Resources.LoadAll<Sprite>("Icons/Vehicle/Skill");
        if (null != icons)
        {
            for (int i = 0; i < icons.Length; ++i)
                _vehicleSkillIcons.Add(i, icons[i]);
        }
    }

    /**
     * GetVehicleSkillIcon()
     */
    public Sprite GetVehicleSkillIcon(int icon_index)
    {
        if (null == _vehicleSkillIcons)
            return null;

        Sprite icon;
        if (false == _vehicleSkillIcons.TryGetValue(icon_index, out icon))
            return null;

        return icon;
    }


    /**
    * LoadPlatforms()
    */
    private void LoadPlatforms()
    {
        // The capacity of 32 is only an initial size; both dictionaries grow past it if a folder
        // holds more sprites.
        _platformIcons = new Dictionary<int, Sprite>(32);
        _platformTitleBanners = new Dictionary<int, Sprite>(32);

        // 업로딩 플랫폼 아이콘.
        Sprite[] platform_icons = Resources.LoadAll<Sprite>("Icons/Broadcasting/Platforms/Platforms");
        if (null != platform_icons)
        {
            for (int i = 0; i < platform_icons.Length; ++i)
                _platformIcons.Add(i, platform_icons[i]);
        }

        // 업로딩 타이틀 배너.
        platform_icons = Resources.LoadAll<Sprite>("Icons/Broadcasting/Platforms/Platforms_Banner");
        if (null != platform_icons)
        {
            for (int i = 0; i < platform_icons.Length; ++i)
                _platformTitleBanners.Add(i, platform_icons[i]);
        }
    }

    /**
     * GetPlatformIcon()
     */
    public Sprite GetPlatformIcon(int icon_index)
    {
        if (null == _platformIcons)
            return null;

        Sprite icon;
        if (false == _platformIcons.TryGetValue(icon_index, out icon))
            return null;

        return icon;
    }

    /**
     * GetPlatformTitleBanner()
     */
    public Sprite GetPlatformTitleBanner(int icon_index)
    {
        if (null == _platformTitleBanners)
            return null;

        Sprite icon;
        if (false == _platformTitleBanners.TryGetValue(icon_index, out icon))
            return null;

        return icon;
    }

    /**
     * GetSEQCategoryIcon()
     */
    public Sprite GetSEQCategoryIcon(Common.StudioEquipmentType category)
    {
        if (null == _seqCategoryIcons)
            return null;

        Sprite icon;
        if (false == _seqCategoryIcons.TryGetValue(category, out icon))
            return null;

        return icon;
    }

    /**
     * GetSEQSetIcon()
     */
    public Sprite GetSEQSetIcon(int icon_index)
    {
        if (null == _seqSetIcons)
            return null;

        Sprite icon;
        if (false == _seqSetIcons.TryGetValue(icon_index, out icon))
            return null;

        return icon;
    }

    /**
     * GetSEQIcon()
     */
    public Sprite GetSEQIcon(Common.StudioEquipmentType category, int index)
    {
        if (null == _seqIcons)
            return null;

        List<Sprite> icons;
        if (false == _seqIcons.TryGetValue(category, out icons))
            return null;

        if (null == icons)
            return null;

        // Guards both ends of the list. With four sprites, index 4 or -1 returns null.
        if (0 > index || icons.Count <= index)
            return null;

        return icons[index];
    }

    /**
     * GetSEQEntryRarityBar()
     */
    public Sprite GetSEQEntryRarityBar(Common.Rarity rarity)
    {
        if (null == _seqRarityBars)
            return null;

        Sprite icon;
        if (false == _seqRarityBars.TryGetValue(rarity, out icon))
            return null;

        return icon;
    }

    /**
     * GetSEQRoomMaterial()
     */
    public Material GetSEQRoomMaterial(string key)
    {
        if (null == _seqRoomMaterials)
            return null;

        Material material;
        // The key is hashed the same way the names were hashed when stored. A null key throws on
        // GetHashCode instead of returning null.
        if (false == _seqRoomMaterials.TryGetValue(key.GetHashCode(), out material))
            return null;

        return material;
    }

    /**
     * LoadStudioEquipmentsIcons()
     */
    private void LoadStudioEquipmentsIcons()
    {
        _seqIcons = new Dictionary<Common.StudioEquipmentType, List<Sprite>>();
        _seqSetIcons = new Dictionary<int, Sprite>();
        _seqCategoryIcons = new Dictionary<Common.StudioEquipmentType, Sprite>();
        _seqRarityBars = new Dictionary<Common.Rarity, Sprite>(8);
        _seqRoomMaterials = new Dictionary<int, Material>();

        // Enum.GetValues returns values ordered by their underlying number, and both loops below
        // rely on that order.
        Common.StudioEquipmentType[] types = Enum.GetValues(typeof(Common.StudioEquipmentType)) as Common.StudioEquipmentType[];

        // 카테고리 아이콘.
        Sprite[] icons = Resources.LoadAll<Sprite>("Icons/Studio Equipment/Category");
        if (null != icons)
        {
            int index = 0;
            // One category sprite is consumed per non-None type, in enum order. With types None, A
            // and B, A gets icons[0] and B gets icons[1]. The folder must hold at least as many
            // sprites as non-None types, or icons[index] throws IndexOutOfRangeException.
            for (int i = 0; i < types.Length; ++i)
            {
                Common.StudioEquipmentType type = types[i];

                if (type.Equals(Common.StudioEquipmentType.None))
                    continue;

                _seqCategoryIcons.Add(type, icons[index++]);
            }   
        }

        // 세트 아이콘.
        icons = Resources.LoadAll<Sprite>("Icons/Studio Equipment/Set");
        if (null != icons)
        {
            for (int i = 0; i < icons.Length; ++i)
                _seqSetIcons.Add(i, icons[i]);
        }

        for (int i = 0; i < types.Length; ++i)
        {
            Common.StudioEquipmentType type = types[i];

            if (type.Equals(Common.StudioEquipmentType.None))
                continue;


            // Builds the per-type folder path from the enum name, so each non-None type needs a
            // folder under Icons/Studio Equipment named exactly like the value.
            if (null != _sb)
            {
                _sb.Length = 0;
                _sb.AppendFormat("Icons/Studio Equipment/{0}", type.ToString());

                icons = Resources.LoadAll<Sprite>(_sb.ToString());
                if (null == icons)
                    continue;

                // Copies the array into a List so GetSEQIcon can bounds-check with Count.
                List<Sprite> sprites = new List<Sprite>();
                for (int j = 0; j < icons.Length; ++j)
                    sprites.Add(icons[j]);

                _seqIcons.Add(type, sprites);
            }
        }

        // 등급 바.
        icons = Resources.LoadAll<Sprite>("Icons/Rarity/SEQ Entry");
        if (null != icons)
        {
            // Uses the same i+1 rarity mapping as the badge loader, so bars and badges line up by
            // rarity.
            for (int i = 0; i < icons.Length; ++i)
                _seqRarityBars.Add(GameLogicUtility.ConvertToRarity(i + 1), icons[i]);
        }

        // 스튜디오 룸과 관련된 머티리얼들.
        Material[] materials = Resources.LoadAll<Material>("Materials/Studio Equipments");
        if (null != materials)
        {
            for (int i = 0; i < materials.Length; ++i)
            {
                Material material = materials[i];
                // Two materials whose names share a hash code would make Add throw.
                _seqRoomMaterials.Add(material.name.GetHashCode(), material);
            }
        }
    }

    /**
     * LoadIAPShopItemIcons()
     */
    private void LoadIAPShopItemIcons()
    {
        _iapShopItemIcons = new Dictionary<int, Sprite>();

        // Thumbnails
        Sprite[] icons = Resources.LoadAll<Sprite>("Icons/Shop/Shop_Items");
        if (null != icons)
        {
            for (int i = 0; i < icons.Length; ++i)
                _iapShopItemIcons.Add(i, icons[i]);
        }
    }

    /**
     * GetIAPShopItemIcon()
     */
    public Sprite GetIAPShopItemIcon(int icon_index)
    {
        if (null == _iapShopItemIcons)
            return null;

        Sprite icon;
        if (false == _iapShopItemIcons.TryGetValue(icon_index, out icon))
            return null;

        return icon;
    }

    /**
     * LoadViewerIcons()
     */
    private void LoadViewerIcons()
    {
        _normalViewers = new Dictionary<int, Sprite>();

        // Thumbnails
        Sprite[] icons = Resources.LoadAll<Sprite>("Icons/Chat/Normal");
        if (null != icons)
        {
            for (int i = 0; i < icons.Length; ++i)
                _normalViewers.Add(i, icons[i]);
        }
    }

    /**
     * GetViewerIcon()
     */
    public Sprite GetViewerIcon(int icon_index)
    {
        if (null == _normalViewers)
            return null;

        Sprite icon;
        if (false == _normalViewers.TryGetValue(icon_index, out icon))
            return null;

        return icon;
    }

    /**
     * LoadDailyMissionIcons()
     */
    private void LoadDailyMissionIcons()
    {
        _dailyMissionIcons = new Dictionary<int, Sprite>();

        // Thumbnails
        Sprite[] icons = Resources.LoadAll<Sprite>("Icons/Mission/Daily Mission");
        if (null != icons)
        {
            for (int i = 0; i < icons.Length; ++i)
                _dailyMissionIcons.Add(i, icons[i]);
        }
    }

    /**
     * GetDailyMissionIcon()
     */
    public Sprite GetDailyMissionIcon(int icon_index)
    {
        if (null == _dailyMissionIcons)
            return null;

        Sprite icon;
        if (false == _dailyMissionIcons.TryGetValue(icon_index, out icon))
            return null;

        return icon;
    }

    private void LoadSkidMarkMaterials()
    {
        _skidMarkMaterials = new Dictionary<int, Material>();

        // Type 1 is the normal skid material and type 2 is the retro one. A material that fails to
        // load leaves its key absent, so GetSkidMarkMaterial returns null for it, just as it does
        // for any other type.
        Material material = Resources.Load<Material>("Materials/Skid_Mark_Normal");
        if (null != material)
            _skidMarkMaterials.Add(1, material);

        material = Resources.Load<Material>("Materials/Skid_Mark_Retro");
        if (null != material)
            _skidMarkMaterials.Add(2, material);
    }

    public Material GetSkidMarkMaterial(int type)
    {
        if (null == _skidMarkMaterials)
            return null;

        Material material;
        if (_skidMarkMaterials.TryGetValue(type, out material))
            return material;

        return null;
    }

    private void CreateHCSniperLines()
    {
        // All eight lines share one name, texture, material, width of 4 and continuous type. They
        // start parented under this manager and marked unused.
        _hcSniperLines = new List<HCSniperLine>(8);

        string name = "HC Sniper Line";
        Texture texture = Resources.Load<Texture>("Textures/HCSniperLine");
        Material material = Resources.Load<Material>("Materials/HCSniperLine");
        List<Vector3> points = new List<Vector3>(8);

        LineType type = LineType.Continuous;

        for (int i = 0; i < 8; ++i)
        {
            VectorLine line = new VectorLine(name, points, texture, 4f, type);
            if (null == line)
                continue;

            line.material = material;
            line.rectTransform.SetParent(transform);

            HCSniperLine hc_line = new HCSniperLine();
            hc_line.Used = false;
            hc_line.Line = line;

            _hcSniperLines.Add(hc_line);
        }
    }

    /// <summary>
    /// Hands out the first unused line and marks it used, so each line has at most one borrower.
    /// When all eight are out it returns null, and callers must handle that.
    /// </summary>
    public VectorLine GetHCSniperLine()
    {
        if (null == _hcSniperLines)
            return null;

        for (int i = 0; i < _hcSniperLines.Count; ++i)
        {
            HCSniperLine hc_line = _hcSniperLines[i];
            if (true == hc_line.Used)
                continue;

            // HCSniperLine is a struct, so hc_line is a copy. Without storing it back into the
            // list, the Used flag would not persist and the same line could be handed out twice.
            hc_line.Used = true;
            _hcSniperLines[i] = hc_line;

            return hc_line.Line;
        }

        return null;
    }

    /// <summary>
    /// Only valid after Awake has built the pool. The line is matched with Equals, marked free
    /// again and re-parented under this manager, undoing any reparenting done by the borrower. A
    /// line that is not in the pool is ignored.
    /// </summary>
    public void ReturnHCSniperLine(VectorLine line)
    {
        if (null == line)
            return;

        for (int i = 0; i < _hcSniperLines.Count; ++i)
        {
            HCSniperLine hc_line = _hcSniperLines[i];
            if (false == hc_line.Line.Equals(line))
                continue;

            hc_line.Used = false;
            hc_line.Line.rectTransform.SetParent(transform);

            // Writes the modified struct copy back into the list so the freed state sticks.
            _hcSniperLines[i] = hc_line;
            break;
        }
    }

    /// <summary>
    /// Pairs a pooled line with its borrowed flag; being a value type, every read from the list is
    /// a copy.
    /// </summary>
    private struct HCSniperLine
    {
        public bool Used;
        public VectorLine Line;
    }
}
