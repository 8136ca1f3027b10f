/*
 * Reads the player's status values from CoreManager and writes them into the TextMeshPro labels
 * and the two selection icons of the lobby status panel. Awake looks up every label once by a
 * fixed child path and caches it. ShowPanel turns the panel and background on and then refreshes
 * every label. Each label shows a default figure followed by an additional figure in a colored
 * bracket; for a few stats the default also includes a base value from the current platform or
 * vehicle data. All text is built in the single StringBuilder from ResourceManager, which is
 * cleared before each use.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text;

/// <summary>
/// Component on the root of the status UI; every path passed to FindChild below is resolved
/// relative to its transform.
/// </summary>
public class LobbyStatus : MonoBehaviour
{
    #region Private Variables
    /// <summary>
    /// _panel and _background are shown and hidden together; if one child is missing, its field
    /// stays null and only the other is toggled.
    /// </summary>
    private GameObject _panel;
    private GameObject _background;
    // Current Selections
    private Image _imgPlatformIcon;
    /// <summary>
    /// Each label field stays null when its child or component is missing, and every Update method
    /// then skips that label.
    /// </summary>
    private Image _imgVehicleIcon;
    // Commission
    private TextMeshProUGUI _txtCommission;
    // Viewer
    private TextMeshProUGUI _txtInitialViewerCount;
    private TextMeshProUGUI _txtMaxViewerCount;
    private TextMeshProUGUI _txtViewerIncrement;
    private TextMeshProUGUI _txtViewerInitialIncrement;
    // Action Progress
    private TextMeshProUGUI _txtAPPositive;
    private TextMeshProUGUI _txtAPLevelUpRewardIncrement;
    private TextMeshProUGUI _txtAPConditionIncrement;
    // Like
    private TextMeshProUGUI _txtLikeIncomeIncrement;
    private TextMeshProUGUI _txtLikeResultBonus;
    // Vehicle
    private TextMeshProUGUI _txtVehicleDamageIncrement;
    private TextMeshProUGUI _txtVehicleDamageDecrement;
    private TextMeshProUGUI _txtVehicleHPMax;
    private TextMeshProUGUI _txtVehicleHPRegeneration;
    private TextMeshProUGUI _txtVehicleSkillMax;
    private TextMeshProUGUI _txtVehicleSkillDuration;
    private TextMeshProUGUI _txtVehicleSkillRegeneration;
    #endregion

    #region System Methods
    /// <summary>
    /// Only caches references; the Update methods read nothing but these fields, so a renamed child
    /// leaves its field null and its label is never written.
    /// </summary>
    private void Awake()
    {
        Transform panel = this.transform.FindChild("Panel");
        if (panel != null) {
            _panel = panel.gameObject;
        }
        Transform background = this.transform.FindChild("Background");
        if (background != null) {
            _background = background.gameObject;
        }
        // None of the Initialize calls reads game data; they only look up children and components.
        InitializeCommissionPanel();
        InitializeViewersPanel();
        InitializeActionProgressPanel();
        InitializeLikePanel();
        InitializeVehiclePanel();
        InitializeCurrentVehicle();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Opens the panel and fills every label from CoreManager's values at this moment; the Update
    /// methods are private and are called only from here, so the values change only when the panel
    /// is opened again.
    /// </summary>
    public void ShowPanel()
    {
        if (_panel != null) {
            _panel.SetActive(true);
        }
        if (_background != null) {
            _background.SetActive(true);
        }
        // Each Update method writes only its own labels and clears the shared builder first, so
        // their order does not affect the result.
        UpdateCommissionPanel();
        UpdateViewersPanel();
        UpdateActionProgressPanel();
        UpdateLikePanel();
        UpdateVehiclePanel();
        UpdateCurrentSelections();
    }
    public void HidePanel()
    {
        if (_panel != null) {
            _panel.SetActive(false);
        }
        if (_background != null) {
            _background.SetActive(false);
        }
    }
    /// <summary>
    /// activeInHierarchy is false whenever a parent is inactive, so this can report closed even
    /// though _panel itself is set active; a missing panel also counts as closed.
    /// </summary>
    public bool IsOpenPanel()
    {
        if (_panel != null) {
            return _panel.activeInHierarchy;
        }

        return false;
    }
    #endregion

    #region Private Methods
    private void InitializeCommissionPanel()
    {
        // The text sits on the Count child of each status row, not on the row itself.
        Transform count = this.transform.FindChild("Panel/Status/Commission/Decrement/Count");
        if (count != null) {
            _txtCommission = count.GetComponent<TextMeshProUGUI>();
        }
    }
    private void UpdateCommissionPanel()
    {
        // The builder is a single instance taken from ResourceManager and may still hold text from
        // an earlier use, so Length = 0 clears it before each format; a null builder skips the
        // label.
        StringBuilder sb = ResourceManager.Instance.StringBuilder;

        if (_txtCommission != null && sb != null) {
            Common.UserStatusType type = Common.UserStatusType.Commission_Decrement;
            float defaultStatus = CoreManager.Instance.GetUserDefaultStatus(type);
            float additionalStatus = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            // Example: a default of 5 and an additional 2.5 give "5.0%
            // <#06A805FF>(+2.5%)</color>", and TextMeshPro draws the bracketed part in that color.
            sb.AppendFormat("{0:F1}% <#06A805FF>(+{1:F1}%)</color>", defaultStatus, additionalStatus);
            _txtCommission.SetText(sb.ToString());
        }
    }
    private void InitializeViewersPanel()
    {
        Transform initialCount = this.transform.FindChild("Panel/Status/Viewer/Initial Count/Count");
        if (initialCount != null)
        {
            _txtInitialViewerCount = initialCount.GetComponent<TextMeshProUGUI>();
        }
        Transform maxCount = this.transform.FindChild("Panel/Status/Viewer/Max Count/Count");
        if (maxCount != null)
        {
            _txtMaxViewerCount = maxCount.GetComponent<TextMeshProUGUI>();
        }
        Transform initialIncrement = this.transform.FindChild("Panel/Status/Viewer/Initial Increment/Count");
        if (initialIncrement != null)
        {
            _txtViewerInitialIncrement = initialIncrement.GetComponent<TextMeshProUGUI>();
        }
        Transform increment = this.transform.FindChild("Panel/Status/Viewer/Base Increment/Count");
        if (increment != null)
        {
            _txtViewerIncrement = increment.GetComponent<TextMeshProUGUI>();
        }
    }
    private void UpdateViewersPanel()
    {
        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        // Platform data is read once and used by the max-count and base-increment labels; when it
        // is null, the platform part counts as 0.
        GameDataEditor.GDEPlatformData currentPlatformData = CoreManager.Instance.GetCurrentPlatformData();

        if (_txtInitialViewerCount != null && sb != null) {
            Common.UserStatusType type = Common.UserStatusType.Viewer_Initial_Count;
            float defaultStatus = CoreManager.Instance.GetUserDefaultStatus(type);
            float additionalStatus = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            // The (int) casts truncate toward zero, and N0 adds the current culture's group
            // separators, e.g. 12345.8 shows as 12,345 under an English culture.
            sb.AppendFormat("{0:N0} <#06A805FF>(+{1:N0})</color>", (int)(defaultStatus), (int)(additionalStatus));
            _txtInitialViewerCount.SetText(sb.ToString());
        }

        if (_txtMaxViewerCount != null && sb != null) {
            // The platform's max_viewer is folded into the default figure, not into the bracketed
            // bonus.
            int defaultMax = ((currentPlatformData != null) ? currentPlatformData.max_viewer : 0);
            Common.UserStatusType type = Common.UserStatusType.Viewer_Max_Count;
            // Example: max_viewer 100 and a default status of 20.7 give 100 + 20 = 120; the
            // additional status is floored on its own.
            int defaultViewer = defaultMax + Mathf.FloorToInt(CoreManager.Instance.GetUserDefaultStatus(type));
            int platformViewer = Mathf.FloorToInt(CoreManager.Instance.GetUserAdditionalStatus(type));
            sb.Length = 0;
            sb.AppendFormat("{0:N0} <#06A805FF>(+{1:N0})</color>", defaultViewer, platformViewer);
            _txtMaxViewerCount.SetText(sb.ToString());
        }

        if (_txtViewerInitialIncrement != null && sb != null) {
            Common.UserStatusType type = Common.UserStatusType.Viewer_Initial_Increment;
            float defaultStatus = CoreManager.Instance.GetUserDefaultStatus(type);
            float additionalStatus = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            // Uses the same default-plus-bonus layout as above, then draws sprite 12 from the
            // TextMeshPro sprite asset and "/s" at a reduced size.
            sb.AppendFormat("{0:F1} <#06A805FF>(+{1:F1})</color> <size=-1><sprite=12>/s</size>", defaultStatus, additionalStatus);
            _txtViewerInitialIncrement.SetText(sb.ToString());
        }

        if (_txtViewerIncrement != null && sb != null) {
            float platformIncrement = ((currentPlatformData != null) ? currentPlatformData.viewer_increment : 0);
            Common.UserStatusType type = Common.UserStatusType.Viewer_Base_Increment;
            // Example: a default status of 1.0 plus a platform viewer_increment of 0.5 and an
            // additional 0.25 show as "1.5 (+0.25)"; only the bracketed figure uses two decimals.
            float defaultStatus = CoreManager.Instance.GetUserDefaultStatus(type) + platformIncrement;
            float additionalStatus = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1} <#06A805FF>(+{1:F2})</color> <size=-1><sprite=12>/10s</size>", defaultStatus, additionalStatus);
            _txtViewerIncrement.SetText(sb.ToString());
        }
    }
    private void InitializeActionProgressPanel()
    {
        // If this group is missing, all three Action Progress fields stay null; the rows below are
        // looked up relative to the group.
        Transform actionProgress = this.transform.FindChild("Panel/Status/Action Progress/");
        if (actionProgress == null) {
            return;
        }
        Transform positive = actionProgress.FindChild("Positive Increment/Count");
        if (positive != null)
        {
            _txtAPPositive = positive.GetComponent<TextMeshProUGUI>();
        }
        Transform levelUpReward = actionProgress.FindChild("Level Up Reward Increment/Count");
        if (levelUpReward != null)
        {
            _txtAPLevelUpRewardIncrement = levelUpReward.GetComponent<TextMeshProUGUI>();
        }
        Transform condition = actionProgress.FindChild("Condition Increment/Count");
        if (condition != null)
        {
            _txtAPConditionIncrement = condition.GetComponent<TextMeshProUGUI>();
        }
    }
    private void UpdateActionProgressPanel()
    {
        StringBuilder sb = ResourceManager.Instance.StringBuilder;

        // Each Action Progress label shows the default and additional values side by side for its
        // own status type; nothing is added together here.
        if (_txtAPPositive != null && sb != null) {
            Common.UserStatusType type = Common.UserStatusType.AP_Positive_Increment;
            float defaultStatus = CoreManager.Instance.GetUserDefaultStatus(type);
            float additionalStatus = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1}% <#06A805FF>(+{1:F1}%)</color>", defaultStatus, additionalStatus);
            _txtAPPositive.SetText(sb.ToString());
        }

        if (_txtAPLevelUpRewardIncrement != null && sb != null) {
            Common.UserStatusType type = Common.UserStatusType.AP_LevelUp_Reward_Increment;
            float defaultStatus = CoreManager.Instance.GetUserDefaultStatus(type);
            float additionalStatus = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1}% <#06A805FF>(+{1:F1}%)</color>", defaultStatus, additionalStatus);
            _txtAPLevelUpRewardIncrement.SetText(sb.ToString());
        }

        if (_txtAPConditionIncrement != null && sb != null) {
            Common.UserStatusType type = Common.UserStatusType.AP_Condition_Increment;
            float defaultStatus = CoreManager.Instance.GetUserDefaultStatus(type);
            float additionalStatus = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            // With no format specifier the floats print in their default form, e.g. 3 shows as "3"
            // and 2.5 as "2.5", not with a fixed number of decimals.
            sb.AppendFormat("{0} <#06A805FF>(+{1})</color>", defaultStatus, additionalStatus);
            _txtAPConditionIncrement.SetText(sb.ToString());
        }
    }
    private void InitializeLikePanel()
    {
        Transform increment = this.transform.FindChild("Panel/Status/Like/Income Increment/Count");
        if (increment != null)
        {
            _txtLikeIncomeIncrement = increment.GetComponent<TextMeshProUGUI>();
        }
        Transform bonus = this.transform.FindChild("Panel/Status/Like/Result Bonus/Count");
        if (bonus != null)
        {
            _txtLikeResultBonus = bonus.GetComponent<TextMeshProUGUI>();
        }
    }
    private void UpdateLikePanel()
    {
        StringBuilder sb = ResourceManager.Instance.StringBuilder;

        // Both Like labels use the one-decimal percent layout, e.g. 10 and 0 show as "10.0%
        // (+0.0%)".
        if (_txtLikeIncomeIncrement != null && sb != null) {
            Common.UserStatusType type = Common.UserStatusType.Like_Income_Base_Increment;
            float defaultStatus = CoreManager.Instance.GetUserDefaultStatus(type);
            float additionalStatus = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1}% <#06A805FF>(+{1:F1}%)</color>", defaultStatus, additionalStatus);
            _txtLikeIncomeIncrement.SetText(sb.ToString());
        }

        if (_txtLikeResultBonus != null && sb != null) {
            Common.UserStatusType type = Common.UserStatusType.Like_Result_Bonus;
            float defaultStatus = CoreManager.Instance.GetUserDefaultStatus(type);
            float additionalStatus = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1}% <#06A805FF>(+{1:F1}%)</color>", defaultStatus, additionalStatus);
            _txtLikeResultBonus.SetText(sb.ToString());
        }
    }
    private void InitializeVehiclePanel()
    {
        // All seven vehicle rows are resolved under this one node, so without it every vehicle
        // field stays null.
        Transform vehicle = this.transform.FindChild("Panel/Status/Vehicle");
        if (vehicle == null) {
            return;
        }
        Transform damageIncrement = vehicle.FindChild("Damage Increment/Count");
        if (damageIncrement != null)
        {
            _txtVehicleDamageIncrement = damageIncrement.GetComponent<TextMeshProUGUI>();
        }
        Transform damageDecrement = vehicle.FindChild("Damage Decrement/Count");
        if (damageDecrement != null)
        {
            _txtVehicleDamageDecrement = damageDecrement.GetComponent<TextMeshProUGUI>();
        }

        Transform hpMax = vehicle.FindChild("HP Max/Count");
        if (hpMax != null)
        {
            _txtVehicleHPMax = hpMax.GetComponent<TextMeshProUGUI>();
        }
        Transform hpRegen = vehicle.FindChild("HP Regeneration/Count");
        if (hpRegen != null)
        {
            _txtVehicleHPRegeneration = hpRegen.GetComponent<TextMeshProUGUI>();
        }
        Transform skillMax = vehicle.FindChild("Skill Max/Count");
        if (skillMax != null)
        {
            _txtVehicleSkillMax = skillMax.GetComponent<TextMeshProUGUI>();
        }
        Transform skillDuration = vehicle.FindChild("Skill Duration/Count");
        if (skillDuration != null)
        {
            _txtVehicleSkillDuration = skillDuration.GetComponent<TextMeshProUGUI>();
        }
        Transform skillRegen = vehicle.FindChild("Skill Regeneration/Count");
        if (skillRegen != null)
        {
            _txtVehicleSkillRegeneration = skillRegen.GetComponent<TextMeshProUGUI>();
        }
    }
    private void UpdateVehiclePanel()
    {
        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        // Vehicle data is read once; the HP max, skill count and skill duration labels add its
        // base values to the default status.
        GameDataEditor.GDEVehicleData currentVehicleData = CoreManager.Instance.CurrentVehicleData;

        // The two damage labels use only the status values, with the one-decimal percent layout.
        if (_txtVehicleDamageIncrement != null && sb != null) {
            Common.UserStatusType type = Common.UserStatusType.Vehicle_Attack_Damage_Increment;
            float defaultStatus = CoreManager.Instance.GetUserDefaultStatus(type);
            float additionalStatus = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1}% <#06A805FF>(+{1:F1}%)</color>", defaultStatus, additionalStatus);
            _txtVehicleDamageIncrement.SetText(sb.ToString());
        }
        if (_txtVehicleDamageDecrement != null && sb != null) {
            Common.UserStatusType type = Common.UserStatusType.Vehicle_Hit_Damage_Decrement;
            float defaultStatus = CoreManager.Instance.GetUserDefaultStatus(type);
            float additionalStatus = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1}% <#06A805FF>(+{1:F1}%)</color>", defaultStatus, additionalStatus);
            _txtVehicleDamageDecrement.SetText(sb.ToString());
        }

        // Unlike the skill-count label, this label is written only when vehicle data exists;
        // otherwise it keeps its previous text.
        if (_txtVehicleHPMax != null && sb != null && currentVehicleData != null) {
            int vehicleMax = ((currentVehicleData != null) ? currentVehicleData.max_health : 0);
            Common.UserStatusType type = Common.UserStatusType.Vehicle_HP_Max_Increment;
            // Example: max_health 500 and a default status of 50.9 give 500 + 50 = 550, printed
            // with no decimals.
            int defaultMax = vehicleMax + Mathf.FloorToInt(CoreManager.Instance.GetUserDefaultStatus(type));
            int vehicleMaxHP = Mathf.FloorToInt(CoreManager.Instance.GetUserAdditionalStatus(type));
            sb.Length = 0;
            sb.AppendFormat("{0} <#06A805FF>(+{1})</color>", defaultMax, vehicleMaxHP);
            _txtVehicleHPMax.SetText(sb.ToString());
        }
        if (_txtVehicleHPRegeneration != null && sb != null) {
            Common.UserStatusType type = Common.UserStatusType.Vehicle_HP_Regeneration;
            float defaultStatus = CoreManager.Instance.GetUserDefaultStatus(type);
            float additionalStatus = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1} <#06A805FF>(+{1:F1})</color>", defaultStatus, additionalStatus);
            _txtVehicleHPRegeneration.SetText(sb.ToString());
        }

        if (_txtVehicleSkillMax != null && sb != null) {
            // When vehicle data is null the base is 0, so only the floored status value appears as
            // the default.
            int vehicleMax = ((currentVehicleData != null) ? currentVehicleData.max_ammo_count : 0);
            Common.UserStatusType type = Common.UserStatusType.Vehicle_Skill_Max_Count;
            int defaultSkillCount = vehicleMax + Mathf.FloorToInt(CoreManager.Instance.GetUserDefaultStatus(type));
            int vehicleMaxSkill = Mathf.FloorToInt(CoreManager.Instance.GetUserAdditionalStatus(type));
            sb.Length = 0;
            sb.AppendFormat("{0} <#06A805FF>(+{1})</color>", defaultSkillCount, vehicleMaxSkill);
            _txtVehicleSkillMax.SetText(sb.ToString());
        }
        if (_txtVehicleSkillDuration != null && sb != null) {
            float vehicleActivationTime = 0f;
            // activation_time counts only for a vehicle with has_skill; otherwise the default is
            // just the status value, e.g. 0 + 1.5 shows as "1.5".
            if (currentVehicleData != null && currentVehicleData.has_skill) {
                vehicleActivationTime = currentVehicleData.activation_time;
            }
            Common.UserStatusType type = Common.UserStatusType.Vehicle_Skill_Duration_Increment;
            float defaultDuration = vehicleActivationTime + CoreManager.Instance.GetUserDefaultStatus(type);
            float vehicleSkillDuration = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            sb.AppendFormat("{0:F1} <#06A805FF>(+{1:F1})</color> s", defaultDuration, vehicleSkillDuration);
            _txtVehicleSkillDuration.SetText(sb.ToString());
        }
        if (_txtVehicleSkillRegeneration != null && sb != null) {
            Common.UserStatusType type = Common.UserStatusType.Vehicle_Skill_Regeneration;
            float defaultSkillRegen = CoreManager.Instance.GetUserDefaultStatus(type);
            float vehicleSkillRegen = CoreManager.Instance.GetUserAdditionalStatus(type);
            sb.Length = 0;
            // Prints two decimals, e.g. 0.1 shows as "0.10".
            sb.AppendFormat("{0:F2} <#06A805FF>(+{1:F2})</color>", defaultSkillRegen, vehicleSkillRegen);
            _txtVehicleSkillRegeneration.SetText(sb.ToString());
        }
    }
    /// <summary>
    /// The icons are Image components on the Current Selections children themselves, not on a Count
    /// child.
    /// </summary>
    private void InitializeCurrentVehicle()
    {
        Transform pf = this.transform.FindChild("Panel/Current Selections/Platform");
        if (pf != null)
        {
            _imgPlatformIcon = pf.GetComponent<Image>();
        }
        Transform vs = this.transform.FindChild("Panel/Current Selections/Vehicle");
        if (vs != null)
        {
            _imgVehicleIcon = vs.GetComponent<Image>();
        }
    }
    private void UpdateCurrentSelections()
    {
        GameDataEditor.GDEVehicleData currentVehicleData = CoreManager.Instance.CurrentVehicleData;
        // A null vehicle, one with an empty Key, or a missing Image leaves the vehicle icon as it
        // was.
        if (currentVehicleData != null && !string.IsNullOrEmpty(currentVehicleData.Key) && _imgVehicleIcon != null)
        {
            _imgVehicleIcon.sprite = ResourceManager.Instance.GetVehicleIcon(currentVehicleData.icon_index);
            // An owned vehicle is shown at full color; any other is tinted grey with alpha 120 of
            // 255, about 47% opacity.
            if (CoreManager.Instance.IsOwnedVehicle(currentVehicleData.Key))
            {
                _imgVehicleIcon.color = Color.white;
            } else {
                _imgVehicleIcon.color = new Color32(137, 137, 137, 120);
            }
        }
        GameDataEditor.GDEPlatformData currentPlatformData = CoreManager.Instance.GetCurrentPlatformData();
        if (currentPlatformData != null && !string.IsNullOrEmpty(currentPlatformData.Key) && _imgPlatformIcon != null)
        {
            // Only the platform sprite is set; its color is never changed here.
            _imgPlatformIcon.sprite = ResourceManager.Instance.GetPlatformIcon(currentPlatformData.icon_index);
        }
    }
    #endregion
}
