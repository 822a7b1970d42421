/*
 * Shows the logged-in user's profile and caches it. On construction, if a session id exists,
 * getUserInfo posts it to the service's user/getinfo endpoint. It copies the nick name, image,
 * email and phone into fields and into the executable's appSettings, and UILoadData then shows the
 * image URL as the avatar. Clicking the avatar lets the user pick a local picture; it replaces the
 * shown avatar and its path is kept in headerImgPath. The session id is read once, when the window
 * is created.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using ElviLio.SViewUser.User;

using System.Configuration;

namespace ElviLio.SViewUser
{
    /// <summary>
    ///UserInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoWindow : Window
    {

        /// <summary>
        /// This is captured during field initialization, before the constructor body runs. The
        /// constructor reads its Length, so the global value must not be null when the window is
        /// created.
        /// </summary>
        private String CurOnlineId = LoginUserGlobal.OnlineId;

        String nickName = "";
        String image = "";
        String email = "";
        String phone = "";

        String headerImgPath = "";

        private void getUserInfo()
        {
            String requestBody = string.Format("online_id={0}", CurOnlineId);


            String jsonResult = PostData.HttpPost(UserUtility.GetServicePath() + "user/getinfo", requestBody);

            // An empty reply leaves all fields empty, so UILoadData does not change the avatar.
            if (string.IsNullOrEmpty(jsonResult))
            {
                return;
            }

            GetInfoJson getinfoResult = JSONHelper.ParseFromJson<GetInfoJson>(jsonResult);

            // A ResponseFlag of "0" means success. Any other value shows the server's FailureMsg,
            // and neither the fields nor the config are changed.
            if (getinfoResult.ResponseFlag == "0")
            {


                nickName = getinfoResult.nick_name;
                image = getinfoResult.image;
                email = getinfoResult.email;
                phone = getinfoResult.phone;

                // Each of the four keys must already exist in appSettings. The indexer returns
                // null for a missing key, and setting Value on it would then throw.
                Configuration cfa = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                cfa.AppSettings.Settings["nick_name"].Value = getinfoResult.nick_name;
                cfa.AppSettings.Settings["image"].Value = getinfoResult.image;
                cfa.AppSettings.Settings["email"].Value = getinfoResult.email;
                cfa.AppSettings.Settings["phone"].Value = getinfoResult.phone;
                // Save writes the values to the executable's .config file, so they are still there
                // on the next run.
                cfa.Save();
            }
            else
            {
                System.Windows.MessageBox.Show(getinfoResult.FailureMsg);
            }
        }

        private void UILoadData()
        {
            if (!string.IsNullOrEmpty(image))
            {
                imageUserHead.Source = new BitmapImage(new Uri(image, UriKind.Absolute));
            }
        }
        public UserInfoWindow()
        {
            this.InitializeComponent();
            // getUserInfo must run before UILoadData, because UILoadData reads the image field
            // that getUserInfo fills.
            if (CurOnlineId.Length > 0)
            {
                getUserInfo();
                UILoadData();

                headerImgPath = null;
            }
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void phoneVerifyCode_Click(object sender, RoutedEventArgs e)
        {
        }
        private bool CheckMobile(string PhoneNum)
        {
            // Accepts 11 digits: a 1, then a 3, 5 or 8, then nine more digits. "13812345678"
            // matches; "12812345678" and any 10-digit number do not.
            Regex RegPhone = new Regex(@"^[1][358]\d{9}$"); //验证手机号
            if (string.IsNullOrEmpty(PhoneNum)) return false;
            if (RegPhone.IsMatch(PhoneNum))
                return true;
            return false;
        }
        private bool CheckMail()
        {
            bool result=true;
            
            return result;
        }
      
        private void emailVerifyCode_Click(object sender, RoutedEventArgs e)
        {
        }

        private void imageUserHead_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = @"选择图片";
            openFileDialog.Filter = "所有图片文件|*.png; *.ico; *.gif; *.jpeg; *.jpg; *.bmp; *.tif; *.tiff";
            openFileDialog.Multiselect = false;
            openFileDialog.FileName = string.Empty;
            openFileDialog.FilterIndex =1;
            openFileDialog.RestoreDirectory = true;
            // The dialog result is not checked. On cancel, FileName keeps the empty value set
            // above, and the test below treats that as no choice.
            openFileDialog.ShowDialog();

            if (openFileDialog.FileName != "")
            {
                string imgPath = openFileDialog.FileName;
                imageUserHead.Source = new BitmapImage(new Uri(imgPath, UriKind.Absolute));

                // Holds the absolute path of the chosen picture. The constructor sets it to null
                // after loading the server data, so a non-null value means a local file was
                // chosen.
                headerImgPath = System.IO.Path.GetFullPath(openFileDialog.FileName);
            }
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount != 2)
                this.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
