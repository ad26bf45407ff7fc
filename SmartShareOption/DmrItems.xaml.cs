/*
 * A user control for one renderer device row, showing its name, its IP address label and its
 * allowed or denied sharing state. The constructor reuses the DeviceItem already held by
 * RendererListManager when the MAC address matches, loads the language resources, draws the row
 * and subscribes to the device's PropertyChanged. StateChange picks one of four image and colour
 * sets from the device's SharingStatus and from whether the row counts as connected, which the
 * code judges by a non-empty IP label. The toggle handler flips SharingStatus and reports the
 * device through ShareStateChanged.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SmartShareOption.ViewUtils;
using System.ComponentModel;

namespace SmartShareOption
{
    /// <summary>
    /// DmrItems.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DmrItems : UserControl
    {

        /// <summary>
        /// May be the very instance held by RendererListManager, so changes made through this row
        /// are seen by every other holder of that object.
        /// </summary>
        public SmartShareOption.ViewUtils.DeviceItem Device { get; set; }



        private string appPath = @"pack://application:,,,/";

        public DmrItems(SmartShareOption.ViewUtils.DeviceItem item, List<SmartShareOption.ViewUtils.DeviceItem> list)
        {
            InitializeComponent();

            bool isExist = false;

            //renderItem에 이미 데이터가 있을 경우 체크
            foreach (SmartShareOption.ViewUtils.DeviceItem temp in SmartShareOption.ViewUtils.RendererListManager.Instance.GetRendererItems())
            {
                // Devices are matched only by MacAddress. On a match the stored object keeps its
                // own SharingStatus and only DeviceName is copied from the new item; otherwise the
                // passed item is used as is.
                if (item.MacAddress == temp.MacAddress)
                {
                    //렌더러 리스트에 이미 추가
                    Device = temp;
                    Device.DeviceName = item.DeviceName;//이름만 갱신
                    isExist = true;
                    break;
                }
            }
            if (!isExist)//추가되어 있지 않은 경우 추가
                Device = item;

            /* 언어 설정 */
            ResourceDictionary resourceDir = new ResourceDictionary();

            ViewUtils.csCommon cm = new ViewUtils.csCommon();

            // Sets the thread's CurrentCulture, not its CurrentUICulture, from the user's chosen
            // language name before the dictionary is loaded.
            System.Globalization.CultureInfo currentUICulture = new System.Globalization.CultureInfo(cm.g_Get_UserSelectedLanguage());

            System.Threading.Thread.CurrentThread.CurrentCulture = currentUICulture;

            resourceDir.Source = ViewUtils.OptionInfo.SetLanguageDictionary();

            this.Resources.MergedDictionaries.Add(resourceDir);

            //현재 상태에 따른 색상 변경
            StateChange(Device.SharingStatus, false);
            // The handler is attached to the shared device object, so a property change raised
            // from anywhere redraws this row.
            Device.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(renderer_PropertyChanged);

        }

        private void renderer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Connected means the IP label holds non-empty text. The constructor always draws the
            // row as disconnected.
            if ((string)lbIpAddress.Content != "") StateChange(Device.SharingStatus, true);
            else StateChange(Device.SharingStatus, false);
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {

        }

        public ItemPosition Position { get; set; }


        //데이터 테이블에서 가져온 Ip주소를 반영해서 상태출력
        public string IpAddressAndState
        {
            get
            {
                return lbIpAddress.Content.ToString();
            }
            set
            {
                // Setting the value writes the label and redraws the row as connected, whatever
                // the value. The next PropertyChanged re-judges the row from whether the label is
                // empty.
                ChangedIpAddress(value);
            }
        }


        /*이벤트 위임 정의*/
        public delegate void StateChangedDelegate(string value);

        public event DmrItemsEvent ShareStateChanged;
        public event DmrItemsEvent NameChanged;

        private void ChangedIpAddress(string value)
        {
            lbIpAddress.Content = value;
            StateChange(Device.SharingStatus, true);
        }

        /// <summary>
        /// Flips SharingStatus instead of reading the toggle's IsChecked, so each call reverses the
        /// stored value. Listeners receive the updated device object.
        /// </summary>
        private void tbEnalbed_Checked(object sender, RoutedEventArgs e)
        {
            Device.SharingStatus = !Device.SharingStatus;

            if (ShareStateChanged != null)
            {
                ShareStateChanged(Device);
            }
        }


        //로딩시 name, ip출력
        private void DmrItems1_Loaded(object sender, RoutedEventArgs e)
        {
            tbName.Text = Device.DeviceName;

            // Reads the label's own content back through the IpAddressAndState getter, so the
            // label ends up holding that content converted to a string.
            lbIpAddress.Content = IpAddressAndState;

        }

        //SharingStatus 변경이나 ip값 변경 시 색상 변경
        private void StateChange(bool isAllowed, bool isConnected)
        {
            // Allowed and connected shows the permit set in blue, and denied and connected shows
            // the block set in red. Either case offline shows the dimmed set in gray with a permit
            // or block icon. btnAllowedFalse is shown when sharing is allowed and btnAllowedTrue
            // when it is not.
            if (isAllowed & isConnected)//공유+온라인
            {
                back1.Source = CreateImage(@"Images\Option\other_list_box_permit_left.png");
                back2.Source = CreateImage(@"Images\Option\other_list_box_permit_right.png");
                back3.Source = CreateImage(@"Images\Option\other_list_box_permit_center.png");
                stateImage.Source = CreateImage(@"Images\Option\other_permit_nor.png");
                inputBox.Source = CreateImage(@"Images\Option\other_input_box_permit.png");
                lbState.Foreground = new SolidColorBrush(Colors.Blue);

                btnAllowedTrue.Visibility = Visibility.Hidden;
                btnAllowedFalse.Visibility = Visibility.Visible;
            }
            else if (!isAllowed & isConnected)//비공유+온라인
            {
                back1.Source = CreateImage(@"Images\Option\other_list_box_block_left.png");
                back2.Source = CreateImage(@"Images\Option\other_list_box_block_right.png");
                back3.Source = CreateImage(@"Images\Option\other_list_box_block_center.png");
                stateImage.Source = CreateImage(@"Images\Option\other_block_nor.png");
                inputBox.Source = CreateImage(@"Images\Option\other_input_box_block.png");
                lbState.Foreground = new SolidColorBrush(Colors.Red);

                btnAllowedTrue.Visibility = Visibility.Visible;
                btnAllowedFalse.Visibility = Visibility.Hidden;
            }
            else if (isAllowed && !isConnected)//공유+오프라인
            {
                back1.Source = CreateImage(@"Images\Option\other_list_box_dimmed_left.png");
                back2.Source = CreateImage(@"Images\Option\other_list_box_dimmed_right.png");
                back3.Source = CreateImage(@"Images\Option\other_list_box_dimmed_center.png");
                stateImage.Source = CreateImage(@"Images\Option\other_permit_dimmed.png");
                inputBox.Source = CreateImage(@"Images\Option\other_input_box_dimmed.png");
                lbState.Foreground = new SolidColorBrush(Colors.Gray);

                btnAllowedTrue.Visibility = Visibility.Hidden;
                btnAllowedFalse.Visibility = Visibility.Visible;
            }
            else//비공유+오프라인
            {
                back1.Source = CreateImage(@"Images\Option\other_list_box_dimmed_left.png");
                back2.Source = CreateImage(@"Images\Option\other_list_box_dimmed_right.png");
                back3.Source = CreateImage(@"Images\Option\other_list_box_dimmed_center.png");
                stateImage.Source = CreateImage(@"Images\Option\other_block_dimmed.png");
                inputBox.Source = CreateImage(@"Images\Option\other_input_box_dimmed.png");
                lbState.Foreground = new SolidColorBrush(Colors.Gray);

                btnAllowedTrue.Visibility = Visibility.Visible;
                btnAllowedFalse.Visibility = Visibility.Hidden;
            }

            // The status text follows only SharingStatus, using the str_Allowed or str_Denided
            // resource.
            lbState.Content = isAllowed ? this.Resources["str_Allowed"] as System.String : this.Resources["str_Denided"] as System.String;
        }


        //경로로 이미지 생성
        private BitmapImage CreateImage(string path)
        {
            // Uses the same pack URI loading as elsewhere; a failure leaves an empty image instead
            // of throwing.
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(appPath + path);
                image.EndInit();
                return image;
            }
            catch (Exception)
            {
                return new BitmapImage();
            }
        }
    }
}
