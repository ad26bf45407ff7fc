/*
 * Turns a rating string into a single star icon. The converter parameter packs a threshold digit
 * and a content kind, such as "3Movie". When the bound rating reaches the threshold, the star for
 * that kind is returned; otherwise a gray star is returned.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Evravel.ViewUtils
{
    class ContentRatingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int convertValue = 0;
            // Only a value whose first character is a digit is parsed. Null, empty or text input
            // stays 0, which shows gray for any threshold of 1 or more.
            if (value != null && value.ToString() != string.Empty)
            {
                string checkValue = (string)value;
                if ( '0' <= checkValue[0] && '9' >= checkValue[0])
                {
                   convertValue = int.Parse(value.ToString());
                }
            }
            string starType = (string)parameter;
            // For the parameter "3Movie", contentType is "Movie" and starRating is 3. Only the
            // first character is read as the threshold, so thresholds are single digits.
            string contentType = starType.Substring(1);
            int starRating = int.Parse(starType.Substring(0, 1));

            BitmapImage img = null;

            // Rating Level 별 Icon
            if (convertValue >= starRating)
            {
                switch (contentType)
                {
                    case "Movie":
                        img = new BitmapImage(new Uri("/SmartShare;component/Images/common_Images/iconStar_movie.png", UriKind.RelativeOrAbsolute));
                        break;
                    case "Photo":
                        img = new BitmapImage(new Uri("/SmartShare;component/Images/common_Images/iconStar_photo.png", UriKind.RelativeOrAbsolute));
                        break;
                    case "Music":
                        img = new BitmapImage(new Uri("/SmartShare;component/Images/common_Images/iconStar_music.png", UriKind.RelativeOrAbsolute));
                        break;
                    // A content kind outside the three listed ones shows gray even when the
                    // threshold is met.
                    default:
                        img = new BitmapImage(new Uri("/SmartShare;component/Images/common_Images/iconStar_gray.png", UriKind.RelativeOrAbsolute));
                        break;
                }
            }
            else
            {
                img = new BitmapImage(new Uri("/SmartShare;component/Images/common_Images/iconStar_gray.png", UriKind.RelativeOrAbsolute));
            }

            return img;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
