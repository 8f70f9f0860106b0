// Stand-in for the Unity engine: Camera (orthographic; world units are screen pixels, origin at the screen centre).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize => Screen.height / 2f;
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, p.z);
    }
}
