// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity 4): the component model, its messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject gameObjectField;

		public GameObject gameObject { get { return gameObjectField; } }
		public Transform transform { get { return gameObjectField.transform; } }
		public override string name { get { return gameObjectField != null ? gameObjectField.name : base.name; } set { if (gameObjectField != null) gameObjectField.name = value; else base.name = value; } }
		public string tag { get { return gameObjectField.tag; } set { gameObjectField.tag = value; } }

		public T GetComponent<T>() { return gameObjectField.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObjectField.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObjectField.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObjectField.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObjectField.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectField.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObjectField.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { gameObjectField.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObjectField.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectField.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObjectField.BroadcastMessage(methodName, value, options); }

		// Unity 4's shortcut properties
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		/// <summary>
		/// Unity 4's Component has more shortcut properties, such as rigidbody, light and
		/// animation, which this stub lacks.
		/// </summary>
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
	}

	public class Behaviour : Component {
		internal bool enabledField = true;

		public bool enabled {
			get { return enabledField; }
			set {
				if (value == enabledField) return;
				enabledField = value;
				if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.awoken) {
					if (value) UnityHost.Enable(mb);
					else Messages.Call(mb, "OnDisable", null, false);
				}
			}
		}
		public bool isActiveAndEnabled { get { return enabledField && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			var routine = Messages.Invoke(this, methodName, value) as IEnumerator;
			if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Coroutine.Start(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in coroutines.ToArray()) if (c.methodName == methodName) c.Stop();
		}
		public void StopCoroutine(IEnumerator routine) {
			foreach (Coroutine c in coroutines.ToArray()) if (c.routine == routine) c.Stop();
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopAllCoroutines() {
			foreach (Coroutine c in coroutines.ToArray()) c.Stop();
		}
		public static void print(object message) { Debug.Log(message); }
	}
}
