/*
 * Code-behind for a header user control whose constructor only loads its XAML markup.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using DMCStack;
using DMCStack.Common;
using DMCStack.Utils;
using Evravel.ViewUtils;
using Evravel.ViewModels;
using Evravel.Models;
using SmartShare;

namespace Evravel.ViewModels
{
    public partial class HeaderView : System.Windows.Controls.UserControl
    {

        public HeaderView()
        {
            // Builds the element tree from the XAML, and named elements stay null until this call
            // has run.
            InitializeComponent();
        }
    }
}
