using System.Windows.Forms;

namespace FullscreenUser
{
    /// <summary>
    /// The loading sign over the player while a video starts.
    /// </summary>
    public class UserControl_view_load : UserControl
    {
        public UserControl_view_load()
        {
            BackColor = System.Drawing.Color.Black;
            Controls.Add(new Label { Text = "...", Dock = DockStyle.Fill, ForeColor = System.Drawing.Color.White, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
        }
    }
}
