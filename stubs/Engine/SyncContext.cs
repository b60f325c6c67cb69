// Stand-in for the Unity engine's UnitySynchronizationContext: async continuations queued to the main thread and run inside each frame.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    public static partial class Engine
    {
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            public override SynchronizationContext CreateCopy() => this;

            // Runs what was queued when the drain began; what those post runs next frame.
            internal void Drain()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--)
                {
                    try { item.callback(item.state); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        static MainThreadContext context = new MainThreadContext();
        static Thread mainThread;

        internal static bool OnMainThread => Thread.CurrentThread == mainThread;

        // The thread that runs the frames is the main thread; a reset drops what the previous run still had queued.
        static void InstallContext(bool fresh)
        {
            if (fresh) context = new MainThreadContext();
            mainThread = Thread.CurrentThread;
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }
    }
}
