// Stand-in for the Unity engine: UnityEngine.UI (Graphic, Image, Text, Selectable, Button, ScrollRect); nothing is drawn.
using UnityEngine.Events;
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
        public void SetNativeSize()
        {
            if (sprite != null) ((RectTransform)transform).sizeDelta = sprite.rect.size;
        }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        /// <summary>
        /// Always the Image on this same object and read-only, while in Unity it is the settable
        /// target graphic, which can sit on another object.
        /// </summary>
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
