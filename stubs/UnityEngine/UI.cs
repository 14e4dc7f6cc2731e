// Stand-in for Unity's UI: events, the uGUI components the app uses, and pointer clicks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToList()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    /// <summary>What a tap reaches (Host.Tap).</summary>
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : Behaviour
    {
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text = "";
        public TextAnchor alignment;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;

        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
        public Material material;
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled) onClick.Invoke();
        }

        internal override Component CloneComponent()
        {
            Button copy = (Button)base.CloneComponent();
            copy.onClick = new ButtonClickedEvent();
            return copy;
        }
    }

    public class ToggleGroup : Behaviour { }

    /// <summary>A toggle under a ToggleGroup turns the group's others off, and can't be tapped off.</summary>
    public class Toggle : Behaviour, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        private bool on;
        public ToggleEvent onValueChanged { get; private set; } = new ToggleEvent();

        /// <summary>
        /// The group here is read from the parent's ToggleGroup and cannot be set, unlike Unity,
        /// where group is a settable property naming any ToggleGroup.
        /// </summary>
        public ToggleGroup group => transform.parent?.GetComponent<ToggleGroup>();

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (on && group != null)
                    foreach (Transform sibling in transform.parent.children.ToList())
                    {
                        Toggle other = sibling.GetComponent<Toggle>();
                        if (other != null && other != this) other.isOn = false;
                    }
                onValueChanged.Invoke(on);
            }
        }

        /// <summary>
        /// This only sets the flag, whereas Unity's SetIsOnWithoutNotify still turns the group's
        /// other toggles off, without their callbacks.
        /// </summary>
        public void SetIsOnWithoutNotify(bool value) => on = value;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled) return;
            if (on && group != null) return;
            isOn = !on;
        }

        internal override Component CloneComponent()
        {
            Toggle copy = (Toggle)base.CloneComponent();
            copy.onValueChanged = new ToggleEvent();
            return copy;
        }
    }

    public class AspectRatioFitter : Behaviour
    {
        public enum AspectMode { HeightControlsWidth }
        public AspectMode aspectMode;
        public float aspectRatio = 1;
    }
}
