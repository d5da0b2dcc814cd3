using System;

namespace Castle.Generics {
	/// <summary>
	/// An event held in a property: handlers are added and removed with + and -, fire calls them in order.
	/// </summary>
	public class ObservableEvent<T> {
		private Action<T> handlers;

		public ObservableEvent() { }

		public void fire(T a) {
			Action<T> h = handlers;
			if (h != null) h(a);
		}

		public static ObservableEvent<T> operator +(ObservableEvent<T> e, Action<T> handler) {
			e.handlers += handler;
			return e;
		}

		public static ObservableEvent<T> operator -(ObservableEvent<T> e, Action<T> handler) {
			e.handlers -= handler;
			return e;
		}
	}
}
