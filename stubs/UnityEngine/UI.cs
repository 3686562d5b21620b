// Stand-in for the engine's (Unity's) UI: UnityEngine.Events (UnityEvent), UnityEngine.EventSystems
// (pointer and drag handlers) and UnityEngine.UI (Image, Text, Button, Toggle, Slider, ScrollRect,
// CanvasScaler). They keep their values; nothing is drawn. A click reaches a Button only when it is
// active and interactable, and flips a Toggle.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in listeners.ToArray()) call(arg0);
        }
    }

    public class UnityEvent<T0, T1>
    {
        readonly List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();

        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var call in listeners.ToArray()) call(arg0, arg1);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        /// <summary>
        /// Always null in this stub, while Unity gives the camera that handled the press.
        /// </summary>
        public Camera pressEventCamera => null;
    }

    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        /// <summary>The sprite's size; nothing without a sprite.</summary>
        public void SetNativeSize()
        {
            if (sprite != null) ((RectTransform)transform).sizeDelta = sprite.rect.size;
        }
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // The pointer button in eventData is ignored, so any click presses here, whereas
            // Unity's Button responds only to the left button.
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool isOnValue;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        public bool isOn
        {
            get => isOnValue;
            set
            {
                if (isOnValue == value) return;
                isOnValue = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, the pointer button is not checked here, unlike Unity, which toggles
            // only on a left click.
            if (isActiveAndEnabled && interactable) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        public float value { get; set; }
    }

    public class ScrollRect : MonoBehaviour, IDragHandler
    {
        public RectTransform content;

        public float horizontalNormalizedPosition { get; set; }

        /// <summary>Follows a drag: the content's children stand side by side, as its layout puts them, and
        /// the position moves by the drag's share of the width that scrolls past the view.</summary>
        public void OnDrag(PointerEventData eventData)
        {
            var scrollable = -((RectTransform)transform).sizeDelta.x;
            foreach (RectTransform child in content) scrollable += child.sizeDelta.x;
            var move = transform.InverseTransformPoint(eventData.position) - transform.InverseTransformPoint(eventData.position - eventData.delta);
            if (scrollable > 0) horizontalNormalizedPosition -= move.x / scrollable;
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}
