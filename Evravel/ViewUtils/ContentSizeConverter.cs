/*
 * Formats a byte count held as a string into a short size label in KB, MB or GB for display. Null
 * or empty input yields an empty string.
 */
using System;
using System.Windows.Data;

namespace Evravel.ViewUtils
{
    class ContentSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String size = (String)value;

            if (size != null && !size.Equals(""))
            {
                double tempSize = double.Parse(size);

                if (tempSize == 0)
                    size = "0KB";
                else if (tempSize < 1024)
                    size = "1KB";
                else if (tempSize < 1048576)
                {
                    // The thresholds are powers of 1024. For example, 1536 bytes becomes 1.50KB
                    // and 5242880 bytes becomes 5.00MB.
                    tempSize = tempSize / 1024;
                    size = tempSize.ToString("0.00") + "KB";
                }
                else if (tempSize < 1073741824)
                {
                    tempSize = tempSize / 1048576;
                    size = tempSize.ToString("0.00") + "MB";
                }
                else
                {
                    tempSize = tempSize / 1073741824;
                    size = tempSize.ToString("0.00") + "GB";
                }

                return size;
            }
            else
                return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
