/*
 * Code-behind for a user control whose constructor only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Evravel.Views;
using DMCStack.Common;
using DMCStack.Utils;

namespace Evravel
{
    public partial class musicImg_UserControl1 : System.Windows.Controls.UserControl
    {

        public musicImg_UserControl1()
        {
            // Any setup added here must follow this call, because named elements exist only after
            // it.
            this.InitializeComponent();
        }

    }
}
