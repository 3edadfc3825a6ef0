// Stand-in for Unity's math types: Vector2, Vector3, Quaternion, Color, Rect, Mathf, Random and
// AnimationCurve, with Unity's rules (Lerp clamps t, RoundToInt rounds halves to even, Range(int, int)
// leaves out its maximum, a curve is linear between its keys and clamped outside them).
using System;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y){ this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 down { get { return new Vector2(0, -1); } }

		public static float Distance(Vector2 a, Vector2 b){ return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y)); }

		public static implicit operator Vector2(Vector3 v){ return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v){ return new Vector3(v.x, v.y, 0); }
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z = 0){ this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public static Vector3 operator +(Vector3 a, Vector3 b){ return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b){ return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d){ return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a){ return a * d; }

		public static Vector3 Scale(Vector3 a, Vector3 b){ return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t){
			t = Mathf.Clamp(t, 0, 1);
			return a + (b - a) * t;
		}
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w){ this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis){
			float half = angle * Mathf.Deg2Rad / 2;
			float n = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
			float s = (float)Math.Sin(half) / n;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		public static Quaternion Inverse(Quaternion q){ return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static Quaternion operator *(Quaternion a, Quaternion b){
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v){
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1){ this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white { get { return new Color(1, 1, 1); } }
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height){ this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Mathf {
		public const float Deg2Rad = (float)Math.PI / 180f;

		public static float Abs(float f){ return Math.Abs(f); }
		public static float Clamp(float value, float min, float max){ return value < min ? min : value > max ? max : value; }
		public static float Lerp(float a, float b, float t){ return a + (b - a) * Clamp(t, 0, 1); }
		public static int RoundToInt(float f){ return (int)Math.Round(f, MidpointRounding.ToEven); }
		public static int FloorToInt(float f){ return (int)Math.Floor(f); }

		public static float SmoothStep(float from, float to, float t){
			t = Clamp(t, 0, 1);
			t = -2f * t * t * t + 3f * t * t;
			return to * t + from * (1f - t);
		}
	}

	public static class Random {
		static System.Random random = new System.Random();

		/// <summary>
		/// NextDouble never reaches 1, while Unity's Random.value can return 1.
		/// </summary>
		public static float value { get { return (float)random.NextDouble(); } }

		public static int Range(int min, int max){ return max > min ? random.Next(min, max) : min; }
	}

	public struct Keyframe {
		public float time, value;

		public Keyframe(float time, float value){ this.time = time; this.value = value; }
	}

	public class AnimationCurve {
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys){ this.keys = keys; }

		public float Evaluate(float t){
			if(t <= keys[0].time) return keys[0].value;
			for(int i = 1; i < keys.Length; i++){
				if(t <= keys[i].time){
					Keyframe a = keys[i - 1], b = keys[i];
					return a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time);
				}
			}
			return keys[keys.Length - 1].value;
		}
	}
}
