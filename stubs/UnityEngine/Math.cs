// Stand-in for Unity's maths types (Vector2/3/4, Quaternion, Mathf, Random, Color): System.Numerics does the work.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => default;
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        /// <summary>
        /// Any index other than 0 or 1 gives z, and the indexer is read-only; Unity throws
        /// IndexOutOfRangeException outside 0 to 2 and also allows setting.
        /// </summary>
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public float magnitude => ((N.Vector3)this).Length();
        public float sqrMagnitude => ((N.Vector3)this).LengthSquared();
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
        public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => N.Vector3.Add(a, b);
        public static Vector3 operator -(Vector3 a, Vector3 b) => N.Vector3.Subtract(a, b);
        public static Vector3 operator -(Vector3 a) => -(N.Vector3)a;
        public static Vector3 operator *(Vector3 a, float f) => (N.Vector3)a * f;
        public static Vector3 operator *(float f, Vector3 a) => (N.Vector3)a * f;
        public static Vector3 operator /(Vector3 a, float f) => (N.Vector3)a / f;
        /// <summary>
        /// This is exact component-wise equality; Unity's == treats vectors that differ by a tiny
        /// amount as equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => ((N.Vector3)a).Equals(b);
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a, b);
        public static Vector3 Scale(Vector3 a, Vector3 b) => (N.Vector3)a * b;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => N.Vector3.Lerp(a, b, Mathf.Clamp01(t));
        /// <summary>
        /// A zero normal divides by zero here and gives NaN components; Unity returns the vector
        /// unchanged when the normal's squared length is near zero.
        /// </summary>
        public static Vector3 ProjectOnPlane(Vector3 v, Vector3 normal) => v - normal * (Dot(v, normal) / Dot(normal, normal));
        public static Vector3 ClampMagnitude(Vector3 v, float max) => v.sqrMagnitude > max * max ? v.normalized * max : v;

        public override bool Equals(object o) => o is Vector3 v && v == this;
        public override int GetHashCode() => ((N.Vector3)this).GetHashCode();
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        private N.Quaternion q;

        public static Quaternion identity => new Quaternion { q = N.Quaternion.Identity };

        // Unity's order: z, then x, then y; the same as yaw-pitch-roll.
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad) };

        public static Quaternion Inverse(Quaternion r) => new Quaternion { q = N.Quaternion.Inverse(r.q) };
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };
        public static Vector3 operator *(Quaternion r, Vector3 v) => N.Vector3.Transform(v, r.q);

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * Vector3.forward;
                Vector3 r = this * Vector3.right;
                Vector3 u = this * Vector3.up;
                return new Vector3(Degrees(MathF.Asin(Mathf.Clamp(-f.y, -1, 1))), Degrees(MathF.Atan2(f.x, f.z)), Degrees(MathF.Atan2(r.y, u.y)));
            }
        }

        private static float Degrees(float radians) => (radians * Mathf.Rad2Deg % 360 + 360) % 360;

        public override string ToString() => eulerAngles.ToString();
    }

    public struct Color
    {
        public float r, g, b, a;

        public static Color green => new Color { g = 1, a = 1 };
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;
        public const float Rad2Deg = 180 / MathF.PI;

        public static float Clamp(float value, float min, float max) => MathF.Min(MathF.Max(value, min), max);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Clamp01(float value) => Clamp(value, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static int RoundToInt(float f) => (int)MathF.Round(f);
        public static float DeltaAngle(float current, float target) => ((target - current) % 360 + 540) % 360 - 180;

        // A critically damped spring towards the target angle, over Time.deltaTime.
        public static float SmoothDampAngle(float current, float target, ref float velocity, float smoothTime)
        {
            target = current + DeltaAngle(current, target);
            float omega = 2f / MathF.Max(0.0001f, smoothTime);
            float x = omega * Time.deltaTime;
            float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target;
            float temp = (velocity + omega * change) * Time.deltaTime;
            velocity = (velocity - omega * temp) * decay;
            return target + (change + temp) * decay;
        }
    }

    public static class Random
    {
        private static readonly System.Random rng = new System.Random();

        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;
    }
}
