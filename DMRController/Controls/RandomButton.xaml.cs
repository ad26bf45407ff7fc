/*
 * Shows one of two stacked buttons for the shuffle on and off states. Each click flips IsShuffle,
 * which swaps which button is visible, and then raises Click so listeners can read the new value.
 */
using System.Windows;
using System.Windows.Controls;

namespace DMRController.Controls
{
    /// <summary>
    /// RandomButton.xaml 的交互逻辑
    /// </summary>
    public partial class RandomButton : UserControl
    {
        public delegate void ButtonClick(object sender, RoutedEventArgs e);
        public event ButtonClick Click;
        private bool isShuffle = false;

        public RandomButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting this from code only updates the visible button and does not raise Click.
        /// </summary>
        public bool IsShuffle
        {
            get { return isShuffle; }
            set
            {
                isShuffle = value;
                if (isShuffle)
                {
                    btnShuffleFalse.Visibility = Visibility.Hidden;
                    btnShuffleTrue.Visibility = Visibility.Visible;
                }
                else
                {
                    btnShuffleFalse.Visibility = Visibility.Visible;
                    btnShuffleTrue.Visibility = Visibility.Hidden;
                }
            }
        }

        private void btnShuffle_Click_1(object sender, RoutedEventArgs e)
        {
            // The flag is flipped before Click is raised, so handlers see the new value;
            // exceptions from handlers are discarded.
            IsShuffle = !IsShuffle;
            try
            {
                Click(sender, e);
            }
            catch { }
        }
    }
}
