/*
 * Builds the first studio equipment list: either one entry per set from CoreManager, or one entry
 * per equipment type from Material through Speaker. Each entry gets a filter that is used only to
 * decide its New badge, which shows when any owned brand-new item matches. Clicking an owned set
 * queues a set-select event, and clicking a type queues a category-select event. Entries come from
 * the pool and go back to it through SEQSelection's static helpers.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

/// <summary>
/// 방송국 메뉴 - 스튜디오 장비를 세트별 또는 종류별로 나눈 첫 목록. 새 장비가 든 항목에는 새 표시가 붙고, 고르면 그 장비 목록으로 넘어간다.
/// </summary>
public class SEQSetSelection : MonoBehaviour
{
    private readonly List<GameObject> _entries = new List<GameObject>();
    /// <summary>
    /// Buffer reused on each Set-mode load and filled by GetSEQSetInfos.
    /// </summary>
    private readonly List<Common.SEQSetInfo> _sets = new List<Common.SEQSetInfo>();
    private Transform _content;

    void Awake()
    {
        _content = SEQSelection.GetContent(this);
    }

    public void LoadCategoryEntries(Common.SEQSortMode sort_mode)
    {
        SEQSelection.ClearEntries(_entries);

        if (sort_mode == Common.SEQSortMode.Set)
        {
            CoreManager.Instance.GetSEQSetInfos(_sets);
            foreach (Common.SEQSetInfo info in _sets)
            {
                // Copied into locals that both the filter and the click closure capture.
                int set_id = info.SetID;
                bool owned = info.Owned;
                // Set icons are indexed from zero, so set id 1 uses icon 0. Unowned sets are shown
                // locked and ignore clicks.
                AddEntry(CreateEntry("SEQ_Set_Selection_Entry", info.DataKey, ResourceManager.Instance.GetSEQSetIcon(set_id - 1),
                                     data => data.set_id == set_id, !owned, delegate
                {
                    if (owned)
                    {
                        EvntInputSelectSEQSet e = EventManager.Instance.GetEvent<EvntInputSelectSEQSet>();
                        e.SetID = set_id;
                        EventManager.Instance.QueueEvent(e);
                    }
                }));
            }
        }
        else
        {
            // Steps through the enum by integer increment, so every value from Material through
            // Speaker gets an entry.
            for (Common.StudioEquipmentType type = Common.StudioEquipmentType.Material; type <= Common.StudioEquipmentType.Speaker; ++type)
            {
                // A for loop variable is shared across iterations, so without this copy every
                // closure would see the value left after the loop, one past Speaker.
                Common.StudioEquipmentType category = type;
                AddEntry(CreateEntry("SEQ_Category_Selection_Entry", category.ToString(), ResourceManager.Instance.GetSEQCategoryIcon(category),
                                     data => GameLogicUtility.ConvertToSEQType(data.category) == category, false, delegate
                {
                    EvntInputSelectSEQCategory e = EventManager.Instance.GetEvent<EvntInputSelectSEQCategory>();
                    e.Type = category;
                    EventManager.Instance.QueueEvent(e);
                }));
            }
        }
    }

    private GameObject CreateEntry(string prefab_id, string name, Sprite icon, System.Predicate<GDEStudioEquipmentData> contains,
                                   bool locked, UnityEngine.Events.UnityAction on_click)
    {
        bool brand_new = false;
        foreach (Common.SEQInfo info in CoreManager.Instance.OwnedSEQs)
        {
            // The && short-circuits, so the filter runs only for brand-new items; the |= keeps the
            // flag true once any item matches.
            brand_new |= info.BrandNew && contains(CoreManager.Instance.GetSEQData(info.DataKey));
        }
        return SEQSelection.CreateEntry(prefab_id, name, _content, icon, brand_new, locked, on_click);
    }

    private void AddEntry(GameObject entry)
    {
        // Null pool results are dropped, so ClearEntries never receives them.
        if (entry != null)
        {
            _entries.Add(entry);
        }
    }
}
