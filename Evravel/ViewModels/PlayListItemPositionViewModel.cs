using System;
using DMCStack.Common;

namespace Evravel.ViewModels
{
    /// <summary>
    /// The play position of the current item for the position slider. PositionView is the position
    /// in percent of the duration; the slider writes it and ApplyPositionChange asks the
    /// SeekPosition listeners to seek there.
    /// </summary>
    public class PlayListItemPositionViewModel : ViewModelBase
    {
        private readonly PlayListItemPosition position;
        private double positionView;

        public PlayListItemPositionViewModel(PlayListItemPosition position)
        {
            this.position = position;
        }

        /// <summary>
        /// Raised by ApplyPositionChange; the sender is this view model, whose PositionView holds the
        /// wanted position.
        /// </summary>
        public event EventHandler SeekPosition;

        public TimeSpan Position
        {
            get { return position.Position; }
            set
            {
                position.Position = value;
                positionView = position.Duration.Ticks > 0 ? 100.0 * value.Ticks / position.Duration.Ticks : 0;
                OnPropertyChanged("Position");
                OnPropertyChanged("PositionView");
            }
        }

        public double PositionView
        {
            get { return positionView; }
            set { positionView = value; OnPropertyChanged("PositionView"); }
        }

        public void ApplyPositionChange()
        {
            EventHandler handler = SeekPosition;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
