// Stand-in for the Unity engine: UnityEngine.EventSystems (a beginning touch goes to the topmost raycast-target Graphic's handler).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();
    }

    public class EventSystem : MonoBehaviour
    {
        void Update()
        {
            foreach (var touch in Input.touches)
                if (touch.phase == TouchPhase.Began) Press(touch.position);
        }

        // Later in the hierarchy is on top; the press goes up the parents to the first EventTrigger or Button.
        static void Press(Vector2 point)
        {
            Graphic hit = null;
            foreach (var g in Host.Scene())
                foreach (var c in g.components)
                    if (c is Graphic graphic && graphic.enabled && graphic.raycastTarget
                        && RectTransformUtility.RectangleContainsScreenPoint((RectTransform)g.transform, point, null)) hit = graphic;
            for (var t = hit?.transform; t != null; t = t.parent)
            {
                var trigger = t.GetComponent<EventTrigger>();
                if (trigger && trigger.enabled)
                {
                    // Only PointerDown entries run here; Unity also sends enter, exit, up and
                    // click events to the trigger.
                    foreach (var e in trigger.triggers)
                        if (e.eventID == EventTriggerType.PointerDown) e.callback.Invoke(new PointerEventData { position = point });
                    return;
                }
                var button = t.GetComponent<Button>();
                if (button && button.enabled)
                {
                    // The click fires when the touch begins, unlike Unity, whose Button clicks
                    // only on release over the same object.
                    button.onClick.Invoke();
                    return;
                }
            }
        }
    }
}
