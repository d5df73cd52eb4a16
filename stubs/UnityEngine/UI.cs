// Stand-in for the Unity engine's UI package (not Unity's code): Canvas, Image and the selectable
// controls with their values and events. Nothing is drawn; the host program or a test clicks.
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Toggle, Slider and Scrollbar raise onValueChanged only when a set changes the stored,
    /// clamped value.
    /// </summary>
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        /// <summary>
        /// Empty here; Unity resizes the image's RectTransform to the sprite's size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool value;
        public bool isOn { get => value; set { if (this.value == value) return; this.value = value; onValueChanged.Invoke(value); } }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1f;
        float current;
        public float value { get => current; set { float v = Mathf.Clamp(value, minValue, maxValue); if (current == v) return; current = v; onValueChanged.Invoke(v); } }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        float current;
        public float value { get => current; set { float v = Mathf.Clamp01(value); if (current == v) return; current = v; onValueChanged.Invoke(v); } }
    }
}
