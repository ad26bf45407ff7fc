/*
 * Code-behind for a control that shows renderer items (DMRItem) in a horizontally paged strip and
 * a queue list, and turns mouse and drag input on them into view-model calls. Clicks and drops are
 * mapped to data items by hit testing and walking up the visual tree to the item container. A left
 * click starts the mini controller for a renderer, a right click selects an item and attaches a
 * Properties menu, and a drop of library containers queues them on that renderer. Paging shifts
 * the WrapPanel's left margin by one item width and writes the page text and button states to
 * dependency properties. The view model always comes from LayoutRoot.DataContext, and wrapPanel is
 * only set once dmrlists has raised SizeChanged.
 */
using DMCStack.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Evravel.Models;
using Evravel.ViewModels;
using System.Collections.ObjectModel;
using Evravel.ViewUtils;
using Evravel.Views;
using DMCStack.Utils;
using SmartShare.ViewUtils;
using System.ComponentModel;

namespace Evravel.Views
{
    public partial class DmrView : UserControl
    {
        /// <summary>
        /// Parameterless delegate used to pass a lambda to Dispatcher.Invoke.
        /// </summary>
        public delegate void ThisDelegate();

        public event DMRItemMouseEvent DMRItemMouseEnter;

        /// <summary>
        /// Read from LayoutRoot.DataContext on every access, not cached. If the DataContext is not
        /// a DmrViewModel this yields null, and each member that dereferences it would throw
        /// NullReferenceException.
        /// </summary>
        private DmrViewModel dmrViewModel
        {
            get
            {
                return LayoutRoot.DataContext as DmrViewModel;
            }
        }
        /// <summary>
        /// Shared logger instance, used by the renderer drop handler to record exceptions.
        /// </summary>
        private LoggingMessageControl logger = LoggingMessageControl.Instance;
        /// <summary>
        /// Item found by the last right-click hit test. It is written by ListBoxHitTestFilter and
        /// read by Dmr_ContextMenu_Click to know which renderer the menu belongs to.
        /// </summary>
        private ListBoxItem hitResult;
        /// <summary>
        /// Captured from the first SizeChanged of the renderer panel. The page buttons dereference
        /// it, so they depend on that event having fired first.
        /// </summary>
        private WrapPanel wrapPanel;
        /// <summary>
        /// Holds at most one queue item, replaced on each left click on a row and cleared after a
        /// renderer drop.
        /// </summary>
        private ObservableCollection<PlayListItem> hitResultList = new ObservableCollection<PlayListItem>();
        /// <summary>
        /// Width of one renderer slot. Paging moves the panel by this amount per step, and page
        /// numbers are widths divided by it.
        /// </summary>
        private int itemwidth = 163;

        /// <summary>
        /// InitializeComponent must run first so LayoutRoot and its DataContext exist. The view
        /// model then gets a back-reference to this view, and the tooltip starts with the "open"
        /// text used for the unchecked state.
        /// </summary>
        public DmrView()
        {
            InitializeComponent();
            this.dmrViewModel._dmrView = this;
            this.opencheckbox.ToolTip = SmartShare.Properties.Resources.resource_str_DmrViewOpen;
        }

        /// <summary>
        /// DoWork immediately calls Dispatcher.Invoke, which is synchronous, so the hit test and
        /// the mini-controller call run on the UI thread while the worker thread only waits. A
        /// click that misses every item yields null, and null is then passed to
        /// SetMiniControllerStart.
        /// </summary>
        private void DMRArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += delegate(object s1, DoWorkEventArgs e1)
            {
                base.Dispatcher.Invoke(DispatcherPriority.Normal, new ThisDelegate(() =>
                {
                    ListBox listBox = (ListBox)sender;
                    DMRItem dMRItem = (DMRItem)GetDataFromListBox(this.dmrListBox, e.GetPosition(listBox));
                    this.dmrViewModel.MainViewModel.SetMiniControllerStart(dMRItem);
                }));
            };
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// hitResult is cleared first so a click on empty space leaves no stale item. A point hit
        /// test then lets the filter select and store the first ListBoxItem it meets. A new context
        /// menu is built and attached to that item on each right click.
        /// </summary>
        private void dmrListBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBox listBox = (ListBox)sender;
            this.hitResult = null;
            Point position = Mouse.GetPosition(listBox);
            VisualTreeHelper.HitTest(listBox, new HitTestFilterCallback(this.ListBoxHitTestFilter), new HitTestResultCallback(this.ListBoxHitTestResult), new PointHitTestParameters(position));
            if (this.hitResult != null)
            {
                this.hitResult.ContextMenu = this.DmrContextMenu();
            }
        }

        /// <summary>
        /// Sorts the clicked element into header checkbox, queue row or other. A row becomes the
        /// only entry of hitResultList and sets the left-button flag in the view model. Clicks on
        /// the list itself, a scrollbar or empty space do nothing.
        /// </summary>
        private void QueueListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBox listBox = (ListBox)sender;
            Point point = Mouse.GetPosition(listBox);
            object typeOfControlFromListBox = GetTypeOfControlFromListBox(listBox, point);
            CheckBox checkBox = typeOfControlFromListBox as CheckBox;
            PlayListItem playListItem = typeOfControlFromListBox as PlayListItem;
            if (playListItem != null)
            {
                this.dmrViewModel.DmrMouseLeftButtonDown = true;
            }
            if (checkBox != null)
            {
                this.dmrViewModel.HeaderCheckBox = checkBox;
                // .Value throws InvalidOperationException if the checkbox is in the indeterminate
                // (null) state.
                if (!checkBox.IsChecked.Value)
                {
                    // The foreach casts each item to PlayListItem, so any other item type would
                    // throw InvalidCastException.
                    foreach (PlayListItem current in listBox.Items)
                    {
                        listBox.SelectedItems.Add(current);
                    }
                    return;
                }
                listBox.SelectedItems.Clear();
                checkBox.IsChecked = new bool?(true);
                this.dmrViewModel.HeaderCheckBox = checkBox;
                return;
            }
            else
            {
                if (playListItem == null)
                {
                    return;
                }
                this.hitResultList.Clear();
                this.hitResultList.Add(playListItem);
                return;
            }
        }

        private void QueueListBox_MouseMove(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Called for each visual during the walk. The first ListBoxItem it meets is selected and
        /// stored, and Stop ends the whole hit test. Any other element is skipped itself, but its
        /// children are still tested.
        /// </summary>
        public HitTestFilterBehavior ListBoxHitTestFilter(DependencyObject o)
        {
            ListBoxItem listBoxItem = o as ListBoxItem;
            if (listBoxItem != null)
            {
                this.hitResult = listBoxItem;
                listBoxItem.IsSelected = true;
                return HitTestFilterBehavior.Stop;
            }
            return HitTestFilterBehavior.ContinueSkipSelf;
        }

        /// <summary>
        /// Keeps the walk going for any overlap with the test area and stops when the detail is
        /// Empty or NotCalculated.
        /// </summary>
        public HitTestResultBehavior ListBoxHitTestResult(HitTestResult result)
        {
            IntersectionDetail intersectionDetail = ((GeometryHitTestResult)result).IntersectionDetail;
            switch (intersectionDetail)
            {
                case IntersectionDetail.FullyInside:
                case IntersectionDetail.FullyContains:
                case IntersectionDetail.Intersects:
                    return HitTestResultBehavior.Continue;
                default:
                    return HitTestResultBehavior.Stop;
            }
        }

        /// <summary>
        /// Climbs from the element under the point until ItemFromContainer yields a data item.
        /// Reaching a ScrollBar returns the ListBox. Reaching a GridViewColumnHeader returns the
        /// nearest CheckBox passed on the way, or the ListBox if none. Reaching the ListBox itself,
        /// or hitting nothing, returns null. Callers cast the result with as, so a returned ListBox
        /// matches neither CheckBox nor PlayListItem and is ignored.
        /// </summary>
        private static object GetTypeOfControlFromListBox(ListBox source, Point point)
        {
            UIElement uIElement = source.InputHitTest(point) as UIElement;
            if (uIElement != null)
            {
                object obj = DependencyProperty.UnsetValue;
                CheckBox checkBox = null;
                while (obj == DependencyProperty.UnsetValue)
                {
                    obj = source.ItemContainerGenerator.ItemFromContainer(uIElement);
                    if (obj == DependencyProperty.UnsetValue)
                    {
                        uIElement = (VisualTreeHelper.GetParent(uIElement) as UIElement);
                        ScrollBar scrollBar = uIElement as ScrollBar;
                        GridViewColumnHeader gridViewColumnHeader = uIElement as GridViewColumnHeader;
                        // Only the first CheckBox on the way up is kept, so the one nearest the
                        // click wins over any further ancestors.
                        if (checkBox == null)
                        {
                            checkBox = (uIElement as CheckBox);
                        }
                        if (scrollBar != null)
                        {
                            return source;
                        }
                        if (gridViewColumnHeader != null)
                        {
                            if (checkBox != null)
                            {
                                return checkBox;
                            }
                            return source;
                        }
                    }
                    if (uIElement == source)
                    {
                        return null;
                    }
                }
                if (obj != DependencyProperty.UnsetValue)
                {
                    return obj;
                }
            }
            return null;
        }
        /// <summary>
        /// Hit tests a rectangle covering the whole ListView from (0,0) to its ActualWidth and
        /// ActualHeight. Item containers that intersect it are selected when cb is unchecked and
        /// deselected when it is checked. The filters return Continue rather than Stop, so every
        /// such item is visited, not just the first.
        /// </summary>
        public void GridViewCheckBoxProcess(CheckBox cb, ListView lv)
        {
            RectangleGeometry rectangleGeometry = new RectangleGeometry(new Rect(new Point(0.0, 0.0), new Point(lv.ActualWidth, lv.ActualHeight)));
            if (!cb.IsChecked.Value)
            {
                VisualTreeHelper.HitTest(lv, new HitTestFilterCallback(this.ListViewHitTestFilter2), new HitTestResultCallback(this.ListViewHitTestResult), new GeometryHitTestParameters(rectangleGeometry));
                return;
            }
            VisualTreeHelper.HitTest(lv, new HitTestFilterCallback(this.ListViewHitTestFilter3), new HitTestResultCallback(this.ListViewHitTestResult), new GeometryHitTestParameters(rectangleGeometry));
        }
        /// <summary>
        /// Returning Continue for any overlap keeps the walk going until all intersecting items
        /// have been visited.
        /// </summary>
        public HitTestResultBehavior ListViewHitTestResult(HitTestResult result)
        {
            IntersectionDetail intersectionDetail = ((GeometryHitTestResult)result).IntersectionDetail;
            switch (intersectionDetail)
            {
                case IntersectionDetail.FullyInside:
                case IntersectionDetail.FullyContains:
                case IntersectionDetail.Intersects:
                    return HitTestResultBehavior.Continue;
                default:
                    return HitTestResultBehavior.Stop;
            }
        }
        /// <summary>
        /// Continue tests the item and its children. ContinueSkipSelf skips other elements but
        /// still descends into them, so nested items are reached.
        /// </summary>
        public HitTestFilterBehavior ListViewHitTestFilter2(DependencyObject o)
        {
            ListViewItem listViewItem = o as ListViewItem;
            if (listViewItem != null)
            {
                listViewItem.IsSelected = true;
                return HitTestFilterBehavior.Continue;
            }
            return HitTestFilterBehavior.ContinueSkipSelf;
        }
        public HitTestFilterBehavior ListViewHitTestFilter3(DependencyObject o)
        {
            ListViewItem listViewItem = o as ListViewItem;
            if (listViewItem != null)
            {
                if (listViewItem.IsSelected)
                {
                    listViewItem.IsSelected = false;
                }
                return HitTestFilterBehavior.Continue;
            }
            return HitTestFilterBehavior.ContinueSkipSelf;
        }

        private void DMRArea_PreviewDrop(object sender, DragEventArgs e)
        {

        }

        #region Mouse Event Handlers

        /// <summary>
        /// Takes the dropped library containers from the data object and passes them, with the
        /// current renderer and a null second argument, to the view model. Any exception, including
        /// a failed cast of the dropped data, is swallowed, so a failed drop has no visible effect.
        /// </summary>
        private void DMRArea_PreviewDrop2(object sender, DragEventArgs e)
        {

            try
            {
                ObservableCollection<PlayListItem> playListItems = (ObservableCollection<PlayListItem>)e.Data.GetData(typeof(ObservableCollection<PlayListItem>));
                ObservableCollection<LibraryContainer> libraryContainers = (ObservableCollection<LibraryContainer>)e.Data.GetData(typeof(ObservableCollection<LibraryContainer>));
                this.dmrViewModel.QueuelistDropToPlaylist(this.dmrViewModel.CurrentDmr, null, libraryContainers);
                this.PlayListItemSelectAllCh();
            }
            catch
            {
            }
        }

        private void QueueListBox_Drop(object sender, DragEventArgs e)
        {

        }

        #endregion
        #region UserInputProcessing
        private void DMRArea_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// A new menu with a single Properties entry is built on each call. FindResource throws if
        /// either style key cannot be resolved.
        /// </summary>
        private ContextMenu DmrContextMenu()
        {
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.Style = (FindResource("ContextMenuStyle") as Style);
            MenuItem menuItem = new MenuItem();
            menuItem.Style = (FindResource("MenuItemStyle") as Style);
            menuItem.Header = SmartShare.Properties.Resources.resource_str_Properties;
            menuItem.Click += new RoutedEventHandler(this.Dmr_ContextMenu_Click);
            contextMenu.Items.Add(menuItem);
            return contextMenu;
        }
        /// <summary>
        /// The renderer comes from the item stored by the last right-click hit test. Its MAC
        /// address is looked up from the renderer's IP, and a modal properties dialog opens, owned
        /// by the active MainView if one exists. The view model used afterwards comes from this
        /// control's resources under "DmrViewModelDataSource", not from the dmrViewModel property.
        /// </summary>
        public void Dmr_ContextMenu_Click(object sender, RoutedEventArgs e)
        {
            DMRItem dMRItem = (DMRItem)this.hitResult.Content;
            DmrPropertiesViewModel dmrPropertiesViewModel = new DmrPropertiesViewModel(Helper.GetMacAddress(dMRItem.Renderer.IPAddress.ToString()), dMRItem.Renderer);
            DmrPropertiesView dmrPropertiesView = new DmrPropertiesView();
            dmrPropertiesView.DataContext = dmrPropertiesViewModel;
            foreach (System.Windows.Window current in System.Windows.Application.Current.Windows)
            {
                if (current is MainView && current.IsActive)
                {
                    dmrPropertiesView.Owner = current;
                    break;
                }
            }
            bool? flag = dmrPropertiesView.ShowDialog();
            // True only when ShowDialog returned true. A false or null result leaves everything
            // unchanged.
            if (flag.GetValueOrDefault() && flag.HasValue)
            {
                DmrViewModel dmrViewModel = base.Resources["DmrViewModelDataSource"] as DmrViewModel;
                ObservableCollection<DMRItem> observableCollection = dmrViewModel.DmrCollectionView.Source as ObservableCollection<DMRItem>;
                for (int i = 0; i < observableCollection.Count; i++)
                {
                    // Matches on UniqueDeviceName. Only the first match updates the renderer list
                    // manager and the item, and then the loop stops.
                    if (observableCollection[i].Renderer.UniqueDeviceName == dMRItem.Renderer.UniqueDeviceName)
                    {
                        RendererListManager.Instance.UpdataRendererItem(dmrPropertiesViewModel.DmrData);
                        observableCollection[i].SetProperties(dmrPropertiesViewModel.DmrData);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Makes at most two attempts to find the data item under the point. If the climb from the
        /// hit element reaches the ListBox itself, as in a gap between items, the point moves 5
        /// units down and is tried once more. For example, a miss at Y=100 is retried at Y=105, and
        /// a second miss returns null.
        /// </summary>
        private static object GetDataFromListBox(ListBox source, Point point)
        {
            for (int i = 0; i < 2; i++)
            {
                UIElement uIElement = source.InputHitTest(point) as UIElement;
                if (uIElement != null)
                {
                    object obj = DependencyProperty.UnsetValue;
                    while (obj == DependencyProperty.UnsetValue)
                    {
                        obj = source.ItemContainerGenerator.ItemFromContainer(uIElement);
                        if (obj == DependencyProperty.UnsetValue)
                        {
                            uIElement = (VisualTreeHelper.GetParent(uIElement) as UIElement);
                        }
                        if (uIElement == source)
                        {
                            point.Y += 5.0;
                            break;
                        }
                    }
                    if (obj != DependencyProperty.UnsetValue)
                    {
                        return obj;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// A column resized below 30 is set back to 30, so no column can be made narrower than
        /// that.
        /// </summary>
        private void GridViewColumnHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GridViewColumnHeader gridViewColumnHeader = (GridViewColumnHeader)sender;
            if (gridViewColumnHeader.Column.Width < 30.0)
            {
                gridViewColumnHeader.Column.Width = 30.0;
            }
        }
        private void QueueListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// The header checkbox is unchecked whenever zero or one item is selected. Repeat is
        /// enabled whenever the list has items, and remove only while at least one item is also
        /// selected.
        /// </summary>
        private void QueueListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView listView = (ListView)sender;
            if (listView.SelectedItems.Count <= 1 && this.dmrViewModel.HeaderCheckBox != null)
            {
                this.dmrViewModel.HeaderCheckBox.IsChecked = new bool?(false);
            }
            if (listView.Items.Count > 0)
            {
                this.dmrViewModel.RepeatBottomEnabled = true;
                if (listView.SelectedItems.Count > 0)
                {
                    this.dmrViewModel.RemoveBottomEnabled = true;
                }
                else
                {
                    this.dmrViewModel.RemoveBottomEnabled = false;
                }
            }
            else
            {
                this.dmrViewModel.RepeatBottomEnabled = false;
                this.dmrViewModel.RemoveBottomEnabled = false;
            }
            this.PlayListItemSelectAllCh();
        }

        private void QueueListBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        private void QueueListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }
        public void PlayListItemSelectAll()
        {

        }

        public void PlayListItemSelectAllCh()
        {

        }
        #endregion

        #region Drag&Drop Mouse Event Handlers
        private void DMRArea_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void DMRArea_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        private void DMRArea_MouseMove(object sender, MouseEventArgs e)
        {

        }
        #endregion

        private void Grid_PreviewMouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {

        }

        private void Grid_DragOver_1(object sender, DragEventArgs e)
        {

        }

        /// <summary>
        /// Moves the panel right by one item width, applied only while the new margin stays at or
        /// below 0. From -163 the margin becomes 0; from 0 the move to 163 is rejected, so the
        /// strip never shifts past its start.
        /// </summary>
        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            double left = this.wrapPanel.Margin.Left + this.itemwidth;
            if (left <= 0.0)
            {
                this.wrapPanel.Margin = new Thickness(left, 0.0, 0.0, 0.0);
            }
            this.PageIndex();
        }

        /// <summary>
        /// Moves the panel left by one item width, applied only while ActualWidth minus the new
        /// offset stays positive. With width 489 and margin -326, the new value -489 leaves 0 and
        /// is rejected, so the last page still shows the third item.
        /// </summary>
        private void NextButton_Click_1(object sender, RoutedEventArgs e)
        {
            double left = this.wrapPanel.Margin.Left - this.itemwidth;
            if (this.wrapPanel.ActualWidth - Math.Abs(left) > 0.0)
            {
                this.wrapPanel.Margin = new Thickness(left, 0.0, 0.0, 0.0);
            }
            this.PageIndex();
        }

        /// <summary>
        /// The index is the offset in item widths plus one, and the count is the width in item
        /// widths, or 1 when narrower than one item. Neither is rounded: with margin -326 and width
        /// 489 the text is "3/3", while a width of 400 gives a count of about 2.45, which is shown
        /// as is.
        /// </summary>
        private void PageIndex()
        {
            double pageIndex = 0.0;
            double pageCount = 0.0;
            pageIndex = Math.Abs(this.wrapPanel.Margin.Left) / this.itemwidth + 1.0;
            if (this.wrapPanel.ActualWidth < this.itemwidth)
            {
                pageCount = 1.0;
            }
            else
            {
                pageCount = this.wrapPanel.ActualWidth / this.itemwidth;
            }
            this.PageNumberText = pageIndex + "/" + pageCount;
            this.SetPageButtonState(pageIndex, pageCount);
        }

        /// <summary>
        /// The panel is captured from the first event's sender. When the panel shrinks so that its
        /// width equals the current offset, the view has scrolled past the end, so it moves back
        /// one item: width 326 with margin -326 becomes -163. Any exception, such as a sender that
        /// is not a WrapPanel, is swallowed.
        /// </summary>
        private void dmrlists_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (this.wrapPanel == null)
                {
                    this.wrapPanel = (sender as WrapPanel);
                }
                Thickness margin = this.wrapPanel.Margin;
                if (margin.Left < 0.0 && this.wrapPanel.ActualWidth != 0.0 && this.wrapPanel.ActualWidth == Math.Abs(this.wrapPanel.Margin.Left))
                {
                    this.wrapPanel.Margin = new Thickness(this.wrapPanel.Margin.Left + this.itemwidth, 0.0, 0.0, 0.0);
                }
                this.PageIndex();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Total 0 or 1 disables both buttons, the first page enables only Next, and index equal to
        /// total enables only Prev. Any other case enables both. The tests compare doubles for
        /// exact equality.
        /// </summary>
        private void SetPageButtonState(double index, double totalpage)
        {
            if (totalpage == 0.0 || totalpage == 1.0)
            {
                this.IsPagePrevButtonEnabled = false;
                this.IsPageNextButtonEnabled = false;
                return;
            }
            if (totalpage > 1.0 && index == 1.0)
            {
                this.IsPagePrevButtonEnabled = false;
                this.IsPageNextButtonEnabled = true;
                return;
            }
            if (totalpage == index)
            {
                this.IsPagePrevButtonEnabled = true;
                this.IsPageNextButtonEnabled = false;
                return;
            }
            this.IsPagePrevButtonEnabled = true;
            this.IsPageNextButtonEnabled = true;
        }
                /// <summary>
                /// Wrapper over a registered dependency property, written by SetPageButtonState.
                /// </summary>
                public bool IsPagePrevButtonEnabled
        {
            get
            {
                return (bool)base.GetValue(DmrView.BoolPrevBtnProperty);
            }
            set
            {
                base.SetValue(DmrView.BoolPrevBtnProperty, value);
            }
        }
        public bool IsPageNextButtonEnabled
        {
            get
            {
                return (bool)base.GetValue(DmrView.BoolNextBtnProperty);
            }
            set
            {
                base.SetValue(DmrView.BoolNextBtnProperty, value);
            }
        }
        /// <summary>
        /// Page text in the form "index/count", written by PageIndex.
        /// </summary>
        public string PageNumberText
        {
            get
            {
                return (string)base.GetValue(DmrView.TextProperty);
            }
            set
            {
               base.SetValue(DmrView.TextProperty, value);
            }
        }

        /// <summary>
        /// Defaults are false, false and "1/1" until PageIndex first runs.
        /// </summary>
        public static readonly DependencyProperty BoolPrevBtnProperty = DependencyProperty.Register("IsPagePrevButtonEnabled", typeof(bool), typeof(DmrView), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty BoolNextBtnProperty = DependencyProperty.Register("IsPageNextButtonEnabled", typeof(bool), typeof(DmrView), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("PageNumberText", typeof(string), typeof(DmrView), new FrameworkPropertyMetadata("1/1", FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Finds the renderer under the drop point and reads the dropped library containers. Only
        /// when both are present are the containers added to that renderer's mini-controller
        /// playlist, keyed by UniqueDeviceName, and the content selection cleared. Exceptions are
        /// logged. The finally block clears the hit lists and content selection and unchecks the
        /// header checkbox whether or not the drop succeeded.
        /// </summary>
        private void dmrListBox_Drop_1(object sender, DragEventArgs e)
        {
            try
            {
                try
                {
                    ListBox listBox = (ListBox)sender;
                    DMRItem dMRItem = (DMRItem)GetDataFromListBox(this.dmrListBox, e.GetPosition(listBox));
                    ObservableCollection<LibraryContainer> observableCollection = (ObservableCollection<LibraryContainer>)e.Data.GetData(typeof(ObservableCollection<LibraryContainer>));
                    if (dMRItem != null && observableCollection != null)
                    {
                        MiniControllerPlayLists.Instance.AddToMiniController(dMRItem.Renderer.UniqueDeviceName, observableCollection);
                        this.dmrViewModel.MainViewModel.ContentListSelectedItemClear();
                    }
                }
                catch (Exception ex)
                {
                    this.logger.LogMessage("Quinn", "Action :QueueListBox_Drop.... ", new object[]
				{
					ex.ToString()
				});
                }
            }
            finally
            {
                this.hitResultList.Clear();
                this.dmrViewModel.RefContentsViewModel.HitResultList.Clear();
                this.dmrViewModel.RefContentsViewModel.ContentsView.SelectedItems.Clear();
                if (this.dmrViewModel.HeaderCheckBox != null)
                {
                    this.dmrViewModel.HeaderCheckBox.IsChecked = new bool?(false);
                }
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void Grid_DragEnter(object sender, DragEventArgs e)
        {

        }

        private void Grid_DragLeave(object sender, DragEventArgs e)
        {
        }

        private void dmrListBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Checks the toggle, and the Checked handler then switches the tooltip.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.opencheckbox.IsChecked = new bool?(true);
        }

        /// <summary>
        /// Sets the "close" tooltip while checked and the "open" tooltip otherwise.
        /// </summary>
        private void opencheckbox_Checked_1(object sender, RoutedEventArgs e)
        {
            if (this.opencheckbox.IsChecked.Value)
            {
                this.opencheckbox.ToolTip = SmartShare.Properties.Resources.resource_str_DmrViewClose;
                return;
            }
            this.opencheckbox.ToolTip = SmartShare.Properties.Resources.resource_str_DmrViewOpen;
        }

        /// <summary>
        /// Marking the tunneling double click handled keeps later double-click handlers on the list
        /// from acting on it.
        /// </summary>
        private void dmrListBox_PreviewMouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
