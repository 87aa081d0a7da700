/*
 * Code-behind for one device's panel in the list. The constructor shows or collapses the
 * department description from an application setting. Clicking the property image shows an error
 * message, a detailed property dialog or a simple property dialog, chosen from the view model and
 * the startup option. After either dialog closes, its edited spec is written back into the view
 * model. Clicking the thumbnail opens the device's own folder under the destination root, creating
 * the folder first if needed. Both handlers cast DataContext to the CardInfo view model, so the
 * panel must be bound to one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

using WLSDManagerLib.Equipment;
using WLSDManagerLib.Equipment.Managed;
using WLSDManagerLib.WLSDCard;

using WLSDMonitor.Properties;

using System.IO;


namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// 機器情報画面クラス
    /// </summary>
    public partial class CardInfo : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CardInfo()
        {
            // 初期化（画面描画）
            this.InitializeComponent();

            // 部門区分の表示・非表示制御
            if (WLSDMonitor.Properties.Settings.Default.IsDevideByDepartment)
            {
                // Visible shows the department description when the setting asks to divide devices
                // by department.
                this.departmentDescliptionTextBlock.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Collapsed, unlike Hidden, takes no layout space, so the rest of the panel closes
                // up.
                this.departmentDescliptionTextBlock.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// プロパティ画面表示処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void propertyImage_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var viewModel = (WLSDMonitor.Forms.ViewModel.CardInfo)this.DataContext;
            var cardSpec = viewModel.CardSpec;

            // When properties are disabled, no dialog opens; false hides the message's cancel
            // button, and kind 2 also switches the tray icon to its error state.
            if (!viewModel.IsPropertyEnabled)
            {
                MessageBox box = new MessageBox(string.Format(Properties.Resources.ErrMsgTitleContent, Common.CurrentAssembly.Title), Properties.Resources.ChangeReceptionErrContent, false, 2);
                box.Owner = System.Windows.Window.GetWindow(this);
                box.ShowDialog();
            }
            else if (StartupOptionState.DispDetail())
            {
                // The detailed dialog is used only when the startup option asks for detail
                // display.
                PropertyAdvanced property = new PropertyAdvanced(cardSpec);
                property.Owner = System.Windows.Window.GetWindow(this);
                property.ShowDialog();
                // ShowDialog blocks until the dialog closes, so the spec read here is whatever the
                // dialog holds afterwards, however it was closed.
                viewModel.UpdateCardSpec(property.CardSpec);
            }
            else
            {
                Property property = new Property(cardSpec);
                property.Owner = System.Windows.Window.GetWindow(this);
                property.ShowDialog();
                viewModel.UpdateCardSpec(property.CardSpec);
            }
        }

        /// <summary>
        /// 保存先のフォルダを開く
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void thumbnailArea_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var viewModel = (WLSDMonitor.Forms.ViewModel.CardInfo)this.DataContext;
            var cardSpec = viewModel.CardSpec;

            if (cardSpec != null && !string.IsNullOrEmpty(cardSpec.WLSDMonitorSetting.DestinationFolderPath))
            {
                // The device folder is the destination root combined with the MAC address, one
                // subfolder per device.
                string destDirPath = System.IO.Path.Combine(cardSpec.WLSDMonitorSetting.DestinationFolderPath, cardSpec.WLSDMonitorSetting.MacAddress);
                if (!Directory.Exists(destDirPath))
                {
                    Directory.CreateDirectory(destDirPath);
                }
                // Checked again after the create step, so the shell is only asked to open a folder
                // that exists.
                if (Directory.Exists(destDirPath))
                {
                    // Passing a directory path to Process.Start opens it in the shell's file
                    // browser.
                    System.Diagnostics.Process.Start(destDirPath);
                }
            }
        }
    }
}
