// Stand-in for UnityEngine.Events (engine absent): UnityEvent with runtime listeners and the UnityAction delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	// Runtime listeners are not serialized, so a cloned object starts without them, as in Unity.
	[Serializable]
	public abstract class UnityEventBase {
		[NonSerialized] internal List<Delegate> calls = new List<Delegate>();
		protected void Add(Delegate d) { if (d != null) calls.Add(d); }
		protected Delegate[] Calls => calls.ToArray();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) => Add(call);
		public void Invoke() { foreach (UnityAction a in Calls) a(); }
	}
	[Serializable]
	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls) a(arg0); }
	}
}
