// Stand-in for UnityEngine's coroutine types (engine absent): Coroutine, YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, WaitForFixedUpdate, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>
	/// Unlike Unity's AsyncOperation, this stub exposes no progress, priority or completed event,
	/// only isDone and allowSceneActivation.
	/// </summary>
	public class AsyncOperation : YieldInstruction {
		internal int readyFrame = Time.frames + 1;
		internal Action run;
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	// A running coroutine: a stack of nested IEnumerators and what it waits for.
	public sealed class Coroutine : YieldInstruction {
		internal const int NextFrame = 0, Seconds = 1, Fixed = 2, EndOfFrame = 3, OtherCoroutine = 4, Operation = 5;
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		List<Coroutine> waiters;
		internal bool done;
		internal int kind, readyFrame, readyFixed;
		double until;
		object on;

		internal Coroutine(MonoBehaviour owner, IEnumerator root) {
			this.owner = owner; this.root = root;
			stack.Push(root);
		}

		internal void Stop() { done = true; stack.Clear(); }

		internal bool WaitsOn(AsyncOperation op) => !done && !owner.destroyed && kind == Operation && on == op;

		internal bool Ready() {
			if (owner.destroyed) { Stop(); return false; }
			if (Time.frames < readyFrame) return false;
			switch (kind) {
				case NextFrame: return true;
				case Seconds: return Time.t + 1e-9 >= until;
				case Operation: return ((AsyncOperation)on).isDone;
				default: return false;
			}
		}

		// Runs until the next yield; a nested IEnumerator runs at once, an exception ends the coroutine.
		internal void Step() {
			while (!done) {
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); } catch (Exception ex) { Debug.LogException(ex, owner); Stop(); return; }
				if (done) return;
				if (!more) {
					stack.Pop();
					if (stack.Count > 0) continue;
					done = true;
					if (waiters != null) foreach (var w in waiters) if (!w.done && !w.owner.destroyed) w.Step();
					return;
				}
				object y = top.Current;
				if (y is IEnumerator e) { stack.Push(e); continue; }
				Wait(y);
				return;
			}
		}

		void Wait(object y) {
			on = y;
			readyFrame = Time.frames + 1;
			switch (y) {
				case WaitForSeconds w: kind = Seconds; until = Time.t + w.seconds; break;
				case WaitForFixedUpdate _: kind = Fixed; readyFixed = Player.FixedSteps + 1; break;
				case WaitForEndOfFrame _: kind = EndOfFrame; readyFrame = Player.EndOfFramePhase ? Time.frames + 1 : Time.frames; break;
				case Coroutine c when !c.done: kind = OtherCoroutine; (c.waiters ??= new List<Coroutine>()).Add(this); break;
				case AsyncOperation _: kind = Operation; break;
				default: kind = NextFrame; break;
			}
		}
	}
}
