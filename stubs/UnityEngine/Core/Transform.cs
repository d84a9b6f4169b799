// Stand-in for UnityEngine.Transform (Unity 4): the hierarchy and its position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero, localScaleField = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 position {
			get { return parentField == null ? localPos : parentField.TransformPoint(localPos); }
			set { localPos = parentField == null ? value : parentField.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentField == null ? localRot : parentField.rotation * localRot; }
			set { localRot = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}
		public Vector3 lossyScale {
			// Multiplies the scales axis by axis and ignores rotation, while Unity derives it from
			// the world matrix, so a rotated parent with uneven scale gives other values.
			get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); }
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localRot * Vector3.Scale(localScaleField, p) + localPos;
			return parentField == null ? local : parentField.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (parentField != null) p = parentField.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(v.x, localScaleField.x), Div(v.y, localScaleField.y), Div(v.z, localScaleField.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform parent { get { return parentField; } set { SetParent(value, true); } }
		public Transform root { get { return parentField == null ? this : parentField.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform newParent) { SetParent(newParent, true); }
		/// <summary>
		/// No OnTransformParentChanged message is sent here, unlike in Unity.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays) {
			if (newParent == parentField) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			AttachTo(newParent);
			if (worldPositionStays) {
				position = pos; rotation = rot;
				Vector3 ps = parentField == null ? Vector3.one : parentField.lossyScale;
				localScaleField = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool isActive = gameObject.activeInHierarchy;
			if (!wasActive && isActive) UnityHost.Activate(gameObject);
			else if (wasActive && !isActive) UnityHost.Deactivate(gameObject);
		}
		internal void AttachTo(Transform newParent) {
			if (parentField != null) parentField.children.Remove(this);
			parentField = newParent;
			if (newParent != null) newParent.children.Add(this);
		}

		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part && !c.destroyed) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		public bool IsChildOf(Transform other) {
			for (Transform t = this; t != null; t = t.parentField) if (t == other) return true;
			return false;
		}
		/// <summary>
		/// A root gives 0 here, while Unity gives its index among the scene's roots.
		/// </summary>
		public int GetSiblingIndex() { return parentField == null ? 0 : parentField.children.IndexOf(this); }
		/// <summary>
		/// A root stays where it is here, while Unity moves it to the end of the scene's roots.
		/// </summary>
		public void SetAsLastSibling() { if (parentField != null) { parentField.children.Remove(this); parentField.children.Add(this); } }
	}
}
