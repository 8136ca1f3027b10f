/*
 * Pooled floating label that follows the vehicle's screen position and rises above it, then
 * returns itself to the pool after ShowingDuration seconds. Type must be set before OnUsed, which
 * uses it to pick the localised title, its colour and the background child to show.
 */
using UnityEngine;
using TMPro;

public class InGameFloatingActionFeedback : ObjectPoolEntry
{
    public Vector2 StartOffset;

    Transform _trBackgrounds;
    RectTransform _rttr;
    RectTransform _rttrCanvas3D;
    TextMeshProUGUI _txtTitle;

    [HideInInspector]
    public Common.ActionFeedbackType Type;
    [HideInInspector]
    public int Int1;
    [HideInInspector]
    public float Float1;

    /// <summary>
    /// Per-use animation state, reset in OnUsed so a reused entry starts again from zero time and
    /// zero rise.
    /// </summary>
    float _timeElapsed = 0f;
    float _deceleration = 0f;
    float _moveAmount = 0f;

    public float ShowingDuration = 1f;
    public float MoveSpeed = 150f;
    public float MoveMinSpeed = 50f;
    public float MoveDeceleration = 80f;

    protected override void Awake()
    {
        base.Awake();

        _rttr = transform as RectTransform;
        _rttrCanvas3D = UIManager.Instance.RttrCanvas3D;
        _trBackgrounds = transform.FindChild("Backgrounds");

        Transform title = transform.FindChild("Text");

        if (title != null)
            _txtTitle = title.GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        _timeElapsed += Time.deltaTime;

        // Goes back to the pool once the time is exceeded. It returns at once so that no position
        // update runs after release.
        if (_timeElapsed > ShowingDuration)
        {
            ObjectPoolManager.Instance.ReturnGameObject(gameObject);
            return;
        }

        UpdatePosition();
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        _timeElapsed = 0f;
        _deceleration = 0f;
        _moveAmount = 0f;

        // With Type None the title and background are not touched, so they still show whatever the
        // previous use set.
        if (Type == Common.ActionFeedbackType.None)
            return;

        UpdateTitle();
        UpdateBackground();
    }

    void UpdateTitle()
    {
        if (_txtTitle == null)
            return;

        GameDataEditor.GDEActionFeedbackData data = CoreManager.Instance.GetActionFeedbackData(Type);

        if (data == null)
            return;

        string title = I2.Loc.ScriptLocalization.Get(data.title);

        if (string.IsNullOrEmpty(title) == true)
            return;

        _txtTitle.color = GetTextColor();
        _txtTitle.SetText(title);
    }

    void UpdateBackground()
    {
        if (_trBackgrounds == null)
            return;

        string category = GameLogicUtility.GetActionCategory(Type).ToString();

        // Enables only the background child whose name equals the action category's enum name, and
        // disables all the others.
        for (int i = 0; i < _trBackgrounds.childCount; ++i)
        {
            Transform child = _trBackgrounds.GetChild(i);

            if (child == null)
                continue;

            if (child.gameObject != null)
            {
                child.gameObject.SetActive(child.name.Equals(category));
            }
        }
    }

    void UpdatePosition()
    {
        // Rise speed is MoveSpeed minus the built-up deceleration, floored at MoveMinSpeed. With
        // the defaults it goes from 150 down by 80/s, reaching 70 after the 1 s lifetime, for a
        // total rise of about 150 − 40 = 110 units.
        _deceleration += Time.deltaTime * MoveDeceleration;
        float moveMount = Mathf.Max(MoveSpeed - _deceleration, MoveMinSpeed) * Time.deltaTime;

        _moveAmount += moveMount;

        Vector3 position = GameManager.Instance.GetVehiclePosition();
        // Projects the vehicle's world position to the screen with the main camera, then into the
        // 3D canvas's local space. The null camera argument is how Unity's utility handles a
        // screen-space overlay canvas.
        Vector2 canvasPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, position);

        Vector2 localPosition = Vector2.zero;

        // If the conversion fails, the label keeps last frame's position, but _moveAmount has
        // already grown for this frame.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rttrCanvas3D, canvasPosition, null, out localPosition) == false)
            return;

        _rttr.localPosition = localPosition + StartOffset + new Vector2(0f, _moveAmount);
    }

    Color GetTextColor()
    {
        GameDataEditor.GDEActionFeedbackData data = CoreManager.Instance.GetActionFeedbackData(Type);

        if (data == null)
            return Color.white;

        // Groups 1–3 each have their own colour. Any other group gives black, and missing data
        // gives white.
        switch (data.group)
        {
            case 1:
                return new Color32(114, 255, 0, 255);

            case 2:
                return new Color32(219, 133, 255, 255);

            case 3:
                return new Color32(255, 74, 74, 255);
        }

        return Color.black;
    }
}
