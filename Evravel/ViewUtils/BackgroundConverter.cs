/*
 * Picks alternating row backgrounds for list view items. The WPF converter receives the item
 * container, finds its position in the owning ListView, and returns white for odd positions and a
 * light gray brush for even ones.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DMCStack.Utils;

namespace Evravel.ViewUtils
{
    public sealed class BackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is ListViewItem)
                {
                    ListViewItem item = value as ListViewItem;
                    ListView lstView = ItemsControl.ItemsControlFromItemContainer(item) as ListView;
                    int index = lstView.ItemContainerGenerator.IndexFromContainer(item);
					// The first row (index 0) gets gray, index 1 white, index 2 gray again, and so
					// on.
					if (index % 2 == 1)
						return Brushes.White;
					return new BrushConverter().ConvertFromString("#FFeCeCeC");
                }
            }
            catch (Exception ex)
            {
                // An item that is not inside a ListView leaves lstView null, so the next call
                // throws; the exception is logged and the row falls back to white.
                FileLogger.Instance.Log(LogLevel.Error, "BackgroundConverter Exception : "+ex);
            }
            return Brushes.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
