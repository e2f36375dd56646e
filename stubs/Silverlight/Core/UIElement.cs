// Stand-in for Silverlight's System.Windows.UIElement and FrameworkElement: properties keep what is
// set; events are plain events that the host (a user's act) or the stand-in itself raises. Nothing
// is measured or drawn: ActualWidth/ActualHeight are the set size, else the parent's, and at the
// root the plug-in's size that the host gives.
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    /// <summary>
    /// Elements form a tree through Parent and LogicalChildren, which AllowDrop, DataContext,
    /// ActualWidth/ActualHeight, FindName and bubbling all climb or walk. Adopt queues Loaded on
    /// the dispatcher when a child joins a loaded parent. RaiseLoadedTree then marks the subtree
    /// loaded, children before their parent. After load, a change to Width or Height re-raises
    /// SizeChanged wherever the actual size moved.
    /// </summary>
    public class UIElement : DependencyObject
    {
        public static readonly RoutedEvent MouseLeftButtonDownEvent = new RoutedEvent();
        public static readonly RoutedEvent KeyDownEvent = new RoutedEvent();

        readonly Dictionary<RoutedEvent, List<Delegate>> routed = new Dictionary<RoutedEvent, List<Delegate>>();
        bool? allowDrop;

        public Visibility Visibility { get; set; }

        /// <summary>Whether drops are taken; an element that sets none has its parent's.</summary>
        public bool AllowDrop
        {
            get { var p = VisualTreeHelper.GetParent(this) as UIElement; return allowDrop ?? (p != null && p.AllowDrop); }
            set { allowDrop = value; }
        }
        public bool UseLayoutRounding { get; set; } = true;

        /// <summary>
        /// Unlike Silverlight, where these mouse events bubble, MouseLeftButtonUp and
        /// MouseRightButtonDown are raised only on the element whose Raise method is called.
        /// </summary>
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseButtonEventHandler MouseRightButtonDown;
        public event DragEventHandler Drop;

        /// <summary>
        /// handledEventsToo is ignored and RaiseRouted never checks Handled, so every added handler
        /// on the path hears the event. In Silverlight, setting Handled stops the handlers that
        /// were added with handledEventsToo false.
        /// </summary>
        public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo)
        {
            if (!routed.ContainsKey(routedEvent)) routed[routedEvent] = new List<Delegate>();
            routed[routedEvent].Add(handler);
        }

        public void RemoveHandler(RoutedEvent routedEvent, Delegate handler)
        {
            if (routed.ContainsKey(routedEvent)) routed[routedEvent].Remove(handler);
        }

        /// <summary>Handlers added with AddHandler hear the event as it bubbles from this element up to the root.</summary>
        void RaiseRouted(RoutedEvent ev, object sender, EventArgs e)
        {
            for (UIElement u = this; u != null; u = VisualTreeHelper.GetParent(u) as UIElement)
            {
                List<Delegate> list;
                if (u.routed.TryGetValue(ev, out list))
                    foreach (Delegate d in list.ToArray()) d.DynamicInvoke(u, e);
            }
        }

        /// <summary>False on or inside a disabled control: it takes no mouse input.</summary>
        internal bool TakesMouseInput
        {
            get
            {
                for (DependencyObject d = this; d != null; d = VisualTreeHelper.GetParent(d))
                    if (d is Controls.Control && !((Controls.Control)d).IsEnabled) return false;
                return true;
            }
        }

        /// <summary>A user's left click (down then up) on this element, as the host makes it.</summary>
        internal virtual void RaiseLeftClick()
        {
            if (!RaiseLeftButtonDown()) return;
            var up = new MouseButtonEventArgs { OriginalSource = this };
            if (MouseLeftButtonUp != null) MouseLeftButtonUp(this, up);
        }

        /// <summary>The press of a left click; false when the element takes no mouse input.</summary>
        internal bool RaiseLeftButtonDown()
        {
            if (!TakesMouseInput) return false;
            VisualTreeHelper.Pointer = this;
            var down = new MouseButtonEventArgs { OriginalSource = this };
            RaiseRouted(MouseLeftButtonDownEvent, this, down);
            return true;
        }

        /// <summary>A user's right click on this element, or on source inside it (the event bubbling up to here).</summary>
        internal void RaiseRightClick(UIElement source = null)
        {
            if (!TakesMouseInput) return;
            VisualTreeHelper.Pointer = source ?? this;
            var e = new MouseButtonEventArgs { OriginalSource = source ?? this };
            if (MouseRightButtonDown != null) MouseRightButtonDown(this, e);
        }

        internal void RaiseKeyDown(Key key)
        {
            var e = new KeyEventArgs(key) { OriginalSource = this };
            RaiseRouted(KeyDownEvent, this, e);
        }

        /// <summary>A user's drop on this element: none where drops are not allowed; else it bubbles up to the root.</summary>
        internal void RaiseDrop(IDataObject data)
        {
            if (!AllowDrop) return;
            var e = new DragEventArgs(data) { OriginalSource = this };
            for (UIElement u = this; u != null; u = VisualTreeHelper.GetParent(u) as UIElement)
                if (u.Drop != null) u.Drop(u, e);
        }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);

        internal Dictionary<string, object> NameScope;
        internal readonly List<KeyValuePair<DependencyProperty, Binding>> Bindings = new List<KeyValuePair<DependencyProperty, Binding>>();
        internal bool IsLoaded;
        double lastWidth = double.NaN, lastHeight = double.NaN;

        public string Name { get; set; }
        public object Tag { get; set; }
        public DependencyObject Parent { get; internal set; }
        public Style Style { get; set; }
        public Thickness Margin { get; set; }
        public double MinWidth { get; set; }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); } set { SetValue(HorizontalAlignmentProperty, value); } }
        public VerticalAlignment VerticalAlignment { get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }

        public object DataContext
        {
            get
            {
                object v = ReadLocalValue(DataContextProperty);
                if (v != DependencyProperty.UnsetValue) return v;
                var p = Parent as FrameworkElement;
                return p == null ? null : p.DataContext;
            }
            set { SetValue(DataContextProperty, value); BindingExpression.RefreshTree(this); }
        }

        public double ActualWidth
        {
            get
            {
                if (!double.IsNaN(Width)) return Width;
                var p = Parent as FrameworkElement;
                if (p != null) return p.ActualWidth;
                return Application.Current != null && Application.Current.RootVisual == this ? PluginHost.Width : 0;
            }
        }

        public double ActualHeight
        {
            get
            {
                if (!double.IsNaN(Height)) return Height;
                var p = Parent as FrameworkElement;
                if (p != null) return p.ActualHeight;
                return Application.Current != null && Application.Current.RootVisual == this ? PluginHost.Height : 0;
            }
        }

        public event RoutedEventHandler Loaded;
        public event SizeChangedEventHandler SizeChanged;
        public event EventHandler LayoutUpdated;

        public object FindName(string name)
        {
            FrameworkElement e = this;
            while (e != null)
            {
                object found;
                if (e.NameScope != null && e.NameScope.TryGetValue(name, out found)) return found;
                e = e.Parent as FrameworkElement;
            }
            return Find(this, name);
        }

        static object Find(DependencyObject d, string name)
        {
            var fe = d as FrameworkElement;
            if (fe != null && fe.Name == name) return fe;
            foreach (DependencyObject c in VisualTreeHelper.Children(d))
            {
                object r = Find(c, name);
                if (r != null) return r;
            }
            return null;
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            Bindings.RemoveAll(b => b.Key == dp);
            Bindings.Add(new KeyValuePair<DependencyProperty, Binding>(dp, binding));
            return BindingExpression.Apply(this, dp, binding);
        }

        /// <summary>Children in the tree under this element (content, child, children, items).</summary>
        internal virtual IEnumerable<DependencyObject> LogicalChildren { get { yield break; } }

        internal void Adopt(object child)
        {
            var fe = child as FrameworkElement;
            if (fe == null) return;
            fe.Parent = this;
            BindingExpression.RefreshTree(fe);
            if (IsLoaded) fe.QueueLoaded();
        }

        internal void QueueLoaded()
        {
            Deployment.Current.Dispatcher.BeginInvoke(RaiseLoadedTree);
        }

        internal void RaiseLoadedTree()
        {
            if (IsLoaded) return;
            IsLoaded = true;
            foreach (DependencyObject c in VisualTreeHelper.Children(this))
            {
                var fe = c as FrameworkElement;
                if (fe != null) fe.RaiseLoadedTree();
            }
            if (Loaded != null) Loaded(this, new RoutedEventArgs { OriginalSource = this });
            RaiseSizeIfChanged();
            if (LayoutUpdated != null) LayoutUpdated(this, EventArgs.Empty);
        }

        /// <summary>Raises SizeChanged over the tree where the actual size moved (on load and on resize).</summary>
        internal void RaiseSizeIfChanged()
        {
            double w = ActualWidth, h = ActualHeight;
            if (w != lastWidth || h != lastHeight)
            {
                lastWidth = w; lastHeight = h;
                if (SizeChanged != null) SizeChanged(this, new SizeChangedEventArgs());
            }
            foreach (DependencyObject c in VisualTreeHelper.Children(this))
            {
                var fe = c as FrameworkElement;
                if (fe != null && fe.IsLoaded) fe.RaiseSizeIfChanged();
            }
        }

        internal override void OnPropertyChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            if ((dp == WidthProperty || dp == HeightProperty) && IsLoaded) RaiseSizeIfChanged();
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
    }

    public class Style
    {
        /// <summary>
        /// targetType is ignored here; Silverlight keeps it as TargetType.
        /// </summary>
        public Style(Type targetType) { Setters = new SetterBaseCollection(); }
        public Style BasedOn { get; set; }
        public SetterBaseCollection Setters { get; private set; }
    }

    public class SetterBase { }

    public class SetterBaseCollection : System.Collections.ObjectModel.Collection<SetterBase> { }

    public class Setter : SetterBase
    {
        /// <summary>
        /// The property and value are dropped, unlike Silverlight's Setter, which keeps them in
        /// Property and Value.
        /// </summary>
        public Setter(DependencyProperty property, object value) { }
    }

    /// <summary>A template keeps its XAML and builds its content when asked.</summary>
    public class FrameworkTemplate : DependencyObject
    {
        internal System.Xml.Linq.XElement Xaml;
        public DependencyObject LoadContent()
        {
            if (Xaml == null) return null;
            return (DependencyObject)Markup.XamlLoader.Create(Xaml, null, null);
        }
    }

    public class DataTemplate : FrameworkTemplate { }
}
