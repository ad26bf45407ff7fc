/*
 * Drives a setup wizard that walks through three sections, indexed 0 (DMS), 1 (DMR) and 2 (ST),
 * and ends on a finish page, index 3. StartMainPage selects the section, and SubPage selects the
 * page within it: 0 is the section's main page, and n ≥ 1 is entry n−1 of that section's sub-page
 * array in csCommon. NextPage and PreviousPage pick one UIElement, make it the only child of
 * WizardFrame, and set the Next/Finish caption and Prev visibility on the WizardViewModel. When a
 * section has no sub-pages to show, they recurse into the neighbouring section. btnNext_Click
 * applies a section's setting on its main page, and when the button shows the finish caption it
 * checks the result and closes, offering a reboot if hg.IsMember() changed since loading. The
 * static csCommon flags and the homegroup snapshot fields carry state between these calls, and
 * Window_Loaded must run first because it creates the DataContext the others cast.
 */
namespace Evravel.Wizard
{
    using DMCStack.Utils;
    using Evravel.Subtitle;
    using Evravel.ViewModels;
    using Localization;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Navigation;
    using System.Windows.Shapes;
    using System.Xml;
    using SmartShare.Properties;

    public partial class WizardMain : Window
	{
        /// <summary>
        /// Shared file logger; every navigation and setting check is written through it.
        /// </summary>
        private ILog Logger = FileLogger.Instance;
        /// <summary>
        /// Set by the caller before the window loads. When true, the window shows in the taskbar,
        /// the value is passed to SetDMSSetting, and the DmrItemList.xml update in NextPage is
        /// enabled.
        /// </summary>
        public bool Taskbar = false;        
        /// <summary>
        /// True when StartType names a single section. The wizard then stays inside that section,
        /// hides Prev on its main page and shows the finish caption instead of jumping to the next
        /// section.
        /// </summary>
        private bool bStartSelect = false;
        /// <summary>
        /// "DMS", "DMR" and "ST" each restrict the wizard to one section. Any other value,
        /// including the default "ALL", runs every section starting from index 0.
        /// </summary>
        public string StartType = "ALL";
        private HomeGroup hg = new HomeGroup();
        /// <summary>
        /// Current section index: 0 DMS, 1 DMR, 2 ST, 3 finish. It also indexes
        /// common.WIZARD_MAINPAGE, so it must stay within that array.
        /// </summary>
        private int StartMainPage;
        /// <summary>
        /// Page within the section. The click handlers change it before calling NextPage or
        /// PreviousPage, so those methods see the target index rather than the current one.
        /// </summary>
        private int SubPage = 0;
        private csCommon common = new csCommon();
        /// <summary>
        /// Snapshot of hg.IsMember() taken at load, only for "ST" and for the all-sections mode. It
        /// stays false for "DMS" and "DMR". Later comparisons against it detect a membership change
        /// made during the wizard.
        /// </summary>
        private bool bHomeGroupStute = false;
        /// <summary>
        /// Latched to true the first time hg.IsMember() differs from the snapshot. It is never
        /// reset here and decides whether the restart prompt appears on finish.
        /// </summary>
        private bool bHomeGroupCheck = false;
        /// <summary>
        /// Once ST sub-pages start showing, this keeps them showing even if membership and the ST
        /// setting become satisfied partway through. NextPage clears it whenever a main page is
        /// shown.
        /// </summary>
        private bool bViewContinuSTSubPage = false;
        private UIElement[] WIZARD_SUBPAGE_ST;
        private UIElement[] WIZARD_SUBPAGE_DMR;
        /// <summary>
        /// Element currently placed in WizardFrame, or null when a navigation step chose no page;
        /// in that case the frame keeps its old content.
        /// </summary>
        private UIElement UI;
        private Color FontColor;
        /// <summary>
        /// Foreground colours for the three status texts: the first for a section that is set, the
        /// second for one that is not.
        /// </summary>
        private Color FontColor_Set = Color.FromRgb(91, 180, 20);
        private Color FontColor_NotSet = Color.FromRgb(225, 94, 60);
        BitmapImage bitmapMenuEnable = new BitmapImage(new Uri(@"..\images\wizard_Images\w_t_enable.png", UriKind.Relative));
        BitmapImage bitmapMenuOver = new BitmapImage(new Uri(@"..\images\wizard_Images\w_t_over.png", UriKind.Relative));
        /// <summary>
        /// Step markers set by WizardMainSetting: arrow for the current section, check for a
        /// completed one, dot for a pending one.
        /// </summary>
        BitmapImage bitmapDot = new BitmapImage(new Uri(@"..\images\wizard_Images\w_i_dot.png", UriKind.Relative));
        BitmapImage bitmapCheck = new BitmapImage(new Uri(@"..\images\wizard_Images\w_i_check.png", UriKind.Relative));
        BitmapImage bitmapArrow = new BitmapImage(new Uri(@"..\images\wizard_Images\w_i_arrow3.png", UriKind.Relative));

        public WizardMain()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Close button handler; it closes the window without applying or checking any setting.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Logger.Log(LogLevel.Info, "Wizard: End- x Button click");
            this.Close();
        }

        #region Next,Prev Page
        /// <summary>
        /// Decrements before navigating, so from a main page SubPage becomes −1. For example, Prev
        /// on the DMR main page in all-sections mode gives −1; PreviousPage then finds
        /// DMR_SUBPAGE_SHOW false and returns to DMS, on its last sub-page if those were shown.
        /// </summary>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            SubPage--;
            PreviousPage();
        }
        /// <summary>
        /// Next/Finish handler. It applies the setting on a main page, then either advances or,
        /// when the caption is the finish text, verifies the section and ends the wizard.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            #region ======= bStartSelect 시, 자동 셋팅=============            
            // Only on a section's main page is the user's chosen value written through csCommon.
            // This happens on every Next from a main page, including revisits; the finish page
            // (index 3) has no case, so nothing is applied there.
            if (SubPage == 0)
            {
                switch (StartMainPage)
                {
                    case 0:
                        Logger.Log(LogLevel.Info, "Wizard: Auto Setting- Start(DMS) => " + csCommon.DMSSettingValue);
                        csCommon.SetDMSSetting(csCommon.DMSSettingValue, Taskbar);
                        Logger.Log(LogLevel.Info, "Wizard: Auto Setting- End(DMS)");
                        break;
                    case 1:
                        Logger.Log(LogLevel.Info, "Wizard: Auto Setting- Start(DMR) => " + csCommon.DMRSettingValue);
                        csCommon.SetDMRSetting(csCommon.DMRSettingValue);
                        Logger.Log(LogLevel.Info, "Wizard: Auto Setting- End(DMR)");
                        break;
                    case 2:
                        Logger.Log(LogLevel.Info, "Wizard: Auto Setting- Start(ST) => " + csCommon.STSettingValue);
                        csCommon.SetSTSetting(csCommon.STSettingValue);
                        Logger.Log(LogLevel.Info, "Wizard: Auto Setting- End(ST)");
                        break;
                }
            }
            #endregion
            // The finish check is keyed on the button caption matching the finish resource string,
            // so the caption set by NextPage/PreviousPage decides whether this click verifies or
            // just advances.
            if ((DataContext as WizardViewModel).ButtonNextAndComplete == SmartShare.Properties.Resources.resource_str_Wi_SetEnd)
            {
                // A step counts as done when the user chose not to set the section (its
                // SettingValue is false) or when the csCommon check confirms the setting.
                bool settingIsSet = false;
                bool stepDone = false;
                switch (StartMainPage)
                {
                    case 0:
                        #region === DMS ===
                        settingIsSet = csCommon.isSetDMSSetting();
                        Logger.Log(LogLevel.Info, "Wizard: Auto Setting Check- DMSSettingValue=" + csCommon.DMSSettingValue + ",isSetDMSSetting()=" + settingIsSet.ToString());

                        if (csCommon.DMSSettingValue == false)
                        {
                            stepDone = true;
                        }
                        else
                        {
                            stepDone = settingIsSet;
                        }
                        #endregion
                        break;
                    case 1:
                        #region === DMR ===
                        // Running wmplayer processes are killed before the DMR check. Each kill is
                        // attempted on its own, and exceptions are swallowed so one failure does
                        // not stop the rest or the check.
                        Process[] WMP = Process.GetProcessesByName("wmplayer");
                        for (int i = 0; i < WMP.Length; i++)
                        {
                            Process proc = WMP[i];
                            try
                            {
                                proc.Kill();
                            }
                            catch (Exception) { }
                        }

                        settingIsSet = csCommon.isSetDMRSetting();
                        Logger.Log(LogLevel.Info, "Wizard: Auto Setting Check- DMRSettingValue=" + csCommon.DMRSettingValue + ",isSetDMRSetting()=" + settingIsSet.ToString());

                        if (csCommon.DMRSettingValue == false)
                        {
                            stepDone = true;
                        }
                        else
                        {
                            stepDone = settingIsSet;
                        }
                        #endregion
                        break;
                    case 2:
                        #region === ST ===
                        // ST needs both the ST setting and hg.IsMember() to be true before it
                        // counts as done, unless ST was opted out.
                        settingIsSet = csCommon.isSetSTSetting();
                        Logger.Log(LogLevel.Info, "Wizard: Auto Setting Check- STSettingValue=" + csCommon.STSettingValue + ",isSetSTSetting()=" + settingIsSet.ToString() + ", hg.IsMember()=" + hg.IsMember().ToString());

                        if (csCommon.STSettingValue == false)
                        {
                            stepDone = true;
                        }
                        else if (settingIsSet && hg.IsMember() == true )
                        {
                            stepDone = true;
                        }
                        else
                        {
                            stepDone = false;
                        }
                        #endregion
                        break;
                    // The finish page has nothing to verify, so it always counts as done.
                    case 3:
                        stepDone = true;
                        break;
                }

                // When done, the wizard closes; if membership changed during the run, a Yes/No box
                // first offers csCommon.RebootStart instead of a plain close.
                if (stepDone)
                {
                    Logger.Log(LogLevel.Info, "Wizard: Check- bHomeGroupCheck=" + bHomeGroupCheck.ToString());
                    if (bHomeGroupCheck == true)
                    {
                        string FirstMsg = SmartShare.Properties.Resources.resource_str_Wi_Restart_Msg1;
                        string ThirdMsg = SmartShare.Properties.Resources.resource_str_WiO_RestartQ;

                        if (MessageBox.Show(FirstMsg + Environment.NewLine + ThirdMsg, SmartShare.Properties.Resources.resource_str_EvraVelTitle, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                        {
                            Logger.Log(LogLevel.Info, "Wizard: End- Rebooting");
                            csCommon.RebootStart();
                        }
                        else
                        {
                            Logger.Log(LogLevel.Info, "Wizard: End");
                            this.Close();
                        }
                    }
                    else
                    {
                        Logger.Log(LogLevel.Info, "Wizard: End");
                        this.Close();
                    }
                }
                else
                {
                    // When not done, the wizard closes if the user is already on a sub-page. From
                    // a main page it advances to the sub-pages instead; for example, in "DMS" mode
                    // with DMSSettingValue true and the setting not yet applied, SubPage goes 0→1
                    // and WIZARD_SUBPAGE_DMS[0] is shown.
                    if (SubPage >= 1)
                    {
                        Logger.Log(LogLevel.Info, "Wizard: End");
                        this.Close();
                    }
                    else
                    {
                        SubPage++;
                        NextPage();
                    }
                }
            }
            else
            {
                // Any caption other than the finish text just moves one page forward.
                SubPage++;
                NextPage();
            }
        }

        /// <summary>
        /// Runs the start-up sequence. The view model must exist before NextPage, which casts
        /// DataContext on every call.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetWizardViewed();
            DataContext = new WizardViewModel();
            if (Taskbar == true)
            {
                this.ShowInTaskbar = true;
            }

            // Button focus 제거
            btnNext.FocusVisualStyle = null;
            btnPrev.FocusVisualStyle = null;
            btnClose.FocusVisualStyle = null;

            // Per-culture image folder for wizard pages, resolved to a full path from the working
            // directory.
            csCommon.ImagePath = System.IO.Path.GetFullPath(@".\images\wizard\" + LocalizationManager.UICulture + @"\");
            // Starts ST on the "create" page sets; NextPage switches to the "join" sets only once
            // this flag is raised elsewhere.
            csCommon.bCheckJoinHomeGroup = false;

            // Places the highlight under the first (leftmost) section slot.
            SubBG.Margin = new Thickness(29, 0, 0, 0);
            
            Logger.Log(LogLevel.Info, "Wizard: Start-" + StartType.ToString());
            #region == 커맨드라인 파라미터별 위치 조정 ==
            // For a single-section start, the other two markers and labels are hidden, and for
            // DMR/ST the remaining one is moved to the left slot (margins 41/63). This is why
            // WizardMainSetting keeps SubBG at 29 in single-section mode.
            switch (StartType)
            {
                case "DMS":
                    DMRdot.Visibility = Visibility.Hidden;
                    DMRTextBlack.Visibility = Visibility.Hidden;
                    STdot.Visibility = Visibility.Hidden;
                    STTextBlack.Visibility = Visibility.Hidden;
                    StartMainPage = 0;
                    bStartSelect = true;
                    break;
                case "DMR":
                    DMRdot.Margin = new Thickness(41, 0, 0, 0);
                    DMRTextBlack.Margin = new Thickness(63, 0, 0, 0);
                    DMSdot.Visibility = Visibility.Hidden;
                    DMSTextBlack.Visibility = Visibility.Hidden;
                    STdot.Visibility = Visibility.Hidden;
                    STTextBlack.Visibility = Visibility.Hidden;
                    StartMainPage = 1;
                    bStartSelect = true;
                    break;
                case "ST":
                    bHomeGroupStute = hg.IsMember();
                    STdot.Margin = new Thickness(41, 0, 0, 0);
                    STTextBlack.Margin = new Thickness(63, 0, 0, 0);
                    DMSdot.Visibility = Visibility.Hidden;
                    DMSTextBlack.Visibility = Visibility.Hidden;
                    DMRdot.Visibility = Visibility.Hidden;
                    DMRTextBlack.Visibility = Visibility.Hidden;
                    StartMainPage = 2;
                    bStartSelect = true;
                    break;
                default:
                    bHomeGroupStute = hg.IsMember();
                    StartMainPage = 0;
                    break;
            }
            #endregion
            // Publishes the single-section mode to csCommon for use outside this window.
            csCommon.SELECTTYPE = bStartSelect;

            // Initial ST page set. NextPage re-selects it on every ST step, because
            // bCheckJoinHomeGroup may change meanwhile.
            if (bStartSelect == true)
            {
                WIZARD_SUBPAGE_ST = common.WIZARD_SUBPAGE_ST_CREATE_SELECT;
            }
            else
            {
                WIZARD_SUBPAGE_ST = common.WIZARD_SUBPAGE_ST_CREATE;
            }

            // Shows the main page of the start section; StartMainPage was set by the switch above.
            SubPage = 0;
            NextPage();
        }

        /// <summary>
        /// Loads the URL from csCommon.GetWebPageURL into webBrowser1 only when WpadLastNetwork is
        /// empty or absent. If the Wpad key is missing, network stays empty; if the key exists
        /// without that value, GetValue returns null, ToString throws, the catch leaves network
        /// empty, and navigation still proceeds.
        /// </summary>
        void WebPageConnect()
        {
            #region proxy 서버 체크
            String network = String.Empty;
            try
            {            
                RegistryKey wpad = Registry.CurrentUser;
                wpad = wpad.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Wpad", RegistryKeyPermissionCheck.ReadSubTree);
                if (wpad != null)
                {
                    network = wpad.GetValue("WpadLastNetwork").ToString();
                }
            }
            catch (Exception) { }
            #endregion
            if (network == "")
            {
                String restartweb = csCommon.GetWebPageURL();

                // An empty URL skips navigation. A malformed URL makes the Uri constructor throw,
                // which is swallowed.
                if (restartweb != "")
                {
                    try
                    {
                        Uri u = new Uri(restartweb);
                        webBrowser1.Navigate(u);
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Refreshes the Set/NotSet status texts for all three sections, then highlights section
        /// iPage with font size, markers and highlight position.
        /// </summary>
        private void WizardMainSetting(int iPage)
        {
            string isSet;
            #region == D/M/S Main의 설정 값 ==
            string Resources_str_WiO_Set = SmartShare.Properties.Resources.resource_str_WiO_Set;
            string Resources_str_WiO_NotSet = SmartShare.Properties.Resources.resource_str_WiO_NotSet;

            // Each section's status is checked in its own try block, so an exception in one check
            // leaves the other two texts updated.
            try
            {
                if (csCommon.isSetDMSSetting() == true)
                {
                    Logger.Log(LogLevel.Info, "Wizard: isSetDMSSetting()= true");
                    isSet = Resources_str_WiO_Set;
                    FontColor = FontColor_Set;
                }
                else
                {
                    Logger.Log(LogLevel.Info, "Wizard: isSetDMSSetting()= false");
                    isSet = Resources_str_WiO_NotSet;
                    FontColor = FontColor_NotSet;
                }
                DMSString.Foreground = new SolidColorBrush(FontColor);
                DMSString.Text = isSet;
            }
            catch { }
            try
            {
                if (csCommon.isSetDMRSetting() == true)
                {
                    Logger.Log(LogLevel.Info, "Wizard: isSetDMRSetting()= true");
                    isSet = Resources_str_WiO_Set;
                    FontColor = FontColor_Set;
                }
                else
                {
                    Logger.Log(LogLevel.Info, "Wizard: isSetDMRSetting()= false");
                    isSet = Resources_str_WiO_NotSet;
                    FontColor = FontColor_NotSet;
                }
                DMRString.Foreground = new SolidColorBrush(FontColor);
                DMRString.Text = isSet;
            }
            catch { }
            try
            {
                // ST shows as set only when the ST setting is applied and hg.IsMember() is true,
                // matching the completion rule in btnNext_Click.
                if (csCommon.isSetSTSetting() == true && hg.IsMember() == true)
                {
                    Logger.Log(LogLevel.Info, "Wizard: isSetSTSetting()= true && IsMember = ture");
                    isSet = Resources_str_WiO_Set;
                    FontColor = FontColor_Set;
                }
                else
                {
                    Logger.Log(LogLevel.Info, "Wizard: isSetSTSetting()=" + csCommon.isSetSTSetting() + "&& IsMember =" + hg.IsMember() );
                    isSet = Resources_str_WiO_NotSet;
                    FontColor = FontColor_NotSet;
                }
                STString.Foreground = new SolidColorBrush(FontColor);
                STString.Text = isSet;
            }
            catch { }
            #endregion

            // The current section's label gets size 16 and the others 14. In all-sections mode
            // SubBG slides to 29, 274 or 519 to sit under the DMS, DMR or ST slot, and earlier
            // sections get the check marker.
            switch (iPage)
            {
                case 0:
                    DMSTextBlack.FontSize = 16;
                    DMRTextBlack.FontSize = 14;
                    STTextBlack.FontSize = 14;

                    #region ==== "DMS 수행셋팅" ====
                    if (bStartSelect == true)
                    {                        
                        SubBG.Margin = new Thickness(29, 0, 0, 0);
                        DMSdot.Source = bitmapArrow;                        
                        DMRdot.Source = bitmapDot;
                        STdot.Source = bitmapDot;
                    }
                    else
                    {                         
                        SubBG.Margin = new Thickness(29, 0, 0, 0);
                        DMSdot.Source = bitmapArrow;
                        DMRdot.Source = bitmapDot;
                        STdot.Source = bitmapDot;
                    }
                    #endregion
                    break;
                case 1:
                    DMSTextBlack.FontSize = 14;
                    DMRTextBlack.FontSize = 16;
                    STTextBlack.FontSize = 14;
                    #region ==== "DMR 수행셋팅" ====
                    if (bStartSelect == true)
                    {
                        SubBG.Margin = new Thickness(29, 0, 0, 0);
                        DMSdot.Source = bitmapDot;
                        DMRdot.Source = bitmapArrow;
                        STdot.Source = bitmapDot;
                    }
                    else
                    {
                        SubBG.Margin = new Thickness(274, 0, 0, 0);
                        DMSdot.Source = bitmapCheck;
                        DMRdot.Source = bitmapArrow;
                        STdot.Source = bitmapDot;
                    }
                    #endregion
                    break;
                case 2:
                    DMSTextBlack.FontSize = 14;
                    DMRTextBlack.FontSize = 14;
                    STTextBlack.FontSize = 16;
                    #region ==== "ST 수행셋팅" ====
                    if (bStartSelect == true)
                    {
                        SubBG.Margin = new Thickness(29, 0, 0, 0);
                        DMSdot.Source = bitmapDot;
                        DMRdot.Source = bitmapDot;
                        STdot.Source = bitmapArrow;
                    }
                    else
                    {
                        SubBG.Margin = new Thickness(519, 0, 0, 0);
                        DMSdot.Source = bitmapCheck;
                        DMRdot.Source = bitmapCheck;
                        STdot.Source = bitmapArrow;
                    }
                    #endregion
                    break;
                // Finish page: the highlight is hidden and all three markers become checks.
                case 3:
                    DMSTextBlack.FontSize = 14;
                    DMRTextBlack.FontSize = 14;
                    STTextBlack.FontSize = 14;
                       #region==== "Finish" ====
                    SubBG.Visibility = Visibility.Hidden;
                    DMSdot.Source = bitmapCheck;
                    DMRdot.Source = bitmapCheck;
                    STdot.Source = bitmapCheck;
#endregion
                    break;
            }

        }
        /// <summary>
        /// Chooses and shows the page for the current StartMainPage/SubPage, moving forward through
        /// sections when the current one has nothing to show. It is recursive: each section jump
        /// sets SubPage to 0 and calls itself again.
        /// </summary>
        private void NextPage()
        {
            // Cleared first so that a step that chooses no page (single-section mode past its last
            // sub-page) leaves the frame content unchanged.
            UI = null;
            if (SubPage == 0)
            {
                // Main page of the section. Its _SUBPAGE_SHOW flag is reset so PreviousPage knows
                // this section's sub-pages are not in use.
                UI = common.WIZARD_MAINPAGE[StartMainPage];
                switch (StartMainPage)
                {
                    case 0:
                        csCommon.DMS_SUBPAGE_SHOW = false;
                        break;
                    case 1:
                        csCommon.DMR_SUBPAGE_SHOW = false;
                        break;
                    case 2:
                        // Both homegroup notices are hidden on the ST main page and are
                        // re-evaluated on its sub-page steps.
                        csCommon.ST_SUBPAGE_SHOW = false;
                        (DataContext as WizardViewModel).SetHomeGroup = Visibility.Hidden;
                        (DataContext as WizardViewModel).SetHomeGroup_Select = Visibility.Hidden;
                        break;
                    case 3:
                        (DataContext as WizardViewModel).PrevButtonVisible = Visibility.Hidden;                        
                        break;
                }

                // In single-section mode every main page shows the finish caption with Prev
                // hidden, so btnNext_Click runs the completion check right away.
                if (bStartSelect == true)
                {
                    (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_SetEnd;

                    if (bStartSelect == true)
                    {
                        (DataContext as WizardViewModel).PrevButtonVisible = Visibility.Hidden;
                    }
                }
                else
                {
                    // In all-sections mode only the finish page carries the finish caption, and
                    // Prev is hidden on the first page (DMS main) and on the finish page.
                    if (StartMainPage == 3)
                    {
                        (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_SetEnd;                        
                    }
                    else
                    {
                        (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;                        
                    }

                    if ((StartMainPage == 0 && SubPage == 0) || (StartMainPage == 3))
                    {
                        (DataContext as WizardViewModel).PrevButtonVisible = Visibility.Hidden;
                    }
                    else
                    {
                        (DataContext as WizardViewModel).PrevButtonVisible = Visibility.Visible;
                    }
                }
                // Leaving ST sub-pages resets the "keep showing" latch, so a later ST visit
                // re-evaluates membership and settings.
                bViewContinuSTSubPage = false;
                MenuSelecting(StartMainPage);
            }
            else
            {                
                switch (StartMainPage)
                {
                    #region ==== DMS ====
                    case 0:                        
                        // DMS sub-pages are shown only while SubPage is within the array, the
                        // setting is not yet applied and the user chose to set it. For example,
                        // with 3 sub-pages, SubPage 3 shows index 2 (with the finish caption in
                        // single mode), while SubPage 4 fails the length test and falls to the
                        // else branch.
                        if ((common.WIZARD_SUBPAGE_DMS.Length >= SubPage) && (csCommon.isSetDMSSetting() == false) && (csCommon.DMSSettingValue == true))
                        {
                            csCommon.DMS_SUBPAGE_SHOW = true;
                            UI = common.WIZARD_SUBPAGE_DMS[SubPage - 1];
                            (DataContext as WizardViewModel).PrevButtonVisible = Visibility.Visible;
                            
                            if (bStartSelect == true && common.WIZARD_SUBPAGE_DMS.Length == SubPage)
                            {
                                (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_SetEnd;
                            }
                            else
                            {
                                (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;
                            }
                        }
                        else
                        {
                            // When DMS is already set and the wizard was opened from the taskbar,
                            // every DMR node in the user's DmrItemList.xml gets SharingStatus
                            // "True" (bool.ToString()). Load or save errors are swallowed, leaving
                            // the file as it was.
                            if (csCommon.isSetDMSSetting() == true && Taskbar == true) //DMC 변경인 경우
                            {
                                string path = UserSettings.Instance.UserApplicationDirectory + String.Format(@"User\{0}\DmrItemList.xml", UserInfo.UserName);
                                var doc = new XmlDocument();
                                if (File.Exists(path))
                                {
                                    try
                                    {
                                        doc.Load(path);
                                        foreach (XmlNode dmrNode in doc.SelectNodes("//DMRList/DMR"))
                                        {
                                            dmrNode.Attributes["SharingStatus"].Value = true.ToString();
                                        }
                                        doc.Save(path);
                                    }
                                    catch { }
                                }
                            }

                            // In all-sections mode the wizard moves on to the DMR main page; in
                            // single-section mode nothing is chosen, and the current page stays.
                            if (bStartSelect == false)
                            {
                                (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;
                                StartMainPage = 1;
                                SubPage = 0;
                                NextPage();
                            }
                        }
                        break;
                    #endregion
                    #region ==== DMR ====
                    case 1:
                        // Same pattern as DMS: sub-pages are shown while within range, not set and
                        // requested; otherwise, in all-sections mode, the wizard moves to the ST
                        // main page.
                        WIZARD_SUBPAGE_DMR = common.WIZARD_SUBPAGE_DMR;
                        if ((WIZARD_SUBPAGE_DMR.Length >= SubPage) && (csCommon.isSetDMRSetting() == false) && (csCommon.DMRSettingValue == true))
                        {
                            csCommon.DMR_SUBPAGE_SHOW = true;
                            UI = WIZARD_SUBPAGE_DMR[SubPage - 1];
                            (DataContext as WizardViewModel).PrevButtonVisible = Visibility.Visible;

                            if (bStartSelect == true && WIZARD_SUBPAGE_DMR.Length == SubPage)
                            {
                                (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_SetEnd;
                            }
                            else
                            {
                                (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;
                            }
                        }
                        else
                        {
                            if (bStartSelect == false)
                            {
                                (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;
                                StartMainPage = 2;
                                SubPage = 0;
                                NextPage();
                            }
                        }
                        break;
                        #endregion
                    #region ==== ST ====
                    case 2:
                        // The join/create choice and the mode pick one of four ST page arrays.
                        // These may differ in length, so both the range test and the finish
                        // caption use the array chosen on this call.
                        if (csCommon.bCheckJoinHomeGroup == true)
                        {
                            if (bStartSelect == true)
                            {
                                WIZARD_SUBPAGE_ST = common.WIZARD_SUBPAGE_ST_JOIN_SELECT;
                            }
                            else
                            {
                                WIZARD_SUBPAGE_ST = common.WIZARD_SUBPAGE_ST_JOIN;
                            }
                        }
                        else
                        {
                            if (bStartSelect == true)
                            {
                                WIZARD_SUBPAGE_ST = common.WIZARD_SUBPAGE_ST_CREATE_SELECT;
                            }
                            else
                            {
                                WIZARD_SUBPAGE_ST = common.WIZARD_SUBPAGE_ST_CREATE;
                            }
                        }                        

                        // ST sub-pages are considered only when the user asked for ST and SubPage
                        // is within the chosen array.
                        if (csCommon.STSettingValue == true && WIZARD_SUBPAGE_ST.Length >= SubPage)
                        {
                            // 설정하지 않았으면서, 홈그룹상태
                            if ((hg.IsMember() == false || csCommon.isSetSTSetting() == false) || bViewContinuSTSubPage == true)
                            {
                                bViewContinuSTSubPage = true;
                                csCommon.ST_SUBPAGE_SHOW = true;
                                UI = WIZARD_SUBPAGE_ST[SubPage - 1];
                                (DataContext as WizardViewModel).PrevButtonVisible = Visibility.Visible;
                                // Latches bHomeGroupCheck when membership differs from the
                                // load-time snapshot and shows the matching notice on the
                                // sub-page.
                                if (hg.IsMember() != bHomeGroupStute)
                                {
                                    bHomeGroupCheck = true;
                                }
                                if (bHomeGroupCheck == true)
                                {
                                    (DataContext as WizardViewModel).SetHomeGroup_Select = Visibility.Visible;
                                }
                                else
                                {
                                    (DataContext as WizardViewModel).SetHomeGroup_Select = Visibility.Hidden;
                                }
                                if (bStartSelect == true && WIZARD_SUBPAGE_ST.Length == SubPage)
                                {
                                    (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_SetEnd;
                                }
                                else
                                {
                                    (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;
                                }
                            }
                            else
                            {
                                // ST is satisfied: the membership change is still latched, and the
                                // notice shown on the finish side is SetHomeGroup rather than
                                // SetHomeGroup_Select.
                                if (hg.IsMember() != bHomeGroupStute)
                                {
                                    bHomeGroupCheck = true;
                                }
                                if (bHomeGroupCheck == true)
                                {
                                    (DataContext as WizardViewModel).SetHomeGroup = Visibility.Visible;
                                }
                                else
                                {
                                    (DataContext as WizardViewModel).SetHomeGroup = Visibility.Hidden;
                                }
                                // Moves to the finish page in all-sections mode, or in single mode
                                // when membership changed during the run; otherwise no page is
                                // chosen.
                                if (bStartSelect == false || hg.IsMember() != bHomeGroupStute)
                                {
                                    (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;
                                    StartMainPage = 3;
                                    SubPage = 0;
                                    NextPage();
                                }
                            }
                        }
                        else
                        {
                            // Reached when ST was opted out or SubPage passed the end of the
                            // array. It applies the same latch and finish-page jump as above.
                            if (hg.IsMember() != bHomeGroupStute)
                            {
                                bHomeGroupCheck = true;
                            }
                            if (bHomeGroupCheck == true)
                            {
                                (DataContext as WizardViewModel).SetHomeGroup = Visibility.Visible;
                            }
                            else
                            {
                                (DataContext as WizardViewModel).SetHomeGroup = Visibility.Hidden;
                            }
                            if (bStartSelect == false || hg.IsMember() != bHomeGroupStute)
                            {
                                (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;
                                StartMainPage = 3;
                                SubPage = 0;
                                NextPage();
                            }
                        }                        
                        break;
                    #endregion
                }
            }
            // Only a chosen page replaces the frame content, so a step with nothing to show does
            // not blank the window.
            if (UI != null)
            {
                WizardFrame.Children.Clear();
                WizardFrame.Children.Add(UI);
            }
        }
        /// <summary>
        /// Mirror of NextPage for going back. It first detaches the current page from the frame and
        /// from the window's logical tree, then chooses the page for the already-decremented
        /// SubPage, recursing into the previous section when needed.
        /// </summary>
        private void PreviousPage()
        {
            if (UI != null)
            {
                WizardFrame.Children.Remove(UI);
                this.RemoveLogicalChild(UI);
                UI = null;
            }
            // Main page of the current section, with that section's sub-page flag cleared, just as
            // NextPage does.
            if (SubPage == 0)
            {
                UI = common.WIZARD_MAINPAGE[StartMainPage];
                switch (StartMainPage)
                {
                    case 0:
                        csCommon.DMS_SUBPAGE_SHOW = false;
                        break;
                    case 1:
                        csCommon.DMR_SUBPAGE_SHOW = false;
                        break;
                    case 2:
                        csCommon.ST_SUBPAGE_SHOW = false;
                        break;
                }

                if (bStartSelect == true)
                {
                    (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_SetEnd;

                    if (bStartSelect == true)
                    {
                        (DataContext as WizardViewModel).PrevButtonVisible = Visibility.Hidden;
                    }
                }
                else
                {
                    (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;

                    // Prev is hidden only on the DMS main page; this branch has no finish-page
                    // case.
                    if (StartMainPage == 0 && SubPage == 0)
                    {
                        (DataContext as WizardViewModel).PrevButtonVisible = Visibility.Hidden;                        
                    }
                    else
                    {
                        (DataContext as WizardViewModel).PrevButtonVisible = Visibility.Visible;                        
                    }
                }
            }
            else
            {
                // A negative SubPage inside a section that was showing sub-pages returns to the
                // DMS main page. Otherwise entry SubPage−1 is shown with the Next caption.
                switch (StartMainPage)
                {
                    #region ==== DMS ====
                    case 0:                        
                        if (csCommon.DMS_SUBPAGE_SHOW == true)
                        {
                            if (SubPage < 0)
                            {                                
                                StartMainPage = 0;
                                SubPage = 0;
                                PreviousPage();
                            }
                            else
                            {
                                UI = common.WIZARD_SUBPAGE_DMS[SubPage - 1];
                                (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;
                            }
                        }
                        else
                        {
                            // DMS sub-pages were not shown, so in all-sections mode going back
                            // lands on the DMS main page.
                            if (bStartSelect == false)
                            {
                                (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;
                                StartMainPage = 0;
                                SubPage = 0;
                                PreviousPage();
                            }
                        }
                        break;
                    #endregion
                    #region ==== DMR ====
                    case 1:
                        if (csCommon.DMR_SUBPAGE_SHOW == true)
                        {
                            if (SubPage < 0)
                            {                                
                                // MenuSelecting is called explicitly here because the SubPage == 0
                                // branch of PreviousPage does not refresh the section header.
                                StartMainPage = 0;
                                MenuSelecting(StartMainPage);
                                SubPage = 0;
                                PreviousPage();
                            }
                            else
                            {
                                UI = WIZARD_SUBPAGE_DMR[SubPage - 1];
                                (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;
                            }
                        }
                        else
                        {
                            if (bStartSelect == false)
                            {
                                (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;
                                // Going back from DMR lands on the last DMS sub-page if DMS
                                // sub-pages were shown; for example, a 3-entry array gives SubPage
                                // 3 and index 2. Otherwise it lands on the DMS main page.
                                StartMainPage = 0;
                                MenuSelecting(StartMainPage);
                                if (csCommon.DMS_SUBPAGE_SHOW == true)
                                {
                                    SubPage = common.WIZARD_SUBPAGE_DMS.Length;
                                }
                                else
                                {
                                    SubPage = 0;
                                }
                                PreviousPage();
                            }
                        }
                        break;
                    #endregion
                    #region ==== ST ====
                    case 2:
                        if (csCommon.ST_SUBPAGE_SHOW == true)
                        {                            
                            if (SubPage < 0)
                            {
                                StartMainPage = 0;
                                MenuSelecting(StartMainPage);
                                SubPage = 0;
                                PreviousPage();
                            }
                            else
                            {
                                UI = WIZARD_SUBPAGE_ST[SubPage - 1];
                                (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;
                            }
                        }
                        else
                        {
                            // The ST notice reflects whether membership changed since load, which
                            // is computed directly here rather than from the latched
                            // bHomeGroupCheck.
                            if (hg.IsMember() == bHomeGroupStute)
                            {
                                (DataContext as WizardViewModel).SetHomeGroup = Visibility.Hidden;
                            }
                            else
                            {
                                (DataContext as WizardViewModel).SetHomeGroup = Visibility.Visible;
                            }
                            // Going back from ST lands on the last DMR sub-page if those were
                            // shown, otherwise on the DMR main page. In single mode it does so
                            // only after a membership change.
                            if (bStartSelect == false || hg.IsMember() != bHomeGroupStute)
                            {
                                (DataContext as WizardViewModel).ButtonNextAndComplete = SmartShare.Properties.Resources.resource_str_Wi_Next;
                                StartMainPage = 1;
                                MenuSelecting(StartMainPage);
                                if (csCommon.DMR_SUBPAGE_SHOW == true)
                                {
                                    SubPage = WIZARD_SUBPAGE_DMR.Length;
                                }
                                else
                                {
                                    SubPage = 0;
                                }
                                PreviousPage();
                            }
                        }
                        break;
                    #endregion                    
                }
            }
            // Places the chosen page. When no page was chosen, the frame has already been emptied
            // by the removal at the top of the method.
            if (UI != null)
            {
                WizardFrame.Children.Clear();
                WizardFrame.Children.Add(UI);
            }
        }
        /// <summary>
        /// Refreshes the section header for iPage and forces a layout pass, so the new margins,
        /// markers and sizes are applied before the page is shown.
        /// </summary>
        private void MenuSelecting(int iPage)
        {
            WizardMainSetting(iPage);
            UpdateLayout();
        }
        #endregion

        /// <summary>
        /// Lets the window be dragged by its background with the left mouse button.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Wizard보기 끝
        /// </summary>
        public void SetWizardViewed()
        {
            try
            {
                // Writes OnceWizardRun = "0" under the current user's Parameters key. If the key
                // does not exist, OpenSubKey returns null, and the resulting exception is caught,
                // so nothing is written.
                Registry.CurrentUser.OpenSubKey(@"Software\GALRALIO\SELSALIO Media EvraVel\Parameters", true).SetValue("OnceWizardRun", "0", RegistryValueKind.String);
            }
            catch (Exception) { }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Tab is swallowed so focus cannot move between the wizard's buttons.
            if (e.Key == Key.Tab)
            {
                e.Handled = true;
            }

            // PageUp and Right act as the Next button, including the finish check when the caption
            // is the finish text.
            if (e.Key == Key.PageUp || e.Key == Key.Right)
            {
                btnNext_Click(btnNext, new RoutedEventArgs());
            }
            // PageDown and Left act as Prev only while the Prev button is visible, so the keyboard
            // cannot go back where the UI does not allow it.
            if ((e.Key == Key.PageDown || e.Key == Key.Left) && (DataContext as WizardViewModel).PrevButtonVisible == Visibility.Visible)
            {
                btnPrev_Click(btnNext, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Signals through csCommon that webBrowser1 finished a navigation.
        /// </summary>
        private void webBrowser1_Navigated(object sender, NavigationEventArgs e)
        {
            csCommon.WebPageCompleted = true;
        }
    }
}
