/*
 * Loads the playlist a remote controller sent into the window's queue and starts playing its last
 * entry. DMR_doubleclick reads the entries from dmrplaylist_XML, turns each into a
 * LibraryContainer appended to queueList, binds queueList to the playlist view, and adds the known
 * durations into sumres for the total passed to allCheck_count. It then selects the newest entry,
 * stops m_Player and plays that entry with a media type chosen from its LibraryObjectType.
 * Afterwards it writes flags to the application's registry key, restores the saved window state,
 * undoes a leftover fullscreen layout, and sends a click at the window's top-left corner before
 * activating it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Drawing;
using libDragType;
using FullscreenUser;
using MediaPlayerCtrl;
using System.Windows.Forms.Integration;
using System.Collections.Generic;

using SmartShareDMR.Utils;
using SmartShareDMR.Control;


using System.Security.Principal;
using System.Windows.Interop;

using System.Media;

using System.Windows.Media;
using System.Runtime.CompilerServices;

namespace SmartShareDMR
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        #region SubMethod
        /// <summary>
        ///  This function is for Library double click.
        ///  After save the data transfered from DMC, playlist_put_index will be 1 where a double click performed.
        ///  So we don't need to do anymore put playlist job for library double click.
        /// </summary>
        private void DMR_doubleclick()
        {
            playlist_put_index = 1;
            this.playstatechange_playing_flag = 0;

            // Holds a duration string cut down to its "h:mm:ss" part; it is shared by every loop
            // item below and overwritten each time.
            String seconds = "0";

            double_temp_content = true;
            this.image_next_btn.IsEnabled = false;
            this.image_type = 0;

            this.host_mousermove_top.Visibility = Visibility.Hidden;
            this.host_mousermove_down.Visibility = Visibility.Hidden;
            this.host_mousermove_load.Visibility = Visibility.Hidden;

            this.label_position.Content = "0:00:00";

            DateTime t;
            // Get the requested description list.
            List<DMRList> DMC_request_list = new List<DMRList>();
            DMC_request_list = dmrplaylist_XML.DMRPlayList_To();

            // An empty request returns here after the overlays and position label are already
            // reset, but before the timer stops or the queue changes.
            if (DMC_request_list.Count == 0)
            {
                LOG.write("DMC_request_list.Count", "DMC_request_list.count ==0");
                return;
            }
            // save the received infomination at cds:item:res to playlist
            // sumres means whole res

            this.timer_image_check = 0;
            this.slider_seek_video.Value = 0;
            // The timer is stopped before the queue is rebuilt; nothing in this method restarts
            // it.
            dispatchTimer.Stop();

            
            // Entries are appended to queueList without clearing it, so earlier items stay and the
            // request's last entry becomes the queue's last element.
            for (int i = 0; i < DMC_request_list.Count; i++)
            {
                LibraryContainer libcontainer = new LibraryContainer();
                libcontainer.Title = DMC_request_list[i].title;
                libcontainer.Size = DMC_request_list[i].size;

                // If this is DMP, make anything change in DMR playback.
                if (DMC_request_list[i].src.Contains("http://"))
                {
                    libcontainer.ContentURL = DMC_request_list[i].src + "?WMHME=1";
                }
                else
                {
                    libcontainer.ContentURL = DMC_request_list[i].src;
                }
                libcontainer.subTitlePath = DMC_request_list[i].sub_smi;

                libcontainer.duration = DMC_request_list[i].duration;
                libcontainer.resolution = DMC_request_list[i].resolution;
                libcontainer.date = DMC_request_list[i].data;
                libcontainer.artist = DMC_request_list[i].artist;
                libcontainer.author = DMC_request_list[i].author;

                // The comparisons are exact and case-sensitive; any other type string gives None,
                // which later leaves the media type at 0.
                if (DMC_request_list[i].type == "Video")
                {
                    libcontainer.type = LibraryObjectType.VideoItem;
                }
                else if (DMC_request_list[i].type == "Photo")
                {
                    libcontainer.type = LibraryObjectType.ImageItem;
                }
                else if (DMC_request_list[i].type == "Music")
                {
                    libcontainer.type = LibraryObjectType.AudioItem;
                }
                else
                {
                    libcontainer.type = LibraryObjectType.None;
                }
 
                this.queueList.Add(libcontainer);
            }

            this.playlist_listView1.ItemsSource = queueList;

            int item_cnt = 0;

            // Passes the new item count with -1 for the current position.
            this.Control_bottom.set_next_prev_btn(this.playlist_listView1.Items.Count, -1); // next, prev button focus event


            // Renumbers insertIndex by position, which assumes the view enumerates items in
            // queueList order, as the ItemsSource binding above gives.
            foreach (LibraryContainer item in this.playlist_listView1.Items)
            {
                item.IsChecked = false;
                AllCheck.IsChecked = false;
                item.FontColor = "0";

                this.queueList[item_cnt].insertIndex = item_cnt;
                item_cnt++;
                // Image items get a blank duration and add nothing to sumres.
                if ((item.Type).ToString().Contains("Image"))
                {
                    item.Duration = "";
                }
                else
                {
                    // With no duration from the request, the duration is read from the content
                    // itself through fileatt.file_duration.
                    if (item.duration == "" || item.duration == null)
                    {
                        try
                        {
                            String file = item.ContentURL;
                            String duration_item = fileatt.file_duration(file);
                            if (duration_item != "")
                            {
                                // Drops a fractional part: "0:03:25.500" has its last '.' at index
                                // 7, giving "0:03:25"; a string with no '.' (or one at index 0) is
                                // used whole.
                                int lastIndex = duration_item.LastIndexOf('.');
                                if (lastIndex > 0)
                                {
                                    seconds = duration_item.Substring(0, lastIndex);
                                }
                                else
                                {
                                    seconds = duration_item;
                                }
                                item.Duration = duration_item;
                                if (seconds != "")
                                {
                                    // "0:03:25" parses as a time of day, so TimeOfDay.TotalSeconds
                                    // is 205. A value of 24 hours or more fails to parse, the
                                    // catch skips it, and nothing is added.
                                    t = Convert.ToDateTime(seconds);
                                    double totalSeconds = t.TimeOfDay.TotalSeconds;
                                    double totalMinutes = t.TimeOfDay.TotalMinutes;
                                    double totalHours = t.TimeOfDay.TotalHours;

                                    this.sumres = this.sumres + totalSeconds;
                                }
                            }
                            else {
                                // An empty result shows "0:00:00" and adds nothing to the total.
                                item.Duration = "0:00:00";
                            }
                        }
                        catch
                        { }

                    }
                    else
                    {
                        try
                        {
                            // A duration the request already supplied is trimmed and parsed the
                            // same way as above, only adding to sumres.
                            int lastIndex = item.Duration.LastIndexOf('.');
                            if (lastIndex > 0)
                            {
                                seconds = item.Duration.Substring(0, lastIndex);
                            }
                            else
                            {
                                seconds = item.Duration;
                            }
                            if (seconds != "")
                            {
                                t = Convert.ToDateTime(seconds);
                                double totalSeconds = t.TimeOfDay.TotalSeconds;
                                _ = t.TimeOfDay.TotalMinutes;
                                _ = t.TimeOfDay.TotalHours;

                                this.sumres = this.sumres + totalSeconds;
                            }
                        }
                        catch { }
                    }                     
                }
                
            }
            // Selects the last queue entry, the one played below.
            this.playlist_listView1.SelectedIndex = this.queueList.Count - 1;
            this.playlist_listView1.ScrollIntoView(playlist_listView1.SelectedItem);
            this.queueList[this.queueList.Count - 1].IsChecked = false;
            // Marks the playing item with "2", unlike the "0" given to every item in the loop
            // above.
            this.queueList[this.queueList.Count - 1].FontColor = "2";
            this.next_index = this.queueList.Count - 1;
            this.main_title.Text = this.queueList[this.queueList.Count - 1].Title;
            // sumres is not reset in this method, so it adds to whatever total it already held.
            // Example: 205 + 61.7 = 266.7 truncates to 266 before being formatted.
            this.sumres = Math.Truncate(this.sumres);

            String res = "";
            res = system_io.duration_info(Convert.ToInt32(Math.Abs(this.sumres)));
            allCheck_count(this.Pl_allSelect_item, playlist_listView1.Items.Count, this.locItems, res);

            LOG.write("queueList double Title", this.queueList[this.queueList.Count - 1].Title.ToString());
            LOG.write("queueList double ContentURL", this.queueList[this.queueList.Count - 1].ContentURL.ToString());
     
            try
            {
                List<ToolTip_List_item> time_button_item = new List<ToolTip_List_item>();
                // Tooltips are rebuilt for the current language; any failure leaves the old ones
                // in place.
                time_button_item = language_io.ToolTip_list_item_menu(public_language_lan);
                DMR_ToolTip(time_button_item);
            }

            catch { }
            // The control-button flag is stored in the registry and mirrored on Control_bottom.
            regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "set_control_btn", 1);
            Control_bottom.control_btn = 1;  


            // Stays 0 when the entry's type is None.
            int m_finalMediaType = 0;   
            if (this.queueList[this.queueList.Count - 1].type == LibraryObjectType.VideoItem)
            {

                // A non-empty subtitle path starts bworker with public_webdownpathURL; if the
                // worker is still busy, RunWorkerAsync throws and the catch skips the download.
                if (this.queueList[this.queueList.Count - 1].SubTitlePath != null)
                {
                    public_webdownpathURL = this.queueList[this.queueList.Count - 1].SubTitlePath;
                    try
                    {
                        if (public_webdownpathURL != "")
                        {
                            this.bworker.RunWorkerAsync();
                        }
                    }
                    catch { }

                }
                m_finalMediaType = Const_VideoValue;
            }
            else if (this.queueList[this.queueList.Count - 1].type == LibraryObjectType.ImageItem)
            {
                m_finalMediaType = Const_ImageValue;
                this.image_type = 1;
            }
            else if (this.queueList[this.queueList.Count - 1].type == LibraryObjectType.AudioItem)
            {
                m_finalMediaType = Const_AudioValue;
            }

            // The player is seeked to 0 and stopped so the new URL starts from a stopped state.
            m_Player.DoSeek(0);
            m_Player.DoStop();

            // Records the URL and media type requested, whether or not DoPlay succeeds.
            this.Last_playURL = this.queueList[this.queueList.Count - 1].ContentURL;
            this.Last_mediaType = m_finalMediaType;

            try
            {
                int play_result = m_Player.DoPlay(this.queueList[this.queueList.Count - 1].ContentURL, m_finalMediaType);
                // NEED_CHECK_STATUS triggers exactly one retry, whose result is ignored; other
                // results are not acted on.
                if (play_result == RESULT.NEED_CHECK_STATUS)
                {
                    m_Player.DoPlay(this.queueList[this.queueList.Count - 1].ContentURL, m_finalMediaType);
                }
            }
            catch { }

            Show();

            regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmc_double_click", 1);

    //메인 화면결정
            if (this.regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "WindowState", 0) == 1)
            {
                // The WindowState registry value is read with default 0, so only a stored 1
                // maximizes the window.
                WindowState = WindowState.Maximized;
            }
            else
            {
                WindowState = WindowState.Normal;
            }
            // 프로그램 다운이 정상종료 되지 않았을 시, 풀스크린 설정 초기화
            if (regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "fullscreen_close", 0) == 1)
            {
                // Restores the windowed layout with fixed margins, a fixed size of 850x660 and a
                // fixed position, then clears the flag so this runs only once.
                this.view_top.Visibility = Visibility.Visible;       
                this.max_btn.Visibility = Visibility.Visible;
                this.normal_btn.Visibility = Visibility.Hidden;
                this.view_bottom.Visibility = Visibility.Visible;
                this.view_center.Margin = new Thickness(0, 38, 0, 84);
                this.view_bottom.Margin = new Thickness(0,0,0,18);
                this.image_background.Height = 66;
                this.control_view_line.Margin = new Thickness(10, 0, 0, 10);
                this.slider_seek_video.Margin = new Thickness(78, 0, 78, 0);
                this.bottom_label_position.Visibility = Visibility.Hidden;
                this.bottom_label_duration.Visibility = Visibility.Hidden;
                this.label_position.Visibility = Visibility.Visible;
                this.label_duration.Visibility = Visibility.Visible;
                this.image_bottom_left.Visibility = Visibility.Visible;
                this.image_bottom_center.Visibility = Visibility.Visible;
                this.image_bottom_right.Visibility = Visibility.Visible;
                this.playlist_btn_open.Visibility = Visibility.Visible;
                this.playlist_btn_close.Visibility = Visibility.Hidden;
                this.Width = 850;
                this.Height = 660;
                this.Left = 500;
                this.Top = 200;
                this.WindowState = WindowState.Normal;
                fullScreen_check = false;
                regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "fullscreen_close", 0);
            }

            // Saves the cursor, moves it to the window's Left/Top, sends a left button down and up
            // there, then puts the cursor back where it was.
            MouseEvent.GetCursorPos(out MyPoint nowpn);
            System.Windows.Forms.Cursor.Position = new System.Drawing.Point((int)this.Left, (int)this.Top);
            mouse_event(MOUSEEVENTF_LEFTDOWN, 0, 0, 0, 0);
            mouse_event(MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
            System.Windows.Forms.Cursor.Position = new System.Drawing.Point(nowpn.x, nowpn.y);

            /////  //for change cursor 
            this.Activate();
            this.ShowActivated = true;
            /////
        }
        #endregion
    }
}
