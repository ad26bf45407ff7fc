/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Evravel
{
    public partial class explorer_UserControl1 : UserControl
    {
        public explorer_UserControl1()
        {
            InitializeComponent();
        }
    }
}
