// Stand-in for the Unity engine: yield instructions, Coroutine, AsyncOperation and ResourceRequest.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    // Real time in the stand-in is the simulated clock (Time.realtimeSinceStartup).
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until - 1e-5f) return true;
                until = -1f;
                return false;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done;
        internal object wait;          // what the routine waits for (null: next frame)
        internal int waitFrame;        // frame in which it yielded (or, for end of frame, the frame whose end it waits for)
        internal double waitUntil;     // game time for WaitForSeconds
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; }
    }

    public class ResourceRequest : AsyncOperation
    {
        readonly int readyFrame;
        readonly Object loaded;
        internal ResourceRequest(Object asset) { loaded = asset; readyFrame = Time.frameCount + 1; }
        // Done from the next frame on, as an asynchronous load is.
        public override bool isDone => Time.frameCount >= readyFrame;
        public Object asset => loaded;
    }
}
