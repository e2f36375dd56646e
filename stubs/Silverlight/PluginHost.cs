// Not a Silverlight type: what the host program (the browser and the page) gives the plug-in.
// examples/Host and the tests set these; the stand-in's HtmlPage, dialogs and layout read them.
using System.Collections.Generic;

namespace System.Windows
{
    public static class PluginHost
    {
        /// <summary>The plug-in's size on the page; ActualWidth/ActualHeight of the root come from it.</summary>
        public static double Width = 600, Height = 400;

        /// <summary>Starts the plug-in: creates its Application, raises Startup, shows the root visual (Loaded).</summary>
        public static Application Start(System.Reflection.Assembly plugin, IDictionary<string, string> initParams)
        {
            Type appType = Array.Find(plugin.GetTypes(), t => t.IsSubclassOf(typeof(Application)));
            var app = (Application)Activator.CreateInstance(appType);
            System.Windows.Threading.Dispatcher.Queue.Add(() => app.RaiseStartup(initParams));
            RunPending();
            return app;
        }

        /// <summary>The element of the root visual's tree that has this x:Name.</summary>
        public static object Find(string name)
        {
            var root = (FrameworkElement)Application.Current.RootVisual;
            return root.Name == name ? root : root.FindName(name);
        }

        /// <summary>A user's acts on the plug-in, each followed by the UI work it starts.</summary>
        public static void Click(string name) { ((UIElement)Find(name)).RaiseLeftClick(); RunPending(); }
        public static void RightClick(string name) { ((UIElement)Find(name)).RaiseRightClick(); RunPending(); }
        public static void PressKey(string name, string key) { ((UIElement)Find(name)).RaiseKeyDown((Input.Key)Enum.Parse(typeof(Input.Key), key)); RunPending(); }
        public static void ClickRow(string gridName, int index) { ((Controls.DataGrid)Find(gridName)).ClickRow(index); RunPending(); }
        /// <summary>Clicks the button or check box in a row's cell (the cell itself when it holds none).</summary>
        public static void ClickCell(string gridName, int index, int column) { ((Controls.DataGrid)Find(gridName)).ClickCell(index, column); RunPending(); }
        public static void RightClickRow(string gridName, int index) { ((Controls.DataGrid)Find(gridName)).RightClickRow(index); RunPending(); }

        public static void DropFiles(string name, IList<string> paths)
        {
            var files = new List<IO.FileInfo>();
            foreach (string p in paths) files.Add(new IO.FileInfo(p));
            ((UIElement)Find(name)).RaiseDrop(new DataObject(DataFormats.FileDrop, files.ToArray()));
            RunPending();
        }

        /// <summary>Clicks the item with this header in the context menu of the named element.</summary>
        public static void ClickMenuItem(string name, string header)
        {
            var menu = Controls.ContextMenuService.GetContextMenu((DependencyObject)Find(name));
            foreach (object o in menu.Items)
            {
                var item = o as Controls.MenuItem;
                if (item != null && Equals(item.Header, header)) { item.RaiseLeftClick(); break; }
            }
            RunPending();
        }

        public static void Resize(double width, double height)
        {
            Width = width; Height = height;
            Application.Current.Host.Content.RaiseResized();
            var root = Application.Current.RootVisual as FrameworkElement;
            if (root != null) root.RaiseSizeIfChanged();
            RunPending();
        }

        /// <summary>The page goes away: the plug-in's Exit.</summary>
        public static void Exit() { Application.Current.RaiseExit(); RunPending(); }

        /// <summary>Runs queued UI work, in order, on the calling thread until the queue is empty.</summary>
        public static int RunPending()
        {
            int count = 0;
            Action a;
            while (System.Windows.Threading.Dispatcher.Queue.TryTake(out a))
            {
                a();
                count++;
            }
            return count;
        }

        /// <summary>Waits up to timeout for UI work and runs what comes; returns when idle.</summary>
        public static void RunFor(TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            Action a;
            while (System.Windows.Threading.Dispatcher.Queue.TryTake(out a, (int)Math.Max(0, (end - DateTime.UtcNow).TotalMilliseconds)))
            {
                a();
            }
        }
    }
}
