// Stand-in for Silverlight's event argument types and delegates of System.Windows and
// System.Windows.Input. They carry what the raiser gives them; nothing routes them through a tree
// except where UIElement raises them.
using System.Collections.Generic;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);
    public delegate void DragEventHandler(object sender, DragEventArgs e);
    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }

    public class RoutedEvent
    {
        internal string Name;
        internal RoutedEvent(string name) { Name = name; }
    }

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        public SizeChangedEventArgs(Size previousSize, Size newSize) { PreviousSize = previousSize; NewSize = newSize; }
        public Size NewSize { get; private set; }
        public Size PreviousSize { get; private set; }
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
        public bool Handled { get; set; }
        public Point GetPosition(UIElement relativeTo) { return new Point(); }
    }
}

namespace System.Windows.Input
{
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public enum Key { None, Back, Tab, Enter, Shift, Ctrl, Alt, Escape, Space, PageUp, PageDown, End, Home, Left, Up, Right, Down, Insert, Delete, A = 30 }
    [Flags] public enum ModifierKeys { None = 0, Alt = 1, Control = 2, Shift = 4, Windows = 8, Apple = 8 }

    public static class Keyboard
    {
        public static ModifierKeys Modifiers { get { return ModifierKeys.None; } }
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        internal Point Position;
        public Point GetPosition(UIElement relativeTo) { return Position; }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public bool Handled { get; set; }
        public int ClickCount { get { return 1; } }
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs(Key key) { Key = key; }
        public bool Handled { get; set; }
        public Key Key { get; private set; }
        public int PlatformKeyCode { get { return (int)Key; } }
    }

    public class Cursor
    {
        internal Cursor() { }
    }

    public static class Cursors
    {
        public static Cursor Arrow { get { return new Cursor(); } }
        public static Cursor Hand { get { return new Cursor(); } }
        public static Cursor Wait { get { return new Cursor(); } }
    }
}
