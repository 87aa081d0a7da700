/*
 * Code-behind for a card tile bound to a ViewModel.CardInfo. The constructor shows or hides the
 * department description from an application setting. A click on the settings image opens a modal
 * settings dialog and writes the dialog's card spec back into the view model. A click on the
 * thumbnail opens the card's image folder.
 */
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WLSDManagerLib.WLSDCard;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// CardInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class CardInfo : UserControl
    {
        public CardInfo()
        {
            InitializeComponent();

            //担当者表示
            if (Properties.Settings.Default.IsDevideByDepartment == true)
            {
                this.departmentDescliptionTextBlock.Visibility = Visibility.Visible;
            }
            else
            {
                this.departmentDescliptionTextBlock.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 設定ボタンクリック時のイベント
        /// 設定画面のモーダル表示を行う
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void propertyImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Both handlers cast DataContext directly, so the tile must be bound to a
            // ViewModel.CardInfo before it is clicked.
            var cardInfoVM = (ViewModel.CardInfo)this.DataContext;
            var cardSpec = cardInfoVM.CardSpec;

            //再起動処理で再接続待機処理の場合は無効にする。
            if (!cardInfoVM.IsPropertyEnabled)
            {
                // The error box is modal and owned by this tile's window, and MSG_KIND_ERROR also
                // switches the tray icon to its error state. The handler then returns without
                // opening any settings dialog.
                var errMessageBox = new MessageBox(string.Format(Properties.Resources.ErrMsgTitleContent, Common.CurrentAssembly.Title)
                    , Properties.Resources.ChangeReceptionErrContent
                    , false, (int)Common.MSG_KIND.MSG_KIND_ERROR)
                { Owner = Window.GetWindow(this) };
                errMessageBox.ShowDialog();
                return;
            }

            // DispDetail chooses the extended or the standard dialog. In both branches ShowDialog
            // blocks until the dialog closes. UpdateCardSpec then runs with the dialog's CardSpec,
            // without checking the dialog result.
            if (WLSDManagerLib.WLSDCard.StartupOptionState.DispDetail() == true)
            {
                //拡張設定画面を起動
                PropertyAdvanced propertyWindow = new PropertyAdvanced(cardSpec);
                propertyWindow.Owner = Window.GetWindow(this);
                propertyWindow.ShowDialog();

                cardInfoVM.UpdateCardSpec(propertyWindow.CardSpec);
            }
            else
            {
                //設定画面を起動
                Property propertyWindow = new Property(cardSpec);
                propertyWindow.Owner = Window.GetWindow(this);
                propertyWindow.ShowDialog();

                cardInfoVM.UpdateCardSpec(propertyWindow.CardSpec);
            }
        }

        /// <summary>
        /// 画像サムネイルエリアクリック時アクション
        /// ファイルの保存先を開く
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void thumbnailArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var cardInfo = (ViewModel.CardInfo)this.DataContext;
            var spec = cardInfo.CardSpec;

            // The folder is the destination path joined with the MAC address, e.g. D:\Images with
            // MAC AABBCC gives D:\Images\AABBCC. It is created on the first click if missing.
            // Process.Start runs only when the folder exists afterwards.
            if (spec != null && !string.IsNullOrEmpty(spec.WLSDMonitorSetting.DestinationFolderPath))
            {
                string dir = Path.Combine(spec.WLSDMonitorSetting.DestinationFolderPath, spec.WLSDMonitorSetting.MacAddress);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                if (Directory.Exists(dir))
                {
                    Process.Start(dir);
                }
            }
        }
    }
}
