/*
 * Dialog that shows the result of the update check. SetHigherVersion fills the labels from the
 * first entry of the version list, or shows "already the newest" messages when the list is empty.
 * Closing only hides the window, so the same instance can be filled and shown again. The link
 * opens whatever URL the link label holds. Once the native window exists, its maximize and
 * minimize buttons are removed through the Win32 window style.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// 「WLSDMonitor更新確認結果」画面クラス
    /// </summary>
    public partial class HigherVersion : Window
    {
        // 最大／最小化処理用の変数
        private const int GWL_STYLE = -16;
        /// <summary>
        /// These are the standard Win32 style bits for the minimize and maximize boxes, read and
        /// written through the GWL_STYLE index.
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
            // The native handle exists only once the source is initialized, so the style is
            // changed here and not in the constructor.
            base.OnSourceInitialized(e);

            // ウィンドウのハンドル取得
            IntPtr hWnd = new WindowInteropHelper(this).Handle;

            // ウィンドウスタイルの削除
            int style = GetWindowLong(hWnd, GWL_STYLE);
            // ANDing with the inverted bit clears only that button's bit and leaves the other
            // style bits as they were.
            style = style & unchecked((int)~WS_MAXIMIZEBOX); // 最大化ボタンの除去
            style = style & unchecked((int)~WS_MINIMIZEBOX); // 最小化ボタンの除去

            // ウィンドウスタイルの設定
            SetWindowLong(hWnd, GWL_STYLE, style);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HigherVersion()
        {
            // 画面描画
            this.InitializeComponent();

            // 閉じる操作時は画面を非表示にする
            this.Closing += this.Window_Closing;
        }

        /// <summary>
        /// Window_Closingイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close and hiding instead keeps the instance alive for reuse; any
            // exception is swallowed.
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
        /// 更新確認メッセージ画面にバージョン情報をセットする
        /// </summary>
        /// <param name="infoList"></param>
        public void SetHigherVersion(List<WLSDMonitor.Common.UpdateCheck.VersionInfo> infoList)
        {
            try
            {
                // Shows the running version as major.minor, for example "WLSDMonitor 2.1".
                this.appNameLabel.Content = string.Format("WLSDMonitor {0}.{1}", Common.CurrentAssembly.Major, Common.CurrentAssembly.Minor);

                // Only the first entry is shown. ProductNm "X", Major 3, Minor 0 and a release
                // date d give "X Ver3.0 (d)".
                if (infoList.Count > 0)
                {
                    // 更新確認メッセージにアプリケーション情報をセット
                    this.message1Label.Content = Properties.Resources.UpdateCheckNewReleaseMessage1;
                    this.message2Label.Content = Properties.Resources.UpdateCheckNewReleaseMessage2;
                    this.highVersionAppNameLabel.Text = string.Format("{0} Ver{1}.{2} ({3})", infoList[0].ProductNm, infoList[0].Major, infoList[0].Minor, infoList[0].ReleaseDt);
                    this.linkLabel.Text = infoList[0].Url;
                }
                else
                {
                    // 更新確認メッセージにアプリケーション情報をセット
                    this.message1Label.Content = Properties.Resources.UpdateCheckCurAppHighestVersionMessage1;
                    this.message2Label.Content = Properties.Resources.UpdateCheckCurAppHighestVersionMessage2;
                    // Both fields are cleared, so the link label is empty and Hyperlink_Click
                    // opens nothing.
                    this.highVersionAppNameLabel.Text = string.Empty;
                    this.linkLabel.Text = string.Empty;
                }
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
            // Hides rather than closes, matching Window_Closing, so the dialog can be shown again.
            this.Hide();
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
                // Surrounding spaces are trimmed. An empty result opens nothing; otherwise the URL
                // is handed to the default handler.
                string url = this.linkLabel.Text.Trim();

                // URLが空以外のときのみ起動
                if (url != string.Empty) System.Diagnostics.Process.Start(url);
            }
            catch
            {
            }
        }
    }
}
