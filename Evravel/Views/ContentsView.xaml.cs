using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DMCStack.Common;
using Evravel.ViewUtils;

namespace Evravel.Views
{
    /// <summary>
    /// The content browser. ContentsViewModel drives it through the named elements and the members
    /// below; the view model instance is the ContentsViewModelDataSource resource.
    /// </summary>
    public partial class ContentsView : UserControl
    {
        private bool isShowContentCountErrorMsg;
        private bool isMyServerContentErrorMsg;
        private bool isMyServerServiceMsg;

        /// <summary>
        /// The list item under the mouse when a drag starts; cleared when the drop is done.
        /// </summary>
        public ListViewItem HitResult2;

        public ContentsView()
        {
            InitializeComponent();
            tbContentCountErrorMsg.Text = SmartShare.Properties.Resources.resource_str_ContentCountZeroMsg;
            tbMyServerContentErrorMsg.Text = SmartShare.Properties.Resources.resource_str_DMSErrMsg;
            tbMyServerServiceMsg.Text = SmartShare.Properties.Resources.resource_str_isNotService;
        }

        private ContentsViewModel ViewModel
        {
            get { return (ContentsViewModel)FindResource("ContentsViewModelDataSource"); }
        }

        public bool IsShowContentCountErrorMsg
        {
            get { return isShowContentCountErrorMsg; }
            set { isShowContentCountErrorMsg = value; ContentNotfoundMsg(); }
        }

        public bool IsMyServerContentErrorMsg
        {
            get { return isMyServerContentErrorMsg; }
            set { isMyServerContentErrorMsg = value; ContentNotfoundMsg(); }
        }

        public bool IsMyServerServiceMsg
        {
            get { return isMyServerServiceMsg; }
            set { isMyServerServiceMsg = value; ContentNotfoundMsg(); }
        }

        /// <summary>
        /// Shows the empty-list message while the count error is set, or while a search finds
        /// nothing, and the server messages while their flags are set.
        /// </summary>
        public void ContentNotfoundMsg()
        {
            bool searching = !string.IsNullOrEmpty(ViewModel.StrSearchText);
            tbContentCountErrorMsg.Text = searching ? SmartShare.Properties.Resources.resource_str_SearchCountZeroMsg : SmartShare.Properties.Resources.resource_str_ContentCountZeroMsg;
            tbContentCountErrorMsg.Visibility = isShowContentCountErrorMsg || (searching && lvContentsArea.Items.Count == 0) ? Visibility.Visible : Visibility.Collapsed;
            tbMyServerContentErrorMsg.Visibility = isMyServerContentErrorMsg ? Visibility.Visible : Visibility.Collapsed;
            tbMyServerServiceMsg.Visibility = isMyServerServiceMsg ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The cover flow shows only in Album view.
        /// </summary>
        public void ViewBaseTypeChanged(ViewType type)
        {
            CoverFlow.Visibility = type == ViewType.Album ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The first item whose row is at or below the top of the list, or null when none is shown.
        /// </summary>
        public LibraryContainer GetCurrentScreenDefaultItem()
        {
            foreach (object item in lvContentsArea.Items)
            {
                FrameworkElement container = lvContentsArea.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                if (container != null && container.IsVisible && container.TranslatePoint(new Point(), lvContentsArea).Y >= 0)
                {
                    return item as LibraryContainer;
                }
            }
            return null;
        }

        public void SetContentAreaScrollChanged(LibraryContainer item)
        {
            lvContentsArea.ScrollIntoView(item);
        }

        /// <summary>
        /// Lets auto-sized grid columns fit their new content.
        /// </summary>
        public void GridViewReSize()
        {
            GridView gridView = lvContentsArea.View as GridView;
            if (gridView == null)
            {
                return;
            }
            foreach (GridViewColumn column in gridView.Columns)
            {
                column.Width = column.ActualWidth;
                column.Width = double.NaN;
            }
        }

        public void ContentInfomationVisibleControl()
        {
            if (ViewModel.ContentInfo != null)
            {
                ViewModel.ContentInfo.NumberOfCount_SelectedFiles = lvContentsArea.SelectedItems.Count;
            }
            if (ViewModel.mainViewModel != null)
            {
                ViewModel.mainViewModel.RefreshSelectedItemDataVisibility();
            }
        }

        public ObservableCollection<LibraryContainer> GetSelectedItems()
        {
            return new ObservableCollection<LibraryContainer>(lvContentsArea.SelectedItems.Cast<LibraryContainer>());
        }

        public void ListViewSelectedItemClear()
        {
            lvContentsArea.UnselectAll();
            ViewModel.HitResultList.Clear();
        }

        /// <summary>
        /// Return on the list hands the selected items to the renderer whose play list is open.
        /// </summary>
        public void ContentEnterPlay()
        {
            if (ViewModel.dmrViewModel != null && ViewModel.dmrViewModel.CurrentDmr != null && lvContentsArea.SelectedItems.Count > 0)
            {
                ViewModel.mainViewModel.SetMiniControllerStart(ViewModel.dmrViewModel.CurrentDmr);
            }
        }

        public void text_DmrMouseOver_StateChanged(bool isMouseOver)
        {
            text_StateMsg.Text = isMouseOver ? SmartShare.Properties.Resources.resource_str_StateMsg_DmrMouseOver : string.Empty;
        }

        private void cb_serverlists_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel.ContentViewWin != null)
            {
                ViewModel.RefreshContentCollectionView();
            }
        }

        private void lvContentsArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ContentInfomationVisibleControl();
        }

        private void lvContentsArea_HeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            if (header != null && header.Content != null)
            {
                ViewModel.SortHeaderChange(header.Content.ToString());
            }
        }

        private void lvContentsArea_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && ViewModel.mainViewModel != null)
            {
                ViewModel.mainViewModel.ContentEnterPlay();
            }
        }

        /// <summary>
        /// Dragging selected items carries them, in view order, to a renderer tile of DmrView.
        /// </summary>
        private void lvContentsArea_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || lvContentsArea.SelectedItems.Count == 0)
            {
                return;
            }
            HitResult2 = ItemsControl.ContainerFromElement(lvContentsArea, e.OriginalSource as DependencyObject) as ListViewItem;
            if (HitResult2 == null)
            {
                return;
            }
            ViewModel.AddToHitTestResultList();
            ViewModel.ItemDragStart();
            DragDrop.DoDragDrop(lvContentsArea, new DataObject(typeof(ObservableCollection<LibraryContainer>), new ObservableCollection<LibraryContainer>(ViewModel.HitResultList)), DragDropEffects.Copy);
            ViewModel.ItemDragEnd();
        }
    }
}
