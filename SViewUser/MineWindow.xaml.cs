/*
 * Shows the signed-in user's nickname and avatar and sends clicks on to login or the personal
 * space. The constructor reads the global online id. Without one it sets IsLogin false and keeps
 * the default content; with one it posts the id to user/getinfo and fills the name label and a
 * 70-pixel avatar from the reply. The click handlers re-read the global id on each click, so a
 * login done after construction changes which branch they take.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace ElviLio.SViewUser
{
    /// <summary>
    /// MineWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MineWindow : Window
    {
        public bool IsLogin;
        private string HeadImgUrl = "";
        public MineWindow()
        {
            InitializeComponent();
            string onlineId = LoginUserGlobal.OnlineId;
            if (string.IsNullOrEmpty(onlineId))
            {
                this.IsLogin = false;
                return;
            }
            else {
                IsLogin = true;
            }           
            // The online id is placed into the form unescaped.
            string postData = string.Format("online_id={0}", onlineId);
            string http_path = UserUtility.GetServicePath() + "user/getinfo";       
            string strResult = PostData.HttpPost(http_path, postData);
            if (string.IsNullOrEmpty(strResult))
            {
                return;
            }
            GetInfoJson getInfo = JSONHelper.ParseFromJson<GetInfoJson>(strResult);
            if (getInfo.ResponseFlag == "0")
            {
                // An empty nickname shows a prompt to set one instead.
                if (string.IsNullOrEmpty(getInfo.nick_name))
                {
                    labelName.Content = "修改昵称";
                }
                else {
                    labelName.Content = getInfo.nick_name;
                }
                HeadImgUrl = getInfo.image;
            }
            else
            {
                // On failure HeadImgUrl stays empty, so the check below returns before any image
                // loads.
                MessageBox.Show(getInfo.FailureMsg);
            }
            if (string.IsNullOrEmpty(HeadImgUrl))
            {
                return;
            }
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            // The URL must be absolute; the Uri constructor throws on a relative string.
            bi.UriSource = new Uri(HeadImgUrl, UriKind.Absolute);
            // Decoding at 70×70 pixels scales the image during load instead of keeping a full-size
            // bitmap.
            bi.DecodePixelWidth = 70;
            bi.DecodePixelHeight = 70;
            bi.EndInit();
            imageMyHead.Source = bi;
        }

      
        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                if (e.ClickCount != 2)
                    this.DragMove();
        }

     

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The avatar and the name label share this handler. When signed out it hides this window
        /// and opens login as a dialog. When signed in it closes the window.
        /// </summary>
        private void imageMyHead_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (string.IsNullOrEmpty(LoginUserGlobal.OnlineId))
            {
                LoginWindow loginForm = new LoginWindow();
                // The window is hidden before the modal login and is not shown again by this
                // handler.
                this.Hide();
                loginForm.ShowDialog();
            }
            else
            {
                this.Close();
            }
        }

        private void gridMyspace_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (string.IsNullOrEmpty(LoginUserGlobal.OnlineId))
            {
                // This window closes after the login dialog returns, whether or not the login
                // succeeded. The space window is not opened in this branch.
                LoginWindow loginForm = new LoginWindow();
                loginForm.ShowDialog();
                this.Close();
            }
            else
            {
                // The space window runs modally, and this window closes once it returns.
                MySpaceWindow mySpaceForm = new MySpaceWindow();
                mySpaceForm.ShowDialog();
                this.Close();
            }
        }
        private void gridMyShare_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void gridMyTrends_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
