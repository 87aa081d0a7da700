/*
 * Modal message window that also drives the tray icon. Constructing it with a warning or error
 * kind switches the tray icon to that state. Either button restores the normal icon, records OK or
 * Cancel in Result and closes.
 */
using System.Windows;
using System.Windows.Controls;
using WLSDMonitor.Common;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// MessageBox.xaml の相互作用ロジック
    /// </summary>
    public partial class MessageBox : Window
    {
        public string Message { get; set; }

        public bool IsCancelVisible { get; set; }

        public MessageBoxResult Result { get; set; }

        /// <summary>
        /// msgKind is compared with MSG_KIND values; a warning returns early, and any kind other
        /// than warning or error leaves the tray icon unchanged.
        /// </summary>
        public MessageBox(string title, string message, bool isCancelVisible, int msgKind)
        {
            InitializeComponent();

            this.Title = title;
            this.messageTextBlock.Text = message;

            // Closing through the title bar sets no Result, which stays at MessageBoxResult.None,
            // the enum's default.
            this.cancelButton.Visibility = isCancelVisible ? Visibility.Visible : Visibility.Collapsed;

            if (msgKind == (int)MSG_KIND.MSG_KIND_WARM)
            {
                TasktrayIcon.ConnectIconWarning();
                return;
            }

            if(msgKind == (int)MSG_KIND.MSG_KIND_ERROR)
            { 
                TasktrayIcon.ConnectIconErr();
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            TasktrayIcon.ConnectIcon(false);
            this.Result = MessageBoxResult.OK;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            TasktrayIcon.ConnectIcon(false);
            this.Result = MessageBoxResult.Cancel;
            this.Close();
        }
    }
}
