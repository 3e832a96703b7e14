// Stands in for Unity's Android Java bridge: on the Android platform it reaches the C# classes that stand in for the Java side (marked [JavaClass("java.name")]) by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.StandIn
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed class JavaClassAttribute : Attribute
	{
		public readonly string JavaName;
		public JavaClassAttribute(string javaName) { JavaName = javaName; }
	}
}

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message, Exception inner = null) : base(message, inner) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		const BindingFlags Static = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
		const BindingFlags Instance = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();
		internal Type type;
		internal object target;

		internal AndroidJavaObject(object target) { this.target = target; type = target.GetType(); }
		protected AndroidJavaObject(string className, bool forClass) { type = FindClass(className); }
		public AndroidJavaObject(string className, params object[] args)
		{
			type = FindClass(className);
			if (type.IsAbstract && type.IsSealed) return;
			var a = Unwrap(args);
			var ctor = Pick(type.GetConstructors(Instance), a) ?? throw new AndroidJavaException("java.lang.NoSuchMethodError: <init> of " + className);
			target = Invoke(() => ctor.Invoke(Convert(ctor, a)));
		}

		static Type FindClass(string className)
		{
			if (Application.platform != RuntimePlatform.Android)
				throw new Exception("AndroidJavaObject: the Java bridge exists only on Android");
			lock (classes) if (classes.TryGetValue(className, out var known)) return known;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (var t in types)
					if (t.GetCustomAttribute<StandIn.JavaClassAttribute>()?.JavaName == className) { lock (classes) classes[className] = t; return t; }
			}
			throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}

		static object[] Unwrap(object[] args) => (args ?? new object[0]).Select(a => a is AndroidJavaObject o ? o.target ?? o.type : a).ToArray();

		static T Pick<T>(IEnumerable<T> candidates, object[] args) where T : MethodBase =>
			candidates.FirstOrDefault(m => { var ps = m.GetParameters(); return ps.Length == args.Length && ps.Select((p, i) => Fits(p.ParameterType, args[i])).All(x => x); });

		static bool Fits(Type t, object a) => a == null ? !t.IsValueType : t.IsInstanceOfType(a) || (t.IsPrimitive && a is IConvertible && a.GetType().IsPrimitive);

		static object[] Convert(MethodBase m, object[] args) =>
			m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i]) ? args[i] : System.Convert.ChangeType(args[i], p.ParameterType)).ToArray();

		static object Invoke(Func<object> call)
		{
			try { return call(); }
			catch (TargetInvocationException e) { throw new AndroidJavaException(e.InnerException.GetType().Name + ": " + e.InnerException.Message, e.InnerException); }
		}

		object CallMethod(string name, bool isStatic, object[] args)
		{
			if (!isStatic && target == null) throw new AndroidJavaException("java.lang.NullPointerException: " + name + " on a class");
			var a = Unwrap(args);
			var m = Pick(type.GetMethods(isStatic ? Static : Instance).Where(x => x.Name == name), a)
				?? throw new AndroidJavaException("java.lang.NoSuchMethodError: " + type.Name + "." + name);
			return Invoke(() => m.Invoke(isStatic ? null : target, Convert(m, a)));
		}

		object GetMember(string name, bool isStatic)
		{
			var flags = isStatic ? Static : Instance;
			var f = type.GetField(name, flags);
			if (f != null) return f.GetValue(isStatic ? null : target);
			var p = type.GetProperty(name, flags) ?? throw new AndroidJavaException("java.lang.NoSuchFieldError: " + type.Name + "." + name);
			return Invoke(() => p.GetValue(isStatic ? null : target));
		}

		static T Result<T>(object r)
		{
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return r == null ? default : (T)(object)(r as AndroidJavaObject ?? new AndroidJavaObject(r));
			if (r == null || r is T) return (T)r;
			return (T)System.Convert.ChangeType(r, typeof(T));
		}

		public void Call(string methodName, params object[] args) => CallMethod(methodName, false, args);
		public T Call<T>(string methodName, params object[] args) => Result<T>(CallMethod(methodName, false, args));
		public void CallStatic(string methodName, params object[] args) => CallMethod(methodName, true, args);
		public T CallStatic<T>(string methodName, params object[] args) => Result<T>(CallMethod(methodName, true, args));
		public T GetStatic<T>(string fieldName) => Result<T>(GetMember(fieldName, true));
		/// <summary>
		/// Dispose does nothing in this stub, unlike Unity, where it releases the object's
		/// reference to the Java object.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}

	public class AndroidJavaProxy
	{
		public readonly string javaInterfaceName;
		public AndroidJavaProxy(string javaInterface) { javaInterfaceName = javaInterface; }

		public virtual object Invoke(string methodName, object[] args)
		{
			args ??= new object[0];
			var m = GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				.FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length)
				?? throw new AndroidJavaException("java.lang.NoSuchMethodError: no method " + methodName + " in proxy for " + javaInterfaceName);
			try { return m.Invoke(this, args); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
		}
	}
}
