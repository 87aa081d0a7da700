/*
 * Dialog that reports the result of an update check. SetHigherVersion fills the labels from the
 * first version entry, or shows the up-to-date messages when the list is empty. Closing is
 * cancelled and turned into Hide, as the OK button does, so one instance can be shown again and
 * again. The minimize and maximize boxes are stripped from the native window style once the handle
 * exists. The link text doubles as the URL that the hyperlink opens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// HigherVersion.xaml の相互作用ロジック
    /// </summary>
    public partial class HigherVersion : Window
    {
        /// <summary>
        /// GWL_STYLE is the GetWindowLong index of the window style. The two WS_ constants are the
        /// style bits for the minimize and maximize boxes.
        /// </summary>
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
            // OnSourceInitialized is the first point at which the HWND exists. Clearing both bits
            // and writing the style back removes those title bar buttons.
            base.OnSourceInitialized(e);

            // ウィンドウハンドル取得
            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            int style = GetWindowLong(hWnd, GWL_STYLE);

            // ウィンドウスタイルの最小化ボックス、最大化ボックスを無効にする
            style &= ~WS_MINIMIZEBOX;
            style &= ~WS_MAXIMIZEBOX;
            SetWindowLong(hWnd, GWL_STYLE, style);
        }


        public HigherVersion()
        {
            InitializeComponent();

            this.Closing += Window_Closing;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Cancelling the close keeps the window object alive for the next SetHigherVersion
                // and Show. Any exception from Hide is swallowed.
                e.Cancel = true;
                this.Hide();
            }
            catch { }
        }

        public void SetHigherVersion(List<Common.UpdateCheck.VersionInfo> infoList)
        {
            try
            {
                this.appNameLabel.Content = $"WLSDMonitor {Common.CurrentAssembly.Major}.{Common.CurrentAssembly.Minor}.{Common.CurrentAssembly.Build}";

                if (infoList.Count > 0)
                {
                    this.message1Label.Content = Properties.Resources.UpdateCheckNewReleaseMessage1;
                    this.message2Label.Content = Properties.Resources.UpdateCheckNewReleaseMessage2;
                    // Only infoList[0] is shown, as the product name, then "Ver" with
                    // Major.Minor.Build, then ReleaseDt in parentheses. Its Url becomes the link
                    // text.
                    this.highVersionAppNameLabel.Text = $"{infoList[0].ProductNm} Ver{infoList[0].Major}.{infoList[0].Minor}.{infoList[0].Build} ({infoList[0].ReleaseDt})";
                    this.linkLabel.Text = infoList[0].Url;
                }
                else
                {
                    this.message1Label.Content = Properties.Resources.UpdateCheckCurAppHighestVersionMessage1;
                    this.message2Label.Content = Properties.Resources.UpdateCheckCurAppHighestVersionMessage2;
                    this.highVersionAppNameLabel.Text = string.Empty;
                    this.linkLabel.Text = string.Empty;
                }
            }
            catch { }
        }


        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// リンク情報をブラウザで開く
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The trimmed link text is used as the URL. The empty text set when no newer
                // version exists opens nothing, and failures from Process.Start are swallowed.
                var url = this.linkLabel.Text.Trim();

                if (url != string.Empty)
                {
                    System.Diagnostics.Process.Start(url);
                }
            }
            catch { }
        }
    }
}
