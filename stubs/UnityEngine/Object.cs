// Stand-in for Unity's UnityEngine: Object (Unity's null for destroyed objects, Destroy, Instantiate),
// GameObject, Component, Behaviour and Transform. Nothing is drawn.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		internal bool destroyed;
		string mName;

		public virtual string name { get { return mName; } set { mName = value; } }

		public static bool operator ==(Object a, Object b){
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b){ return !(a == b); }

		public static implicit operator bool(Object o){ return o != null; }

		public override bool Equals(object o){ return o is Object ? this == (Object)o : o == null && this == null; }

		public override int GetHashCode(){ return base.GetHashCode(); }

		/// <summary>
		/// Takes effect at once in this stub, so the object equals null straight after the call;
		/// Unity destroys it after the current Update loop.
		/// </summary>
		public static void Destroy(Object obj){
			if(obj == null) return;
			if(obj is GameObject go){
				go.SetActive(false);
				foreach(Transform child in go.transform.children.ToArray()) Destroy(child.gameObject);
				go.transform.parent = null;
				foreach(Component c in go.components) c.destroyed = true;
				Player.objects.Remove(go);
			}else if(obj is Component c){
				if(c is MonoBehaviour b && c.gameObject.activeInHierarchy) Player.Sleep(b);
				c.gameObject.components.Remove(c);
			}
			obj.destroyed = true;
		}

		// A deep copy of the object's GameObject, its children and components; references inside the copy point at the copy.
		public static T Instantiate<T>(T original) where T : Object {
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Copy(source, null, map);
			foreach(Object o in map.Values){
				for(System.Type t = o.GetType(); t != typeof(Component) && !(o is GameObject) && !(o is Transform); t = t.BaseType){
					foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)){
						if(f.GetValue(o) is Object value && map.TryGetValue(value, out Object mapped)) f.SetValue(o, mapped);
					}
				}
			}
			copy.SetActive(source.activeSelf);
			return (T)map[original];
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map){
			// The copy keeps the source's exact name, where Unity appends (Clone) to an
			// instantiated object's name.
			GameObject copy = new GameObject(source.name);
			copy.active = false;
			copy.tag = source.tag;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.parent = parent;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach(Component c in source.components){
				if(c is Transform) continue;
				// MemberwiseClone shares every field, private ones included, with the original, so
				// a List field of the clone is the original's List; Unity copies serialized
				// fields, lists included, and does not carry non-serialized fields over.
				Component clone = (Component)c.MemberwiseClone();
				if(clone is MonoBehaviour b){
					b.awakened = b.started = false;
					b.running = new List<Coroutine>();
				}
				copy.Attach(clone);
				map[c] = clone;
			}
			foreach(Transform child in source.transform.children){
				GameObject childCopy = Copy(child.gameObject, copy.transform, map);
				childCopy.active = child.gameObject.activeSelf;
			}
			return copy;
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		public string tag = "Untagged";

		public Transform transform { get; private set; }

		public GameObject(string name){
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Player.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value){
			if(active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if(was != activeInHierarchy) Player.ActiveChanged(this, value);
		}

		internal void Attach(Component c){
			c.gameObject = this;
			components.Add(c);
			if(c is MonoBehaviour b) Player.behaviours.Add(b);
		}

		public T GetComponent<T>() where T : Component {
			foreach(Component c in components){
				if(c is T t) return t;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			Attach(c);
			if(c is MonoBehaviour b && activeInHierarchy) Player.Wake(b);
			return c;
		}

		public static GameObject Find(string name){
			// Matches the exact name only; Unity's Find also takes a path of names separated by
			// slashes.
			return Player.objects.Find(go => go.name == name && go.activeInHierarchy);
		}

		// Calls the method on every MonoBehaviour of the object, with the value when the method takes one.
		public void SendMessage(string methodName, object value = null){
			// When no component has the method nothing happens here, while Unity's default
			// SendMessage logs a missing-receiver error.
			foreach(Component c in components.ToArray()){
				MethodInfo m = c is MonoBehaviour ? Player.FindMethod(c.GetType(), methodName) : null;
				if(m == null) continue;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { value is System.IConvertible ? System.Convert.ChangeType(value, ps[0].ParameterType) : value };
				Player.Call(c, m, args);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

		internal new object MemberwiseClone(){ return base.MemberwiseClone(); }
	}

	public class Behaviour : Component {
		bool mEnabled = true;

		public bool enabled {
			get { return mEnabled; }
			set {
				if(mEnabled == value) return;
				mEnabled = value;
				if(this is MonoBehaviour b && b.awakened && gameObject.activeInHierarchy){
					if(value) Player.Call(b, "OnEnable");
					else Player.Call(b, "OnDisable");
				}
			}
		}
	}

	public class Transform : Component {
		Transform mParent;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent {
			get { return mParent; }
			// Keeps world position and rotation but not world scale, which Unity's parent setter
			// also keeps by changing localScale.
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if(mParent != null) mParent.children.Remove(this);
				mParent = value;
				if(value != null) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position {
			get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
			set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		Vector3 lossyScale { get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); } }

		public Vector3 TransformPoint(Vector3 p){ return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p){
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
		}

		public Transform GetChild(int index){ return children[index]; }

		public void RotateAround(Vector3 point, Vector3 axis, float angle){
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}
}
