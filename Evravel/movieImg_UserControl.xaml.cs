/*
 * Code-behind for a user control whose constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Evravel
{
    public partial class movieImg_UserControl : System.Windows.Controls.UserControl
    {
        public movieImg_UserControl()
        {
            // Creates the child elements declared in the XAML.
            this.InitializeComponent();
        }
    }
}
