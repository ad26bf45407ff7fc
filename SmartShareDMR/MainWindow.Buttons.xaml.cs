/*
 * Runs the window's title-bar buttons, playback buttons, volume, mute and seek controls, and the
 * mouse handling of the playlist. Before the window is stretched by max_btn_Click_1 or by a
 * title-bar double-click, its size and position go to the DMR_Postion_old section of config.ini,
 * and normal_btn_Click_1 reads them back, so one of those must run before a restore. Registry
 * values WindowState, Topmost, set_control_btn, dmr_volume and dmr_mute record the current state.
 * The next and previous buttons find the playing row by FontColor "2", move that marker within
 * queueList, and drive m_Player and m_DMRServiceCtrl. Playlist mouse handlers tint rows with
 * fontColor "1" or "0" and start drag-and-drop of hitResultList.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Resources;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Windows.Forms;/*Application, KeyEventArgs, Keys, Cursors */
using libDragType;
using System.Windows.Shell;
using LibMediaRenderer;
using Microsoft.WindowsAPICodePack.Shell;
using System.Linq.Expressions;
using FullscreenUser;
using Microsoft.VisualBasic.FileIO;
using MediaPlayerCtrl;
using System.Windows.Interop;



namespace SmartShareDMR
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Holds the ResizeMode that max_btn_Click_1 replaced with NoResize, which happens only on
        /// its W8/W10 branch. It stays null otherwise, so normal_btn_Click_1 restores and clears it
        /// only after that branch ran.
        /// </summary>
        private System.Windows.ResizeMode? resizeMode_before_max;

        #region listbox main-view button cotrol

        /// <summary>
        /// Restores the windowed layout from either the stretched state (max button) or the
        /// title-bar double-click state. The four saved strings are parsed with double.Parse, which
        /// throws on text that is not a number, and this handler has no catch. Both the saving and
        /// the parsing use the current culture.
        /// </summary>
        private void normal_btn_Click_1(object sender, RoutedEventArgs e)
        {
            string config_file = system_io.DmrplaylistApplicationDirectory + @"\config.ini";
            string oldPosWidth = writeprivate.G_IniReadValue("DMR_Postion_old", "oldPosWidth", config_file);
            string oldPosHeight = writeprivate.G_IniReadValue("DMR_Postion_old", "oldPosHeight", config_file);
            string oldPosTop = writeprivate.G_IniReadValue("DMR_Postion_old", "oldPosTop", config_file);
            string oldPosLeft = writeprivate.G_IniReadValue("DMR_Postion_old", "oldPosLeft", config_file);
            // WindowState 0 marks the window as not maximized; mini_btn_Click_1 and
            // view_top_PreviewMouseDown read this value back.
            regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "WindowState", 0);
                view_top.Visibility = Visibility.Visible;
                max_btn.Visibility = Visibility.Visible;
                normal_btn.Visibility = Visibility.Hidden;
                view_bottom.Visibility = Visibility.Visible;

                // An open playlist panel takes 348 units on the right, so the bottom and center
                // views keep that right margin. The center view's bottom margin of 84 leaves room
                // for the bottom bar.
                if (this.playlist_click == true)
                {
                    this.view_bottom.Margin = new Thickness(0, 0, 348, 18);
                    this.view_center.Margin = new Thickness(0, 38, 348, 84);
                }

                else
                {
                    this.view_center.Margin = new Thickness(0, 38, 0, 84);
                    this.view_bottom.Margin = new Thickness(0, 0, 0, 18);
                }

                // Puts the bottom bar back in its windowed form: a 66-high background, the inner
                // position and duration labels shown, the bottom_label pair hidden, and the three
                // bottom images shown again after the double-click state hid them.
                image_background.Height = 66;
                control_view_line.Margin = new Thickness(10, 0, 0, 10);
                slider_seek_video.Margin = new Thickness(78, 0, 78, 0);
                bottom_label_position.Visibility = Visibility.Hidden;
                bottom_label_duration.Visibility = Visibility.Hidden;
                label_position.Visibility = Visibility.Visible;
                label_duration.Visibility = Visibility.Visible;
                image_bottom_left.Visibility = Visibility.Visible;
                image_bottom_center.Visibility = Visibility.Visible;
                image_bottom_right.Visibility = Visibility.Visible;


                // Both branches set WindowState and the saved geometry in the same way.
                // WindowState is set to Normal first, so that the Width, Height, Top and Left
                // values apply to a normal window rather than to a maximized one.
                if (fullScreen_check == true)
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                    this.Width = double.Parse(oldPosWidth);
                    this.Height = double.Parse(oldPosHeight);
                    this.Top = double.Parse(oldPosTop);
                    this.Left = double.Parse(oldPosLeft);

                }
                else
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                    this.Width = double.Parse(oldPosWidth);
                    this.Height = double.Parse(oldPosHeight);
                    this.Top = double.Parse(oldPosTop);
                    this.Left = double.Parse(oldPosLeft);
                }

                // Clearing fullScreen_check lets a later title-bar double-click enter the
                // full-screen layout again.
                fullScreen_check = false;
                if (resizeMode_before_max.HasValue)
                {
                    this.ResizeMode = resizeMode_before_max.Value;
                    resizeMode_before_max = null;
                }

                // The pin button is re-synced from the stored Topmost value: 1 checks it, and any
                // other value unchecks it.
                int Topmost_value =regedit_io.fctGetReg(@"GALRALIO\SELSALIO Smart Share", "Topmost", 0);
                if (Topmost_value == 1)
                {
                    pin_btn.IsChecked = true;
                }
                else
                {
                    pin_btn.IsChecked = false;
                }
            
            
        }

        /// <summary>
        /// Flips Topmost from its current value rather than reading IsChecked, and stores the new
        /// value as Topmost 1 or 0 for normal_btn_Click_1 to read back.
        /// </summary>
        private void pin_btn_Checked_1(object sender, RoutedEventArgs e)
        {
            if (this.Topmost == false)
            {
                this.Topmost = true;
                regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "Topmost", 1);
            }
            else
            {
                this.Topmost = false;
                regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "Topmost", 0);
            }
        }

        /// <summary>
        /// Instead of WindowState.Maximized, this sizes the window to cover the working area of the
        /// screen that holds it. The current geometry is written first so that the restore can
        /// return to it.
        /// </summary>
        private void max_btn_Click_1(object sender, RoutedEventArgs e)
        {
            string config_file_path = system_io.DmrplaylistApplicationDirectory + @"\config.ini";

                    writeprivate.G_IniWriteValue("DMR_Postion_old", "oldPosWidth", this.Width.ToString(), config_file_path);
            writeprivate.G_IniWriteValue("DMR_Postion_old", "oldPosHeight", this.Height.ToString(), config_file_path);
            writeprivate.G_IniWriteValue("DMR_Postion_old", "oldPosTop", this.Top.ToString(), config_file_path);
            writeprivate.G_IniWriteValue("DMR_Postion_old", "oldPosLeft", this.Left.ToString(), config_file_path);
            regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "WindowState", 1);

            try
            {
                //화면 해상도..
                var screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
                // WorkingArea is in device pixels. TransformToDevice M11 and M22 give device
                // pixels per DIP horizontally and vertically, so dividing by them converts to the
                // DIPs that Left, Top, Width and Height use.
                HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                var matrix = source.CompositionTarget.TransformFromDevice;
                var point = matrix.Transform(new System.Windows.Point(screen.WorkingArea.Right - screen.WorkingArea.Left, screen.WorkingArea.Bottom - screen.WorkingArea.Top));


                // Multiplying by 96 and then dividing by 96 leaves dip equal to M11, and y equal
                // to M22. For example, at 144 DPI M11 is 1.5, so a working area 1920 wide becomes
                // 1280 DIPs and the window width becomes 1300.
                Double dip = (96d * source.CompositionTarget.TransformToDevice.M11);
                dip /= (96d);
                Double y = (96d * source.CompositionTarget.TransformToDevice.M22);
                y /= (96d);

                //work area..
                System.Windows.Forms.Screen[] windowScreen = new System.Windows.Forms.Screen[] { screen };

                // Only the screen that holds the window is walked. The
                // window's Left, in DIPs, is compared with each screen's left edge scaled to DIPs.
                foreach (System.Windows.Forms.Screen obj in windowScreen)
                {
               
                // When the window's left edge is at or past the screen's left edge, the window is
                // placed 10 DIPs beyond the left and top of the working area and made 20 DIPs
                // wider and taller. With a 0,0,1920,1040 working area at dip 1, that gives Left
                // -10, Top -10, Width 1940, Height 1060.
                if ((int)this.Left<= obj.WorkingArea.Left/dip)
                {                
                    this.Left = obj.WorkingArea.Left / dip - 10;                  
                    this.Top = obj.WorkingArea.Top / dip - 10;
                    this.Width = obj.WorkingArea.Width / dip + 20;
                    this.Height = obj.WorkingArea.Height / y + 20;
                    break;                          
                }
                else if ((int)this.Left>= obj.WorkingArea.Left / dip && (int)this.Left < (obj.WorkingArea.Left + obj.WorkingArea.Width) / dip)
                {
                                // When m_OsVersion contains W8 or W10, only the horizontal
                                // overhang is applied: Top equals the working-area top and Height
                                // is exact. Resizing is turned off, and the previous mode is kept
                                // for normal_btn_Click_1 to restore.
                                if (m_OsVersion.Contains("W8") == true || m_OsVersion.Contains("W10") == true)
                                {//W8이면..
                                    this.Left = obj.WorkingArea.Left / dip - 10;
                                    this.Top = obj.WorkingArea.Top / dip;

                                    this.Width = obj.WorkingArea.Width / dip + 20;
                                    this.Height = obj.WorkingArea.Height / y;
                                    resizeMode_before_max = this.ResizeMode;

                                    this.ResizeMode = System.Windows.ResizeMode.NoResize;                               
                                    break;
                                }
                                else
                                {

                                    // For any other m_OsVersion value, the same 10-DIP overhang on
                                    // all sides is used as in the first branch.
                                    this.Left = obj.WorkingArea.Left / dip - 10;
                                    this.Top = obj.WorkingArea.Top / dip - 10;
                
                                    this.Width = obj.WorkingArea.Width / dip + 20;
                                    this.Height = obj.WorkingArea.Height / y + 20;
                                    break;
                                }
                            }
                    }

            }
            catch (Exception fd)
            {
                // An exception in the interop or screen math is logged, and the button swap below
                // still runs. The normal button then shows even if the geometry did not change.
                LOG.write("max_btn_Click_1 ex", fd.ToString());
            }
            this.max_btn.Visibility = Visibility.Hidden;
           this.normal_btn.Visibility = Visibility.Visible;
        }
        private void MainWindowResizer()
        {

            
        }

        /// <summary>
        /// Writes the window layout to the APPLICATION section of config.ini, then minimizes.
        /// Nothing is read back in this handler.
        /// </summary>
        private void mini_btn_Click_1(object sender, RoutedEventArgs e)
        {
            string config_file_path =system_io.DmrplaylistApplicationDirectory + @"\config.ini";

            // Hides the two mouse-move host overlays before the window is minimized.
            host_mousermove_down.Visibility = Visibility.Hidden;
            host_mousermove_top.Visibility = Visibility.Hidden;
            int maxcheck = regedit_io.fctGetReg(@"GALRALIO\SELSALIO Smart Share", "WindowState", 0);
            System.Windows.Point screen_position = this.PointToScreen(new System.Windows.Point(0, 0));

            // PosWidth leaves out the 348-wide playlist panel when it is open. A 1148-wide window
            // with the playlist open stores 800.
            if (this.playlist_click == true)
            {
                writeprivate.G_IniWriteValue("APPLICATION", "PosWidth", (this.Width - 348).ToString(), config_file_path);
            }
            else
            {
                writeprivate.G_IniWriteValue("APPLICATION", "PosWidth", this.Width.ToString(), config_file_path);
            }
            writeprivate.G_IniWriteValue("APPLICATION", "PosHeight", this.Height.ToString(), config_file_path);
            // PointToScreen gives the screen position of the window's client origin in device
            // pixels. X is stored under PosLeft and Y under the key PosRight.
            writeprivate.G_IniWriteValue("APPLICATION", "PosLeft", screen_position.X.ToString(), config_file_path);
            writeprivate.G_IniWriteValue("APPLICATION", "PosRight", screen_position.Y.ToString(), config_file_path);
            writeprivate.G_IniWriteValue("APPLICATION", "PlayListCheck", this.playlist_click.ToString(), config_file_path);

            // Records the registry WindowState as the text Max when it is 1, or as the exact text
            // Nomal for any other value.
            if (maxcheck == 1)
            {
                writeprivate.G_IniWriteValue("APPLICATION", "WindowState", "Max", config_file_path);
            }
            else
            {
                writeprivate.G_IniWriteValue("APPLICATION", "WindowState", "Nomal", config_file_path);
            }
            writeprivate.G_IniWriteValue("APPLICATION", "Dual_screen_count", System.Windows.Forms.Screen.AllScreens.Length.ToString(), config_file_path);

            // Writes back 1 when the value read was 1, and 0 otherwise. A stray value such as 2 is
            // stored as 0.
            if (maxcheck == 1)
            {
                regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "WindowState", 1);
            }
            else
            {
                regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "WindowState", 0);
            }
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// A left double-click on the top bar enters the full-screen layout, unless
        /// fullScreen_check is already set.
        /// </summary>
        private void view_top_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            if ((e.ChangedButton == System.Windows.Input.MouseButton.Left) && (e.ClickCount == 2))
            {
                int maxcheck = regedit_io.fctGetReg(@"GALRALIO\SELSALIO Smart Share", "WindowState", 0);
               
                    if (fullScreen_check == false)
                    {
                        // Geometry is saved only while the registry WindowState is 0. After the
                        // max button has run, the saved values stay at the size from before
                        // maximizing, not at the stretched size.
                        if (maxcheck == 0)
                        {
                            writeprivate.G_IniWriteValue("DMR_Postion_old", "oldPosWidth", this.Width.ToString(), system_io.DmrplaylistApplicationDirectory + @"\config.ini");
                            writeprivate.G_IniWriteValue("DMR_Postion_old", "oldPosHeight", this.Height.ToString(), system_io.DmrplaylistApplicationDirectory + @"\config.ini");
                            writeprivate.G_IniWriteValue("DMR_Postion_old", "oldPosTop", this.Top.ToString(), system_io.DmrplaylistApplicationDirectory + @"\config.ini");
                            writeprivate.G_IniWriteValue("DMR_Postion_old", "oldPosLeft", this.Left.ToString(), system_io.DmrplaylistApplicationDirectory + @"\config.ini");
                        }

                        regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "WindowState", 1);

                        // Unlike max_btn_Click_1, this uses the real Maximized state. It then
                        // hides the top bar, bottom bar and images and gives the center view a -10
                        // margin on every side, so it overhangs the window edge.
                        this.WindowState = System.Windows.WindowState.Maximized;

                        this.view_top.Visibility = Visibility.Hidden;
                        this.view_bottom.Visibility = Visibility.Hidden;
                        this.image_bottom_left.Visibility = Visibility.Hidden;
                        this.image_bottom_center.Visibility = Visibility.Hidden;
                        this.image_bottom_right.Visibility = Visibility.Hidden;
                        this.max_btn.Visibility = Visibility.Hidden;
                        this.normal_btn.Visibility = Visibility.Visible;

                        this.view_center.Margin = new Thickness(-10, -10, -10, -10);
                        this.view_bottom.Visibility = Visibility.Hidden;
                        fullScreen_check = true;
                    }
                
            }
        }

        /// <summary>
        /// Activating error_info and then setting Topmost on and off brings it to the front without
        /// leaving it always on top. Any exception is swallowed.
        /// </summary>
        private void view_top_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                error_info.Activate();
                error_info.Topmost = true;
                error_info.Topmost = false;
            }
            catch { }
        }
        #endregion listbox main-view button cotrol

        #region bottom button control

        private void image_next_btn_Click_1(object sender, RoutedEventArgs e)
        {
           
            
                // Clearing playstatechange_playing_flag before the item changes resets that flag
                // for the new item.
                playstatechange_playing_flag = 0;
            this.image_prev_btn.IsEnabled = true;
                // With an empty playlist, the bottom control is updated with index -1 and nothing
                // else happens.
                if (playlist_listView1.Items.Count == 0)
                {
                    Control_bottom.set_next_prev_btn(playlist_listView1.Items.Count, -1);
                    return;
                }

                try
                {

                    // Single-repeat is tested before random. When both flags are set, the
                    // single-repeat branch runs; the two branches make the same calls.
                    if (btnitemrepeat_button_singel_check == true)
                    {

                        m_Player.DoStop();
                        // In single-repeat or random mode, AllStop plays the current item again
                        // or a random one not yet played; bworker_play loads the error page.
                        // RunWorkerAsync throws if that worker is still busy, and the catch below
                        // only logs it.
                        AllStop();
                        bworker_play.RunWorkerAsync();
                        
                    }
                    else if (btnItemrendom_button_check == true)
                    {

                        m_Player.DoStop();
                        AllStop();
                        bworker_play.RunWorkerAsync();
                    }

                    else
                    {
                        // The loop does not stop early, so the last row with FontColor "2", the
                        // playing marker, becomes Currentlib and sets Media_TYPE_value. When no
                        // row has "2", Currentlib keeps its earlier value.
                        foreach (LibraryContainer item in playlist_listView1.Items)
                        {
                            if (item.FontColor == "2")
                            {
                                Currentlib = item;
                                if (item.type == libDragType.LibraryObjectType.ImageItem)
                                {
                                    this.Media_TYPE_value = Const_ImageValue;
                                }
                                else if (item.type == libDragType.LibraryObjectType.AudioItem)
                                {
                                    this.Media_TYPE_value = Const_AudioValue;
                                    this.image_type = 0;
                                }
                                else if (item.type == libDragType.LibraryObjectType.VideoItem)
                                {
                                    this.Media_TYPE_value = Const_VideoValue;
                                }
                            }
                        }

                        // IndexOf gives -1 when Currentlib is not in queueList. With 5 items and
                        // the current item at index 4, 4 + 1 equals 5, so nothing happens at the
                        // end of the list.
                        this.next_index = queueList.IndexOf(Currentlib);
                        if(this.next_index<0)
                        {
                            return;
                        }
                        if (this.next_index + 1 == queueList.Count) return;

                        // The progress timer is stopped and the seek bar and position label are
                        // reset before the switch. The play button treats a label of "0:00:00" as
                        // "start fresh".
                        dispatchTimer.Stop();
                        this.timer_image_check = 0;
                        this.slider_seek_video.Value = 0;
                        label_position.Content = "0:00:00";
                    
                        this.image_type = 0;
                        // media_type stays 0 when the next item is none of the three known types.
                        // image_type is 1 only for images.
                        int media_type = 0;

                        if (queueList[this.next_index + 1].Type == libDragType.LibraryObjectType.AudioItem)
                        {
                            media_type = Const_AudioValue;
                        }
                        else if (queueList[this.next_index + 1].Type == libDragType.LibraryObjectType.ImageItem)
                        {
                            media_type = Const_ImageValue;
                            this.image_type = 1;
                        }
                        else if (queueList[this.next_index + 1].Type == libDragType.LibraryObjectType.VideoItem)
                        {
                            media_type = Const_VideoValue;
                            // A video with a subtitle path hands that path to bworker through
                            // public_webdownpathURL. RunWorkerAsync throws
                            // InvalidOperationException while that worker is still busy, and the
                            // exception ends this handler at the catch below.
                            if (queueList[this.next_index + 1].subTitlePath != null)
                            {
                                public_webdownpathURL = queueList[this.next_index + 1].subTitlePath;
                                bworker.RunWorkerAsync();
                            }
                        }

                    // DoStop is tried up to 10 times until it returns 0. After 10 non-zero results
                    // the code goes on anyway.
                    for(int i=0; i<10; i++)
                    {
                        int stop_chec=m_Player.DoStop();
                        if(0==stop_chec)
                        {
                            break;
                        }
                    }
                        // The renderer service reports STOPPED between the old item and the new
                        // one.
                        m_DMRServiceCtrl.SetChangedStateTransport(TRANSPORT_STATE.STOPPED);
                        this.playlist_listView1.SelectedIndex = this.next_index + 1;
                        playlist_listView1.ScrollIntoView(playlist_listView1.SelectedItem);
                        main_title.Text = queueList[this.next_index + 1].Title;
                        // Moves the playing marker: the old row's FontColor becomes "0" and the
                        // new row's becomes "2". When AllCheck is unchecked or indeterminate
                        // (null), both rows' checkboxes are cleared; when it is checked, they are
                        // left as they are.
                        if (AllCheck.IsChecked == false || AllCheck.IsChecked == null)
                        {
                            queueList[next_index].IsChecked = false;
                            queueList[next_index].FontColor = "0";
                            queueList[this.next_index + 1].IsChecked = false;
                            queueList[this.next_index + 1].FontColor = "2";
                        }
                        else if (AllCheck.IsChecked == true)
                        {
                            queueList[next_index].FontColor = "0";
                            queueList[this.next_index + 1].FontColor = "2";
                        }

                        // Last_playURL and Last_mediaType let image_play_btn_Click_1 replay this
                        // item after a stop.
                        this.Last_playURL = queueList[this.next_index + 1].ContentURL;
                        this.Last_mediaType = media_type;

                        // set_control_btn and Control_bottom.control_btn share the button state: 1
                        // after play, next or previous, 2 after pause, 3 after stop.
                        regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 1);
                        Control_bottom.control_btn = 1;

                        // The index passed is that of the item being left, not of the one about to
                        // play. The previous button passes its index the same way.
                        Control_bottom.set_next_prev_btn(playlist_listView1.Items.Count, this.next_index);
                        int play_continue_count = 0;
                    LOG.write("image_next_btn_Click_1", media_type.ToString() + "   " + queueList[this.next_index + 1].ContentURL.ToString());
                        // DoPlay is retried up to 10 times while it returns one of the three
                        // PLAYSTART error codes or while play_faile_count equals 1568. Any other
                        // result ends the loop. Nothing in the loop changes play_faile_count, so
                        // that condition alone uses all 10 tries.
                        while (play_continue_count<10)
                        {
                            

                            int playstart_result = m_Player.DoPlay(queueList[this.next_index + 1].ContentURL, media_type);
                            if (PLAYSTART_ERROR_FILE_FORMAT == playstart_result || play_faile_count == 1568 ||
                               PLAYSTART_ERROR_CODEC_OPEN == playstart_result || PLAYSTART_ERROR_FILE_OPEN == playstart_result )
                            {
                                                               
                                play_continue_count++;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                catch (Exception re)
                {
                    LOG.write("image_next_btn_Click_1 ex", re.ToString());
                }
         
           
        }

        /// <summary>
        /// The slider position, cut to a whole number, is stored as set_pause_duration. The timer
        /// stops before DoPause, so the position shown stays frozen.
        /// </summary>
        private void image_pause_btn_Click_1(object sender, RoutedEventArgs e)
        {
            regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 2);
            Control_bottom.control_btn = 2;

            int pause_duration = (int)this.slider_seek_video.Value;
            regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_pause_duration", pause_duration);
            dispatchTimer.Stop();

            this.m_Player.DoPause();
            m_DMRServiceCtrl.SetChangedStateTransport(TRANSPORT_STATE.PAUSED_PLAYBACK);
            this.image_pause_btn.Visibility = Visibility.Hidden;
            this.image_play_btn.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// A position label of "0:00:00" is set by the stop, next and previous paths. In that case
        /// playback restarts from the beginning; any other label resumes the paused media.
        /// </summary>
        private void image_play_btn_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 1);
                Control_bottom.control_btn = 1;
                if (label_position.Content.ToString() == "0:00:00")
                {
                    m_Player.DoStop();

                    // When nothing has played yet, the first queue item starts. With an empty
                    // queueList, queueList[0] throws ArgumentOutOfRangeException, which the catch
                    // logs.
                    if (this.Last_playURL == null)
                    {
                        this.image_type = 0;
                        int media_type = 0;

                        if (queueList[0].type == libDragType.LibraryObjectType.AudioItem)
                        {
                            media_type = Const_AudioValue;
                        }
                        else if (queueList[0].type == libDragType.LibraryObjectType.ImageItem)
                        {
                            media_type = Const_ImageValue;
                            this.image_type = 1;
                        }
                        else if (queueList[0].type == libDragType.LibraryObjectType.VideoItem)
                        {
                            media_type = Const_VideoValue;
                        }

                        queueList[0].IsChecked = false;
                        queueList[0].FontColor = "2";
                        main_title.Text = queueList[0].Title;

                        // Unlike the next and previous buttons, this single DoPlay call's result
                        // is not checked, and no retry happens.
                        m_Player.DoPlay(queueList[0].ContentURL, media_type);
                        image_pause_btn.Visibility = Visibility.Visible;
                        image_play_btn.Visibility = Visibility.Hidden;
                        host_mousermove_load.Visibility = Visibility.Hidden;
                    }
                    else
                    {

                        // Replays the item that the next or previous button last started, with the
                        // media type recorded at the same time.
                        m_Player.DoPlay(this.Last_playURL, this.Last_mediaType);
                        image_pause_btn.Visibility = Visibility.Visible;
                        image_play_btn.Visibility = Visibility.Hidden;
                        host_mousermove_load.Visibility = Visibility.Hidden;
                        LOG.write("play button Last_playURL", this.Last_playURL.ToString());
                    }
                }

                else
                {
                    // Resume restarts the dispatchTimer that the pause handler stopped, and
                    // reports PLAYING to the renderer service.
                    m_Player.DoResume();
                    dispatchTimer.Start();
                    m_DMRServiceCtrl.SetChangedStateTransport(TRANSPORT_STATE.PLAYING);
                    this.image_pause_btn.Visibility = Visibility.Visible;
                    this.image_play_btn.Visibility = Visibility.Hidden;
                    host_mousermove_load.Visibility = Visibility.Hidden;

                }
            }
            catch (Exception dd)
            {
                LOG.write("image_play_btn_Click_1 ex", dd.ToString());
            }

        }

        /// <summary>
        /// Mirrors image_next_btn_Click_1 toward the start of the queue. It first enables the next
        /// button, and with an empty playlist it updates the bottom control with index -1 and
        /// returns.
        /// </summary>
        private void image_prev_btn_Click_1(object sender, RoutedEventArgs e)
        {
            this.image_next_btn.IsEnabled = true;
                playstatechange_playing_flag = 0;
                if (playlist_listView1.Items.Count == 0)
                {
                    Control_bottom.set_next_prev_btn(playlist_listView1.Items.Count, -1);
                    return;
                }
                try
                {
                    if (btnitemrepeat_button_singel_check == true)
                    {

                        m_Player.DoStop();
                        AllStop();
                        bworker_play.RunWorkerAsync();
                    }
                    else if (btnItemrendom_button_check == true)
                    {

                        m_Player.DoStop();
                        AllStop();
                        bworker_play.RunWorkerAsync();
                    }

                    else
                    {
                        foreach (LibraryContainer item in playlist_listView1.Items)
                        {
                            if (item.FontColor == "2")
                            {
                                Currentlib = item;
                                if (item.type == libDragType.LibraryObjectType.ImageItem)
                                {
                                    this.Media_TYPE_value = Const_ImageValue;
                                }
                                else if (item.type == libDragType.LibraryObjectType.AudioItem)
                                {
                                    this.Media_TYPE_value = Const_AudioValue;
                                    this.image_type = 0;
                                }
                                else if (item.type == libDragType.LibraryObjectType.VideoItem)
                                {
                                    this.Media_TYPE_value = Const_VideoValue;
                                }
                            }
                        }

                        // -1 when Currentlib is not in queueList, 0 when it is the first item: nothing comes before it.
                        this.next_index = queueList.IndexOf(Currentlib);
                        if(
                            this.next_index<1)
                        {
                            return;
                        }

                        // The timer and seek display are reset only once a previous item is known
                        // to exist.
                        dispatchTimer.Stop();
                        this.timer_image_check = 0;
                        this.slider_seek_video.Value = 0;
                        label_position.Content = "0:00:00";
          
                        this.image_type = 0;
                        int media_type = 0;

                        if (queueList[this.next_index - 1].Type == libDragType.LibraryObjectType.AudioItem)
                        {
                            media_type = Const_AudioValue;
                        }
                        else if (queueList[this.next_index - 1].Type == libDragType.LibraryObjectType.ImageItem)
                        {
                            media_type = Const_ImageValue;
                            this.image_type = 1;
                        }
                        else if (queueList[this.next_index - 1].Type == libDragType.LibraryObjectType.VideoItem)
                        {
                            media_type = Const_VideoValue;
                            if (queueList[this.next_index - 1].subTitlePath != null)
                            {
                                public_webdownpathURL = queueList[this.next_index - 1].subTitlePath;
                                bworker.RunWorkerAsync();
                            }
                        }

                    // DoStop is tried up to 10 times until it returns 0, the same as in the next
                    // handler.
                    for (int i = 0; i < 10; i++)
                    {
                        int stop_chec = m_Player.DoStop();
                        if (0 == stop_chec)
                        {
                            break;
                        }
                    }
                        m_DMRServiceCtrl.SetChangedStateTransport(TRANSPORT_STATE.STOPPED);
                        this.playlist_listView1.SelectedIndex = this.next_index - 1;
                        this.playlist_listView1.ScrollIntoView(playlist_listView1.SelectedItem);
                        main_title.Text = queueList[this.next_index - 1].Title;
                        if (AllCheck.IsChecked == false || AllCheck.IsChecked == null)
                        {
                            queueList[next_index].IsChecked = false;
                            queueList[next_index].FontColor = "0";
                            queueList[this.next_index - 1].IsChecked = false;
                            queueList[this.next_index - 1].FontColor = "2";
                        }
                        else if (AllCheck.IsChecked == true)
                        {
                            queueList[next_index].FontColor = "0";
                            queueList[this.next_index - 1].FontColor = "2";
                        }
                        // The item being started is recorded for the play button, and its URL and
                        // media type are logged.
                        this.Last_playURL = queueList[this.next_index - 1].ContentURL;
                        this.Last_mediaType = media_type;
                        Console.WriteLine("image_prev_btn_Click_1 ContentURL'{0}'\n", queueList[this.next_index - 1].ContentURL.ToString());
                        Console.WriteLine("image_prev_btn_Click_1 Type_index '{0}'\n", media_type.ToString());
                        regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 1);
                        Control_bottom.control_btn = 1;
                        int play_continue_count = 0;
                        LOG.write("image_prev_btn_Click_1", media_type.ToString()+ "   "+queueList[this.next_index - 1].ContentURL.ToString());
                        // Same retry rule as the next button: up to 10 DoPlay attempts while an
                        // open, format or codec error code returns, or while play_faile_count
                        // equals 1568.
                        while (play_continue_count < 10)
                        {

                            int playstart= m_Player.DoPlay(queueList[this.next_index - 1].ContentURL, media_type);
                            if (PLAYSTART_ERROR_FILE_FORMAT == playstart
                         || PLAYSTART_ERROR_CODEC_OPEN == playstart || PLAYSTART_ERROR_FILE_OPEN == playstart
                            || play_faile_count == 1568)
                            {
                                play_continue_count++;                              
                            }
                            else
                            {
                                break;
                            }
                        }
                        // Here the next/previous button state is updated after the play attempts,
                        // with the index of the item being left.
                        Control_bottom.set_next_prev_btn(playlist_listView1.Items.Count, this.next_index);
                    }
                }
                catch (Exception bc)
                {
                    LOG.write("image_prev_btn_Click_1 ex", bc.ToString());
                }
         
        }

        /// <summary>
        /// Stop writes 3 as the shared button state, zeroes the position display, and clears the
        /// play-check flags before stopping the player. The play button then shows, and a later
        /// press starts from the beginning.
        /// </summary>
        private void image_stop_btn_Click_1(object sender, RoutedEventArgs e)
        {
            regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 3);
            Control_bottom.control_btn = 3;
            this.slider_seek_video.Value = 0;
            label_position.Content = "0:00:00";
            this.timer_image_check = 0;
            this.slider_seek_video.Value = 0;
            play_to_check_start = false;
            PlayerStateChange_check = false;
            this.dispatchTimer.Stop();
            this.m_Player.DoStop();
            m_DMRServiceCtrl.SetChangedStateTransport(TRANSPORT_STATE.STOPPED);
            this.image_pause_btn.Visibility = Visibility.Hidden;
            this.image_play_btn.Visibility = Visibility.Visible;
            playstatechange_playing_flag = 0;
            play_To_stop_check = 0;
            host_mousermove_load.Visibility = Visibility.Hidden;

                        
        }
        #endregion bottm_button control


        #region playlist button control

        //playlist 제어 이벤트 메서드.........!!!!

        private void slider_volume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The "###" format rounds to a whole number and gives an empty string for 0, so "" is
            // replaced with "0". A value of 37.6 becomes 38. The same integer goes to
            // wpf_slider_volume, the dmr_volume registry value, the player and the renderer
            // service.
            string value = this.slider_volume.Value.ToString("###");
            if (value == "")
            {
                value = "0";
            }
            int i_value = int.Parse(value);
            wpf_slider_volume = i_value;
            regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "dmr_volume", int.Parse(value));
            this.m_Player.Volume = i_value;

            // Any volume change also unmutes the player and unchecks the mute button.
            m_Player.Mute = false;
            image_mute_btn.IsChecked = false;
            m_DMRServiceCtrl.SetChangedStateVolume(i_value);

        }
        /// <summary>
        /// The handler reads IsChecked rather than the event it came from, so one method serves
        /// both check and uncheck. Unmuted shows the locmuteon tooltip, and muted shows locmuteoff.
        /// </summary>
        private void image_mute_btn_Checked_1(object sender, RoutedEventArgs e)
        {
            int wpf_mute_value = 0;

            if (image_mute_btn.IsChecked == false)
            {
                image_mute_btn.ToolTip = locmuteon;
                m_Player.Mute = false;
                m_DMRServiceCtrl.SetChangedStateMute(0);
                popup_menu_mute_check = false;

                wpf_mute_value = 0;
            }
            else
            {
                image_mute_btn.ToolTip = locmuteoff;

                this.m_Player.Mute = true;
                m_DMRServiceCtrl.SetChangedStateMute(1);
                popup_menu_mute_check = true;
                wpf_mute_value = 1;
            }

            // dmr_mute stores 1 when muted and 0 otherwise, matching popup_menu_mute_check.
            regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "dmr_mute", wpf_mute_value);
        }
        //seek 바 조절...
        private void slider_seek_video_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            // On release, the slider value is rounded to a whole number by "###" (125.6 becomes
            // 126), snapped to that value, and passed to DoSeek as seconds in a uint.
            // Dispatcher.Invoke at Send priority runs the delegate before returning, and any
            // exception is swallowed.
            try
            {
                ThisDelegate delegateForm = delegate
                {
                    string value = this.slider_seek_video.Value.ToString("###");
                    if (value == "")
                    {
                        value = "0";
                    }
                    int i_value = int.Parse(value);
                    this.slider_seek_video.Value = i_value;
                    this.m_Player.DoSeek((uint)i_value);
                };
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, delegateForm);

            }
            catch {
               
            }
        }
        /// <summary>
        /// Resets the keyboard and drag flags, then hit-tests the press point for a checkbox and
        /// for a row. public_pos_y keeps the press Y that PreviewMouseMove measures drag distance
        /// against.
        /// </summary>
        private void playlist_listView1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            keyboradcheck = false;
            mouse_drag_start = false;
            mouse_left_down = false;
            try
            {
                System.Windows.Point hit = System.Windows.Input.Mouse.GetPosition(this.playlist_listView1);


                object targetCheckElement = GetTypeOfControlFromListBox2(playlist_listView1, hit);
                object targetCheckboxR = GetTypeOFControlFromCheckBox(this.playlist_listView1, hit);
                public_pos_y = hit.Y;
                // A press on a checkbox only arms dragging and leaves the selection unchanged.
                if (targetCheckboxR != null)
                {
                    mouse_drag_start = true;//마우스 상태 값..
                    return;
                }
                else
                {
                    // A press outside any row calls AdornerStart and resets every row not marked
                    // "2" to fontColor "0".
                    if (targetCheckElement == null)
                    {
                        AdornerStart(e);
                        foreach (LibraryContainer item in this.playlist_listView1.Items)
                        {
                            if (item.fontColor != "2")
                            {
                                item.fontColor = "0";
                            }
                        }
                        playlist_listView1.Items.Refresh();

                    }
                    else
                    {
                        // A press on a row selects just that row: AllCheck is cleared, every other
                        // row is unchecked and untinted unless it is the playing row, and the
                        // pressed row becomes checked with color "1" unless it is playing.
                        LibraryContainer lc_target = targetCheckElement as LibraryContainer;
                        AllCheck.IsChecked = false;

                        foreach (LibraryContainer item in this.playlist_listView1.Items)
                        {//리스트순회..
                            // A null entry ends the loop, and rows after it are left as they were.
                            if (item == null)
                                break;
                            if (!lc_target.Equals(item))
                            {
                                item.IsChecked = false;
                                if (item.FontColor != "2")
                                {
                                    item.FontColor = "0";
                                }

                            }
                        }
                        if (lc_target.FontColor != "2")
                        {
                            lc_target.IsChecked = true;
                            lc_target.FontColor = "1";
                        }
                        mouse_drag_start = true;//마우스 상태 값..
                        // hitResultList and SelectedItems are reduced to the pressed row;
                        // hitResultList is the drag payload in PreviewMouseMove.
                        hitResultList.Clear();
                        playlist_listView1.SelectedItems.Clear();

                        hitResultList.Add(lc_target);
                        playlist_listView1.SelectedItems.Add(lc_target);


                    }


                }





            }
            catch (Exception fg)
            {
                LOG.write("playlist_listView1_PreviewMouseLeftButtonDown ex", fg.ToString());

            }

        }

        /// <summary>
        /// Does two jobs: it starts drag-and-drop once an armed press moves far enough, and
        /// otherwise it updates the hover tint of the playlist rows.
        /// </summary>
        private void playlist_listView1_PreviewMouseMove(System.Object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Point pos = e.GetPosition(this.playlist_listView1);
            double startYDataTwo = pos.Y;
            try
            {
                System.Windows.Controls.ListBox lb = (System.Windows.Controls.ListBox)sender;
                // Dragging needs the left button held, a row or checkbox press from
                // PreviewMouseLeftButtonDown, and at least one row in hitResultList.
                if (e.LeftButton == MouseButtonState.Pressed && mouse_drag_start && hitResultList.Count > 0)
                {

                    System.Windows.Point mousePositionFixut = System.Windows.Input.Mouse.GetPosition(playlist_listView1);
                    object targetCheckboxR = GetTypeOFControlFromCheckBox(this.playlist_listView1, mousePositionFixut);
                    object targetCheckElement = GetTypeOfControlFromListBox2(playlist_listView1, mousePositionFixut);
                    Playlist_drag_pos_y = mousePositionFixut.Y;
                    ObservableCollection<LibraryContainer> dragQueue = new ObservableCollection<LibraryContainer>();                  
                    dragQueue.Add(hitResultList[0]);//초기 드래그 셋팅
                    // The drag starts once the pointer is more than 10 units above or below the
                    // press point. When the pointer is over a checkbox of an unchecked row, no
                    // drag starts.
                    if (mousePositionFixut.Y > public_pos_y + 10 || mousePositionFixut.Y < public_pos_y - 10)
                    {//상하 10픽셀씩..//checkbox핸들링도..
                        if (targetCheckboxR != null)
                        {
                            LibraryContainer lc_target = targetCheckElement as LibraryContainer;
                            if (lc_target.IsChecked == false)
                            {
                                return;
                            }
                        }
                        // DoDragDrop returns only when the drop ends, and the return below then
                        // skips the hover update for this move.
                        System.Windows.DragDrop.DoDragDrop(lb, hitResultList, System.Windows.DragDropEffects.Move);
                    }
                    else if (pos.X < -10)
                    {//위치 파악해서 dodragdrop 
                        System.Windows.DragDrop.DoDragDrop(lb, hitResultList, System.Windows.DragDropEffects.Move);
                    }

                    return;
                }
                else if (mouseCaptured)
                {
                    this.end = e.GetPosition(this.scrollContent);
                    this.autoScroller.Update(this.end);
                }


            }
            catch (Exception pos_ex)
            {

                LOG.write("Exception listView1_PreviewMouseMove..", pos_ex.Message.ToString());
            }

            //리스트 표시 mouse over
            int lc_height_size = 25;
            int whole_listview_height = playlist_listView1.Items.Count * lc_height_size;
            try
            {

                if (playlist_listView1.Items.Count > 0)
                {
                    if (pos.Y <= whole_listview_height)
                    {
                        playlist_listView1.Cursor = System.Windows.Input.Cursors.Hand;
                        System.Windows.Point mousePositionFixut = System.Windows.Input.Mouse.GetPosition(playlist_listView1);
                        object targetCheckElement = GetTypeOfControlFromListBox2(playlist_listView1, mousePositionFixut);
                        object targetCheckboxR = GetTypeOFControlFromCheckBox(this.playlist_listView1, mousePositionFixut);

                        // MouseMoveList collects pointer Y values. The tint is redrawn only when
                        // the first collected Y is more than 2 units away from the current Y; for
                        // example 40 against 43 redraws. The list is then cleared, which limits
                        // calls to Items.Refresh.
                        MouseMoveList.Add(startYDataTwo);
                        if (MouseMoveList[0] > mousePositionFixut.Y + 2 || MouseMoveList[0] < mousePositionFixut.Y - 2)
                        {//조절가능..값에 따라서..
                            foreach (LibraryContainer item in this.playlist_listView1.Items)
                            {
                                // Rows with color "2" or "3", and checked rows, keep their color;
                                // every other row returns to "0".
                                if (item.fontColor != "2" && item.fontColor != "3" && item.IsChecked == false)
                                {

                                    item.fontColor = "0";
                                    item.IsChecked = false;
                                }

                            }

                            // The hovered row turns "1" unless it is marked "2" or "3".
                            LibraryContainer lc_target = targetCheckElement as LibraryContainer;
                            if (lc_target.fontColor != "2" && lc_target.fontColor != "3")
                            {
                                lc_target.fontColor = "1";
                            }
                            this.playlist_listView1.Items.Refresh();
                            MouseMoveList.Clear();
                        }

                    }
                    else
                    {


                        // Below the rows, the arrow cursor shows and playlist_put_index points
                        // past the last queue item. Unchecked rows that are not marked "2" or "3"
                        // lose their hover tint.
                        playlist_listView1.Cursor = System.Windows.Input.Cursors.Arrow;
                        playlist_put_index = this.queueList.Count;
                        foreach (LibraryContainer item in playlist_listView1.Items)
                        {
                            if (item.fontColor != "2" && item.fontColor != "3" && item.IsChecked == false)
                            {

                                item.fontColor = "0";
                                item.IsChecked = false;
                            }

                        }
                        playlist_listView1.Items.Refresh();
                    }

                }
            }
            catch
            {
            }

        }
        #endregion 
    }
   

    

    

}
