/*
 * Formats a bound DateTime as a long date string for display. It uses the culture named in the
 * application's Culture setting, not the culture the binding passes in. For zh-CN the weekday name
 * is appended after the date, and other cultures get only the long date pattern. A formatting
 * error inside the try is logged and yields an empty string.
 */
using NLog;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SydaTia.Converters
{
    public class MeetingDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This cast sits outside the try, so a null or non-DateTime value throws to the
            // binding instead of being logged.
            DateTime dateTime = (DateTime)value;
            // An empty setting gives the invariant culture, whose Name is empty, so it takes the
            // else branch. An unknown culture name throws here, outside the try.
            CultureInfo cultureInfo = new CultureInfo(Properties.Settings.Default.Culture.Trim().ToLower());
            string result = string.Empty;
            try
            {
                if (cultureInfo.Name.Equals("zh-cn",StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        result = dateTime.ToString("D", cultureInfo) + " " + dateTime.ToString("dddd", cultureInfo);
                    }
                    catch(Exception)
                    {
                        // The fallback uses the short date pattern and the thread's current
                        // culture instead of the configured one.
                        result = dateTime.ToString("d") + " " + dateTime.ToString("dddd");
                        LogManager.GetCurrentClassLogger().Error("result:" + result);
                    }
                }
                else
                {
                    result = dateTime.ToString("D", cultureInfo);
                }

            }
            catch(Exception ex) { LogManager.GetCurrentClassLogger().Error(ex, "Error in MeetingDateConverter.Convert"); }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
