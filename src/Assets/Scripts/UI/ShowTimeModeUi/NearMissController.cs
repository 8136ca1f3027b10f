/*
 * Shows a pooled near-miss marker that follows a world point on screen, pops in with a scale
 * animation, and returns itself to the pool after 3 seconds. OnUsed resets the lifetime and starts
 * the pop coroutine. Update counts the lifetime, and LateUpdate projects Position onto the 3D
 * canvas each frame.
 */
using UnityEngine;
using System.Collections;

public class NearMissController : ObjectPoolEntry
{
    [HideInInspector]
    public int Combo;
    /// <summary>
    /// World-space point the marker tracks. It is converted to canvas space in each LateUpdate.
    /// </summary>
    [HideInInspector]
    public Vector3 Position; // 화면에 나타날 위치

    RectTransform _rttr = null;
    float _timeElapsed = 0f;

    // visual animation settings
    readonly float _kStartScale = 0.5f;
    readonly float _kExpandScale = 1.5f;
    readonly float _kExpandDuration = 0.1f;
    readonly float _kContractScale = 1f;
    readonly float _kContractDuration = 0.05f;
    readonly float _kDestructionTime = 3f;

    //============================================================
    // unity method
    //------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        _rttr = transform as RectTransform;
    }

    void Update()
    {
        // Once the lifetime passes 3 seconds, the marker returns itself to the pool. OnUsed resets
        // the timer for the next use.
        if (UpdateDestructionTime())
        {
            ObjectPoolManager.Instance.ReturnGameObject(gameObject);
        }
    }

    void LateUpdate()
    {
        if (_rttr == null)
            return;

        var rttrCanvas3d = UIManager.Instance.RttrCanvas3D;
        if (rttrCanvas3d == null)
            return;

        // The world point is converted to a screen point through the main camera, then into the 3D
        // canvas rect's local space. Passing a null camera treats the canvas as screen-space
        // overlay. If the point cannot be mapped, the marker stays where it was.
        var scenePosition = RectTransformUtility.WorldToScreenPoint(Camera.main, Position);
        Vector2 localizedPosition;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rttrCanvas3d, scenePosition, null, out localizedPosition) == false)
            return;
        _rttr.localPosition = localizedPosition;
    }
    
    //============================================================
    // public method
    //------------------------------------------------------------
    /// <summary>
    /// on used
    /// </summary>
    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // 지속 시간 초기화
        _timeElapsed = 0f;

        // start animation
        StartCoroutine(PopUpProcess());
    }

    //============================================================
    // private method
    //------------------------------------------------------------
    bool UpdateDestructionTime()
    {
        _timeElapsed += Time.deltaTime;
        if (_timeElapsed > _kDestructionTime)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// pop up 코루틴
    /// </summary>
    IEnumerator PopUpProcess()
    {
        if (_transform == null)
            yield break;

        // expanding process
        var ratio = 0f;
        while (ratio < 1f)
        {
            // ratio grows by deltaTime divided by the duration. At 60 fps that is 0.0167/0.1 ≈
            // 0.17 per frame, so scaling from 0.5 to 1.5 takes about 6 frames. Mathf.Lerp clamps
            // any ratio above 1.
            ratio += Time.deltaTime * (1f / _kExpandDuration);
            var scale = Mathf.Lerp(_kStartScale, _kExpandScale, ratio);
            _rttr.localScale = Vector3.one * scale;
            yield return null;
        }

        // contracting process
        _rttr.localScale = Vector3.one * _kExpandScale;
        // The contract phase starts exactly at 1.5 and takes 0.05 seconds, about 3 frames at 60
        // fps. It ends pinned at scale 1.
        ratio = 0f;
        while (ratio < 1f)
        {
            ratio += Time.deltaTime * (1f / _kContractDuration);
            var scale = Mathf.Lerp(_kExpandScale, _kContractScale, ratio);
            _rttr.localScale = Vector3.one * scale;
            yield return null;
        }
        _rttr.localScale = Vector3.one * _kContractScale;
    }

    /// <summary>
    /// Combo에 따른 컬러를 반환한다.
    /// </summary>
    Color GetComboColor()
    {
        if (Combo < 3)
        {
            return new Color32(208, 145, 051, 255);
        }
        else if (Combo >= 3 && Combo <= 5)
        {
            return new Color32(249, 249, 249, 255);
        }
        else if (Combo >= 6 && Combo <= 9)
        {
            return new Color32(243, 246, 063, 255);
        }
        else if (Combo >= 10 && Combo <= 15)
        {
            return new Color32(101, 253, 052, 255);
        }
        else
        {
            return new Color32(038, 201, 255, 255);
        }
    }
}
