// Part of the device (stand-in for an Android phone): the app's one UI thread. Work posted to it
// runs in order; the device counts what is queued and the async void methods still running, so it
// can tell when the work a command started has finished.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Mileren.DeviceHost
{
    sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _Queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread _Thread;
        readonly Action<Exception> _OnError;
        int _Pending;
        int _AsyncOperations;

        public UiThread(Action<Exception> onError)
        {
            _OnError = onError;
            _Thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _Thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _Thread;

        /// <summary>Callbacks queued or running.</summary>
        public int Pending => Volatile.Read(ref _Pending);

        /// <summary>Async void methods started on this thread and not finished.</summary>
        public int AsyncOperations => Volatile.Read(ref _AsyncOperations);

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _Pending);
            try
            {
                _Queue.Add((d, state));
            }
            catch (InvalidOperationException)
            {
                Interlocked.Decrement(ref _Pending); // stopped: the app is gone
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, null);
                if (!done.Wait(TimeSpan.FromMinutes(2)))
                    throw new TimeoutException("The UI thread did not answer");
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref _AsyncOperations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _AsyncOperations);

        public void Stop() => _Queue.CompleteAdding();

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _Queue.GetConsumingEnumerable())
            {
                try { callback(state); }
                catch (Exception e) { _OnError(e); }
                finally { Interlocked.Decrement(ref _Pending); }
            }
        }
    }
}
