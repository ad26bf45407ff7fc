/*
 * The constructor and the Loaded handler both end the process with exit code 0, so this window
 * never stays open.
 */
using System;
using System.Windows;

namespace SmartShareStart
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();
			System.Environment.Exit(0);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			System.Environment.Exit(0);
		}
	}
}
