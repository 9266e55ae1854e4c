// Stand-in for UnityEngine's value types and maths helpers: Vector3, Vector4, Quaternion, Color,
// Rect, Mathf, Random, Screen (the engine is not here).
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Plain value types and static helpers with public fields and no engine behind them; Screen
	/// reports a fixed size and Random draws from one shared System.Random.
	/// </summary>
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y) : this(x, y, 0f) { }

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }

		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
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

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		/// <summary>Degrees; rotates about z, then x, then y.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			double rad = Math.PI / 360.0;
			double cx = Math.Cos(x * rad), sx = Math.Sin(x * rad);
			double cy = Math.Cos(y * rad), sy = Math.Sin(y * rad);
			double cz = Math.Cos(z * rad), sz = Math.Sin(z * rad);
			return new Quaternion(
				(float)(sx * cy * cz + cx * sy * sz),
				(float)(cx * sy * cz - sx * cy * sz),
				(float)(cx * cy * sz - sx * sy * cz),
				(float)(cx * cy * cz + sx * sy * sz));
		}
	}

	public struct Color : IEquatable<Color>
	{
		public float r, g, b, a;

		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f); } }

		/// <summary>
		/// Exact per-channel equality here, unlike Unity, whose == treats nearly equal colours as
		/// equal.
		/// </summary>
		public static bool operator ==(Color p, Color q) { return p.Equals(q); }
		public static bool operator !=(Color p, Color q) { return !p.Equals(q); }
		public bool Equals(Color o) { return r == o.r && g == o.g && b == o.b && a == o.a; }
		public override bool Equals(object o) { return o is Color c && Equals(c); }
		public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }

		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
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
	}

	public static class Mathf
	{
		/// <summary>Halves round to even, as Math.Round does.</summary>
		public static int RoundToInt(float f) => (int)Math.Round(f);
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		/// <summary>max excluded; min when max is not above min.</summary>
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
	}

	public static class Screen
	{
		/// <summary>
		/// Always 1280 by 720 here, unlike Unity, which reports the real window or screen size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}
}
