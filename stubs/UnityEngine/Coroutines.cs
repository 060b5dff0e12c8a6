// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds (scaled time), WaitForEndOfFrame,
// WaitForFixedUpdate and AsyncOperation. A coroutine runs at once to its first yield, then resumes each frame after Update
// when what it yielded is ready: null or a number (the next frame), seconds, the end of the frame, a nested coroutine or
// IEnumerator, a WWW or an AsyncOperation that is done.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool done;
		object waitingFor;
		int resumeFrame;
		float resumeTime;
		bool endOfFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal void Stop()
		{
			done = true;
			Coroutine nested = waitingFor as Coroutine;
			if (nested != null && nested.owner == owner) nested.Stop();
		}

		internal bool Ready(bool atEndOfFrame)
		{
			if (endOfFrame) return atEndOfFrame && Time.frameCount >= resumeFrame;
			if (atEndOfFrame || Time.frameCount < resumeFrame) return false;
			if (waitingFor is Coroutine) return ((Coroutine)waitingFor).done;
			if (waitingFor is WWW) return ((WWW)waitingFor).isDone;
			if (waitingFor is AsyncOperation) return ((AsyncOperation)waitingFor).isDone;
			return Time.time + 1e-5f >= resumeTime;
		}

		internal void Advance()
		{
			if (done) return;
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); done = true; return; }
			if (!more || done) { done = true; return; }
			object current = routine.Current;
			waitingFor = null;
			endOfFrame = false;
			resumeTime = 0f;
			resumeFrame = Time.frameCount + 1;
			if (current is WaitForSeconds) resumeTime = Time.time + ((WaitForSeconds)current).seconds;
			else if (current is WaitForEndOfFrame) { endOfFrame = true; resumeFrame = Time.frameCount; }
			else if (current is IEnumerator) waitingFor = owner.StartCoroutine((IEnumerator)current);
			else if (current is Coroutine || current is WWW || current is AsyncOperation) waitingFor = current;
		}
	}
}
