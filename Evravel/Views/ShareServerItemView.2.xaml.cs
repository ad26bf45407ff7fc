/*
 * Code-behind for a share-server item control. It exposes the bound view model, and it turns
 * clicks on the enable toggle and the properties button into two public events, with the control
 * itself as sender, for a parent view to handle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Evravel.Domain;
using Evravel.ViewModels;
using Evravel.Properties;
using System.Windows.Threading;
using DMCStack.Utils;

namespace Evravel.Views
{
    /// <summary>
    /// ShareServerItemView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ShareServerItemView : UserControl
    {
        public event ShareServerItemEnableChanged IsShareServerItemEnableChanged;
        public event ShareServerItemPropertiesChanged IsShareServerItemPropertiesChanged;

        public ShareServerItemView()
        {
            InitializeComponent();
        }

        public ShareServerItemViewModel ShareServerItemViewModel
        {
            // This is null when DataContext is unset or holds a different type.
            get { return this.DataContext as ShareServerItemViewModel; }
        }

        private void Renderer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Thumbnail":
                    break;
            }
        }

        private void tbEnalbed_Click(object sender, RoutedEventArgs e)
        {
            // A parent must subscribe before the user can click, because Invoke on an event with
            // no handlers throws NullReferenceException.
            IsShareServerItemEnableChanged.Invoke(this, new EventArgs());
        }

        private void btnRenderer_Click(object sender, RoutedEventArgs e)
        {
            // The event carries no data, so handlers read the item through the sender's
            // ShareServerItemViewModel.
            IsShareServerItemPropertiesChanged.Invoke(this, new EventArgs());
        }
    }
}
