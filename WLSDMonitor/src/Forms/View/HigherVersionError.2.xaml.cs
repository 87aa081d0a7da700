/*
 * Error dialog that shows the running version and offers a link to a fixed web page. Like the
 * update-result dialog, it removes the maximize and minimize buttons once the native window
 * exists. Closing or clicking OK only hides it, so the instance stays reusable. The link handler
 * hides the dialog and then opens the page. Every handler swallows exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

using WLSDManagerLib.Equipment;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// 「不正な画面エラーメッセージ」画面クラス
    /// </summary>
    public partial class HigherVersionError : Window
    {
        // 最大／最小化処理用の変数
        private const int GWL_STYLE = -16;
        /// <summary>
        /// Standard Win32 style bits for the minimize and maximize boxes, cleared in
        /// OnSourceInitialized.
        /// </summary>
        private const int WS_MINIMIZEBOX = 0x00020000;  // 最小化ボタン
        private const int WS_MAXIMIZEBOX = 0x00010000;  // 最大化ボタン

        // 最大／最小化処理用のメソッド定義
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// 画面描画完了時
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The window handle is available only after this point, so the style change must
            // follow the base call.
            base.OnSourceInitialized(e);

            // ウィンドウのハンドル取得
            IntPtr hWnd = new WindowInteropHelper(this).Handle;

            // ウィンドウスタイルの削除
            int style = GetWindowLong(hWnd, GWL_STYLE);
            // Each AND with an inverted bit removes one button and keeps the rest of the style.
            style = style & unchecked((int)~WS_MAXIMIZEBOX); // 最大化ボタンの除去
            style = style & unchecked((int)~WS_MINIMIZEBOX); // 最小化ボタンの除去

            // ウィンドウスタイルの設定
            SetWindowLong(hWnd, GWL_STYLE, style);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HigherVersionError()
        {
            // 画面描画
            this.InitializeComponent();

            // アプリケーション情報を画面にセットする
            this.appNameLabel.Content = string.Format("WLSDMonitor {0}.{1}", Util.CurrentAssembly.Major, Util.CurrentAssembly.Minor);
            // The version label is set once here, because the instance is hidden and reused rather
            // than rebuilt.
            this.Closing += this.Window_Closing;
        }

        /// <summary>
        /// Window_Closingイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close and hiding instead keeps the window alive to be shown again.
            try
            {
                // 画面を閉じさせない
                e.Cancel = true;
                // 画面表示を行わない
                this.Hide();
            }
            catch
            {
            }
        }

        /// <summary>
        /// OKボタンクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hide instead of Close, consistent with Window_Closing.
                this.Hide();
            }
            catch
            {
            }
        }

        /// <summary>
        /// リンクを開く
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog hides before the page opens, so it is gone even if starting the
                // browser throws; the exception is swallowed.
                this.Hide();
                System.Diagnostics.Process.Start("http://www.vendor.example/wlsdmonitor");
            }
            catch
            {
            }
        }
    }
}
