/*
 * Shows the shop panel and one page under Panel/Pages. It then fills that page with pooled entries
 * for every InAppPurchase record whose category equals the page index, after returning the
 * previous entries to the pool. Selecting a product, reported by an input event, is passed to
 * IAPManager to buy.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

//화폐 교환소: Panel/Pages 의 한 페이지를 보여 준다.
public class LobbyShop : MonoBehaviour
{
    private GameObject _panel;
    private Transform _trPages;
    /// <summary>
    /// Entries currently shown, in placement order; each entry's Index is its position in this
    /// list.
    /// </summary>
    private List<GameObject> _entries = new List<GameObject>();

    //씬이 패널을 상점 컴포넌트 다음에 붙이므로 Start 에서 찾는다.
    void Start()
    {
        Transform tr_panel = transform.FindChild("Panel");
        if (tr_panel != null)
        {
            _panel = tr_panel.gameObject;
            _trPages = tr_panel.FindChild("Pages");
        }

        EventManager.Instance.AddListener<EvntInputSelectShopProduct>(OnEvent);
    }

    public bool IsOpenPanel()
    {
        return _panel != null && _panel.activeSelf;
    }

    public void ShowPanel(int page)
    {
        if (_panel != null)
        {
            _panel.SetActive(true);
        }

        if (_trPages != null)
        {
            for (int i = 0; i < _trPages.childCount; ++i)
            {
                // Only the child whose index equals page stays active, so a page number past the
                // last child hides every page.
                _trPages.GetChild(i).gameObject.SetActive(i == page);
            }
        }

        LoadEntries(page);
    }

    public void HidePanel()
    {
        if (_panel != null)
        {
            _panel.SetActive(false);
        }
    }

    //페이지 번호와 같은 카테고리(1: 별, 2: 좋아요)의 상품들을 그 페이지에 늘어 놓는다.
    private void LoadEntries(int category)
    {
        for (int i = 0; i < _entries.Count; ++i)
        {
            ObjectPoolManager.Instance.ReturnGameObject(_entries[i]);
        }
        _entries.Clear();

        // A page index past the last page puts the entries under the shop object itself.
        Transform parent = (_trPages != null && category < _trPages.childCount) ? _trPages.GetChild(category) : transform;

        List<string> keys;
        GDEDataManager.GetAllDataKeysBySchema("InAppPurchase", out keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            GDEInAppPurchaseData data = new GDEInAppPurchaseData(keys[i]);
            if (data.category != category)
            {
                continue;
            }

            GameObject entry = ObjectPoolManager.Instance.GetGameObject("Shop_Selection_Entry");
            ShopSelectionEntry script = entry != null ? entry.GetComponent<ShopSelectionEntry>() : null;
            // An entry missing from the pool, or one without ShopSelectionEntry, is skipped.
            // Because Index is taken from the list count, the indices stay consecutive.
            if (script == null)
            {
                continue;
            }

            script.Index = _entries.Count;
            script.IAPData = data;
            script.OnUsed(parent);
            _entries.Add(entry);
        }
    }

    //고른 상품을 스토어에서 결제한다.
    private void OnEvent(EvntInputSelectShopProduct e)
    {
        IAPManager.Instance.Purchase(e.ProductID);
    }
}
