using System;

namespace Castle.Generics {
	/// <summary>
	/// An event held in a property: handlers are added and removed with + and -, fire calls them in order.
	/// </summary>
	public class ObservableEvent<T1, T2> {
		private Action<T1, T2> handlers;

		public ObservableEvent() { }

		public void fire(T1 a, T2 b) {
			Action<T1, T2> h = handlers;
			if (h != null) h(a, b);
		}

		public static ObservableEvent<T1, T2> operator +(ObservableEvent<T1, T2> e, Action<T1, T2> handler) {
			e.handlers += handler;
			return e;
		}

		public static ObservableEvent<T1, T2> operator -(ObservableEvent<T1, T2> e, Action<T1, T2> handler) {
			e.handlers -= handler;
			return e;
		}
	}
}
