/*
 * Observable list of library containers whose changes notify bound views.
 */
using System.Collections.ObjectModel;
using DMCStack.Common;

namespace Evravel.Models
{
    public class ContentItems : ObservableCollection<LibraryContainer>
    {
        public ContentItems():base()
        {
        }
    }
}
