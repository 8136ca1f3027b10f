using UnityEngine;

/// <summary>
/// RectTransform 확장: 다른 RectTransform 기준의 anchored position.
/// </summary>
public static class RectTransformExtension
{
    /// <summary>
    /// Extension form of MathUtility.ConvertAnchoredPosition, with from passed first.
    /// </summary>
    public static Vector2 ConvertAnchoredPosition(this RectTransform from, RectTransform to)
    {
        return MathUtility.ConvertAnchoredPosition(from, to);
    }
}
