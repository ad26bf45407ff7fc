/*
 * Code-behind for a window whose constructor does nothing beyond loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using DMCStack.Common;
using DMCStack.Utils;
using Evravel.Models;
using Evravel.ViewModels;
using Evravel.ViewUtils;
using DMCStack;
using SmartShare;

namespace Evravel.Views
{
    public partial class Loading : Window
    {
        public Loading()
        {
            // Keep this call first in the constructor so that later code can reach the named
            // elements.
            this.InitializeComponent();

        }
    }
}
