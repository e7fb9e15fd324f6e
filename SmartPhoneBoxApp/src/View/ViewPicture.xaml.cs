/*
 * Borderless window that shows a bitmap as its background, starting at the image's full size, and
 * zooms with the mouse wheel between one third of that size and the full size while keeping its
 * center in place. A static flag records whether a viewer is open: Window_Loaded sets it, and
 * Escape or the close button clears it before closing.
 */
using SmartPhoneBoxApp.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SmartPhoneBoxApp.View
{
    /// <summary>
    /// ViewPicture.xaml 的交互逻辑
    /// </summary>
    public partial class ViewPicture : Window
    {
        #region 参数
        /// <summary>
        /// Shared by all instances. It is set true on load and false only by the Escape key and the
        /// close button.
        /// </summary>
        public static bool isShow = false;

        private object SizeLock = new object();

        #region 事件处理

        /// <summary>
        /// 窗口按键处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                isShow = false;
                Close();
            }
        }
        #endregion
        #endregion

        #region 构造函数
        private ViewPicture()
        {
            InitializeComponent();
            this.MouseLeftButtonDown += CallLogRemarkEditMouseLeftButtonDown;
        }

        
        /// <summary>
        /// 显示图片
        /// </summary>
        /// <param name="image"></param>
        public ViewPicture(BitmapImage image)
        {
            InitializeComponent();
            this.MouseLeftButtonDown += CallLogRemarkEditMouseLeftButtonDown;
           
            // The image's own size becomes both the starting size and the zoom maximum, and one
            // third of it becomes the minimum, so the window opens fully zoomed in.
            this.Height = image.Height;
            this.Width = image.Width;
            maxHeight=image.Height;
            maxWidth = image.Width;
            minHeight=image.Height/3;    
            minWidth=image.Width/3;
            ImageBrush imagebrush = new ImageBrush();
            imagebrush.ImageSource = image;
            this.Background = imagebrush;
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            isShow = false;
            this.Close();
        }

        /// <summary>
        /// These limits are only assigned in the image constructor and stay 0 for a window created
        /// through the parameterless constructor.
        /// </summary>
        double maxHeight;
        double maxWidth;
        double minHeight;
        double minWidth;
     

        private void CallLogRemarkEditMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch { }
        }

        private void Window_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                lock (SizeLock)
                {
                    // Integer division maps one standard wheel notch (Delta 120) to 1 and downward
                    // to -1. A Delta below 100 in size gives 0 and no resize.
                    int x = e.Delta / 100;
                    SetHeightWidth(x);
                }
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }
        }

        private void SetHeightWidth(int x)
        {
            try
            {
                // Each step changes the size by one twentieth of the full size. For an 800×600
                // image, one notch down from full size gives 570 high and 760 wide.
                double _height = Height + x * maxHeight / 20;
                double _width = Width + x * maxWidth / 20;

                // The clamps check only the height and then snap both sides to the stored pair,
                // which keeps the aspect ratio. Scrolling up at 600 gives 630, which is clamped
                // back to 600×800.
                if (_height > maxHeight)
                {
                    _height = maxHeight;
                    _width = maxWidth;
                }
                if (_height < minHeight)
                {
                    _height = minHeight;
                    _width = minWidth;
                }

                var hChange = (Height - _height);
                var WChange = (Width - _width);

                // Moving by half the shrink or growth keeps the center fixed. In the 570×760 case,
                // Top moves by 15 and Left by 20.
                if (hChange != 0)
                {
                    Top += hChange / 2;
                    Left += WChange / 2;
                }

                Height = _height;
                Width = _width;
            }
            catch (Exception ex)
            {
                CommonExcute.WriteException(ex);
            }


        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            isShow = true;
        }
    }
}
