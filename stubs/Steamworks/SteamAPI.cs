// Stands in for Steamworks.NET's SteamAPI and Callback<T>: callbacks registered with Create receive the
// results the stand-in's calls queue, when RunCallbacks runs (SteamManager runs it each frame).
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamAPI
	{
		static readonly List<Action> pending = new List<Action>();

		internal static void Post<T>(T result)
		{
			pending.Add(() => Callback<T>.Dispatch(result));
		}

		internal static void ClearPending() { pending.Clear(); }

		// Steamworks.NET throws when a Steam call is made before SteamAPI.Init succeeded.
		internal static void TestIfAvailable()
		{
			if (!SteamManager.Initialized) throw new InvalidOperationException("Steamworks is not initialized.");
		}

		public static void RunCallbacks()
		{
			var batch = new List<Action>(pending);
			pending.Clear();
			foreach (var a in batch) a();
		}
	}

	public class Callback<T>
	{
		public delegate void DispatchDelegate(T param);
		static readonly List<Callback<T>> registered = new List<Callback<T>>();
		readonly DispatchDelegate func;

		Callback(DispatchDelegate func) { this.func = func; }

		public static Callback<T> Create(DispatchDelegate func)
		{
			var cb = new Callback<T>(func);
			registered.Add(cb);
			return cb;
		}

		internal static void Dispatch(T result)
		{
			foreach (var cb in registered.ToArray()) cb.func(result);
		}
	}
}
