using System.Windows;
using System.Windows.Controls;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// メッセージ画面クラス
    /// </summary>
    public partial class MessageBox : Window
    {
        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// キャンセルボタン表示・非表示フラグ
        /// </summary>
        public bool IsCancelVisible { get; set; }

        /// <summary>
        /// 選択結果
        /// </summary>
        public MessageBoxResult Result { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="title">画面タイトル</param>
        /// <param name="message">メッセージ</param>
        /// <param name="isCancelVisible">キャンセルボタン表示フラグ</param>
        /// <param name="msgKind">メッセージ種別</param>
        public MessageBox(string title, string message, bool isCancelVisible, int msgKind)
        {
            // 初期化（画面描画）
            this.InitializeComponent();

            // The title and message are fixed at construction; the Message property is not read
            // here.
            this.Title = title;
            this.messageTextBlock.Text = message;
            // With isCancelVisible false only OK remains, and Result can then be only OK or the
            // default.
            this.cancelButton.Visibility = isCancelVisible ? Visibility.Visible : Visibility.Collapsed;
            // msgKind 1 sets the tray icon to warning and 2 to error. Any other value leaves the
            // tray icon unchanged.
            if (msgKind == 1)
                Common.TasktrayIcon.ConnectIconWarning();
            else if (msgKind == 2)
                Common.TasktrayIcon.ConnectIconErr();
        }

        /// <summary>
        /// OKボタンクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Both buttons reset the tray icon before closing. Closing from the title bar skips
            // this, leaving Result at None and the icon unchanged.
            Common.TasktrayIcon.ConnectIcon(false);
            this.Result = MessageBoxResult.OK;
            this.Close();
        }

        /// <summary>
        /// キャンセルボタンクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Common.TasktrayIcon.ConnectIcon(false);
            this.Result = MessageBoxResult.Cancel;
            this.Close();
        }
    }
}
