/*
 * Registers a new account by phone number or by email. For each, a verification code can be
 * requested from the service's user/reqvcode endpoint once the address passes a format check.
 * Registration then posts the address, code and password to user/reg. A "0" ResponseFlag reports
 * success and opens a modal LoginWindow, while an empty reply ends the handler without a message.
 * TextInputToVisibilityConverter controls the hint text shown in the input boxes.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using ElviLio.SViewUser.User;

namespace ElviLio.SViewUser
{
    /// <summary>
    /// UserRegisterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserRegisterWindow : Window
    {
        /// <summary>
        /// Static, so one container is shared by every instance of this window.
        /// </summary>
        public static System.Net.CookieContainer cookieCon = new System.Net.CookieContainer();

        public UserRegisterWindow()
        {
            this.InitializeComponent();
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

        /// <summary>
        /// 根据两个bool值返回Visibility.Collapsed或Visibility.Visible，
        /// 用于控制TextBox中提示文字的显示
        /// </summary>
        public class TextInputToVisibilityConverter : IMultiValueConverter
        {
            /// <summary>
            /// At least two values are needed, or the indexing throws. The hint is Visible only
            /// when values[0] is true and values[1] is false. For example, (true, false) gives
            /// Visible, while (true, true) and (false, false) give Collapsed. Input that is not two
            /// bools also gives Visible.
            /// </summary>
            public object Convert(object[] values, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
            {
                if ((values[0] is bool) && (values[1] is bool))
                {
                    bool hasText = !(bool)values[0];
                    if ((bool)values[1] || hasText)
                        return Visibility.Collapsed;
                    else
                        return Visibility.Visible;
                }
                return Visibility.Visible;
            }

            /// <summary>
            /// Only one-way bindings can use this converter, because converting back throws.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        private void hyperlinkAgree_Click(object sender, RoutedEventArgs e)
        {
        }

        private void buttonPhoneRegister_Click(object sender, RoutedEventArgs e)
        {
            string phone = textBoxPhone.Text.Trim();
            string validateCode = textBoxPhoneValidate.Text.Trim();
            // The password is trimmed, so leading and trailing spaces are never sent, and a
            // password of only spaces counts as empty.
            string password = passwordBoxPhone.Password.Trim();

            if (phone == "")
            {
                MessageBox.Show("请输入手机号");
                return;
            }
            if(validateCode=="")
            {
                MessageBox.Show("请输入验证码");
                return;
            }
            if (password == "")
            {
                MessageBox.Show("请输入密码");
                return;
            }

            // The code and password go through Uri.EscapeDataString so that characters like & or =
            // cannot split the form fields. For example, the password "a&b" is sent as "a%26b".
            string requestBody = string.Format("type=phone&usertype=1&phone={0}&verify_code={1}&password={2}", phone, Uri.EscapeDataString(validateCode), Uri.EscapeDataString(password));
            string sResult = PostData.HttpPost(UserUtility.GetServicePath() + "user/reg", requestBody);

            // An empty reply ends the click quietly. No login window opens and no message is
            // shown.
            if (string.IsNullOrEmpty(sResult))
            {
                return;
            }

            RegisterJson registerResult = JSONHelper.ParseFromJson<RegisterJson>(sResult);

            if (registerResult.ResponseFlag == "0")
            {
                MessageBox.Show("注册成功");

                LoginWindow loginWindow=new LoginWindow();
                // ShowDialog blocks this handler until the login window closes, and this window
                // stays open behind it.
                loginWindow.ShowDialog();
            }
            else
            {
                MessageBox.Show(registerResult.FailureMsg);
            }
        }

        private void buttonEmailRegister_Click(object sender, RoutedEventArgs e)
        {
            string email = textBoxEmail.Text.Trim();
            string validateCode = textBoxEmailValidate.Text.Trim();
            string password = passwordBoxEmail.Password.Trim();

            if (email == "")
            {
                MessageBox.Show("请输入邮箱");
                return;
            }
            if (validateCode == "")
            {
                MessageBox.Show("请输入验证码");
                return;
            }
            if (password == "")
            {
                MessageBox.Show("请输入密码");
                return;
            }

            // All three values are escaped, so an @ or + in the address reaches the server intact.
            string requestBody = string.Format("type=email&usertype=1&email={0}&verify_code={1}&password={2}", Uri.EscapeDataString(email), Uri.EscapeDataString(validateCode), Uri.EscapeDataString(password));
            string sResult = PostData.HttpPost(UserUtility.GetServicePath() + "user/reg", requestBody);

            if (string.IsNullOrEmpty(sResult))
            {
                return;
            }

            RegisterJson registerResult = JSONHelper.ParseFromJson<RegisterJson>(sResult);

            if (registerResult.ResponseFlag == "0")
            {
                MessageBox.Show("注册成功");
               
                LoginWindow loginWindow = new LoginWindow();
                loginWindow.ShowDialog();
            }
            else
            {
                // On this path a fixed message is shown instead of the server's FailureMsg.
                MessageBox.Show("注册失败");
            }
        }

        private void buttonGetPhoneValidate_Click(object sender, RoutedEventArgs e)
        {
            string phone = textBoxPhone.Text.Trim();

            // Only a number that passes CheckMobile is sent. Anything else shows a format message,
            // and no request is made.
            if (CheckMobile(phone))
            {

                string requestBody = string.Format("type=verifyCode&phone={0}", phone);
                string sResult = PostData.HttpPost(UserUtility.GetServicePath() + "user/reqvcode", requestBody);
                if (string.IsNullOrEmpty(sResult))
                {
                    return;
                }
                ReqPhoneCodeJson resultObj = JSONHelper.ParseFromJson<ReqPhoneCodeJson>(sResult);
                if (resultObj.ResponseFlag == "0")
                {
                    MessageBox.Show("发送成功！");
                }
                else
                {
                    MessageBox.Show(resultObj.FailureMsg);
                }
            }
            else
            {
                MessageBox.Show("手机号不正确，请重新输入！");
            }
        }

        private bool CheckMobile(string PhoneNum)
        {
            // The same 11-digit rule as in the profile window: "15912345678" passes, and
            // "1591234567" (10 digits) does not.
            Regex RegPhone = new Regex(@"^[1][358]\d{9}$"); //验证手机号
            if (string.IsNullOrEmpty(PhoneNum)) return false;
            if (RegPhone.IsMatch(PhoneNum))
                return true;
            return false;
        }

        private void buttonGetEmailValidate_Click(object sender, RoutedEventArgs e)
        {
            string email = textBoxEmail.Text.Trim();

            if (CheckMail(email))
            {
                string requestBody = string.Format("type=verifyCode&email={0}", Uri.EscapeDataString(email));
                string sResult = PostData.HttpPost(UserUtility.GetServicePath() + "user/reqvcode", requestBody);
                if (string.IsNullOrEmpty(sResult))
                {
                    return;
                }
                // The email code reply is parsed with the same ReqPhoneCodeJson type as the phone
                // path, using its ResponseFlag and FailureMsg.
                ReqPhoneCodeJson resultObj = JSONHelper.ParseFromJson<ReqPhoneCodeJson>(sResult);
                if (resultObj.ResponseFlag == "0")
                {
                    MessageBox.Show("发送成功！");
                }
                else
                {
                    MessageBox.Show(resultObj.FailureMsg);
                }
            }
            else
            {
                MessageBox.Show("邮箱不正确，请重新输入！");
            }
   
        }
        private bool CheckMail(string email)
        {
            bool flag = true;
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");
            if (!reg.IsMatch(email))
            {
                flag = false;
            }
            return flag;
        }
        
    }
}
