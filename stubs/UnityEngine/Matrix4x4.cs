// Stand-in for the Unity engine: the 4x4 transform matrix.
namespace UnityEngine
{
    public struct Matrix4x4
    {
        // mRC: row R, column C (the bottom row is 0 0 0 1).
        float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23;

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 c0 = q * new Vector3(s.x, 0f, 0f), c1 = q * new Vector3(0f, s.y, 0f), c2 = q * new Vector3(0f, 0f, s.z);
            var r = new Matrix4x4();
            r.m00 = c0.x; r.m10 = c0.y; r.m20 = c0.z;
            r.m01 = c1.x; r.m11 = c1.y; r.m21 = c1.z;
            r.m02 = c2.x; r.m12 = c2.y; r.m22 = c2.z;
            r.m03 = pos.x; r.m13 = pos.y; r.m23 = pos.z;
            return r;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }
    }
}
