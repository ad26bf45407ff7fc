/*
 * Handles the playlist's right-click menu and keyboard and activation behaviour for the main
 * window. Playlist_MenuItem_Click branches on the clicked MenuItem's Tag. "Play" stops the player,
 * marks the row and plays it through m_Player. "Info" opens a modal metadata dialog for a video,
 * audio or image item. "FileOpen" opens the item's file or its folder. Every branch finds its row
 * through Playlist_right_menu_index into queueList. The string fontColor field on LibraryContainer
 * items holds row highlight state, which Play, Info and playlist_listView1_MouseLeave read and
 * rewrite. The PreviewKeyDown handlers swallow keystrokes, and Main_Activated raises any open
 * error or info window when the main window is activated.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Management;
using System.Runtime.CompilerServices;
using MediaPlayerCtrl;
using FullscreenUser;
using SmartShareDMR.Control;
using SmartShareDMR.Utils;
using System.Windows.Forms.Integration;
using Microsoft.WindowsAPICodePack.Shell;
using System.Diagnostics;
using libDragType;
using System.Windows.Interop;
using LibMediaRenderer;
using System.Resources;

using System.Windows.Media.Animation;
using System.Security.Cryptography;

namespace SmartShareDMR
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Runs for every item of the playlist context menu. The target row must already be stored
        /// in Playlist_right_menu_index before the menu is clicked, because none of the branches
        /// take an index from the event.
        /// </summary>
        private void Playlist_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The as-cast gives null when the original source is not a MenuItem. The Tag checks
            // below sit outside any try block, so a null menuItem or a null Tag throws straight
            // out of the handler instead of being logged.
            MenuItem menuItem = e.OriginalSource as MenuItem;


            // The Tag strings "Play", "Info" and "FileOpen" must match the menu's Tag values
            // exactly. An unmatched Tag falls through and does nothing.
            if (menuItem.Tag.ToString() == "Play" )
            {
                try
                {
                    // next_index is set to the clicked row. The playing marker and the Error_index
                    // check below read the row through it, while the other lookups use
                    // Playlist_right_menu_index, so both fields must hold the same value here.
                    next_index = Playlist_right_menu_index;
                    // Resets the play-state flag, stops the UI timer and clears the image check
                    // counter. The seek slider and position label also return to zero, so no
                    // progress from the previous item carries over while the new one loads.
                    playstatechange_playing_flag = 0;
                    dispatchTimer.Stop();
                    timer_image_check = 0;
                    slider_seek_video.Value = 0;
                    label_position.Content = "0:00:00";

                    // The pause button is shown and the play button hidden before playback
                    // actually starts, so the controls already reflect a playing state if DoPlay
                    // is still pending.
                    image_pause_btn.Visibility = Visibility.Visible;
                    image_play_btn.Visibility = Visibility.Hidden;
                    // Stops the current media before a new DoPlay call so the player is not asked
                    // to open a second item on top of one that is still running.
                    m_Player.DoStop();

                    // Cuts the duration at its last dot to drop a fractional part. For example,
                    // "0:03:25.500" has its last '.' at index 7 and becomes "0:03:25". When there
                    // is no dot (-1) or the dot is the first character (0), the string is shown
                    // unchanged. A null duration throws here and is logged by the catch at the end
                    // of this branch.
                    int idx = queueList[Playlist_right_menu_index].duration.LastIndexOf('.');
                    string it = null;
                    if (idx > 0)
                    {
                        it = queueList[Playlist_right_menu_index].duration.Substring(0, idx);
                    }
                    else
                    {
                        it = queueList[Playlist_right_menu_index].duration;
                    }

                    label_duration.Content = it;

                    // Clears only the first row marked "2", the now-playing highlight, and then
                    // stops scanning. If more than one row were marked "2", the others would keep
                    // their highlight.
                    foreach (LibraryContainer item in playlist_listView1.Items)
                    {
                        if (item.fontColor == "2")
                        {
                            item.fontColor = "0";
                            break;
                        }
                    }
                    // Marks the chosen row as now playing. Items.Refresh then redraws the list so
                    // the new fontColor values appear.
                    queueList[next_index].fontColor = "2";
                    playlist_listView1.Items.Refresh();
                    

                    // Maps the library item type to the player's media type constant. Any type
                    // other than audio, image or video leaves libType at 0, and that value is
                    // still passed to DoPlay.
                    int libType = 0;
                    if (queueList[Playlist_right_menu_index].Type == LibraryObjectType.AudioItem)
                    {
                        libType = Const_AudioValue;
                    }
                    else if (queueList[Playlist_right_menu_index].Type == LibraryObjectType.ImageItem)
                    {
                        libType = Const_ImageValue;
                    }
                    else if (queueList[Playlist_right_menu_index].Type == LibraryObjectType.VideoItem)
                    {
                        libType = Const_VideoValue;
       
                        // A video with a subtitle path starts the background worker, which reads
                        // public_webdownpathURL. RunWorkerAsync throws InvalidOperationException
                        // while the worker is still busy, and the empty catch drops that request,
                        // so a second Play during a download gets no new subtitle fetch.
                        if (queueList[Playlist_right_menu_index].subTitlePath != null)
                        {
                            try
                            {
                                public_webdownpathURL = queueList[Playlist_right_menu_index].subTitlePath;
                                bworker.RunWorkerAsync();
                            }
                            catch
                            {

                            }
                        }

                    }
                    

                    // Writes 1 to the set_control_btn registry value and to the static
                    // Control_bottom.control_btn field. Both are written before playback starts.
                    regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "set_control_btn", 1);
                    Control_bottom.control_btn = 1;

                    // Remembers the URL and media type of this request in Last_playURL and
                    // Last_mediaType. The log line after DoPlay reads Last_playURL.
                    Last_playURL = queueList[Playlist_right_menu_index].contentURL;
                    Last_mediaType = libType;
                    var temp_play_title = queueList[Playlist_right_menu_index].Title.ToString();

                    // When the row's Error_index is 1, the first two characters of the title are
                    // dropped before display. A title shorter than two characters makes Substring
                    // throw, and that exception is logged.
                    if (queueList[next_index].Error_index == 1)
                    {
                        temp_play_title = temp_play_title.Substring(2, temp_play_title.Length - 2);
                        main_title.Text = temp_play_title;
                    }
                    else
                    {
                        main_title.Text = queueList[Playlist_right_menu_index].Title.ToString();
                    }

                    // If the first DoPlay reports NEED_CHECK_STATUS, the same URL and type are
                    // sent once more. The result of the second call is not checked, so there is at
                    // most one retry.
                    if (RESULT.NEED_CHECK_STATUS == m_Player.DoPlay(queueList[Playlist_right_menu_index].ContentURL, libType))
                    {
                        m_Player.DoPlay(queueList[Playlist_right_menu_index].ContentURL, libType);
                    }
                    LOG.write("playlist right contextMenu url", Last_playURL.ToString());
                }
                catch (Exception ex)
                {
                    // Any exception in the Play branch, such as an index outside queueList or a
                    // null title, is only logged. The UI may then be left partly updated, for
                    // example with the pause button shown but nothing playing.
                    LOG.write("playlist info ex1", ex.ToString());
                }
            }
            else if (menuItem.Tag.ToString() == "Info")
            {
                try
                {
                    // Loads the localized placeholder text for the current language and uses the
                    // first entry's unknown field. An empty list throws at index 0, and the outer
                    // catch logs it as ex2 without showing any dialog.
                    List<file_unknown> unknown_data = new List<file_unknown>();
                    unknown_data = language_io.unknown(public_language_lan);
                    String unknown_text = unknown_data[0].unknown;

                    next_index = Playlist_right_menu_index;
                    // Removes the previous info-selection marker "1" and unchecks those rows, so
                    // only one row at a time carries the selection highlight from this menu.
                    foreach (LibraryContainer item in playlist_listView1.Items)
                    {
                        if (item.fontColor == "1")
                        {
                            item.fontColor = "0";
                            item.IsChecked = false;
                        }
                    }

                    // The chosen row gets the selection marker "1" unless it is the now-playing
                    // row "2". This keeps the playing highlight when Info is opened on the current
                    // item.
                    if (queueList[next_index].fontColor != "2")
                    {
                        queueList[next_index].fontColor = "1";
                    }

                    playlist_listView1.Items.Refresh();

                    // i is an alias for the clicked row and is used for all metadata reads in the
                    // three dialog branches below.
                    int i = Playlist_right_menu_index;
                    int libType = 0;
                    if (queueList[Playlist_right_menu_index].Type == LibraryObjectType.AudioItem)
                    {
                        libType = Const_AudioValue;
                    }
                    else if (queueList[Playlist_right_menu_index].Type == LibraryObjectType.ImageItem)
                    {
                        libType = Const_ImageValue;
                    }
                    else if (queueList[Playlist_right_menu_index].Type == LibraryObjectType.VideoItem)
                    {
                        libType = Const_VideoValue;
                        // As in Play, asking for info on a video with a subtitle path also starts
                        // the subtitle worker, and a busy worker makes the request be skipped
                        // silently.
                        if (queueList[Playlist_right_menu_index].subTitlePath != null)
                        {
                            try
                            {
                                public_webdownpathURL = queueList[Playlist_right_menu_index].subTitlePath;
                                bworker.RunWorkerAsync();
                            }
                            catch
                            {

                            }
                        }

                    }

                    // Exactly one of the three dialog branches runs, chosen by libType. A row of
                    // any other type (libType 0) opens no dialog.
                    if (libType == Const_VideoValue)
                    {
                        try
                        {
                            media_video_info pw = new media_video_info();

                            // Places the dialog relative to the main window's centre. For example,
                            // with Left 100 and Width 800, the dialog's Left is 100 + 400 - 150 =
                            // 350. Top uses the same rule with 200 taken off half the height.
                            pw.Left = this.Left + this.Width / 2 - 150;
                            pw.Top = this.Top + (this.Height / 2) - 200;

                            // Passes the current language value to the dialog through the
                            // temp_path label's Content.
                            pw.temp_path.Content = public_language_lan;
                            String titleSize = queueList[i].title.ToString();

                            // A title longer than 30 characters pushes the metadata rows down to
                            // leave room for a wrapped title. A title of exactly 30 characters
                            // fails the outer test and uses the fixed layout in the else branch,
                            // even though the first inner band starts at 30.
                            int languageMargin = 30;
                            if (titleSize.Length > languageMargin)
                            {
                                double marginSize = 110, langMarginSize = 115;
                                // Bands by title length. 31–60 gives 110/115, 61–90 gives 140/145,
                                // 91–120 gives 170/175, and anything longer gives 200/205. Labels
                                // use marginSize and value text boxes use langMarginSize, which is
                                // 5 px lower to line up the text.
                                if (titleSize.Length >= languageMargin && titleSize.Length <= 60)
                                {
                                    marginSize = 110;
                                    langMarginSize = 115;
                                }
                                else if (titleSize.Length > 60 && titleSize.Length <= 90)
                                {
                                    marginSize = 140;
                                    langMarginSize = 145;
                                }
                                else if (titleSize.Length > 90 && titleSize.Length <= 120)
                                {
                                    marginSize = 170;
                                    langMarginSize = 175;
                                }
                                else
                                {
                                    marginSize = 200;
                                    langMarginSize = 205;
                                }

                                pw.textBox_title.Text = queueList[i].title;

                                // Each row is a label at x=15, a separator at x=98 and a value box
                                // at x=116. Rows are spaced 30 px apart. With a 75-character
                                // title, duration sits at 140, frame size at 170, and so on down
                                // to media URI at 290.
                                pw.duration.Margin = new Thickness(15, marginSize, 0, 0);
                                pw.video_dot_2.Margin = new Thickness(98, marginSize, 0, 0);
                                pw.textBox_duration.Margin = new Thickness(116, langMarginSize, 0, 0);

                                pw.frame_size.Margin = new Thickness(15, marginSize + 30, 0, 0);
                                pw.video_dot_3.Margin = new Thickness(98, marginSize + 30, 0, 0);
                                pw.textBox_frame_size.Margin = new Thickness(116, langMarginSize + 30, 0, 0);

                                pw.file_size.Margin = new Thickness(15, marginSize + 30 + 30, 0, 0);
                                pw.video_dot_4.Margin = new Thickness(98, marginSize + 30 + 30, 0, 0);
                                pw.textBox_file_size.Margin = new Thickness(116, langMarginSize + 30 + 30, 0, 0);

                                pw.date.Margin = new Thickness(15, marginSize + 30 + 30 + 30, 0, 0);
                                pw.video_dot_5.Margin = new Thickness(98, marginSize + 30 + 30 + 30, 0, 0);
                                pw.textBox_date.Margin = new Thickness(116, langMarginSize + 30 + 30 + 30, 0, 0);

                                pw.publisher.Margin = new Thickness(15, marginSize + 30 + 30 + 30 + 30, 0, 0);
                                pw.video_dot_6.Margin = new Thickness(98, marginSize + 30 + 30 + 30 + 30, 0, 0);
                                pw.textBox_publisher.Margin = new Thickness(116, langMarginSize + 30 + 30 + 30 + 30, 0, 0); 

                                pw.media_uri.Margin = new Thickness(15, marginSize + 30 + 30 + 30 + 30 + 30, 0, 0);
                                pw.video_dot_7.Margin = new Thickness(98, marginSize + 30 + 30 + 30 + 30 + 30, 0, 0);
                                pw.textBox_media_uri.Margin = new Thickness(116, langMarginSize + 30 + 30 + 30 + 30 + 30, 0, 0);
                            }
                            else
                            {
                                // Short-title layout uses fixed offsets. The first row starts at
                                // 80/85 and each later row is 30 px lower, ending with media URI
                                // at 230/235.
                                pw.textBox_title.Text = queueList[i].title;

                                pw.duration.Margin = new Thickness(15, 80, 0, 0);
                                pw.video_dot_2.Margin = new Thickness(98, 80, 0, 0);
                                pw.textBox_duration.Margin = new Thickness(116, 85, 0, 0);

                                pw.frame_size.Margin = new Thickness(15, 110, 0, 0);
                                pw.video_dot_3.Margin = new Thickness(98, 110, 0, 0);
                                pw.textBox_frame_size.Margin = new Thickness(116, 115, 0, 0);

                                pw.file_size.Margin = new Thickness(15, 140, 0, 0);
                                pw.video_dot_4.Margin = new Thickness(98, 140, 0, 0);
                                pw.textBox_file_size.Margin = new Thickness(116, 145, 0, 0);

                                pw.date.Margin = new Thickness(15, 170, 0, 0);
                                pw.video_dot_5.Margin = new Thickness(98, 170, 0, 0);
                                pw.textBox_date.Margin = new Thickness(116, 175, 0, 0);

                                pw.publisher.Margin = new Thickness(15, 200, 0, 0);
                                pw.video_dot_6.Margin = new Thickness(98, 200, 0, 0);
                                pw.textBox_publisher.Margin = new Thickness(116, 205, 0, 0);

                                pw.media_uri.Margin = new Thickness(15, 230, 0, 0);
                                pw.video_dot_7.Margin = new Thickness(98, 230, 0, 0);
                                pw.textBox_media_uri.Margin = new Thickness(116, 235, 0, 0);

                            }

                            var wv_duration = queueList[i].duration;
                            // Null, empty, or the literal placeholder string stored in the item
                            // are all shown as the localized unknown text. The duration is
                            // otherwise trimmed at its last dot, the same way as in the Play
                            // branch.
                            if (wv_duration == null || wv_duration == "알 수 없음" || wv_duration == "")
                            {
                                pw.textBox_duration.Text = unknown_text;
                            }
                            else
                            {
                                string ww_str = null;
                                int ww_idx = wv_duration.LastIndexOf('.');
                                if (ww_idx > 0)
                                {
                                    ww_str = wv_duration.Substring(0, ww_idx);

                                }
                                else
                                {
                                    ww_str = wv_duration;
                                }
                                pw.textBox_duration.Text = ww_str;
                            }

                            var wv_resolution = queueList[i].Resolution;
                            if (wv_resolution == null || wv_resolution == "알 수 없음" || wv_resolution == "")
                            {
                                wv_resolution = unknown_text;
                            }
                            // Resolution is shown as stored, with no parsing, once the empty and
                            // placeholder cases have been replaced by the unknown text.
                            pw.textBox_frame_size.Text = wv_resolution;

                            var wv_size = queueList[i].Size;
                            if (wv_size == null || wv_size == "알 수 없음" || wv_size == "")
                            {
                                wv_size = unknown_text;
                                pw.textBox_file_size.Text = wv_size;
                            }
                            else
                            {
                                // Size is treated as a byte count and shown in mebibytes with two
                                // decimals. For example, "5242880" gives 5242880 / 1024 / 1024 =
                                // 5.00 and is shown as "5.00MB". A non-numeric value makes
                                // double.Parse throw, and the empty catch of this branch ends it
                                // without showing the dialog.
                                double size = double.Parse(wv_size);
                                size = size / 1024 / 1024;
                                string fsize = string.Format("{0:0.00}", size);
                                pw.textBox_file_size.Text = fsize + "MB";
                            }

                            var wv_date = queueList[i].Date;
                            if (wv_date == null || wv_date == "알 수 없음" || wv_date == "")
                            {
                                wv_date = unknown_text;
                            }
                            pw.textBox_date.Text = wv_date;

                            // The publisher row always shows the unknown text; no item field is
                            // read for it.
                            var wv_publish = unknown_text;

                            pw.textBox_publisher.Text = wv_publish;

                            var wv_media_uri = queueList[i].ContentURL;

                            pw.textBox_media_uri.Text = wv_media_uri;
                            // Writes 1 to the dmr_media_info registry value just before the dialog
                            // opens.
                            regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmr_media_info", 1);
                            // Makes the active MainWindow the dialog's owner so the dialog stays
                            // above it. If no MainWindow is active at this moment, Owner stays
                            // unset.
                            foreach (Window window in System.Windows.Application.Current.Windows)
                            {
                                if (window is MainWindow)
                                {
                                    if (window.IsActive)
                                    {
                                        pw.Owner = window;
                                        break;
                                    }
                                }
                            }

                            // ShowDialog blocks this handler until the dialog is closed. Any
                            // exception while building the dialog is swallowed by the empty catch,
                            // so a failure simply shows no dialog and logs nothing.
                            pw.ShowDialog();
                        }
                        catch
                        {
                        }
                    }
                    else if (libType == Const_AudioValue)
                    {
                        try
                        {
                            media_music_info pw = new media_music_info();

                            pw.Left = this.Left + this.Width / 2 - 150;
                            pw.Top = this.Top + (this.Height / 2) - 200;

                            pw.temp_path.Content = public_language_lan;
                            String titleSize = queueList[i].title.ToString();

                            // The audio dialog uses a lower threshold of 20 characters and only
                            // two bands. 21–60 characters gives 110/115, and longer titles give
                            // 130/135.
                            if (titleSize.Length > 20)
                            {
                                double marginSize = 110, langMarginSize = 115;
                                if (titleSize.Length >= 20 && titleSize.Length <= 60)
                                {
                                    marginSize = 110;
                                    langMarginSize = 115;
                                }
                                else
                                {
                                    marginSize = 130;
                                    langMarginSize = 135;
                                }

                                pw.textBox1_title.Text = queueList[i].title;

                                // Audio rows use x=22 for labels and are spaced 30 px apart, like
                                // the video layout.
                                pw.duration.Margin = new Thickness(22, marginSize, 0, 0);
                                pw.audio_dot_2.Margin = new Thickness(98, marginSize, 0, 0);
                                pw.textBox2_duration.Margin = new Thickness(116, langMarginSize, 0, 0);

                                pw.composer.Margin = new Thickness(22, marginSize + 30, 0, 0);
                                pw.audio_dot_3.Margin = new Thickness(98, marginSize + 30, 0, 0);
                                pw.textBox3_composer.Margin = new Thickness(116, langMarginSize + 30, 0, 0);

                                pw.album.Margin = new Thickness(22, marginSize + 30 + 30, 0, 0);
                                pw.audio_dot_4.Margin = new Thickness(98, marginSize + 30 + 30, 0, 0);
                                pw.textBox4_album.Margin = new Thickness(116, langMarginSize + 30 + 30, 0, 0);

                                pw.genre.Margin = new Thickness(22, marginSize + 30 + 30 + 30, 0, 0);
                                pw.audio_dot_5.Margin = new Thickness(98, marginSize + 30 + 30 + 30, 0, 0);
                                pw.textBox5_genre.Margin = new Thickness(116, langMarginSize + 30 + 30 + 30, 0, 0);

                                pw.track_num.Margin = new Thickness(22, marginSize + 30 + 30 + 30 + 30, 0, 0);
                                pw.audio_dot_6.Margin = new Thickness(98, marginSize + 30 + 30 + 30 + 30, 0, 0);
                                pw.textBox6_track_num.Margin = new Thickness(116, langMarginSize + 30 + 30 + 30 + 30, 0, 0);

                                pw.musician.Margin = new Thickness(22, marginSize + 30 + 30 + 30 + 30 + 30, 0, 0);
                                pw.audio_dot_7.Margin = new Thickness(98, marginSize + 30 + 30 + 30 + 30 + 30, 0, 0);
                                pw.textBox7_musician.Margin = new Thickness(116, langMarginSize + 30 + 30 + 30 + 30 + 30, 0, 0);

                                // The bitrate row has an extra 50 px gap above it. With marginSize
                                // 110, musician sits at 260 and bitrate at 110 + 150 + 50 = 310,
                                // followed by file size at 340 and media info at 370.
                                pw.bitrate.Margin = new Thickness(22, marginSize + 30 + 30 + 30 + 30 + 30 + 50, 0, 0);
                                pw.audio_dot_8.Margin = new Thickness(98, marginSize + 30 + 30 + 30 + 30 + 30 + 50, 0, 0);
                                pw.textBox8_bitrate.Margin = new Thickness(116, langMarginSize + 30 + 30 + 30 + 30 + 30 + 50, 0, 0);

                                pw.file_size.Margin = new Thickness(22, marginSize + 30 + 30 + 30 + 30 + 30 + 50 + 30, 0, 0);
                                pw.audio_dot_9.Margin = new Thickness(98, marginSize + 30 + 30 + 30 + 30 + 30 + 50 + 30, 0, 0);
                                pw.textBox9_file_size.Margin = new Thickness(116, langMarginSize + 30 + 30 + 30 + 30 + 30 + 50 + 30, 0, 0);

                                pw.media_info.Margin = new Thickness(22, marginSize + 30 + 30 + 30 + 30 + 30 + 50 + 30 + 30, 0, 0);
                                pw.audio_dot_10.Margin = new Thickness(98, marginSize + 30 + 30 + 30 + 30 + 30 + 50 + 30 + 30, 0, 0);
                                pw.textBox10_media_info.Margin = new Thickness(116, langMarginSize + 30 + 30 + 30 + 30 + 30 + 50 + 30 + 30, 0, 0);
                            }
                            else
                            {
                                pw.textBox1_title.Text = queueList[i].title;

                                pw.duration.Margin = new Thickness(22, 80, 0, 0);
                                pw.audio_dot_2.Margin = new Thickness(98, 80, 0, 0);
                                pw.textBox2_duration.Margin = new Thickness(116, 85, 0, 0);

                                pw.composer.Margin = new Thickness(22, 110, 0, 0);
                                pw.audio_dot_3.Margin = new Thickness(98, 110, 0, 0);
                                pw.textBox3_composer.Margin = new Thickness(116, 115, 0, 0);

                                pw.album.Margin = new Thickness(22, 140, 0, 0);
                                pw.audio_dot_4.Margin = new Thickness(98, 140, 0, 0);
                                pw.textBox4_album.Margin = new Thickness(116, 145, 0, 0);

                                pw.genre.Margin = new Thickness(22, 170, 0, 0);
                                pw.audio_dot_5.Margin = new Thickness(98, 170, 0, 0);
                                pw.textBox5_genre.Margin = new Thickness(116, 175, 0, 0);

                                pw.track_num.Margin = new Thickness(22, 200, 0, 0);
                                pw.audio_dot_6.Margin = new Thickness(98, 200, 0, 0);
                                pw.textBox6_track_num.Margin = new Thickness(116, 205, 0, 0);

                                pw.musician.Margin = new Thickness(22, 230, 0, 0);
                                pw.audio_dot_7.Margin = new Thickness(98, 230, 0, 0);
                                pw.textBox7_musician.Margin = new Thickness(116, 235, 0, 0);

                                // In the short-title layout the same 50 px gap appears: musician
                                // at 230, then bitrate at 280, file size at 310 and media info at
                                // 340.
                                pw.bitrate.Margin = new Thickness(22, 280, 0, 0);
                                pw.audio_dot_8.Margin = new Thickness(98, 280, 0, 0);
                                pw.textBox8_bitrate.Margin = new Thickness(116, 285, 0, 0);

                                pw.file_size.Margin = new Thickness(22, 310, 0, 0);
                                pw.audio_dot_9.Margin = new Thickness(98, 310, 0, 0);
                                pw.textBox9_file_size.Margin = new Thickness(116, 315, 0, 0);

                                pw.media_info.Margin = new Thickness(22, 340, 0, 0);
                                pw.audio_dot_10.Margin = new Thickness(98, 340, 0, 0);
                                pw.textBox10_media_info.Margin = new Thickness(116, 345, 0, 0);
                            }


                            var wa_duration = queueList[i].duration;
                            if (wa_duration == null || wa_duration == "알 수 없음" || wa_duration == "")
                            {
                                pw.textBox2_duration.Text = unknown_text;
                            }
                            else
                            {
                                string wa_str = null;
                                int wa_idx = wa_duration.LastIndexOf('.');
                                if (wa_idx > 0)
                                {
                                    wa_str = wa_duration.Substring(0, wa_idx);

                                }
                                else
                                {
                                    wa_str = wa_duration;
                                }
                                pw.textBox2_duration.Text = wa_str;
                            }

                            var wa_composer = queueList[i].author;
                            // The single | binds tighter than ||, so a null value still
                            // short-circuits before the string comparisons. The check therefore
                            // behaves like the || checks used elsewhere.
                            if (wa_composer == null || wa_composer == "알 수 없음" | wa_composer == "")
                            {
                                wa_composer = unknown_text;
                            }
                            pw.textBox3_composer.Text = wa_composer;

                            var wa_album = queueList[i].Album;
                            if (wa_album == null || wa_album == "알 수 없음" | wa_album == "")
                            {
                                wa_album = unknown_text;
                            }
                            pw.textBox4_album.Text = wa_album;
                            var wa_genre = queueList[i].Genre;
                            if (wa_genre == null || wa_genre == "알 수 없음" | wa_genre == "")
                            {
                                wa_genre = unknown_text;
                            }
                            pw.textBox5_genre.Text = wa_genre;
                            var wa_trackNum = queueList[i].TrackNumber;
                            if (wa_trackNum == null || wa_trackNum == "알 수 없음" | wa_trackNum == "")
                            {
                                wa_trackNum = unknown_text;
                            }
                            pw.textBox6_track_num.Text = wa_trackNum;
                            var wa_artist = queueList[i].Artist;
                            if (wa_artist == null || wa_artist == "알 수 없음" | wa_artist == "")
                            {
                                wa_artist = unknown_text;
                            }
                            pw.textBox7_musician.Text = wa_artist;

                            var wa_bitratw = queueList[i].BitRate;
                            if (wa_bitratw == null || wa_bitratw == "알 수 없음" | wa_bitratw == "")
                            {
                                wa_bitratw = unknown_text;
                            }
                            else
                            {
                                // BitRate is parsed as an integer and shown as bit * 8 / 1000 with
                                // integer division. For example, "16000" gives 128000 / 1000 = 128
                                // and is shown as "128Kbps", and 20050 gives 160.4, which
                                // truncates to "160Kbps". A non-numeric value throws and ends the
                                // branch through the empty catch.
                                var bit = int.Parse(wa_bitratw);
                                wa_bitratw = (bit * 8 / 1000).ToString() + "Kbps";
                            }
                            pw.textBox8_bitrate.Text = wa_bitratw;

                            var wa_size = queueList[i].Size;
                            if (wa_size == null || wa_size == "알 수 없음" || wa_size == "")
                            {
                                wa_size = unknown_text;
                                pw.textBox9_file_size.Text = wa_size;
                            }
                            else
                            {
                                // The file size is converted to MB with two decimals, the same
                                // formula as the video dialog.
                                double size = double.Parse(wa_size);
                                size = size / 1024 / 1024;
                                string fsize = string.Format("{0:0.00}", size);
                                pw.textBox9_file_size.Text = fsize + "MB";

                            }

                            // The media info row shows the item's ContentURL as is.
                            var wa_path = queueList[i].ContentURL;
                            pw.textBox10_media_info.Text = wa_path;
                            regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmr_media_info", 1);

                            foreach (Window window in System.Windows.Application.Current.Windows)
                            {
                                if (window is MainWindow)
                                {
                                    if (window.IsActive)
                                    {
                                        pw.Owner = window;
                                        break;
                                    }
                                }
                            }

                            pw.ShowDialog();
                        }
                        catch
                        {
                        }

                    }
                    else if (libType == Const_ImageValue)
                    {
                        try
                        {

                            media_photo_info pw = new media_photo_info();

                            pw.Left = this.Left + this.Width / 2 - 150;
                            pw.Top = this.Top + (this.Height / 2) - 200;

                            pw.temp_path.Content = public_language_lan;

                            String titleSize = queueList[i].title.ToString();
                            // The image dialog uses the same 30-character threshold and the same
                            // four length bands as the video dialog, starting with the photo size
                            // row.
                            int languageMargin = 30;

                            if (titleSize.Length > languageMargin)
                            {
                                double marginSize = 110, langMarginSize = 115;
                                if (titleSize.Length >= languageMargin && titleSize.Length <= 60)
                                {
                                    marginSize = 110;
                                    langMarginSize = 115;
                                }
                                else if (titleSize.Length > 60 && titleSize.Length <= 90)
                                {
                                    marginSize = 140;
                                    langMarginSize = 145;
                                }
                                else if (titleSize.Length > 90 && titleSize.Length <= 120)
                                {
                                    marginSize = 170;
                                    langMarginSize = 175;
                                }
                                else
                                {
                                    marginSize = 200;
                                    langMarginSize = 205;
                                }

                                pw.textBox1_title.Text = queueList[i].title;

                                // Image rows are resolution, file size, date, creator and media
                                // URI, 30 px apart with labels at x=22.
                                pw.photo_size.Margin = new Thickness(22, marginSize, 0, 0);
                                pw.photo_dot_2.Margin = new Thickness(98, marginSize, 0, 0);
                                pw.textBox2_photo_size.Margin = new Thickness(116, langMarginSize, 0, 0);

                                pw.file_size.Margin = new Thickness(22, marginSize + 30, 0, 0);
                                pw.photo_dot_3.Margin = new Thickness(98, marginSize + 30, 0, 0);
                                pw.textBox3_file_size.Margin = new Thickness(116, langMarginSize + 30, 0, 0);

                                pw.date.Margin = new Thickness(22, marginSize + 30 + 30, 0, 0);
                                pw.photo_dot_4.Margin = new Thickness(98, marginSize + 30 + 30, 0, 0);
                                pw.textBox4_date.Margin = new Thickness(116, langMarginSize + 30 + 30, 0, 0);

                                pw.creator.Margin = new Thickness(22, marginSize + 30 + 30 + 30, 0, 0);
                                pw.photo_dot_5.Margin = new Thickness(98, marginSize + 30 + 30 + 30, 0, 0);
                                pw.textBox5_creator.Margin = new Thickness(116, langMarginSize + 30 + 30 + 30, 0, 0);

                                pw.media_uri.Margin = new Thickness(22, marginSize + 30 + 30 + 30 + 30, 0, 0);
                                pw.photo_dot_6.Margin = new Thickness(98, marginSize + 30 + 30 + 30 + 30, 0, 0);
                                pw.textBox6_media_info.Margin = new Thickness(116, langMarginSize + 30 + 30 + 30 + 30, 0, 0);

                            }
                            else
                            {
                                pw.textBox1_title.Text = queueList[i].title;

                                pw.photo_size.Margin = new Thickness(22, 80, 0, 0);
                                pw.photo_dot_2.Margin = new Thickness(98, 80, 0, 0);
                                pw.textBox2_photo_size.Margin = new Thickness(116, 85, 0, 0);

                                pw.file_size.Margin = new Thickness(22, 110, 0, 0);
                                pw.photo_dot_3.Margin = new Thickness(98, 110, 0, 0);
                                pw.textBox3_file_size.Margin = new Thickness(116, 115, 0, 0);

                                pw.date.Margin = new Thickness(22, 140, 0, 0);
                                pw.photo_dot_4.Margin = new Thickness(98, 140, 0, 0);
                                pw.textBox4_date.Margin = new Thickness(116, 145, 0, 0);

                                pw.creator.Margin = new Thickness(22, 170, 0, 0);
                                pw.photo_dot_5.Margin = new Thickness(98, 170, 0, 0);
                                pw.textBox5_creator.Margin = new Thickness(116, 175, 0, 0);

                                pw.media_uri.Margin = new Thickness(22, 200, 0, 0);
                                pw.photo_dot_6.Margin = new Thickness(98, 200, 0, 0);
                                pw.textBox6_media_info.Margin = new Thickness(116, 205, 0, 0);
                            }


                            // The image's photo size row reads the Resolution field, with the same
                            // unknown-text fallback as the other fields.
                            var wp_photoSize = queueList[i].Resolution;
                            if (wp_photoSize == null || wp_photoSize == "알 수 없음" || wp_photoSize == "")
                            {
                                wp_photoSize = unknown_text;
                            }
                            pw.textBox2_photo_size.Text = wp_photoSize;

                            var wp_size = queueList[i].Size;
                            if (wp_size == null || wp_size == "알 수 없음" || wp_size == "")
                            {
                                wp_size = unknown_text;
                                pw.textBox3_file_size.Text = wp_size;
                            }
                            else
                            {
                                double size = double.Parse(wp_size);
                                size = size / 1024 / 1024;
                                string fsize = string.Format("{0:0.00}", size);
                                pw.textBox3_file_size.Text = fsize + "MB";
                            }

                            var wv_date = queueList[i].Date;
                            if (wv_date == null || wv_date == "알 수 없음" || wv_date == "")
                            {
                                wv_date = unknown_text;
                            }
                            pw.textBox4_date.Text = wv_date;

                            try
                            {
                                // The creator comes from the player's GetMediaInfo rather than
                                // from the queue item. It has its own try block so that a null
                                // result or a failed call only sets this row to unknown text
                                // instead of stopping the dialog.
                                var wv_creator = m_Player.GetMediaInfo("Creator").ToString();
                                if (wv_creator == null || wv_creator == "알 수 없음" || wv_creator == "")
                                {
                                    wv_creator = unknown_text;
                                }

                                pw.textBox5_creator.Text = wv_creator;
                            }
                            catch
                            {
                                pw.textBox5_creator.Text = unknown_text;
                            }

                            var wv_media_uri = queueList[i].ContentURL;

                            pw.textBox6_media_info.Text = wv_media_uri;
                            regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmr_media_info", 1);

                            foreach (Window window in System.Windows.Application.Current.Windows)
                            {
                                if (window is MainWindow)
                                {
                                    if (window.IsActive)
                                    {
                                        pw.Owner = window;
                                        break;
                                    }
                                }
                            }
                            pw.ShowDialog();
                        }
                        catch
                        {
                                
                        }

                    }
                }
                catch (Exception ex)
                {
                    LOG.write("playlist info ex2", ex.ToString());
                }

            }
            else if (menuItem.Tag.ToString() == "FileOpen")
            {
                try
                {
                    // FileOpen reads the clicked row through next_index, which is set from
                    // Playlist_right_menu_index as in the other branches.
                    next_index = Playlist_right_menu_index;

                    // A non-null libraryPath is handed to Process.Start as is, so the shell opens
                    // it with whatever is associated with that path.
                    if (queueList[next_index].libraryPath != null)
                    {
                        System.Diagnostics.Process.Start(queueList[next_index].libraryPath);
                    }
                    else
                    {
                        String wp_url = queueList[next_index].contentURL;
                        // Without a libraryPath, a URL that does not contain "http" is treated as
                        // a local path. Its folder, everything before the last backslash, is
                        // opened, so "C:\Music\a.mp3" opens "C:\Music". A path with no backslash
                        // gives -1, Substring throws, and the error is logged. URLs containing
                        // "http" do nothing.
                        if (!wp_url.Contains("http"))
                        {
                            int point = wp_url.LastIndexOf("\\");
                            wp_url = wp_url.Substring(0, point);
                            System.Diagnostics.Process.Start(wp_url);
                        }

                    }
                }
                catch (Exception ex)
                {
                    LOG.write("playlist info ex3", ex.ToString());
                }


            }
        }

        /// <summary>
        /// Marking the preview key event handled stops keystrokes on this button from reaching the
        /// control or the bubbling KeyDown handlers. The prev, stop, pause and play handlers below
        /// do the same for their buttons.
        /// </summary>
        private void image_next_btn_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void image_prev_btn_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
        }
        private void image_stop_btn_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
        }
        private void image_pause_btn_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
        }
        private void image_play_btn_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Handling PreviewKeyDown at window level swallows every key press in the window before
        /// any child sees it. The per-control handlers therefore have no further effect on their
        /// own.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The playlist list view also ignores keys, so arrow keys and Enter do not move the
        /// selection or trigger items.
        /// </summary>
        private void playlist_listView1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Runs when the main window is activated. If only one application window exists there is
        /// nothing to raise, so the method returns at once.
        /// </summary>
        void Main_Activated(Object sender, EventArgs e)
        {
            WindowCollection wc = System.Windows.Application.Current.Windows;

            if (wc.Count == 1)
            {
                return;
            }
            // The first open error window is raised first. ShowActivated on this main window is
            // set to false before the error window is activated.
            foreach (Window window in wc)
            {
                try
                {
                    if (window is Dmr_error_info)
                    {
                        Dmr_error_info delWindow = window as Dmr_error_info;
                        ShowActivated = false;
                        delWindow.Activate();
                        break;
                    }
                }
                catch
                { }
            }


            // The music, photo and video info windows are then activated in that order, the first
            // of each type found. Because each Activate brings its window forward, the window
            // activated last, video info if open, ends up on top. The music loop is the only one
            // without a try block.
            foreach (Window window in wc)
            {
                if (window is media_music_info)
                {
                    media_music_info delWindow = window as media_music_info;
                    delWindow.Activate();
                    break;
                }
            }

            foreach (Window window in wc)
            {
                try
                {
                    if (window is media_photo_info)
                    {
                        media_photo_info delWindow = window as media_photo_info;
                        delWindow.Activate();
                        break;
                    }
                }
                catch { }
            }

            foreach (Window window in wc)
            {
                try
                {
                    if (window is media_video_info)
                    {
                        media_video_info delWindow = window as media_video_info;
                        delWindow.Activate();
                        break;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Builds the header text as "PL_all (count) loc_item, (all_timer)". For example, "All", 3,
        /// "items", "0:10:00" gives "All (3) items, (0:10:00)".
        /// </summary>
        private void allCheck_count(string PL_all, int count, string loc_item, string all_timer)
        {
            all_check_text.Content = PL_all + " (" + count + ") " + loc_item + ", (" + all_timer + ")";
        }

        public String URL_ADD_WMHME(String url)
        {
            return "";
        }

        /// <summary>
        /// When the mouse leaves the list, rows that are neither now playing ("2") nor marked "3"
        /// and are not checked are reset to "0". Checked rows and those two markers keep their
        /// colour.
        /// </summary>
        private void playlist_listView1_MouseLeave(object sender, MouseEventArgs e)
        {
            foreach (LibraryContainer item in playlist_listView1.Items)
            {
                if (item.fontColor != "2" && item.fontColor != "3")
                {
                    if (!item.IsChecked)
                    {
                        item.fontColor = "0";
                    }
                }
            }
            // Refreshing the item view redraws the rows so the reset fontColor values take effect.
            playlist_listView1.Items.Refresh();
        }

    }

}
