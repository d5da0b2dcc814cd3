// Stand-in for UnityEngine.Events (engine absent): UnityEvent with runtime and persistent (inspector) listeners and
// the UnityAction delegates; and UnityEditor.Events.UnityEventTools, the editor's call that adds a persistent listener.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	// A listener set in the inspector: a method of an Object, with its static argument if it has one. Serialized, so
	// Instantiate copies it, pointed at the clone's own component where the target lies inside the cloned tree.
	[Serializable]
	class PersistentCall {
		public Object target;
		public MethodInfo method;
		public object[] arguments;
	}

	// Runtime listeners are not serialized, so a cloned object starts without them, as in Unity.
	[Serializable]
	public abstract class UnityEventBase {
		[NonSerialized] internal List<Delegate> calls = new List<Delegate>();
		internal List<PersistentCall> persistentCalls = new List<PersistentCall>();
		protected void Add(Delegate d) { if (d != null) calls.Add(d); }
		protected Delegate[] Calls => calls.ToArray();

		internal void AddPersistent(Delegate call, object[] arguments) {
			if (!(call.Target is Object target)) throw new ArgumentException("Could not register callback " + call.Method.Name + ": its target is not a UnityEngine.Object");
			persistentCalls.Add(new PersistentCall { target = target, method = call.Method, arguments = arguments });
		}

		// The persistent calls first, then the runtime ones, as Unity invokes them.
		protected void InvokePersistent(object[] eventArguments) {
			foreach (var p in persistentCalls.ToArray()) {
				if (p.target) p.method.Invoke(p.target, BindingFlags.DoNotWrapExceptions, null, p.arguments ?? eventArguments, null);
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) => Add(call);
		public void Invoke() { InvokePersistent(new object[0]); foreach (UnityAction a in Calls) a(); }
	}
	[Serializable]
	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (UnityAction<T0> a in Calls) a(arg0); }
	}
}

namespace UnityEditor.Events {
	using UnityEngine.Events;

	public static class UnityEventTools {
		public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => unityEvent.AddPersistent(call, null);
		public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => unityEvent.AddPersistent(call, null);
		// A method without parameters on an event that has one.
		public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) => unityEvent.AddPersistent(call, new object[0]);
		public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) => unityEvent.AddPersistent(call, new object[] { argument });
		public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument) => unityEvent.AddPersistent(call, new object[] { argument });
	}
}
