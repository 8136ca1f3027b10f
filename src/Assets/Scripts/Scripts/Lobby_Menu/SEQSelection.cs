/*
 * Fills a scroll list with the owned studio equipment that passes a filter, either one category or
 * one set, and reports picks through a select event. Entries are taken from the object pool by the
 * static CreateEntry and given back by ClearEntries. Each entry's GameObject name holds its data
 * key, which OnEnable and Select use to find entries again. Selecting an item marks it touched in
 * CoreManager and clears its New badge. Re-enabling the list rechecks each Equipped badge against
 * the active equipment. SEQSetSelection also uses the static helpers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using GameDataEditor;

/// <summary>
/// 방송국 메뉴 - 고른 세트(또는 종류)의 가지고 있는 스튜디오 장비 목록. 장비를 고르면 스튜디오에서 미리 보인다.
/// </summary>
public class SEQSelection : MonoBehaviour
{
    /// <summary>
    /// Pooled entries currently shown, named by their data keys.
    /// </summary>
    private readonly List<GameObject> _entries = new List<GameObject>();
    private Transform _content;

    void Awake()
    {
        // Entries go under the ScrollRect content when there is one, otherwise under this object.
        _content = GetContent(this);
    }

    // 정보 창에서 목록으로 돌아오면 설치된 장비 표시를 다시 맞춘다.
    void OnEnable()
    {
        for (int i = 0; i < _entries.Count; ++i)
        {
            // Finds the data by the entry's name; if the key no longer resolves, the Equipped
            // badge is hidden.
            GDEStudioEquipmentData data = CoreManager.Instance.GetSEQData(_entries[i].name);
            SetActive(_entries[i], "Equipped", data != null
                && CoreManager.Instance.GetActiveSingleSEQ(GameLogicUtility.ConvertToSEQType(data.category)) == data.Key);
        }
    }

    public void LoadCategorySEQEntries(Common.StudioEquipmentType category)
    {
        LoadEntries(data => GameLogicUtility.ConvertToSEQType(data.category) == category);
    }

    public void LoadSetSEQEntries(int set_id)
    {
        LoadEntries(data => data.set_id == set_id);
    }

    /// <summary>
    /// Clears the old list first, then adds one entry per SEQInfo in OwnedSEQs whose data resolves
    /// and passes the filter, in OwnedSEQs order.
    /// </summary>
    private void LoadEntries(System.Predicate<GDEStudioEquipmentData> match)
    {
        ClearEntries(_entries);

        foreach (Common.SEQInfo info in CoreManager.Instance.OwnedSEQs)
        {
            GDEStudioEquipmentData data = CoreManager.Instance.GetSEQData(info.DataKey);
            if (data == null || !match(data))
            {
                continue;
            }

            Common.StudioEquipmentType category = GameLogicUtility.ConvertToSEQType(data.category);
            // data is declared inside the loop body, so each entry's click closure selects its own
            // item.
            GameObject entry = CreateEntry("SEQ_Selection_Entry", data.Key, _content, ResourceManager.Instance.GetSEQIcon(category, data.icon_index),
                                           info.BrandNew, false, delegate { Select(data); });
            // When the pool returns null, the item is skipped and never added to _entries.
            if (entry == null)
            {
                continue;
            }

            Image rarity = FindComponent<Image>(entry, "Rarity");
            if (rarity != null)
            {
                rarity.sprite = ResourceManager.Instance.GetSEQEntryRarityBar(GameLogicUtility.ConvertToRarity(data.rarity));
            }
            // Equipped shows when this key is the active one for its category.
            SetActive(entry, "Equipped", CoreManager.Instance.GetActiveSingleSEQ(category) == data.Key);
            _entries.Add(entry);
        }
    }

    private void Select(GDEStudioEquipmentData data)
    {
        CoreManager.Instance.MarkSEQTouched(data.Key);
        // Matching is by name, so every entry with this key loses its New badge, not only the
        // clicked one.
        for (int i = 0; i < _entries.Count; ++i)
        {
            if (_entries[i].name == data.Key)
            {
                SetActive(_entries[i], "New", false);
            }
        }

        EvntLobbyStudioSelectSEQ e = EventManager.Instance.GetEvent<EvntLobbyStudioSelectSEQ>();
        e.Data = data;
        EventManager.Instance.QueueEvent(e);
    }

    // 목록들이 같이 쓰는 엔트리 처리: 풀에서 꺼내 이름(데이터 키)과 아이콘과 표시를 채우고, 누르면 on_click 을 부른다.
    public static GameObject CreateEntry(string prefab_id, string name, Transform parent, Sprite icon, bool brand_new, bool locked, UnityAction on_click)
    {
        // Returns null when the pool gives nothing for prefab_id, and every caller checks for
        // that.
        GameObject entry = ObjectPoolManager.Instance.GetGameObject(prefab_id);
        if (entry == null)
        {
            return null;
        }
        entry.name = name;
        // With worldPositionStays false, the prefab keeps its local layout under the new parent;
        // the scale is then reset to one.
        entry.transform.SetParent(parent, false);
        entry.transform.localScale = Vector3.one;

        Image img = FindComponent<Image>(entry, "Icon");
        if (img != null)
        {
            img.sprite = icon;
        }
        SetActive(entry, "New", brand_new);
        SetActive(entry, "Locked", locked);

        Button button = entry.GetComponent<Button>();
        if (button != null)
        {
            // A pooled button still holds listeners from its earlier use, so they are removed
            // before on_click is added; otherwise one click would also run old handlers.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(on_click);
        }
        return entry;
    }

    public static void ClearEntries(List<GameObject> entries)
    {
        for (int i = 0; i < entries.Count; ++i)
        {
            // Gives every entry back to the pool, then empties the list so the owner holds no
            // references to pooled objects.
            ObjectPoolManager.Instance.ReturnGameObject(entries[i]);
        }
        entries.Clear();
    }

    public static Transform GetContent(MonoBehaviour owner)
    {
        // Includes inactive children, so a hidden scroll view still supplies its content.
        ScrollRect sr = owner.GetComponentInChildren<ScrollRect>(true);
        return sr != null && sr.content != null ? sr.content : owner.transform;
    }

    private static T FindComponent<T>(GameObject entry, string path) where T : Component
    {
        // A missing child gives null rather than an error, and callers skip it.
        Transform tr = entry.transform.FindChild(path);
        return tr != null ? tr.GetComponent<T>() : null;
    }

    private static void SetActive(GameObject entry, string path, bool active)
    {
        Transform tr = entry.transform.FindChild(path);
        if (tr != null)
        {
            tr.gameObject.SetActive(active);
        }
    }
}
