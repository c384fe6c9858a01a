// Counts the app's HTTP requests in flight (from HttpClient's diagnostic events), so the screen
// can wait for their answers before it counts the app as settled.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace AndroidHost
{
    static class HttpWatch
    {
        static int inFlight;
        static IDisposable subscription;

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Start()
        {
            if (subscription == null)
                subscription = DiagnosticListener.AllListeners.Subscribe(new Listeners());
        }

        class Listeners : IObserver<DiagnosticListener>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Events(), name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        class Events : IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.Request")
                    Interlocked.Increment(ref inFlight);
                else if (e.Key == "System.Net.Http.Response")
                    Interlocked.Decrement(ref inFlight);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
