/*
 * Runs a background thread that counts loop iterations until told to stop, then turns the count
 * and the elapsed milliseconds into a rate. Start and Stop must alternate. Each does nothing in
 * the wrong state because it first checks whether a thread exists.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Threading;

namespace ProgressBar
{
    public class Worker
    {
        public Worker()
        {
            Performance = 0;
        }

        public void Start()
        {
            // (Re)start worker thread when first progress indicator is checked
            if (_thread == null)
            {
                _count = 0;
                _done = false;
                _startTime = Environment.TickCount;
                _thread = new Thread(DoThread);
                _thread.Start();
            }
        }
        public void Stop()
        {
            // Stop worker thread when last progress indicator is unchecked
            if (_thread != null)
            {
                _done = true;
                _thread.Join();
                _thread = null;
                int dt = (Environment.TickCount - _startTime);
                // For example, 50,000 iterations over 2,000 ms gives 1000.0 * 50000 / 2000 =
                // 25,000 per second.
                Performance = (int)((1000.0 * _count) / dt);
            }
        }
        private Thread _thread;
        /// <summary>
        /// These fields are static, so the counter and the stop flag are shared by every Worker
        /// instance and can be read by the static thread method.
        /// </summary>
        static int _count;
        int _startTime;
        static bool _done;

        public static void DoThread()
        {
            while (!_done)
            {
                _count++;
                (100 + (_count % 100)).ToString();
            }
        }

        // Computed performance in iterations per second.
        public int Performance
        {
            get;
            set;
        }
    }
}
