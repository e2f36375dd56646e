using System;
using System.Globalization;
using System.Windows.Data;

namespace TeldaLin.GARTEFENClasses
{
    /// <summary>
    /// Reads one named field from a GARTEFENFileItem for display. An optional inner converter can
    /// then reshape the value.
    /// </summary>
    public class GARTEFENFileItemIndexConverter : IValueConverter
    {
        private IValueConverter FieldValueConverter;
        public IValueConverter ValueConverter
        {
            get { return FieldValueConverter; }
            set { FieldValueConverter = value; }
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a GARTEFENFileItem becomes null here, and the indexer call below
            // then throws.
            GARTEFENFileItem fileItem = value as GARTEFENFileItem;
            string parameterString = parameter as string;
            object val = fileItem[parameterString];
            if (FieldValueConverter != null)
            {
                val = FieldValueConverter.Convert(val, targetType, parameter, culture);
            }
            return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object val = value;
            if (FieldValueConverter != null)
            {
                val = FieldValueConverter.ConvertBack(val, targetType, parameter, culture);
            }
            // Instead of a raw value, this returns a change record carrying the field name, so the
            // target side receives the name together with the new value.
            return new GARTEFENFileItem.PropertyValueChange(parameter as string, val);
        }
    }
}
