using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using FullscreenUser;
using LibMediaRenderer;
using MediaPlayerCtrl;
using SmartShareDMR.Utils;

namespace SmartShareDMR
{
    /// <summary>
    /// The window's state, constants and helpers that the other parts use and none of them holds.
    /// </summary>
    public partial class MainWindow : Window
    {
        // Media kinds, as the player's DoPlay takes them.
        private const int Const_AudioValue = 1, Const_ImageValue = 2, Const_VideoValue = 3;
        // Messages: 3004 to and from the server, 3005 commands to this renderer (wParam 701-703, 42, 34).
        private const int WM_DMR_AND_DMS_EVENT = 3004, WM_MY_WINDOW_ANOTHER_WINDOW_EVENT = 3005, WM_MY_DLNA_EVENT = 3006;
        private const uint MOUSEEVENTF_LEFTDOWN = 2, MOUSEEVENTF_LEFTUP = 4;
        // The player's failure codes of DoPlay (0 started, 10 check the state and retry).
        private const int PLAYSTART_ERROR_FILE_OPEN = 1, PLAYSTART_ERROR_FILE_FORMAT = 2, PLAYSTART_ERROR_CODEC_OPEN = 3;

        [DllImport("user32.dll")]
        private static extern bool ChangeWindowMessageFilter(uint message, uint dwFlag);
        [DllImport("user32.dll")]
        private static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, int dwExtraInfo);
        [DllImport("user32.dll")]
        private static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, IntPtr dwExtraInfo);

        private Player m_Player;
        private DMRServiceCtrl m_DMRServiceCtrl;
        private UserControl_view_top Control_top;
        private UserControl_view_bottom Control_bottom;
        private UserControl_view_load Control_load;
        private LibraryContainer Currentlib;
        private ResourceDictionary resourceDir;

        private int next_index, Playlist_right_menu_index, timer_image_check, image_type, playstatechange_playing_flag,
            Media_TYPE_value, wpf_slider_value, wpf_slider_volume, Last_mediaType, mouse_time, play_To_stop_check,
            playlist_put_index, play_faile_count, playlist_add_count, max_slider_value,
            dual_screen_x, dual_screen_width, dual_screen_height, dual_screen_count, dual_screen_host_top_widht;
        private double sumres, public_pos_y, Playlist_drag_pos_y;
        private string public_language_lan, Last_playURL, public_webdownpathURL, public_subpath, m_devicename, m_guid,
            m_OsVersion, locItems, locmuteon, locmuteoff, Pl_allSelect_item;
        private bool fullScreen_check, playlist_click, Check_State, PlayerStateChange_check, play_to_check_start,
            popup_menu_mute_check, multy_play_check, double_temp_content, keyboradcheck, mouse_drag_start,
            mouse_left_down, mouseCaptured, btnItemrepeat_button_check, btnItemrendom_button_check,
            btnitemrepeat_button_singel_check;

        // Rubber-band selection over the play list.
        private IInputElement scrollContent;
        private Point end, selectionStart;
        private AutoScroller autoScroller;
        private SelectionAdorner selectionAdorner;

        // The 701 play request: the user's DMRPlayList.xml is queued and its last item played.
        private void DMRREQ_PLAYCONTENT()
        {
            DMR_doubleclick();
        }

        private void close_btn_Click_1(object sender, RoutedEventArgs e)
        {
            // The renderer stays reachable: a controller's Play shows the window again.
            image_stop_btn_Click_1(sender, e);
            this.Hide();
        }

        // A closed window (34, a new name) ends the program: the hidden error dialog, a window of
        // its own, would otherwise keep it running.
        private void Main_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void smartshare_error(string description)
        {
            error_info.show_error(description);
        }

        // Mouse moves over the hosted player show the full-screen bars.
        private void filter_MessageFilterEvent(System.Windows.Forms.Message msg)
        {
            if (fullScreen_check && msg.Msg == (int)MessageFilter.MessageInputType.WM_MOUSEMOVE)
            {
                host_mousermove_top.Visibility = Visibility.Visible;
                host_mousermove_down.Visibility = Visibility.Visible;
            }
        }

        private void DMR_ToolTip(List<ToolTip_List_item> tooltip_list)
        {
            foreach (LibraryContainer item in playlist_listView1.Items)
            {
                ListViewItem row = playlist_listView1.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
                if (row != null)
                    row.ToolTip = tooltip_list[0].item_title + " : " + item.Title + "\n" + tooltip_list[0].item_duration + " : "
                        + item.Duration + "\n" + tooltip_list[0].item_type + " : " + item.Type;
            }
        }

        // The play list item under a point, or null.
        private object GetTypeOfControlFromListBox2(ListView list, Point point)
        {
            DependencyObject hit = Hit(list, point);
            while (hit != null && !(hit is ListViewItem))
                hit = VisualTreeHelper.GetParent(hit);
            return hit == null ? null : list.ItemContainerGenerator.ItemFromContainer(hit);
        }

        // The check box of a play list row under a point, or null.
        private object GetTypeOFControlFromCheckBox(ListView list, Point point)
        {
            DependencyObject hit = Hit(list, point);
            while (hit != null && !(hit is CheckBox) && !(hit is ListViewItem))
                hit = VisualTreeHelper.GetParent(hit);
            return hit as CheckBox;
        }

        private static DependencyObject Hit(ListView list, Point point)
        {
            HitTestResult result = VisualTreeHelper.HitTest(list, point);
            return result == null ? null : result.VisualHit;
        }

        // Starts a rubber-band selection from an empty spot of the play list: the rows it covers are checked.
        private void AdornerStart(MouseButtonEventArgs e)
        {
            if (selectionAdorner == null)
            {
                selectionAdorner = new SelectionAdorner(playlist_listView1);
                AdornerLayer.GetAdornerLayer(playlist_listView1).Add(selectionAdorner);
                scrollContent = playlist_listView1;
                autoScroller = new AutoScroller((ScrollViewer)((Border)VisualTreeHelper.GetChild(playlist_listView1, 0)).Child);
                playlist_listView1.MouseMove += (s, args) =>
                {
                    if (!mouseCaptured)
                        return;
                    Rect area = new Rect(selectionStart, args.GetPosition(playlist_listView1));
                    selectionAdorner.SelectionArea = area;
                    foreach (LibraryContainer item in playlist_listView1.Items)
                    {
                        ListViewItem row = playlist_listView1.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
                        if (row != null)
                            item.IsChecked = area.IntersectsWith(new Rect(row.TranslatePoint(new Point(), playlist_listView1), row.RenderSize));
                    }
                };
                playlist_listView1.PreviewMouseLeftButtonUp += (s, args) =>
                {
                    mouseCaptured = false;
                    selectionAdorner.IsEnabled = false;
                    playlist_listView1.ReleaseMouseCapture();
                };
            }
            selectionStart = e.GetPosition(playlist_listView1);
            selectionAdorner.SelectionArea = new Rect(selectionStart, selectionStart);
            selectionAdorner.IsEnabled = true;
            mouseCaptured = playlist_listView1.CaptureMouse();
        }

        // The row a right click is on is the one the play list menu acts on.
        private void playlist_item_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Playlist_right_menu_index = playlist_listView1.ItemContainerGenerator.IndexFromContainer((ListViewItem)sender);
        }

        #region play list buttons
        private void playlist_btn_open_Click(object sender, RoutedEventArgs e)
        {
            ShowPlaylist(true);
        }

        private void playlist_btn_close_Click(object sender, RoutedEventArgs e)
        {
            ShowPlaylist(false);
        }

        // The 348-pixel play list column, as the start restores it.
        private void ShowPlaylist(bool show)
        {
            playlist_click = show;
            this.Width += show ? 348.0 : -348.0;
            view_bottom.Margin = new Thickness(0.0, 0.0, show ? 348.0 : 0.0, 18.0);
            view_center.Margin = new Thickness(0.0, 38.0, show ? 348.0 : 0.0, 84.0);
            Visibility shown = show ? Visibility.Visible : Visibility.Collapsed;
            playlist_view_top.Visibility = shown;
            playlist_line.Visibility = shown;
            play_list_grid.Visibility = shown;
            playlist_btn_open.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
            playlist_btn_close.Visibility = shown;
        }

        // Removes the checked rows; the one playing stays.
        private void btnItemDelete_Click(object sender, RoutedEventArgs e)
        {
            for (int i = queueList.Count - 1; i >= 0; i--)
                if (queueList[i].IsChecked && queueList[i].FontColor != "2")
                    queueList.RemoveAt(i);
            for (int i = 0; i < queueList.Count; i++)
                queueList[i].insertIndex = i;
        }

        private void AllCheck_Click(object sender, RoutedEventArgs e)
        {
            foreach (LibraryContainer item in queueList)
                item.IsChecked = AllCheck.IsChecked == true;
        }

        // Repeat goes off, all, one, off; shuffle off, on. The end of an item reads the flags.
        private void btnItemrepeat_Click(object sender, RoutedEventArgs e)
        {
            bool all = sender == btnItemrepeat_Off, single = sender == btnItemrepeat_On;
            btnItemrepeat_button_check = all;
            btnitemrepeat_button_singel_check = single;
            btnItemrepeat_Off.Visibility = !all && !single ? Visibility.Visible : Visibility.Collapsed;
            btnItemrepeat_On.Visibility = all ? Visibility.Visible : Visibility.Collapsed;
            btnItemrepeat_single_On.Visibility = single ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnItemrandom_Click(object sender, RoutedEventArgs e)
        {
            btnItemrendom_button_check = sender == btnItemrandom_Off;
            btnItemrandom_On.Visibility = btnItemrendom_button_check ? Visibility.Visible : Visibility.Collapsed;
            btnItemrandom_Off.Visibility = btnItemrendom_button_check ? Visibility.Collapsed : Visibility.Visible;
        }
        #endregion
    }
}
