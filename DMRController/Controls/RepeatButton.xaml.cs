/*
 * A three-state repeat toggle in which each click advances State through NONE, ALL and SINGLE and
 * back to NONE. The State setter shows only the button matching the state and hides the other two.
 * Click is raised after the change, so listeners read the new State rather than the old one.
 */
using System.Windows;
using System.Windows.Controls;
using DMRController.Utils;

namespace DMRController.Controls
{
    /// <summary>
    /// RepeatButton.xaml 的交互逻辑
    /// </summary>
    public partial class RepeatButton : UserControl
    {
        public delegate void ButtonClick(object sender, RoutedEventArgs e);
        public event ButtonClick Click;

        private RepeatStateEnum state = RepeatStateEnum.NONE;

        public RepeatButton()
        {
            InitializeComponent();

            // This goes through the property rather than the field because the field initializer
            // alone never touches the buttons. It must follow InitializeComponent, which creates
            // the buttons it sets.
            State = RepeatStateEnum.NONE;
        }

        /// <summary>
        /// get / set 播放状态
        /// </summary>
        public RepeatStateEnum State
        {
            get { return state; }
            set
            {
                state = value;
                
                // Any value other than these three leaves every button's visibility unchanged.
                switch (state)
                {
                    case RepeatStateEnum.NONE:
                        btnRepeat.Visibility = Visibility.Visible;
                        btnRepeatAll.Visibility = Visibility.Hidden;
                        btnRepeatSingle.Visibility = Visibility.Hidden;
                        break;

                    case RepeatStateEnum.ALL:
                        btnRepeat.Visibility = Visibility.Hidden;
                        btnRepeatAll.Visibility = Visibility.Visible;
                        btnRepeatSingle.Visibility = Visibility.Hidden;
                        break;

                    case RepeatStateEnum.SINGLE:
                        btnRepeat.Visibility = Visibility.Hidden;
                        btnRepeatAll.Visibility = Visibility.Hidden;
                        btnRepeatSingle.Visibility = Visibility.Visible;
                        break;
                }            
            }
        }

        /// <summary>
        /// SINGLE, and any value that is neither NONE nor ALL, falls to the else branch and returns
        /// to NONE. The sender passed on is the inner button, not this control.
        /// </summary>
        private void btnRepeat_Click_1(object sender, RoutedEventArgs e)
        {
            if (State == RepeatStateEnum.NONE)
            {
                State = RepeatStateEnum.ALL;
            }
            else if (State == RepeatStateEnum.ALL)
            {
                State = RepeatStateEnum.SINGLE;
            }
            else
            {
                State = RepeatStateEnum.NONE;
            }

            // By this point State has already changed, so an exception from a handler is discarded
            // without undoing it.
            try
            {
                if (Click != null)
                {
                    Click(sender, e);
                }
            }
            catch { }
        }
    }
}
