using System;
using System.Windows.Data;

namespace Evravel.ViewUtils
{
    /// <summary>
    /// Turns a duration given as "h:m:s" (fractions of a second dropped) into an "h:mm:ss" label.
    /// Null or empty input gives an empty label; text in another form is shown as it is.
    /// </summary>
    class ContentDurationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String duration = value as String;
            if (String.IsNullOrEmpty(duration))
                return "";

            string[] parts = duration.Split('.')[0].Split(':');
            int hours, minutes, seconds;
            if (parts.Length != 3 || !int.TryParse(parts[0], out hours) || !int.TryParse(parts[1], out minutes) || !int.TryParse(parts[2], out seconds))
                return duration;

            return string.Format("{0}:{1:00}:{2:00}", hours, minutes, seconds);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
