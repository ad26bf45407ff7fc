/*
 * Toggle control that keeps a pin flag and shows one of two inner buttons for it: btnVolum while
 * unpinned, btnMute while pinned. Clicking btnVolum pins and clicking btnMute unpins, and each
 * real change raises PinChangeEvent with the new state before swapping visibility.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiniController.Controls
{
    /// <summary>
    /// PinButton.xaml 的交互逻辑
    /// </summary>
    public partial class PinButton : UserControl
    {
        private bool pin=false;
        public delegate void PinChangeArgs(bool state);
        public event PinChangeArgs PinChangeEvent;
        public PinButton()
        {

            InitializeComponent();
            // pin already starts false, so this raises no event; the two lines below set the
            // unpinned look directly.
            Pin = false;
            btnMute.Visibility = Visibility.Collapsed;
            btnVolum.Visibility = Visibility.Visible;
        }
        public bool Pin 
        {
            get
            { 
                return pin;
            }
            set 
            {
                // Assigning the current value does nothing, so no event fires and visibility stays
                // as is.
                if (value != pin)
                {
                    pin = value;
                    if (PinChangeEvent != null)
                    {
                        PinChangeEvent(pin);
                    }
            
                    if (value)
                    {
                        btnMute.Visibility = Visibility.Visible;
                        btnVolum.Visibility = Visibility.Collapsed;



                    }
                    else
                    {

                        btnMute.Visibility = Visibility.Collapsed;
                        btnVolum.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void btnVolum_Click_1(object sender, RoutedEventArgs e)
        {
            Pin = true;
        }

        private void btnMute_Click_1(object sender, RoutedEventArgs e)
        {
            Pin = false;
        }
    }
}
