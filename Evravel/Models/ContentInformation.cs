/*
 * Holds the counts, the current library item and the current content type for a bound view, and
 * raises property-change notifications through ViewModelBase. The visibility properties are
 * computed from the backing fields each time they are read, so any setter that changes one of
 * those fields also raises the names of the properties that depend on it. ServerCountString is
 * refreshed only inside the NumberOfCount_Files setter. A new server count therefore appears in it
 * only after the file count is next assigned.
 */
using System.Windows;
using SmartShare.Properties;

using Evravel.ViewModels;
using Evravel.ViewUtils;
using DMCStack.Common;

namespace Evravel.Models
{
    public class ContentInformation : ViewModelBase
    {
        long numberOfCount_Files = 0;
        long numberOfCount_Server = 0;
        long numberOfCount_SelectedFiles = 0;

        LibraryContainer _contentItem;

        /// <summary>
        /// Backing field for ServerCountString; because it is public, writing it directly skips the
        /// change notification.
        /// </summary>
        public string serverCount;

        public string ServerCountString
        {
            get
            {
                return serverCount;
            }
            set
            {
                serverCount = value;
                OnPropertyChanged("ServerCountString");
            }
        }

        public long NumberOfCount_Files
        {
            get
            {
                return numberOfCount_Files;
            }
            set
            {
                numberOfCount_Files = value;
                OnPropertyChanged("NumberOfCount_Files");

                // Chooses the resource from the server count as it stands now: 2 servers gives
                // resource_str_ServerCount2, while 0 or 1 gives resource_str_ServerCount. Set
                // NumberOfCount_Server before NumberOfCount_Files so that this choice sees the new
                // value.
                if (NumberOfCount_Server > 1)
                {
                    ServerCountString = Resources.resource_str_ServerCount2;
                }
                else
                {
                    ServerCountString = Resources.resource_str_ServerCount;
                }
            }
        }

        public long NumberOfCount_Server
        {
            get
            {
                return numberOfCount_Server;
            }
            set
            {
                numberOfCount_Server = value;
                OnPropertyChanged("NumberOfCount_Server");

            }
        }

        public long NumberOfCount_SelectedFiles
        {
            get
            {
                return numberOfCount_SelectedFiles;
            }

            set
            {
                numberOfCount_SelectedFiles = value;
                OnPropertyChanged("NumberOfCount_SelectedFiles");
                // SelectedVisible has no setter, so raising it here is what makes bindings re-read
                // it when the selection count crosses zero.
                OnPropertyChanged("SelectedVisible");
            }
        }

        public LibraryContainer ContentItem
        {
            get
            {
                return _contentItem;
            }
            set
            {
                _contentItem = value;
                OnPropertyChanged("ContentItem");
            }
        }

        ContentType _currentContentType;

        public ContentType CurrentContentType
        {
            get
            {
                return _currentContentType;
            }

            set
            {
                _currentContentType = value;

                // All four visibility properties read _currentContentType, so they are raised
                // after the field is assigned; at most one of them reports Visible for a given
                // type.
                OnPropertyChanged("MovieVisible");
                OnPropertyChanged("PhotoVisible");
                OnPropertyChanged("MusicVisible");
                OnPropertyChanged("ExplorerVisible");
            }
        }

        public Visibility SelectedVisible
        {
            get
            {
                // Any positive count shows the selection area; zero or a negative value collapses
                // it.
                if (numberOfCount_SelectedFiles > 0)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility MovieVisible
        {
            get
            {
                if (_currentContentType == ContentType.Movie)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        public Visibility PhotoVisible
        {
            get
            {
                if (_currentContentType == ContentType.Photo)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public Visibility MusicVisible
        {
            get
            {
                if (_currentContentType == ContentType.Music)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public Visibility ExplorerVisible
        {
            get
            {
                if (_currentContentType == ContentType.Explorer)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
    }
}
