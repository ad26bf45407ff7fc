/*
 * Connects a media renderer service (m_DMRServiceCtrl) to the window's player control (m_Player).
 * Remote Play, Pause, Stop, Seek, volume and mute calls drive the player and the UI, and player
 * state events are reported back to the service as transport states. UI changes go through
 * Dispatcher.Invoke, and follow-up work runs on BackgroundWorkers whose DoWork handlers marshal
 * back to the dispatcher as well. Shared fields tie the calls together: Renderer_Play sets
 * play_To_stop_check, Last_playURL, Last_mediaType and queueList, PlayerStateChange reads them for
 * PLAYING and ENDED, and Renderer_Stop resets them. A play list request is handled by its own
 * worker, which rebuilds queueList, totals the durations and starts the first item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;

using Microsoft.Win32;

using LibMediaRenderer;
using SmartShareDMR.Control;
using SmartShareDMR.Utils;

using MediaPlayerCtrl;

namespace SmartShareDMR
{
    public partial class MainWindow : Window
    {
        #region DegegateEvent Method Start

        /// <summary>
        /// Completion handler of the play list worker. It turns on cancellation support and
        /// requests cancellation on that worker, which is the same pattern the other completion
        /// handlers here use.
        /// </summary>
        private void DMRREQ_PLAYCONTENTLIST_BW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            DMRREQ_PLAYCONTENTLIST_BW.WorkerSupportsCancellation = true;
            DMRREQ_PLAYCONTENTLIST_BW.CancelAsync();
        }

        /// <summary>
        /// DoWork handler of bworker_playing. PlayerStateChange starts it once per playback, on the
        /// first PLAYING event while playstatechange_playing_flag is 0. The whole body runs on the
        /// UI thread through Dispatcher.Invoke, which blocks the worker thread until the delegate
        /// finishes. Any exception thrown inside the delegate comes back out of Invoke and is
        /// logged here.
        /// </summary>
        private void bw_bworker_playing(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThisDelegate(
                delegate
                {
                    // Check_State is set to false each time this playing update runs.
                    Check_State = false;

                    // Showing the pause button and hiding the play button marks the item as
                    // running in the control bar.
                    image_pause_btn.Visibility = Visibility.Visible;
                    image_play_btn.Visibility = Visibility.Hidden;

                    List<ToolTip_List_item> tooltip_list = new List<ToolTip_List_item>();
                    // The tooltip texts are reloaded for the current language in
                    // public_language_lan and applied by DMR_ToolTip. The empty list created on
                    // the line above is replaced by the returned list.
                    tooltip_list = this.language_io.ToolTip_list_item_menu(public_language_lan);
                    DMR_ToolTip(tooltip_list);
                    // AllChecked runs last: its pause button, duration, seek range, Currentlib
                    // and position timer are what the playing item shows.
                    AllChecked();
                }));
            }
            catch (Exception ex)
            {
                LOG.write("bw_bworker_playing ex", ex.ToString());
            }
        }
        /// <summary>
        /// Completion handler of bworker_playing. It enables cancellation and calls CancelAsync on
        /// the worker.
        /// </summary>
        private void bworker_playing_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bworker_playing.WorkerSupportsCancellation = true;
            bworker_playing.CancelAsync();
        }

        /// <summary>
        /// DoWork handler of bworker_play. PlayerStateChange starts it on ENDED when
        /// play_To_stop_check is not 1, right after AllStop. It loads the error widget page from
        /// the application's base directory into the web view on the UI thread.
        /// </summary>
        private void bw_bworker_play(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new ThisDelegate(
                delegate
                {
                    string str_movie = "true";
                    string widget_path = System.AppDomain.CurrentDomain.BaseDirectory + @"\widgets\dmrerror\dmrerror-bootstrap.html";
                    // The page gets "true" as its whole query string, so the Source ends in
                    // "dmrerror-bootstrap.html?true".
                    mywebview.Source = new Uri(widget_path + "?" + str_movie);
                }));
            }
            catch (Exception ex)
            {
                LOG.write("bw_bworker_play ex", ex.ToString());
            }
        }

        /// <summary>
        /// Completion handler of bworker_play. It enables cancellation and calls CancelAsync on the
        /// worker.
        /// </summary>
        private void bworker_play_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bworker_play.WorkerSupportsCancellation = true;
            bworker_play.CancelAsync();
        }

        /// <summary>
        /// DoWork handler of bworker, the subtitle worker. Callers set public_webdownpathURL before
        /// starting it, so that field must be set before RunWorkerAsync. The call runs on the UI
        /// thread. This handler has no try block, so an exception from the delegate reaches
        /// BackgroundWorker, which passes it to the completed handler in
        /// RunWorkerCompletedEventArgs.Error.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                new ThisDelegate(
            delegate
            {
                subPath.Playlist_double_click_subtitle(public_webdownpathURL, public_subpath);
            }));
        }

        /// <summary>
        /// Completion handler of the subtitle worker. It enables cancellation and calls CancelAsync
        /// on bworker.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bworker.WorkerSupportsCancellation = true;
            bworker.CancelAsync();
        }

        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        #endregion       

        #region Renderer init
        #region Renderer simple
        /// <summary>
        /// Any nonzero nMute mutes, and only 0 unmutes. For example, 2 mutes just as 1 does. The
        /// player and the mute toggle are changed together on the UI thread so they stay in step.
        /// It always returns 0.
        /// </summary>
        public int Renderer_SetMute(int nMute)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
            new ThisDelegate(
            delegate
            {
                if (nMute == 0)
                {
                    m_Player.Mute = false;
                    image_mute_btn.IsChecked = false;
                }
                else
                {
                    m_Player.Mute = true;
                    image_mute_btn.IsChecked = true;
                }
            }));
            return 0;
        }

        // Seek
        public int Renderer_Seek(uint time)
        {
            // The time value goes to the player unchanged, with no dispatcher call and no
            // transport state update.
            m_Player.DoSeek(time);
            return 0;

        }

        // 볼륨
        public int Renderer_SetVolume(int nVolume)
        {
            // Volume is written to the player and to the service on the calling thread. Only the
            // slider update is marshalled to the UI thread. It always returns 0.
            m_Player.Volume = nVolume;
            m_DMRServiceCtrl.Volume = nVolume;
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
            new ThisDelegate(
            delegate
            {
                slider_volume.Value = nVolume;
            }));
            return 0;
        }

        // GetVolume
        public int Renderer_GetVolume()
        {
            // The result goes to the caller through m_DMRServiceCtrl.Volume, which is set from the
            // player. The return value is always 0.
            m_DMRServiceCtrl.Volume = m_Player.Volume;
            return 0;
        }
        
        // PositionInfo
        public int Renderer_PositionInfo()
        {
            // Current position and duration are copied into the service. The (int) casts drop any
            // fractional part, so a position of 12.9 is reported as 12.
            m_DMRServiceCtrl.PlaySecond = ((int)m_Player.Position);
            m_DMRServiceCtrl.Duration = ((int)m_Player.Duration);

            return 0;
        }
        // PositionInfo
        public int Renderer_PositionInfo_1()
        {
            // Unlike Renderer_PositionInfo, this updates only the position and returns it instead
            // of 0.
            m_DMRServiceCtrl.PlaySecond = ((int)m_Player.Position);
            return m_DMRServiceCtrl.PlaySecond;
        }

        // Stop
        public int Renderer_Stop()
        {
            // Clearing play_To_stop_check makes a later ENDED state go on in the window's play list
            // and show the error page instead of only reporting the end to the service.
            play_To_stop_check = 0;
            // Order of the stop: the player stops first, then the service is told STOPPED, then
            // the position timer and the flags are reset.
            m_Player.DoStop();
            m_DMRServiceCtrl.SetChangedStateTransport(TRANSPORT_STATE.STOPPED);

            dispatchTimer.Stop();
            // playstatechange_playing_flag goes back to 0 so that the next PLAYING event starts
            // bworker_playing again.
            timer_image_check = 0;
            playstatechange_playing_flag = 0;
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
            new ThisDelegate(
            delegate
            {
                image_pause_btn.Visibility = Visibility.Hidden;
                image_play_btn.Visibility = Visibility.Visible;

                // The loading overlay is hidden, and the position label and seek slider return to
                // the start. Renderer_Play later reads that "0:00:00" label to choose a new play
                // over a resume.
                host_mousermove_load.Visibility = Visibility.Hidden;

                label_position.Content = ("0:00:00");
                slider_seek_video.Value = 0;
            }));

            return 0;
        }
        #endregion

        #region Player_event
        /// <summary>
        /// Handles player state events. PlayerStateChange_check is cleared on every event before
        /// the switch. The ENDED and READY branches marshal their work through the dispatcher. The
        /// other branches act on the calling thread.
        /// </summary>
        private void PlayerStateChange(object sender, MediaPlayerCtrl.EventStateChangeEvent e)
        {
            PlayerStateChange_check = false;
            switch (e.newState)
            {
                case PlayerState.PlayerState_UNDEFINED: LOG.write("PlayerStateChange UNDEFINED", "UNDEFINED"); break;
                case PlayerState.PlayerState_STOPPED:
                    LOG.write("PlayerStateChange STOPPED", "STOPPED");
                    // Control button state 3 is written both to the registry and to
                    // Control_bottom. PAUSED writes 2 and Renderer_Play writes 1, so 1, 2 and 3
                    // follow playing, paused and stopped in this code.
                    this.regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 3);
                    Control_bottom.control_btn = 3;
                    // Stopping dispatchTimer stops the periodic position updates. Next and
                    // previous are enabled again once nothing is playing.
                    dispatchTimer.Stop();
                    play_to_check_start = false;
                    host_mousermove_load.Visibility = Visibility.Hidden;
                    image_pause_btn.Visibility = Visibility.Hidden;
                    image_play_btn.Visibility = Visibility.Visible;
                    image_next_btn.IsEnabled = true;
                    image_prev_btn.IsEnabled = true;

                    slider_seek_video.Value = 0;
                    label_position.Content = ("0:00:00");
                    // The label and slider reset and the cleared playing flag make the next Play
                    // start fresh, and they let the playing worker run again.
                    playstatechange_playing_flag = 0;
                    PlayerStateChange_check = false;

                    break;
                case PlayerState.PlayerState_PAUSED:
                    // Pause only stops the timer and records state 2 here. Renderer_Pause switches
                    // the buttons itself.
                    dispatchTimer.Stop();
                    this.regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 2);
                    Control_bottom.control_btn = 2;
                    break;
                case PlayerState.PlayerState_PLAYING:
                    // The playing worker starts only if the service accepts the PLAYING state
                    // (result 0) and the flag is still 0. The flag is set to 1 before
                    // RunWorkerAsync, so later PLAYING events, such as those after buffering,
                    // don't start the busy worker again. Renderer_Stop, STOPPED and the play list
                    // worker reset the flag.
                    if (m_DMRServiceCtrl.SetChangedStateTransport(TRANSPORT_STATE.PLAYING) == 0)
                    {
                        LOG.write("PlayerStateChange PLAYING", "PLAYING");
                        PlayerStateChange_check = false;
                        if (playstatechange_playing_flag == 0)
                        {
                            playstatechange_playing_flag = 1;
                            bworker_playing.RunWorkerAsync();
                        }
                    }
                    break;
                case PlayerState.PlayerState_BUFFERING:
                    LOG.write("PlayerStateChange BUFFERING", "BUFFERING");
                    break;
                case PlayerState.PlayerState_WAITING:
                    LOG.write("PlayerStateChange WAITING", "WAITING");
                    break;
                case PlayerState.PlayerState_ENDED:
                    // Runs on the UI thread because AllStop and the worker start act on the
                    // window's play list and web view.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new ThisDelegate(
                    delegate
                    {
                        // play_To_stop_check is 1 after a remote Play and 0 after Renderer_Stop.
                        // At the end of a remote-started item, the end is only reported through
                        // TransportState. Otherwise AllStop goes on in the window's play list and
                        // the worker loads the error page into the web view.
                        if (play_To_stop_check == 1)
                        {
                            play_to_check_start = false;
                            m_DMRServiceCtrl.TransportState = TRANSPORT_STATE.STOPPED;
                        }
                        else
                        {
                            play_to_check_start = false;
                            AllStop();
                            bworker_play.RunWorkerAsync();
                        }
                    }));
                    break;
                case PlayerState.PlayerState_TRANSITIONING: LOG.write("PlayerStateChange TRANSITIONING", "TRANSITIONING"); break;
                case PlayerState.PlayerState_READY:
                    // READY is handled on the UI thread. The whole body sits in a try block whose
                    // empty catch lets failures pass silently.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new ThisDelegate(
                    delegate
                    {
                        try
                        {
                            // Last_mediaType is set by Renderer_Play or the play list worker
                            // before DoPlay. Only video shows the centered loading overlay.
                            if (Last_mediaType == Const_VideoValue)
                            {
                                host_mousermove_load.Visibility = Visibility.Visible;
                                host_mousermove_load.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                                play_to_check_start = false;
                            }

                            // Playlist_Add_Mod_Timer starts on READY for every media type.
                            Playlist_Add_Mod_Timer.Start();

                            try
                            {
                                // Hiding error_info has its own empty catch, so a failure there
                                // does not skip the READY log line.
                                error_info.Hide();
                            }
                            catch
                            {
                            }

                            LOG.write("PlayerStateChange :", "READY");
                        }
                        catch
                        {

                        }
                    }));
                    // This console line runs after Invoke has returned, outside the dispatcher
                    // delegate.
                    Console.WriteLine("PlayerStateChange : " + "READY");
                   
                    break;
                case PlayerState.PlayerState_RECONNECTING: LOG.write("PlayerStateChange RECONNECTING", "RECONNECTING"); break;
            }
        }
        #endregion

        // Pause
        public int Renderer_Pause()
        {
            // The service transport state is set and reported before the player pauses.
            m_DMRServiceCtrl.SetChangedStateTransport(TRANSPORT_STATE.PAUSED_PLAYBACK);
            m_Player.DoPause();
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
            new ThisDelegate(
            delegate
            {
                image_pause_btn.Visibility = Visibility.Hidden;
                image_play_btn.Visibility = Visibility.Visible;
            }));
            return 0;
        }

        /// <summary>
        /// Each call truncates the player position to whole seconds, stores it in PlaySecond and
        /// reports it to the service through SetChangedStatePosition.
        /// </summary>
        private void Timer_Play(Object myObj, EventArgs myEventArgs)
        {
            m_DMRServiceCtrl.PlaySecond = ((int)m_Player.Position);
            m_DMRServiceCtrl.SetChangedStatePosition(m_DMRServiceCtrl.PlaySecond);
        }
        #endregion

        #region Renderer transport
        /// <summary>
        /// new string(sbyte*) reads each buffer up to its first zero byte. The size arguments do
        /// not limit the reads. The transport state is then set straight to PLAYING without
        /// touching the player.
        /// </summary>
        public unsafe int Renderer_SetAVTransportURI(sbyte* uri, int uri_size, sbyte* metadata, int data_size)
        {
            string str_uri = new string(uri);
            string meatdata_value = new string(metadata);
            m_DMRServiceCtrl.TransportState = TRANSPORT_STATE.PLAYING;

            return 0;
        }
        /// <summary>
        /// Handles a remote play request through three paths. If the position label shows "0:00:00"
        /// and the URI differs from Last_playURL, the metadata is parsed, the item is queued and
        /// playback starts. If the label shows "0:00:00" and the URI is the same, Last_playURL is
        /// replayed. Any other label value resumes the paused item. It returns -1 only for an
        /// unknown upnp class, and 0 otherwise.
        /// </summary>
        public unsafe int Renderer_Play(sbyte* uri, int uri_size, sbyte* metadata, int data_size)
        {
            LOG.write("Rendere_init", "Rendere_init");

            // play_To_stop_check = 1 makes a later ENDED event only report STOPPED to the service.
            // image_type becomes 1 again only for image items. sumres is cleared so the play list
            // total is summed afresh.
            play_To_stop_check = 1;
            image_type = 0;
            sumres = 0;

            bool play_check = false;

            // UTF8Encoding(true, false) replaces invalid bytes in the metadata instead of
            // throwing. The metadata is decoded with an explicit length, while the URI relies on a
            // terminating zero byte.
            System.Text.UTF8Encoding convert_utf8 = new System.Text.UTF8Encoding(true, false);
            // The URI is read up to its terminating zero byte with the system's default code page.
            string str_uri = new string(uri);
            string str_meatadata = new string(metadata, 0, data_size, convert_utf8);

            try
            {
                // TRANSITIONING is reported before the window is shown and the play path is
                // chosen.
                m_DMRServiceCtrl.TransportState = TRANSPORT_STATE.TRANSITIONING;
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                new ThisDelegate(
                delegate
                {
                    host_mousermove_load.Visibility = Visibility.Hidden;

                    // With an empty play list the window is minimized before Show. The saved
                    // "WindowState" registry value then sets Maximized when it is 1 and Normal
                    // otherwise.
                    if (playlist_listView1.Items.Count <= 0)
                    {
                        this.WindowState = System.Windows.WindowState.Minimized;
                    }
                    this.Show();

                    int windowsstate = this.regedit_io.fctGetReg(@"GALRALIO\SELSALIO Smart Share", "WindowState", 0);
                    if (windowsstate == 1)
                    {
                        this.WindowState = System.Windows.WindowState.Maximized;
                    }
                    else
                    {
                        this.WindowState = System.Windows.WindowState.Normal;
                    }

                    // The cursor position is saved, the cursor moves to the window's top-left
                    // corner, and a left button down and up is sent there. Then the cursor returns
                    // to the saved point, all before Focus and Activate.
                    MyPoint myPoint;
                    MouseEvent.GetCursorPos(out myPoint);
                    System.Windows.Forms.Cursor.Position = new System.Drawing.Point((int)this.Left, (int)this.Top);
                    mouse_event(MOUSEEVENTF_LEFTDOWN, 0, 0, 0, 0);
                    mouse_event(MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
                    System.Windows.Forms.Cursor.Position = new System.Drawing.Point(myPoint.x, myPoint.y);

                    this.Focus();
                    Activate();
                    ShowActivated = true;

                    timer_image_check = 0;
                    slider_seek_video.Value = 0;

                }));

                // The position timer is stopped before the label is read. A label of "0:00:00"
                // means a new play, and any other value means resume. For example, an item paused
                // at 0:01:23 takes the resume path.
                dispatchTimer.Stop();
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                new ThisDelegate(
                delegate
                {
                    // Invoke is synchronous, so the play_check value set on the UI thread can be
                    // read once the call returns.
                    if (label_position.Content.ToString() == "0:00:00")
                    {
                        play_check = true;
                    }
                    else
                    {
                        play_check = false;
                    }
                }));
            }
            catch (Exception e)
            {
                LOG.write("Rendere_init ex", "" + e.ToString());
            }

            // If the try block above threw before the label check, play_check stays false and the
            // resume path runs.
            if (play_check == true)
            {
                try
                {
                    // Exact string comparison, query included. A URI that differs only in its
                    // query counts as a new item.
                    if (Last_playURL != str_uri)
                    {
                        m_DMRServiceCtrl.TransportState = TRANSPORT_STATE.TRANSITIONING;
                        int media_type = 0;
                        // The class is the 21-character slice right after "<upnp:class>", the
                        // length of "object.item.videoItem". The audio and image class names have
                        // the same length. For example,
                        // "<upnp:class>object.item.audioItem.musicTrack" yields
                        // "object.item.audioItem" and is played as audio.
                        if (str_meatadata.Length > 0)
                        {
                            int tagStart = str_meatadata.IndexOf("<upnp:class>") + "<upnp:class>".Length;
                            string doctype = str_meatadata.Substring(tagStart, "object.item.videoItem".Length);

                            // Any other class returns -1 at once. Nothing is played and the
                            // transport state stays TRANSITIONING.
                            if (doctype.Equals("object.item.videoItem", StringComparison.OrdinalIgnoreCase))
                            {
                                media_type = Const_VideoValue;
                                Media_TYPE_value = Const_VideoValue;
                            }
                            else if (doctype.Equals("object.item.audioItem", StringComparison.OrdinalIgnoreCase))
                            {

                                // The album art URI is the text from the first "http" after the
                                // element's start up to the closing tag. Attributes between them
                                // are skipped.
                                int nTmpStart = str_meatadata.IndexOf("<upnp:albumArtURI");
                                int nTmpEnd = str_meatadata.IndexOf("</upnp:albumArtURI>");

                                if (nTmpStart > -1)
                                {
                                    int nTmpStart2 = str_meatadata.IndexOf("http", nTmpStart);
                                    char[] buf = new char[nTmpEnd - nTmpStart2];
                                    str_meatadata.CopyTo(nTmpStart2, buf, 0, nTmpEnd - nTmpStart2);
                                    String strTmp = new String(buf);
                                    Console.WriteLine("albumArtURI '{0}'\n", strTmp);

                                    m_Player.AlbumArtURI = strTmp;
                                }
                                
                                media_type = Const_AudioValue;
                                Media_TYPE_value = Const_AudioValue;
                            }
                            else if (doctype.Equals("object.item.imageItem", StringComparison.OrdinalIgnoreCase))
                            {
                                image_type = 1;
                                media_type = Const_ImageValue;
                                Media_TYPE_value = Const_ImageValue;
                            }
                            else
                            {
                                return -1;
                            }
                        }

                        // Empty metadata skips the queue and list update, sets
                        // Matadata_value_check to false and leaves media_type at 0 for DoPlay.
                        List<DNLA_MEATDATA> metadata_list = new List<DNLA_MEATDATA>();

                        if (str_meatadata != "")
                        {
                            Matadata_value_check = true;

                            metadata_list = EncodingTxt.stringTitle_parsing(str_meatadata, media_type);
                            LOG.write("Renderer_Play Play To meta data", str_meatadata);
                            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new ThisDelegate(
                            delegate
                            {
                                // A new queue entry is filled from the first parsed entry
                                // according to the media type. An empty audio or video duration
                                // becomes "0:00:00", and images get an empty Duration.
                                LibraryContainer item = new LibraryContainer();

                                if (metadata_list.Count > 0)
                                {
                                    if (media_type == Const_AudioValue)
                                    {
                                        item.Title = metadata_list[0].dcTitle;
                                        item.Artist = metadata_list[0].dcArtist;
                                        item.Genre = metadata_list[0].dcGenre;
                                        item.Album = metadata_list[0].dcAlbum;
                                        item.Date = metadata_list[0].dcDate;
                                        item.TrackNumber = metadata_list[0].dcTracknum;
                                        item.BitRate = metadata_list[0].dcBitrate;
                                        item.duration = metadata_list[0].dcDuration;
                                        if (item.duration == "")
                                        {
                                            item.duration = "0:00:00";
                                        }
                                        item.Size = metadata_list[0].dcFilesize;
                                        item.ContentURL = str_uri;
                                        item.type = libDragType.LibraryObjectType.AudioItem;
                                    }
                                    else if (media_type == Const_ImageValue)
                                    {
                                        item.Title = metadata_list[0].dcTitle;
                                        item.Album = metadata_list[0].dcAlbum;
                                        item.Date = metadata_list[0].dcDate;
                                        item.TrackNumber = metadata_list[0].dcTracknum;
                                        item.BitRate = metadata_list[0].dcBitrate;
                                        item.Resolution = metadata_list[0].dcResolution;
                                        item.Size = metadata_list[0].dcFilesize;
                                        item.ContentURL = str_uri;
                                        item.Duration = "";
                                        item.type = libDragType.LibraryObjectType.ImageItem;
                                    }
                                    else if (media_type == Const_VideoValue)
                                    {
                                        item.Title = metadata_list[0].dcTitle;
                                        item.Genre = metadata_list[0].dcGenre;
                                        item.Date = metadata_list[0].dcDate;
                                        item.BitRate = metadata_list[0].dcBitrate;
                                        item.duration = metadata_list[0].dcDuration;
                                        if (item.duration == "")
                                        {
                                            item.duration = "0:00:00";
                                        }
                                        item.Resolution = metadata_list[0].dcResolution;
                                        item.Size = metadata_list[0].dcFilesize;
                                        item.ContentURL = str_uri;
                                        item.SubTitlePath = metadata_list[0].dcSubtitle;
                                        item.type = libDragType.LibraryObjectType.VideoItem;
                                        
                                    }
                                    // Only added when parsing produced at least one entry. Each
                                    // new remote item is appended, so the queue grows with every
                                    // new remote play.
                                    queueList.Add(item);

                                    // A subtitle path starts the subtitle download worker. If the
                                    // worker is still busy from an earlier item, the download is
                                    // not started for this item.
                                    if (item.SubTitlePath != null && !bworker.IsBusy)
                                    {
                                        public_webdownpathURL = item.SubTitlePath;

                                        bworker.RunWorkerAsync();
                                    }
                                }
                            }));
                            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new ThisDelegate(
                            delegate
                            {
                                // Second UI pass: it records control button state 1, sets the
                                // title, rebinds the list and recomputes the total duration.
                                this.regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 1);
                                Control_bottom.control_btn = 1;


                                if (metadata_list.Count > 0)
                                {
                                    main_title.Text = metadata_list[0].dcTitle;
                                }
                                // Rebinding and the loop reset every row: unchecked, FontColor
                                // "0", and insertIndex equal to its position.
                                playlist_listView1.ItemsSource = queueList;
                                int my_index = 0;
                                foreach (LibraryContainer item in playlist_listView1.Items)
                                {
                                    item.IsChecked = false;
                                    AllCheck.IsChecked = false;
                                    item.FontColor = "0";
                                    item.insertIndex = my_index;
                                    my_index++;

                                    try
                                    {
                                        string reader;

                                        // The fraction after the last '.' is dropped before
                                        // parsing, so "0:03:25.500" becomes "0:03:25" and adds 205
                                        // seconds. An empty or null Duration, for example an
                                        // image's, throws inside the try, and the empty catch
                                        // skips that row.
                                        int lastCount = item.Duration.LastIndexOf('.');
                                        if (lastCount > 0)
                                        {
                                            reader = item.Duration.Substring(0, lastCount);
                                        }
                                        else
                                        {
                                            reader = item.Duration;
                                        }

                                        DateTime time = Convert.ToDateTime(reader);
                                        double seconds = time.TimeOfDay.TotalSeconds;
                                        double mintues = time.TimeOfDay.TotalMinutes;
                                        double hours = time.TimeOfDay.TotalHours;

                                        sumres += seconds;
                                    }
                                    catch
                                    {

                                    }
                                }

                                int totalSeconds = 0;
                                string result = "";

                                // The total is truncated, made positive and converted to int
                                // before formatting. For example, 205 plus 130 seconds gives 335
                                // for duration_info.
                                sumres = Math.Truncate(sumres);

                                totalSeconds = Convert.ToInt32(System.Math.Abs(sumres));
                                result = this.system_io.duration_info(totalSeconds);

                                // The last row, the item just added, is marked with FontColor "2",
                                // then selected and scrolled into view after the count and total
                                // labels are updated.
                                if (queueList.Count > 0)
                                {
                                    queueList[queueList.Count - 1].IsChecked = false;
                                    queueList[queueList.Count - 1].FontColor = "2";
                                }
                                allCheck_count(Pl_allSelect_item, playlist_listView1.Items.Count, locItems, result);
                                playlist_listView1.SelectedIndex = (playlist_listView1.Items.Count - 1);
                                playlist_listView1.ScrollIntoView(playlist_listView1.SelectedItem);

                                List<ToolTip_List_item> tooltip_list = new List<ToolTip_List_item>();
                                tooltip_list = this.language_io.ToolTip_list_item_menu(public_language_lan);
                                DMR_ToolTip(tooltip_list);
                            }));
                        }
                        else
                        {
                            Matadata_value_check = false;
                        }

                        LOG.write("Renderer_Play Play To str_uri", str_uri);

                        // Last_playURL keeps the URI with its original query, before the query is
                        // cut below.
                        Last_playURL = str_uri;
                        Last_mediaType = media_type;

                        // Everything from the first '?' is dropped, and "?WMHME=1" is appended for
                        // the player. So "path/a.mp4?x=1" plays as "path/a.mp4?WMHME=1". A '?' at
                        // index 0 is not cut.
                        int nUrlS = str_uri.IndexOf("?");
                        if (nUrlS > 0)
                        {
                            str_uri = str_uri.Substring(0, nUrlS);
                        }
                        // If the first DoPlay returns RESULT.NEED_CHECK_STATUS, the player is
                        // stopped and the same DoPlay is tried once more. The second result is not
                        // checked.
                        if (RESULT.NEED_CHECK_STATUS == m_Player.DoPlay(str_uri + "?WMHME=1", media_type))
                        {
                            m_Player.DoStop();
                            m_Player.DoPlay(str_uri + "?WMHME=1", media_type);
                        }
                    }
                    else
                    {
                        // Same-URI replay: the query of Last_playURL is cut in place, so the
                        // stored value changes too. The item is then replayed with the suffix and
                        // the last media type.
                        int nUrlS = Last_playURL.IndexOf("?");
                        if (nUrlS > 0)
                        {
                            Last_playURL = Last_playURL.Substring(0, nUrlS);
                        }

                        this.regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 1);
                        Control_bottom.control_btn = 1;

                        m_DMRServiceCtrl.TransportState = TRANSPORT_STATE.TRANSITIONING;

                        m_Player.DoPlay(
                            Last_playURL + "?WMHME=1",
                            Last_mediaType);
                        
                        this.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new ThisDelegate(
                        delegate
                        {
                            image_pause_btn.Visibility = Visibility.Visible;
                            image_play_btn.Visibility = Visibility.Hidden;

                            List<ToolTip_List_item> tooltip_list = new List<ToolTip_List_item>();
                            tooltip_list = this.language_io.ToolTip_list_item_menu(public_language_lan);
                            DMR_ToolTip(tooltip_list);
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LOG.write("Renderer_play_end", ex.ToString());
                }
            }
            else
            {
                // Resume path: the player resumes before the service is told PLAYING.
                // Renderer_Pause reports its state before pausing. dispatchTimer restarts the
                // position updates.
                try
                {
                    this.regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 1);
                    Control_bottom.control_btn = 1;

                    m_Player.DoResume();
                    m_DMRServiceCtrl.SetChangedStateTransport(TRANSPORT_STATE.PLAYING);

                    dispatchTimer.Start();

                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new ThisDelegate(
                    delegate
                    {
                        image_pause_btn.Visibility = Visibility.Visible;
                        image_play_btn.Visibility = Visibility.Hidden;

                        List<ToolTip_List_item> tooltip_list = new List<ToolTip_List_item>();
                        tooltip_list = this.language_io.ToolTip_list_item_menu(public_language_lan);
                        DMR_ToolTip(tooltip_list);
                    }));
                }
                catch (Exception ex)
                {
                    LOG.write("Renderer_play->pause ex", "" + ex.ToString());
                }
            }
            return 0;
        }

        #endregion

        #region Image_Check

        /// <summary>
        /// DoWork handler for a play list request, run wholly on the UI thread. It reads the
        /// request through dmrplaylist_XML.DMRPlayList_To, rebuilds queueList from it, totals the
        /// durations, marks and plays the first item, then shows the window and restores the normal
        /// layout if the registry says so.
        /// </summary>
        private void bw_DMRREQ_PLAYCONTENTLIST(object sender, DoWorkEventArgs e)
        {
            LOG.write("bw_DMRREQ_PLAYCONTENTLIST", "start");
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
            new ThisDelegate(
            delegate
            {
                // The playing flag is cleared so the first PLAYING event of the new list starts
                // bworker_playing. image_type is set to 1 again below only when the first item is
                // an image.
                playlist_put_index = 1;
                label_position.Content = ("0:00:00");
                playstatechange_playing_flag = 0;
                image_type = 0;

                host_mousermove_top.Visibility = Visibility.Hidden;
                host_mousermove_down.Visibility = Visibility.Hidden;
                host_mousermove_load.Visibility = Visibility.Hidden;

                List<DMRList> DMC_request_list = new List<DMRList>();
                // queueList is cleared before the request is read, so an empty request leaves the
                // play list empty.
                queueList.Clear();

                DMC_request_list = dmrplaylist_XML.DMRPlayList_To();

                if (DMC_request_list.Count == 0)
                {
                    LOG.write("DMC_request_list.Count", "DMC_request_list.count ==0");
                    // This return leaves only the dispatcher delegate. The "end" log line after
                    // Invoke still runs.
                    return;
                }

                timer_image_check = 0;
                slider_seek_video.Value = 0;
                dispatchTimer.Stop();

                try
                {
                    for (int i = 0; i < DMC_request_list.Count; i++)
                    {
                        LibraryContainer Libitem = new LibraryContainer();
                        Libitem.Title = DMC_request_list[i].title;
                        Libitem.Size = DMC_request_list[i].size;
                        if (DMC_request_list[i].src.Contains("http://") == true)
                        {
                            Libitem.ContentURL = DMC_request_list[i].src + "?WMHME=1";
                        }
                        else
                        {
                            Libitem.ContentURL = DMC_request_list[i].src;
                        }

                        Libitem.subTitlePath = DMC_request_list[i].sub_smi;
                        Libitem.duration = DMC_request_list[i].duration;
                        Libitem.resolution = DMC_request_list[i].resolution;
                        Libitem.date = DMC_request_list[i].data;
                        Libitem.artist = DMC_request_list[i].artist;
                        Libitem.author = DMC_request_list[i].author;
                        if (Libitem.duration == "")
                        {
                            Libitem.duration = "0:00:00";
                        }

                        // The type strings "Video", "Photo" and "Music" map to library item types.
                        // Any other string leaves the item's type at its default.
                        if (DMC_request_list[i].type == "Video")
                        {
                            Libitem.type = libDragType.LibraryObjectType.VideoItem;
                        }
                        else if (DMC_request_list[i].type == "Photo")
                        {
                            Libitem.type = libDragType.LibraryObjectType.ImageItem;
                        }
                        else if (DMC_request_list[i].type == "Music")
                        {
                            Libitem.type = libDragType.LibraryObjectType.AudioItem;
                        }

                        queueList.Add(Libitem);
                    }
                }
                catch (Exception e1)
                {
                    LOG.write("DMRREQ_PLAYCONTENTLIST queueList TYPE", e1.ToString());
                }

                playlist_listView1.ItemsSource = queueList;

                string reader = "0";
                int lastCount;

                int my_index = 0;
                double duration;
                double sumres_V = 0;
                sumres = 0;
                foreach (LibraryContainer item in playlist_listView1.Items)
                {
                    item.IsChecked = false;
                    AllCheck.IsChecked = false;
                    item.FontColor = "0";
                    queueList[my_index].insertIndex = my_index;
                    my_index++;
                    
                    try
                    {
                        // Image rows get an empty Duration, and the reader != "" check keeps them
                        // out of the total. Other rows drop their fraction after the last '.' as
                        // in Renderer_Play.
                        if (item.Type.ToString().Contains("Image"))
                        {
                            item.Duration = "";
                        }
                        lastCount = item.Duration.LastIndexOf('.');
                        if (lastCount > 0)
                        {
                            reader = item.Duration.Substring(0, lastCount);
                        }
                        else
                        {
                            reader = item.Duration;
                        }
                        if (reader != "")
                        {
                            DateTime time = Convert.ToDateTime(reader);
                            duration = time.TimeOfDay.TotalSeconds;
                            double mintues = time.TimeOfDay.TotalMinutes;
                            double hours = time.TimeOfDay.TotalHours;

                            sumres_V = duration;
                            // sumres is reset before this loop, so the total covers only the
                            // new list.
                            sumres += sumres_V;
                        }
                    }
                    catch (Exception ex)
                    {
                        LOG.write("DMRREQ_PLAYCONTENTLIST queueList duration", ex.ToString());
                    }
                }
                
                // The first item is marked with FontColor "2" and becomes the current one:
                // next_index is 0 and its title goes to main_title.
                queueList[0].IsChecked = false;
                queueList[0].FontColor = "2";
                next_index = 0;

                main_title.Text = queueList[0].Title;

                int totalSeconds = 0;
                string result = "";
                // Same conversion as in Renderer_Play: the sum is truncated, made positive,
                // converted to int seconds and formatted by duration_info.
                sumres = Math.Truncate(sumres);

                totalSeconds = Convert.ToInt32(System.Math.Abs(sumres));
                result = this.system_io.duration_info(totalSeconds);

                playlist_listView1.SelectedIndex = 0;
                playlist_listView1.ScrollIntoView(playlist_listView1.SelectedItem);
                allCheck_count(Pl_allSelect_item, playlist_listView1.Items.Count, locItems, result);

                LOG.write("queueList play now Title", queueList[0].Title.ToString());
                LOG.write("queueList play now ContentURL", queueList[0].ContentURL.ToString());

                List<ToolTip_List_item> tooltip_list;
                try
                {
                    tooltip_list = new List<ToolTip_List_item>();
                    tooltip_list = this.language_io.ToolTip_list_item_menu(public_language_lan);
                    DMR_ToolTip(tooltip_list);
                }
                catch
                {
                }



                // Control button state 1 is recorded before the first item starts.
                this.regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "set_control_btn", 1);
                Control_bottom.control_btn = 1;
                int mein_mediaType = 0;

                // The first item's type picks the media type constant passed to the player. A
                // video with a subtitle path also starts the subtitle worker. If that worker is
                // busy, RunWorkerAsync throws InvalidOperationException, and the empty catch
                // ignores it.
                if (queueList[0].type == libDragType.LibraryObjectType.VideoItem)
                {
                   if (queueList[0].SubTitlePath != null)
                    {
                        try
                        {
                            public_webdownpathURL = queueList[0].SubTitlePath;

                            bworker.RunWorkerAsync();
                        }
                        catch
                        {
                        }
                    }
                    mein_mediaType = Const_VideoValue;
                }
                else if (queueList[0].type == libDragType.LibraryObjectType.ImageItem)
                {
                    mein_mediaType = Const_ImageValue;
                    image_type = 1;

                }
                else if (queueList[0].type == libDragType.LibraryObjectType.AudioItem)
                {
                    mein_mediaType = Const_AudioValue;
                }

                // The player seeks to 0 and stops before the new item. Last_playURL and
                // Last_mediaType are stored before DoPlay, so the READY handler sees the new type.
                m_Player.DoSeek(0);
                m_Player.DoStop();

                Last_playURL = queueList[0].ContentURL;
                Last_mediaType = mein_mediaType;

                // Whatever the first DoPlay returns, DoPlay is called once more with the same URL
                // and media type.
                if (RESULT.NEED_CHECK_STATUS == m_Player.DoPlay(
                    queueList[0].ContentURL,
                    mein_mediaType))
                {
                    m_Player.DoPlay(queueList[0].ContentURL, mein_mediaType);
                }
                else
                {
                    m_Player.DoPlay(queueList[0].ContentURL, mein_mediaType);
                }

                this.Show();
                
                // Sets the "dmc_double_click" registry value to 1 once the list is playing.
                this.regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "dmc_double_click", 1);

                int windowsstate = this.regedit_io.fctGetReg(@"GALRALIO\SELSALIO Smart Share", "WindowState", 0);
                if (windowsstate == 1)
                {
                    this.WindowState = System.Windows.WindowState.Maximized;
                }
                else
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                }

                // When "fullscreen_close" is 1, the windowed layout is restored: bars, margins and
                // labels, a fixed 850 by 660 size at (500, 200), Normal state and fullScreen_check
                // false. The flag is then written back as 0, so this restore runs once per flag.
                if (this.regedit_io.fctGetReg(@"GALRALIO\SELSALIO Smart Share", "fullscreen_close", 0) == 1)
                {
                    view_top.Visibility = Visibility.Visible;
                    max_btn.Visibility = Visibility.Visible;
                    normal_btn.Visibility = Visibility.Hidden;

                    view_bottom.Visibility = Visibility.Visible;

                    view_center.Margin = new Thickness(0, 38, 0, 84);
                    view_bottom.Margin = new Thickness(0, 0, 0, 18);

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

                    playlist_btn_open.Visibility = Visibility.Visible;
                    playlist_btn_close.Visibility = Visibility.Hidden;

                    this.Width = 850;
                    this.Height = 660;

                    this.Left = 500;
                    this.Top = 200;
                    this.WindowState = System.Windows.WindowState.Normal;
                    fullScreen_check = false;

                    this.regedit_io.fctSetReg(@"GALRALIO\SELSALIO Smart Share", "fullscreen_close", 0);
                }

                // Same synthetic click as in Renderer_Play: the cursor moves to the window's
                // top-left corner, one left click is sent, and the cursor returns before Activate.
                MyPoint myPoint;
                MouseEvent.GetCursorPos(out myPoint);
                System.Windows.Forms.Cursor.Position = new System.Drawing.Point((int)this.Left, (int)this.Top);
                mouse_event(MOUSEEVENTF_LEFTDOWN, 0, 0, 0, 0);
                mouse_event(MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
                System.Windows.Forms.Cursor.Position = new System.Drawing.Point(myPoint.x, myPoint.y);

                Activate();
                ShowActivated = true;
            }));

                // Written after Invoke returns, once the UI work has finished or ended early on an
                // empty list.
                LOG.write("bw_DMRREQ_PLAYCONTENTLIST", "end");
        }

        #endregion
    }
}
