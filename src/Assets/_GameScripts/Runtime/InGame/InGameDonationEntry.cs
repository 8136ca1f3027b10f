/*
 * Pooled HUD entry that shows a viewer icon and a "+Count" label. IconIndex and Count must be set
 * before the pool calls OnUsed, which reads both. Example: Count 3 shows "+3".
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text;

public class InGameDonationEntry : ObjectPoolEntry
{
    [HideInInspector]
    public int IconIndex;
    [HideInInspector]
    public int Count;

    Image _imgIcon;
    TextMeshProUGUI _txtCount;

    protected override void Awake()
    {
        base.Awake();

        // The components are found by nested child path. Either may stay null, and OnUsed then
        // skips it.
        Transform count = transform.FindChild("Count/Count");

        if (count != null)
            _txtCount = count.GetComponent<TextMeshProUGUI>();

        Transform icon = transform.FindChild("Icon/Icon");

        if (icon != null)
            _imgIcon = icon.GetComponent<Image>();
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // The text is built in the shared builder after clearing it, because other code reuses the
        // same instance.
        StringBuilder builder = ResourceManager.Instance.StringBuilder;

        if (_txtCount != null && builder != null)
        {
            builder.Length = 0;
            builder.AppendFormat("+{0}", Count);
            _txtCount.SetText(builder.ToString());
        }

        if (_imgIcon != null)
        {
            _imgIcon.sprite = ResourceManager.Instance.GetViewerIcon(IconIndex);
        }
    }
}
