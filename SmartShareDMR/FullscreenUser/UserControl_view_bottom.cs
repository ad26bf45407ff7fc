using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Control_WPF_HOST_down;

namespace FullscreenUser
{
    /// <summary>
    /// The full-screen bottom bar over the player: hosts the bottom bar control (UserControl_down)
    /// and passes its button codes on (0 loaded, 1 play, 2 pause, 3 stop, 4 previous, 5 next,
    /// 6 mute, 7 volume, 8 seek; the values are in the registry).
    /// </summary>
    public class UserControl_view_bottom : UserControl
    {
        public class EventStatebtn
        {
            public int newState;
        }

        public delegate void EventHandlerBtn(EventStatebtn e);

        public event EventHandlerBtn event_down_btn;

        private readonly UserControl_down down;

        public UserControl_view_bottom(string lan_path)
        {
            down = new UserControl_down(lan_path);
            down.Messagebottom = n =>
            {
                if (event_down_btn != null)
                    event_down_btn(new EventStatebtn { newState = n });
                return true;
            };
            Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = down });
        }

        public int control_btn
        {
            set { down.user_control_btn(value); }
        }

        public int duration
        {
            set { down.user_duration_value(value); }
        }

        public int postion
        {
            set { down.user_postion_value(value); }
        }

        public int slider_volume_value
        {
            set { down.slider_volume_value = value; }
        }

        public void set_next_prev_btn(int count, int index)
        {
            down.user_next_prev_check(count, index);
        }

        // The bar reads the play state, volume and mute from the registry each time it is shown.
        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                down.user_show();
        }
    }
}
