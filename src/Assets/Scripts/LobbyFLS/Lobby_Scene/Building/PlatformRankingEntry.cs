/*
 * Fills one pooled row of a platform ranking list. The caller sets Mine, UserID, Ranking and
 * Score, and then OnUsed formats the rank and viewer texts and picks a background sprite and text
 * colours depending on whether the row is the player's own. The selection and pointer handlers do
 * nothing, so the row is display-only.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 플랫폼 랭킹 항목
/// </summary>
public class PlatformRankingEntry : SelectionEntry, IPointerDownHandler, IPointerClickHandler
{
    #region Public Variables
    public Sprite MySprite;
    public Sprite OthersSprite;

    /// <summary>
    /// These fields are hidden from the inspector and must be set in code before OnUsed, which
    /// reads them.
    /// </summary>
    [HideInInspector]
    public bool Mine;
    [HideInInspector]
    public string UserID;
    [HideInInspector]
    public int Ranking;
    [HideInInspector]
    public int Score;
    #endregion

    #region Variables
    private UnityEngine.UI.Image _imgBackground;
    private TMPro.TextMeshProUGUI _txtRanking;
    private TMPro.TextMeshProUGUI _txtViewerCount;
    #endregion

    /// <summary>
    /// <see cref="SelectionEntry.Awake()"/>
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _imgBackground = GetComponent<UnityEngine.UI.Image>();

        var tsfm = transform.FindChild("Ranking");
        if (tsfm != null)
            _txtRanking = tsfm.GetComponent<TMPro.TextMeshProUGUI>();

        tsfm = transform.FindChild("Viewer Count");
        if (tsfm != null)
            _txtViewerCount = tsfm.GetComponent<TMPro.TextMeshProUGUI>();
    }

    /// <summary>
    /// <see cref="ObjectPoolEntry.OnUsed(UnityEngine.Transform)"/>
    /// </summary>
    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        var sb = ResourceManager.Instance.StringBuilder;
        // Without the shared StringBuilder, this returns before the texts and background are set,
        // so the values from the previous use stay visible.
        if (sb == null)
            return;

        if (_txtRanking != null)
        {
            // Black text goes on the player's own row and white on others, matching the two
            // background sprites.
            var userIDColor = Mine ? "#000000" : "#ffffff";

            sb.Length = 0;
            // Ranking is zero-based, so Ranking 0 prints as "#1", followed by the user ID in a
            // smaller, coloured tag. N0 adds group separators, so a rank of 1234 prints as "1,234"
            // under an English culture.
            sb.AppendFormat("#{0:N0} <size=-2><color={1}>{2}</color></size>", Ranking + 1, userIDColor, UserID);

            _txtRanking.SetText(sb.ToString());
        }

        if (_txtViewerCount != null)
        {
            sb.Length = 0;
            // An inline TextMesh Pro sprite tag is placed before the score, which is formatted
            // with group separators.
            sb.AppendFormat("<sprite=12>{0:N0}", Score);

            _txtViewerCount.SetText(sb.ToString());
            _txtViewerCount.color = Mine ? Color.black : Color.white;
        }

        // 배경
        if (_imgBackground != null)
        {
            if (Mine)
            {
                _imgBackground.sprite = MySprite;
            }
            else
            {
                _imgBackground.sprite = OthersSprite;
            }
        }
    }

    /// <summary>
    /// <see cref="SelectionEntry.OnSelected"/>
    /// </summary>
    public override void OnSelected()
    {
    }

    /// <summary>
    /// <see cref="SelectionEntry.OnDeselected"/>
    /// </summary>
    public override void OnDeselected()
    {
    }

    /// <summary>
    /// IPointerDownHandler.OnPointerDown
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    /// <summary>
    /// IPointerClickHandler.OnPointerClick
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
    }
}
