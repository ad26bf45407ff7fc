/*
 * Swaps a play button and a pause button to show playback state. A click on either one first flips
 * PLAY and then forwards the click to Click subscribers, who can read PLAY to tell which action
 * was asked for.
 */
using System.Windows;
using System.Windows.Controls;

namespace DMRController.Controls
{
    /// <summary>
    /// Interaction logic for PlayPauseButton.xaml
    /// </summary>
    public partial class PlayPauseButton : UserControl
    {
        public PlayPauseButton()
        {
            InitializeComponent();
            this.PLAY = false;
        }

        private bool play = false;
        public bool PLAY
        {
            get { return play; }
            set
            {
                // There is no change check or veto here: every assignment updates the field and
                // the visibility, and setting PLAY from code raises no Click.
                this.play = value;
                if (value)
                {
                    this.btnPause.Visibility = Visibility.Visible;
                    this.btnPlay.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.btnPause.Visibility = Visibility.Hidden;
                    this.btnPlay.Visibility = Visibility.Visible;
                }
            }
        }

        public delegate void ButtonClick(object sender, RoutedEventArgs e);
        public event ButtonClick Click;
        private void btnPlay_Click_1(object sender, RoutedEventArgs e)
        {
            // PLAY is set before Click is raised, so handlers see true after a play click; sender
            // is the inner button, not this control.
            this.PLAY = true;
            if (Click != null)
            {
                Click(sender, e);
            }

        }

        private void btnPause_Click_1(object sender, RoutedEventArgs e)
        {
            this.PLAY = false;
            if (Click != null)
            {
                Click(sender, e);
            }
        }
    }
}
