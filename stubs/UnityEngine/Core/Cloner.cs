// Part of the engine stand-in: Object.Instantiate's deep copy of a hierarchy with its components and their field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	static class Cloner {
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static GameObject CloneGameObject(GameObject original) {
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, null, map);
			foreach (var pair in map) {
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			}
			// The copy is a root, whatever the original's parent (its Transform's fields came over with the rest).
			copy.transform.AttachTo(null);
			copy.name = original.name + "(Clone)";
			if (original.isPrefab || AssetBundle.IsAsset(original)) copy.activeSelfField = true;
			copy.transform.localPosition = original.transform.localPosition;
			UnityHost.Activate(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map) {
			var copy = new GameObject(original.name, false);
			copy.activeSelfField = original.activeSelf;
			map[original] = copy;
			map[original.transform] = copy.transform;
			if (parent != null) copy.transform.AttachTo(parent);
			Transform from = original.transform, to = copy.transform;
			to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
			foreach (Component c in original.components) {
				if (c is Transform) continue;
				Component made = copy.AddComponentUnstarted(c.GetType());
				map[c] = made;
			}
			for (int i = 0; i < from.childCount; i++) CopyTree(from.GetChild(i).gameObject, to, map);
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType) {
				if (t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
				bool standIn = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsLiteral) continue;
					if (standIn ? f.IsDefined(typeof(NonSerializedAttribute)) : !IsSerialized(f)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
			if (from is Behaviour b) ((Behaviour)to).enabledField = b.enabledField;
		}

		// Unity's rule: public or [SerializeField] fields of types it serializes; the clone keeps its own value of the rest.
		static bool IsSerialized(FieldInfo f) {
			if (f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) return false;
			Type t = f.FieldType;
			if (t.IsArray) t = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.Assembly == typeof(Object).Assembly && t.IsValueType || t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
		}

		/// <summary>
		/// Unity's serializer fills a null field of a [Serializable] class with a new instance and
		/// copies the value as the field's declared type. This stub keeps null as null and copies
		/// the value's own runtime type.
		/// </summary>
		static object CopyValue(object value, Dictionary<Object, Object> map) {
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array arr) {
				Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
				return copy;
			}
			Type t = value.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) list.Add(CopyValue(item, map));
				return list;
			}
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType && !t.IsSerializable) return value;
			if (t.IsSerializable && !(value is Delegate)) {
				object copy = t.IsValueType ? value : CreateUninitialized(t);
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}

		static object CreateUninitialized(Type t) {
			return t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		public static Object CloneObject(Object original) {
			var copy = (Object)CreateUninitialized(original.GetType());
			CopyFields(original, copy, new Dictionary<Object, Object>());
			copy.name = original.name + "(Clone)";
			return copy;
		}
	}
}
