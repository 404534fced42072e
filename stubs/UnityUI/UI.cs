// Stand-in for Unity's UnityEngine.UI components (Text, Image, RawImage, Button, Toggle, Slider, InputField): plain, not the engine.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
        public int fontSize { get; set; } = 14;
        /// <summary>No layout: about half the font size per character.</summary>
        public float preferredWidth => value.Length * fontSize * 0.5f;
    }

    public class Image : Graphic
    {
        float fill = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp(value, 0, 1); }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    /// <summary>Setting isOn calls onValueChanged when it changes, as Unity does.</summary>
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        bool on;
        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(on); }
        }
    }

    /// <summary>Setting value (clamped, rounded with wholeNumbers) calls onValueChanged when it changes, as Unity does.</summary>
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        float v;
        public float value
        {
            get => v;
            set
            {
                float n = Mathf.Clamp(value, Mathf.Min(minValue, maxValue), System.Math.Max(minValue, maxValue));
                if (wholeNumbers) n = (float)System.Math.Round(n);
                if (n == v) return;
                v = n;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>Setting text calls no event: the host (as the user) calls onValueChanged / onEndEdit.</summary>
    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
    }
}
