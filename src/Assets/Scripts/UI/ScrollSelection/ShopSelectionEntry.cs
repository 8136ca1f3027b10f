/*
 * Shows one pooled in-app-purchase card and reports a click on it as a product selection. Awake
 * caches the child widgets by path. OnUsed fills them from the IAPData assigned beforehand: icon,
 * one of two banners, name with the total amount, bonus percentage, price from IAPManager, and a
 * no-ads badge. A click queues an EvntInputSelectShopProduct carrying the product id, while the
 * select and deselect hooks do nothing here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Text;

public class ShopSelectionEntry : SelectionEntry
    , IPointerDownHandler
    , IPointerClickHandler
{
    [HideInInspector]
    public GameDataEditor.GDEInAppPurchaseData IAPData;

    private GameObject _starBanner = null;
    private GameObject _likeBanner = null;
    private GameObject _bonus = null;
    private GameObject _noAds = null;
    private Image _imgIcon = null;
    private TextMeshProUGUI _txtName = null;
    private TextMeshProUGUI _txtPrice = null;
    private TextMeshProUGUI _txtBonus = null;

    //============================================================
    // unity methods
    //------------------------------------------------------------
    /// <summary>
    /// on awake
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Child widgets are found by fixed paths. Any missing widget stays null, and the code that
        // would fill it is skipped.
        var icon = transform.FindChild("Icon");
        if (icon != null)
            _imgIcon = icon.GetComponent<Image>();
        var noAds = transform.FindChild("No Ads");
        if (noAds != null)
            _noAds = noAds.gameObject;
        var bAmount = transform.FindChild("Bonus");
        if (bAmount != null)
            _bonus = bAmount.gameObject;
        var txtBonus = transform.FindChild("Bonus/Count");
        if (txtBonus != null)
            _txtBonus = txtBonus.GetComponent<TextMeshProUGUI>();
        var stars = transform.FindChild("Title/Star Banner");
        if (stars != null)
            _starBanner = stars.gameObject;
        var likes = transform.FindChild("Title/Like Banner");
        if (likes != null)
            _likeBanner = likes.gameObject;
        var name = transform.FindChild("Title/Name");
        if (name != null)
            _txtName = name.GetComponent<TextMeshProUGUI>();
        var price = transform.FindChild("Price/Count");
        if (price != null)
            _txtPrice = price.GetComponent<TextMeshProUGUI>();
    }

    //============================================================
    // public methods
    //------------------------------------------------------------
    /// <summary>
    /// on used
    /// </summary>
    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // Without IAPData nothing is refreshed, so a reused card keeps the previous product's
        // display.
        if (IAPData == null)
            return;

        var builder = ResourceManager.Instance.StringBuilder;
        if (_imgIcon != null)
            _imgIcon.sprite = ResourceManager.Instance.GetIAPShopItemIcon(IAPData.icon_index);
        // Exactly one of the two banners is shown: the star banner for category 1 and the like
        // banner for any other category.
        var flag_star = (IAPData.category == 1);
        if (_starBanner != null)
            _starBanner.SetActive(flag_star);
        if (_likeBanner != null)
            _likeBanner.SetActive(flag_star == false);
        if (_txtName != null)
        {
            // The shown amount includes the bonus. For example, count 1000 with bonus_count 200
            // replaces {VALUE} in the localized name with 1,200, grouped by the current culture.
            var amount = IAPData.count + IAPData.bonus_count;
            var str = I2.Loc.ScriptLocalization.Get(IAPData.name);
            _txtName.SetText(str.Replace("{VALUE}", amount.ToString("N0")));
        }
        if (IAPData.bonus_count > 0)
        {
            if (_bonus != null)
                _bonus.SetActive(true);
            if (_txtBonus != null && builder != null)
            {
                // The StringBuilder is shared through ResourceManager, so its length is reset
                // before use. A bonus_percent of 20 yields "20%".
                builder.Length = 0;
                builder.AppendFormat("{0}%", IAPData.bonus_percent);
                _txtBonus.SetText(builder.ToString());
            }
        }
        else
        {
            if (_bonus != null)
                _bonus.SetActive(false);
        }
        // The price text is fetched from IAPManager by product id.
        if (_txtPrice != null)
            _txtPrice.SetText(IAPManager.Instance.GetPrice(IAPData.id));
        // The no-ads badge shows only while CoreManager reports NoAds as false.
        if (_noAds != null)
            _noAds.SetActive(CoreManager.Instance.NoAds == false);
    }

    /// <summary>
    /// on selected
    /// </summary>
    public override void OnSelected()
    {

    }

    /// <summary>
    /// on deselected
    /// </summary>
    public override void OnDeselected()
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
       
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The product is reported on click, not on pointer down.
        SendSelectionEvent();
    }

    //============================================================
    // private methods
    //------------------------------------------------------------
    /// <summary>
    /// 상품 선택 이벤트를 보낸다.
    /// </summary>
    private void SendSelectionEvent()
    {
        var evt = EventManager.Instance.GetEvent<EvntInputSelectShopProduct>();
        if (evt == null)
            return;
        
        evt.ProductID = IAPData.id;
        EventManager.Instance.QueueEvent(evt);
    }
}
