// Part of the device: counts the HTTP requests in flight in this process (HttpClient's
// "HttpHandlerDiagnosticListener" writes a Request event when one starts and a Response event when it ends).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Mileren.DeviceHost
{
    sealed class HttpTracker : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static readonly HttpTracker _Instance = new HttpTracker();
        static int _InFlight;

        static HttpTracker()
        {
            DiagnosticListener.AllListeners.Subscribe(_Instance);
        }

        public static int InFlight => Volatile.Read(ref _InFlight);

        /// <summary>Makes sure the listener is subscribed before the app sends anything.</summary>
        public static void Init() { }

        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.Request")
                Interlocked.Increment(ref _InFlight);
            else if (e.Key == "System.Net.Http.Response")
                Interlocked.Decrement(ref _InFlight);
        }

        void IObserver<DiagnosticListener>.OnCompleted() { }
        void IObserver<DiagnosticListener>.OnError(Exception error) { }
        void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
        void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }
    }
}
