// Stand-in for Silverlight's controls (System.Windows.Controls and .Primitives): each keeps what is
// set, holds its content or children as a tree, and raises its events where a user's act (through
// the host) or the code would raise them. Nothing is drawn.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(Control), new PropertyMetadata(HorizontalAlignment.Center));
        public static readonly DependencyProperty VerticalContentAlignmentProperty = DependencyProperty.Register("VerticalContentAlignment", typeof(VerticalAlignment), typeof(Control), new PropertyMetadata(VerticalAlignment.Center));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Control), new PropertyMetadata(11d));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(Control), new PropertyMetadata(new FontFamily("Portable User Interface")));
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);

        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public Thickness BorderThickness { get; set; }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public VerticalAlignment VerticalContentAlignment { get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); } set { SetValue(VerticalContentAlignmentProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }

        /// <summary>
        /// Always returns true and moves no focus, unlike Silverlight, where Focus returns false
        /// when the control is disabled, hidden, not a tab stop or not in the visual tree.
        /// </summary>
        public bool Focus() { return true; }
    }

    /// <summary>No templates are drawn: a control keeps the name of the state it was last sent to.</summary>
    public class VisualStateManager : DependencyObject
    {
        internal static readonly DependencyProperty StateProperty = DependencyProperty.RegisterAttached("State", typeof(string), typeof(VisualStateManager), null);

        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            // No template is searched here: the name is stored and true comes back for any name,
            // unlike Silverlight, which returns false when the control's template defines no such
            // state.
            control.SetValue(StateProperty, stateName);
            return true;
        }
    }

    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), null);
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), null);
        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); Adopt(value); } }
        internal override IEnumerable<DependencyObject> LogicalChildren { get { if (Content is UIElement) yield return (UIElement)Content; } }
    }

    public class UserControl : Control
    {
        UIElement content;
        public UIElement Content { get { return content; } set { content = value; Adopt(value); } }
        internal override IEnumerable<DependencyObject> LogicalChildren { get { if (content != null) yield return content; } }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        readonly FrameworkElement owner;
        internal UIElementCollection(FrameworkElement owner) { this.owner = owner; }
        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); owner.Adopt(item); }
        protected override void SetItem(int index, UIElement item) { base.SetItem(index, item); owner.Adopt(item); }
    }

    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; private set; }
        internal override IEnumerable<DependencyObject> LogicalChildren { get { return Children; } }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class RowDefinitionCollection : Collection<RowDefinition> { }
    public class ColumnDefinitionCollection : Collection<ColumnDefinition> { }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        public Grid() { RowDefinitions = new RowDefinitionCollection(); ColumnDefinitions = new ColumnDefinitionCollection(); }
        public RowDefinitionCollection RowDefinitions { get; private set; }
        public ColumnDefinitionCollection ColumnDefinitions { get; private set; }

        public static void SetRow(FrameworkElement element, int value) { element.SetValue(RowProperty, value); }
        public static void SetColumn(FrameworkElement element, int value) { element.SetValue(ColumnProperty, value); }
        public static void SetRowSpan(FrameworkElement element, int value) { element.SetValue(RowSpanProperty, value); }
        public static void SetColumnSpan(FrameworkElement element, int value) { element.SetValue(ColumnSpanProperty, value); }
    }

    public class Border : FrameworkElement
    {
        UIElement child;
        public UIElement Child { get { return child; } set { child = value; Adopt(value); } }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        internal override IEnumerable<DependencyObject> LogicalChildren { get { if (child != null) yield return child; } }
    }

    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(""));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public double FontSize { get; set; } = 11;
        public FontWeight FontWeight { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
    }

    public class Button : ButtonBase { }

    public class CheckBox : ToggleButton { }

    public class ProgressBar : RangeBase { }

    public class Slider : RangeBase { }

    public class ItemsControl : Control
    {
        public ItemsControl() { Items = new ItemCollection(this); }
        public ItemCollection Items { get; private set; }
        internal override IEnumerable<DependencyObject> LogicalChildren { get { foreach (object o in Items) if (o is DependencyObject) yield return (DependencyObject)o; } }
    }

    public class ItemCollection : Collection<object>
    {
        readonly FrameworkElement owner;
        internal ItemCollection(FrameworkElement owner) { this.owner = owner; }
        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); owner.Adopt(item); }
    }

    public static class ToolTipService
    {
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.RegisterAttached("ToolTip", typeof(object), typeof(ToolTipService), null);
        public static void SetToolTip(DependencyObject element, object value) { element.SetValue(ToolTipProperty, value); }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        protected virtual void OnClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
        }

        /// <summary>ButtonBase handles the click's MouseLeftButtonUp (handlers attached with += never hear it) and raises Click.</summary>
        internal override void RaiseLeftClick()
        {
            if (RaiseLeftButtonDown()) OnClick();
        }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false));
        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        internal override void OnPropertyChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnPropertyChanged(dp, oldValue, newValue);
            if (dp != IsCheckedProperty) return;
            // A null IsChecked raises Unchecked in this stub, unlike Silverlight, which raises
            // Indeterminate when IsChecked becomes null.
            var handler = (newValue as bool?) == true ? Checked : Unchecked;
            if (handler != null) handler(this, new RoutedEventArgs { OriginalSource = this });
        }

        protected override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public class RangeBase : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), new PropertyMetadata(0d));
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 1;
        /// <summary>
        /// Value is stored as set, with no clamp to Minimum and Maximum and no ValueChanged event,
        /// unlike Silverlight's RangeBase, which coerces Value into that range and raises
        /// ValueChanged.
        /// </summary>
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
    }

    public class ScrollBar : RangeBase
    {
    }
}
