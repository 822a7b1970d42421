/*
 * Signs a user in from the account and password boxes. The click handler checks that both boxes
 * are filled and picks a phone, email or user-name login by pattern. It posts a form-encoded
 * request with Computer.GetMacAddress as device id to the service's user/login path. On a "0"
 * response flag it ends the dialog with a true result and stores the returned online id in
 * LoginUserGlobal. Other buttons open the QQ, WeChat or register windows, and a multi-value
 * converter decides when a hint overlay is visible.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Runtime.Serialization.Json;

namespace ElviLio.SViewUser
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : Window
    {
        public bool isChec = false;


        public LoginWindow()
        {
            InitializeComponent();
        }
        //登录
        private void buttonLogin_Click(object sender, RoutedEventArgs e)
        {

            Computer com = new Computer();
            string deviceid = com.GetMacAddress();

            // Both values are trimmed, so leading or trailing spaces are not sent to the server.
            string textUserString = textBoxAccount.Text.Trim();
            string textPasswordString = textBoxPassword.Password.Trim();
            if (textBoxAccount.Text == "")
            {
                MessageBox.Show("请输入用户名！");
                return;
            }

            if (textBoxPassword.Password == "")
            {
                MessageBox.Show("请输入密码！");
                return;
            }

            string postString;
            // Phone is tested before email. Input that matches neither pattern falls back to a
            // user-name login.
            bool isPhone = CheckMobile(textUserString);
            bool isEmail = CheckMail();

            if (isPhone)
            {
                // The phone number goes into the form unescaped; CheckMobile has already limited
                // it to digits.
                postString = string.Format("type=phonePass&phone={0}&password={1}&device_type=PC&device_id={2}", textUserString, Uri.EscapeDataString(textPasswordString), deviceid);
            }
            else if (isEmail)
            {
                postString = string.Format("type=email&email={0}&password={1}&device_type=PC&device_id={2}", Uri.EscapeDataString(textUserString), Uri.EscapeDataString(textPasswordString), deviceid);
            }
            else
            {
                postString = string.Format("type=namePass&user_name={0}&password={1}&device_type=PC&device_id={2}", Uri.EscapeDataString(textUserString), Uri.EscapeDataString(textPasswordString), deviceid);
            }
            string http_path = UserUtility.GetServicePath() + "user/login";
            string strResult = PostData.HttpPost(http_path, postString);
            // A null or empty reply ends the attempt with no message and leaves the window open.
            if (string.IsNullOrEmpty(strResult))
            {
                return;
            }
            LoginJson login = JSONHelper.ParseFromJson<LoginJson>(strResult);
            // Any flag other than "0" shows the server's failure message, and the window stays
            // open for another try.
            if (login.ResponseFlag == "0")
            {
                // Setting DialogResult closes the modal window and becomes the caller's ShowDialog
                // result. The handler still runs to its end, so the online id is stored as well.
                this.DialogResult = true;
                LoginUserGlobal.OnlineId = login.onlineid;
              
            }
            else
            {
                MessageBox.Show(login.FailureMsg);
            }
        }

        /// <summary>
        /// Accepts exactly 11 digits that start with 1, with 3, 5 or 8 as the second digit. For
        /// example, 13812345678 matches, but 12812345678 (second digit 2) and 1381234567 (10
        /// digits) do not. Null or empty input returns false before the regex runs.
        /// </summary>
        private bool CheckMobile(string PhoneNum)
        {
            Regex reg = new Regex(@"^[1][358]\d{9}$");
            if (string.IsNullOrEmpty(PhoneNum))
            {
                return false;
            }
            if (reg.IsMatch(PhoneNum))
                return true;
            return false;
        }

        /// <summary>
        /// Reads and trims the account box directly rather than taking a parameter. The pattern
        /// allows surrounding whitespace and a local part of letters, digits, underscores and
        /// hyphens with optional dot-separated word segments. It also requires a domain whose last
        /// label has 2 to 5 word characters.
        /// </summary>
        private bool CheckMail()
        {
            string textUserString = textBoxAccount.Text.Trim();
            bool isMatch = true;
            Regex mailReg = new Regex(@"^\s*([A-Za-z0-9_-]+(\.\w+)*@(\w+\.)+\w{2,5})\s*$");
            if (!mailReg.IsMatch(textUserString))
            {
                isMatch = false;
            }
            return isMatch;
        }

        //取消登录
        private void buttonMufeng_Click(object sender, RoutedEventArgs e)
        {
        }

        // 使用QQ账号登录
        private void buttonQQ_Click(object sender, RoutedEventArgs e)
        {
            QQForm qqForm = new QQForm();
            // Window.GetWindow on a window returns that window, so the QQ form is owned by this
            // login window.
            qqForm.Owner = Window.GetWindow(this);
            qqForm.ShowDialog();
        }

        //使用微信账号登录

        private void buttonWeixin_Click(object sender, RoutedEventArgs e)
        {
            WeChatForm weChatForm = new WeChatForm();
            weChatForm.Owner = Window.GetWindow(this);
            weChatForm.ShowDialog();
        }

        //使用微博账号登陆
        private void buttonWeibo_Click(object sender, RoutedEventArgs e)
        {

        }

        private void hyperlinkRegister_Click(object sender, RoutedEventArgs e)
        {
            UserRegisterWindow userRegisterWindow = new UserRegisterWindow();
            userRegisterWindow.ShowDialog();
        }

        private void hyperlinkForget_Click(object sender, RoutedEventArgs e)
        {
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button press starts dragging; a press whose ClickCount is 2 is skipped.
            if (e.ChangedButton == MouseButton.Left)
                if (e.ClickCount != 2)
                    this.DragMove();
        }

        private void textBoxPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not bindable, so the placeholder is set here: text is shown
            // while the password is empty and cleared once there is input.
            if (!string.IsNullOrEmpty(this.textBoxPassword.Password))
            {
                this.passwordHintTextBlock.Text = "";
            }
            else
            {
                this.passwordHintTextBlock.Text = "密码";
            }
        }
    }


    /// <summary>
    /// 解决密码提示的问题
    /// </summary>
    public class TextInputToVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is read as "text is empty" and values[1] as "has focus". The hint is visible
        /// only when the box is empty and unfocused: (true, false) gives Visible, while (false,
        /// false) or (true, true) gives Collapsed. If either value is not a bool, the result is
        /// Visible.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] is bool && values[1] is bool)
            {
                bool hasText = !(bool)values[0];
                bool hasFocus = (bool)values[1];

                if (hasFocus || hasText)
                    return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
