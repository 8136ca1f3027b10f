/*
 * Keeps a pooled UI element pinned over a world-space point. Every LateUpdate projects Position
 * through the main camera into the local space of the UIManager's 3D canvas rect and adds Offset,
 * and OnUsed does the same once so the element starts in place. When LifeTime is positive, Update
 * counts elapsed time and hands the object back to the pool manager once it runs past; a LifeTime
 * of zero or less keeps it alive.
 */
using UnityEngine;

public class GUIFloating : ObjectPoolEntry
{
    [HideInInspector] public float LifeTime;
    [HideInInspector] public Vector3 Position;
    [HideInInspector] public Vector2 Offset;

    private RectTransform _rttr = null;
    private float _timeElapsed = 0f;

    #region Public Methods

    public GUIFloating() { }

    #endregion    

    #region Private Methods

    protected override void Awake()
    {
        base.Awake();

        this._rttr = this.transform as RectTransform;
    }

    private void Update()
    {
        if (this.LifeTime > 0)
        {
            this._timeElapsed += Time.deltaTime;

            if(_timeElapsed > this.LifeTime)
            {                
                ObjectPoolManager.Instance.ReturnGameObject(this.gameObject);
            }
        }
    }

    private void LateUpdate()
    {
        RectTransform ray_rttr = UIManager.Instance.RttrCanvas3D;
        Vector2 world_screen_pos = RectTransformUtility.WorldToScreenPoint(Camera.main, this.Position);
        Vector2 screen_local_pos = Vector2.zero;

        if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(ray_rttr, world_screen_pos, null, out screen_local_pos))
        {
            return;
        }

        this._rttr.localPosition = screen_local_pos + this.Offset;
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // Resets the timer so a reused instance gets its full LifeTime again.
        this._timeElapsed = 0f;

        RectTransform ray_rttr = UIManager.Instance.RttrCanvas3D;
        Vector2 world_screen_pos = RectTransformUtility.WorldToScreenPoint(Camera.main, this.Position);
        Vector2 screen_local_pos = Vector2.zero;

        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(ray_rttr, world_screen_pos, null, out screen_local_pos))
        {
            return;
        }

        this._rttr.localPosition = screen_local_pos + this.Offset;
    }

    #endregion
}
