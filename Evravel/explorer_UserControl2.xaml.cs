/*
 * Code-behind for a second WPF user control, likewise holding no logic.
 */
namespace Evravel {
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// explorer_UserControl2
    /// </summary>
    public partial class explorer_UserControl2 : System.Windows.Controls.UserControl {
        
        public explorer_UserControl2() {
            // Loads the control's XAML content, which must happen before any element is accessed.
            InitializeComponent();
        }
    }
}
