using System.Windows;

namespace Evravel.Views
{
    /// <summary>
    /// Nickname and icon dialog over DmrPropertiesViewModel; DmrView applies the changes when it
    /// returns true.
    /// </summary>
    public partial class DmrPropertiesView : Window
    {
        public DmrPropertiesView()
        {
            InitializeComponent();
            Title = SmartShare.Properties.Resources.resource_str_Properties;
            btnIconChange.Content = SmartShare.Properties.Resources.resource_str_IconChange;
            btnSave.Content = SmartShare.Properties.Resources.resource_str_Save;
            btnCancel.Content = SmartShare.Properties.Resources.resource_str_Cancel;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
