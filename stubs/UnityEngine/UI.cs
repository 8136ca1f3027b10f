// Stand-in for Unity's UI (not the engine): RectTransform, Canvas and the UnityEngine.UI components as plain holders.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { return _anchorMin; } set { _anchorMin = value; } }
        public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; } }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

        public Vector2 pivot
        {
            get { return _pivot; }
            set
            {
                Vector2 anchored = anchoredPosition;
                _pivot = value;
                anchoredPosition = anchored;
            }
        }

        private Rect ParentRect
        {
            get
            {
                RectTransform p = parent as RectTransform;
                return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                Vector2 a = _anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot);
                return p.position + Vector2.Scale(p.size, a);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set
            {
                Vector2 p = value + AnchorReference;
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRect.size, _anchorMax - _anchorMin) + _sizeDelta;
                return new Rect(-Vector2.Scale(_pivot, size), size);
            }
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                Vector3 normal = rect.rotation * Vector3.back;
                float denominator = Vector3.Dot(ray.direction, normal);
                if (Mathf.Abs(denominator) < 1E-06f)
                {
                    return false;
                }
                float distance = Vector3.Dot(rect.position - ray.origin, normal) / denominator;
                if (distance < 0f)
                {
                    return false;
                }
                world = ray.GetPoint(distance);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        internal override void OnAttached()
        {
            RectTransform rt = transform as RectTransform;
            if (rt != null && rt.parent == null)
            {
                rt.sizeDelta = new Vector2(Screen.width, Screen.height);
                rt.localPosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component
    {
        private float _alpha = 1f;

        public void SetAlpha(float alpha) { _alpha = alpha; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private Color _color = Color.white;

        public virtual Color color { get { return _color; } set { _color = value; } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>
        /// Sets the alpha on the CanvasRenderer at once and ignores duration and ignoreTimeScale,
        /// unlike Unity, which fades the alpha over the given duration.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }

        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null)
            {
                rectTransform.anchorMax = rectTransform.anchorMin;
                rectTransform.sizeDelta = sprite.rect.size;
            }
        }
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>
        /// Returns only the interactable flag, unlike Unity, which also returns false when an
        /// enclosing CanvasGroup has interactable turned off.
        /// </summary>
        public virtual bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// Ignores eventData, so a click with any pointer button invokes onClick, unlike Unity,
        /// which reacts only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool _isOn = true;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        /// <summary>
        /// Ignores eventData, so any pointer button flips isOn, unlike Unity, which reacts only to
        /// the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float _value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;

        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v != _value)
                {
                    _value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
    }
}
