/*
 * A tree item whose header is a row holding a custom check box, an icon and three text blocks. It
 * turns the check box's own events into CheckChanged events raised with the item itself. Clicking
 * the icon or any text block raises SelectedItem. Check box clicks and state changes raise Click
 * and IsCheckChanged, but only while ChangedEventState is true. IsSingleSelected drives a separate
 * single-selection look on the check box through OnSingleChecked and OnSingleUnchecked.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;  


using libDragType;


namespace SmartShareOption.ViewUtils
{
    public class TreeViewWithCheckedBox : TreeViewItem
    {
        ImageSource iconSource;
        TextBlock textBlock;
        TextBlock subTextBlock2;
        TextBlock SingleSelectedItem;
        CstCheckBox checkedBox;
        Image icon;
        TreeViewType type;
        string fullPath;
        public TreeViewWithCheckedBox()
        {
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            this.Header = sp;
            sp.Height = 18;
            checkedBox = new CstCheckBox();                     //TreeView check box
            checkedBox.Margin = new Thickness(0, 0, 4, 0);
            checkedBox.VerticalAlignment = VerticalAlignment.Center;
            sp.Children.Add(checkedBox);

            icon = new Image();                                 //TreeView 에 나타나는 image
            icon.VerticalAlignment = VerticalAlignment.Center;
            icon.Margin = new System.Windows.Thickness(4, 0, 0, 0);
            // iconSource is still null here, so the image stays empty until Icon is set.
            icon.Source = iconSource;
            icon.Width = 20;
            icon.Height = 16;
            // SelectedItem is invoked without a null check, so a handler must be attached before
            // the user can click the icon or any text block.
            icon.MouseLeftButtonDown += (s, e) => SelectedItem(this);

            sp.Children.Add(icon);


            SingleSelectedItem = new TextBlock();
            SingleSelectedItem.Margin = new System.Windows.Thickness(4, 0, 0, 0);
            SingleSelectedItem.VerticalAlignment = VerticalAlignment.Center;
            SingleSelectedItem.MouseLeftButtonDown += (s, e) => SelectedItem(this);
            sp.Children.Add(SingleSelectedItem);

            textBlock = new TextBlock();                        //TreeView 에 나타나는 text
            textBlock.FontSize = 14;
            textBlock.Margin = new System.Windows.Thickness(4, 0, 0, 0);
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.MouseLeftButtonDown+= (s, e) =>SelectedItem(this);
            sp.Children.Add(textBlock);

            subTextBlock2 = new TextBlock();
            subTextBlock2.Margin = new System.Windows.Thickness(4, 0, 0, 0);
            subTextBlock2.VerticalAlignment = VerticalAlignment.Center;
            subTextBlock2.MouseLeftButtonDown += (s, e) => SelectedItem(this); 
            sp.Children.Add(subTextBlock2);



            // Each forwarder fires only when a handler is attached and ChangedEventState is true.
            // Set ChangedEventState to false while changing IsChecked in code to update the box
            // without raising events.
            checkedBox.Click += (s, e) =>    //마우스 클릭 EventHandler
            {
                if (Click != null)
                    if (ChangedEventState)
                        Click(this);
            };
            checkedBox.Checked += (s, e) =>     //체크되었을 때 EventHandler
            {
                if (IsCheckChanged != null)
                    if (ChangedEventState)
                    {
                        // Checking the box first ends single selection, which calls
                        // OnSingleUnchecked, and then raises IsCheckChanged. This only happens
                        // when the forwarding runs, so with no handler attached or events switched
                        // off, single selection stays on.
                        if (IsSingleSelected)
                            IsSingleSelected = false;
                        IsCheckChanged(this);
                    }
            };
            checkedBox.Unchecked += (s, e) =>   //체크해제되었을 때 EventHandler
            {
                if (IsCheckChanged != null)
                    if (ChangedEventState)
                        IsCheckChanged(this);
            };

            // A null FocusVisualStyle removes the WPF keyboard focus rectangle drawn around the
            // item.
            FocusVisualStyle = null;
        }
        public ImageSource Icon   //이미지 설정
        {
            set
            {
                iconSource = value;
                icon.Source = iconSource;
            }
            get
            {
                return iconSource;
            }
        }
        public TreeViewType Type       //Tree 형식 ( LOCAL OR SERVER )
        {
            set
            {
                type = value;
            }
            get
            {
                return type;
            }
        }
        public CheckBoxStateEnum CheckBoxState
        {
            get
            {
                return checkedBox.State;
            }
        }
        public string FullPath        //목록에 대한 full path
        {
            set
            {
                fullPath = value;
            }
            get
            {
                return fullPath;
            }
        }

        private bool isSingleSelected = false;
        /// <summary>
        /// Every set calls into the check box, even when the value is unchanged.
        /// </summary>
        public bool IsSingleSelected
        {
            get
            {
                return isSingleSelected;
            }
            set
            {
                isSingleSelected = value;
                if (isSingleSelected)
                    SingleChecked();
                else
                    SingleUnchecked();
            }
        }
        public bool IsChecked
        {
            set
            {
                checkedBox.IsChecked = value;
            }
            get
            {
                // Casting the check box's nullable IsChecked throws InvalidOperationException when
                // it is null.
                return (bool)checkedBox.IsChecked;
            }
        }

        public void Indeterminated()
        {
            checkedBox.OnIndeterminated();
        }
        private void SingleChecked()
        {
            checkedBox.OnSingleChecked();
        }
        private void SingleUnchecked()
        {
            checkedBox.OnSingleUnchecked();
        }

        protected override void OnUnselected(RoutedEventArgs args)       //선택 취소
        {
            
            base.OnUnselected(args);
            // Both selection overrides put back the stored icon after the base handling, so
            // selection never changes the picture.
            icon.Source = iconSource;
        }
        /// <summary>
        /// Returns the same value as CheckBoxState.
        /// </summary>
        public CheckBoxStateEnum State
        {
            get
            {
                return checkedBox.State;
            }
        }

        protected override void OnSelected(RoutedEventArgs args)          //선택됨
        {
            base.OnSelected(args);
            icon.Source = iconSource;

        }

        public string HeaderText
        {
            get
            {
                return textBlock.Text;
            }
            set
            {
                textBlock.Text = value;
            }
        }

        public string SubName
        {
            get
            {
                return subTextBlock2.Text;
            }
            set
            {
                subTextBlock2.Text = value;
            }

        }

        public bool CheckBoxEnabled
        {
            get
            {
                return checkedBox.IsEnabled;
            }
            // Both branches assign the value as given.
            set
            {
                if (value)
                {
                    checkedBox.IsEnabled = value;
                }
                else
                {
                    checkedBox.IsEnabled = value;
                }
            }
        }

        public event CheckChanged IsCheckChanged;       //check 시 event

        public event CheckChanged Click;                //mouse click 시 event

        public event CheckChanged SelectedItem;

        /// <summary>
        /// Public switch read by the three check box forwarders; it has no effect on SelectedItem.
        /// </summary>
        public bool ChangedEventState = true;
    }
}
