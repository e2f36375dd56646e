/*
 * Extends Button with four ImageSource dependency properties, one each for the normal, mouse-over,
 * pressed and disabled looks. The static constructor registers each one under its name string from
 * GARTEFENConstants, with GARTEFENImageButton as owner type and no metadata, so there is no
 * default value and no change callback. Each CLR property only reads or writes its registered
 * property through GetValue and SetValue. No code here picks an image by button state; the
 * properties only hold the sources for other code, such as a style or template, to read.
 */
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TeldaLin.GARTEFENClasses
{
    public class GARTEFENImageButton : Button
    {
        #region DependencyProperty Define Variable
        /// <summary>
        /// Null here and assigned once in the static constructor, which runs before any instance is
        /// created or any static member is used.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty = null;
        public static readonly DependencyProperty MouseOverImageProperty = null;
        public static readonly DependencyProperty PressedImageProperty = null;
        public static readonly DependencyProperty DisabledImageProperty = null; 
        #endregion

        #region Property
        public ImageSource NormalImage
        {
            // Returns null until a value is set, because no default value was registered.
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        public ImageSource MouseOverImage
        {
            get { return (ImageSource)GetValue(MouseOverImageProperty); }
            set { SetValue(MouseOverImageProperty, value); }
        }

        public ImageSource PressedImage
        {
            get { return (ImageSource)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }
        public ImageSource DisabledImage
        {
            get { return (ImageSource)GetValue(DisabledImageProperty); }
            set { SetValue(DisabledImageProperty, value); }
        }
        #endregion

        #region Dependency Property Register
        /// <summary>
        /// Registering the same name twice for one owner type throws, so each of the four name
        /// constants must stay distinct.
        /// </summary>
        static GARTEFENImageButton()
        {
            NormalImageProperty = DependencyProperty.Register(GARTEFENConstants.DEPENDENCY_PROPERTY_NORMALIMAGE, typeof(ImageSource), typeof(GARTEFENImageButton), null);
            MouseOverImageProperty = DependencyProperty.Register(GARTEFENConstants.DEPENDENCY_PROPERTY_MOUSEOVERIMAGE, typeof(ImageSource), typeof(GARTEFENImageButton), null);
            PressedImageProperty = DependencyProperty.Register(GARTEFENConstants.DEPENDENCY_PROPERTY_PRESSEDIMAGE, typeof(ImageSource), typeof(GARTEFENImageButton), null);
            DisabledImageProperty = DependencyProperty.Register(GARTEFENConstants.DEPENDENCY_PROPERTY_DISABLEDIMAGE, typeof(ImageSource), typeof(GARTEFENImageButton), null);
        }
        #endregion
    }
}
