// Stand-in for the third-party cover-flow control library CoverFlowLib (ElementFlowEx, Cover, SelectedChangeItem):
// a plain list of album covers; choosing a cover raises ChangeCoverItem with it.
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace CoverFlowLib
{
    public delegate void SelectedChangeItem(Cover item);

    public class Cover
    {
        public string Name { get; set; }
        public string Image { get; set; }
        public string ItemTag { get; set; }
    }

    public class ElementFlowEx : Grid
    {
        public event SelectedChangeItem ChangeCoverItem;

        public ObservableCollection<Cover> DataSource { get; private set; }
        public ListBox CoverFlow { get; private set; }

        public ElementFlowEx()
        {
            DataSource = new ObservableCollection<Cover>();
            CoverFlow = new ListBox { ItemsSource = DataSource, DisplayMemberPath = "Name" };
            CoverFlow.SelectionChanged += (s, e) => SetSelectItemData();
            Children.Add(CoverFlow);
        }

        public int Count
        {
            get { return DataSource.Count; }
        }

        public void Add(Cover cover)
        {
            DataSource.Add(cover);
        }

        public void Remove(Cover cover)
        {
            DataSource.Remove(cover);
        }

        public void RemoveAll()
        {
            DataSource.Clear();
        }

        /// <summary>Selects the cover at index; -1 keeps the selection, or picks the first cover when none is selected.</summary>
        public void SetChangeCoverFlowItem(int index)
        {
            if (index < 0)
                index = CoverFlow.SelectedIndex < 0 && DataSource.Count > 0 ? 0 : CoverFlow.SelectedIndex;
            CoverFlow.SelectedIndex = index;
        }

        /// <summary>Raises ChangeCoverItem with the selected cover.</summary>
        public void SetSelectItemData()
        {
            Cover selected = CoverFlow.SelectedItem as Cover;
            if (ChangeCoverItem != null && selected != null)
                ChangeCoverItem(selected);
        }

        public void CurrentSelectedItemEvent()
        {
            SetSelectItemData();
        }
    }
}
