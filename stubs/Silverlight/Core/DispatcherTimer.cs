// Stand-in for Silverlight's System.Windows.Threading.DispatcherTimer: while enabled, each interval
// queues one Tick on the UI thread (never more than one waiting at a time).
using System.Threading;

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        Timer timer;
        int pending;

        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            if (timer != null) return;
            long ms = Math.Max(1, (long)Interval.TotalMilliseconds);
            timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref pending, 1) == 1) return;
                DependencyObject.DispatcherInstance.BeginInvoke(() =>
                {
                    pending = 0;
                    if (timer != null && Tick != null) Tick(this, EventArgs.Empty);
                });
            }, null, ms, ms);
        }

        public void Stop()
        {
            if (timer != null) timer.Dispose();
            timer = null;
        }
    }
}
