/*
 * Stand-in for Unity's math types: Vector2, Vector3, Quaternion (angles only), Color, Mathf and
 * Random. Random is one shared generator, deterministic for a seed, so the same seed gives the
 * same sequence in every process.
 */
namespace UnityEngine {
    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public float magnitude { get { return (float)System.Math.Sqrt(x * x + y * y); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        /// <summary>t is clamped to 0..1.</summary>
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) {
            t = Mathf.Clamp01(t);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public override string ToString() {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", x, y);
        }
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        public override string ToString() {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
        }
    }

    /// <summary>Kept as Euler angles: the 2D game only turns sprites about z.</summary>
    public struct Quaternion {
        /// <summary>
        /// Unity's Quaternion stores x, y, z and w and normalizes eulerAngles to 0 to 360 when
        /// read. This stub keeps the angles exactly as set, so -90 stays -90 instead of reading
        /// back as 270.
        /// </summary>
        public Vector3 eulerAngles;

        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b) : this(r, g, b, 1) { }

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString() {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0:0.00}, {1:0.00}, {2:0.00}, {3:0.00})", r, g, b, a);
        }
    }

    public static class Mathf {
        public const float PI = (float)System.Math.PI;

        public static int Abs(int i) { return System.Math.Abs(i); }
        public static float Ceil(float f) { return (float)System.Math.Ceiling(f); }
        public static float Sin(float f) { return (float)System.Math.Sin(f); }
        public static float Cos(float f) { return (float)System.Math.Cos(f); }
        public static float Pow(float f, float p) { return (float)System.Math.Pow(f, p); }
        /// <summary>Halves round to the even number, as in Unity.</summary>
        public static float Round(float f) { return (float)System.Math.Round(f, System.MidpointRounding.ToEven); }
        public static float Clamp01(float f) { return f < 0 ? 0 : (f > 1 ? 1 : f); }
    }

    /// <summary>A xorshift generator; seed restarts the sequence.</summary>
    public static class Random {
        static int lastSeed;
        static uint s0, s1, s2, s3;

        static Random() {
            seed = System.Environment.TickCount;
        }

        public static int seed {
            get { return lastSeed; }
            set {
                lastSeed = value;
                s0 = (uint)value;
                s1 = s0 * 1812433253u + 1;
                s2 = s1 * 1812433253u + 1;
                s3 = s2 * 1812433253u + 1;
                if ((s0 | s1 | s2 | s3) == 0)
                    s3 = 1;
            }
        }

        static uint Next() {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        /// <summary>0 to 1, both included.</summary>
        public static float value { get { return (float)(Next() / (double)uint.MaxValue); } }

        /// <summary>min included, max excluded; min when the range is empty.</summary>
        public static int Range(int min, int max) {
            if (max <= min)
                return min;
            return min + (int)(Next() % (uint)(max - min));
        }
    }
}
