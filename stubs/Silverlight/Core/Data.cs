// Stand-in for Silverlight's data binding (System.Windows.Data): a binding reads a one-step path
// (or the whole source) from the element's DataContext, passes it through the converter, and
// follows INotifyPropertyChanged of that source.
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public Binding(string path) { Path = new PropertyPath(path); }
        public PropertyPath Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    public sealed class PropertyPath
    {
        public PropertyPath(string path, params object[] pathParameters) { Path = path; }
        public string Path { get; private set; }
    }

    public class BindingExpression
    {
        readonly FrameworkElement target;
        readonly DependencyProperty property;
        readonly Binding binding;
        INotifyPropertyChanged watched;

        internal BindingExpression(FrameworkElement target, DependencyProperty property, Binding binding)
        {
            this.target = target; this.property = property; this.binding = binding;
        }

        public object DataItem { get { return target.DataContext; } }

        internal static BindingExpression Apply(FrameworkElement target, DependencyProperty dp, Binding binding)
        {
            var expr = new BindingExpression(target, dp, binding);
            expr.Update();
            return expr;
        }

        /// <summary>Re-reads every binding in the subtree (its data context changed).</summary>
        internal static void RefreshTree(FrameworkElement root)
        {
            foreach (var b in root.Bindings.ToArray()) new BindingExpression(root, b.Key, b.Value).Update();
            foreach (DependencyObject c in Media.VisualTreeHelper.Children(root))
            {
                var fe = c as FrameworkElement;
                if (fe != null) RefreshTree(fe);
            }
        }

        void Update()
        {
            object source = DataItem;
            if (source == null) return;
            string path = binding.Path == null ? null : binding.Path.Path;
            object value = source;
            if (!string.IsNullOrEmpty(path) && path != ".")
            {
                // The whole path is looked up as one property name, so a dotted or indexed path
                // finds nothing and leaves the target as it was, unlike Silverlight, which walks
                // each step of the path.
                PropertyInfo p = source.GetType().GetProperty(path);
                if (p == null) return;
                value = p.GetValue(source, null);
                var npc = source as INotifyPropertyChanged;
                if (npc != null && watched == null)
                {
                    watched = npc;
                    npc.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == path && target.DataContext == s) Update();
                    };
                }
            }
            if (binding.Converter != null)
                value = binding.Converter.Convert(value, property.PropertyType, binding.ConverterParameter, CultureInfo.CurrentCulture);
            if (value != null && property.PropertyType == typeof(string) && !(value is string)) value = value.ToString();
            target.SetValue(property, value);
        }
    }
}
