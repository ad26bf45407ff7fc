using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using Evravel.Wizard.Pages;

namespace Evravel
{
    /// <summary>
    /// State and actions shared by the setup wizard and its pages: the user's choices for media
    /// streaming (DMS), remote play (DMR) and subtitles with the home group (ST), the checks
    /// whether each is in place, and the pages of each step.
    /// </summary>
    public class csCommon
    {
        public enum WINDOWKIND { MEDIASTREAMING, NETWORKCENTER }

        public static bool DMSSettingValue = true;
        public static bool DMRSettingValue = true;
        public static bool STSettingValue = true;
        public static bool DMS_SUBPAGE_SHOW = false;
        public static bool DMR_SUBPAGE_SHOW = false;
        public static bool ST_SUBPAGE_SHOW = false;
        /// <summary>
        /// The wizard runs a single step (DMS, DMR or ST) rather than all of them.
        /// </summary>
        public static bool SELECTTYPE = false;
        /// <summary>
        /// Join an existing home group instead of creating one.
        /// </summary>
        public static bool bCheckJoinHomeGroup = false;
        public static bool WMPRecommendSetting = false;
        public static bool WebPageCompleted = false;
        public static string ImagePath = "";
        public static Color FontColor_Set = Color.FromRgb(91, 180, 20);
        public static Color FontColor_NotSet = Color.FromRgb(225, 94, 60);

        private const string PreferencesKey = @"Software\Microsoft\MediaPlayer\Preferences";

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string strClassName, string strWindowName);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private UIElement[] mainPages, dmsPages, dmrPages, stCreate, stCreateSelect, stJoin, stJoinSelect;

        /// <summary>
        /// The main page of each step: media streaming, remote play, subtitles, finish.
        /// </summary>
        public UIElement[] WIZARD_MAINPAGE
        {
            get { return mainPages ?? (mainPages = new UIElement[] { new ucWizMainPage_1(), new ucWizMainPage_2(), new ucWizMainPage_3(), new ucWizMainPage_4() }); }
        }

        public UIElement[] WIZARD_SUBPAGE_DMS
        {
            get { return dmsPages ?? (dmsPages = new UIElement[] { new ucWizSubPage_DMS_1() }); }
        }

        public UIElement[] WIZARD_SUBPAGE_DMR
        {
            get { return dmrPages ?? (dmrPages = new UIElement[] { new ucWizSubPage_DMR_1(), new ucWizSubPage_DMR_2(), new ucWizSubPage_DMR_3(), new ucWizSubPage_DMR_4(), new ucWizSubPage_DMR_5() }); }
        }

        // The home-group pages in the order of their pictures (w3_2 to w3_11). Both sets start with
        // the network-location page and the create/join choice, so the choice can switch sets
        // midway. A single-step run ends on the restart page, which the full run has as its finish.
        public UIElement[] WIZARD_SUBPAGE_ST_CREATE
        {
            get { return stCreate ?? (stCreate = new UIElement[] { new ucWizSubPage_ST_1(), new ucWizSubPage_ST_2(), new ucWizSubPage_ST_3(), new ucWizSubPage_ST_11() }); }
        }

        public UIElement[] WIZARD_SUBPAGE_ST_CREATE_SELECT
        {
            get { return stCreateSelect ?? (stCreateSelect = new UIElement[] { new ucWizSubPage_ST_1(), new ucWizSubPage_ST_2(), new ucWizSubPage_ST_3(), new ucWizSubPage_ST_11(), new ucWizSubPage_ST_10() }); }
        }

        public UIElement[] WIZARD_SUBPAGE_ST_JOIN
        {
            get { return stJoin ?? (stJoin = new UIElement[] { new ucWizSubPage_ST_1(), new ucWizSubPage_ST_2(), new ucWizSubPage_ST_5(), new ucWizSubPage_ST_6(), new ucWizSubPage_ST_7(), new ucWizSubPage_ST_8(), new ucWizSubPage_ST_9(), new ucWizSubPage_ST_11() }); }
        }

        public UIElement[] WIZARD_SUBPAGE_ST_JOIN_SELECT
        {
            get { return stJoinSelect ?? (stJoinSelect = new UIElement[] { new ucWizSubPage_ST_1(), new ucWizSubPage_ST_2(), new ucWizSubPage_ST_5(), new ucWizSubPage_ST_6(), new ucWizSubPage_ST_7(), new ucWizSubPage_ST_8(), new ucWizSubPage_ST_9(), new ucWizSubPage_ST_11(), new ucWizSubPage_ST_10() }); }
        }

        /// <summary>
        /// "XP", "VS", "W7" or "W8" for the running Windows version; "Unknow Windows" otherwise.
        /// </summary>
        public string g_Get_OSVersion()
        {
            Version version = Environment.OSVersion.Version;
            if (version.Major == 5)
                return "XP";
            if (version.Major == 6 && version.Minor <= 2)
                return new[] { "VS", "W7", "W8" }[version.Minor];
            return "Unknow Windows";
        }

        /// <summary>
        /// Also stores the sharing state in OptionProperties as a side effect; GetSharing is called
        /// twice, and any exception yields false.
        /// </summary>
        public static bool isSetDMSSetting()
        {
            try
            {
                SharingService sharingService = new SharingService();

                Evravel.ViewUtils.OptionProperties.Instance.EvravelStartShareingStatus = sharingService.GetSharing();

                if (sharingService.GetSharing() == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// The key name under PreferredNetworks is the WpadLastNetwork value, so a missing Wpad key
        /// or value throws and yields false. Both flags must equal "1".
        /// </summary>
        public static bool isSetDMRSetting()
        {
            try
            {
                object network;
                RegistryKey Regkey = Registry.CurrentUser;
                Regkey = Regkey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Wpad", false);
                network = Regkey.GetValue(@"WpadLastNetwork");

                Regkey = Registry.CurrentUser;
                Regkey = Regkey.OpenSubKey(@"Software\Microsoft\MediaPlayer\Preferences\DMR\PreferredNetworks", false);
                string first_value = Convert.ToString(Regkey.GetValue(network.ToString(), "0"));

                Regkey = Registry.CurrentUser;
                Regkey = Regkey.OpenSubKey(@"Software\Microsoft\MediaPlayer\Preferences", false);
                string second_value = Convert.ToString(Regkey.GetValue("EnableWMPDMR", "0"));

                if (first_value == "1" && second_value == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// All three must hold: local SAMI files enabled, captions shown, and HomeGroup membership.
        /// A missing Preferences key throws and yields false.
        /// </summary>
        public static bool isSetSTSetting()
        {
            try
            {
                Evravel.Subtitle.HomeGroup HG = new Evravel.Subtitle.HomeGroup();

                RegistryKey Regkey = Registry.CurrentUser;
                Regkey = Regkey.OpenSubKey(@"Software\Microsoft\MediaPlayer\Preferences", false);
                string first_value = Convert.ToString(Regkey.GetValue("LocalSAMIFilesEnabled", "0"));
                string second_value = Convert.ToString(Regkey.GetValue("ShowCaptions", "0"));


                if (first_value == "1" && second_value == "1" && HG.IsMember() == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Turns media streaming on or off. When the wizard was opened from the taskbar, WizardMain
        /// itself then marks every listed renderer as shared.
        /// </summary>
        public static void SetDMSSetting(bool value, bool taskbar)
        {
            new SharingService().SetSharing(value);
        }

        /// <summary>
        /// Sets the two values isSetDMRSetting reads: remote play allowed on the current network
        /// and in the player. Nothing is changed when no current network is known.
        /// </summary>
        public static void SetDMRSetting(bool value)
        {
            try
            {
                RegistryKey wpad = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Wpad", false);
                string network = Convert.ToString(wpad.GetValue("WpadLastNetwork"));
                string flag = value ? "1" : "0";
                Registry.CurrentUser.CreateSubKey(PreferencesKey + @"\DMR\PreferredNetworks").SetValue(network, flag);
                Registry.CurrentUser.CreateSubKey(PreferencesKey).SetValue("EnableWMPDMR", flag);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the two player values isSetSTSetting reads (local subtitle files, captions shown);
        /// joining the home group is left to the home-group pages.
        /// </summary>
        public static void SetSTSetting(bool value)
        {
            try
            {
                RegistryKey preferences = Registry.CurrentUser.CreateSubKey(PreferencesKey);
                preferences.SetValue("LocalSAMIFilesEnabled", value ? "1" : "0");
                preferences.SetValue("ShowCaptions", value ? "1" : "0");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the network and sharing center, where media streaming is turned on.
        /// </summary>
        public static void ShowMediaControlPanel()
        {
            try
            {
                Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\control.exe", "/name Microsoft.NetworkAndSharingCenter");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Brings the window just opened for kind to the front, waiting up to two seconds for it.
        /// </summary>
        public static void ToTopWindow(WINDOWKIND kind)
        {
            string title = kind == WINDOWKIND.MEDIASTREAMING ? "Media streaming options" : "Network and Sharing Center";
            try
            {
                for (int i = 0; i < 10; i++)
                {
                    IntPtr handle = FindWindow(null, title);
                    if (handle != IntPtr.Zero)
                    {
                        SetForegroundWindow(handle);
                        return;
                    }
                    Thread.Sleep(200);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Restarts the computer.
        /// </summary>
        public static void RebootStart()
        {
            try
            {
                Process.Start("shutdown.exe", "-r -t 0");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The page shown after a restart; there is none, so the wizard navigates nowhere.
        /// </summary>
        public static string GetWebPageURL()
        {
            return "";
        }
    }
}
