/*
 * Plays media sent by a local controller in a WPF window, and this part of the class holds the
 * window's event handlers. A Win32 message hook (WndProc) reads a command code from wParam of a
 * custom message and either starts a background worker or appends new items to queueList,
 * recomputes the list's total running time and may start the first item. Two timers drive the seek
 * bar, a four-step photo countdown and the hiding of the cursor in full screen. Callbacks from the
 * full-screen top and bottom controls, many of which read values from one registry key, route into
 * the window's own button click handlers. BackgroundWorker handlers do their UI work through
 * Dispatcher.Invoke, and the handlers share state through window fields such as queueList, sumres,
 * image_type, timer_image_check and PlayerStateChange_check.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using System.Security.Principal;
using System.Windows.Forms;

using System.Windows.Interop;
using System.Windows.Controls;
using System.ComponentModel;
using System.Management;
using System.Windows.Input;
using System.Windows.Media;
using SmartShareDMR.Utils;
using System.Windows.Threading;
using MediaPlayerCtrl;
using FullscreenUser;
using libDragType;
using WinPoint = System.Drawing.Point;
namespace SmartShareDMR
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>

    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Runs as a BackgroundWorker DoWork handler, but all its work happens inside
        /// Dispatcher.Invoke, so the worker thread just waits while the UI thread rebuilds the
        /// list. It reads the changed playlist from DMRPlayList_To_Mod, appends each entry to
        /// queueList, renumbers every row, recomputes the total running time in sumres and
        /// refreshes the count label and tooltips. The same build steps appear in WndProc for
        /// command 702.
        /// </summary>
        private void TEMP_PLAY_DOUBLECK_DoWork(object sender, DoWorkEventArgs e)
        {
            // Invoke is synchronous and runs on the UI thread, which is the only thread allowed to
            // touch playlist_listView1, the labels and the controls.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThisDelegate(delegate()
            {
                try
                {
                    // Holds the current item's duration text with its fraction cut off. It is
                    // declared once outside the loop, so after each item it keeps that item's
                    // value.
                    string l_check = "0";

                    // The total is recomputed from scratch because the loop below walks every row
                    // in the list, including rows that were there before this call.
                    sumres = 0;

                    List<DMRList> DMC_request_list = new List<DMRList>();

                    DMC_request_list = dmrplaylist_XML.DMRPlayList_To_Mod();

                    // With an empty playlist the delegate returns before queueList is touched, so
                    // the view and the totals keep their earlier values.
                    if (DMC_request_list.Count == 0)
                    {
                        LOG.write("TEMP_PLAY_DOUBLECK_DoWork Error", "DMC_request_list.count ==0");
                        return;
                    }

                    // Each DMRList entry is copied field by field into a new LibraryContainer and
                    // appended after any existing queue items.
                    for (int i = 0; i < DMC_request_list.Count; i++)
                    {
                        LibraryContainer libraryContainer = new LibraryContainer();

                        libraryContainer.Title = DMC_request_list[i].title;

                        libraryContainer.Size = DMC_request_list[i].size;

                        if (DMC_request_list[i].src.Contains("http://"))
                        {


                            libraryContainer.ContentURL = DMC_request_list[i].src +"?WMHME=1";
                        }
                        else
                        {
                            libraryContainer.ContentURL = DMC_request_list[i].src;
                        }     

                        libraryContainer.subTitlePath = DMC_request_list[i].sub_smi;

                        libraryContainer.duration = DMC_request_list[i].duration;

                        libraryContainer.resolution = DMC_request_list[i].resolution;

                        libraryContainer.date = DMC_request_list[i].data;

                        libraryContainer.artist = DMC_request_list[i].artist;

                        libraryContainer.author = DMC_request_list[i].author;


                        // Only the exact strings "Video", "Photo" and "Music" map to a
                        // LibraryObjectType. Any other text leaves type at its default value.
                        if (DMC_request_list[i].type == "Video")
                        {

                            libraryContainer.type = LibraryObjectType.VideoItem;
                        }
                        else if (DMC_request_list[i].type == "Photo")
                        {

                            libraryContainer.type = LibraryObjectType.ImageItem;
                        }
                        else if (DMC_request_list[i].type == "Music")
                        {

                            libraryContainer.type = LibraryObjectType.AudioItem;
                        }

                        queueList.Add(libraryContainer);
                    }


                    // Binding queueList makes the view's items the same objects, so setting
                    // insertIndex in the loop renumbers the queue from 0 in display order.
                    playlist_listView1.ItemsSource = queueList;
                    int insertIndex = 0;

                    foreach (LibraryContainer lc in playlist_listView1.Items)
                    {
                        lc.insertIndex = insertIndex;
                        insertIndex++;

                        // Photos have no running time, so their Duration is cleared and they add
                        // nothing to sumres.
                        if (lc.Type.ToString().Contains("Image"))
                        {
                            lc.Duration = "";
                        }
                        else
                        {
                            // When the playlist gave no duration, file_duration is asked to
                            // measure it from ContentURL.
                            if (lc.duration == "" || lc.duration == null)
                            {
                                try
                                {
                                    string playerpath = lc.ContentURL;
                                    string duration = fileatt.file_duration(playerpath);

                                    if (duration != "")
                                    {
                                        // Cuts the fraction off before parsing. For example,
                                        // "0:03:25.500" has its last '.' at index 7, so l_check
                                        // becomes "0:03:25". With no dot (-1) or a dot at index 0,
                                        // the whole string is used.
                                        int index = duration.LastIndexOf('.');
                                        if (index > 0)
                                        {
                                            l_check = duration.Substring(0, index);
                                        }
                                        else
                                        {
                                            l_check = duration;
                                        }

                                        lc.Duration = duration;
                                        if (l_check != "")
                                        {
                                            // Convert.ToDateTime reads "0:03:25" as a time of day,
                                            // so TimeOfDay.TotalSeconds gives 205, and only that
                                            // seconds value is added to sumres. Text that is not a
                                            // valid time, such as 24 hours or more, throws and is
                                            // handled by the catch.
                                            DateTime temp = System.Convert.ToDateTime(l_check);
                                            double resSeconds1 = temp.TimeOfDay.TotalSeconds;
                                            double resMinutes1 = temp.TimeOfDay.TotalMinutes;
                                            double resHours1 = temp.TimeOfDay.TotalHours;

                                            sumres += resSeconds1;

                                        }
                                    }
                                    else
                                    {
                                        // When the measurement comes back empty, the row shows
                                        // "0:00:00" and adds nothing to the total.
                                        lc.Duration = "0:00:00";
                                    }
                                }
                                catch
                                {

                                    // If one item fails, the loop moves on to the next item.
                                    // insertIndex was already incremented, so the numbering of
                                    // later rows stays continuous.
                                    continue;
                                }
                            }
                            else
                            {
                                try
                                {

                                    // When the item already has a duration, its text is trimmed
                                    // and parsed the same way. A parse failure is ignored, so that
                                    // item adds nothing to the total.
                                    int index1 = lc.Duration.LastIndexOf('.');
                                    if (index1 > 0)
                                    {
                                        l_check = lc.Duration.Substring(0, index1);
                                    }
                                    else
                                    {
                                        l_check = lc.Duration;
                                    }


                                    if (l_check != "")
                                    {
                                        DateTime temp = System.Convert.ToDateTime(l_check);
                                        double resSeconds1 = temp.TimeOfDay.TotalSeconds;
                                        double resMinutes1 = temp.TimeOfDay.TotalMinutes;
                                        double resHours1 = temp.TimeOfDay.TotalHours;

                                        sumres += resSeconds1;

                                    }
                                }
                                catch
                                {

                                }
                            }
                        }

                    }

                    // For example, items of 205.4 s and 3600 s give 3805.4, which is truncated to
                    // 3805 and passed to duration_info as an int. A total beyond the int range
                    // would make Convert.ToInt32 throw into the outer catch.
                    sumres = Math.Truncate(sumres);//소수점 이하는 버림
                    int m_absSec = Convert.ToInt32(Math.Abs(sumres));
                    String t_result = system_io.duration_info(m_absSec);


                    // allCheck_count receives the new row count and the formatted total for the
                    // list header.
                    allCheck_count(Pl_allSelect_item, playlist_listView1.Items.Count, locItems, t_result);


                    List<ToolTip_List_item> ToolTip = new List<ToolTip_List_item>();

                    // Tooltips are rebuilt for the current language (public_language_lan) and
                    // applied after the rows change.
                    ToolTip = language_io.ToolTip_list_item_menu(public_language_lan);

                    DMR_ToolTip(ToolTip);
                }
                catch
                {

                }

            }));

        }

        private void Playlist_ALL_check_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void Playlist_ALL_check_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        /// <summary>
        /// Only a resume from sleep or hibernation is handled, and other power modes are ignored.
        /// On resume the seek bar is set to the current point, the player is paused, and
        /// PAUSED_PLAYBACK is reported to the service so the controller sees the pause, while the
        /// play button is shown again.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {

            try
            {
                if (e.Mode == Microsoft.Win32.PowerModes.Resume)
                {

                    // While a photo is shown (image_type 1), its position is the photo timer's
                    // tick count and not the player's position.
                    if (image_type == 1)
                    {
                        slider_seek_video.Value = timer_image_check;
                    }
                    else
                    {
                        // The cast to int drops fractional seconds, so a position of 12.9 puts the
                        // slider at 12.
                        int currentTime = (int)m_Player.Position;
                        slider_seek_video.Value = currentTime;

                    }

                    m_Player.DoPause();
                    m_DMRServiceCtrl.SetChangedStateTransport(TRANSPORT_STATE.PAUSED_PLAYBACK);//pause
                    image_pause_btn.Visibility = Visibility.Hidden;
                    image_play_btn.Visibility = Visibility.Visible;

                    // Hides the loading overlay in case the resume happened while an item was
                    // still opening.
                    host_mousermove_load.Visibility = Visibility.Hidden;

                    LOG.write("PowerModeChanged Resume", "PowerModeChanged Resume true");
                }

            }
            catch (Exception ex)
            {
                LOG.write("PowerModeChanged ex", ex.ToString());

            }

        }

        /// <summary>
        /// Sets up the window once it has loaded. It puts the user name in the title, clears the
        /// log, hooks WndProc into the window's message loop and starts the cursor timer. It then
        /// hides the window and checks the autoserviceDMC registry flag to see whether a play
        /// request is already waiting.
        /// </summary>
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            Title = "SmartShareDMR_" + SmartShareDMR.Utils.systemIO.UserName;

           
            LOG.delete();
            LOG.write("this.Title", Title);
   

            LOG.write("dual_screen_width", dual_screen_width.ToString());
            LOG.write("dual_screen_host_top_widht", dual_screen_host_top_widht.ToString());
         
            // The HWND exists only once the window has a handle, so the hook is added here.
            // Without it, the custom messages that carry command codes 701 to 703, 42 and 34 never
            // reach WndProc.
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
            HwndSource hwndSource = HwndSource.FromHwnd(windowInteropHelper.Handle);
            hwndSource.AddHook(WndProc);


            Mouse_hide_Timer.Start();

            try
            {
                this.Hide();
                // Sleep runs on the UI thread, so the message loop is blocked for one second
                // before the flag is read.
                Thread.Sleep(1000);
                int playContentflag = regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "autoserviceDMC", 0);
                if (playContentflag == 1)
                {
                    try
                    {
                        
                        // RunWorkerAsync throws InvalidOperationException when the worker is
                        // already busy. In that case the catch logs it, and the flag is not reset
                        // because fctSetReg comes after this call.
                        DMRREQ_PLAYCONTENT_BW.RunWorkerAsync();
                        // The flag is set back to 0 after the worker starts, so a waiting request
                        // is played only once.
                        regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "autoserviceDMC", 0);
                    }
                    catch (Exception ex)
                    {
                        LOG.write("autoserviceDMC DMRREQ_PLAYCONTENT Exception", ex.ToString());
                    }
                }
                else
                {
                    this.Hide();
                }

            
            }
            catch
            {

            }
        }
        /// <summary>
        /// Lets the user drag the window with the left button unless the WindowState registry value
        /// is 1, which the SizeChanged handler treats as maximized. DragMove throws if the left
        /// button is no longer down, and that exception is caught and logged.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            try
            {

                int windoe_state = regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "WindowState", 0);
                if (windoe_state != 1)
                {
                    base.OnMouseLeftButtonDown(e);
                    DragMove();
                }

            }
            catch (Exception ex)
            {
                LOG.write("Window_MouseLeftButtonDown ex", ex.ToString());

            }
        }
        private void Main_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Reads the stored window state on each size change. A value of 1 swaps the maximize
        /// button for the restore button; any other value allows resizing again.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThisDelegate(delegate()
            {



                int windoe_state = regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "WindowState", 0);
                if (windoe_state == 1)//1 = maximized
                {
                    max_btn.Visibility = System.Windows.Visibility.Hidden;
                    normal_btn.Visibility = System.Windows.Visibility.Visible;

                }
                else
                {
                    this.ResizeMode = System.Windows.ResizeMode.CanResize;
                }
            }));
        }

        /// <summary>
        /// Hides the cursor in full screen when it stops moving. Each tick adds the cursor's X
        /// coordinate to mouse_time_list and counts up mouse_time. Only X is compared, so purely
        /// vertical movement does not count as moving.
        /// </summary>
        private void Mouse_hide_Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (fullScreen_check)
                {
                    MyPoint p;

                    MouseEvent.GetCursorPos(out p);

                    mouse_time_list.Add(p.x.ToString());

                    mouse_time = mouse_time + 1;

                    // For example, if all five samples read X = 640, the fifth tick finds the
                    // first sample equal, hides the cursor and starts counting again from 0. If
                    // the fifth sample differs, nothing resets here, and the next tick goes to the
                    // else branch.
                    if (mouse_time == 5)
                    {
                        if (mouse_time_list[0].ToString() == p.x.ToString())//움직임이 없을때
                        {
                            mouse_time_list.Clear();

                            System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.None); 
                            mouse_time = 0;
                        }
                    }
                    else //마우스가 움직이는 중일때
                    {
                        // On any other tick, a cursor that has moved away from the first sample
                        // brings the arrow back, focuses the window and restarts the sampling.
                        if (mouse_time_list[0].ToString() != p.x.ToString())
                        {
                            mouse_time_list.Clear();
                            this.Focus();
                            
                            System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
                            mouse_time = 0;
                        }
                    }








                }
                else
                {

                    // Outside full screen the samples are dropped, so a later entry into full
                    // screen starts a new comparison.
                    mouse_time_list.Clear();



                }

            }
            catch (Exception ex)
            {
                LOG.write("Mouse_hide_Timer_Tick EX", ex.ToString());
            }
        }

        /// <summary>
        /// Moves the seek bar and the position labels forward on each tick and mirrors them to the
        /// full-screen bottom control (Control_bottom). Photos and timed media are handled in
        /// separate branches.
        /// </summary>
        private void dispatchTimer_Tick(object sender, EventArgs e)
        {
            try
            {

                // Returns while the user drags the seek bar, so the timer does not pull the thumb
                // away from the user's drag.
                if (slider_seek_video.IsDragging) //스크럽바 움직이는 동안은 리턴
                {
                    return;
                }

                // Counted on every tick, including video ticks; the count is used only by the
                // photo branch and reset when a photo finishes.
                timer_image_check++;

                // A photo is shown as a fixed four-step countdown: the slider maximum is 4, and
                // the tick count is both the slider value and the position label.
                if (image_type == 1) // 이미지 체크용 타이머
                {
                    PlayerStateChange_check = false;
                    host_mousermove_load.Visibility = Visibility.Hidden;

                    image_pause_btn.Visibility = System.Windows.Visibility.Visible;
                    image_play_btn.Visibility = System.Windows.Visibility.Hidden;

                    slider_seek_video.Value = timer_image_check;

                    label_position.Content = system_io.duration_info(timer_image_check);

                    slider_seek_video.Maximum = 4;
                    label_duration.Content = "0:00:04";

                    wpf_slider_value = timer_image_check;
                    Control_bottom.postion = wpf_slider_value;
                    Control_bottom.duration = 4;

                    // On the fifth tick the photo is done: the timer stops and the controller gets
                    // state 1 (stop). In the window's own list (play_To_stop_check 0) AllStop then
                    // plays the next item; a controller's photo ends there. bworker_play loads the
                    // error page.
                    if (timer_image_check == 5)
                    {
                        dispatchTimer.Stop();
                        slider_seek_video.Value = 0;

                        label_position.Content = "0:00:00";

                        image_pause_btn.Visibility = System.Windows.Visibility.Hidden;
                        image_play_btn.Visibility = System.Windows.Visibility.Visible;

                        timer_image_check = 0;

                        m_Player.DoStop();

                        m_DMRServiceCtrl.SetChangedStateTransport(TRANSPORT_STATE.STOPPED);//stop
                        play_to_check_start = false;
                        if (play_To_stop_check == 0)
                        {
                            AllStop();
                        }
                        bworker_play.RunWorkerAsync();


                    }
                }
                else 
                {

                    // For video and audio, the slider follows the player's whole-second position.
                    try
                    {
                        PlayerStateChange_check = false;
                        host_mousermove_load.Visibility = Visibility.Hidden;


                        int currentTime = (int)m_Player.Position;
                        slider_seek_video.Value = currentTime;
                        label_position.Content = system_io.duration_info(currentTime);

                        // The slider maximum is updated only when the player reports a positive
                        // duration, so a zero duration while an item is still opening keeps the
                        // old maximum.
                        if ((int)m_Player.Duration > 0)
                        {
                            slider_seek_video.Maximum = (int)m_Player.Duration;
                        }

                        if (image_type == 1)
                        {

                            wpf_slider_value = currentTime;
                            Control_bottom.postion = wpf_slider_value;
                        }
                        else
                        {

                            // When the duration is unknown (0 or less), the full-screen control is
                            // also told its duration is 0. Otherwise only its position is updated.
                            if ((int)m_Player.Duration <= 0)
                            {
                                wpf_slider_value = currentTime;
                                Control_bottom.postion = wpf_slider_value;
                                Control_bottom.duration = 0;
                            }
                            else
                            {
                                wpf_slider_value = currentTime;
                                Control_bottom.postion = wpf_slider_value;
                             
                            }
                        } 
                    }
                    catch (Exception ex)
                    {
                        LOG.write("dispatchTimer_Tick EX", ex.ToString());
                    }

                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Handles state codes raised by the full-screen bottom control. Codes 1 to 5 call the
        /// window's play, pause, stop, previous and next click handlers with null arguments, so
        /// those handlers must not rely on sender or event args. Codes 6 to 8 read the new mute,
        /// volume or seek value from the registry, so the control must write that value before
        /// raising the event.
        /// </summary>
        private void event_down(FullscreenUser.UserControl_view_bottom.EventStatebtn e)
        {
            // Code 0 copies the window's volume into the control. It sits outside the else-if
            // chain, which then matches nothing for 0.
            if (e.newState == 0)
            {
                Control_bottom.slider_volume_value = wpf_slider_volume;
            }

            if (e.newState == 1)
            {
                image_play_btn_Click_1(null, null);
            }
            else if (e.newState == 2)
            {
                image_pause_btn_Click_1(null, null);
            }
            else if (e.newState == 3)
            {
                image_stop_btn_Click_1(null, null);
            }
            else if (e.newState == 4)
            {
                image_prev_btn_Click_1(null, null);
            }
            else if (e.newState == 5)
            {
                image_next_btn_Click_1(null, null);
            }
            else if (e.newState == 6)
            {
                // A stored value of 0 unmutes the player. Any other value mutes it, and the
                // button's check state and tooltip are set to match.
                int set_mute = regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "dmr_mute", 10);

                if (set_mute == 0)
                {
                    m_Player.Mute = false;
                    image_mute_btn.IsChecked = false;
                    image_mute_btn.ToolTip = locmuteon;
                }
                else
                {
                    m_Player.Mute = true;
                    image_mute_btn.IsChecked = true;
                    image_mute_btn.ToolTip = locmuteoff;
                }


            }
            else if (e.newState == 7)
            {
                int set_volume = regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "dmr_volume", 10);
                // Setting the slider value passes the volume on through the slider's own change
                // handling, not straight to the player.
                this.slider_volume.Value = set_volume;
            }
            else if (e.newState == 8)
            {
                int set_seek = regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "dmr_video_value", 10);
                m_Player.DoSeek((uint)set_seek);
            }
        }
        /// <summary>
        /// Handles state codes from the full-screen top bar: 1 closes, 2 restores, 3 minimizes and
        /// 4 copies the stored Topmost flag into the pin button. Code 0 does nothing. Before
        /// restoring or minimizing, the hover host for the top bar is hidden.
        /// </summary>
        private void event_top(FullscreenUser.UserControl_view_top.EventStatebtn e)
        {
            if (e.newState == 0)
            {
                //pin
            }
            else if (e.newState == 1)
            {
                //close
                close_btn_Click_1(null, null);

            }
            else if (e.newState == 2)
            {
                //normal
                host_mousermove_top.Visibility = Visibility.Hidden;
                // Reuses the restore button's click handler, so full-screen and windowed restores
                // follow the same path.
                normal_btn_Click_1(null, null);
            }
            else if (e.newState == 3)
            {
                //mini
                host_mousermove_top.Visibility = Visibility.Hidden; 
                mini_btn_Click_1(null, null);
            }
            else if (e.newState == 4)
            {
                //top
                int set_top = regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "Topmost", 0);

                // Only a stored value of 1 checks the pin button. Any other value, including the
                // default 0, unchecks it.
                if (set_top == 1)
                {
                    pin_btn.IsChecked = true;
                }
                else
                {
                    pin_btn.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// Handles a playback error from the player on the UI thread. It finds the playing row,
        /// stops the photo timer and the player, marks the row's title with "! ", shows the error
        /// and starts bworker_play. The value 3 is written to both the registry and the bottom
        /// control so they show the same control-button state.
        /// </summary>
        private void MediaError(object sender, EventErrorItem e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThisDelegate(delegate()
                {
                    host_mousermove_load.Visibility = Visibility.Hidden;

                    try
                    {


                        regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "set_control_btn", 3);
                        Control_bottom.control_btn = 3;
                        // The playing row is the one with FontColor "2", as set when WndProc
                        // starts the first item. If more than one row matches, the last one wins;
                        // if none matches, Currentlib keeps its earlier value.
                        foreach (LibraryContainer lc in playlist_listView1.Items)
                        {
                            if (lc.FontColor == "2")
                            {
                                Currentlib = lc;
                                if (lc.type == LibraryObjectType.VideoItem)
                                {
                                    Media_TYPE_value = Const_VideoValue;
                                }
                                else if (lc.type == LibraryObjectType.ImageItem)
                                {
                                    Media_TYPE_value = Const_ImageValue;
                                }
                                else if (lc.type == LibraryObjectType.AudioItem)
                                {
                                    Media_TYPE_value = Const_AudioValue;
                                }
                            }

                        }

                        // If Currentlib is not in queueList, IndexOf returns -1, and indexing with
                        // it throws ArgumentOutOfRangeException, which is caught and logged below.
                        next_index = queueList.IndexOf(Currentlib);

                        dispatchTimer.Stop();
                        timer_image_check = 0;
                        slider_seek_video.Value = 0;
                        label_duration.Content = "0:00:00";

                        m_Player.DoStop();

                        string tempstr = queueList[next_index].Title;
                        // Error_index 1 means the title already has its two-character "! " prefix,
                        // so the prefix is removed before being added again. For example, "! Song"
                        // becomes "Song" and then "! Song" again, not "! ! Song".
                        if (queueList[next_index].Error_index == 1)
                        {

                            tempstr = tempstr.Substring(2, tempstr.Length - 2);


                        }

                        string result = "! " + tempstr;
                        queueList[next_index].Title = result;
                        // FontColor "3" marks the failed row, in place of the playing color "2".
                        queueList[next_index].FontColor = "3"; //글꼴 에러처리
                        queueList[next_index].Error_index = 1;

                        image_pause_btn.Visibility = System.Windows.Visibility.Hidden;
                        image_play_btn.Visibility = System.Windows.Visibility.Visible;

                        // A missing description is passed on as an empty string, so
                        // smartshare_error always gets a non-null string.
                        if (e.errorDescription == null)
                        {
                            smartshare_error("");
                            LOG.write("Smart Share Error", "null");
                        }
                        else
                        {
                            smartshare_error(e.errorDescription);
                            LOG.write("Smart Share Error", e.errorDescription);
                        }

                        // Clears the play flag before bworker_play starts.
                        play_to_check_start = false;


                        bworker_play.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        LOG.write("MediaError ex", ex.ToString());
                    }
                }));
        }
        /// <summary>
        /// Window message hook added in Window_Loaded_1. It clears double_temp_content on every
        /// message. For the custom window message, it reads a command code from wParam and acts on
        /// the codes listed in the switch. Recognized codes return 1 and set handled (except an
        /// empty add request); every other message returns 0 and is left to normal processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hWnd, int nMsg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            double_temp_content = false;

            if (nMsg == WM_MY_WINDOW_ANOTHER_WINDOW_EVENT)
            {
                // Any command on this message turns the five transport buttons back on before the
                // code is acted on.
                image_play_btn.IsEnabled = true;
                image_pause_btn.IsEnabled = true;
                image_stop_btn.IsEnabled = true;
                image_next_btn.IsEnabled = true;
                image_prev_btn.IsEnabled = true;
                string l_check = "0";

                sumres = 0;

                // IntPtr.ToString gives the decimal value of wParam, so a wParam of 702 parses to
                // the code 702.
                int RemoconKey = int.Parse(wParam.ToString());
                switch (RemoconKey)
                {
                    case 701: // PlayContent(from local controller.. )
                        try
                        {
                            host_mousermove_load.Visibility = Visibility.Hidden;
                            // PlayerStateChange_check is cleared on every dispatchTimer tick.
                            // While it is true, play requests are dropped without being queued.
                            if (PlayerStateChange_check == false)
                            {
                                // A second 701 while the worker is still busy makes RunWorkerAsync
                                // throw, and the catch logs it.
                                DMRREQ_PLAYCONTENT_BW.RunWorkerAsync();

                            }


                        }
                        catch (Exception e)
                        {
                            LOG.write("DMRREQ_PLAYCONTENT Exception", e.ToString());
                        }
                        handled = true;
                        return new IntPtr(1);
                    case 702:// add content list from local controller..

                        try
                        {



                            if (PlayerStateChange_check == false)
                            {
                                // The count is taken before any rows are added, so it later shows
                                // whether the queue was empty and the first new item should start
                                // on its own.
                                int beforeaddCount = playlist_listView1.Items.Count;
                                playstatechange_playing_flag = 0;
                                LOG.write("DMRREQ_ADDCONTENTLIST", RemoconKey.ToString());

                                List<DMRList> DMC_request_list = new List<DMRList>();

                                DMC_request_list = dmrplaylist_XML.DMRPlayList_To_Add();

                                if (DMC_request_list.Count == 0)
                                {
                                    LOG.write("DMC_request_list.Count", "DMC_request_list.count ==0");
                                    // An empty add request returns 1 before handled is set, so the
                                    // message is still treated as unhandled.
                                    return new IntPtr(1);
                                }
                                // This builds rows and totals the same way as
                                // TEMP_PLAY_DOUBLECK_DoWork, but from DMRPlayList_To_Add and
                                // directly on the UI thread where the hook runs.
                                for (int i = 0; i < DMC_request_list.Count; i++)
                                {
                                    LibraryContainer libraryContainer = new LibraryContainer();

                                    libraryContainer.Title = DMC_request_list[i].title;

                                    libraryContainer.Size = DMC_request_list[i].size;

                                    if (DMC_request_list[i].src.Contains("http://"))
                                    {
                                        libraryContainer.ContentURL = DMC_request_list[i].src + "?WMHME=1";
                                    }
                                    else
                                    {
                                        libraryContainer.ContentURL = DMC_request_list[i].src;
                                    }

                                    libraryContainer.subTitlePath = DMC_request_list[i].sub_smi;

                                    libraryContainer.duration = DMC_request_list[i].duration;

                                    libraryContainer.resolution = DMC_request_list[i].resolution;

                                    libraryContainer.date = DMC_request_list[i].data;

                                    libraryContainer.artist = DMC_request_list[i].artist;

                                    libraryContainer.author = DMC_request_list[i].author;


                                    if (DMC_request_list[i].type == "Video")
                                    {

                                        libraryContainer.type = LibraryObjectType.VideoItem;
                                    }
                                    else if (DMC_request_list[i].type == "Photo")
                                    {

                                        libraryContainer.type = LibraryObjectType.ImageItem;
                                    }
                                    else if (DMC_request_list[i].type == "Music")
                                    {

                                        libraryContainer.type = LibraryObjectType.AudioItem;
                                    }

                                    queueList.Add(libraryContainer);
                                }


                                playlist_listView1.ItemsSource = queueList;
                                int insertIndex = 0;

                                foreach (LibraryContainer lc in playlist_listView1.Items)
                                {
                                    lc.insertIndex = insertIndex;
                                    insertIndex++;

                                    if (lc.Type.ToString().Contains("Image"))
                                    {
                                        lc.Duration = "";
                                    }
                                    else
                                    {
                                        if (lc.duration == "" || lc.duration == null)
                                        {
                                            try
                                            {

                                                string playerpath = lc.ContentURL;
                                                string duration = fileatt.file_duration(playerpath);
                                                if (duration != "")
                                                {

                                                    int index = duration.LastIndexOf('.');
                                                    if (index > 0)
                                                    {
                                                        l_check = duration.Substring(0, index);
                                                    }
                                                    else
                                                    {
                                                        l_check = duration;
                                                    }

                                                    lc.Duration = duration;
                                                    if (l_check != "")
                                                    {
                                                        DateTime temp = System.Convert.ToDateTime(l_check);
                                                        double resSeconds1 = temp.TimeOfDay.TotalSeconds;
                                                        double resMinutes1 = temp.TimeOfDay.TotalMinutes;
                                                        double resHours1 = temp.TimeOfDay.TotalHours;

                                                        sumres += resSeconds1;

                                                    }



                                                }
                                                else
                                                {
                                                    lc.Duration = "0:00:00";
                                                }
                                            }
                                            catch
                                            {

                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {

                                                int index1 = lc.Duration.LastIndexOf('.');
                                                if (index1 > 0)
                                                {
                                                    l_check = lc.Duration.Substring(0, index1);
                                                }
                                                else
                                                {
                                                    l_check = lc.Duration;
                                                }


                                                if (l_check != "")
                                                {
                                                    DateTime temp = System.Convert.ToDateTime(l_check);
                                                    double resSeconds1 = temp.TimeOfDay.TotalSeconds;
                                                    double resMinutes1 = temp.TimeOfDay.TotalMinutes;
                                                    double resHours1 = temp.TimeOfDay.TotalHours;

                                                    sumres += resSeconds1;

                                                }
                                            }
                                            catch
                                            {

                                            }
                                        }
                                    }

                                }

                                sumres = Math.Truncate(sumres);//소수점 이하 버림
                                int m_absSec = Convert.ToInt32(Math.Abs(sumres));
                                String t_result = system_io.duration_info(m_absSec);


                                allCheck_count(Pl_allSelect_item, playlist_listView1.Items.Count, locItems, t_result);

                                // The bottom control gets the new queue size and the current index
                                // so it can enable previous and next.
                                Control_bottom.set_next_prev_btn(queueList.Count, next_index);

                                List<ToolTip_List_item> ToolTip = new List<ToolTip_List_item>();

                                ToolTip = language_io.ToolTip_list_item_menu(public_language_lan);

                                DMR_ToolTip(ToolTip);

                                // When the queue was empty before this request, the first item
                                // starts playing at once. The photo timer state is reset first so
                                // a previous photo countdown cannot carry over.
                                if (beforeaddCount == 0)
                                {

                                    regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "set_control_btn", 1);
                                    Control_bottom.control_btn = 1;

                                    
                                    dispatchTimer.Stop();
                                    image_type = 0;
                                    timer_image_check = 0;
                                    slider_seek_video.Value = 0;
                                    label_position.Content = "0:00:00";

                                    int mediaType = 0;


                                    if (queueList[0].type == LibraryObjectType.VideoItem)
                                    {

                                        // A video whose subtitle path is non-empty has that path
                                        // stored in public_webdownpathURL, and bworker is started
                                        // for it.
                                        if (queueList[0].SubTitlePath != null)
                                        {
                                            public_webdownpathURL = queueList[0].SubTitlePath;
                                            if (public_webdownpathURL != "")
                                            {
                                                bworker.RunWorkerAsync();
                                            }
                                        }
                                        mediaType = Const_VideoValue;
                                    }
                                    else if (queueList[0].type == LibraryObjectType.ImageItem)
                                    {
                                        mediaType = Const_ImageValue;
                                        // Setting image_type to 1 makes dispatchTimer_Tick run the
                                        // four-step photo countdown for this item.
                                        image_type = 1;
                                    }
                                    else if (queueList[0].type == LibraryObjectType.AudioItem)
                                    {

                                        mediaType = Const_AudioValue;
                                    }


                                    m_Player.DoStop();
                                    queueList[0].IsChecked = false;
                                    // FontColor "2" marks the row as playing, which is how
                                    // MediaError later finds it. Last_playURL and Last_mediaType
                                    // keep the item's URL and media type.
                                    queueList[0].fontColor = "2";
                                    Last_playURL = queueList[0].ContentURL;
                                    Last_mediaType = mediaType;


                                    main_title.Text = queueList[0].Title.ToString();
                                    // The transport state is set to TRANSITIONING before DoPlay is
                                    // called.
                                    m_DMRServiceCtrl.TransportState = TRANSPORT_STATE.TRANSITIONING;
                                    int rt_value;
                                    rt_value = m_Player.DoPlay(queueList[0].ContentURL, mediaType);

                                    if (rt_value == RESULT.NEED_CHECK_STATUS)//argument waring
                                    {
                                        m_Player.DoPlay(queueList[0].ContentURL, mediaType);
                                    }
                                    else//play
                                    {
                                        m_Player.DoPlay(queueList[0].ContentURL, mediaType);
                                    }
                       
                                }

                                // The window is shown and restored to Normal, and dmc_double_click
                                // is set to 1 after each accepted add request.
                                this.Show();
                                regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmc_double_click", 1);
                                if (regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "WindowState", 0) == 1)
                                {
                                    this.WindowState = System.Windows.WindowState.Normal;
                                }
                                else
                                {
                                    this.WindowState = System.Windows.WindowState.Normal;
                                }

                             
                                // A stored value of 1 brings the window out of full screen into a
                                // fixed 850 by 660 window at (500, 200) with all bars visible. The
                                // flag is then reset to 0, so the change happens once per request.
                                int fullScreen_close = regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "fullscreen_close", 0);
                                    if (fullScreen_close == 1)//재생된 컨텐츠를 끄면 전체화면 창 닫기
                                    {

                                       view_top.Visibility = System.Windows.Visibility.Visible;
                                       max_btn.Visibility = System.Windows.Visibility.Visible;
                                       normal_btn.Visibility = System.Windows.Visibility.Hidden;

                                       view_bottom.Visibility = System.Windows.Visibility.Visible;

                                       view_center.Margin = new System.Windows.Thickness(0, 38, 0, 84);
                                       view_bottom.Margin = new System.Windows.Thickness(0, 0, 0, 18);

                                       image_background.Height = 66;
                                       control_view_line.Margin = new System.Windows.Thickness(10, 0, 0, 10);

                                       slider_seek_video.Margin = new System.Windows.Thickness(78, 0, 78, 0);

                                       bottom_label_position.Visibility = System.Windows.Visibility.Hidden;
                                       bottom_label_duration.Visibility = System.Windows.Visibility.Hidden;

                                       label_position.Visibility = System.Windows.Visibility.Visible;
                                       label_duration.Visibility = System.Windows.Visibility.Visible;

                                       image_bottom_left.Visibility = System.Windows.Visibility.Visible;
                                       image_bottom_center.Visibility = System.Windows.Visibility.Visible;
                                       image_bottom_right.Visibility = System.Windows.Visibility.Visible;
                                       playlist_btn_open.Visibility = System.Windows.Visibility.Visible;
                                       playlist_btn_close.Visibility = System.Windows.Visibility.Hidden;

                                       this.Width = 850;
                                       this.Height = 660;

                                       this.Left = 500;
                                       this.Top = 200;
                                       this.WindowState = System.Windows.WindowState.Normal;

                                       fullScreen_check = false;

                                       regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "fullscreen_close", 0);
                                    }

                                    // The cursor position is saved, the cursor is moved to the
                                    // window's top-left corner, a left down and up are sent there,
                                    // and the cursor is put back at the saved point before
                                    // Activate is called.
                                    MyPoint p;
                                    MouseEvent.GetCursorPos(out p);

                                    System.Windows.Forms.Cursor.Position = new System.Drawing.Point((int)this.Left, (int)this.Top);

                                    mouse_event(MOUSEEVENTF_LEFTDOWN, 0, 0, 0, IntPtr.Zero);
                                    mouse_event(MOUSEEVENTF_LEFTUP, 0, 0, 0, IntPtr.Zero);


        
                                    System.Windows.Forms.Cursor.Position = new System.Drawing.Point(p.x, p.y);

                                    this.Activate();
                                    ShowActivated = true;
                                }

                            }
                            catch (Exception e)
                            {
                                LOG.write("DMRREQ_ADDCONTENTLIST ex", e.ToString());
                            }

                        handled = true;
                        return new IntPtr(1);
                    case 703:// PlayContentList 
                        try
                        {
                                // multy_play_check is set even when the request is dropped because
                                // PlayerStateChange_check is true.
                                multy_play_check = true;
                                LOG.write("DMRREQ_PLAYCONTENTLIST", RemoconKey.ToString());
                                if (PlayerStateChange_check == false) 
                                {
                                    DMRREQ_PLAYCONTENTLIST_BW.RunWorkerAsync();
                                }
                        }
                        catch (Exception e)
                        {
                            LOG.write("DMRREQ_PLAYCONTENTLIST ex", e.ToString());
                        }
                        handled = true;

                        return new IntPtr(1);
                    case 42:// agent closed, kill player
                        // The player is finished before Environment.Exit ends the process with
                        // code 0.
                        LOG.write("DMRREQ_END_SERVICE", RemoconKey.ToString());
                        m_Player.Finish();
                        System.Environment.Exit(0);
                        this.Close();

                        handled = true;

                        return new IntPtr(1);
                    case 34:// Friendly name has been changed..
                        LOG.write("DMRREQ_FRIENDNAME", RemoconKey.ToString());
                        // The new device name is read from the config and applied, and then the
                        // player is finished and the window closed.
                        m_devicename = config_read.info_xml("DeviceName");
                        config_read.option_pc_setup(m_devicename);
                        m_Player.Finish();
                        this.Close();

                        handled = true;

                        return new IntPtr(1);
                }

                if (nMsg == WM_DMR_AND_DMS_EVENT)
                {
                    LOG.write("WM_DMR_AND_DMS_EVENT", RemoconKey.ToString());
                }
                if (nMsg == WM_MY_DLNA_EVENT) //DLNA 
                {
                    LOG.write("WM_MY_DLNA_EVENT", RemoconKey.ToString());
                }
            }
          
            return (IntPtr)0;
        }
        /// <summary>
        /// Key codes are compared with WinForms Keys values. Tab leaves full screen only while
        /// fullScreen_check is true, and F4 closes the window in any state.
        /// </summary>
        private void PlaySystemKeyUp(int key)
        {

            if (key == (int)System.Windows.Forms.Keys.Tab && fullScreen_check == true)//Key.Tab
            {
                this.WindowState = System.Windows.WindowState.Normal;

                view_top.Visibility = System.Windows.Visibility.Visible;
                max_btn.Visibility = System.Windows.Visibility.Visible;
                normal_btn.Visibility = System.Windows.Visibility.Hidden;

                view_bottom.Visibility = System.Windows.Visibility.Visible;

                // With the playlist panel open, the bottom bar and the center view keep a
                // 348-pixel gap on the right; otherwise they use the full width.
                if (playlist_click == true)
                {
                    view_bottom.Margin = new System.Windows.Thickness(0, 0, 348, 18);
                    view_center.Margin = new System.Windows.Thickness(0, 38, 348, 84);
                }
                else
                {
                    view_center.Margin = new System.Windows.Thickness(0, 38, 0, 84);
                    view_bottom.Margin = new System.Windows.Thickness(0, 0, 0, 18);
                }

                image_background.Height = 66;
                control_view_line.Margin = new System.Windows.Thickness(10, 0, 0, 10);

                slider_seek_video.Margin = new System.Windows.Thickness(78, 0, 78, 0);

                bottom_label_position.Visibility = System.Windows.Visibility.Hidden;
                bottom_label_duration.Visibility = System.Windows.Visibility.Hidden;

                label_position.Visibility = System.Windows.Visibility.Visible;
                label_duration.Visibility = System.Windows.Visibility.Visible;

                image_bottom_left.Visibility = System.Windows.Visibility.Visible;
                image_bottom_center.Visibility = System.Windows.Visibility.Visible;
                image_bottom_right.Visibility = System.Windows.Visibility.Visible;
                // Clearing the flag stops the cursor timer from hiding the cursor, and the hover
                // hosts for full screen are hidden.
                fullScreen_check = false;

                host_mousermove_top.Visibility = Visibility.Hidden;
                host_mousermove_down.Visibility = Visibility.Hidden;
            }
            if (key == (int)System.Windows.Forms.Keys.F4) 
            {
                close_btn_Click_1(null, null);
            }

        }

        /// <summary>
        /// The worker only hands DMRREQ_PLAYCONTENT to the UI thread and waits for it. The worker
        /// stays busy until that call returns, and a 701 that arrives in the meantime is refused
        /// with an exception that WndProc logs.
        /// </summary>
        private void bw_DMRREQ_PLAYCONTENT(object sender, DoWorkEventArgs e)
        {

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThisDelegate(DMRREQ_PLAYCONTENT));
        }

        /// <summary>
        /// CancelAsync throws InvalidOperationException unless WorkerSupportsCancellation is true,
        /// so the property is set first.
        /// </summary>
        private void DMRREQ_PLAYCONTENT_BW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            DMRREQ_PLAYCONTENT_BW.WorkerSupportsCancellation = true;

            DMRREQ_PLAYCONTENT_BW.CancelAsync();
        }
    }
}
