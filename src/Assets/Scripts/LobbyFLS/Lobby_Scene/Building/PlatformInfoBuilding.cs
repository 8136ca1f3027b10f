/*
 * Runs a pooled signboard that caches the same five optional children as PlatformBuilding. Each
 * time the pool hands it out through OnUsed, it resets them to one fixed look in which only the
 * active sign is visible.
 */
using UnityEngine;

/// <summary>
/// 플랫폼 간판
/// </summary>
public class PlatformInfoBuilding : ObjectPoolEntry
{
    #region Variables
    private GameObject _selection;
    private GameObject _outline;
    private GameObject _activeSign;
    private GameObject _sign;
    private GameObject _lock;
    #endregion

    /// <summary>
    /// Awake
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        var tsfm = transform.FindChild("Selection");
        if (tsfm != null)
            _selection = tsfm.gameObject;

        tsfm = transform.FindChild("Outline");
        if (tsfm != null)
            _outline = tsfm.gameObject;

        tsfm = transform.FindChild("Active Sign");
        if (tsfm != null)
            _activeSign = tsfm.gameObject;

        tsfm = transform.FindChild("Lock");
        if (tsfm != null)
            _lock = tsfm.gameObject;

        tsfm = transform.FindChild("Sign");
        if (tsfm != null)
            _sign = tsfm.gameObject;
    }

    /// <summary>
    /// OnUsed
    /// </summary>
    public override void OnUsed(Transform parent)
    {
        // The base handling runs first, and then every visual is reset, so state from an earlier
        // use never carries over. Missing children are skipped.
        base.OnUsed(parent);

        if (_selection != null)
            _selection.SetActive(false);

        if (_outline != null)
            _outline.SetActive(false);

        if (_activeSign != null)
            _activeSign.SetActive(true);

        if (_lock != null)
            _lock.SetActive(false);

        if (_sign != null)
            _sign.SetActive(false);
    }
}
