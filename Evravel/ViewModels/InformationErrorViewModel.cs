using System;
using System.Windows;
using Localization;
using System.Threading;

namespace Evravel.ViewModels
{
    /// <summary>
    /// A ViewModel that displays Invitation Error Information on the FeedScreen.  This implementation uses the timer
    /// to display the error message for an amount of time and then hides the message. 
    /// </summary>
    public class InformationErrorViewModel : ViewModelBase, IDisposable
    {
        private String _ExceptionMessage;
        private Visibility _errorVisible = Visibility.Hidden;
        private System.Threading.Timer _displayTimeout = null;

        /// <summary>
        /// Gets the _ExceptionMessage.
        /// </summary>
        /// <returns>The _ExceptionMessage as a String</returns>
        public String Message
        {
            get
            {
                return (_ExceptionMessage != null) ? _ExceptionMessage : String.Empty;
            }
        }

        /// <summary>
        /// Gets and sets the visibility of the this ErrorPanel
        /// </summary>
        public Visibility ErrorVisible
        {
            get
            {
                return _errorVisible;
            }
            set
            {
                if (_errorVisible != value)
                {
                    _errorVisible = value;
                    OnPropertyChanged("ErrorVisible");
                    // TagLineVisible is derived from ErrorVisible, so both must be raised whenever
                    // it changes.
                    OnPropertyChanged("TagLineVisible");
                }
            }
        }

        /// <summary>
        /// The display visibility of the TagLine which will be hidden when the _ErrorVisible 
        /// is set to true so the message can be displayed in the same position as the tagline
        /// </summary>
        public Visibility TagLineVisible
        {
            get
            {
                // Only Visible hides the tagline; Hidden keeps its layout space so the error can
                // occupy that spot.
                return (ErrorVisible == Visibility.Visible) ? Visibility.Hidden : Visibility.Visible;
            }
        }

        /// <summary>
        /// Constructs an InformationErrorViewModel using a specific message.
        /// </summary>
        /// <param name="message">The error message to display.</param>
        public InformationErrorViewModel(String message)
        {
            // With a null message no timer is created and the error stays Hidden, so the tagline
            // shows and Dispose has nothing to stop.
            if (message != null)
            {
                _ExceptionMessage = message;
                ErrorVisible = Visibility.Visible;
                // Fires once, five seconds after construction; the period disables repeating, so
                // the error is hidden only once.
                _displayTimeout = new System.Threading.Timer(new TimerCallback(state =>
                    {
                        // Runs on a thread-pool thread, so the property-change notifications here
                        // are raised off the UI thread.
                        ErrorVisible = Visibility.Hidden;
                    }), null, new TimeSpan(0, 0, 0, 5), new TimeSpan(-1));
            }
        }

        private void OnOkCommand()
        {
            ErrorVisible = Visibility.Hidden;
        }
        private bool disposed = false;
        public void Dispose()
        {
            // Tell the GC that the Finalize process no longer needs
            // to be run for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    if (_displayTimeout != null)
                    {
                        // Stops any pending callback before the timer is released.
                        _displayTimeout.Change(-1, -1);
                        _displayTimeout.Dispose();
                        _displayTimeout = null;
                    }
                }
                // Set on the finalizer path too, where the timer is left alone.
                disposed = true;
            }
        }
        ~InformationErrorViewModel()
        {
            Dispose(false);
        }
    }
}
