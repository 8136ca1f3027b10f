/*
 * Base for on-screen steering widgets. Awake caches this RectTransform and the parent canvas's
 * RectTransform, and Start hides the widget. Every frame while the game is playing, the subclass's
 * UpdateControlState runs. Overrides of ShowSteering and HideSteering should call the base to keep
 * _visible in step.
 */
using UnityEngine;

/// <summary>
/// 조향 입력 GUI 의 기반. 입력은 EvntInputSteering 으로 플레이어 차량에 전달된다.
/// </summary>
public abstract class Steering : MonoBehaviour
{
    protected RectTransform _rttr;
    protected RectTransform _rttrCanvas;
    protected bool _visible;

    protected virtual void Awake()
    {
        _rttr = transform as RectTransform;

        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            // Stays null when there is no parent Canvas.
            _rttrCanvas = canvas.transform as RectTransform;
        }
    }

    protected virtual void Start()
    {
        HideSteering();
    }

    void Update()
    {
        if (!GameManager.Instance.IsPlaying)
        {
            return;
        }

        UpdateControlState();
    }

    protected abstract void UpdateControlState();

    protected virtual void ShowSteering()
    {
        _visible = true;
    }

    protected virtual void HideSteering()
    {
        _visible = false;
    }
}
