// Stand-in for Silverlight's event argument types and delegates of System.Windows and
// System.Windows.Input. They carry what the raiser gives them; nothing routes them through a tree
// except where UIElement raises them.
using System.Collections.Generic;

namespace System.Windows
{
    /// <summary>
    /// Each argument type holds only what its constructor or setters are given, and a drop's data
    /// is a single format-to-value pair in DataObject. Unlike Silverlight,
    /// MouseEventArgs.GetPosition ignores its argument and always returns an empty Point.
    /// </summary>
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);
    public delegate void DragEventHandler(object sender, DragEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }

    public class RoutedEvent
    {
        internal RoutedEvent() { }
    }

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs() { }
    }

    public class StartupEventArgs : EventArgs
    {
        public StartupEventArgs(IDictionary<string, string> initParams) { InitParams = initParams; }
        public IDictionary<string, string> InitParams { get; private set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public interface IDataObject
    {
        object GetData(string format);
        bool GetDataPresent(string format);
    }

    public static class DataFormats
    {
        public static readonly string FileDrop = "FileDrop";
    }

    /// <summary>What a drop carries; the host drops files (FileInfo[] under FileDrop).</summary>
    internal class DataObject : IDataObject
    {
        readonly Dictionary<string, object> data = new Dictionary<string, object>();
        public DataObject(string format, object value) { data[format] = value; }
        public object GetData(string format) { object v; return data.TryGetValue(format, out v) ? v : null; }
        public bool GetDataPresent(string format) { return data.ContainsKey(format); }
    }

    public class DragEventArgs : RoutedEventArgs
    {
        internal DragEventArgs(IDataObject data) { Data = data; }
        public IDataObject Data { get; private set; }
    }
}

namespace System.Windows.Input
{
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public enum Key { None, Back, Tab, Enter, Shift, Ctrl, Alt, Escape, Space, PageUp, PageDown, End, Home, Left, Up, Right, Down, Insert, Delete, A = 30 }

    public class MouseEventArgs : RoutedEventArgs
    {
        public Point GetPosition(UIElement relativeTo) { return new Point(); }
    }

    public class MouseButtonEventArgs : MouseEventArgs { }

    public class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs(Key key) { Key = key; }
        public bool Handled { get; set; }
        public Key Key { get; private set; }
    }
}
