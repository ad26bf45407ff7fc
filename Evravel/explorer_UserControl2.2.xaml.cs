/*
 * Code-behind for a user control whose constructor does no work besides loading the XAML that
 * defines its layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Net.Sockets;
using System.Windows.Interop;
using Evravel.ViewModels;
using Evravel.Models;
using Evravel.Models.Messages;
using Evravel.ViewUtils;
using DMCStack.Upnp;
using DMCStack.Utils;
using SmartShare;

namespace Evravel
{
    public partial class explorer_UserControl2 : System.Windows.Controls.UserControl
    {
        public explorer_UserControl2()
        {
            // Loads the control's XAML, and without this call the control shows no content.
            InitializeComponent();
        }
    }
}
