/*
 * Shows a mute state by swapping two buttons, one visible while the other is hidden. Clicking the
 * visible button asks Mute for the opposite state. Mute may let MuteChangeEvent subscribers veto
 * the change before the field and the button visibility are updated.
 */
using System.Windows;
using System.Windows.Controls;

namespace DMRController.Controls
{
    /// <summary>
    /// Interaction logic for MuteButton.xaml
    /// </summary>
    public partial class MuteButton : UserControl
    {
        public MuteButton()
        {
            InitializeComponent();

            // The field already holds false, so this assignment does nothing and raises no event;
            // the next two lines set the starting visibility directly.
            this.Mute = false;
            this.btnMute.Visibility = Visibility.Hidden;
            this.btnVolum.Visibility = Visibility.Visible;
        }

        bool mute = false;
        /// <summary>
        /// True == 静音
        /// </summary>
        public bool Mute
        {
            get { return this.mute; }
            set
            {
                // Only a real change goes on, so assigning the current value leaves everything as
                // it is and raises no event.
                if(value != mute)
                {
                    bool change = true;
                    if (MuteChangeEvent != null && IsEventEnabled)
                    {
                        // A handler returning false vetoes the change, which leaves both the field
                        // and the buttons untouched; with several subscribers, only the last
                        // handler's return value counts.
                        change = MuteChangeEvent(value);
                    }
                    if (change)
                    {
                        this.mute = value;
                        if (value)
                        {
                            this.btnMute.Visibility = Visibility.Visible;
                            this.btnVolum.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            this.btnMute.Visibility = Visibility.Hidden;
                            this.btnVolum.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }

        public delegate bool MuteChangeArgs(bool state);
        public event MuteChangeArgs MuteChangeEvent;
        /// <summary>
        /// When false, Mute applies changes without asking MuteChangeEvent at all.
        /// </summary>
        public bool IsEventEnabled = true;

        private void btnVolum_Click_1(object sender, RoutedEventArgs e)
        {
            this.Mute = true;
        }

        private void btnMute_Click_1(object sender, RoutedEventArgs e)
        {
            this.Mute = false;
        }
    }
}
