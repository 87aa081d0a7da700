/*
 * Error dialog for the update check. It shows the running version, strips the minimize and
 * maximize boxes from the native style, and hides instead of closing so the instance can be
 * reused. Its link hides the dialog and then opens a fixed web page, swallowing any failure.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using WLSDManagerLib.Equipment;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// HigherVersionError.xaml の相互作用ロジック
    /// </summary>
    public partial class HigherVersionError : Window
    {
        private const int GWL_STYLE = -16;
        private const int WS_MINIMIZEBOX = 0x20000; // Winuser.h 内で定義
        private const int WS_MAXIMIZEBOX = 0x10000; // Winuser.h 内で定義

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Windowsデフォルトアクションの最小化ボタン押下可否設定
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The style is edited here because the HWND does not exist before OnSourceInitialized.
            // Both box bits are cleared and the value is written back.
            base.OnSourceInitialized(e);

            // ウィンドウハンドル取得
            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            int style = GetWindowLong(hWnd, GWL_STYLE);

            // ウィンドウスタイルの最小化ボックス、最大化ボックスを無効にする
            style &= ~WS_MINIMIZEBOX;
            style &= ~WS_MAXIMIZEBOX;
            SetWindowLong(hWnd, GWL_STYLE, style);
        }

        public HigherVersionError()
        {
            InitializeComponent();

            // The version label is set once, from the running assembly's Major, Minor and Build
            // joined by dots after the name.
            this.appNameLabel.Content = $"WLSDMonitor {Common.CurrentAssembly.Major}.{Common.CurrentAssembly.Minor}.{Common.CurrentAssembly.Build}";
            this.Closing += Window_Closing;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Closing is cancelled and replaced by Hide, so the instance stays usable for the
                // next Show.
                e.Cancel = true;
                this.Hide();
            }
            catch { }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Hide();
            }
            catch { }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog is hidden first, so it is already gone even when starting the browser
                // fails.
                this.Hide();
                System.Diagnostics.Process.Start("http://www.vendor.example/wlsdmonitor");
            }
            catch { }
        }
    }
}
