/*
 * Code-behind for a wizard page that shows a picture and two text blocks, and whose button opens
 * the Windows network-location dialog for a network found in the registry. The click handler opens
 * the HomeGroup NetworkLocations key under HKLM read-only. It takes the first value name under
 * Home, or failing that under Work, and passes it to RunNetworkPop. RunNetworkPop launches the
 * dialog only if that name parses as a GUID.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Imaging;
using System.Diagnostics;
using Microsoft.Win32;

namespace Evravel.Wizard.Pages
{
    /// <summary>
    /// Interaction logic for ucWizSubPage_ST_1.xaml
    /// </summary>
    public partial class ucWizSubPage_ST_1 : UserControl
    {
        #region Constructors & Destructors
        public ucWizSubPage_ST_1()
        {
            InitializeComponent();

        }
        #endregion

        #region ucWizSubPage1 EventHandler
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (System.IO.File.Exists(csCommon.ImagePath + "w3_2_.jpg"))
            {
                ViewImage.Source = new BitmapImage(new Uri(csCommon.ImagePath + "w3_2_.jpg"));
            }

            Desc1.Text = SmartShare.Properties.Resources.resource_str_Wi_ST_H_Msg10.Replace("@@@", Environment.NewLine);

            Desc2.Text = SmartShare.Properties.Resources.resource_str_Wi_Continue.Replace("@@@", Environment.NewLine);

        }

        private void btnNetworkPop_Click(object sender, RoutedEventArgs e)
        {
            RegistryKey key;
            key = Registry.LocalMachine;
            key = key.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\HomeGroup\\NetworkLocations", false);

            // With no NetworkLocations key, or no value names under either Home or Work, the click
            // does nothing.
            if (key != null)
            {
                RegistryKey subkey = key.OpenSubKey("Home");
                string[] str = subkey != null ? subkey.GetValueNames() : new string[0];

                // Home takes precedence: if it has any value names, Work is never examined.
                if (str.Length > 0)
                {
                    RunNetworkPop(str[0]);
                    return;
                }

                subkey = key.OpenSubKey("Work");
                str = subkey != null ? subkey.GetValueNames() : new string[0];
                
                if (str.Length > 0)
                {
                    RunNetworkPop(str[0]);
                    return;
                }
            }
        }

        private void RunNetworkPop(string sKey)
        {
            Guid networkId;
            // Names that are not GUIDs end here silently, so only a well-formed GUID reaches the
            // command line.
            if (!Guid.TryParse(sKey, out networkId))
            {
                return;
            }

            System.Diagnostics.Process proc = new System.Diagnostics.Process();

            proc.StartInfo.FileName = "cmd.exe";
            // Guid.ToString() gives the hyphenated form without braces, so the braces are added
            // here. For example, a value name of 0f8fad5b-d9cb-469f-a165-70867728950e, with or
            // without braces, yields "/c rundll32 pnidui.dll,NwCategoryWiz
            // {0f8fad5b-d9cb-469f-a165-70867728950e} 0".
            proc.StartInfo.Arguments = "/c rundll32 pnidui.dll,NwCategoryWiz {" + networkId.ToString() + "} 0";
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            proc.Start();
        }

        #endregion


    }
}
