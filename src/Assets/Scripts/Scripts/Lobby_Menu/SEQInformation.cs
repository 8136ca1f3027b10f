/*
 * Shows the chosen studio equipment's two ability lines and whether it is installed, and installs
 * it on request. Awake looks up the child text and toggle objects once by name, and each later
 * step skips any that were not found. ShowPanel must run before Activate, because it stores the
 * selected data that Activate uses. After a successful install, Activate queues a lobby event
 * carrying the category and the data, then flips the Equip and Equipped toggles through
 * UpdateEquipped.
 */
using UnityEngine;
using GameDataEditor;

/// <summary>
/// 방송국 메뉴 - 고른 스튜디오 장비의 능력치와 설치 여부. 설치 버튼(Activate)을 누르면 그 종류의 장비로 설치한다.
/// </summary>
public class SEQInformation : MonoBehaviour
{
    private TMPro.TextMeshProUGUI _txtAbility1;
    private TMPro.TextMeshProUGUI _txtAbility2;
    private GameObject _equip;
    private GameObject _equipped;

    /// <summary>
    /// Set by ShowPanel and read by Activate; while it is still null, Activate does nothing.
    /// </summary>
    private GDEStudioEquipmentData _selected;

    void Awake()
    {
        Transform tr_ability1 = transform.FindChild("Ability 1");
        if (tr_ability1 != null)
        {
            _txtAbility1 = tr_ability1.GetComponent<TMPro.TextMeshProUGUI>();
        }
        Transform tr_ability2 = transform.FindChild("Ability 2");
        if (tr_ability2 != null)
        {
            _txtAbility2 = tr_ability2.GetComponent<TMPro.TextMeshProUGUI>();
        }
        Transform tr_equip = transform.FindChild("Equip");
        if (tr_equip != null)
        {
            _equip = tr_equip.gameObject;
        }
        Transform tr_equipped = transform.FindChild("Equipped");
        if (tr_equipped != null)
        {
            _equipped = tr_equipped.gameObject;
        }
    }

    // current: 그 종류에 설치되어 있는 장비(없으면 null), selected: 고른 장비
    public void ShowPanel(GDEStudioEquipmentData current, GDEStudioEquipmentData selected)
    {
        _selected = selected;

        if (_txtAbility1 != null)
        {
            // A key of 0 or less falls back to a localized no-ability text here, but ability 2
            // below falls back to an empty string, so a single-ability item shows only one line.
            _txtAbility1.SetText(selected.ability_1_key > 0
                ? GameLogicUtility.AssembleAbilityString(GameLogicUtility.ConvertToUserStatus(selected.ability_1_key), selected.ability_1_value)
                : I2.Loc.ScriptLocalization.Get("Lobby/delivery_no_ability"));
        }
        if (_txtAbility2 != null)
        {
            _txtAbility2.SetText(selected.ability_2_key > 0
                ? GameLogicUtility.AssembleAbilityString(GameLogicUtility.ConvertToUserStatus(selected.ability_2_key), selected.ability_2_value)
                : string.Empty);
        }

        // Installed only when the category has an installed item with the same key as the selected
        // one; a null current shows the Equip button.
        UpdateEquipped(current != null && current.Key == selected.Key);
    }

    public void Activate()
    {
        // Returns with no event and no toggle change when nothing is selected or CoreManager
        // reports that the install failed.
        if (_selected == null || !CoreManager.Instance.ActivateSEQ(_selected.Key))
        {
            return;
        }

        EvntLobbyStudioActivateSEQ e = EventManager.Instance.GetEvent<EvntLobbyStudioActivateSEQ>();
        e.Category = GameLogicUtility.ConvertToSEQType(_selected.category);
        e.Data = _selected;
        EventManager.Instance.QueueEvent(e);

        UpdateEquipped(true);
    }

    /// <summary>
    /// Equip and Equipped are driven by opposite values, so when both exist exactly one of them is
    /// active.
    /// </summary>
    private void UpdateEquipped(bool equipped)
    {
        if (_equip != null)
        {
            _equip.SetActive(!equipped);
        }
        if (_equipped != null)
        {
            _equipped.SetActive(equipped);
        }
    }
}
