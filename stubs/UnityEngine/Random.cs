// Stand-in for the Unity engine: the global random generator.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random sRandom = new System.Random();

        // 0..1, both ends included.
        public static float value { get { return (float)(sRandom.Next(0, int.MaxValue) / (double)(int.MaxValue - 1)); } }

        // Max included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // Max excluded (min returned when they are equal).
        public static int Range(int min, int max)
        {
            return min == max ? min : (int)(min + (long)(sRandom.NextDouble() * ((long)max - min)));
        }

        public static Vector2 insideUnitCircle
        {
            get { while (true) { var p = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); if (p.sqrMagnitude <= 1f) return p; } }
        }

        public static Vector3 insideUnitSphere
        {
            get { while (true) { var p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); if (p.sqrMagnitude <= 1f) return p; } }
        }
    }
}
