/*
 * Code-behind for a user control that only loads its XAML layout in the constructor and holds no
 * state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using System.Timers;
using Evravel.ViewUtils;

namespace Evravel
{
    /// <summary>
    /// CannotNetworkUserControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CannotNetworkUserControl : UserControl
    {
        
        public CannotNetworkUserControl()
        {
            InitializeComponent();
        }

        private void networkFailConfirmButton_Click(object sender, RoutedEventArgs e)
        {
        }
        
    }
}
