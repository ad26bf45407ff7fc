/*
 * A check box that draws its own picture in mainImage and keeps a CheckBoxStateEnum value beside
 * the standard IsChecked. The overridden OnChecked and OnUnchecked swap the picture and state
 * before raising the base events. The public On* methods let callers show the disabled picture for
 * Indeterminated or SingleChecked and later restore it. All pictures come from CreateImage, which
 * loads them from the application's packed resources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace SmartShareOption
{
    /// <summary>
    /// CstCheckBox.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CstCheckBox : CheckBox
    {
        public CstCheckBox()
        {
            InitializeComponent();
        }

        private CheckBoxStateEnum state;
        private string imageSubPath = @"pack://application:,,,/";
        public void OnIndeterminated()
        {
            mainImage.Source = CreateImage(@"Images\Option\check_disable2.png");
            State = CheckBoxStateEnum.Indeterminated;
        }

        /// <summary>
        /// Shows the same disabled picture as OnIndeterminated; only the stored State differs.
        /// </summary>
        public void OnSingleChecked()
        {
            mainImage.Source = CreateImage(@"Images\Option\check_disable2.png");
            State = CheckBoxStateEnum.SingleChecked;
        }
        /// <summary>
        /// Redraws the picture for the stored state without changing that state. Only a state
        /// outside Checked, UnChecked and Indeterminated, such as SingleChecked, is reset to
        /// UnChecked.
        /// </summary>
        public void OnSingleUnchecked()
        {
            if (state == CheckBoxStateEnum.Checked)
            {
                mainImage.Source = CreateImage(@"Images\Option\check_enable.png");
            }
            else if (state == CheckBoxStateEnum.UnChecked)
            {
                mainImage.Source = CreateImage(@"Images\Option\uncheck_enable.png");
            }
            else if (state == CheckBoxStateEnum.Indeterminated)
            {
                mainImage.Source = CreateImage(@"Images\Option\check_disable2.png");
            }
            else
            {
                mainImage.Source = CreateImage(@"Images\Option\uncheck_enable.png");
                State = CheckBoxStateEnum.UnChecked;
            }
        }
        protected override void OnChecked(RoutedEventArgs e)
        {
            mainImage.Source = CreateImage(@"Images\Option\check_enable.png");
            State = CheckBoxStateEnum.Checked;
            base.OnChecked(e);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            mainImage.Source = CreateImage(@"Images\Option\uncheck_enable.png");
            State = CheckBoxStateEnum.UnChecked;
            base.OnUnchecked(e);
        }

        public CheckBoxStateEnum State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }
        /// <summary>
        /// Builds a pack URI from imageSubPath plus the relative path. Any failure yields an empty
        /// BitmapImage, so the check box shows nothing rather than throwing.
        /// </summary>
        BitmapImage CreateImage(string path)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(imageSubPath + path);
                image.EndInit();
                return image;
            }
            catch
            {
                return new BitmapImage();
            }
        }


    }
}
