/*
 * Builds the mini controller window around a PlayListPlayer for the UDN it is given. The
 * constructor wires the buttons to the player and the player's state reports to the buttons, then
 * loads the list file. Once the window has a handle, a hook takes the main program's messages,
 * which reload the list, restart it from the first track, refresh the title or bring the window
 * forward. The renderer search starts only after the window has loaded, and the player begins the
 * list when the renderer turns up. State reports come from the renderer's polling thread and are
 * moved onto the UI thread before they touch any control.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using DMCStack.Common;
using PlayListItem = DMRController.Controls.PlayListItem;
using DMRController.Utils;

namespace DMRController
{
    /// <summary>
    /// The mini controller: one renderer's play list, with the play, stop, step, repeat, shuffle,
    /// mute and pin buttons. Its title is the one the main program looks for, and it takes the
    /// main program's MiniRequestType messages (0x0BB5).
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The message number the main program sends to this window; wParam carries the
        /// MiniRequestType.
        /// </summary>
        private const int WM_USER = 0x0bb5;

        private readonly PlayListPlayer player;

        public MainWindow(string uuid)
        {
            InitializeComponent();

            player = new PlayListPlayer(uuid);
            // The player takes the button's initial repeat state, so both agree before the first
            // click.
            player.Repeat = btnRepeat.State;
            // BeginInvoke queues ShowState on the UI thread without making the polling thread wait
            // for it.
            player.StateChanged += (name, value) => Dispatcher.BeginInvoke(new Action(() => ShowState(name, value)));
            this.Title = player.Title;

            btnPlayPause.Click += btnPlayPause_Click;
            btnRepeat.Click += (sender, e) => player.Repeat = btnRepeat.State;
            btnRandom.Click += (sender, e) => player.Shuffle = btnRandom.IsShuffle;
            btnMute.MuteChangeEvent += player.SetMute;
            btnPin.PinChangeEvent += pin => this.Topmost = pin;

            // The list is read before any renderer is known, so the view fills at once and PlayAt
            // later finds the items in place.
            LoadPlayList();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // A hook needs the window handle, which exists only from OnSourceInitialized onwards.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The search reports back on this thread; the renderer starts the list when found.
            player.FindRenderer();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            player.Close();
        }

        private void LoadPlayList()
        {
            player.Load();
            lvPlayList.Items.Clear();
            foreach (LibraryContainer item in player.Items)
            {
                // Count before the add is the new item's position, so item i gets index i, the
                // same index the player uses in Items.
                lvPlayList.Items.Add(new PlayListItem(item, lvPlayList.Items.Count));
            }
        }

        private void ShowState(string name, string value)
        {
            if (name == "TransportState")
            {
                // PLAYING and TRANSITIONING both set the button's play state; any other state,
                // such as STOPPED or PAUSED_PLAYBACK, clears it.
                btnPlayPause.PLAY = value == "PLAYING" || value == "TRANSITIONING";
                // Current is -1 before the first track, which leaves no row selected.
                lvPlayList.SelectedIndex = player.Current;
            }
            else if (name == "Mute")
            {
                // Events are off while the state comes from the renderer, so setting Mute here
                // does not send a SetMute back to it.
                btnMute.IsEventEnabled = false;
                btnMute.Mute = value == "1";
                btnMute.IsEventEnabled = true;
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Any other message returns with handled still false, so WPF processes it as usual.
            if (msg != WM_USER)
                return IntPtr.Zero;

            switch ((MiniRequestType)wParam.ToInt32())
            {
                case MiniRequestType.MINIREQ_PLAYLISTREFRESH:
                    LoadPlayList();
                    break;
                case MiniRequestType.MINIREQ_PLAYLISTREFRESHTOPLAY:
                    LoadPlayList();
                    // The sender waits for this message; the renderer is called after it returns.
                    Dispatcher.BeginInvoke(new Action(() => player.PlayAt(0)));
                    break;
                case MiniRequestType.MINIREQ_TITLECHANGED:
                    this.Title = player.Title;
                    break;
                case MiniRequestType.MINIREQ_TOPMOST:
                    this.WindowState = WindowState.Normal;
                    this.Activate();
                    this.Topmost = true;
                    // Setting Topmost to true and then to the pin state lifts the window above the
                    // others but leaves it topmost only when pinned.
                    this.Topmost = btnPin.Pin;
                    break;
            }
            // Every 0x0BB5 message counts as handled, including a MiniRequestType that is not
            // listed.
            handled = true;
            return IntPtr.Zero;
        }

        private void btnPlayPause_Click(object sender, RoutedEventArgs e)
        {
            // The button has switched already; it switches back when the renderer refuses.
            if (!(btnPlayPause.PLAY ? player.Play() : player.Pause()))
            {
                btnPlayPause.PLAY = !btnPlayPause.PLAY;
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            player.Stop();
            // The button is cleared whether or not the renderer accepted the stop.
            btnPlayPause.PLAY = false;
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            player.Step(-1);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            player.Step(1);
        }

        private void lvPlayList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // With no row selected the index is -1, and PlayAt returns false without calling the
            // renderer.
            player.PlayAt(lvPlayList.SelectedIndex);
        }
    }
}
