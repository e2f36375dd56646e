/*
 * Holds one-way value converters that turn numeric binding values into display text,
 * event-argument types exposed to browser script, and two StackPanel subclasses that forward their
 * child controls' events. The size and speed converters yield "-" for null, while the time
 * converter yields an empty string. The argument classes carry a result, an index or an error
 * triple, each under a script alias. The panels hook their direct CheckBox or Button children once
 * loaded and pass each event to a static delegate shared by all instances.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Windows.Data;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using System.IO;

namespace TeldaLin.GARTEFENClasses
{
    public class GARTEFENTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = "";
            if (value != null)
            {
                // The value must be a boxed double, since any other boxed type fails the unboxing
                // cast. Example: 3725 seconds gives 1, 62 % 60 = 2 and 5, so "1:02:05".
                double time = (double)value;
                // Each part is truncated to whole hours, minutes and seconds. The "##" pattern
                // prints nothing for an hour part of 0, so short times start with a bare colon.
                ret = string.Format("{0:##}:{1:00}:{2:00}", Math.Floor(time / 3600), Math.Floor(time / 60) % 60, Math.Floor(time % 60));
            }

            return ret;

        }
        /// <summary>
        /// Conversion is display-only; a two-way binding that writes back reaches this exception,
        /// as in the other converters here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    public class GARTEFENFileSizeCommaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = "";

            if (value != null)
            {
                double size = (double)value;
                // N0 adds group separators and rounds to a whole number using the current thread
                // culture, not the culture argument; 1234567.6 becomes 1,234,568 under an English
                // culture.
                ret = string.Format("{0:N0}", size);
            }
            else
            {
                ret = "-";
            }
            return ret;

        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class GARTEFENFileSizeByteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = "";
            if (value != null)
            {
                double bytes = (double)value;
                // Each unit is kept until the value reaches 1000 of it, so 1000 bytes already
                // shows as KB: 1000 / 1024 is about 0.98, which #,0 rounds to 1.
                if (bytes >= 0 && bytes < 1000)
                {
                    ret = string.Format("{0:#,0}", bytes) + " Bytes";
                }
                else if (bytes < 1024000)
                {
                    // KB is shown whole, so 1500 bytes (1.46 KB) prints as 1 KB. Negative values
                    // also fail the first test and land here.
                    ret = string.Format("{0:#,0}", bytes / 1024) + " KB";
                }
                else if (bytes < 1048576000)
                {
                    // 1024000 bytes, the first MB value, is 0.98 MB; up to two decimals are kept.
                    ret = string.Format("{0:#,0.##}", bytes / 1048576) + " MB";
                }
                else
                {
                    // From 1048576000 bytes (1000 MB) on, sizes are shown in GB with up to two
                    // decimals.
                    ret = string.Format("{0:#,0.##}", bytes / 1073741824) + " GB";
                }
            }
            else
            {
                ret = "-";
            }
            return ret;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class GARTEFENSpeedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = "";
            if (value != null)
            {
                double speed = (double)value;
                // Unlike the size converter, units switch at exact powers of 1024, so 1048575 B/s
                // still prints as 1,024 KB/s.
                if (speed >= 1073741824)
                {
                    ret = string.Format("{0:#,0.##}", speed / 1073741824) + " GB/s";
                }
                else if (speed >= 1048576)
                {
                    ret = string.Format("{0:#,0.##}", speed / 1048576) + " MB/s";
                }
                else if (speed >= 1024)
                {
                    // KB/s is rounded to a whole number: 1600 B/s is 1.5625 KB/s and prints as 2
                    // KB/s.
                    ret = string.Format("{0:#,0}", speed / 1024) + " KB/s";
                }
                else
                {
                    // Values under 1024, negatives included, print as bytes per second.
                    ret = string.Format("{0:#,0}", speed) + " B/s";
                }
            }
            else
            {
                ret = "-";
            }
            return ret;

        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// ScriptableType lets browser script read these arguments when an event reaches the page;
    /// script sees the ScriptAlias names such as Result and Index, not the C# property names.
    /// </summary>
    [ScriptableType]
    public class TransferCompleteEventArgs : EventArgs
    {
        public TransferCompleteEventArgs(string szResult) { _szResult = szResult; }
        string _szResult = String.Empty;
        [ScriptableMember(ScriptAlias = "Result")]
        public string szResult
        {
            get { return _szResult; }
            set { _szResult = value; }
        }
    }

    [ScriptableType]
    public class TransferringItemEventArgs : EventArgs
    {
        public TransferringItemEventArgs(long index) { _Index = index; }
        long _Index = 0;
        [ScriptableMember(ScriptAlias = "Index")]
        public long Index
        {
            get { return _Index; }
            set { _Index = value; }
        }
    }

    [ScriptableType]
    public class ErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The field initializers are overwritten by the constructor, so a null argument stays null
        /// rather than becoming an empty string.
        /// </summary>
        public ErrorEventArgs(string szErrorCode, string szErrorMessage, string szErrorDetailMessage)
        {
            _szErrorCode = szErrorCode;
            _szErrorMessage = szErrorMessage;
            _szErrorDetailMessage = szErrorDetailMessage;
        }
        string _szErrorCode = String.Empty;
        [ScriptableMember(ScriptAlias = "ErrorCode")]
        public string szErrorCode
        {
            get { return _szErrorCode; }
            set { _szErrorCode = value; }
        }

        string _szErrorMessage = String.Empty;
        [ScriptableMember(ScriptAlias = "ErrorMessage")]
        public string szErrorMessage
        {
            get { return _szErrorMessage; }
            set { _szErrorMessage = value; }
        }

        string _szErrorDetailMessage = String.Empty;
        [ScriptableMember(ScriptAlias = "ErrorDetailMessage")]
        public string szErrorDetailMessage
        {
            get { return _szErrorDetailMessage; }
            set { _szErrorDetailMessage = value; }
        }
    }

    public class GARTEFENCheckBoxStackPanel : StackPanel
    {
        public GARTEFENCheckBoxStackPanel()
        {
            // Children are inspected on Loaded rather than here because XAML content is not yet
            // added when the constructor runs.
            this.Loaded += new RoutedEventHandler(GARTEFENCheckBoxStackPanel_Loaded);
        }
        public void GARTEFENCheckBoxStackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Only direct children present at load time are scanned; CheckBoxes nested in other
            // panels or added later are not hooked.
            for (int i = 0; i < this.Children.Count; i++)
            {
                if (this.Children[i] is CheckBox)
                {
                    CheckBox objbox = this.Children[i] as CheckBox;
                    if (objbox != null)
                    {
                        objbox.Checked += new RoutedEventHandler(CheckBox_Checked);
                        objbox.Unchecked += new RoutedEventHandler(CheckBox_Unchecked);
                    }
                }
            }
        }
        /// <summary>
        /// Static, so every panel instance routes to the same handlers, and assigning one replaces
        /// it for all panels.
        /// </summary>
        public static CheckedCheckBoxDelegate CheckBoxCallBack;
        public static UncheckedCheckBoxDelegate UnCheckBoxCallBack;

        public void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Called without a null check, so the delegate must be assigned before any hooked box
            // is toggled.
            CheckBoxCallBack(sender, e);
        }
        public void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            UnCheckBoxCallBack(sender, e);
        }
        /// <summary>
        /// Depth-first search of the visual tree: each child is tested before its descendants, and
        /// the first child whose exact type is T (a subclass does not match) ends the loop at every
        /// level. With no visual children the result is null.
        /// </summary>
        public T GetChild<T>(DependencyObject obj) where T : DependencyObject
        {
            DependencyObject child = null;
            // 所有子对象
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (null != child && child.GetType() == typeof(T))
                {
                    break;
                }
                if (null != child)
                {
                    // 递归
                    child = GetChild<T>(child);
                    // A match found deeper is passed back up; when the recursion returns null, the
                    // loop moves on to the next sibling.
                    if (null != child && child.GetType() == typeof(T))
                    {
                        break;
                    }
                }
            }
            return child as T;
        }
    }

    public class GARTEFENButtonStackPanel : StackPanel
    {
        public GARTEFENButtonStackPanel()
        {
            this.Loaded += new RoutedEventHandler(GARTEFENButtonStackPanel_Loaded);
        }
        public void GARTEFENButtonStackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // As with the checkbox panel, only direct Button children present at load time are
            // wired.
            for (int i = 0; i < this.Children.Count; i++)
            {
                if (this.Children[i] is Button)
                {
                    Button objbtn = this.Children[i] as Button;
                    if (objbtn != null)
                    {
                        objbtn.Click += new RoutedEventHandler(Button_Click);
                    }
                }
            }
        }
        /// <summary>
        /// Shared across all button panels and invoked without a null check, so it must be set
        /// before any hooked button is clicked.
        /// </summary>
        public static ClickButtonDelegate ClickButtonCallBack;
        public void Button_Click(object sender, RoutedEventArgs e)
        {
            ClickButtonCallBack(sender, e);
        }
    }
}
