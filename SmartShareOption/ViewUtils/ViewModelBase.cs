/*
 * Base for view models that raise PropertyChanged for a given property name.
 */
using System.ComponentModel;

namespace SmartShareOption.ViewUtils
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Exceptions from listeners are discarded, and handlers later in the invocation list
            // than a failing one are skipped.
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler!= null)
            {
                try
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
                catch
                {
                    
                }
            }
        }
    }
}
