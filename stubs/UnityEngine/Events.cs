// Stand-in for UnityEngine.Events (engine absent): UnityEvent with runtime listeners and the UnityAction delegates.
// Owned by the core engine stand-in.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	// Runtime listeners are not serialized, so a cloned object starts without them, as in Unity.
	[Serializable]
	public abstract class UnityEventBase {
		[NonSerialized] internal List<Delegate> calls = new List<Delegate>();
		protected void Add(Delegate d) { if (d != null) calls.Add(d); }
		protected void Remove(Delegate d) { calls.Remove(d); }
		protected Delegate[] Calls => calls.ToArray();
		public void RemoveAllListeners() => calls.Clear();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);
		public void Invoke() { foreach (UnityAction a in Calls) a(); }
	}
	[Serializable]
	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls) a(arg0); }
	}
	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase {
		public void AddListener(UnityAction<T0, T1> call) => Add(call);
		public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
		public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Calls) a(arg0, arg1); }
	}
	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase {
		public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
		public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> a in Calls) a(arg0, arg1, arg2); }
	}
	[Serializable]
	public class UnityEvent<T0, T1, T2, T3> : UnityEventBase {
		public void AddListener(UnityAction<T0, T1, T2, T3> call) => Add(call);
		public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => Remove(call);
		public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { foreach (UnityAction<T0, T1, T2, T3> a in Calls) a(arg0, arg1, arg2, arg3); }
	}
}
