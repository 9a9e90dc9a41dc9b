// Stand-in for Unity's math types: Vector2/3, Quaternion, Mathf, Color, Color32, ColorUtility, Rect, Random, Ray and Physics.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
  /// <summary>
  /// Mirrors Unity's math, colour, random, ray, physics and layer APIs; Physics treats colliders as
  /// spheres, scanning Engine.LiveObjects for ray hits and overlaps and delivering trigger messages
  /// through Engine.Call.
  /// </summary>
  public struct Vector2
  {
    public float x, y;

    public Vector2(float x, float y)
    {
      this.x = x;
      this.y = y;
    }

    public static Vector2 zero { get { return new Vector2(0, 0); } }
    public static Vector2 one { get { return new Vector2(1, 1); } }
    public static Vector2 up { get { return new Vector2(0, 1); } }
    public static Vector2 down { get { return new Vector2(0, -1); } }
    public static Vector2 left { get { return new Vector2(-1, 0); } }
    public static Vector2 right { get { return new Vector2(1, 0); } }

    public float magnitude { get { return (float) Math.Sqrt(x * x + y * y); } }
    public float sqrMagnitude { get { return x * x + y * y; } }
    public Vector2 normalized { get { var m = magnitude; return m > 1e-5f ? this / m : zero; } }

    public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
    {
      t = Mathf.Clamp01(t);
      return a + (b - a) * t;
    }

    public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
    public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
    public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
    public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
    public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
    public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
    public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
    public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

    public override bool Equals(object other) { return other is Vector2 && this == (Vector2) other; }
    public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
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

    public Vector3(float x, float y) : this(x, y, 0) {}

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }
    public static Vector3 right { get { return new Vector3(1, 0, 0); } }
    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

    public float magnitude { get { return (float) Math.Sqrt(x * x + y * y + z * z); } }
    public float sqrMagnitude { get { return x * x + y * y + z * z; } }
    public Vector3 normalized { get { var m = magnitude; return m > 1e-5f ? this / m : zero; } }

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
      t = Mathf.Clamp01(t);
      return a + (b - a) * t;
    }

    public static float Dot(Vector3 a, Vector3 b)
    {
      return a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public static float Distance(Vector3 a, Vector3 b)
    {
      return (a - b).magnitude;
    }

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
      var d = target - current;
      var m = d.magnitude;
      return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
    }

    public static Vector3 Scale(Vector3 a, Vector3 b)
    {
      return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    public static Vector3 Cross(Vector3 a, Vector3 b)
    {
      return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

    public override bool Equals(object other) { return other is Vector3 && this == (Vector3) other; }
    public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
  }

  public struct Quaternion
  {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w)
    {
      this.x = x;
      this.y = y;
      this.z = z;
      this.w = w;
    }

    public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
      var n = axis.normalized;
      var h = angle * Mathf.Deg2Rad * 0.5f;
      var s = (float) Math.Sin(h);
      return new Quaternion(n.x * s, n.y * s, n.z * s, (float) Math.Cos(h));
    }

    public static Quaternion Euler(float x, float y, float z)
    {
      return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    }

    public static Quaternion Euler(Vector3 euler)
    {
      return Euler(euler.x, euler.y, euler.z);
    }

    public static Quaternion Inverse(Quaternion q)
    {
      return new Quaternion(-q.x, -q.y, -q.z, q.w);
    }

    public static Quaternion LookRotation(Vector3 forward)
    {
      return LookRotation(forward, Vector3.up);
    }

    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
    {
      var f = forward.normalized;
      if (f == Vector3.zero) return identity;
      var r = Vector3.Cross(upwards, f).normalized;
      if (r == Vector3.zero) r = Vector3.Cross(Vector3.forward, f).normalized;
      var u = Vector3.Cross(f, r);
      float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
      var trace = m00 + m11 + m22;
      if (trace > 0)
      {
        var s = (float) Math.Sqrt(trace + 1) * 2;
        return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
      }
      if (m00 > m11 && m00 > m22)
      {
        var s = (float) Math.Sqrt(1 + m00 - m11 - m22) * 2;
        return new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
      }
      if (m11 > m22)
      {
        var s = (float) Math.Sqrt(1 + m11 - m00 - m22) * 2;
        return new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
      }
      var t = (float) Math.Sqrt(1 + m22 - m00 - m11) * 2;
      return new Quaternion((m02 + m20) / t, (m12 + m21) / t, 0.25f * t, (m10 - m01) / t);
    }

    public Vector3 eulerAngles
    {
      get
      {
        var sx = Mathf.Clamp(2 * (w * x - y * z), -1, 1);
        var ex = (float) Math.Asin(sx);
        var ey = (float) Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
        var ez = (float) Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
        return new Vector3(Mathf.Repeat(ex * Mathf.Rad2Deg, 360), Mathf.Repeat(ey * Mathf.Rad2Deg, 360), Mathf.Repeat(ez * Mathf.Rad2Deg, 360));
      }
    }

    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
      var u = new Vector3(q.x, q.y, q.z);
      var t = 2 * Vector3.Cross(u, v);
      return v + q.w * t + Vector3.Cross(u, t);
    }

    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
  }

  public static class Mathf
  {
    public const float PI = (float) Math.PI;
    public const float Deg2Rad = PI / 180f;
    public const float Rad2Deg = 180f / PI;

    public static float Abs(float f) { return Math.Abs(f); }
    public static int Abs(int i) { return Math.Abs(i); }
    public static float Sin(float f) { return (float) Math.Sin(f); }
    public static float Cos(float f) { return (float) Math.Cos(f); }
    public static float Atan2(float y, float x) { return (float) Math.Atan2(y, x); }
    public static float Sqrt(float f) { return (float) Math.Sqrt(f); }
    public static float Max(float a, float b) { return Math.Max(a, b); }
    public static int Max(int a, int b) { return Math.Max(a, b); }
    public static int CeilToInt(float f) { return (int) Math.Ceiling(f); }
    public static int FloorToInt(float f) { return (int) Math.Floor(f); }
    public static int RoundToInt(float f) { return (int) Math.Round(f, MidpointRounding.ToEven); }
    public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
    public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
    public static float Clamp01(float v) { return Clamp(v, 0, 1); }
    public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    public static float Repeat(float t, float length) { return Clamp(t - (float) Math.Floor(t / length) * length, 0, length); }

    public static float LerpAngle(float a, float b, float t)
    {
      var d = Repeat(b - a, 360);
      if (d > 180) d -= 360;
      return a + d * Clamp01(t);
    }

    public static float MoveTowards(float current, float target, float maxDelta)
    {
      return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
    }

    /// <summary>
    /// Returns the fractional part of a scaled sine, which is a hash-like value where nearby inputs
    /// give unrelated results, whereas Unity's PerlinNoise varies smoothly between neighbouring
    /// points.
    /// </summary>
    public static float PerlinNoise(float x, float y)
    {
      var n = Math.Sin(x * 12.9898 + y * 78.233) * 43758.5453;
      return (float) (n - Math.Floor(n));
    }
  }

  public struct Color
  {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a)
    {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public Color(float r, float g, float b) : this(r, g, b, 1) {}

    public static Color white { get { return new Color(1, 1, 1); } }
    public static Color red { get { return new Color(1, 0, 0); } }
    public static Color green { get { return new Color(0, 1, 0); } }
    public static Color yellow { get { return new Color(1, 0.92156863f, 0.015686275f); } }
    public static Color magenta { get { return new Color(1, 0, 1); } }
    public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f); } }

    public static Color operator *(Color a, float d) { return new Color(a.r * d, a.g * d, a.b * d, a.a * d); }
    /// <summary>
    /// Compares channels exactly, so tiny float differences make colours unequal; Unity's Color
    /// equality allows a small epsilon.
    /// </summary>
    public static bool operator ==(Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
    public static bool operator !=(Color a, Color b) { return !(a == b); }
    public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    public static implicit operator Color32(Color c) { return new Color32((byte) Math.Round(Mathf.Clamp01(c.r) * 255), (byte) Math.Round(Mathf.Clamp01(c.g) * 255), (byte) Math.Round(Mathf.Clamp01(c.b) * 255), (byte) Math.Round(Mathf.Clamp01(c.a) * 255)); }

    public override bool Equals(object other) { return other is Color && this == (Color) other; }
    public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
  }

  public struct Color32
  {
    public byte r, g, b, a;

    public Color32(byte r, byte g, byte b, byte a)
    {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }
  }

  public static class ColorUtility
  {
    public static bool TryParseHtmlString(string htmlString, out Color color)
    {
      color = new Color(0, 0, 0);
      if (string.IsNullOrEmpty(htmlString)) return false;
      if (htmlString[0] != '#')
      {
        // A name resolves only through the static Color properties declared here (white, red,
        // green, yellow, magenta, grey), so names such as "blue" or "black" fail in this stub
        // though Unity's TryParseHtmlString accepts them.
        var p = typeof(Color).GetProperty(htmlString.ToLowerInvariant());
        if (p == null || p.PropertyType != typeof(Color)) return false;
        color = (Color) p.GetValue(null);
        return true;
      }
      var hex = htmlString.Substring(1);
      if (hex.Length == 3 || hex.Length == 4)
      {
        var sb = new System.Text.StringBuilder();
        foreach (var ch in hex) sb.Append(ch).Append(ch);
        hex = sb.ToString();
      }
      uint v;
      if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) return false;
      if (hex.Length == 6) v = (v << 8) | 0xff;
      color = new Color32((byte) (v >> 24), (byte) (v >> 16), (byte) (v >> 8), (byte) v);
      return true;
    }
  }

  public struct Rect
  {
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height)
    {
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
    }

    public float xMin { get { return x; } }
    public float yMin { get { return y; } }
    public Vector2 center { get { return new Vector2(x + width / 2, y + height / 2); } }
  }

  public static class Random
  {
    private static readonly System.Random rng = new System.Random();

    public static float value { get { return (float) rng.NextDouble(); } }

    public static float Range(float min, float max)
    {
      return min + (float) rng.NextDouble() * (max - min);
    }

    public static int Range(int min, int max)
    {
      return max <= min ? min : rng.Next(min, max);
    }

    public static Vector2 insideUnitCircle
    {
      get
      {
        var angle = rng.NextDouble() * Math.PI * 2;
        var r = Math.Sqrt(rng.NextDouble());
        return new Vector2((float) (Math.Cos(angle) * r), (float) (Math.Sin(angle) * r));
      }
    }
  }

  public struct Ray
  {
    public Vector3 origin;
    public Vector3 direction;

    public Ray(Vector3 origin, Vector3 direction)
    {
      this.origin = origin;
      this.direction = direction.normalized;
    }
  }

  public struct RaycastHit
  {
    public Collider collider { get; set; }
    public Transform transform { get { return collider == null ? null : collider.transform; } }
  }

  // Colliders are spheres of Collider.Reach around their object's position. A ray hits the nearest
  // one it passes within reach of; two that overlap send OnTriggerEnter/Exit(other) to the
  // behaviours of each collider's object and its parents (as to a Rigidbody holding child colliders).
  public static class Physics
  {
    private static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
    {
      // Passing -1 searches every layer, including Ignore Raycast; Unity's overloads without a
      // mask default to DefaultRaycastLayers, which leaves that layer out.
      return Raycast(ray, out hitInfo, maxDistance, -1, QueryTriggerInteraction.UseGlobal);
    }

    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
      return Raycast(ray, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
    }

    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
    {
      // queryTriggerInteraction is ignored here; Unity uses it to decide whether trigger colliders
      // can be hit.
      hitInfo = default(RaycastHit);
      var best = maxDistance;
      foreach (Collider c in Engine.LiveObjects(typeof(Collider)))
      {
        if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
        var d = c.transform.position - ray.origin;
        var along = Vector3.Dot(d, ray.direction);
        if (along < 0 || along > best || (d - ray.direction * along).magnitude > c.Reach) continue;
        best = along;
        hitInfo.collider = c;
      }
      return hitInfo.collider != null;
    }

    internal static void StepTriggers()
    {
      var all = new List<Collider>();
      foreach (Collider c in Engine.LiveObjects(typeof(Collider))) if (c.enabled) all.Add(c);
      var now = new HashSet<Tuple<Collider, Collider>>();
      // Any two enabled colliders on different objects within their summed Reach count as
      // touching, without the trigger flag or Rigidbody that Unity requires before it sends
      // trigger messages.
      for (var i = 0; i < all.Count; i++)
        for (var j = i + 1; j < all.Count; j++)
          if (all[i].gameObject != all[j].gameObject && Vector3.Distance(all[i].transform.position, all[j].transform.position) < all[i].Reach + all[j].Reach)
            now.Add(Tuple.Create(all[i], all[j]));
      var was = touching;
      touching = now;
      foreach (var p in now) if (!was.Contains(p)) Send(p, "OnTriggerEnter");
      foreach (var p in was) if (!now.Contains(p) && !p.Item1.destroyed && !p.Item2.destroyed) Send(p, "OnTriggerExit");
    }

    internal static void Clear()
    {
      touching.Clear();
    }

    private static void Send(Tuple<Collider, Collider> pair, string message)
    {
      for (var t = pair.Item1.transform; t != null; t = t.parent)
        foreach (var b in t.gameObject.GetComponents<MonoBehaviour>()) Engine.Call(b, message, pair.Item2);
      for (var t = pair.Item2.transform; t != null; t = t.parent)
        foreach (var b in t.gameObject.GetComponents<MonoBehaviour>()) Engine.Call(b, message, pair.Item1);
    }
  }

  public struct LayerMask
  {
    private static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

    public int value;

    public static int NameToLayer(string layerName)
    {
      // An unknown name is appended as a new layer and its new index returned, where Unity returns
      // -1; GetMask therefore sets a bit for every name it is given.
      if (!names.Contains(layerName)) names.Add(layerName);
      return names.IndexOf(layerName);
    }

    public static int GetMask(params string[] layerNames)
    {
      var mask = 0;
      foreach (var n in layerNames) mask |= 1 << NameToLayer(n);
      return mask;
    }

    public static implicit operator int(LayerMask mask) { return mask.value; }
    public static implicit operator LayerMask(int i) { return new LayerMask { value = i }; }
  }
}
