/*
 * Static game rules, data conversions and display strings, reading shared state from the
 * CoreManager, GameManager and ResourceManager singletons. Stat-based values start from a base,
 * such as random damage or a vehicle row's health or ammo. They then add the player's status
 * bonus, either as a percent through ApplyPercent or as a floored flat amount. Region unlock
 * progress adds platform totals through GetPlatformStatistic, where the condition code picks both
 * the scope and which total is read. The reward helpers turn a numeric reward category plus a data
 * key into an icon or a name, and return null or an empty string when a row is missing.
 */
using System;
using UnityEngine;
using GameDataEditor;
using Common;

/// <summary>
/// 게임 규칙 계산과 데이터 변환을 모아둔 도우미.
/// </summary>
public static class GameLogicUtility
{
    // 보상 카테고리 (GDE reward_N_category)
    private const int _kRewardVehicle = 1;
    private const int _kRewardPlatform = 2;
    private const int _kRewardLike = 3;
    private const int _kRewardStar = 4;
    private const int _kRewardSEQ = 5;

    // 지역 잠금해제 조건: 홀수는 지역 전체, 짝수는 플랫폼 하나 (시청자, 별, 좋아요 순)
    private const int _kUnlockRegionViewer = 1;
    /// <summary>
    /// Each platform code is its region code plus one, and GetPlatformStatistic treats each pair
    /// alike: 1 and 2 read viewers, 3 and 4 read stars.
    /// </summary>
    private const int _kUnlockPlatformViewer = 2;
    private const int _kUnlockRegionStar = 3;
    private const int _kUnlockPlatformStar = 4;
    private const int _kUnlockRegionLike = 5;
    private const int _kUnlockPlatformLike = 6;

    #region Rules

    /// <summary>
    /// Unity's int Random.Range leaves out its upper bound, so the +1 makes max_damage reachable:
    /// (10, 12) yields 10, 11 or 12.
    /// </summary>
    public static int CalculateDamage(int min_damage, int max_damage)
    {
        return UnityEngine.Random.Range(min_damage, max_damage + 1);
    }

    /// <summary>
    /// Scales damage by the player's attack bonus percent: 100 with a bonus of 25 gives 125.
    /// </summary>
    public static int CalculatePlayerAttackDamage(int damage)
    {
        return ApplyPercent(damage, UserStatusType.Vehicle_Attack_Damage_Increment);
    }

    /// <summary>
    /// Same percent scaling for like income; a negative variation keeps its sign, so -40 with a
    /// bonus of 50 becomes -60.
    /// </summary>
    public static int CalculateLike(int variation)
    {
        return ApplyPercent(variation, UserStatusType.Like_Income_Base_Increment);
    }

    /// <summary>
    /// Base health comes from the current vehicle row, or 0 when there is none. The status bonus is
    /// floored before it is added, so 300 plus 49.9 gives 349.
    /// </summary>
    public static int CalculateMaxHP()
    {
        GDEVehicleData data = CoreManager.Instance.CurrentVehicleData;
        int max_health = (data != null) ? data.max_health : 0;
        return max_health + Mathf.FloorToInt(CoreManager.Instance.GetUserStatus(UserStatusType.Vehicle_HP_Max_Increment));
    }

    /// <summary>
    /// Same shape as CalculateMaxHP, using the vehicle's max_ammo_count and the skill-count status,
    /// floored.
    /// </summary>
    public static int CalculateMaxSkillCount()
    {
        GDEVehicleData data = CoreManager.Instance.CurrentVehicleData;
        int max_count = (data != null) ? data.max_ammo_count : 0;
        return max_count + Mathf.FloorToInt(CoreManager.Instance.GetUserStatus(UserStatusType.Vehicle_Skill_Max_Count));
    }

    /// <summary>
    /// All accepts any citizen type. Citizen accepts the peaceful, hostile and police kinds but not
    /// the player. Player accepts only the player. Any other target type hits nothing.
    /// </summary>
    public static bool IsHittableAttack(ETargetType target_type, ECitizenType citizen_type)
    {
        switch (target_type)
        {
            case ETargetType.All:
                return true;
            case ETargetType.Citizen:
                return citizen_type == ECitizenType.PeacefulCitizen
                    || citizen_type == ECitizenType.HostileCitizen
                    || citizen_type == ECitizenType.Police;
            case ETargetType.Player:
                return citizen_type == ECitizenType.Player;
        }
        return false;
    }

    /// <summary>
    /// Missing feedback data counts as group 1. Group 2 maps to Devastator and 3 to Criminal; 1 or
    /// any other number falls back to Attention.
    /// </summary>
    public static ActionCategory GetActionCategory(ActionFeedbackType type)
    {
        GDEActionFeedbackData data = CoreManager.Instance.GetActionFeedbackData(type);
        int group = (data != null) ? data.group : 1;
        switch (group)
        {
            case 2:
                return ActionCategory.Devastator;
            case 3:
                return ActionCategory.Criminal;
        }
        return ActionCategory.Attention;
    }

    /// <summary>
    /// 플레이어 차량 주변 감지 반경(70m + 속도 * 0.15) 안에 있는지 검사한다.
    /// </summary>
    public static bool IsInsideActivationArea(Vector3 position)
    {
        GameManager game_manager = GameManager.Instance;
        // With no GameManager, no position counts as inside.
        if (game_manager == null)
        {
            return false;
        }

        Vector3 offset = position - game_manager.GetVehiclePosition();
        // Height is dropped so only horizontal distance counts, and squared lengths are compared
        // to avoid a square root.
        offset.y = 0.0f;
        // At speed 100 the radius is 70 + 15 = 85, so a point 80 m away across the ground is
        // inside and one 90 m away is not.
        float radius = 70.0f + game_manager.GetVehicleSpeed() * 0.15f;
        return offset.sqrMagnitude <= radius * radius;
    }

    /// <summary>
    /// By default, city objects, blocks and vehicles count as occupying space.
    /// </summary>
    public static bool IsEmptyArea(Vector3 position, float radius)
    {
        return IsEmptyArea(position, radius, LayerMask.GetMask("City Object", "Block", "Vehicle"));
    }

    /// <summary>
    /// True only when no collider on the given layers overlaps the sphere.
    /// </summary>
    public static bool IsEmptyArea(Vector3 position, float radius, int layer_mask)
    {
        return !Physics.CheckSphere(position, radius, layer_mask);
    }

    /// <summary>
    /// Region conditions (1, 3, 5) look up the region named by string_1 and add the chosen total
    /// over its five platform slots, where an empty or unknown slot adds 0. Platform conditions (2,
    /// 4, 6) read the single platform named by string_1. A missing region or an unknown condition
    /// yields 0.
    /// </summary>
    public static int CalculateRegionUnlockConditionCount(int condition, int int_1, string string_1)
    {
        switch (condition)
        {
            case _kUnlockRegionViewer:
            case _kUnlockRegionStar:
            case _kUnlockRegionLike:
                GDERegionData rd = CoreManager.Instance.GetRegionData(string_1);
                if (rd == null)
                {
                    return 0;
                }
                return GetPlatformStatistic(condition, rd.platform_id_1)
                    + GetPlatformStatistic(condition, rd.platform_id_2)
                    + GetPlatformStatistic(condition, rd.platform_id_3)
                    + GetPlatformStatistic(condition, rd.platform_id_4)
                    + GetPlatformStatistic(condition, rd.platform_id_5);
            case _kUnlockPlatformViewer:
            case _kUnlockPlatformStar:
            case _kUnlockPlatformLike:
                return GetPlatformStatistic(condition, string_1);
        }
        return 0;
    }

    #endregion Rules

    #region Conversions

    /// <summary>
    /// Any int not defined in Rarity becomes Rarity.None rather than an out-of-range enum value.
    /// The two converters below follow the same rule.
    /// </summary>
    public static Rarity ConvertToRarity(int rarity)
    {
        return Enum.IsDefined(typeof(Rarity), rarity) ? (Rarity)rarity : Rarity.None;
    }

    public static StudioEquipmentType ConvertToSEQType(int category)
    {
        return Enum.IsDefined(typeof(StudioEquipmentType), category) ? (StudioEquipmentType)category : StudioEquipmentType.None;
    }

    public static UserStatusType ConvertToUserStatus(int ability_key)
    {
        return Enum.IsDefined(typeof(UserStatusType), ability_key) ? (UserStatusType)ability_key : UserStatusType.None;
    }

    /// <summary>
    /// Rarities with no case here, None included, are drawn white.
    /// </summary>
    public static Color GetRarityColor(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.Common:
                return new Color32(200, 200, 200, 255);
            case Rarity.Rare:
                return new Color32(60, 150, 255, 255);
            case Rarity.Epic:
                return new Color32(190, 80, 255, 255);
            case Rarity.Legendary:
                return new Color32(255, 160, 0, 255);
            case Rarity.Myth:
                return new Color32(255, 60, 60, 255);
        }
        return Color.white;
    }

    #endregion Conversions

    #region Strings and icons

    /// <summary>
    /// 능력치 설명: "Viewer Max Count +500", 퍼센트 능력치는 "+5%", 지속시간은 "+1.5s".
    /// </summary>
    public static string AssembleAbilityString(UserStatusType type, float value)
    {
        // The label is the enum name with underscores turned into spaces.
        string label = type.ToString().Replace('_', ' ');
        // Percent and duration types show at most one decimal, so 5 prints as +5% and not +5.0%.
        // All other types allow up to two decimals.
        switch (type)
        {
            case UserStatusType.Commission_Decrement:
            case UserStatusType.AP_Positive_Increment:
            case UserStatusType.AP_LevelUp_Reward_Increment:
            case UserStatusType.Like_Income_Base_Increment:
            case UserStatusType.Like_Result_Bonus:
            case UserStatusType.Vehicle_Attack_Damage_Increment:
            case UserStatusType.Vehicle_Hit_Damage_Decrement:
                return string.Format("{0} +{1:0.#}%", label, value);
            case UserStatusType.Vehicle_Skill_Duration_Increment:
                return string.Format("{0} +{1:0.#}s", label, value);
        }
        return string.Format("{0} +{1:0.##}", label, value);
    }

    /// <summary>
    /// 지역 잠금해제로 풀리는 스튜디오 장비 세트 안내: "seqset_classic" -> "Classic Set".
    /// </summary>
    public static string AssembleSEQSetRewardString(string seq_set_key)
    {
        // A null or empty key gives an empty string.
        if (string.IsNullOrEmpty(seq_set_key))
        {
            return string.Empty;
        }

        // The prefix is cut only when present. A key without it is used whole, so "neon" also
        // becomes "Neon Set".
        string name = seq_set_key.StartsWith("seqset_") ? seq_set_key.Substring("seqset_".Length) : seq_set_key;
        // A key that is only the prefix leaves no letter to capitalise.
        if (name.Length == 0)
        {
            return string.Empty;
        }
        // Only the first letter is upper-cased, using the invariant culture, and the rest stays as
        // written: "seqset_city_night" gives "City_night Set".
        return string.Format("{0}{1} Set", char.ToUpperInvariant(name[0]), name.Substring(1));
    }

    /// <summary>
    /// Vehicles and platforms read their row's icon index, SEQ also converts its category to a
    /// type, and likes and stars use fixed sprites. A missing row or an unknown category gives
    /// null.
    /// </summary>
    public static Sprite GetRewardItemIcon(int category, string data_key)
    {
        switch (category)
        {
            case _kRewardVehicle:
                GDEVehicleData vehicle_data;
                if (CoreManager.Instance.GetVehicleData(data_key, out vehicle_data) && vehicle_data != null)
                {
                    return ResourceManager.Instance.GetVehicleIcon(vehicle_data.icon_index);
                }
                break;
            case _kRewardPlatform:
                GDEPlatformData platform_data = CoreManager.Instance.GetPlatformData(data_key);
                if (platform_data != null)
                {
                    return ResourceManager.Instance.GetPlatformIcon(platform_data.icon_index);
                }
                break;
            case _kRewardLike:
                return ResourceManager.Instance.LikeSprite;
            case _kRewardStar:
                return ResourceManager.Instance.StarSprite;
            case _kRewardSEQ:
                GDEStudioEquipmentData seq_data = CoreManager.Instance.GetSEQData(data_key);
                if (seq_data != null)
                {
                    return ResourceManager.Instance.GetSEQIcon(ConvertToSEQType(seq_data.category), seq_data.icon_index);
                }
                break;
        }
        return null;
    }

    /// <summary>
    /// Uses the same category switch as GetRewardItemIcon and returns the row's name, the SEQ
    /// type's enum name or a fixed word. A missing row or an unknown category gives an empty
    /// string.
    /// </summary>
    public static string GetRewardItemName(int category, string data_key)
    {
        switch (category)
        {
            case _kRewardVehicle:
                GDEVehicleData vehicle_data;
                if (CoreManager.Instance.GetVehicleData(data_key, out vehicle_data) && vehicle_data != null)
                {
                    return vehicle_data.name;
                }
                break;
            case _kRewardPlatform:
                GDEPlatformData platform_data = CoreManager.Instance.GetPlatformData(data_key);
                if (platform_data != null)
                {
                    return platform_data.name;
                }
                break;
            case _kRewardLike:
                return "Like";
            case _kRewardStar:
                return "Star";
            case _kRewardSEQ:
                GDEStudioEquipmentData seq_data = CoreManager.Instance.GetSEQData(data_key);
                if (seq_data != null)
                {
                    return ConvertToSEQType(seq_data.category).ToString();
                }
                break;
        }
        return string.Empty;
    }

    /// <summary>
    /// 좋아요와 별은 개수를, 나머지는 이름을 보여준다.
    /// </summary>
    public static string GetRewardItemName(int category, int count, string data_key)
    {
        // The count is formatted with group separators of the current culture, e.g. 12500 gives
        // "12,500" under English cultures. The data key is ignored on this path.
        if (category == _kRewardLike || category == _kRewardStar)
        {
            return count.ToString("N0");
        }
        return GetRewardItemName(category, data_key);
    }

    #endregion Strings and icons

    /// <summary>
    /// The status value is a whole percent: 10 with a bonus of 25 gives 12.5, which
    /// Mathf.RoundToInt rounds to the even 12.
    /// </summary>
    private static int ApplyPercent(int value, UserStatusType type)
    {
        float percent = CoreManager.Instance.GetUserStatus(type);
        return Mathf.RoundToInt(value * (1.0f + percent / 100.0f));
    }

    /// <summary>
    /// An empty key, or a platform with no saved info, counts as 0.
    /// </summary>
    private static int GetPlatformStatistic(int condition, string platform_key)
    {
        PlatformInfo info;
        if (string.IsNullOrEmpty(platform_key) || !CoreManager.Instance.GetPlatformInfo(platform_key, out info))
        {
            return 0;
        }

        // Viewer codes read TotalViewer and star codes read TotalStarCount. Every other code, the
        // like pair included, reads TotalLikeCount.
        switch (condition)
        {
            case _kUnlockRegionViewer:
            case _kUnlockPlatformViewer:
                return (int)info.TotalViewer;
            case _kUnlockRegionStar:
            case _kUnlockPlatformStar:
                return (int)info.TotalStarCount;
        }
        return (int)info.TotalLikeCount;
    }
}
