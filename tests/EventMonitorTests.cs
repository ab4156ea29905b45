/*
 * Checks that device events raised through SoundCore reach every handler attached to an
 * EventMonitor, that removed handlers stop receiving them, and that the monitor logs the feature
 * and hex parameter. A second test adds and removes thousands of handlers from four threads at
 * once, then counts deliveries per handler.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using CTSoundCore;
using Xunit;

namespace Meltazo
{
    public class EventMonitorTests
    {
        /// <summary>
        /// Keeps each whole line written so the tests can look for the monitor's log messages; the
        /// lock covers lines arriving from several threads.
        /// </summary>
        private class LineListener : TraceListener
        {
            public readonly List<string> Lines = new List<string>();
            public override void Write(string message) { }
            public override void WriteLine(string message) { lock (Lines) Lines.Add(message); }
        }

        /// <summary>
        /// All threads wait at the barrier until every one has started, so their work overlaps as
        /// much as possible.
        /// </summary>
        private static void OnThreadsAtOnce(int count, System.Action<int> work)
        {
            Barrier barrier = new Barrier(count);
            Thread[] threads = new Thread[count];
            for (int t = 0; t < count; t++)
            {
                // Copied so each lambda keeps its own index instead of sharing the loop variable.
                int index = t;
                threads[t] = new Thread(() => { barrier.SignalAndWait(); work(index); });
                threads[t].Start();
            }
            foreach (Thread thread in threads)
                thread.Join();
        }

        [Fact]
        public void DeviceEventReachesEverySubscriberAndIsLogged()
        {
            EventMonitor eventMonitor = new EventMonitor();
            // SoundCore keeps registered callbacks for the whole run, so monitors from other tests
            // also get these events; only this monitor's handlers are checked.
            SoundCore.RegisterCallback(eventMonitor);
            List<uint> first = new List<uint>(), second = new List<uint>();
            EventCallbackHandler firstHandler = e => first.Add(e.eventData.callbackParam.featureId);
            EventCallbackHandler secondHandler = e => second.Add(e.eventData.callbackParam.paramId);
            eventMonitor.CallbackHandler += firstHandler;
            eventMonitor.CallbackHandler += secondHandler;
            LineListener listener = new LineListener();
            Trace.Listeners.Add(listener);
            try
            {
                SoundCore.RaiseEvent(7, 0x2AF);
                Assert.Equal(new uint[] { 7 }, first);
                Assert.Equal(new uint[] { 0x2AF }, second);
                // The parameter is expected in uppercase hex without a prefix: 0x2AF appears as
                // 2AF.
                Assert.Contains("EventMonitor Receive: 7 + 2AF", listener.Lines);
                Assert.Contains("EventMonitor finish: 7 + 2AF", listener.Lines);

                eventMonitor.CallbackHandler -= firstHandler;
                SoundCore.RaiseEvent(8, 1);
                Assert.Equal(new uint[] { 7 }, first);
                Assert.Equal(new uint[] { 0x2AF, 1 }, second);

                eventMonitor.CallbackHandler -= secondHandler;
                SoundCore.RaiseEvent(9, 0xB);
                // With no handlers left, nothing is recorded, yet the finish line is still
                // expected.
                Assert.Equal(2, second.Count);
                Assert.Contains("EventMonitor finish: 9 + B", listener.Lines);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
        }

        [Fact]
        public void HandlersAddedAndRemovedFromSeveralThreadsAtOnceAreAllKeptAndAllGone()
        {
            const int threads = 4, perThread = 1000;
            EventMonitor eventMonitor = new EventMonitor();
            SoundCore.RegisterCallback(eventMonitor);
            int[] received = new int[threads * perThread];
            EventCallbackHandler[] handlers = new EventCallbackHandler[received.Length];
            for (int i = 0; i < handlers.Length; i++)
            {
                int index = i;
                handlers[i] = e => Interlocked.Increment(ref received[index]);
            }
            OnThreadsAtOnce(threads, t =>
            {
                // Thread 2, for example, adds handlers 2000 to 2999, so the four ranges cover
                // every handler once.
                for (int i = t * perThread; i < (t + 1) * perThread; i++)
                    eventMonitor.CallbackHandler += handlers[i];
            });
            SoundCore.RaiseEvent(1, 2);
            // A count of exactly 1 for each handler shows that no concurrent add was lost or
            // doubled.
            Assert.All(received, count => Assert.Equal(1, count));

            OnThreadsAtOnce(threads, t =>
            {
                for (int i = t * perThread; i < (t + 1) * perThread; i++)
                    eventMonitor.CallbackHandler -= handlers[i];
            });
            SoundCore.RaiseEvent(1, 2);
            // Counts still at 1 show that every concurrent removal took effect.
            Assert.All(received, count => Assert.Equal(1, count));
        }
    }
}
