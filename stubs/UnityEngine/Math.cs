// Stand-in for the Unity engine's math value types (UnityEngine.Vector2, Vector3, Quaternion,
// Mathf, Rect, Color, Random): the members the game calls, with Unity's conventions (left-handed,
// degrees, Euler order Z, X, Y).
using System;

namespace UnityEngine {
  public struct Vector2 : IEquatable<Vector2> {
    public float x, y;

    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }

    public static Vector2 zero => new Vector2(0, 0);

    public float magnitude => (float) Math.Sqrt(x * x + y * y);
    public float sqrMagnitude => x * x + y * y;
    public Vector2 normalized {
      get {
        var m = magnitude;
        return m > 1e-5f ? new Vector2(x / m, y / m) : zero;
      }
    }

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
    public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

    public bool Equals(Vector2 other) => x == other.x && y == other.y;
    public override bool Equals(object obj) => obj is Vector2 && Equals((Vector2) obj);
    public override int GetHashCode() => HashCode.Combine(x, y);
    public override string ToString() => $"({x:F2}, {y:F2})";
  }

  public struct Vector3 : IEquatable<Vector3> {
    public float x, y, z;

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 right => new Vector3(1, 0, 0);
    public static Vector3 up => new Vector3(0, 1, 0);

    public float magnitude => (float) Math.Sqrt(x * x + y * y + z * z);
    public float sqrMagnitude => x * x + y * y + z * z;
    public Vector3 normalized {
      get {
        var m = magnitude;
        return m > 1e-5f ? this / m : zero;
      }
    }

    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) =>
      new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public bool Equals(Vector3 other) => x == other.x && y == other.y && z == other.z;
    public override bool Equals(object obj) => obj is Vector3 && Equals((Vector3) obj);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
  }

  public struct Quaternion {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) {
      this.x = x;
      this.y = y;
      this.z = z;
      this.w = w;
    }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    static Quaternion axis(float degrees, float ax, float ay, float az) {
      var half = degrees * Mathf.Deg2Rad / 2;
      var s = (float) Math.Sin(half);
      return new Quaternion(ax * s, ay * s, az * s, (float) Math.Cos(half));
    }

    /// <summary>Rotates about z, then x, then y, as Unity does.</summary>
    public static Quaternion Euler(float x, float y, float z) =>
      axis(y, 0, 1, 0) * axis(x, 1, 0, 0) * axis(z, 0, 0, 1);
    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

    public Vector3 eulerAngles {
      get {
        // Inverse of Euler above: R = Ry * Rx * Rz.
        var sinX = 2 * (w * x - y * z);
        float ex, ey, ez;
        if (Math.Abs(sinX) >= 0.99999f) {
          ex = (float) (Math.Sign(sinX) * Math.PI / 2);
          ey = (float) Math.Atan2(2 * (x * z - w * y) * -Math.Sign(sinX), 1 - 2 * (y * y + z * z));
          ez = 0;
        }
        else {
          ex = (float) Math.Asin(sinX);
          ey = (float) Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
          ez = (float) Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
        }
        return new Vector3(wrap(ex * Mathf.Rad2Deg), wrap(ey * Mathf.Rad2Deg), wrap(ez * Mathf.Rad2Deg));
      }
    }

    static float wrap(float degrees) {
      var d = degrees % 360f;
      if (d < 0) d += 360f;
      if (d > 359.9995f || d < 0.0005f) d = 0;
      return d;
    }

    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
      a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
      a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z
    );

    public static Vector3 operator *(Quaternion q, Vector3 v) {
      var u = new Vector3(q.x, q.y, q.z);
      var t = 2 * Vector3.Cross(u, v);
      return v + q.w * t + Vector3.Cross(u, t);
    }

    public override string ToString() => $"({x:F3}, {y:F3}, {z:F3}, {w:F3})";
  }

  public static class Mathf {
    public const float PI = (float) Math.PI;
    public const float Deg2Rad = PI / 180f;
    public const float Rad2Deg = 180f / PI;
    public const float Epsilon = float.Epsilon;

    public static float Abs(float f) => Math.Abs(f);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Sqrt(float f) => (float) Math.Sqrt(f);
    public static float Sin(float f) => (float) Math.Sin(f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * (t < 0 ? 0 : t > 1 ? 1 : t);
    public static bool Approximately(float a, float b) =>
      Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8);
  }

  public struct Rect {
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height) {
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
    }

    public float xMin => x;
    public float yMin => y;

    public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
  }

  public struct Color {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public static Color white => new Color(1, 1, 1, 1);
    public static Color black => new Color(0, 0, 0, 1);

    /// <summary>
    /// Channels must match exactly here, while Unity's Color == allows a tiny difference, as its
    /// Vector4 == does.
    /// </summary>
    public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
    public static bool operator !=(Color x, Color y) => !(x == y);
    public override bool Equals(object obj) => obj is Color && this == (Color) obj;
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
  }

  public static class Random {
    static readonly System.Random rng = new System.Random();

    /// <summary>Between 0 and 1, both included.</summary>
    public static float value {
      get { lock (rng) return (float) (rng.Next(0, 16777217) / 16777216.0); }
    }

    public static float Range(float min, float max) => min + (max - min) * value;

    public static int Range(int min, int max) {
      lock (rng) return max <= min ? min : rng.Next(min, max);
    }
  }
}
