/*
 * Passes price queries and purchases to Store.AppStore. When the store reports a paid product, the
 * InAppPurchase record whose id equals the product id is handed to CoreManager.CompletePurchase.
 * Unpaid results grant nothing, and a product id with no matching record is ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

/// <summary>
/// 인앱 결제: 스토어의 가격을 알려 주고, 결제가 끝난 상품을 유저에게 지급한다.
/// </summary>
public class IAPManager : MonoBehaviour
{
    private static IAPManager _instance;

    public static IAPManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(IAPManager)) as IAPManager;
            }
            return _instance;
        }
    }

    public string GetPrice(string product_id)
    {
        return Store.AppStore.GetPrice(product_id);
    }

    public void Purchase(string product_id)
    {
        Store.AppStore.Purchase(product_id, OnPurchaseResult);
    }

    private void OnPurchaseResult(string product_id, bool paid)
    {
        if (!paid)
        {
            return;
        }

        List<string> keys;
        GDEDataManager.GetAllDataKeysBySchema("InAppPurchase", out keys);
        // Only the first matching record is granted; later records with the same id are never
        // reached.
        for (int i = 0; i < keys.Count; ++i)
        {
            GDEInAppPurchaseData data = new GDEInAppPurchaseData(keys[i]);
            if (data.id == product_id)
            {
                CoreManager.Instance.CompletePurchase(data);
                return;
            }
        }
    }
}
