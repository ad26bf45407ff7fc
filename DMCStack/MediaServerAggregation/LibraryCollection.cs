using System.Collections.Generic;
using DMCStack.Common;

namespace DMCStack.MediaServerAggregation
{
    /// <summary>
    /// A list of library items; XmlSerializer writes it as the mini controller's play list file
    /// (&lt;data&gt;DMRPLAYLIST\&lt;uuid&gt;.xml).
    /// </summary>
    public class LibraryCollection
    {
        private List<LibraryContainer> items = new List<LibraryContainer>();

        public List<LibraryContainer> Items
        {
            get { return items; }
            set { items = value ?? new List<LibraryContainer>(); }
        }

        public void AddItem(LibraryContainer item)
        {
            items.Add(item);
        }
    }
}
