/*
 * Shows a settings wizard step whose button opens the Windows network-location dialog. On load it
 * shows w3_2_.jpg and two localized messages. On click it looks up a network profile under the
 * HomeGroup NetworkLocations key in HKLM and passes that profile's first value name to the
 * pnidui.dll NwCategoryWiz entry point via a hidden cmd process.
 */
using System;
using SmartShare.Properties;


using System.Diagnostics;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.IO;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// ucWizSubPage_ST_1.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucWizSubPage_ST_1 : UserControl
    {
        public ucWizSubPage_ST_1()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The source is set without resizing ViewImage, so the control keeps whatever size its
            // layout gives it.
            if (File.Exists(csCommon.ImagePath + "w3_2_.jpg") == true)
            {
                ViewImage.Source = new BitmapImage(new Uri(csCommon.ImagePath + "w3_2_.jpg"));
            }

            // @@@ in the resource text stands for a line break.
            Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_H_Msg10.Replace("@@@", System.Environment.NewLine);
            Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", System.Environment.NewLine);
        }

        /// <summary>
        /// The Home subkey is tried first. Work is tried only when Home is absent or has no values.
        /// If neither yields a value name, or the NetworkLocations key itself is missing, the click
        /// does nothing.
        /// </summary>
        private void btnNetworkPop_Click(object sender, RoutedEventArgs e)
        {
            var root = Microsoft.Win32.Registry.LocalMachine;
            String p = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\HomeGroup\\NetworkLocations";
            var key = root.OpenSubKey(p);
            if(key != null)
            {
                var sub = key.OpenSubKey("Home");
                // A missing subkey is treated as an empty list, so both cases fall through to the
                // Work lookup the same way.
                var values = sub != null ? sub.GetValueNames() : new string[0];
                if(values.Length > 0)
                {
                    // Only the first value name is used, and the values themselves are never read.
                    RunNetworkPop(values[0]);
                }
                else
                {
                    sub = key.OpenSubKey("Work");
                    values = sub != null ? sub.GetValueNames() : new string[0];
                    if (values.Length > 0)
                    {
                        RunNetworkPop(values[0]);
                    }                    
                }
            }
        }

        private void RunNetworkPop(string sKey)
        {
            Process pc = new Process();
            pc.StartInfo.FileName = "cmd.exe";
            // The chosen value name is joined into the command line as it stands, followed by 0,
            // so a name containing spaces is split into separate arguments.
            pc.StartInfo.Arguments = "/c rundll32 pnidui.dll,NwCategoryWiz " + sKey + " 0";
            // Hidden applies to the cmd window. The dialog that rundll32 opens appears normally.
            pc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            pc.Start();
        }

    }
}
