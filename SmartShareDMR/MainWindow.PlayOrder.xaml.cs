/*
 * Updates the main window's player view from the media the player reports, and picks and starts
 * the next playlist item once playback stops. Both routines share queueList, in which the entry
 * with FontColor "2" marks the current item. They also share Currentlib, next_index and
 * image_type, plus the repeat, random and single-repeat flags. Starting an item always takes the
 * same steps: pick the media type code, set title and selection, mark the entry, record
 * Last_playURL and Last_mediaType, call m_Player.DoPlay and write set_control_btn to the registry.
 * Small helper types follow: a cursor point for a User32 call, result and transport-state codes,
 * and a filter that forwards Windows Forms messages to an event.
 */
namespace SmartShareDMR
{
	using libDragType;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Interop;
	using System.Windows.Markup;
	using System.Windows.Media.Animation;
	using System.Windows.Media.TextFormatting;

	public partial class MainWindow : Window, IComponentConnector, IStyleConnector
	{
		// Methods
		private void AllChecked()
		{

            // Loads tooltips in the current language, then sets the title, duration, slider range
            // and play/pause buttons from m_Player. It adds media the player started on its own to
            // queueList and finds the current entry. It then sets the next and previous buttons,
            // fills in a missing duration and styles the sliders. Both non-image paths return
            // early, so the volume block at the very end runs only for images.
            List<SmartShareDMR.Utils.ToolTip_List_item> tooltip_list = new List<SmartShareDMR.Utils.ToolTip_List_item>();
            tooltip_list = language_io.ToolTip_list_item_menu(this.public_language_lan);
            this.DMR_ToolTip(tooltip_list);
            this.play_to_check_start = true;
            this.Control_top.user_set_title(this.main_title.Text.ToString());
            this.Control_bottom.duration = (int)this.m_Player.Duration;
            // Counts calls since AllStop last set it to 0; the metadata block below runs only
            // while this count is at most 2.
            this.playstatechange_playing_flag++;
            this.main_title.ToolTip = this.main_title.Text;
            this.image_pause_btn.Visibility = Visibility.Visible;
            this.image_play_btn.Visibility = Visibility.Hidden;
            int num2;
            // Images get a fixed seek range of 4 for the slider, label and max_slider_value. Other
            // media use the player's duration cast to int, so 125.9 becomes 125.
            if (this.image_type == 1)
            {
                num2 = 4;
                this.slider_seek_video.Maximum = num2;
                this.label_duration.Content = system_io.duration_info(num2);
                this.max_slider_value = num2;
            }
            else
            {
                this.slider_seek_video.Maximum = (int)this.m_Player.Duration;
                this.label_duration.Content = system_io.duration_info((int)this.m_Player.Duration);
                this.max_slider_value = (int)this.m_Player.Duration;
                this.Control_bottom.duration = (int)this.m_Player.Duration;
            }
            // Turns the media the player reports into a new queue entry. Matadata_value_check is
            // set true inside, so later calls skip this block for as long as it stays true.
            if ((this.playstatechange_playing_flag <= 2) && !this.Matadata_value_check)
            {
                try
                {
                    // The timer and position display are reset before the entry is built;
                    // image_type is cleared here and set to 1 again only if the player reports an
                    // image.
                    this.dispatchTimer.Stop();
                    this.image_type = 0;
                    this.timer_image_check = 0;
                    this.slider_seek_video.Value = 0.0;
                    this.label_position.Content = "0:00:00";
                    this.image_pause_btn.Visibility = Visibility.Visible;
                    this.image_play_btn.Visibility = Visibility.Hidden;
                    this.Matadata_value_check = true;
                    LibraryContainer item = new LibraryContainer();
                    string metaDataTitle = null;
                    string metaDataDuration = null;
                    string playURL = null;
                    // MediaType selects the entry type and is compared in lower case. Video and
                    // audio take the title, the duration label text and SourceUrl. Images take
                    // CurrentURI, leave the duration empty and set image_type to 1.
                    string metaDataMediaType = this.m_Player.GetMediaInfo("MediaType").ToString();
                    if (metaDataMediaType.ToLowerInvariant() == "video")
                    {
                        metaDataTitle = this.m_Player.GetMediaInfo("Title").ToString();
                        metaDataDuration = this.label_duration.Content.ToString();
                        playURL = this.m_Player.GetMediaInfo("SourceUrl").ToString();
                        item.type = LibraryObjectType.VideoItem;
                    }
                    else if (metaDataMediaType.ToLowerInvariant() == "audio")
                    {
                        metaDataTitle = this.m_Player.GetMediaInfo("Title").ToString();
                        metaDataDuration = this.label_duration.Content.ToString();
                        playURL = this.m_Player.GetMediaInfo("SourceUrl").ToString();
                        item.type = LibraryObjectType.AudioItem;
                    }
                    else if (metaDataMediaType.ToLowerInvariant() == "image")
                    {
                        metaDataTitle = this.m_Player.GetMediaInfo("Title").ToString();
                        metaDataDuration = "";
                        // A failure reading CurrentURI is ignored, leaving playURL null.
                        try
                        {
                            playURL = this.m_Player.CurrentURI.ToString();
                        }
                        catch
                        {
                        }
                        item.type = LibraryObjectType.ImageItem;
                        this.image_type = 1;
                    }
                    item.Title = metaDataTitle;
                    item.duration = metaDataDuration;
                    item.ContentURL = playURL;
                    // Both fields can be empty only through the image branch with an empty title;
                    // the entry then uses Last_playURL as both title and address.
                    if ((metaDataTitle == "") && (metaDataDuration == ""))
                    {
                        item.Title = this.Last_playURL;
                        item.ContentURL = this.Last_playURL;
                    }
                    // The entry is appended, so it becomes the last item; the lines after the loop
                    // mark it current through index Count - 1.
                    this.queueList.Add(item);
                    // A subtitle path, when present, reaches bworker through
                    // public_webdownpathURL. Exceptions from RunWorkerAsync, such as the one it
                    // raises while the worker is still busy, are ignored.
                    if (item.SubTitlePath != null)
                    {
                        try
                        {
                            this.public_webdownpathURL = item.SubTitlePath;
                            this.bworker.RunWorkerAsync();
                        }
                        catch
                        {
                        }
                    }
                    this.playlist_listView1.ItemsSource = this.queueList;
                    double num3 = 0.0;
                    int num5 = 0;
                    this.main_title.Text = metaDataTitle.ToString();
                    // Clears every checkbox and highlight, renumbers insertIndex in list order and
                    // sums the durations. Each duration is cut at its last '.', so "0:03:25.500"
                    // becomes "0:03:25", which Convert.ToDateTime reads as a time of day worth 205
                    // seconds. Entries that fail to parse are skipped.
                    foreach (LibraryContainer container2 in this.playlist_listView1.Items)
                    {
                        container2.IsChecked = false;
                        this.AllCheck.IsChecked = false;
                        container2.FontColor = "0";
                        this.queueList[num5].insertIndex = num5;
                        num5++;
                        try
                        {
                            string durationItem = null;
                            int index = container2.Duration.LastIndexOf('.');
                            if (index > 0)
                            {
                                durationItem = container2.Duration.Substring(0, index);
                            }
                            else
                            {
                                durationItem = container2.Duration;
                            }
                            DateTime time = Convert.ToDateTime(durationItem);
                            double totalSeconds = time.TimeOfDay.TotalSeconds;
                            double totalMinutes = time.TimeOfDay.TotalMinutes;
                            double totalHours = time.TimeOfDay.TotalHours;
                            num3 += totalSeconds;
                        }
                        catch
                        {
                        }
                    }
                    // The total is truncated to whole seconds and formatted for the playlist count
                    // label; entries of 0:03:25 and 0:01:00 give 265 seconds.
                    num3 = Math.Truncate(num3);
                    int duration = Convert.ToInt32(Math.Abs(num3));
                    string playlistDurationString = system_io.duration_info(duration);
                    // The appended entry is the one the player is playing, so it gets the current
                    // mark: checkbox off and FontColor "2".
                    this.queueList[this.queueList.Count - 1].IsChecked = false;
                    this.queueList[this.queueList.Count - 1].FontColor = "2";
                    this.allCheck_count(this.Pl_allSelect_item, this.playlist_listView1.Items.Count, this.locItems, playlistDurationString);
                    LOG.write("Play To metadata null play", this.queueList[this.queueList.Count - 1].contentURL.ToString());
                    LOG.write("Play To metadata null play", this.queueList[this.queueList.Count - 1].title.ToString());
                }
                catch(Exception ex) {
                    LOG.write("playing metaData null", ex.ToString());
                }
            }
            // Records the entry marked FontColor "2" as Currentlib, together with its media type
            // code; an image entry also sets image_type to 1. If no entry is marked, Currentlib
            // keeps its earlier value.
            foreach (LibraryContainer container3 in this.playlist_listView1.Items)
            {
                if (container3.FontColor == "2")
                {
                    this.Currentlib = container3;
                    if (container3.type == LibraryObjectType.VideoItem)
                    {
                        this.Media_TYPE_value = Const_VideoValue;
                        continue;
                    }
                    if (container3.type == LibraryObjectType.ImageItem)
                    {
                        this.Media_TYPE_value = Const_ImageValue;
                        this.image_type = 1;
                        continue;
                    }
                    if (container3.type == LibraryObjectType.AudioItem)
                    {
                        this.Media_TYPE_value = Const_AudioValue;
                    }
                }
            }
            // IndexOf gives -1 when Currentlib is not in queueList.
            this.next_index = this.queueList.IndexOf(this.Currentlib);
            // In random mode next and previous both stay enabled. Otherwise each is enabled only
            // when a neighbour exists: in a three-item queue at index 2, next is off and previous
            // is on.
            if (this.btnItemrendom_button_check)
            {
                this.image_next_btn.IsEnabled = true;
                this.image_prev_btn.IsEnabled = true;
            }
            else
            {
                if ((this.next_index + 1) <= (this.queueList.Count - 1))
                {
                    this.Control_bottom.set_next_prev_btn(this.queueList.Count, this.next_index);
                    this.image_next_btn.IsEnabled = true;
                }
                else
                {
                    this.image_next_btn.IsEnabled = false;
                }
                if ((this.next_index - 1) >= 0)
                {
                    this.Control_bottom.set_next_prev_btn(this.queueList.Count, this.next_index);
                    this.image_prev_btn.IsEnabled = true;
                }
                else
                {
                    this.image_prev_btn.IsEnabled = false;
                }
            }
            // Writes ObjectType 1 to the registry for an image entry and 0 for any other; any
            // failure, including an index of -1, is ignored.
            try
            {
                if (this.queueList[this.next_index].type == LibraryObjectType.ImageItem)
                {
                    regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "ObjectType", 1);
                }
                else
                {
                    regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "ObjectType", 0);
                }
            }
            catch
            {
            }
            // For non-image media: when the player reports no duration, the label shows the
            // entry's stored duration cut at '.'. When the entry has no usable duration, it takes
            // the player's duration and the playlist total is computed again.
            if (this.image_type != 1)
            {
                try
                {
                    string label_durationstring;
                    if ((int)this.m_Player.Duration <= 0)
                    {
                        this.next_index = this.queueList.IndexOf(this.Currentlib);
                        int num14 = this.queueList[this.next_index].duration.LastIndexOf('.');
                        if (num14 > 0)
                        {
                            label_durationstring = this.queueList[this.next_index].duration.Substring(0, num14);
                        }
                        else
                        {
                            label_durationstring = this.queueList[this.next_index].duration;
                        }
                        this.label_duration.Content = label_durationstring;
                    }
                    if ((this.queueList[this.next_index].duration == "") || (this.queueList[this.next_index].duration == null) || (this.queueList[this.next_index].duration == "0:00:00"))
                    {
                        this.queueList[this.next_index].duration = system_io.duration_info((int)this.m_Player.Duration);
                        // Rebinding and refreshing make the list show the duration just filled in.
                        this.playlist_listView1.ItemsSource = this.queueList;
                        this.playlist_listView1.Items.Refresh();
                        this.sumres = 0.0;
                        // Recomputes the total into sumres. Images count as zero and have their
                        // duration blanked. Entries with no duration are measured from the file at
                        // ContentURL through fileatt.file_duration. All other entries parse their
                        // stored duration, and entries that fail are skipped.
                        foreach (LibraryContainer container4 in this.playlist_listView1.Items)
                        {
                            string s = null;
                            if (container4.Type.ToString().Contains("Image"))
                            {
                                container4.Duration = "";
                            }
                            else if ((container4.duration == "") || (container4.duration == null))
                            {
                                try
                                {
                                    string filepath = container4.ContentURL;
                                    string fileduration = fileatt.file_duration(filepath);
                                    if (fileduration != "")
                                    {
                                        int num15 = fileduration.LastIndexOf('.');
                                        if (num15 > 0)
                                        {
                                            s = fileduration.Substring(0, num15);
                                        }
                                        else
                                        {
                                            s = fileduration;
                                        }
                                        if (s != "")
                                        {
                                            DateTime time2 = Convert.ToDateTime(s);
                                            double num16 = time2.TimeOfDay.TotalSeconds;
                                            double num17 = time2.TimeOfDay.TotalMinutes;
                                            double num18 = time2.TimeOfDay.TotalHours;
                                            this.sumres += num16;
                                        }
                                    }
                                    // The measured length is added to the total but not stored on
                                    // the entry, and continue skips the stored-duration parse
                                    // below.
                                    continue;
                                }
                                catch
                                {
                                    continue;
                                }
                            }
                            try
                            {
                                int num19 = container4.Duration.LastIndexOf('.');
                                if (num19 > 0)
                                {
                                    s = container4.Duration.Substring(0, num19);
                                }
                                else
                                {
                                    s = container4.Duration;
                                }
                                if (s != "")
                                {
                                    DateTime time3 = Convert.ToDateTime(s);
                                    double num20 = time3.TimeOfDay.TotalSeconds;
                                    double num21 = time3.TimeOfDay.TotalMinutes;
                                    double num22 = time3.TimeOfDay.TotalHours;
                                    this.sumres += num20;
                                }
                            }
                            catch
                            {
                            }
                        }
                        // Truncated, made non-negative and formatted the same way as the first
                        // total, then passed to allCheck_count.
                        this.sumres = Math.Truncate(this.sumres);
                        int num23 = Convert.ToInt32(Math.Abs(this.sumres));
                        string playlistdurationString = system_io.duration_info(num23);
                        this.allCheck_count(this.Pl_allSelect_item, this.playlist_listView1.Items.Count, this.locItems, playlistdurationString);
                    }
                }
                catch(Exception ex) {
                    LOG.write("bw_bworker_playing Exception ..", ex.ToString());
                }
            }
            // Volume comes from the registry value dmr_volume, with 50 passed as the fallback
            // argument.
            this.slider_volume.Value = regedit_io.fctGetReg(@"GALRALIO\SELSALIO Smart Share", "dmr_volume", 50);
            if (this.image_type != 1)
            {
                // With a duration of zero or less, both sliders get their unknown styles, the seek
                // range is fixed at 0 of 10 and seeking is disabled. dispatchTimer is stopped, and
                // Control_bottom's position and duration are set to 0.
                if ((int)this.m_Player.Duration <= 0)
                {
                    this.slider_volume.Style = (Style)base.FindResource("silder_2");
                    this.slider_seek_video.Style = (Style)base.FindResource("silder_unknow");
                    this.slider_seek_video.Value = 0.0;
                    this.slider_seek_video.Maximum = 10.0;
                    this.slider_seek_video.IsEnabled = false;
                    this.dispatchTimer.Stop();
                    this.next_index = this.queueList.IndexOf(this.Currentlib);
                    if (this.next_index > -1)
                    {
                        string durationstring;
                        int num26 = this.queueList[this.next_index].duration.LastIndexOf('.');
                        if (num26 > 0)
                        {
                            durationstring = this.queueList[this.next_index].duration.Substring(0, num26);
                        }
                        else
                        {
                            durationstring = this.queueList[this.next_index].duration;
                        }
                        // Unlike the earlier parses, this one has no catch, so a stored duration
                        // that Convert.ToDateTime rejects propagates out of the method.
                        DateTime time4 = Convert.ToDateTime(durationstring);
                        double num27 = time4.TimeOfDay.TotalSeconds;
                        double num28 = time4.TimeOfDay.TotalMinutes;
                        double num29 = time4.TimeOfDay.TotalHours;
                        double num30 = Math.Truncate(num27);
                        int num31 = Convert.ToInt32(Math.Abs(num30));
                        system_io.duration_info(num31);
                        this.wpf_slider_value = 0;
                        this.Control_bottom.postion = this.wpf_slider_value;
                        this.Control_bottom.duration = 0;
                    }
                    return;
                }
                // Known duration: normal slider styles, volume, mute and seek enabled, and
                // dispatchTimer started before returning.
                this.slider_volume.Style = (Style)base.FindResource("silder_2");
                this.slider_seek_video.Style = (Style)base.FindResource("silder");
                this.slider_volume.IsEnabled = true;
                this.image_mute_btn.IsEnabled = true;
                this.slider_seek_video.IsEnabled = true;
                this.dispatchTimer.Start();
                return;
            }
            // Only images reach this point. The controls are first enabled as for other media;
            // then volume and mute are disabled. The current volume is saved to dmr_volume before
            // the slider drops to 0, so the earlier level stays in the registry.
            this.slider_volume.Style = (Style)base.FindResource("silder_2");
            this.slider_seek_video.Style = (Style)base.FindResource("silder");
            this.slider_volume.IsEnabled = true;
            this.image_mute_btn.IsEnabled = true;
            this.slider_seek_video.IsEnabled = true;
            this.dispatchTimer.Start();
            if (this.image_type == 1)
            {
                this.slider_volume.IsEnabled = false;
                this.image_mute_btn.IsEnabled = false;
                this.slider_volume.Style = (Style)base.FindResource("silder_2unknow");
                int num32 = (int)this.slider_volume.Value;
                this.slider_volume.Value = 0.0;
                regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "dmr_volume", num32);
            }
		}
		
		/// <summary>
		/// Resets the position display and finds the current entry, then chooses what to play next
		/// from the flags: random only, repeat only, repeat with random, single repeat, or none.
		/// The first three branches each require single repeat to be off, so single repeat
		/// overrides them. Every branch that starts playback returns right after. The reset block
		/// at the end is reached only when the plain next-item path throws, which is what happens
		/// at the end of the queue.
		/// </summary>
		private void AllStop()
		{
			this.host_mousermove_load.Visibility = Visibility.Hidden;
            this.dispatchTimer.Stop();
            this.timer_image_check = 0;
            this.playstatechange_playing_flag = 0;
            this.label_position.Content = "0:00:00";
            this.slider_seek_video.Value = 0.0;
            this.main_title.Text = "";
            this.label_duration.Content = "0:00:00";
            foreach (LibraryContainer container2 in this.playlist_listView1.Items)
            {
                if (container2.FontColor == "2")
                {
                    this.Currentlib = container2;
                    if (container2.type == LibraryObjectType.VideoItem)
                    {
                        this.Media_TYPE_value = Const_VideoValue;
                        continue;
                    }
                    if (container2.type == LibraryObjectType.ImageItem)
                    {
                        this.Media_TYPE_value = Const_ImageValue;
                        this.image_type = 1;
                        continue;
                    }
                    if (container2.type == LibraryObjectType.AudioItem)
                    {
                        this.Media_TYPE_value = Const_AudioValue;
                    }
                }
            }
            this.next_index = this.queueList.IndexOf(this.Currentlib);
            // image_type is cleared after the loop, so the value the loop set does not survive;
            // each branch sets it to 1 again only when the item it plays is an image.
            this.image_type = 0;
            // Random only. The candidates are entries whose shuffle_playing is not 1; an entry
            // gets 1 when a random branch plays it, so candidates are those not yet played in this
            // shuffle round.
            if (((!this.btnItemrepeat_button_check && this.btnItemrendom_button_check) && !this.btnitemrepeat_button_singel_check))
            {
                List<int> list = new List<int>();
                for (int i = 0; i < this.queueList.Count; i++)
                {
                    if (this.queueList[i].shuffle_playing != 1)
                    {
                        list.Add(i);
                    }
                }
                // When every entry has played, the round ends. All flags and highlights reset,
                // entry 0 is marked current and selected, Last_playURL is cleared, and nothing is
                // played.
                if (list.Count == 0)
                {
                    foreach (LibraryContainer container3 in this.playlist_listView1.Items)
                    {
                        container3.IsChecked = false;
                        container3.FontColor = "0";
                        container3.shuffle_playing = 0;
                    }
                    this.queueList[0].IsChecked = false;
                    this.queueList[0].FontColor = "2";
                    this.main_title.Text = this.queueList[0].Title;
                    this.Last_playURL = null;
                    this.playlist_listView1.SelectedIndex = 0;
                    this.playlist_listView1.ScrollIntoView(this.playlist_listView1.SelectedItem);
                    return;
                }
                try
                {
                    int num5;
                    // random.Next(list.Count) picks a position in the candidate list, which is
                    // then mapped to a queue index; with candidates {0, 3, 5}, a draw of 2 plays
                    // entry 5.
                    Random random = new Random();
                    num5 = random.Next(list.Count);
                    num5 = list[num5];
                    int num6 = 0;
                    // The media type code for DoPlay follows the entry type, and any other type
                    // leaves it 0. A video with a subtitle path also starts bworker.
                    if (this.queueList[num5].Type == LibraryObjectType.AudioItem)
                    {
                        num6 = Const_AudioValue;
                    }
                    else if (this.queueList[num5].Type == LibraryObjectType.ImageItem)
                    {
                        num6 = Const_ImageValue;
                        this.image_type = 1;
                    }
                    else if (this.queueList[num5].Type == LibraryObjectType.VideoItem)
                    {
                        num6 = Const_VideoValue;
                        if (this.queueList[num5].SubTitlePath != null)
                        {
                            this.public_webdownpathURL = this.queueList[num5].SubTitlePath;
                            this.bworker.RunWorkerAsync();
                        }
                    }
                    this.main_title.Text = this.queueList[num5].Title;
                    foreach (LibraryContainer container5 in this.playlist_listView1.Items)
                    {
                        container5.FontColor = "0";
                    }
                    this.playlist_listView1.SelectedIndex = num5;
                    this.playlist_listView1.ScrollIntoView(this.playlist_listView1.SelectedItem);
                    // When select-all is checked, the entry's checkbox is left as it is; otherwise
                    // it is cleared. Either way the entry gets the current mark.
                    bool? isChecked = this.AllCheck.IsChecked;
                    if ((isChecked.GetValueOrDefault() && isChecked.HasValue))
                    {
                        this.queueList[num5].FontColor = "2";
                    }
                    else
                    {
                        this.queueList[num5].IsChecked = false;
                        this.queueList[num5].FontColor = "2";
                    }
                    this.queueList[num5].shuffle_playing = 1;
                    this.Last_playURL = this.queueList[num5].ContentURL;
                    this.Last_mediaType = num6;
                    // DoPlay is called a second time with the same arguments when its first result
                    // is RESULT.NEED_CHECK_STATUS (10).
                    if (RESULT.NEED_CHECK_STATUS == this.m_Player.DoPlay(this.queueList[num5].ContentURL, num6))
                    {
                        this.m_Player.DoPlay(this.queueList[num5].ContentURL, num6);
                    }
                    // After every play started in this method, the registry value set_control_btn
                    // and Control_bottom.control_btn are both set to 1.
                    regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 1);
                    this.Control_bottom.control_btn = 1;
                    LOG.write("play random url", this.Last_playURL.ToString());
                    return;
                }
                catch(Exception ex) {
                    LOG.write("play stop after random Exception", ex.ToString());
                    return;
                }
            }
            // Repeat only: after the last entry playback wraps to entry 0; otherwise it moves to
            // next_index + 1. In a four-item queue, index 3 wraps to 0 and index 1 goes to 2.
            if (((this.btnItemrepeat_button_check && !this.btnItemrendom_button_check) && !this.btnitemrepeat_button_singel_check))
            {
                this.next_index = this.queueList.IndexOf(this.Currentlib);
                if (this.next_index == (this.queueList.Count - 1))
                {
                    try
                    {
                        int num7 = 0;
                        if (this.queueList[0].Type == LibraryObjectType.AudioItem)
                        {
                            num7 = Const_AudioValue;
                        }
                        else if (this.queueList[0].Type == LibraryObjectType.ImageItem)
                        {
                            num7 = Const_ImageValue;
                            this.image_type = 1;
                        }
                        else if (this.queueList[0].Type == LibraryObjectType.VideoItem)
                        {
                            num7 = Const_VideoValue;
                            if (this.queueList[0].SubTitlePath != null)
                            {
                                this.public_webdownpathURL = this.queueList[0].SubTitlePath;
                                this.bworker.RunWorkerAsync();
                            }
                        }
                        this.main_title.Text = this.queueList[0].Title;
                        // All checkboxes and highlights are cleared before entry 0 is marked, so
                        // only entry 0 carries FontColor "2".
                        foreach (LibraryContainer container6 in this.playlist_listView1.Items)
                        {
                            container6.IsChecked = false;
                            container6.FontColor = "0";
                        }
                        this.playlist_listView1.SelectedIndex = 0;
                        this.playlist_listView1.ScrollIntoView(this.playlist_listView1.SelectedItem);
                        this.queueList[0].IsChecked = false;
                        this.queueList[0].FontColor = "2";
                        this.Last_playURL = this.queueList[0].ContentURL;
                        this.Last_mediaType = num7;
                        this.m_Player.DoPlay(this.queueList[0].ContentURL, num7);
                        regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 1);
                        this.Control_bottom.control_btn = 1;
                        LOG.write("play repeat url", this.Last_playURL.ToString());
                        return;
                    }
                    catch(Exception ex) {
                        LOG.write("play stop after repeat Exception", ex.ToString());
                        return;
                    }
                }
                try
                {
                    int num8 = 0;
                    if (this.queueList[this.next_index + 1].Type == LibraryObjectType.AudioItem)
                    {
                        num8 = Const_AudioValue;
                    }
                    else if (this.queueList[this.next_index + 1].Type == LibraryObjectType.ImageItem)
                    {
                        num8 = Const_ImageValue;
                        this.image_type = 1;
                    }
                    else if (this.queueList[this.next_index + 1].Type == LibraryObjectType.VideoItem)
                    {
                        num8 = Const_VideoValue;
                        if (this.queueList[this.next_index + 1].SubTitlePath != null)
                        {
                            this.public_webdownpathURL = this.queueList[this.next_index + 1].SubTitlePath;
                            this.bworker.RunWorkerAsync();
                        }
                    }
                    this.main_title.Text = this.queueList[this.next_index + 1].Title;
                    // Only the finished entry and the next one are updated here, not the whole
                    // list.
                    this.queueList[this.next_index].IsChecked = false;
                    this.queueList[this.next_index].FontColor = "0";
                    this.playlist_listView1.SelectedIndex = this.next_index + 1;
                    this.playlist_listView1.ScrollIntoView(this.playlist_listView1.SelectedItem);
                    this.queueList[this.next_index + 1].IsChecked = false;
                    this.queueList[this.next_index + 1].FontColor = "2";
                    this.Last_playURL = this.queueList[this.next_index + 1].ContentURL;
                    this.Last_mediaType = num8;
                    this.m_Player.DoPlay(this.queueList[this.next_index + 1].ContentURL, num8);
                    regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 1);
                    this.Control_bottom.control_btn = 1;
                    LOG.write("play repeat url", this.Last_playURL.ToString());
                    return;
                }
                catch(Exception ex) {
                    LOG.write("play stop after repeat Exception", ex.ToString());
                    return;
                }
            }
            // Repeat with random picks candidates the same way as random only. When every entry
            // has played, the flags are reset and a draw over the whole queue starts a new round
            // instead of stopping.
            if (((this.btnItemrepeat_button_check && this.btnItemrendom_button_check) && !this.btnitemrepeat_button_singel_check))
            {
                List<int> list2 = new List<int>();
                int num9 = 0;
                while (num9 < this.queueList.Count)
                {
                    if (this.queueList[num9].shuffle_playing != 1)
                    {
                        list2.Add(num9);
                    }
                    num9++;
                }
                if (list2.Count == 0)
                {
                    foreach (LibraryContainer container7 in this.playlist_listView1.Items)
                    {
                        container7.IsChecked = false;
                        container7.FontColor = "0";
                        container7.shuffle_playing = 0;
                    }
                    try
                    {
                        int num11;
                        Random random2 = new Random();
                        // The draw covers the full queue, so the entry that just finished can be
                        // picked again.
                        num11 = random2.Next(this.queueList.Count);
                        int num12 = 0;
                        if (this.queueList[num11].Type == LibraryObjectType.AudioItem)
                        {
                            num12 = Const_AudioValue;
                        }
                        else if (this.queueList[num11].Type == LibraryObjectType.ImageItem)
                        {
                            num12 = Const_ImageValue;
                            this.image_type = 1;
                        }
                        else if (this.queueList[num11].Type == LibraryObjectType.VideoItem)
                        {
                            num12 = Const_VideoValue;
                            if (this.queueList[num11].SubTitlePath != null)
                            {
                                this.public_webdownpathURL = this.queueList[num11].SubTitlePath;
                                this.bworker.RunWorkerAsync();
                            }
                        }
                        this.main_title.Text = this.queueList[num11].Title;
                        foreach (LibraryContainer container8 in this.playlist_listView1.Items)
                        {
                            container8.FontColor = "0";
                        }
                        this.playlist_listView1.SelectedIndex = num11;
                        this.playlist_listView1.ScrollIntoView(this.playlist_listView1.SelectedItem);
                        // The same rule as in the random-only branch: the checkbox is cleared only
                        // when select-all is not checked.
                        bool? nullable2 = this.AllCheck.IsChecked;
                        if (!nullable2.GetValueOrDefault() || !nullable2.HasValue)
                        {
                            this.queueList[num11].IsChecked = false;
                        }
                        this.queueList[num11].FontColor = "2";
                        this.queueList[num11].shuffle_playing = 1;
                        this.Last_playURL = this.queueList[num11].ContentURL;
                        this.Last_mediaType = num12;
                        if (RESULT.NEED_CHECK_STATUS == this.m_Player.DoPlay(this.queueList[num11].ContentURL, num12))
                        {
                            this.m_Player.DoPlay(this.queueList[num11].ContentURL, num12);
                        }
                        regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 1);
                        this.Control_bottom.control_btn = 1;
                        LOG.write("play repeat and random url", this.Last_playURL.ToString());
                        return;
                    }
                    catch (Exception ex) {
                        LOG.write("play stop after repeat&random Exception", ex.ToString());
                        return;
                    }
                }
                try
                {
                    int num13;
                    int num14;
                    Random random4 = new Random();
                    num13 = 0;
                    num14 = random4.Next(list2.Count);
                    num14 = list2[num14];
                    if (this.queueList[num14].Type == LibraryObjectType.AudioItem)
                    {
                        num13 = Const_AudioValue;
                    }
                    else if (this.queueList[num14].Type == LibraryObjectType.ImageItem)
                    {
                        num13 = Const_ImageValue;
                        this.image_type = 1;
                    }
                    else if (this.queueList[num14].Type == LibraryObjectType.VideoItem)
                    {
                        num13 = Const_VideoValue;
                        if (this.queueList[num14].SubTitlePath != null)
                        {
                            this.public_webdownpathURL = this.queueList[num14].SubTitlePath;
                            this.bworker.RunWorkerAsync();
                        }
                    }
                    this.main_title.Text = this.queueList[num14].Title;
                    foreach (LibraryContainer container9 in this.playlist_listView1.Items)
                    {
                        container9.FontColor = "0";
                    }
                    this.playlist_listView1.SelectedIndex = num14;
                    this.playlist_listView1.ScrollIntoView(this.playlist_listView1.SelectedItem);
                    bool? nullable3 = this.AllCheck.IsChecked;
                    if (!nullable3.GetValueOrDefault() || !nullable3.HasValue)
                    {
                        this.queueList[num14].IsChecked = false;
                    }
                    this.queueList[num14].FontColor = "2";
                    this.queueList[num14].shuffle_playing = 1;
                    this.Last_playURL = this.queueList[num14].ContentURL;
                    this.Last_mediaType = num13;
                    if (RESULT.NEED_CHECK_STATUS == this.m_Player.DoPlay(this.queueList[num14].ContentURL, num13))
                    {
                        this.m_Player.DoPlay(this.queueList[num14].ContentURL, num13);
                    }
                    regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 1);
                    this.Control_bottom.control_btn = 1;
                    LOG.write("play repeat and random url", this.Last_playURL.ToString());
                    return;
                }
                catch (Exception ex) {
                    LOG.write("play stop after repeat&random Exception", ex.ToString());
                    return;
                }
            }
            // Single repeat replays the current entry. If Currentlib is not in the queue, the
            // index is -1, the indexer throws and the catch returns without playing.
            if (this.btnitemrepeat_button_singel_check)
            {
                this.next_index = this.queueList.IndexOf(this.Currentlib);
                try
                {
                    int num15 = 0;
                    if (this.queueList[this.next_index].Type == LibraryObjectType.AudioItem)
                    {
                        num15 = Const_AudioValue;
                    }
                    else if (this.queueList[this.next_index].Type == LibraryObjectType.ImageItem)
                    {
                        num15 = Const_ImageValue;
                        this.image_type = 1;
                    }
                    else if (this.queueList[this.next_index].Type == LibraryObjectType.VideoItem)
                    {
                        num15 = Const_VideoValue;
                        if (this.queueList[this.next_index].SubTitlePath != null)
                        {
                            this.public_webdownpathURL = this.queueList[this.next_index].SubTitlePath;
                            this.bworker.RunWorkerAsync();
                        }
                    }
                    this.playlist_listView1.SelectedIndex = this.next_index;
                    this.playlist_listView1.ScrollIntoView(this.playlist_listView1.SelectedItem);
                    this.main_title.Text = this.queueList[this.next_index].Title;
                    this.queueList[this.next_index].IsChecked = false;
                    this.queueList[this.next_index].FontColor = "2";
                    this.Last_playURL = this.queueList[this.next_index].ContentURL;
                    this.Last_mediaType = num15;
                    this.m_Player.DoPlay(this.queueList[this.next_index].ContentURL, num15);
                    regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 1);
                    this.Control_bottom.control_btn = 1;
                    LOG.write("play singel repeat url", this.Last_playURL.ToString());
                    return;
                    }
                catch
                {
                    return;
                }
            }
            // No mode: plays the following entry; with next_index at -1 that is entry 0. At the
            // last entry queueList[next_index + 1] throws, and the empty catch drops through to
            // the reset below.
            this.next_index = this.queueList.IndexOf(this.Currentlib);
            try
            {
                int num16 = 0;
                if (this.queueList[this.next_index + 1].Type == LibraryObjectType.AudioItem)
                {
                    num16 = Const_AudioValue;
                }
                else if (this.queueList[this.next_index + 1].Type == LibraryObjectType.ImageItem)
                {
                    num16 = Const_ImageValue;
                    this.image_type = 1;
                }
                else if (this.queueList[this.next_index + 1].Type == LibraryObjectType.VideoItem)
                {
                    num16 = Const_VideoValue;
                    if (this.queueList[this.next_index + 1].SubTitlePath != null)
                    {
                        try
                        {
                            this.public_webdownpathURL = this.queueList[this.next_index + 1].SubTitlePath;
                            this.bworker.RunWorkerAsync();
                        }
                        catch
                        {
                        }
                    }
                }
                // set_next_prev_btn receives the index of the entry that just finished, not the
                // one about to play.
                this.Control_bottom.set_next_prev_btn(this.queueList.Count, this.next_index);
                this.playlist_listView1.SelectedIndex = this.next_index + 1;
                this.playlist_listView1.ScrollIntoView(this.playlist_listView1.SelectedItem);
                this.main_title.Text = this.queueList[this.next_index + 1].Title;
                this.queueList[this.next_index].IsChecked = false;
                this.queueList[this.next_index].FontColor = "0";
                this.queueList[this.next_index + 1].IsChecked = false;
                this.queueList[this.next_index + 1].FontColor = "2";
                this.Last_playURL = this.queueList[this.next_index + 1].ContentURL;
                this.Last_mediaType = num16;
                this.m_Player.DoPlay(this.queueList[this.next_index + 1].ContentURL, num16);
                regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 1);
                this.Control_bottom.control_btn = 1;
                LOG.write("play end to next", this.Last_playURL.ToString());
                return;
            }
            catch
            {
            }
            // End of the queue: every flag and highlight is reset and entry 0 is marked current
            // and selected but not played. Last_playURL is cleared, and next is enabled only when
            // the queue holds more than one entry.
            foreach (LibraryContainer container10 in this.playlist_listView1.Items)
            {
                container10.IsChecked = false;
                container10.FontColor = "0";
                container10.shuffle_playing = 0;
            }
            this.queueList[0].IsChecked = false;
            this.queueList[0].FontColor = "2";
            this.main_title.Text = this.queueList[0].Title;
            this.Last_playURL = null;
            this.playlist_listView1.SelectedIndex = 0;
            this.playlist_listView1.ScrollIntoView(this.playlist_listView1.SelectedItem);
            this.image_prev_btn.IsEnabled = false;
            this.image_next_btn.IsEnabled = false;
            if (this.queueList.Count > 1)
            {
                this.image_prev_btn.IsEnabled = false;
                this.image_next_btn.IsEnabled = true;
            }
            this.next_index = 0;
            this.Control_bottom.set_next_prev_btn(this.queueList.Count, this.next_index);
		}
		
		/// <summary>
		/// Hides host_mousermove_top and host_mousermove_down together.
		/// </summary>
		private void HideTopBottom()
		{
			this.host_mousermove_top.Visibility = Visibility.Hidden;
			this.host_mousermove_down.Visibility = Visibility.Hidden;
		}

		// Nested Types
		[StructLayout(LayoutKind.Sequential)]
		public struct MyPoint
		{
			/// <summary>
			/// Two 32-bit ints in sequential layout, matching the POINT that the User32 call writes
			/// into.
			/// </summary>
			public int x;
			public int y;
			public MyPoint(int _x, int _y)
			{
				this.x = _x;
				this.y = _y;
			}
		}
		/// <summary>
		/// P/Invoke wrapper: GetCursorPos fills the point with the cursor's screen coordinates and
		/// returns nonzero on success.
		/// </summary>
		private class MouseEvent
		{
			// Methods
			[DllImport("User32", EntryPoint="GetCursorPos")]
			public static extern int GetCursorPos(out MainWindow.MyPoint pt);
		}
		/// <summary>
		/// Pairs a checked state with display text; both are plain settable properties set by the
		/// constructor.
		/// </summary>
		public class CheckBoxListItem
		{
			// Properties
			public bool Checked { get; set; }
			public string Text { get; set; }
			
			// Methods
			public CheckBoxListItem(bool ch, string text)
			{
				this.Checked = ch;
				this.Text = text;
			}
		}
		
		/// <summary>
		/// Codes compared against DoPlay's result; AllStop repeats the call when it gets
		/// NEED_CHECK_STATUS. result and SUCCESS are both 0.
		/// </summary>
		public class RESULT
		{
			// Fields
			public const int FAILURE = -1;
			public const int NEED_CHECK_STATUS = 10;
			public const int result = 0;
			public const int SUCCESS = 0;
		}
		
		/// <summary>
		/// Distinct integer codes from 1 to 7 for transport states; the methods above read none of
		/// them.
		/// </summary>
		public class TRANSPORT_STATE
		{
			// Fields
			public const int NO_MEDIA_PRESENT = 7;
			public const int PAUSED_PLAYBACK = 4;
			public const int PAUSED_RECORDING = 5;
			public const int PLAYING = 2;
			public const int RECORDING = 6;
			public const int STOPPED = 1;
			public const int TRANSITIONING = 3;
		}
		public partial class MessageFilter : System.Windows.Forms.IMessageFilter
		{
			// Events
			public event MessageFilter.MessageFilterEventHandle MessageFilterEvent;
            
            // Methods
			public bool PreFilterMessage(ref System.Windows.Forms.Message m)
			{
				// Passes each message to the MessageFilterEvent subscribers and ignores anything
				// they throw. Message is a struct, so handlers get a copy and cannot change m.
				// Returning false lets the message go on to normal dispatch.
				try
				{
					if (this.MessageFilterEvent != null)
					{
						try
						{
							this.MessageFilterEvent(m);
						}
						catch
						{
						}
					}
				}
				catch
				{
				}
				return false;
			}

			// Nested Types
			public delegate void MessageFilterEventHandle(System.Windows.Forms.Message msg);
		}
	}
}
