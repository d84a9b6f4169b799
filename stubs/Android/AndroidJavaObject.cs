// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaException): calls reach the stand-ins of the game's Java classes (stubs/Android) by class, method name and argument types, as JNI finds them.
using System;
using System.Linq;
using System.Reflection;
using Android;

namespace UnityEngine {
	public class AndroidJavaException : Exception {
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable {
		internal readonly object target;

		internal AndroidJavaObject(object target) { this.target = target; }

		public void Call(string methodName, params object[] args) { Invoke(target, methodName, typeof(void), args); }

		public T Call<T>(string methodName, params object[] args) { return (T)Invoke(target, methodName, typeof(T), args); }

		public T GetStatic<T>(string fieldName) {
			var cls = this as AndroidJavaClass;
			object value = cls == null ? null : AndroidBridge.GetStaticField(cls.className, fieldName);
			if (value == null) throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
			return (T)Wrap(value, typeof(T));
		}

		public void Dispose() { }

		// Finds the Java method by name and by the Java types of the arguments and the asked result, as JNI does; none is a NoSuchMethodError.
		static object Invoke(object target, string name, Type result, object[] args) {
			args = args ?? new object[0];
			if (target == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: static " + name);
			MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.Name == name && m.IsDefined(typeof(JavaMethodAttribute)) && Matches(m, result, args));
			if (method == null)
				throw new AndroidJavaException("java.lang.NoSuchMethodError: " + target.GetType().Name + "." + name + "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)) + ")");
			try {
				return Wrap(method.Invoke(target, args), result);
			}
			catch (TargetInvocationException e) {
				throw new AndroidJavaException(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
			}
		}

		static bool Matches(MethodInfo m, Type result, object[] args) {
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length != args.Length) return false;
			for (int i = 0; i < ps.Length; i++)
				if (args[i] == null ? ps[i].ParameterType.IsValueType : ps[i].ParameterType != args[i].GetType()) return false;
			if (result == typeof(AndroidJavaObject)) return !m.ReturnType.IsValueType && m.ReturnType != typeof(string);
			return m.ReturnType == result;
		}

		static object Wrap(object value, Type result) {
			if (result != typeof(AndroidJavaObject) || value == null) return value;
			return new AndroidJavaObject(value);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		internal readonly string className;

		public AndroidJavaClass(string className) : base(null) {
			if (!AndroidBridge.HasClass(className)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
			this.className = className;
		}
	}
}

namespace Android {
	// Marks the members of a Java class stand-in that Java code may call through the bridge.
	[AttributeUsage(AttributeTargets.Method)]
	sealed class JavaMethodAttribute : Attribute { }
}
