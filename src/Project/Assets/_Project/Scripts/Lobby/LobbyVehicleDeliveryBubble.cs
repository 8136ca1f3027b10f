/*
 * Caches the background Image, icon Image and rarity text for a fixed number of delivery entries,
 * named "Entries/1" to "Entries/N" under this transform. The arrays use 0-based slots for entries
 * numbered from 1, and a missing entry leaves a null slot. GetRarityBackground maps a rarity to a
 * sprite from the RarityBackgrounds array, with rarity 1 mapping to element 0.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text;

public class LobbyVehicleDeliveryBubble : MonoBehaviour
{
    #region Public Variables
    /// <summary>
    /// Ordered by rarity starting at 1: element 0 is the background for rarity 1.
    /// </summary>
    public Sprite[]         RarityBackgrounds;
    #endregion

    #region Private Variables
    private Image[] _imgRarityBackgrounds;
    private Image[] _imgVehicleIcons;
    private TextMeshProUGUI[] _txtVehicleRarities;
    #endregion
    
    #region System Methods
    private void Awake()
    {
        InitializeRarityBackgrounds();
        InitializeVehicleIcons();
        InitializeRarityTexts();
    }
    private void OnEnable()
    {

    }
    #endregion

    #region Private Methods
    private void InitializeRarityBackgrounds()
    {
        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        // Without a builder the array is never created and stays null.
        if (sb == null) {
            return;
        }
        int max = Common.Globals.MaxDeliveryVehicleCount;
        // Sized to MaxDeliveryVehicleCount even if fewer entries exist.
        _imgRarityBackgrounds = new Image[max];
        for (int i = 0; i < max; i++) {
            sb.Length = 0;
            // Entry names start at 1, so i = 0 looks up "Entries/1".
            sb.AppendFormat("Entries/{0}", (i + 1));
            Transform target = this.transform.FindChild(sb.ToString());
            if (target == null) {
                continue;
            }
            _imgRarityBackgrounds[i] = target.GetComponent<Image>();
        }
    }
    private void InitializeVehicleIcons()
    {
        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        if (sb == null) {
            return;
        }
        int max = Common.Globals.MaxDeliveryVehicleCount;
        _imgVehicleIcons = new Image[max];
        for (int i = 0; i < max; i++) {
            sb.Length = 0;
            sb.AppendFormat("Entries/{0}/Icon", (i + 1));
            Transform target = this.transform.FindChild(sb.ToString());
            if (target == null) {
                continue;
            }
            _imgVehicleIcons[i] = target.GetComponent<Image>();
        }
    }
    private void InitializeRarityTexts()
    {
        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        if (sb == null) {
            return;
        }
        int max = Common.Globals.MaxDeliveryVehicleCount;
        _txtVehicleRarities = new TextMeshProUGUI[max];
        for (int i = 0; i < max; i++) {
            sb.Length = 0;
            sb.AppendFormat("Entries/{0}/Rarity", (i + 1));
            Transform target = this.transform.FindChild(sb.ToString());
            if (target == null) {
                continue;
            }
            _txtVehicleRarities[i] = target.GetComponent<TextMeshProUGUI>();
        }
    }
    private Sprite GetRarityBackground(int rarity)
    {
        if (RarityBackgrounds == null) {
            return null;
        }
        // Returns null when the array is shorter than rarity, e.g. 3 sprites and rarity 4; rarity
        // 3 maps to index 2.
        if (RarityBackgrounds.Length < rarity) {
            return null;
        }
        return RarityBackgrounds[rarity - 1];
    }
    #endregion
}
