// Stand-in for the Unity engine: Quaternion.
using System;
namespace UnityEngine
{
    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        // Unity's order: z, then x, then y (angles in degrees)
        public static Quaternion Euler(Vector3 e)
        {
            float d = MathF.PI / 360f;
            float cx = MathF.Cos(e.x * d), sx = MathF.Sin(e.x * d), cy = MathF.Cos(e.y * d), sy = MathF.Sin(e.y * d), cz = MathF.Cos(e.z * d), sz = MathF.Sin(e.z * d);
            return new Quaternion(sx * cy * cz + cx * sy * sz, cx * sy * cz - sx * cy * sz, cx * cy * sz - sx * sy * cz, cx * cy * cz + sx * sy * sz);
        }
    }
}
