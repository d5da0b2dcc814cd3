using System;

namespace Castle.Generics {
	/// <summary>
	/// An event held in a property: handlers are added and removed with + and -, fire calls them in order.
	/// </summary>
	public class ObservableEvent<T1, T2, T3> {
		private Action<T1, T2, T3> handlers;

		public ObservableEvent() { }

		public void fire(T1 a, T2 b, T3 c) {
			Action<T1, T2, T3> h = handlers;
			if (h != null) h(a, b, c);
		}

		public static ObservableEvent<T1, T2, T3> operator +(ObservableEvent<T1, T2, T3> e, Action<T1, T2, T3> handler) {
			e.handlers += handler;
			return e;
		}

		public static ObservableEvent<T1, T2, T3> operator -(ObservableEvent<T1, T2, T3> e, Action<T1, T2, T3> handler) {
			e.handlers -= handler;
			return e;
		}
	}
}
