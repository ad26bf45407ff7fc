/*
 * Drives a media control bar: play, pause and stop buttons, previous and next buttons, a seek
 * slider, a volume slider and a mute toggle. The host pushes state in with user_duration_value,
 * user_postion_value and user_next_prev_check, then calls user_show to lay the bar out. Each user
 * action goes back to the host through the Messagebottom delegate as a number, and volume, mute
 * and seek values are also written with regedit_io. A one-second DispatcherTimer copies
 * pos_timer_value into the seek slider and position label, and it moves only when the host calls
 * user_postion_value. UserControl_Loaded calls Messagebottom(0) and wires the timer, so
 * Messagebottom must be assigned before the control loads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


using System.Windows.Threading;
namespace Control_WPF_HOST_down
{
    /// <summary>
    /// UserControl_down.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UserControl_down : UserControl
    {
        [DllImport("user32.dll")]
        static extern void keybd_event(byte vk, byte scan, int flags, ref int extrainfo);

        [DllImport("user32.dll")]
        static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, int dwExtraInfo);

        const uint MOUSEMOVE = 0x0001;
        const uint ABSOLUTEMOVE = 0x8000;
        const uint LBUTTONDOWN = 0x0002;
        const uint LBUTTONUP = 0x0004;
        const uint RBUTTONDOWN = 0x0008;
        const uint RBUTTONUP = 0x0010;

        /// <summary>
        /// Callback into the host, called with 0 on load, 1 play, 2 pause, 3 stop, 4 previous, 5
        /// next, 6 mute, 7 volume and 8 seek.
        /// </summary>
        public delegate bool EventHandlerMessagebottom(int n);

        public EventHandlerMessagebottom Messagebottom;

        public string duration_str;
        public string position_str;
        /// <summary>
        /// Current playback position in seconds; the timer tick and seek handler display it, and
        /// stop, previous and next reset it to 0.
        /// </summary>
        public int pos_timer_value;

        public int slider_value_max;
        public int play_pause_stop_check;
        public int slider_volume_value;

        public int playlist_index;
        public int playlist_count;

        public string Pl_allSelect_item;
        public string locItems;

        public string locmuteon, locmuteoff;

        /// <summary>
        /// Read from ObjectType in user_show; 1 disables volume and mute and gives the seek slider
        /// a fixed range of 4 in the timer tick.
        /// </summary>
        int image_type;

        DispatcherTimer dispatchTimer = new DispatcherTimer();

        Control_WPF_HOST_bottom.regedit_io regedit_io = new Control_WPF_HOST_bottom.regedit_io();
        language lan_btn_tooltip = new language();
        logwrite logwrite = new logwrite();

        /// <summary>
        /// Loads localized tooltips from the language file at lan_path. The empty catch swallows
        /// any failure, such as an empty list making btn[0] throw, so tooltips set before the
        /// failure stay and locmuteon and locmuteoff stay null.
        /// </summary>
        public UserControl_down(string lan_path)
        {
            
            
            InitializeComponent();
            pos_timer_value = 0;

            try
            {
                List<btnTooltip> btn = new List<btnTooltip>();

                btn = lan_btn_tooltip.Button_Tooltip_menu(lan_path);

                slider_seek_video.ToolTip = btn[0].locSeek;
                image_play_btn.ToolTip = btn[0].locPlay;
                image_pause_btn.ToolTip = btn[0].locPause;
                image_stop_btn.ToolTip = btn[0].locStop;
                image_prev_btn.ToolTip = btn[0].locPrev;
                image_next_btn.ToolTip = btn[0].locNext;
                image_mute_btn.ToolTip = btn[0].locMute;


                locmuteon = btn[0].locMute;
                locmuteoff = btn[0].locSound;
            }
            catch
            {
            }
        }

        public void user_show()
        {
            this.Focusable = false;

            image_type = regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "ObjectType",0);

            int control_btn;
            control_btn = regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "set_control_btn", 0);

            int pos;
            pos = regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "set_pause_duration", 0);

            // 1 shows pause and starts the timer, 2 restores the stored pause position, and 3
            // resets to zero; any other value leaves the buttons and timer as they are.
            if (control_btn == 1)//start
            {
                image_play_btn.Visibility = Visibility.Hidden;
                image_pause_btn.Visibility = Visibility.Visible;

                dispatchTimer.Start();
            }

            else if (control_btn == 2) // pause
            {
                image_play_btn.Visibility = Visibility.Visible;
                image_pause_btn.Visibility = Visibility.Hidden;

                slider_seek_video.Value = pos;

                bottom_label_position.Content = duration_info(pos);

                dispatchTimer.Stop();
            }
            else if (control_btn == 3) //stop
            {
                image_play_btn.Visibility = Visibility.Visible;
                image_pause_btn.Visibility = Visibility.Hidden;

                dispatchTimer.Stop();

                slider_seek_video.Value = 0;
                bottom_label_position.Content = "0:00:00";
                pos_timer_value = 0;

            }

            //volume 
            int iVolume = regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "dmr_volume",10);
            int iMute = regedit_io.fctGetReg("GALRALIO\\SELSALIO Smart Share", "dmr_mute",10);
            // Setting the slider value raises ValueChanged when it differs, which writes
            // dmr_volume and sends code 7 to the host.
            slider_volume.Value = iVolume;

            if (iMute == 0)
            {
                image_mute_btn.IsChecked = false; 
            }
            else
            {
                image_mute_btn.IsChecked = true;
            }

            if (image_type == 1)
            {
                // Sets the slider to 0 and then writes the saved level back, because the
                // ValueChanged raised by the 0 would otherwise leave 0 stored as the volume.
                iVolume = (int)slider_volume.Value;
                slider_volume.Value = 0;
                regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmr_volume", iVolume);

                slider_volume.IsEnabled = false;

                image_mute_btn.IsEnabled = false;
            }
            else
            {
                slider_volume.Style = (Style)FindResource("silder_2");
                slider_seek_video.Style = (Style)FindResource("silder");

                slider_volume.IsEnabled = true;
                image_mute_btn.IsEnabled = true;
                slider_seek_video.IsEnabled = true;
            }
       
            int screenWidth;

            // Stretches the bar across the full work-area width, anchored at the left edge.
            screenWidth = (int)System.Windows.SystemParameters.WorkArea.Width;

            this.Margin = new Thickness(0, 0, 0, 0);
            this.Width = screenWidth;
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;


            // Example: count 3 and index 2 give 3 >= 3, so next is disabled, while index 2 > 0
            // leaves previous enabled.
            if (playlist_count <= 1)
            {
                image_next_btn.IsEnabled = false;
                image_prev_btn.IsEnabled = false;
            }
            else
            {
                if (playlist_index + 1 >= playlist_count)                    
                {
                    image_next_btn.IsEnabled = false;
                }
                else
                {
                    image_next_btn.IsEnabled = true;
                }

                if (playlist_index > 0)
                {
                    image_prev_btn.IsEnabled = true;
                      
                }
                else
                {
                    image_prev_btn.IsEnabled = false;
                }
            }

        }
        /////////////////position
        public void user_postion_value(int postion)
       {
            // Only stores the value; the slider and label catch up on the next timer tick.
            position_str = duration_info(postion);

            pos_timer_value = postion;
        }

        /////////////////duration
        public void user_duration_value(int duration)
       {       
           // A zero or negative duration resets the seek slider to a disabled 0-to-10 range, stops
           // the timer and shows play.
           if (duration > 0)
            {
                slider_seek_video.IsEnabled = true;
                duration_str = duration_info(duration);

                slider_value_max = duration;

                bottom_label_duration.Content = duration_str + "  /  ";

                slider_seek_video.Maximum = slider_value_max;
            }
            else
            {
                slider_seek_video.Value = 0;
                slider_seek_video.Maximum = 10;
                slider_seek_video.IsEnabled = false;
                dispatchTimer.Stop();

                duration_str = duration_info(duration);

                bottom_label_duration.Content = duration_str + "  /  ";

                image_pause_btn.Visibility = Visibility.Hidden;
                image_play_btn.Visibility = Visibility.Visible;
            }
        }

        public void user_control_btn(int newstart)
        {

        }

        /// <summary>
        /// Stored for use in user_show, the timer tick and the previous and next handlers.
        /// </summary>
        public void user_next_prev_check(int count, int index)
        {
            playlist_count = count;
            playlist_index = index;
        }

        private void dispatchTimer_Tick(object sender, EventArgs e)
        {
            // Uses a fixed range of 4; reaching position 5 stops playback and writes 3 to
            // set_control_btn, the same code user_show reads as stop.
            if (image_type == 1)
            {
                slider_seek_video.Maximum = 4;

                slider_seek_video.Value = pos_timer_value;
                bottom_label_position.Content = duration_info(pos_timer_value);

                if (pos_timer_value == 5)
                {
                    dispatchTimer.Stop();

                    slider_seek_video.Value = 0;
                    bottom_label_position.Content = "0:00:00";

                    image_pause_btn.Visibility = Visibility.Hidden;
                    image_play_btn.Visibility = Visibility.Visible;

                    regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "set_control_btn", 3);
                }
            }
            else
            {
                slider_seek_video.Value = pos_timer_value;
                bottom_label_position.Content = duration_info(pos_timer_value);

            }
           
             // When the position reaches the slider maximum, playback resets, and if entries
             // remain it moves on by calling the next handler, which sends code 5.
             if (pos_timer_value == slider_seek_video.Maximum)
             {
                 dispatchTimer.Stop();

                 slider_seek_video.Value = 0;
                 bottom_label_position.Content = "0:00:00";

                 image_pause_btn.Visibility = Visibility.Hidden;
                 image_play_btn.Visibility = Visibility.Visible;

                 if (playlist_count <= 1)
                 {
                     image_next_btn.IsEnabled = false;
                     image_prev_btn.IsEnabled = false;
                 }
                 else
                 {
                     // Example: count 3 and index 0 give 1 < 3, so the next handler runs; index 2
                     // gives 3 < 3 false, so next is disabled and the return leaves previous
                     // untouched.
                     if (playlist_index + 1 < playlist_count)
                     {
                         image_next_btn.IsEnabled = true;
                         image_next_btn_Click(null, null);
                     }
                     else
                     {
                         image_next_btn.IsEnabled = false;
                         return;
                     }

                     if (playlist_index > 0)
                     {
                         image_prev_btn.IsEnabled = true;

                     }
                     else
                     {
                         image_prev_btn.IsEnabled = false;
                     }
                 }
            }
        }


        ////////////wpf loaded 
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs before the timer is wired, so a null Messagebottom throws here.
            Messagebottom(0);

            slider_seek_video.Maximum = slider_value_max;
            bottom_label_duration.Content = duration_str + "  /  ";

            dispatchTimer.Tick += new EventHandler(dispatchTimer_Tick);
            // One-second tick, so each tick shows whatever second the host last reported.
            dispatchTimer.Interval = new TimeSpan(0, 0, 1);
        }

        private void image_play_btn_Click(object sender, RoutedEventArgs e)
        {
            Messagebottom(1);

            image_pause_btn.Visibility = Visibility.Visible;
            image_play_btn.Visibility = Visibility.Hidden;

            dispatchTimer.Start();
        }

        private void image_pause_btn_Click(object sender, RoutedEventArgs e)
        {
            Messagebottom(2);

            image_pause_btn.Visibility = Visibility.Hidden;
            image_play_btn.Visibility = Visibility.Visible;
            
            dispatchTimer.Stop();
        }

        private void image_stop_btn_Click(object sender, RoutedEventArgs e)
        {
            Messagebottom(3);

            dispatchTimer.Stop();
            pos_timer_value = 0;
            bottom_label_position.Content = "0:00:00";
            slider_seek_video.Value = 0;
        }

        /// <summary>
        /// playlist_index is not changed here; the host reports the new index later through
        /// user_next_prev_check.
        /// </summary>
        private void image_prev_btn_Click(object sender, RoutedEventArgs e)
        {
            Messagebottom(4);

            dispatchTimer.Stop();
            pos_timer_value = 0;
            bottom_label_position.Content = "0:00:00";
            slider_seek_video.Value = 0;

            image_pause_btn.Visibility = Visibility.Hidden;
            image_play_btn.Visibility = Visibility.Visible;

            if (playlist_count != 0)
            {
                // Tests the index from before the move: index 0 disables previous, and any index
                // above 0 enables it.
                if (playlist_index - 1 >= 0)
                {
                    image_prev_btn.IsEnabled = true;
                }
                else
                {
                    image_prev_btn.IsEnabled = false;
                }
            }
        }

        private void image_next_btn_Click(object sender, RoutedEventArgs e)
        {
            Messagebottom(5);

            
            dispatchTimer.Stop();
            pos_timer_value = 0;
            bottom_label_position.Content = "0:00:00";
            slider_seek_video.Value = 0;

            image_pause_btn.Visibility = Visibility.Hidden;
            image_play_btn.Visibility = Visibility.Visible;
            
            if (playlist_count != 0)
            {
                // Also tests the pre-move index. Example: count 3 and index 0 give 2 > 1, so next
                // stays enabled; index 1 gives 2 > 2 false, so it is disabled.
                if (playlist_count - 1 > playlist_index + 1)
                {
                    image_next_btn.IsEnabled = true;
                }
                else
                {
                    image_next_btn.IsEnabled = false;
                }
            }
        }

        private void image_mute_btn_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Formats seconds as hours, minutes and seconds, for example 3725 as 1:02:05. The h
        /// specifier shows only the hours part, so days are dropped and 90000 seconds gives
        /// 1:00:00.
        /// </summary>
        public string duration_info(int duration)
        {
            TimeSpan time = TimeSpan.FromSeconds(duration);
            return time.ToString(@"h\:mm\:ss");
        }

       
        private void slider_volume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The ### format rounds to a whole number and gives an empty string for values that
            // round to zero, so the empty case becomes "0" before int.Parse.
            string objvalue = slider_volume.Value.ToString("###");
            if (objvalue == "")
            {
                objvalue = "0";
            }
            int value = int.Parse(objvalue);

            regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmr_volume", value);

            Messagebottom(7);
        }

        private void image_mute_btn_Checked(object sender, RoutedEventArgs e)
        {
            int value = 0;
            // A checked toggle writes 1 to dmr_mute and anything else writes 0, before the host
            // gets code 6.
            if (image_mute_btn.IsChecked == false)
            {
                value = 0;
            }
            else
            {
                value = 1;
            }

            regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmr_mute", value);

            Messagebottom(6);
        }

        /// <summary>
        /// Runs on mouse release rather than on each value change, so the host gets one seek (code
        /// 8) per drag; the rounded value is written back to the slider and to pos_timer_value so
        /// the next tick shows the new position.
        /// </summary>
        private void slider_seek_video_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string objvalue = slider_seek_video.Value.ToString("###");

            if (objvalue == "")
            {
                objvalue = "0";
            }
            int value; 
            
            value = int.Parse(objvalue);

            slider_seek_video.Value = value;
            pos_timer_value = value;

            regedit_io.fctSetReg("GALRALIO\\SELSALIO Smart Share", "dmr_video_value", value);     
            
            Messagebottom(8);
        }

        private void view_bottom_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Up key is handled; it opens a message box, and all other keys pass through
            // unhandled.
            if (e.Key == System.Windows.Input.Key.Up)
            {
                System.Windows.MessageBox.Show("up)';);");
            }
        }           
    }
}
