/*
 * WPF user control code-behind that only loads its markup.
 */
namespace Evravel {
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// explorer_UserControl1
    /// </summary>
    public partial class explorer_UserControl1 : System.Windows.Controls.UserControl {
        
        public explorer_UserControl1() {
            // Builds the XAML-declared elements; without this call the control renders empty.
            InitializeComponent();
        }
    }
}
