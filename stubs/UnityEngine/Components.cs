// Stand-in for Unity's components and input: an orthographic Camera and the Screen, touches fed by the
// host, Physics2D.Raycast against the enabled BoxCollider2D boxes, and renderers and audio that only
// keep what they are given (nothing is drawn or heard).
using System.Collections.Generic;

namespace UnityEngine {

	public class Camera : Behaviour {
		static List<Camera> all = new List<Camera>();
		public float orthographicSize = 5;

		public Camera(){ all.Add(this); }

		// The active camera tagged MainCamera.
		public static Camera main {
			// Ignores whether the Camera component is enabled, unlike Unity, which returns the
			// first enabled camera tagged MainCamera.
			get {
				all.RemoveAll(c => c.destroyed);
				return all.Find(c => c.tag == "MainCamera" && c.gameObject.activeInHierarchy);
			}
		}

		float halfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		/// <summary>
		/// Treats the camera as unrotated, where Unity also applies the camera's rotation.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p){
			Vector3 pos = transform.position;
			return new Vector3(pos.x + (p.x / Screen.width * 2 - 1) * halfWidth, pos.y + (p.y / Screen.height * 2 - 1) * orthographicSize, pos.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p){
			Vector3 pos = transform.position;
			return new Vector3(((p.x - pos.x) / halfWidth + 1) / 2 * Screen.width, ((p.y - pos.y) / orthographicSize + 1) / 2 * Screen.height, p.z - pos.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p){ return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }

		public Vector3 ViewportToWorldPoint(Vector3 p){ return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
	}

	public static class Screen {
		/// <summary>
		/// Fixed in this stub; in Unity these come from the actual display.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input {
		public static Touch[] touches = new Touch[0];

		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index){ return touches[index]; }
	}

	public struct RaycastHit2D {
		public Collider2D collider;
		public Vector2 point;
	}

	public static class Physics2D {
		// The nearest enabled BoxCollider2D on the ray's way, and the point where the ray enters it.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction){
			// Tests only BoxCollider2D, sized by size alone without the transform's scale or
			// rotation, and with no distance limit; Unity tests every enabled 2D collider.
			RaycastHit2D hit = new RaycastHit2D();
			float nearest = float.MaxValue;
			foreach(GameObject go in Player.objects){
				BoxCollider2D box = go.GetComponent<BoxCollider2D>();
				if(box == null || !box.enabled || !go.activeInHierarchy) continue;
				Vector3 c = go.transform.position;
				float enter = 0, exit = float.MaxValue;
				if(Slab(origin.x, direction.x, c.x - box.size.x / 2, c.x + box.size.x / 2, ref enter, ref exit)
					&& Slab(origin.y, direction.y, c.y - box.size.y / 2, c.y + box.size.y / 2, ref enter, ref exit) && enter < nearest){
					nearest = enter;
					hit.collider = box;
					hit.point = new Vector2(origin.x + direction.x * enter, origin.y + direction.y * enter);
				}
			}
			return hit;
		}

		static bool Slab(float origin, float direction, float min, float max, ref float enter, ref float exit){
			if(direction == 0) return origin >= min && origin <= max;
			float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
			enter = Mathf.Clamp(t1 < t2 ? t1 : t2, enter, float.MaxValue);
			exit = Mathf.Clamp(t1 < t2 ? t2 : t1, float.MinValue, exit);
			return enter <= exit;
		}
	}

	public class Collider2D : Behaviour {}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
	}

	public class BoxCollider : Behaviour {}

	public class Rigidbody2D : Component {}

	public class Material {
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Component {
		Material mMaterial;
		public int sortingOrder;

		public Material material { get { return mMaterial ?? (mMaterial = new Material()); } }
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Texture2D : Object {
		public int width, height;

		public Texture2D(int width, int height){ this.width = width; this.height = height; }
	}

	public class Sprite : Object {
		public Texture2D texture;

		/// <summary>
		/// Ignores rect and pivot here; Unity cuts the sprite from that part of the texture with
		/// that pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot){ return new Sprite { texture = texture }; }
	}

	public class TextMesh : Component {
		public string text;
	}

	public class AudioClip : Object {}

	public class AudioSource : Behaviour {
		public AudioClip lastClip;
		public float lastVolume;
		public bool paused;

		public void PlayOneShot(AudioClip clip, float volumeScale){
			lastClip = clip;
			lastVolume = volumeScale;
		}

		public void Pause(){ paused = true; }

		public void UnPause(){ paused = false; }
	}
}
