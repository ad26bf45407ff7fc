/*
 * Builds one play list row that holds a LibraryContainer, shows its title and a check box, and
 * shades its background by position. Setting Title or Index updates the UI at once. Setting
 * IsChecked also notifies CheckedChanged subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DMCStack.Common;

namespace DMRController.Controls
{
    /// <summary>
    /// Interaction logic for PlayListItem.xaml
    /// </summary>
    public partial class PlayListItem : UserControl
    {
        public LibraryContainer LibraryContainer = null;
        private string title = "";
        private int index = 0;

        public PlayListItem(LibraryContainer item, int index)
        {
            InitializeComponent();

            this.LibraryContainer = item;
            // item must not be null, because its Title is read here.
            this.Title = item.Title;
            this.Index = index;
        }

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
                this.tbTitle.Text = title;
            }
        }

        public bool IsChecked
        {
            get
            {
                // Reading throws InvalidOperationException if the check box's nullable IsChecked
                // holds null.
                return this.cbItem.IsChecked.Value;
            }
            set
            {
                this.cbItem.IsChecked = value;
                // Fires on every assignment, even when the value is unchanged.
                if (CheckedChanged != null)
                {
                    CheckedChanged(value);
                }
            }

        }

        public int Index
        {
            get { return index; }
            set
            {
                this.index = value;
                // Even indexes get light gray (229,229,229) and odd ones white: 0 is gray, 1
                // white, 2 gray. A negative odd index such as -1 gives -1 % 2 == -1, so it is also
                // white.
                if (index % 2 == 0)
                {
                    this.rootGrid.Background = new SolidColorBrush(Color.FromRgb(229, 229, 229));
                }
                else
                {
                    this.rootGrid.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                }
            }
        }

        public delegate void CheckedChangedDelegate(bool state);
        public event CheckedChangedDelegate CheckedChanged;
    }
}
