/*
 * Turns an icon base name and an active flag into an image brush from the application's images
 * folder.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SydaTia.Converters
{
    /// <summary>
    /// values[0] icon base name, values[1] active flag → ImageBrush of images/&lt;name&gt;.png or &lt;name&gt;_Active.png.
    /// </summary>
    public class MenuItemAvatarConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string name = values[0] as string;
            if (string.IsNullOrEmpty(name))
            {
                // An empty name yields no brush instead of a broken image path.
                return null;
            }
            // Any non-bool flag, such as an unset binding value, counts as inactive. For example,
            // ("Home", true) loads images/Home_Active.png.
            if (values[1] is bool && (bool)values[1])
            {
                name += "_Active";
            }
            return new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/images/" + name + ".png")));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; converting back is not supported.
            throw new NotImplementedException();
        }
    }
}
