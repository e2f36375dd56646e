/*
 * Declares three delegate types that share the routed-event handler signature: a sender object and
 * RoutedEventArgs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace TeldaLin
{
    public delegate void CheckedCheckBoxDelegate(object sender, RoutedEventArgs e);
    public delegate void UncheckedCheckBoxDelegate(object sender, RoutedEventArgs e);
    public delegate void ClickButtonDelegate(object sender, RoutedEventArgs e);
}
