// Part of the engine stand-in: finds and calls a script's message methods by name through reflection, private ones too, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	static class Messages {
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name) {
			if (!cache.TryGetValue((type, name), out MethodInfo[] found)) {
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(All | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
							list.Add(m);
				cache[(type, name)] = found = list.ToArray();
			}
			return found;
		}

		static MethodInfo Pick(MonoBehaviour target, string name, object arg) {
			MethodInfo best = null;
			foreach (MethodInfo m in Find(target.GetType(), name)) {
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
				if (ps.Length == 0 && best == null) best = m;
				if (ps.Length == 1 && arg == null && best == null) best = m;
			}
			return best;
		}

		// Calls the message and returns its result; a missing method returns null.
		public static object Invoke(MonoBehaviour target, string name, object arg) {
			MethodInfo m = Pick(target, name, arg);
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try {
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// Calls a message as the engine does: an exception is logged and the frame goes on; an IEnumerator result runs as a coroutine.
		public static bool Call(MonoBehaviour target, string name, object arg, bool startCoroutine) {
			if (Pick(target, name, arg) == null) return false;
			object result = Invoke(target, name, arg);
			if (startCoroutine && result is IEnumerator routine) target.StartCoroutine(routine);
			return true;
		}

		public static bool Has(MonoBehaviour target, string name) { return Find(target.GetType(), name).Length > 0; }
	}
}
