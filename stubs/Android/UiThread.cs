// Stand-in for Android's main looper: one UI thread with a SynchronizationContext, so awaits
// that start on it come back to it. Work posted to it runs in order; a throw that nothing
// catches is the app's crash and is kept in DeviceScreen.Errors.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Android.Host
{
    public static class UiThread
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Thread thread;
        static int pending;
        static long done;

        static UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public static bool IsCurrent => Thread.CurrentThread == thread;

        // Work posted and not yet finished.
        public static int Pending => Volatile.Read(ref pending);

        // Work finished so far.
        public static long Done => Interlocked.Read(ref done);

        // Runs on the UI thread after each piece of work.
        public static event Action WorkDone;

        public static void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        // Runs the action on the UI thread and waits for it (a minute at most); its exception is
        // thrown here.
        public static void Invoke(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            Exception error = null;
            using (var ran = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { ran.Set(); }
                });
                if (!ran.Wait(TimeSpan.FromMinutes(1)))
                    throw new TimeoutException("the UI thread has been busy for a minute");
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static T Invoke<T>(Func<T> func)
        {
            T result = default;
            Invoke(() => { result = func(); });
            return result;
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    WorkDone?.Invoke();
                }
                catch (Exception e)
                {
                    DeviceScreen.Crashed(e);
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                    Interlocked.Increment(ref done);
                }
            }
        }

        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                UiThread.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                Invoke(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
