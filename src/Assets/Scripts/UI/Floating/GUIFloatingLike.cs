/*
 * Shows a pooled "+Count" label that follows a world point projected onto the 3D UI canvas, pops
 * in by scaling, and returns itself to the object pool after a few seconds. Callers should set
 * Position and Count before OnUsed, which places the label and formats its text from them. After
 * that, Update counts elapsed time and LateUpdate re-projects Position every frame.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class GUIFloatingLike : ObjectPoolEntry
{
    [HideInInspector] public Vector3 Position;
    [HideInInspector] public int Count;

    private RectTransform _rttr;

    private TextMeshProUGUI _txtCount;

    private float _timeElapsed;

    /// <summary>
    /// Extra canvas-local shift, 50 units up from the projected point.
    /// </summary>
    private readonly Vector2 _kOffset = new Vector2(0.0f, 50.0f);
    private readonly float _kStartScale = 0.5f;
    private readonly float _kExpandScale = 1.5f;
    private readonly float _kExpandDuration = 0.1f;
    private readonly float _kContractScale = 1.0f;
    private readonly float _kContractDuration = 0.05f;
    /// <summary>
    /// Seconds after OnUsed before the label goes back to the pool.
    /// </summary>
    private readonly float _kDestructionTime = 3.0f;

    protected override void Awake()
    {
        base.Awake();

        _rttr = transform as RectTransform;

        Transform t;

        t = transform.FindChild("Count");

        if (t != null)
        {
            _txtCount = t.GetComponent<TextMeshProUGUI>();
        }
    }

    private void Update()
    {
        if (UpdateDestructionTime())
        {
            ObjectPoolManager.Instance.ReturnGameObject(gameObject);

            return;
        }
    }

    private void LateUpdate()
    {
        CalculatePosition();
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // Pooled instances are reused, so the timer must restart on each use.
        _timeElapsed = 0.0f;

        CalculatePosition();

        var str = GameManager.Instance.StringBuilder;

        if(_txtCount != null
            && str != null)
        {
            // The builder is shared through GameManager, so it is cleared first; Count 3 gives
            // "+3".
            str.Length = 0;

            str.AppendFormat("+{0}", Count);

            _txtCount.SetText(str.ToString());
        }

        StartCoroutine(PopUpProcess());
    }

    private bool UpdateDestructionTime()
    {
        _timeElapsed += Time.deltaTime;

        // Strict comparison, so the label is returned on the first frame after 3.0 seconds have
        // passed.
        if (_timeElapsed > _kDestructionTime)
            return true;

		return false;
    }

    private void CalculatePosition()
    {
        var canvas = UIManager.Instance.RttrCanvas3D;
        Vector2 pos = RectTransformUtility.WorldToScreenPoint(Camera.main, Position);
        Vector2 offset = Vector2.zero;

        // If the point cannot be mapped into the canvas rectangle, the label keeps its previous
        // position.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, pos, null, out offset))
        {
            return;
        }

        _rttr.localPosition = offset + _kOffset;
    }

    private IEnumerator PopUpProcess()
    {
        if(_rttr == null)
        {
            yield break;
        }

        float ratio = 0.0f;

        while (ratio < 1.0f)
        {
            // Each frame adds deltaTime/0.1, so the expansion takes about 0.1 seconds (six frames
            // at 60 fps); Mathf.Lerp clamps any overshoot past 1.
            ratio += Time.deltaTime * (1.0f / _kExpandDuration);
            float scale = Mathf.Lerp(_kStartScale, _kExpandScale, ratio);

            _rttr.localScale = Vector3.one * scale;

            yield return null;
        }

        // Snaps to the exact target, since the last frame may overshoot.
        _rttr.localScale = Vector3.one * _kExpandScale;

        ratio = 0.0f;

        while (ratio < 1.0f)
        {
            ratio += Time.deltaTime * (1.0f / _kContractDuration);
            float scale = Mathf.Lerp(_kExpandScale, _kContractScale, ratio);

            _rttr.localScale = Vector3.one * scale;

            yield return null;
        }

        _rttr.localScale = Vector3.one * _kContractScale;
    }
}
