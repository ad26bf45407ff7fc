/*
 * Code-behind for one share-server entry that forwards its two button clicks to subscribers as
 * events, leaving the actual enabling or property editing to whoever handles
 * IsShareServerItemEnableChanged and IsShareServerItemPropertiesChanged.
 */
namespace Evravel.Views {
    using System;
    using System.Windows;
    using System.Windows.Media.Animation;
    using System.Windows.Interop;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ShareServerItemView.xaml
    /// </summary>
    public partial class ShareServerItemView : UserControl {
        public ShareServerItemView() {
            InitializeComponent();
        }

        /// <summary>
        /// Typed access to the DataContext; null when it holds anything other than a
        /// ShareServerItemViewModel.
        /// </summary>
        public ViewModels.ShareServerItemViewModel ShareServerItemViewModel {
            get { return this.DataContext as ViewModels.ShareServerItemViewModel; }
        }

        private void Renderer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            
        }

        private void tbEnalbed_Click(object sender, RoutedEventArgs e) {
            // Passes this view as sender with empty EventArgs, so handlers identify the toggled
            // item from the sender alone.
            this.IsShareServerItemEnableChanged(this, new System.EventArgs());
        }

        private void btnRenderer_Click(object sender, RoutedEventArgs e) {
            this.IsShareServerItemPropertiesChanged(this, new System.EventArgs());
        }

        public event ShareServerItemEnableChanged IsShareServerItemEnableChanged;

        public event ShareServerItemPropertiesChanged IsShareServerItemPropertiesChanged;

    }
}
