// Stand-in for Silverlight's dependency property system (System.Windows.DependencyObject,
// DependencyProperty, PropertyMetadata): values are kept in a per-object store; a change calls the
// property's callback. Nothing else (no inheritance of values, no animation layer).
using System.Collections.Generic;
using System.Windows.Threading;

namespace System.Windows
{
    /// <summary>
    /// SetValue stores what Markup.XamlValues.Convert returns in the object's dictionary, and calls
    /// OnPropertyChanged and then the metadata callback only when that differs from the previous
    /// effective value. Unlike Silverlight, the callback's event args carry no property, old value
    /// or new value, and Register ignores the name and owner type.
    /// </summary>
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { Callback = propertyChangedCallback; }
        public object DefaultValue { get; private set; }
        internal PropertyChangedCallback Callback;
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs() { }
    }

    public class DependencyProperty
    {
        public static readonly object UnsetValue = new object();
        internal Type PropertyType;
        internal PropertyMetadata Metadata;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty { PropertyType = propertyType, Metadata = typeMetadata };
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }

        internal object DefaultValue
        {
            get
            {
                if (Metadata != null && Metadata.DefaultValue != null) return Metadata.DefaultValue;
                return PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null;
            }
        }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher { get { return DispatcherInstance; } }
        internal static readonly Dispatcher DispatcherInstance = new Dispatcher();

        public object GetValue(DependencyProperty dp)
        {
            object v;
            return values.TryGetValue(dp, out v) ? v : dp.DefaultValue;
        }

        public object ReadLocalValue(DependencyProperty dp)
        {
            object v;
            return values.TryGetValue(dp, out v) ? v : DependencyProperty.UnsetValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            value = Markup.XamlValues.Convert(value, dp.PropertyType);
            object old = GetValue(dp);
            values[dp] = value;
            if (!Equals(old, value))
            {
                OnPropertyChanged(dp, old, value);
                if (dp.Metadata != null && dp.Metadata.Callback != null)
                    dp.Metadata.Callback(this, new DependencyPropertyChangedEventArgs());
            }
        }

        internal virtual void OnPropertyChanged(DependencyProperty dp, object oldValue, object newValue) { }
    }
}
