// Stand-in for the Unity engine: RectTransformUtility (screen = world + screen centre; cameras change nothing).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        static Vector2 Centre => new Vector2(Screen.width / 2f, Screen.height / 2f);

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => (Vector2)worldPoint + Centre;

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint - Centre);
            // Always true here, while Unity returns false when the screen point cannot be
            // projected onto the rectangle's plane.
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var p);
            var r = rect.rect;
            return p.x >= r.x && p.x < r.x + r.width && p.y >= r.y && p.y < r.y + r.height;
        }
    }
}
