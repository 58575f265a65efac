/*
 * Runs posted callbacks one at a time, in posting order, on a single dedicated thread. Post only
 * enqueues, and Run drains the queue on that thread with itself installed as the synchronization
 * context, so code awaited inside a callback resumes there through Post. The Invoke overloads all
 * funnel into the Task-returning Invoke<T>, which wraps work in a posted callback and completes a
 * task with its result or exception. The thread starts in the constructor and is never stopped,
 * because the queue is never marked complete.
 */
using System.Collections.Concurrent;

namespace Talnodex.Theta.Host
{
    /// <summary>
    /// The phone's main (UI) thread: one thread that runs posted work in order, with a
    /// SynchronizationContext so that awaits started on it come back to it.
    /// </summary>
    public sealed class MainLoop : SynchronizationContext
    {
        /// <summary>
        /// Unbounded queue: Post never blocks, and Run waits here whenever it is empty.
        /// </summary>
        readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread _thread;

        public MainLoop()
        {
            // A background thread, so a loop that never ends does not keep the process alive at
            // exit.
            _thread = new Thread(Run) { IsBackground = true, Name = "Main" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            // On the loop's own thread the delegate runs inline, because posting and then waiting
            // would block the only thread that drains the queue and never return.
            if (IsCurrent)
                d(state);
            else
                Invoke(() => d(state)).GetAwaiter().GetResult();
        }

        void Run()
        {
            // Set on the loop thread before any callback runs, so awaits inside callbacks capture
            // this context and post their continuations back to this queue.
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    // An exception is printed and dropped so that one failing callback does not
                    // end the loop and strand everything queued after it.
                    Console.Error.WriteLine("Unhandled on the main thread: " + e);
                }
            }
        }

        public Task Invoke(Action action) => Invoke(() => { action(); return Task.FromResult(true); });

        public Task<T> Invoke<T>(Func<T> func) => Invoke(() => Task.FromResult(func()));

        public Task Invoke(Func<Task> func) => Invoke(async () => { await func(); return true; });

        /// <summary>Runs func on the main thread and completes with its result.</summary>
        public Task<T> Invoke<T>(Func<Task<T>> func)
        {
            // Continuations of the returned task run asynchronously, so SetResult on the loop
            // thread does not run the caller's continuation inline there.
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async _ =>
            {
                try
                {
                    done.SetResult(await func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            return done.Task;
        }
    }
}
