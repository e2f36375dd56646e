// Stand-in for Silverlight's System.Windows.Application, its Host and Content: the host creates the
// application, raises Startup with the page's initParams, shows the root visual (Loaded, then
// Resized), resizes the plug-in (Resized), and raises Exit; an exception that escapes queued UI
// work goes to UnhandledException.
using System.IO;
using System.Reflection;
using System.Windows.Interop;

namespace System.Windows
{
    public class Application
    {
        static Application current;
        UIElement rootVisual;

        public Application()
        {
            current = this;
            Resources = new ResourceDictionary();
            Host = new SilverlightHost();
        }

        public static Application Current { get { return current; } }
        public ResourceDictionary Resources { get; set; }
        public SilverlightHost Host { get; private set; }

        public UIElement RootVisual
        {
            get { return rootVisual; }
            set
            {
                if (rootVisual != null) return;
                rootVisual = value;
                var fe = value as FrameworkElement;
                if (fe != null) fe.QueueLoaded();
                // The plug-in takes its size when it first shows: Resized, after Loaded.
                Deployment.Current.Dispatcher.BeginInvoke(Host.Content.RaiseResized);
            }
        }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Reads the XAML that the component URI names (an embedded resource of its assembly) onto the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string s = resourceLocator.OriginalString.TrimStart('/');
            int i = s.IndexOf(";component/", StringComparison.Ordinal);
            string name = s.Substring(i + ";component/".Length);
            Assembly asm = component.GetType().Assembly;
            using (Stream stream = asm.GetManifestResourceStream(name))
            {
                if (stream == null) throw new ArgumentException("no resource " + resourceLocator);
                Markup.XamlLoader.LoadOnto(component, new StreamReader(stream).ReadToEnd());
            }
        }

        internal void RaiseStartup(System.Collections.Generic.IDictionary<string, string> initParams)
        {
            if (Startup != null) Startup(this, new StartupEventArgs(initParams));
        }

        internal void RaiseExit()
        {
            if (Exit != null) Exit(this, EventArgs.Empty);
        }

        /// <summary>Reports an exception that escaped UI work; false when nothing handled it.</summary>
        internal bool ReportUnhandled(Exception ex)
        {
            var e = new ApplicationUnhandledExceptionEventArgs(ex, false);
            if (UnhandledException != null) UnhandledException(this, e);
            return e.Handled;
        }
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        internal SilverlightHost() { Content = new Content(); }
        public Content Content { get; private set; }
    }

    public class Content
    {
        public double ActualWidth { get { return PluginHost.Width; } }
        public double ActualHeight { get { return PluginHost.Height; } }
        public event EventHandler Resized;
        internal void RaiseResized() { if (Resized != null) Resized(this, EventArgs.Empty); }
    }
}
