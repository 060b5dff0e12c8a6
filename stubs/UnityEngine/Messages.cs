// Part of the engine stand-in: finds and calls a script's message methods by name as Unity does (on the runtime type,
// private ones too, the most derived declaration winning; an argument the receiver doesn't take is dropped).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The overloads of the most derived class that declares the name.
		internal static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (cache.TryGetValue((type, name), out found)) return found;
			found = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				List<MethodInfo> here = new List<MethodInfo>();
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) here.Add(m);
				if (here.Count > 0) { found = here.ToArray(); break; }
			}
			cache[(type, name)] = found;
			return found;
		}

		static readonly Dictionary<Type, int> masks = new Dictionary<Type, int>();
		static readonly string[] frameMessages = { "FixedUpdate", "Update", "LateUpdate", "OnGUI" };

		// Which per-frame messages a type receives, as bits in the order of frameMessages.
		internal static int FrameMask(MonoBehaviour mb)
		{
			int mask;
			Type type = mb.GetType();
			if (masks.TryGetValue(type, out mask)) return mask;
			for (int i = 0; i < frameMessages.Length; i++) if (Find(type, frameMessages[i]).Length > 0) mask |= 1 << i;
			masks[type] = mask;
			return mask;
		}

		internal static bool Has(object target, string name) { return Find(target.GetType(), name).Length > 0; }

		// A stand-in's direct call into the game's code (a callback, an event): an exception is logged as Unity does, and
		// the stand-in goes on.
		internal static void Guard(Action call)
		{
			try { call(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// Calls the message; returns whether a receiver was found. Exceptions are logged as Unity does.
		internal static bool Invoke(object target, string name, object arg, bool withArg)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			if (methods.Length == 0) return false;
			try
			{
				object result = Call(target, methods, arg, withArg);
				if (result is System.Collections.IEnumerator && target is MonoBehaviour)
					EngineLoop.StartCoroutine((MonoBehaviour)target, (System.Collections.IEnumerator)result, null);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": " + e.Message); }
			return true;
		}

		// Calls a method by name and returns its result (for StartCoroutine by name); exceptions propagate to the caller.
		internal static object Call(object target, string name, object arg)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			if (methods.Length == 0) return null;
			try { return Call(target, methods, arg, arg != null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		static object Call(object target, MethodInfo[] methods, object arg, bool withArg)
		{
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) none = m;
				else if (withArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg) || Convertible(arg, ps[0].ParameterType))) one = m;
				else if (!withArg && one == null) one = m;
			}
			if (one != null && (withArg || none == null))
			{
				ParameterInfo p = one.GetParameters()[0];
				object value = withArg ? arg : (p.HasDefaultValue ? p.DefaultValue : null);
				if (!withArg && !p.HasDefaultValue)
				{
					Debug.LogError("Failed to call function " + one.Name + " of class " + target.GetType().Name + ": calling function " + one.Name + " with no parameters but the function requires 1.");
					return null;
				}
				if (value != null && !p.ParameterType.IsInstanceOfType(value)) value = Convert.ChangeType(value, p.ParameterType);
				return one.Invoke(target, new[] { value });
			}
			if (none != null) return none.Invoke(target, null);
			throw new ArgumentException("no overload of " + methods[0].Name + " takes " + (arg == null ? "null" : arg.GetType().Name));
		}

		static bool Convertible(object arg, Type to)
		{
			return arg is IConvertible && (to.IsPrimitive) && !(arg is string);
		}
	}
}
