/*
 * Turns view-model values into WPF images for bindings. A delay status picks a signal icon, a flag
 * picks a top badge, and a vip string picks a line-type icon. Delay icons are loaded through
 * Utils.CreateBitmapImageFromResource, while the other two converters build pack URIs into the
 * Resources folder of the running assembly. All three are one-way: ConvertBack returns null, so
 * bindings must not write back through them.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Advertise;
using System.Windows.Media.Imaging;
using System.Reflection;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views
{
    public class DelayToIconImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String iconName = "";
            // The value is unboxed without a check, so binding anything other than a
            // DelayManager.DelayStatus throws InvalidCastException.
            switch ((DelayManager.DelayStatus)value)
            {
                case DelayManager.DelayStatus.eDelayStrong:
                    iconName = "CurrentLine_Icon_Strong.png";
                    break;
                case DelayManager.DelayStatus.eDelayMedium:
                    iconName = "CurrentLine_Icon_Medium.png";
                    break;
                case DelayManager.DelayStatus.eDelayWeak:
                    // Weak delay shares the medium icon, so strong, medium/weak and timeout give
                    // three distinct images.
                    iconName = "CurrentLine_Icon_Medium.png";
                    break;
                case DelayManager.DelayStatus.eDelayTimeout:
                    iconName = "CurrentLine_Icon_None.png";
                    break;
                case DelayManager.DelayStatus.eDelayUnknown:
                default:
                    // Unknown and any unlisted status return null, so the bound image shows
                    // nothing and no resource is loaded.
                    return null;
            }
            return Utils.CreateBitmapImageFromResource(iconName);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class TopToIconImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool. True yields the top badge, and false yields null,
            // which leaves the image empty.
            var context = (bool)value;
            if (context)
            {
                return new BitmapImage(new Uri("pack://application:,,,/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/" + "Resources/CurrentLine_Icon_Top.png", UriKind.Absolute));
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class StringToVipImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String vip = (String)value;
            String imgFileName = "";
            // The string is compared by value against the view model's constants in the order
            // auto, free, vip. Any other string falls through to the FREE icon.
            if (vip == MyMainViewModel.AutoServerVipString)
            {
                imgFileName = "icon_auto.png";
            }
            else if (vip == MyMainViewModel.FreeServerVipString)
            {
                imgFileName = "line_icon_free.png";
            }
            else if (vip == MyMainViewModel.ServerVipString)
            {
                imgFileName = "CurrentLine_Icon_VIP.png";
            }
            else
            {
                imgFileName = "CurrentLine_Icon_FREE.png";
            }
            return new BitmapImage(new Uri("pack://application:,,,/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/" + "Resources/" + imgFileName, UriKind.Absolute));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
