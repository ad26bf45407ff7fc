/*
 * A full-screen top bar for the player, built from Windows Forms controls: a title label, a Pin
 * check box and three buttons. Each of these reports a click through the same Raise helper, which
 * sends event_top_btn with a numeric code. user_set_title is the only way in from outside.
 */
using System.Windows.Forms;
using SmartShareDMR.Properties;
using SmartShareDMR.Utils;

namespace FullscreenUser
{
    /// <summary>
    /// The full-screen top bar over the player: title and window buttons. Codes: 0 pin, 1 close,
    /// 2 normal, 3 mini, 4 topmost (after the Topmost registry value is written).
    /// </summary>
    public class UserControl_view_top : UserControl
    {
        public class EventStatebtn
        {
            public int newState;
        }

        public delegate void EventHandlerBtn(EventStatebtn e);

        public event EventHandlerBtn event_top_btn;

        private readonly Label title = new Label { Dock = DockStyle.Fill, ForeColor = System.Drawing.Color.White };

        public UserControl_view_top(string lan_path)
        {
            BackColor = System.Drawing.Color.FromArgb(48, 48, 48);
            CheckBox pin = new CheckBox { Text = "Pin", Dock = DockStyle.Right, Width = 50, ForeColor = System.Drawing.Color.White };
            pin.CheckedChanged += (s, e) =>
            {
                // The registry value is written before Raise(4), so a handler of code 4 that reads
                // Topmost gets the new state.
                new regedit().fctSetReg(ConstFile.REG_Setting, "Topmost", pin.Checked ? 1 : 0);
                Raise(4);
            };
            // The Fill label is added first, so it takes only the width the right-docked controls
            // leave.
            Controls.Add(title);
            Controls.Add(pin);
            Controls.Add(Button("_", 3));
            Controls.Add(Button("[=]", 2));
            Controls.Add(Button("X", 1));
        }

        private Button Button(string text, int code)
        {
            Button button = new Button { Text = text, Dock = DockStyle.Right, Width = 36, ForeColor = System.Drawing.Color.White };
            button.Click += (s, e) => Raise(code);
            return button;
        }

        private void Raise(int code)
        {
            // With no subscriber a click only changes the control itself.
            if (event_top_btn != null)
                event_top_btn(new EventStatebtn { newState = code });
        }

        public void user_set_title(string text)
        {
            title.Text = text;
        }
    }
}
