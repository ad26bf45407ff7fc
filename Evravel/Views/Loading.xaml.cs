/*
 * Defines a WPF window whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evravel.Views
{
    public partial class Loading : Window
    {
	public Loading()
	{
	    InitializeComponent();
	}
    }
}
