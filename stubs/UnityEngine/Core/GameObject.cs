// Stand-in for UnityEngine.GameObject (Unity 4): components, activation with Awake/OnEnable/OnDisable in Unity's order, messages by reflection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true, keepOnLoad, isPrefab;
		Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] types) : this(name, true) {
			foreach (Type t in types) AddComponent(t);
		}
		internal GameObject(string name, bool register) {
			this.name = name;
			tr = new Transform();
			tr.gameObjectField = this;
			components.Add(tr);
			UnityHost.Register(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy { get { return !destroyed && activeSelfField && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }
		public int layer { get; set; }
		/// <summary>
		/// A new object's tag is null in this stub, where Unity gives "Untagged". This stub also
		/// accepts any string, while Unity throws for a tag that is not defined.
		/// </summary>
		public string tag { get; set; }

		public void SetActive(bool value) {
			if (value == activeSelfField) return;
			bool wasActive = activeInHierarchy;
			activeSelfField = value;
			if (!wasActive && activeInHierarchy) UnityHost.Activate(this);
			else if (wasActive && !activeInHierarchy) UnityHost.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			Component c = AddComponentUnstarted(type);
			foreach (var req in type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>())
				if (req.required != null && GetComponent(req.required) == null) AddComponent(req.required);
			if (activeInHierarchy) UnityHost.Awaken(c);
			return c;
		}
		internal Component AddComponentUnstarted(Type type) {
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectField = this;
			c.name = name;
			components.Add(c);
			UnityHost.Register(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> found) {
			if (!includeInactive && !go.activeInHierarchy) return;
			found.AddRange(go.GetComponents<T>());
			for (int i = 0; i < go.tr.childCount; i++) Collect(go.tr.GetChild(i).gameObject, includeInactive, found);
		}
		public T GetComponentInParent<T>() {
			for (Transform t = tr; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null && !(c is Object o && !o)) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool received = false;
			if (activeInHierarchy) {
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour mb && !c.destroyed) received |= Messages.Call(mb, methodName, value, true);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		/// <summary>
		/// This stub ignores options and never reports a missing receiver. Unity logs an error when
		/// RequireReceiver is given and no object in the hierarchy handles the message.
		/// </summary>
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			for (int i = 0; i < tr.childCount; i++) tr.GetChild(i).gameObject.BroadcastMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		public static GameObject Find(string name) {
			if (name.Contains("/")) return UnityHost.FindPath(name);
			return UnityHost.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}
}
