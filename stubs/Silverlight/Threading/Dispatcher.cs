// Stand-in for Silverlight's System.Windows.Threading.Dispatcher: the one UI thread of the host.
// Work queued here runs in order when the host pumps the queue (PluginHost.RunPending). The queue
// is kept process-wide, so every plug-in of one host shares the one UI thread, as in a browser.
using System.Collections.Concurrent;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static BlockingCollection<Action> Queue
        {
            get
            {
                lock (typeof(object))
                {
                    var queue = AppDomain.CurrentDomain.GetData("Silverlight.UIQueue") as BlockingCollection<Action>;
                    if (queue == null)
                    {
                        queue = new BlockingCollection<Action>();
                        AppDomain.CurrentDomain.SetData("Silverlight.UIQueue", queue);
                    }
                    return queue;
                }
            }
        }

        public DispatcherOperation BeginInvoke(Action a)
        {
            Queue.Add(Guard(a));
            return new DispatcherOperation();
        }

        /// <summary>An exception that escapes the work goes to the plug-in's UnhandledException.</summary>
        static Action Guard(Action a)
        {
            Application app = Application.Current;
            return () =>
            {
                try { a(); }
                catch (Exception ex)
                {
                    if (ex is Reflection.TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                    if (app == null || !app.ReportUnhandled(ex)) throw;
                }
            };
        }
    }

    public class DispatcherOperation
    {
    }
}
