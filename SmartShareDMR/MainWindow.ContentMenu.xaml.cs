/*
 * Handles the main window's content context menu by branching on the clicked item's Tag string.
 * The fullscreen item toggles the window's chrome. On the way into fullscreen it stores the
 * normal-size bounds in config.ini and sets the registry WindowState flag, and on the way out it
 * reads both back. The playback, mute and volume items drive m_Player, report transport and mute
 * changes to m_DMRServiceCtrl, and keep the on-screen buttons and the set_control_btn registry
 * value in step. The media info item fills a video, audio or photo dialog from the current
 * queueList entry, falls back to m_Player.GetMediaInfo for blank fields, and shows the dialog
 * modally over the active main window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Windows.Interop;
using Microsoft.WindowsAPICodePack.Shell;
using SmartShareDMR.Properties;
using SmartShareDMR.Utils; 
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Management;
using libDragType;



namespace SmartShareDMR {
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window {

        /// <summary>
        /// The single entry point for every content menu item. It assumes the event's
        /// OriginalSource is a MenuItem with a non-null Tag, because every branch dereferences
        /// both. A Tag that matches none of the strings below leaves the window unchanged.
        /// </summary>
        private void Content_MenuItem_Click(object sender, RoutedEventArgs e) {
          
                System.Windows.Controls.MenuItem menuSelected = e.OriginalSource as System.Windows.Controls.MenuItem;

            // The item's own IsChecked state chooses the direction. An unchecked item enters
            // fullscreen and checks itself, and a checked item restores the normal layout and
            // unchecks itself.
            if (menuSelected.Tag.ToString() == "fullscreen") {

                //전체화면 일때. 
                int fullScreenRegitWindowState = regedit_io.fctGetReg(ConstFile.REG_Setting, "WindowState", 0);
                // Bounds are saved only when the registry WindowState read just above (default 0)
                // still says normal. This keeps a second entry into fullscreen from overwriting
                // the stored normal size with fullscreen bounds.
                if (menuSelected.IsChecked == false) {

                    // Checks the menu item first so the next click on it takes the restore branch.
                    menuSelected.IsChecked = true;
                    //시작이 전체 화면이 아닐때.    
                    if (fullScreenRegitWindowState == 0) {

                        //처음 시작이 일반화면 일때.

                        
                        //Postion Old 을 ini 파일안에 넣는다.
                        // 일반화면 상태를 저장해줍니다.
                        writeprivate.G_IniWriteValue("DMR_Postion_old", "oldPosWidth", this.Width.ToString(), (system_io.DmrplaylistApplicationDirectory + "\\config.ini"));
                        // All four bounds are written with double.ToString() under the
                        // DMR_Postion_old section. The restore branch parses them back with
                        // double.Parse, and both calls use the current culture.
                        writeprivate.G_IniWriteValue("DMR_Postion_old", "oldPosHeight", this.Height.ToString(), (system_io.DmrplaylistApplicationDirectory + "\\config.ini"));
                        writeprivate.G_IniWriteValue("DMR_Postion_old", "oldPosTop", this.Top.ToString(), (system_io.DmrplaylistApplicationDirectory + "\\config.ini"));
                        writeprivate.G_IniWriteValue("DMR_Postion_old", "oldPosLeft", this.Left.ToString(), (system_io.DmrplaylistApplicationDirectory + "\\config.ini"));

                    }
                    //레지스트리 windowState 값을 1로 셋팅.
                    regedit_io.fctSetReg(ConstFile.REG_Setting, "WindowState", 1);
                   
                    // Hides the top bar, the bottom bar and the three bottom images so only the
                    // center view is left to fill the screen.
                    view_top.Visibility = System.Windows.Visibility.Hidden;
                    view_bottom.Visibility = System.Windows.Visibility.Hidden;

                    image_bottom_left.Visibility = System.Windows.Visibility.Hidden;
                    image_bottom_center.Visibility = System.Windows.Visibility.Hidden;
                    image_bottom_right.Visibility = System.Windows.Visibility.Hidden;
                    
                    // view_bottom is hidden a second time here. This has no effect beyond the
                    // earlier assignment.
                    view_bottom.Visibility = System.Windows.Visibility.Hidden;

                    // Swaps the maximize button for the normal button so the visible caption
                    // button matches the new mode.
                    max_btn.Visibility = System.Windows.Visibility.Hidden;
                    normal_btn.Visibility = System.Windows.Visibility.Visible;
                    // A margin of -10 on every side pushes the center view 10 units past each edge
                    // of its container, so no border strip stays visible.
                    view_center.Margin = new Thickness(-10, -10, -10, -10);
                    // The window is maximized only after the chrome is hidden and the margins are
                    // set.
                    this.WindowState = System.Windows.WindowState.Maximized;

                    // Records fullscreen mode in a field shared with the rest of the class. The
                    // restore branch clears it.
                    fullScreen_check = true;

                }
                else {

                    // These four strings receive the normal-mode bounds that were stored in
                    // config.ini on entry to fullscreen.
                    string FwidthStr;
                    string FheightStr;
                    string FTopStr;
                    string FLeftStr;

                    
                    // The INI values are read before any layout changes. They are applied only
                    // after the window has returned to the Normal state further down.
                    FwidthStr = writeprivate.G_IniReadValue("DMR_Postion_old", "oldPosWidth", (system_io.DmrplaylistApplicationDirectory + "\\config.ini"));
                    FheightStr = writeprivate.G_IniReadValue("DMR_Postion_old", "oldPosHeight", (system_io.DmrplaylistApplicationDirectory + "\\config.ini"));
                    FTopStr = writeprivate.G_IniReadValue("DMR_Postion_old", "oldPosTop", (system_io.DmrplaylistApplicationDirectory + "\\config.ini"));
                    FLeftStr = writeprivate.G_IniReadValue("DMR_Postion_old", "oldPosLeft", (system_io.DmrplaylistApplicationDirectory + "\\config.ini"));
                    // Resetting WindowState to 0 lets the next entry into fullscreen save fresh
                    // bounds again.
                    regedit_io.fctSetReg(ConstFile.REG_Setting, "WindowState", 0);

                    // Unchecks the menu item so the following click re-enters fullscreen.
                    menuSelected.IsChecked = false;
                    view_top.Visibility = System.Windows.Visibility.Visible;

                    max_btn.Visibility = System.Windows.Visibility.Visible;
                    normal_btn.Visibility = System.Windows.Visibility.Hidden;
                    view_bottom.Visibility = System.Windows.Visibility.Visible;
                    // When playlist_click is true, a right margin of 348 leaves a strip for the
                    // playlist on the right of both the bottom bar and the center view. Otherwise
                    // both stretch to the right edge. In both cases the center keeps 38 at the top
                    // and 84 at the bottom.
                    if (playlist_click == true) {
                        view_bottom.Margin = new Thickness(0, 0, 348, 18);
                        view_center.Margin = new Thickness(0, 38, 348, 84);
                    }
                    else {
                        view_center.Margin = new Thickness(0, 38, 0, 84);
                        view_bottom.Margin = new Thickness(0, 0, 0, 18);
                    }
                    // Rebuilds the normal bottom bar. The background is 66 high and the seek
                    // slider is inset 78 on each side. The in-bar bottom_label_* timers are hidden
                    // in favour of label_position and label_duration.
                    image_background.Height = 66;
                    control_view_line.Margin = new Thickness(10, 0, 0, 10);
                    slider_seek_video.Margin = new Thickness(78, 0, 78, 0);
                    bottom_label_position.Visibility = System.Windows.Visibility.Hidden;
                    bottom_label_duration.Visibility = System.Windows.Visibility.Hidden;
                    label_position.Visibility = System.Windows.Visibility.Visible;
                    label_duration.Visibility = System.Windows.Visibility.Visible;
                    image_bottom_left.Visibility = System.Windows.Visibility.Visible;
                    image_bottom_center.Visibility = System.Windows.Visibility.Visible;
                    image_bottom_right.Visibility = System.Windows.Visibility.Visible;
                    // The window returns to Normal before the saved bounds are applied, so the
                    // Width, Height, Top and Left assignments below act on the restored window.
                    this.WindowState = System.Windows.WindowState.Normal;

                    fullScreen_check = false;
                    
                    //Postion Old 을 ini 파일에 저장된값을 가져와 셋팅시켜준다.
                    this.Width = double.Parse(FwidthStr);
                    // The stored strings go straight into double.Parse. An empty or non-numeric
                    // value throws out of this handler, because nothing here catches it.
                    this.Height = double.Parse(FheightStr);
                    this.Top = double.Parse(FTopStr);
                    this.Left = double.Parse(FLeftStr);
                    
                    // Re-syncs the pin toggle with the Topmost registry flag after the restore. A
                    // value of 1 checks it, and any other value (default 0) unchecks it.
                    int pin_window_state_check = regedit_io.fctGetReg(ConstFile.REG_Setting, "Topmost", 0);
                    if (pin_window_state_check == 1) {
                        pin_btn.IsChecked = true;
                    }
                    else {
                        pin_btn.IsChecked = false;
                    }
                    
                }
                
            }
            else if (menuSelected.Tag.ToString() == "play_pause") {

                // Playback starts or resumes only when the pause image is hidden (nothing is
                // playing) and label_duration is not "0:00:00" (media is loaded). In every other
                // case, including a duration of "0:00:00", the else branch pauses.
                if (image_pause_btn.Visibility == System.Windows.Visibility.Hidden && label_duration.Content.ToString() != "0:00:00") {

                    // A position of "0:00:00" means playback sits at the start, so the player is
                    // stopped and playback starts again instead of resuming.
                    if (label_position.Content.ToString() == "0:00:00") {
                        // Stops the player before the new DoPlay call so that playback begins from
                        // the start.
                        m_Player.DoStop();
                        // With no previously played URL, playback starts from the first queue
                        // entry. This needs queueList to hold at least one item, or queueList[0]
                        // throws.
                        if (Last_playURL == null) {
                            image_type = 0;
                            int Type = 0;
                            // Maps the entry's LibraryObjectType to the player's type constant.
                            // image_type is 1 only for images. Any other type leaves Type at 0.
                            if(queueList[0].type == LibraryObjectType.AudioItem) {
                               Type = Const_AudioValue;
                            }
                            else if (queueList[0].type == LibraryObjectType.ImageItem) {
                                Type = Const_ImageValue;
                                image_type = 1;
                            }
                            else if (queueList[0].type == LibraryObjectType.VideoItem) {
                                Type = Const_VideoValue;
                            }
                            // Marks the first entry as checked and sets its FontColor to "2", the
                            // same values the queue uses for the item being played.
                            queueList[0].IsChecked = true;
                            queueList[0].FontColor = "2";

                            // The value 1 in both set_control_btn and Control_bottom.control_btn
                            // marks the playing state. The pause branch below writes 2 to both.
                            regedit_io.fctSetReg(ConstFile.REG_Setting, "set_control_btn", 1);
                            Control_bottom.control_btn = 1;
                            m_Player.DoPlay(queueList[0].ContentURL, Type);
                        }
                        else {
                            regedit_io.fctSetReg(ConstFile.REG_Setting, "set_control_btn", 1);
                            Control_bottom.control_btn = 1;
                            // Replays the last URL with the media type it was played with, instead
                            // of falling back to the queue head.
                            m_Player.DoPlay(Last_playURL, Last_mediaType);
                        }

                    }
                    else {
                        regedit_io.fctSetReg(ConstFile.REG_Setting, "set_control_btn", 1);
                        Control_bottom.control_btn = 1;
                        // Resuming restarts dispatchTimer, reports PLAYING to the DMR service and
                        // swaps the icons so the pause image shows. The pause branch undoes each
                        // of these steps.
                        m_Player.DoResume();
                        dispatchTimer.Start();
                        this.m_DMRServiceCtrl.SetChangedStateTransport(TRANSPORT_STATE.PLAYING);
                        image_pause_btn.Visibility = System.Windows.Visibility.Visible;
                        image_play_btn.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
                else {
                    // pause btn Click
                    //  DoStop은 DMC 도중 Stop 시 호출, DoPause는 DMC에서 Pause 요청 시 호출
                    regedit_io.fctSetReg(ConstFile.REG_Setting, "set_control_btn", 2);
                    // The value 2 marks the paused state in both the registry and
                    // Control_bottom.control_btn.
                    Control_bottom.control_btn = 2;
                    // The seek slider value is truncated to an int, e.g. 125.8 becomes 125, and
                    // saved as set_pause_duration.
                    int pause_duration = (int)slider_seek_video.Value;
                    regedit_io.fctSetReg(ConstFile.REG_Setting, "set_pause_duration", pause_duration);
                    // The timer is stopped before DoPause so that no tick runs while the player is
                    // pausing.
                    dispatchTimer.Stop();
                    m_Player.DoPause();
                    // Reports PAUSED_PLAYBACK to the DMR service and swaps the icons so the play
                    // image shows.
                    this.m_DMRServiceCtrl.SetChangedStateTransport(TRANSPORT_STATE.PAUSED_PLAYBACK);
                    image_pause_btn.Visibility = System.Windows.Visibility.Hidden;
                    image_play_btn.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else if (menuSelected.Tag.ToString() == "stop") {
                // Reuses the stop button's click handler and passes null for both sender and args.
                // This path depends on that handler not reading either parameter, and the same
                // holds for the prev and next calls below.
                image_stop_btn_Click_1(null, null);

            }
            else if (menuSelected.Tag.ToString() == "prev_btn") {
                // Delegates to the previous-button handler with null sender and args.
                image_prev_btn_Click_1(null, null);
            }
            else if (menuSelected.Tag.ToString() == "next_btn") {
                // Delegates to the next-button handler with null sender and args.
                image_next_btn_Click_1(null, null);
            }

            else if (menuSelected.Tag.ToString() == "mute") {
                // The mute button's IsChecked state, not the menu item's, decides the toggle.
                // Muting sets m_Player.Mute, reports 1 to the DMR service, checks the button and
                // sets popup_menu_mute_check. Unmuting reverses these and reports 0.
                if (image_mute_btn.IsChecked == false) {
                    image_mute_btn.ToolTip = locmuteoff;
                    m_Player.Mute = true;
                    this.m_DMRServiceCtrl.SetChangedStateMute(1);
                    image_mute_btn.IsChecked = true;
                    menuSelected.IsChecked = true;
                    popup_menu_mute_check = true;
                }
                else {
                    // Unmute path: swaps the tooltip back to locmuteon and clears the player mute,
                    // the DMR mute state and the popup flag.
                    image_mute_btn.ToolTip = locmuteon;
                    m_Player.Mute = false;
                    this.m_DMRServiceCtrl.SetChangedStateMute(0);
                    image_mute_btn.IsChecked = false;
                    menuSelected.IsChecked = true;
                    popup_menu_mute_check = false;
                }
            }
            else if (menuSelected.Tag.ToString() == "volume_up") {

                // Steps the volume slider by 1. WPF coerces Value into the slider's
                // Minimum–Maximum range, so repeated clicks stop at the upper bound.
                slider_volume.Value = slider_volume.Value + 1;
            }
            else if (menuSelected.Tag.ToString() == "volume_down") {

                // Steps the volume slider down by 1, and coercion stops it at Minimum.
                slider_volume.Value = slider_volume.Value - 1;
            }
            else if (menuSelected.Tag.ToString() == "medio_info") {

                // Loads the localized strings for public_language_lan. The first entry's unknown
                // text is the fallback for every field that neither the queue nor the player can
                // fill. The empty list created here is replaced at once.
                List<file_unknown> unknown = new List<file_unknown>();
                unknown = language_io.unknown(public_language_lan);
                string unknown_str = unknown[0].unknown;

                // Finds the current item's position in the queue. If Currentlib is not in
                // queueList, IndexOf returns -1, so each queueList[index] access below throws. The
                // surrounding catch swallows that, and no dialog appears.
                int index = queueList.IndexOf(Currentlib);

                // Media_TYPE_value picks one of three dialogs: video, audio or photo. Any other
                // value shows nothing.
                if (Media_TYPE_value == Const_VideoValue) {// 비디오
                    // Any exception while the dialog is filled or shown is swallowed, so a bad
                    // field value cancels the whole dialog silently.
                    try {
                        media_video_info media_nfo = new media_video_info();

                        // Offsets the dialog from the main window's center by 150 left and 200 up.
                        // For example, Left 100 and Width 800 give a dialog Left of 100 + 400 -
                        // 150 = 350.
                        media_nfo.Left = this.Left + this.Width / 2 - 150;
                        media_nfo.Top = this.Top + this.Height / 2 - 200;
                        // Hands the language value to the dialog through its temp_path label.
                        media_nfo.temp_path.Content = public_language_lan;
                        string title_info_str = main_title.Text.ToString();
                        // Long titles wrap and push the detail rows down. The bands are 31–60
                        // characters → 110, 61–90 → 140, 91–120 → 170, and longer → 200. The text
                        // boxes sit 5 lower than their labels. For example, a 75-character title
                        // puts duration at 140, frame size at 170 and the URI at 290.
                        if (title_info_str.Length > 30) {
                            double Margin_title, Margin_total;
                            if (title_info_str.Length >= 30 && title_info_str.Length <= 60) {
                                Margin_title = 110;
                                Margin_total = 115;
                            }
                            else if (title_info_str.Length > 60 && title_info_str.Length <= 90) {
                                Margin_title = 140;
                                Margin_total = 145;
                            }
                            else if (title_info_str.Length > 90 && title_info_str.Length <= 120) {
                                Margin_title = 170;
                                Margin_total = 175;
                            }
                            else {
                                Margin_title = 200;
                                Margin_total = 205;
                            }
                            media_nfo.textBox_title.Text = title_info_str;
                            // Each following row is 30 below the previous one. Labels are at x 15,
                            // the dot separators at x 98 and the value boxes at x 116.
                            media_nfo.duration.Margin = new Thickness(15, (Margin_title), 0, 0);
                            media_nfo.video_dot_2.Margin = new Thickness(98, (Margin_title), 0, 0);
                            media_nfo.textBox_duration.Margin = new Thickness(116, (Margin_total), 0, 0);
                            media_nfo.frame_size.Margin = new Thickness(15, (Margin_title) + 30, 0, 0);
                            media_nfo.video_dot_3.Margin = new Thickness(98, (Margin_title) + 30, 0, 0);
                            media_nfo.textBox_frame_size.Margin = new Thickness(116, (Margin_total) + 30, 0, 0);
                            media_nfo.file_size.Margin = new Thickness(15, (Margin_title) + 30 + 30, 0, 0);
                            media_nfo.video_dot_4.Margin = new Thickness(98, (Margin_title) + 30 + 30, 0, 0);
                            media_nfo.textBox_file_size.Margin = new Thickness(116, (Margin_total) + 30 + 30, 0, 0);
                            media_nfo.date.Margin = new Thickness(15, (Margin_title) + 30 + 30 + 30, 0, 0);
                            media_nfo.video_dot_5.Margin = new Thickness(98, (Margin_title) + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox_date.Margin = new Thickness(116, (Margin_total) + 30 + 30 + 30, 0, 0);
                            media_nfo.publisher.Margin = new Thickness(15, (Margin_title) + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.video_dot_6.Margin = new Thickness(98, (Margin_title) + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox_publisher.Margin = new Thickness(116, (Margin_total) + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.media_uri.Margin = new Thickness(15, (Margin_title) + 30 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.video_dot_7.Margin = new Thickness(98, (Margin_title) + 30 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox_media_uri.Margin = new Thickness(116, (Margin_total) + 30 + 30 + 30 + 30 + 30, 0, 0);

                        }
                        else {
                            // For titles of 30 characters or fewer the first detail row starts at
                            // 80, with values at 85, and each following row again steps down by
                            // 30.
                            media_nfo.textBox_title.Text = title_info_str;
                            media_nfo.duration.Margin = new Thickness(15, 80, 0, 0);
                            media_nfo.video_dot_2.Margin = new Thickness(98, 80, 0, 0);
                            media_nfo.textBox_duration.Margin = new Thickness(116, 85, 0, 0);
                            media_nfo.frame_size.Margin = new Thickness(15, 80 + 30, 0, 0);
                            media_nfo.video_dot_3.Margin = new Thickness(98, 80 + 30, 0, 0);
                            media_nfo.textBox_frame_size.Margin = new Thickness(116, 85 + 30, 0, 0);
                            media_nfo.file_size.Margin = new Thickness(15, 80 + 30 + 30, 0, 0);
                            media_nfo.video_dot_4.Margin = new Thickness(98, 80 + 30 + 30, 0, 0);
                            media_nfo.textBox_file_size.Margin = new Thickness(116, 85 + 30 + 30, 0, 0);
                            media_nfo.date.Margin = new Thickness(15, 80 + 30 + 30 + 30, 0, 0);
                            media_nfo.video_dot_5.Margin = new Thickness(98, 80 + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox_date.Margin = new Thickness(116, 85 + 30 + 30 + 30, 0, 0);
                            media_nfo.publisher.Margin = new Thickness(15, 80 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.video_dot_6.Margin = new Thickness(98, 80 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox_publisher.Margin = new Thickness(116, 85 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.media_uri.Margin = new Thickness(15, 80 + 30 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.video_dot_7.Margin = new Thickness(98, 80 + 30 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox_media_uri.Margin = new Thickness(116, 85 + 30 + 30 + 30 + 30 + 30, 0, 0);
                        }
                        // The queue entry's duration is used first. If it is null, empty or the
                        // Korean "unknown" placeholder, the player's Duration attribute is used
                        // instead. Either way, the text from the last '.' onward is dropped. A dot
                        // at index 0, or no dot at all, keeps the whole string.
                        string duration_info = queueList[index].duration;
                        if (duration_info == null || duration_info == "알 수 없음" || duration_info == "") {
                            // For example, "213.5" from the player becomes "213". That value goes
                            // through int.Parse and is then formatted by system_io.duration_info.
                            // A non-integer remainder throws and cancels the dialog.
                            duration_info = m_Player.GetMediaInfo("Duration").ToString();
                            string str = null;
                            int n = duration_info.LastIndexOf('.');
                            if (n > 0) {//유효
                                str = duration_info.Substring(0, n);
                            }
                            else {
                                str = duration_info;
                            }
                            media_nfo.textBox_duration.Text = system_io.duration_info(int.Parse(str));
                        }
                        else {
                            // A duration taken from the queue entry is shown as text without
                            // reformatting, e.g. "0:03:33.000" becomes "0:03:33".
                            string str = null;
                            int n = duration_info.LastIndexOf('.');
                            if (n > 0) {//유효
                                str = duration_info.Substring(0, n);
                            }
                            else {
                                str = duration_info;
                            }
                            media_nfo.textBox_duration.Text = str;
                        }
                        

                        // The resolution falls back to the player's WM/VideoWidth and
                        // WM/VideoHeight joined with "x", e.g. "1920x1080". If the width reading
                        // is empty or the placeholder, the unknown text is shown instead.
                        string resolution_info = queueList[index].Resolution;
                        if (resolution_info == null || resolution_info == "알 수 없음" || resolution_info == "") {
                            string check_num1 = m_Player.GetMediaInfo("WM/VideoWidth").ToString();
                            resolution_info = m_Player.GetMediaInfo("WM/VideoWidth").ToString();
                            resolution_info = resolution_info + "x" + m_Player.GetMediaInfo("WM/VideoHeight").ToString();
                            if (check_num1 == null || check_num1 == "알 수 없음" || check_num1 == "") {
                                resolution_info = unknown_str;
                            }
                            
                        }
                        media_nfo.textBox_frame_size.Text = resolution_info;
                        
                        // File size in bytes is divided by 1024 twice and shown with two decimals.
                        // For example, 5242880 becomes "5.00MB". An empty size after the player
                        // fallback shows the unknown text, and a non-numeric size throws from
                        // double.Parse.
                        string file_size_info = queueList[index].Size;
                        if (file_size_info == null || file_size_info == "알 수 없음" || file_size_info == "") {
                            file_size_info = m_Player.GetMediaInfo("FileSize").ToString();
                        }
                        if (file_size_info == "" || file_size_info == null) {
                            media_nfo.textBox_file_size.Text = unknown_str;
                        }
                        else {
                            double file_size_double = double.Parse(file_size_info);
                            file_size_double = file_size_double / (1024) / (1024);
                            string file_size_srt = string.Format("{0:0.00}", file_size_double);
                            media_nfo.textBox_file_size.Text = file_size_srt + "MB";
                        }

                        // The date comes only from the queue entry, with the unknown text as
                        // fallback. The player is not asked for it.
                        string date_str = queueList[index].Date;
                        if (date_str == null || date_str == "알 수 없음" || date_str == "") {
                            date_str = unknown_str;
                        }
                        media_nfo.textBox_date.Text = date_str;


                        // The publisher comes only from the player's WM/Publisher attribute, with
                        // the unknown text as fallback.
                        string publisher_info = m_Player.GetMediaInfo("WM/Publisher").ToString();
                        if (publisher_info == null || publisher_info == "알 수 없음" | publisher_info == "") {
                            publisher_info = unknown_str;
                        }
                        media_nfo.textBox_publisher.Text = publisher_info;

                        // The content URL is shown exactly as stored in the queue entry.
                        string media_uri_info = queueList[index].ContentURL;
                        media_nfo.textBox_media_uri.Text = media_uri_info;

                        // Sets the dmr_media_info registry flag to 1 just before the dialog opens.
                        regedit_io.fctSetReg(ConstFile.REG_Setting, "dmr_media_info", 1);
                        // The dialog is owned by the first MainWindow that is currently active. If
                        // none is active, Owner stays unset and the dialog opens without an owner.
                        foreach (Window window in System.Windows.Application.Current.Windows) {
                            if (window is MainWindow) {
                                if (window.IsActive) {
                                    media_nfo.Owner = window;
                                    break;
                                }
                            }
                        }
                        // ShowDialog blocks this handler until the user closes the info dialog.
                        media_nfo.ShowDialog();
                    }
                    catch {
                    }
                }
                else if ((Media_TYPE_value == Const_AudioValue)) {//음악
                    // The audio dialog has nine detail rows, so it uses smaller title bands than
                    // the video and photo dialogs.
                    try {
                        media_music_info media_nfo = new media_music_info();
                        media_nfo.Left = this.Left + this.Width / 2 - 150;
                        media_nfo.Top = this.Top + this.Height / 2 - 200;
                        media_nfo.temp_path.Content = public_language_lan;

                        string title_info_str = main_title.Text.ToString();
                        // Audio titles over 20 characters shift the rows. Lengths 21–60 start at
                        // 110, and longer titles start at 130. The bitrate row adds an extra 50
                        // gap after the musician row. For example, with a 40-character title,
                        // musician sits at 260, bitrate at 310 and the URI row at 370.
                        if (title_info_str.Length > 20) {
                            double Margin_title, Margin_total;
                            if (title_info_str.Length >= 20 && title_info_str.Length <= 60) {
                                Margin_title = 110;
                                Margin_total = 115;
                            }
                            else {
                                Margin_title = 130;
                                Margin_total = 135;
                            }
                            media_nfo.textBox1_title.Text = title_info_str;
                            media_nfo.duration.Margin = new Thickness(22, (Margin_title), 0, 0);
                            media_nfo.audio_dot_2.Margin = new Thickness(98, (Margin_title), 0, 0);
                            media_nfo.textBox2_duration.Margin = new Thickness(116, (Margin_total), 0, 0);
                            media_nfo.composer.Margin = new Thickness(22, (Margin_title) + 30, 0, 0);
                            media_nfo.audio_dot_3.Margin = new Thickness(98, (Margin_title) + 30, 0, 0);
                            media_nfo.textBox3_composer.Margin = new Thickness(116, (Margin_total) + 30, 0, 0);
                            media_nfo.album.Margin = new Thickness(22, (Margin_title) + 30 + 30, 0, 0);
                            media_nfo.audio_dot_4.Margin = new Thickness(98, (Margin_title) + 30 + 30, 0, 0);
                            media_nfo.textBox4_album.Margin = new Thickness(116, (Margin_total) + 30 + 30, 0, 0);
                            media_nfo.genre.Margin = new Thickness(22, (Margin_title) + 30 + 30 + 30, 0, 0);
                            media_nfo.audio_dot_5.Margin = new Thickness(98, (Margin_title) + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox5_genre.Margin = new Thickness(116, (Margin_total) + 30 + 30 + 30, 0, 0);
                            media_nfo.track_num.Margin = new Thickness(22, (Margin_title) + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.audio_dot_6.Margin = new Thickness(98, (Margin_title) + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox6_track_num.Margin = new Thickness(116, (Margin_total) + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.musician.Margin = new Thickness(22, (Margin_title) + 30 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.audio_dot_7.Margin = new Thickness(98, (Margin_title) + 30 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox7_musician.Margin = new Thickness(116, (Margin_total) + 30 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.bitrate.Margin = new Thickness(22, (Margin_title) + 30 + 30 + 30 + 30 + 30 + 50, 0, 0);
                            media_nfo.audio_dot_8.Margin = new Thickness(98, (Margin_title) + 30 + 30 + 30 + 30 + 30 + 50, 0, 0);
                            media_nfo.textBox8_bitrate.Margin = new Thickness(116, (Margin_total) + 30 + 30 + 30 + 30 + 30 + 50, 0, 0);
                            media_nfo.file_size.Margin = new Thickness(22, (Margin_title) + 30 + 30 + 30 + 30 + 30 + 50 + 30, 0, 0);
                            media_nfo.audio_dot_9.Margin = new Thickness(98, (Margin_title) + 30 + 30 + 30 + 30 + 30 + 50 + 30, 0, 0);
                            media_nfo.textBox9_file_size.Margin = new Thickness(116, (Margin_total) + 30 + 30 + 30 + 30 + 30 + 50 + 30, 0, 0);
                            media_nfo.media_info.Margin = new Thickness(22, (Margin_title) + 30 + 30 + 30 + 30 + 30 + 50 + 30 + 30, 0, 0);
                            media_nfo.audio_dot_10.Margin = new Thickness(98, (Margin_title) + 30 + 30 + 30 + 30 + 30 + 50 + 30 + 30, 0, 0);
                            media_nfo.textBox10_media_info.Margin = new Thickness(116, (Margin_total) + 30 + 30 + 30 + 30 + 30 + 50 + 30 + 30, 0, 0);

                        }
                        else {
                            // Short audio titles start the rows at 80, values at 85, with the same
                            // 30 step and the extra 50 before the bitrate row.
                            media_nfo.textBox1_title.Text = title_info_str;
                            media_nfo.duration.Margin = new Thickness(22, 80, 0, 0);
                            media_nfo.audio_dot_2.Margin = new Thickness(98, 80, 0, 0);
                            media_nfo.textBox2_duration.Margin = new Thickness(116, 85, 0, 0);
                            media_nfo.composer.Margin = new Thickness(22, 80 + 30, 0, 0);
                            media_nfo.audio_dot_3.Margin = new Thickness(98, 80 + 30, 0, 0);
                            media_nfo.textBox3_composer.Margin = new Thickness(116, 85 + 30, 0, 0);
                            media_nfo.album.Margin = new Thickness(22, 80 + 30 + 30, 0, 0);
                            media_nfo.audio_dot_4.Margin = new Thickness(98, 80 + 30 + 30, 0, 0);
                            media_nfo.textBox4_album.Margin = new Thickness(116, 85 + 30 + 30, 0, 0);
                            media_nfo.genre.Margin = new Thickness(22, 80 + 30 + 30 + 30, 0, 0);
                            media_nfo.audio_dot_5.Margin = new Thickness(98, 80 + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox5_genre.Margin = new Thickness(116, 85 + 30 + 30 + 30, 0, 0);
                            media_nfo.track_num.Margin = new Thickness(22, 80 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.audio_dot_6.Margin = new Thickness(98, 80 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox6_track_num.Margin = new Thickness(116, 85 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.musician.Margin = new Thickness(22, 80 + 30 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.audio_dot_7.Margin = new Thickness(98, 80 + 30 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox7_musician.Margin = new Thickness(116, 85 + 30 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.bitrate.Margin = new Thickness(22, 80 + 30 + 30 + 30 + 30 + 30 + 50, 0, 0);
                            media_nfo.audio_dot_8.Margin = new Thickness(98, 80 + 30 + 30 + 30 + 30 + 30 + 50, 0, 0);
                            media_nfo.textBox8_bitrate.Margin = new Thickness(116, 85 + 30 + 30 + 30 + 30 + 30 + 50, 0, 0);
                            media_nfo.file_size.Margin = new Thickness(22, 80 + 30 + 30 + 30 + 30 + 30 + 50 + 30, 0, 0);
                            media_nfo.audio_dot_9.Margin = new Thickness(98, 80 + 30 + 30 + 30 + 30 + 30 + 50 + 30, 0, 0);
                            media_nfo.textBox9_file_size.Margin = new Thickness(116, 85 + 30 + 30 + 30 + 30 + 30 + 50 + 30, 0, 0);
                            media_nfo.media_info.Margin = new Thickness(22, 80 + 30 + 30 + 30 + 30 + 30 + 50 + 30 + 30, 0, 0);
                            media_nfo.audio_dot_10.Margin = new Thickness(98, 80 + 30 + 30 + 30 + 30 + 30 + 50 + 30 + 30, 0, 0);
                            media_nfo.textBox10_media_info.Margin = new Thickness(116, 85 + 30 + 30 + 30 + 30 + 30 + 50 + 30 + 30, 0, 0);
                        }
                        // Same duration rule as the video dialog: the queue value is trimmed at
                        // its last '.', and a value taken from the player is also parsed and
                        // formatted.
                        string duration_info = queueList[index].duration;
                        if (duration_info == null || duration_info == "알 수 없음" || duration_info == "") {
                            duration_info = m_Player.GetMediaInfo("Duration").ToString();
                            string str = null;
                            int n = duration_info.LastIndexOf('.');
                            if (n > 0) {//유효
                                str = duration_info.Substring(0, n);
                            }
                            else {
                                str = duration_info;
                            }
                            media_nfo.textBox2_duration.Text = system_io.duration_info(int.Parse(str));
                        }
                        else {
                            string str = null;
                            int n = duration_info.LastIndexOf('.');
                            if (n > 0) {//유효
                                str = duration_info.Substring(0, n);
                            }
                            else {
                                str = duration_info;
                            }
                            media_nfo.textBox2_duration.Text = str;
                        }

                        // Each text field follows the same three-step chain: the queue entry
                        // first, then a named player attribute, then the localized unknown text.
                        string composer_info = queueList[index].author;
                        if (composer_info == null || composer_info == "알 수 없음" | composer_info == "") {
                            composer_info = m_Player.GetMediaInfo("WM/Composer").ToString();
                            if (composer_info == null || composer_info == "알 수 없음" | composer_info == "") {
                                composer_info = unknown_str;
                            }
                        }
                        media_nfo.textBox3_composer.Text = composer_info;

                        string album_info = queueList[index].Album;
                        if (album_info == null || album_info == "알 수 없음" | album_info == "") {
                            album_info = m_Player.GetMediaInfo("Album").ToString();
                            if (album_info == null || album_info == "알 수 없음" | album_info == "") {
                                album_info = unknown_str;
                            }
                        }
                        media_nfo.textBox4_album.Text = album_info;

                        string genre_info = queueList[index].Genre;
                        if (genre_info == null || genre_info == "알 수 없음" | genre_info == "") {
                            genre_info = m_Player.GetMediaInfo("WM/Genre").ToString();
                            if (genre_info == null || genre_info == "알 수 없음" | genre_info == "") {
                                genre_info = unknown_str;
                            }
                        }
                        media_nfo.textBox5_genre.Text = genre_info;

                        string track_info = queueList[index].TrackNumber;
                        if (track_info == null || track_info == "알 수 없음" | track_info == "") {
                            track_info = m_Player.GetMediaInfo("WM/TrackNumber").ToString();
                            if (track_info == null || track_info == "알 수 없음" | track_info == "") {
                                track_info = unknown_str;
                            }
                        }
                        media_nfo.textBox6_track_num.Text = track_info;


                        // The artist field follows the same chain as the fields above, with its
                        // own player attribute name.
                        string musician_info = queueList[index].Artist;
                        if (musician_info == null || musician_info == "알 수 없음" | musician_info == "") {
                            musician_info = m_Player.GetMediaInfo("Artistr").ToString();
                            if (musician_info == null || musician_info == "알 수 없음" | musician_info == "") {
                                musician_info = unknown_str;
                            }
                        }
                        media_nfo.textBox7_musician.Text = musician_info;

                        // The bitrate is multiplied by 8 and integer-divided by 1000 before "Kbps"
                        // is appended. For example, 16000 becomes 128000 / 1000 = "128Kbps", and
                        // 16100 also gives 128 because the fraction is dropped.
                        string bitrate_info = queueList[index].BitRate;
                        if (bitrate_info == null || bitrate_info == "알 수 없음" | bitrate_info == "") {
                            bitrate_info = m_Player.GetMediaInfo("Bitrate").ToString();
                            if (bitrate_info == null || bitrate_info == "알 수 없음" | bitrate_info == "") {
                                bitrate_info = unknown_str;
                            }
                            else {
                                int Num = int.Parse(bitrate_info);
                                bitrate_info = (Num * 8 / 1000).ToString() + "Kbps";
                            }
                        }
                        else {
                            int Num = int.Parse(bitrate_info);
                            bitrate_info = (Num * 8 / 1000).ToString() + "Kbps";
                        }
                        media_nfo.textBox8_bitrate.Text = bitrate_info;

                        // Unlike the other dialogs, an empty Size string from the queue is not
                        // replaced by the player value. It falls straight through to the unknown
                        // text. Null or the placeholder still consults the player.
                        string file_size_info = queueList[index].Size;
                        if (file_size_info == null || file_size_info == "알 수 없음") {
                            file_size_info = m_Player.GetMediaInfo("FileSize").ToString();
                        }
                        if (file_size_info == "" || file_size_info == null) {
                            media_nfo.textBox9_file_size.Text = unknown_str;
                        }
                        else {
                            double file_size_double = double.Parse(file_size_info);
                            file_size_double = file_size_double / (1024) / (1024);
                            string file_size_srt = string.Format("{0:0.00}", file_size_double);
                            media_nfo.textBox9_file_size.Text = file_size_srt + "MB";
                        }

                        // The content URL is placed in the dialog's last row without changes.
                        string media_uri_info = queueList[index].ContentURL;
                        media_nfo.textBox10_media_info.Text = media_uri_info;

                        // Same registry flag and owner lookup as the video dialog, done just
                        // before the modal display.
                        regedit_io.fctSetReg(ConstFile.REG_Setting, "dmr_media_info", 1);
                        foreach (Window window in System.Windows.Application.Current.Windows) {
                            if (window is MainWindow) {
                                if (window.IsActive) {
                                    media_nfo.Owner = window;
                                    break;
                                }
                            }
                        }


                        // Blocks until the audio info dialog is closed.
                        media_nfo.ShowDialog();


                    }
                    catch {
                    }

                }
                else if (Media_TYPE_value == Const_ImageValue) {//사진
                    // The photo dialog uses the same title bands as the video dialog
                    // (30/60/90/120) but has five detail rows, with labels at x 22.
                    try {
                        media_photo_info media_nfo = new media_photo_info();

                        media_nfo.Left = this.Left + this.Width / 2 - 150;
                        media_nfo.Top = this.Top + this.Height / 2 - 200;
                        media_nfo.temp_path.Content = public_language_lan;
                        string title_info_str = main_title.Text.ToString();
                        if (title_info_str.Length > 30) {
                            double Margin_title, Margin_total;
                            if (title_info_str.Length >= 30 && title_info_str.Length <= 60) {
                                Margin_title = 110;
                                Margin_total = 115;
                            }
                            else if (title_info_str.Length > 60 && title_info_str.Length <= 90) {
                                Margin_title = 140;
                                Margin_total = 145;
                            }
                            else if (title_info_str.Length > 90 && title_info_str.Length <= 120) {
                                Margin_title = 170;
                                Margin_total = 175;
                            }
                            else {
                                Margin_title = 200;
                                Margin_total = 205;
                            }
                            // A long title places photo size at Margin_title, then file size,
                            // date, creator and URI, each 30 lower.
                            media_nfo.textBox1_title.Text = title_info_str;
                            media_nfo.photo_size.Margin = new Thickness(22, (Margin_title), 0, 0);
                            media_nfo.photo_dot_2.Margin = new Thickness(98, (Margin_title), 0, 0);
                            media_nfo.textBox2_photo_size.Margin = new Thickness(116, (Margin_total), 0, 0);
                            media_nfo.file_size.Margin = new Thickness(22, (Margin_title) + 30, 0, 0);
                            media_nfo.photo_dot_3.Margin = new Thickness(98, (Margin_title) + 30, 0, 0);
                            media_nfo.textBox3_file_size.Margin = new Thickness(116, (Margin_total) + 30, 0, 0);
                            media_nfo.date.Margin = new Thickness(22, (Margin_title) + 30 + 30, 0, 0);
                            media_nfo.photo_dot_4.Margin = new Thickness(98, (Margin_title) + 30 + 30, 0, 0);
                            media_nfo.textBox4_date.Margin = new Thickness(116, (Margin_total) + 30 + 30, 0, 0);
                            media_nfo.creator.Margin = new Thickness(22, (Margin_title) + 30 + 30 + 30, 0, 0);
                            media_nfo.photo_dot_5.Margin = new Thickness(98, (Margin_title) + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox5_creator.Margin = new Thickness(116, (Margin_total) + 30 + 30 + 30, 0, 0);
                            media_nfo.media_uri.Margin = new Thickness(22, (Margin_title) + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.photo_dot_6.Margin = new Thickness(98, (Margin_title) + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox6_media_info.Margin = new Thickness(116, (Margin_total) + 30 + 30 + 30 + 30, 0, 0);
                        }
                        else {
                            // Photo titles of 30 characters or fewer start the rows at 80, values
                            // at 85.
                            media_nfo.textBox1_title.Text = title_info_str;
                            media_nfo.photo_size.Margin = new Thickness(22, 80, 0, 0);
                            media_nfo.photo_dot_2.Margin = new Thickness(98, 80, 0, 0);
                            media_nfo.textBox2_photo_size.Margin = new Thickness(116, 85, 0, 0);
                            media_nfo.file_size.Margin = new Thickness(22, 80 + 30, 0, 0);
                            media_nfo.photo_dot_3.Margin = new Thickness(98, 80 + 30, 0, 0);
                            media_nfo.textBox3_file_size.Margin = new Thickness(116, 85 + 30, 0, 0);
                            media_nfo.date.Margin = new Thickness(22, 80 + 30 + 30, 0, 0);
                            media_nfo.photo_dot_4.Margin = new Thickness(98, 80 + 30 + 30, 0, 0);
                            media_nfo.textBox4_date.Margin = new Thickness(116, 85 + 30 + 30, 0, 0);
                            media_nfo.creator.Margin = new Thickness(22, 80 + 30 + 30 + 30, 0, 0);
                            media_nfo.photo_dot_5.Margin = new Thickness(98, 80 + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox5_creator.Margin = new Thickness(116, 85 + 30 + 30 + 30, 0, 0);
                            media_nfo.media_uri.Margin = new Thickness(22, 80 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.photo_dot_6.Margin = new Thickness(98, 80 + 30 + 30 + 30 + 30, 0, 0);
                            media_nfo.textBox6_media_info.Margin = new Thickness(116, 85 + 30 + 30 + 30 + 30, 0, 0);
                        }

                        // Photo resolution falls back to the player's Width and Height attributes,
                        // which are different attribute names from the WM/Video* ones the video
                        // dialog uses.
                        string resolution_info = queueList[index].Resolution;
                        if (resolution_info == null || resolution_info == "알 수 없음" || resolution_info == "") {
                            string Width_nfo = m_Player.GetMediaInfo("Width").ToString();
                            string Height_nfo = m_Player.GetMediaInfo("Height").ToString();

                            resolution_info = Width_nfo + "x" + Height_nfo;
                            if (resolution_info == null || resolution_info == "알 수 없음" || resolution_info == "") {
                                resolution_info = unknown_str;
                            }
                        }
                        media_nfo.textBox2_photo_size.Text = resolution_info;

                        // Same byte-to-MB conversion as the video dialog. For example, 1572864
                        // bytes shows as "1.50MB".
                        string file_size_info = queueList[index].Size;
                        if (file_size_info == null || file_size_info == "알 수 없음" || file_size_info == "") {
                            file_size_info = m_Player.GetMediaInfo("FileSize").ToString();
                        }
                        if (file_size_info == "" || file_size_info == null) {
                            media_nfo.textBox3_file_size.Text = unknown_str;
                        }
                        else {
                            double file_size_double = double.Parse(file_size_info);
                            file_size_double = file_size_double / (1024) / (1024);
                            string file_size_srt = string.Format("{0:0.00}", file_size_double);
                            media_nfo.textBox3_file_size.Text = file_size_srt + "MB";
                        }

                        // The date is taken from the queue entry only, with the unknown text as
                        // fallback.
                        string date_str = queueList[index].Date;
                        if (date_str == null || date_str == "알 수 없음" || date_str == "") {
                            date_str = unknown_str;
                        }
                        media_nfo.textBox4_date.Text = date_str;

                        // The creator lookup has its own try block, so a failure in reading the
                        // Creator attribute shows the unknown text and the dialog still opens.
                        try {
                            string creator_info = m_Player.GetMediaInfo("Creator").ToString();
                            if (creator_info == null || creator_info == "알 수 없음" || creator_info == "") {
                                creator_info = unknown_str;
                            }
                            media_nfo.textBox5_creator.Text = creator_info;
                        }
                        catch {
                            media_nfo.textBox5_creator.Text = unknown_str;
                        }

                        // Shows the queue entry's content URL in the last row.
                        string media_uri_info = queueList[index].ContentURL;
                        media_nfo.textBox6_media_info.Text = media_uri_info;

                        // Same registry flag and owner lookup as the other two dialogs.
                        regedit_io.fctSetReg(ConstFile.REG_Setting, "dmr_media_info", 1);
                        foreach (Window window in System.Windows.Application.Current.Windows) {
                            if (window is MainWindow) {
                                if (window.IsActive) {
                                    media_nfo.Owner = window;
                                    break;
                                }
                            }
                        }

                        // Blocks until the photo info dialog is closed. Any exception thrown
                        // earlier in this branch skips it.
                        media_nfo.ShowDialog();
                    }
                    catch {
                    }
                } 
            }
        }
    }
}
