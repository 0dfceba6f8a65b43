// The stand-in phone's host side, shared by every stand-in: the phone's output (one line for what it shows
// outside the page), its question hook (what it asks its user) and its main loop. Not a package: the console
// phone (stubs/Device) and the tests set the hooks and run the loop.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Stubs
{
    public static class PhoneHost
    {
        public static Action<string> Show;
        public static Func<string, string> Ask;
        public static MainLoop Loop;
    }

    // Single-threaded main loop: runs posted work and async continuations, and counts running async void handlers.
    public sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Work, object State)> queue = new();
        int running;

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));
        public override void OperationStarted() => Interlocked.Increment(ref running);
        public override void OperationCompleted() => Interlocked.Decrement(ref running);

        // Runs until nothing is queued and no async void handler is still waiting (on a timer, say).
        public void RunUntilIdle()
        {
            while (true)
            {
                if (queue.TryTake(out var item, Volatile.Read(ref running) > 0 ? 50 : 0)) item.Work(item.State);
                else if (Volatile.Read(ref running) == 0) return;
            }
        }
    }
}
