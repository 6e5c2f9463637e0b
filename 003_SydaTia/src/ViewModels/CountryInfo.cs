/*
 * Data for one country entry: an image, the dialing prefix, a numeric code and a display name.
 */
using System.Windows.Media.Imaging;

namespace SydaTia.ViewModels
{
    public class CountryInfo
    {
        public BitmapImage Image { get; set; }
        /// <summary>
        /// 国际号码前缀
        /// </summary>
        public string PhonePrefix { get; set; }

        public int CountryCode { get; set; }

        public string CountryName { get; set; }
    }
}
