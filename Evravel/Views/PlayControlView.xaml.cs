/*
 * Code-behind for a playback control bar that lets the user seek by dragging a slider and set the
 * photo slide-show timer in an editable text box. A slider drag is bracketed by the preview
 * mouse-down and mouse-up handlers. Mouse-down pauses the view model's track-position updates and
 * sets _sliderMouseDown, and mouse-up clears it and then seeks, which resumes the updates. The
 * text-box handlers clamp the typed number and, once it is accepted, write it both to
 * PlayControlViewModel.PlayPhotoTimerSeconds and to UserSettings.Instance.SlideShowTimeout. They
 * fall back to 10 seconds when the box is left or confirmed with fewer than two characters.
 */
namespace Evravel.Views
{
    using System;
    using System.Windows;
    using System.Windows.Media.Effects;
    using System.Windows.Threading;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using DMCStack.Utils;
    using Localization;
    using CoverFlowLib;
    using System.Collections.Generic;
    using System.Windows.Markup;

    public partial class PlayControlView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// True between a left-button press on a seekable item and its release; while set,
        /// SeekPosition does nothing, so the position is applied once on release rather than during
        /// the drag.
        /// </summary>
        private bool   _sliderMouseDown = false;

        public PlayControlView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Applies a slider value as the current item's new play position, rounded up to a whole
        /// unit (12.3 becomes 13); nothing happens when there is no current item or it is a photo.
        /// </summary>
        private void SeekPosition(double value)
        {
            if (_sliderMouseDown)
                return;

            ViewModels.PlayControlViewModel ViewModel = this.DataContext as ViewModels.PlayControlViewModel;
            if (ViewModel.Dmr.CurrentPlayItem != null)
                if (!ViewModel.Dmr.CurrentPlayItem.LibraryContainer.IsPhotoItem)
                {
                    ViewModel.Dmr.CurrentPosition.PositionView = System.Math.Ceiling(value);
                    ViewModel.Dmr.CurrentPosition.ApplyPositionChange();
                    // Resumes the track-position updates that were paused on mouse-down, now that
                    // the new position has been applied.
                    ViewModel.DisableTrackPositionUpdates(false);
                }
        }

        private void Slider_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.DataContext is ViewModels.PlayControlViewModel ViewModel)
            {
                // With no current item or a photo item there is nothing to seek, so the flag stays
                // false and updates are not paused.
                if (ViewModel.Dmr.CurrentPlayItem == null || ViewModel.Dmr.CurrentPlayItem.LibraryContainer.IsPhotoItem)
                    return;

                // Keeps playback position updates from moving the slider while the user drags it.
                ViewModel.DisableTrackPositionUpdates(true);
            }

            _sliderMouseDown = true;
        }

        private void Slider_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Must be cleared before the seek, because SeekPosition returns early while the flag
            // is set.
            _sliderMouseDown = false;

            SeekPosition(((Slider)sender).Value);
        }

        /// <summary>
        /// Textbox for timer slide time.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_EditableTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox tb = (TextBox)sender;

                if (this.DataContext is ViewModels.PlayControlViewModel ViewModel)
                {
                    // An empty box is allowed while typing; the lost-focus and Return handlers
                    // later replace it with the default.
                    if (tb.Text.Length != 0)
                    {
                        int seconds = int.Parse(tb.Text);
                        // Values below 1 become 10 and values above 60 become 60, with the box
                        // text rewritten to match; for example 0 shows 10 and 75 shows 60.
                        if (seconds < 1)
                        {
                            seconds = 10;
                            tb.Text = seconds.ToString();
                        }
                        if (seconds > 60)
                        {
                            seconds = 60;
                            tb.Text = seconds.ToString();
                        }

                        // Values 1 to 9 stay in the box without being stored, so typing 2 on the
                        // way to 25 does not save a 2-second timer.
                        if (seconds >= 10)
                        {
                            ViewModel.PlayPhotoTimerSeconds = seconds;
                            UserSettings.Instance.SlideShowTimeout = (int) (ViewModel.PlayPhotoTimerSeconds);
                        }
                    }
                }
            }
            catch
            {
                // Reached when the text does not parse as an int, such as after a typed letter or
                // a number too large for int; the last character is dropped and the caret placed
                // at the end, so "2a" becomes "2".
                TextBox tb = (TextBox)sender;

                //Removelast character.
                string t = tb.Text.Remove(tb.Text.Length - 1, 1);
                tb.Text = t;
                tb.SelectionStart = t.Length;
            }
        }

        /// <summary>
        /// Check that the string is a single number format symbol or holds digits only.
        /// </summary>
        /// <param name="str"></param>
        /// <returns>Type boolean.</returns>
        private bool AreAllValidNumericChars(String str)
        {
            // Returns true for an exact match with one of the current culture's number, currency
            // or percent symbols; otherwise true only when every character is a digit, which also
            // makes an empty string return true.
            bool ret = true;

            if (str == System.Globalization.NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator ||
               str == System.Globalization.NumberFormatInfo.CurrentInfo.CurrencyGroupSeparator ||
               str == System.Globalization.NumberFormatInfo.CurrentInfo.CurrencySymbol ||
               str == System.Globalization.NumberFormatInfo.CurrentInfo.NegativeSign ||
               str == System.Globalization.NumberFormatInfo.CurrentInfo.NegativeInfinitySymbol ||
               str == System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator ||
               str == System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator ||
               str == System.Globalization.NumberFormatInfo.CurrentInfo.PercentDecimalSeparator ||
               str == System.Globalization.NumberFormatInfo.CurrentInfo.PercentGroupSeparator ||
               str == System.Globalization.NumberFormatInfo.CurrentInfo.PercentSymbol ||
               str == System.Globalization.NumberFormatInfo.CurrentInfo.PerMilleSymbol ||
               str == System.Globalization.NumberFormatInfo.CurrentInfo.PositiveInfinitySymbol ||
               str == System.Globalization.NumberFormatInfo.CurrentInfo.PositiveSign)
            {
                return ret;
            }

            int n = str.Length;
            for (int i = 0; i < n; i++)
            {
                char c = str[i];
                ret &= Char.IsDigit(c);
            }

            return ret;
        }

        /// <summary>
        /// When the box loses keyboard focus with an empty or one-character value,
        /// reset the slide time to the default.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_EditableTextBox_PreviewLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            try
            {
                TextBox tb = (TextBox)sender;
                if (this.DataContext is ViewModels.PlayControlViewModel ViewModel)
                {
                    // A single digit such as 5 is below the 10-second minimum that TextChanged
                    // stores, so it is replaced, like an empty box, by the 10-second default.
                    if (tb.Text.Length == 0 || tb.Text.Length == 1)
                    {
                        ViewModel.PlayPhotoTimerSeconds = 10;
                        UserSettings.Instance.SlideShowTimeout = (int) (ViewModel.PlayPhotoTimerSeconds);
                        tb.Text = ViewModel.PlayPhotoTimerSeconds.ToString();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Textbox should not be empty.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_EditableTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Only Return confirms the value, applying the same reset to 10 as losing focus
                // does.
                if (e.Key == System.Windows.Input.Key.Return)
                {
                    TextBox tb = (TextBox)sender;
                    if (this.DataContext is ViewModels.PlayControlViewModel ViewModel)
                    {
                        if (tb.Text.Length == 0 || tb.Text.Length == 1)
                        {
                            ViewModel.PlayPhotoTimerSeconds = 10;
                            UserSettings.Instance.SlideShowTimeout = (int) (ViewModel.PlayPhotoTimerSeconds);
                            tb.Text = ViewModel.PlayPhotoTimerSeconds.ToString();
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
