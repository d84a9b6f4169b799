// Stand-in for Unity's coroutines and their yield instructions: null or a number (next frame), WaitForSeconds (game time), WaitForEndOfFrame, a nested Coroutine, a CustomYieldInstruction (WWW, HTTP) until done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction {
		/// <summary>
		/// Unlike Unity, where these follow the load, this stub reports every operation as done at
		/// once.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool finished;
		object waitingOn;
		float resumeAt;
		int stepTick;
		readonly List<Coroutine> waiters = new List<Coroutine>();

		Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			this.owner = owner; this.routine = routine; this.methodName = methodName;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName) {
			var c = new Coroutine(owner, routine, methodName);
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.finished = true;
				return c;
			}
			owner.coroutines.Add(c);
			UnityHost.coroutines.Add(c);
			c.Step();
			return c;
		}

		internal void Stop() {
			if (finished) return;
			finished = true;
			owner.coroutines.Remove(this);
			UnityHost.coroutines.Remove(this);
		}

		void Step() {
			stepTick = UnityHost.tick;
			bool more;
			try {
				more = routine.MoveNext();
			}
			catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (!more) {
				Stop();
				foreach (Coroutine w in waiters.ToArray()) if (!w.finished) w.Step();
				return;
			}
			waitingOn = routine.Current;
			if (waitingOn is WaitForSeconds wait) resumeAt = Time.time + wait.seconds;
			else if (waitingOn is IEnumerator nested && !(waitingOn is CustomYieldInstruction)) waitingOn = Start(owner, nested, null);
			if (waitingOn is Coroutine child) {
				if (child.finished) Step();
				else child.waiters.Add(this);
			}
		}

		// Resumes the coroutine if what it waits on is over; endOfFrame is true in the end-of-frame pass.
		internal void Resume(bool endOfFrame) {
			if (finished || stepTick == UnityHost.tick) return;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy) { Stop(); return; }
			if (waitingOn is WaitForEndOfFrame) { if (endOfFrame) Step(); return; }
			if (endOfFrame || waitingOn is Coroutine) return;
			if (waitingOn is WaitForSeconds && Time.time < resumeAt) return;
			if (waitingOn is CustomYieldInstruction custom && custom.keepWaiting) return;
			Step();
		}
	}
}
