/*
 * Shows a sharing dialog for a model. InitData turns a model id into a download link, draws that
 * link as a QR code bitmap and converts the bitmap into a WPF image for TipImage. The link stays
 * in QRCodeStr, which the browser and copy buttons read, so InitData should run before those
 * buttons are used; until then they work on an empty string. Hovering the WeChat button opens a
 * popup placed beside the button, and a left-drag on the window moves it.
 */
using ElviLio.SViewUser.User;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElviLio.SViewUser
{
    /// <summary>
    /// ThirdShareModelWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ThirdShareModelWindow : Window
    {
        private string QRCodeStr = "";
        public ThirdShareModelWindow()
        {
            this.InitializeComponent();
        }

        public void InitData(string modelId)
        {
            //生成二维码
            QRCodeStr = UserUtility.GetModelDownlaodUrl(modelId);
            // The bitmap is disposed when this block ends. That is fine because
            // BitmapToImageSource has already decoded its pixels into a fully loaded BitmapImage.
            using (Bitmap bmp = UserUtility.GenQRCodeImg(QRCodeStr, 80))
            {
                TipImage.Source = BitmapToImageSource(bmp);
            }
        }
        private BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            using (MemoryStream ms = new MemoryStream()) 
            {
                //这里的bitmap是你保存着图片的容器
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                // Save leaves the position at the end of the stream, so it is rewound here;
                // otherwise the decoder would find no image data to read.
                ms.Position = 0; 
                BitmapImage bmpImage = new BitmapImage();
                bmpImage.BeginInit();
                bmpImage.StreamSource = ms;
                // OnLoad makes EndInit decode the whole stream at once, so the returned image
                // stays valid after the using block disposes the MemoryStream.
                bmpImage.CacheOption = BitmapCacheOption.OnLoad;
                bmpImage.EndInit();
                return bmpImage;
            }
        }

        private void buttonIE_Click(object sender, RoutedEventArgs e)
        {
            //调用浏览器 打开链接
            Process.Start(QRCodeStr);
        }

        private void buttonCopy_Click(object sender, RoutedEventArgs e)
        {
            //复制到剪切板
            Clipboard.SetDataObject(QRCodeStr); 
        }

        private void buttonWeixin_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void buttonWeixin_MouseLeave(object sender, MouseEventArgs e)
        {

            wchatTip.IsOpen = false;
           
        }

        private void buttonWeixin_MouseEnter(object sender, MouseEventArgs e)
        {
            wchatTip.IsOpen = true;

            System.Windows.Point point1 = this.buttonWeixin.PointToScreen(new System.Windows.Point(0, 0));
            // The popup is anchored 40 units right of and 40 units above the button's top-left
            // screen point. For a button at (100, 200), the anchor is (140, 160).
            wchatTip.PlacementRectangle = new Rect(point1.X + 40, point1.Y- 40, 30, 0);
        }



        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void MaxButton_Click(object sender, RoutedEventArgs e)
        { }
         private void RootWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks are left out so the second click does not start another drag. DragMove
            // needs the left button to be held down.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount != 2)
                this.DragMove();
        }


    }
}
