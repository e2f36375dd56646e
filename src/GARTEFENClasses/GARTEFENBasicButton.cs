/*
 * Extends Button with four image properties for the normal, mouse-over, pressed and disabled
 * looks. Each one is a dependency property, so XAML, a style or a binding can set it. Every
 * property is registered with its own static change callback, and the CLR properties only forward
 * to GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TeldaLin.GARTEFENClasses
{
    public class GARTEFENBasicButton : Button
    {
        /// <summary>
        /// The registered name must match the CLR wrapper's name for XAML to resolve it. The
        /// metadata gives no default, so the value starts as null.
        /// </summary>
        public static readonly DependencyProperty
          NormalImageProperty = DependencyProperty.Register("NormalImage", typeof(ImageSource), typeof(GARTEFENBasicButton), new PropertyMetadata(new PropertyChangedCallback(OnImageSourceChanged)));

        /// <summary>
        /// XAML and bindings may set the value through the property system without calling this
        /// setter, so extra logic belongs in the change callback rather than here.
        /// </summary>
        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        public static readonly DependencyProperty
          MouseOverImageProperty = DependencyProperty.Register("MouseOverImage", typeof(ImageSource), typeof(GARTEFENBasicButton), new PropertyMetadata(new PropertyChangedCallback(OnMouseOverImageSourceChanged)));

        public ImageSource MouseOverImage
        {
            get { return (ImageSource)GetValue(MouseOverImageProperty); }
            set { SetValue(MouseOverImageProperty, value); }
        }

        public static readonly DependencyProperty
          PressedImageProperty = DependencyProperty.Register("PressedImage", typeof(ImageSource), typeof(GARTEFENBasicButton), new PropertyMetadata(new PropertyChangedCallback(OnPressedImageSourceChanged)));

        public ImageSource PressedImage
        {
            get { return (ImageSource)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }

        public static readonly DependencyProperty
         DisabledImageProperty = DependencyProperty.Register("DisabledImage", typeof(ImageSource), typeof(GARTEFENBasicButton), new PropertyMetadata(new PropertyChangedCallback(OnDisabledImageSourceChanged)));

        public ImageSource DisabledImage
        {
            get { return (ImageSource)GetValue(DisabledImageProperty); }
            set { SetValue(DisabledImageProperty, value); }
        }

        /// <summary>
        /// The property system calls this for whichever button changed: d is that instance and e
        /// holds the old and new ImageSource.
        /// </summary>
        private static void OnImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnMouseOverImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnPressedImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnDisabledImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
