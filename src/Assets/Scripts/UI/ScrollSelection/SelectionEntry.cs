using UnityEngine;

/// <summary>
/// Base for entries placed by ScrollSelection, which raises OnSelected and OnDeselected on them.
/// </summary>
public abstract class SelectionEntry : ObjectPoolEntry
{
    [HideInInspector]
    public int Index;
    [HideInInspector]
    public float Offset;

    /// <summary>
    /// on selected
    /// </summary>
    public abstract void OnSelected();

    /// <summary>
    /// on deselected
    /// </summary>
    public abstract void OnDeselected();
}
