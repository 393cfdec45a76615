// Stand-in for the Unity engine, written for this project so that the game's scripts build and run
// without Unity. It is not Unity's code: only the members the game calls, behaving as Unity does.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // A running coroutine; `yield return` of one waits until it has finished.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool finished;
        object waitingFor;
        float resumeTime;
        internal int steppedFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }

        internal void Stop()
        {
            finished = true;
            owner.coroutines.Remove(this);
        }

        internal bool WaitsForEndOfFrame { get { return waitingFor is WaitForEndOfFrame; } }

        // Whether what it yielded is over: null or any plain object (`yield return 0`) is one frame.
        internal bool Ready
        {
            get
            {
                if (steppedFrame == StandIn.Player.FrameCount) return false;
                switch (waitingFor)
                {
                    case WaitForSeconds _: return Time.time >= resumeTime;
                    case WaitForEndOfFrame _: return false;
                    case Coroutine c: return c.finished;
                    case AsyncOperation a: return a.isDone;
                    case WWW w: return w.isDone;
                    default: return true;
                }
            }
        }

        internal void Step()
        {
            if (finished) return;
            if (owner.isDestroyed || !owner.gameObject.activeInHierarchy) { Stop(); return; }
            steppedFrame = StandIn.Player.FrameCount;
            try
            {
                if (!routine.MoveNext()) { Stop(); return; }
                waitingFor = routine.Current;
                if (waitingFor is WaitForSeconds w) resumeTime = Time.time + w.seconds;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Stop();
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
