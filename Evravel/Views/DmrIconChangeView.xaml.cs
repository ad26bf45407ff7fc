/*
 * Ends the icon picker with a true result in two ways: a successful browse, or OK with an icon
 * chosen. The choice itself is kept in the DataContext's DmrIconChangeViewModel.
 */
using System.Windows;
using Evravel.ViewModels;

namespace Evravel.Views
{
    /// <summary>
    /// Icon picker over DmrIconChangeViewModel: a listed icon or a browsed image; the caller reads
    /// SelectedIcon when it returns true.
    /// </summary>
    public partial class DmrIconChangeView : Window
    {
        public DmrIconChangeView()
        {
            InitializeComponent();
            Title = SmartShare.Properties.Resources.resource_str_IconChange;
            btnBrowse.Content = SmartShare.Properties.Resources.resource_str_Browse;
            btnOk.Content = SmartShare.Properties.Resources.resource_str_uc_Ok;
            btnCancel.Content = SmartShare.Properties.Resources.resource_str_Cancel;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // When OnBrowseClick reports success, the dialog closes at once; the user does not
            // also have to press OK.
            if ((DataContext as DmrIconChangeViewModel).OnBrowseClick())
            {
                DialogResult = true;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // With no icon selected, OK does nothing and the dialog stays open, so OK cannot end
            // it without a SelectedIcon.
            if ((DataContext as DmrIconChangeViewModel).SelectedIcon != null)
            {
                DialogResult = true;
            }
        }
    }
}
