// Stand-in for the Unity engine: Renderer and SpriteRenderer (they draw nothing; bounds come from the sprite size).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Bounds bounds
        {
            get
            {
                var size = (this as SpriteRenderer)?.sprite?.rect.size ?? Vector2.zero;
                var scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * scale.x, size.y * scale.y, 0));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
