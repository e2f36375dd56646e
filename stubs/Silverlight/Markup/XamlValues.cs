// Part of the stand-in's XAML reader: converts attribute text (and plain numbers) to a property's
// type the way Silverlight's type converters do for the kinds the project's XAML uses.
using System.Globalization;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Markup
{
    internal static class XamlValues
    {
        internal static object Convert(object value, Type t)
        {
            if (value == null || t == null || t.IsInstanceOfType(value)) return value;
            Type u = Nullable.GetUnderlyingType(t) ?? t;
            if (u.IsInstanceOfType(value)) return value;
            var s = value as string;
            if (s == null)
            {
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(u) && !u.IsEnum) return System.Convert.ChangeType(value, u, CultureInfo.InvariantCulture);
                if (value is Color && typeof(Brush).IsAssignableFrom(u)) return new SolidColorBrush((Color)value);
                return value;
            }
            s = s.Trim();
            if (u == typeof(object)) return s;
            if (u == typeof(double)) return s == "Auto" ? double.NaN : double.Parse(s, CultureInfo.InvariantCulture);
            if (u.IsEnum) return Enum.Parse(u, s, true);
            if (typeof(IConvertible).IsAssignableFrom(u)) return System.Convert.ChangeType(s, u, CultureInfo.InvariantCulture);
            if (u == typeof(Thickness)) { double[] n = Numbers(s); return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]); }
            if (u == typeof(GridLength))
            {
                if (s == "Auto") return GridLength.Auto;
                if (s.EndsWith("*", StringComparison.Ordinal)) return new GridLength(s == "*" ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
            }
            if (u == typeof(DataGridLength)) return s == "Auto" ? DataGridLength.Auto : new DataGridLength(double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), s.EndsWith("*", StringComparison.Ordinal) ? DataGridLengthUnitType.Star : DataGridLengthUnitType.Pixel);
            if (u == typeof(Color)) return ParseColor(s);
            if (typeof(Brush).IsAssignableFrom(u)) return new SolidColorBrush(ParseColor(s));
            if (u == typeof(FontFamily)) return new FontFamily(s);
            // An unknown weight name fails here with a NullReferenceException; Silverlight's
            // reader reports a XamlParseException.
            if (u == typeof(FontWeight)) return (FontWeight)typeof(FontWeights).GetProperty(s).GetValue(null, null);
            if (u == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (typeof(ImageSource).IsAssignableFrom(u)) return new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
            if (u == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            return value;
        }

        static double[] Numbers(string s)
        {
            string[] parts = s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var n = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++) n[i] = double.Parse(parts[i], CultureInfo.InvariantCulture);
            return n;
        }

        internal static Color ParseColor(string s)
        {
            if (s.StartsWith("#", StringComparison.Ordinal))
            {
                string h = s.Substring(1);
                if (h.Length == 6) h = "FF" + h;
                uint v = uint.Parse(h, NumberStyles.HexNumber);
                return Color.FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }
            PropertyInfo p = typeof(Colors).GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (p == null) throw new XamlParseException("unknown colour " + s);
            return (Color)p.GetValue(null, null);
        }
    }
}
