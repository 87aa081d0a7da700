/*
 * Lets the user edit one card's monitor settings in a dialog and write them back to that card. The
 * constructor loads the shared card settings and a SureFile checker, then `_Init` copies the
 * card's mode and destination choices into the radio buttons and binds the form to the card's
 * `WLSDMonitorSetting`. On OK, `_Update` pushes the control values into that same setting object,
 * applies rules for each mode and destination, and reports success. Only on success is the card
 * saved and registered in the shared settings. `IsEnabledConverter` combines several bound values
 * into one enabled flag.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.ServiceModel;
using WLSDManagerLib.WLSDCard;
using WLSDMonitor.Common;
using WLSDMonitor.Forms.View;
using System.Windows.Data;
using WLSDMonitor.Properties;
using Label = System.Windows.Controls.Label;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// PropertyAdvanced.xaml の相互作用ロジック
    /// </summary>
    public partial class PropertyAdvanced : Window
    {
        private WLSDCardSpec _CardSpec;
        /// <summary>
        /// Exposes the card being edited; the dialog itself works on the `_CardSpec` field
        /// directly.
        /// </summary>
        public WLSDCardSpec CardSpec
        {
            get { return _CardSpec; }
            set { _CardSpec = value; }
        }
        /// <summary>
        /// Shared card settings loaded in the constructor; used for department lookup, the
        /// department visibility flag and registering the card after saving.
        /// </summary>
        private WLSDCardSettings _CardSettings;
        /// <summary>
        /// SureFile checker queried each time its install state or import folder is needed; results
        /// are not cached.
        /// </summary>
        private SureFileCheck _SureFile;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PropertyAdvanced(WLSDCardSpec selectedCard)
        {
            // Controls must exist before the checkbox visibility is set and before `_Init` reads
            // and fills them.
            InitializeComponent();
            _CardSpec = selectedCard;
            _CardSettings = WLSDCardSettings.Load();
            _SureFile = new SureFileCheck();
            // The encrypted communication checkbox shows only for equipment type "1" when the
            // startup option also allows it; otherwise it is collapsed.
            if (selectedCard.WLSDMonitorSetting.Equipment_Type == "1" 
                && StartupOptionState.DispIsEncryptedCommunication())
            {
                IsEncryptedCommunicationCheckBox.Visibility = Visibility.Visible;
            }
            else
            {
                IsEncryptedCommunicationCheckBox.Visibility = Visibility.Collapsed;
            }
            _Init();
        }

        /// <summary>
        /// OKボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // A false result keeps the dialog open so the user can correct the input; nothing is
            // saved or registered.
            if (_Update())
            {
                // 設定ファイルに保存する。
                // Save encrypts the network key in this object, which the card view keeps and may
                // save again: the plain key is put back, as the writers do.
                var key = _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
                _CardSpec.Save();
                _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = key;

                // メモリ上に登録する。
                _CardSettings.AddCard(_CardSpec);

                // ウィンドウを閉じる。
                Close();
            }
            // Runs whether or not the update succeeded, so the card's status is refreshed even
            // when the dialog stays open.
            _CardSpec.PropertyStatus();
        }

        /// <summary>
        /// キャンセルボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// コードの入力でキー入力チェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void departmentCodeTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input is rejected when the typed text contains no digit, so "a" is blocked and "5"
            // is accepted.
            e.Handled = !new Regex("[0-9]").IsMatch(e.Text);
        }
       
        /// <summary>
        /// コードテキストボックスからフォーカスが外れた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void departmentCodeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Text that does not parse as an integer, such as an empty box, leaves the description
            // and its enabled state unchanged.
            if (Int32.TryParse(((TextBox)sender).Text,out int code))
            {
                departmentDescriptionTextBox.Text = _CardSettings.ExistDepartment(code); 

                // Code 0 means no department, so the description box is disabled; `_Update` also
                // clears the description for code 0.
                departmentDescriptionTextBox.IsEnabled = !(code == 0);
            }
            else
            {
                return;
            }
            
        }

        private void CheckRegistryButton_Click(object sender, RoutedEventArgs e)
        {
            string title = string.Empty;
            string content = string.Empty;
            int msgKind = ComDefines.MsgKindNone;
            // Maps the checker's result to a message title, text and kind; any result other than
            // the three known ones falls to the generic failure message.
            switch (_SureFile.checkSureFireInstalled())
            { 
                case ComDefines.SureFileCheckOK:
                    title = string.Format(Properties.Resources.InfoMsgTitleContent, CurrentAssembly.Title);
                    content = Properties.Resources.LinkSureFileSuccessMessageContent;
                    msgKind = ComDefines.MsgKindNone;
                    break;
                case ComDefines.SureFileCheckNotIns:
                    title = string.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title);
                    content = Properties.Resources.LinkSureFileNotInstalledMessageContent;
                    msgKind = ComDefines.MsgKindErr;
                    break;
                case ComDefines.SureFileCheckNotVer:
                    title = string.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title);
                    content = Properties.Resources.LinkSureFileOldMessageContent;
                    msgKind = ComDefines.MsgKindErr;
                    break;
                default:
                    title = string.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title);
                    content = Properties.Resources.LinkSureFileFailedMessageContent;
                    msgKind = ComDefines.MsgKindErr;
                    break;
            }


            MessageBox msgbox = new MessageBox(title, content, false, msgKind);
            msgbox.Owner = Window.GetWindow(this);
            msgbox.ShowDialog();
            
            // The install state is checked a second time after the dialog closes; the import
            // folder is created only when that check passes, and otherwise the destination falls
            // back to the specified folder.
            if (_SureFile.checkSureFireInstalled() == ComDefines.SureFileCheckOK)
            {
                if (!Directory.Exists(_SureFile.ImportFolderPath))
                {
                    Directory.CreateDirectory(_SureFile.ImportFolderPath);
                }
            }
            else
            {
                transferToSureFileRadioButton.IsChecked = false;
                saveToSpecifiedFolderRadioButton.IsChecked = true;
            }
        }

        private void SaveFolder_Click(object sender, RoutedEventArgs e)
        {
            //フォルダ選択ダイヤログ表示
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.Description = Properties.Resources.SelectFolderContent;
            // Cancelling the folder dialog leaves the current destination path as it was.
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                destinationFolderPathTextBox.Text = folderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void _Init()
        {
            // The description can be edited only when a nonzero department code is already stored.
            departmentDescriptionTextBox.IsEnabled = _CardSpec.WLSDMonitorSetting.DepartmentCode != 0 ?
                true : false;

            if (_CardSpec.WLSDMonitorSetting.ActionMode == "DigitalCamera")
            {
                digitalCameraRadioButton.IsChecked = true;
                otherRadioButton.IsChecked = false;
                // This clears the stored folder path in the setting object itself before
                // `DataContext` is set, so bound controls show it empty in camera mode.
                _CardSpec.WLSDMonitorSetting.MonitoringFolderPath = string.Empty;

            }
            else
            {
                digitalCameraRadioButton.IsChecked = false;
                otherRadioButton.IsChecked = true;
            }

            if (_CardSpec.WLSDMonitorSetting.IsTransferToSureFile)
            {
                transferToSureFileRadioButton.IsChecked = true;
                saveToSpecifiedFolderRadioButton.IsChecked = false;
            }
            else
            {
                transferToSureFileRadioButton.IsChecked = false;
                saveToSpecifiedFolderRadioButton.IsChecked = true;
            }

            // Bindings resolve against the card's setting object, which is the object `_Update`
            // writes to and `OKButton_Click` saves.
            DataContext = this._CardSpec.WLSDMonitorSetting;

            //自局消費のみがOFFの場合、所属を表示させる。
            Department.Visibility = _CardSettings.IsDevideByDepartment ? Visibility.Visible: Visibility.Collapsed;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <returns></returns>
        private bool _Update()
        {
            // レイアウトに入力されている値を取得してCardSpecに設定する。
            #region Name Tab

            // テキストボックスから値を取り出す
            BindingExpression exp = null;

            // Each `UpdateSource` copies the control's current value into the bound property of
            // `WLSDMonitorSetting`; these values stay on the object even if a later check returns
            // false.
            exp = cardDescriptionTextBox.GetBindingExpression(TextBox.TextProperty);
            exp.UpdateSource();

            exp = departmentCodeTextBox.GetBindingExpression(TextBox.TextProperty);
            exp.UpdateSource();

            exp = departmentDescriptionTextBox.GetBindingExpression(TextBox.TextProperty);
            exp.UpdateSource();

            exp = isWarnMemoryShortageCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty);
            exp.UpdateSource();

            exp = warningThresholdRatioComboBox.GetBindingExpression(ComboBox.SelectedValueProperty);
            exp.UpdateSource();

            exp = IsEncryptedCommunicationCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty);
            exp.UpdateSource();

            exp = waitTimeUntilDisconnectComboBox.GetBindingExpression(ComboBox.SelectedValueProperty);
            exp.UpdateSource();

            exp = pollingIntervalComboBox.GetBindingExpression(ComboBox.SelectedValueProperty);
            exp.UpdateSource();

            // エラーがないかどうか確認する（テキストボックスのみチェックしたかった・・・）
            if (Validation.GetHasError(cardDescriptionTextBox)
                || Validation.GetHasError(departmentCodeTextBox))
            {
                return false;
            }
            #endregion Name Tab

            if (_CardSpec.WLSDMonitorSetting.DepartmentCode == 0)
            {
                _CardSpec.WLSDMonitorSetting.DepartmentDescription = string.Empty;
            }

            // Camera mode ignores the folder and extension controls and stores fixed values: the
            // "DCIM" folder, subfolders included, no extension filter.
            if (digitalCameraRadioButton.IsChecked.Value)
            {
                _CardSpec.WLSDMonitorSetting.ActionMode = "DigitalCamera";
                _CardSpec.WLSDMonitorSetting.MonitoringFolderPath = "DCIM";
                _CardSpec.WLSDMonitorSetting.IsIncludeSubFolder = true;
                _CardSpec.WLSDMonitorSetting.IsOnlySpecifiedExtensions = false;
                _CardSpec.WLSDMonitorSetting.SpecifiedExtensions = new string[] { string.Empty };
            }
            else
            {
                _CardSpec.WLSDMonitorSetting.ActionMode = "Others";

                // These checkbox values are pushed only in the other mode, because the folder and
                // extension choices are used only there.
                exp = isOnlySpecifiedFolderCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty);
                exp.UpdateSource();

                exp = isIncludeSubFolderCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty);
                exp.UpdateSource();

                exp = isOnlySpecifiedExtensionsCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty);
                exp.UpdateSource();

                // The typed folder path is kept only when the specified folder option is on;
                // otherwise it is stored as empty.
                _CardSpec.WLSDMonitorSetting.MonitoringFolderPath = _CardSpec.WLSDMonitorSetting.IsOnlySpecifiedFolder
                                                                   ? monitoringFolderPathTextBox.Text
                                                                   : string.Empty;
                // Extensions are split on commas with no trimming, so "jpg,png" gives two entries
                // while "jpg, png" keeps a leading space on the second. A disabled filter stores
                // one empty string.
                _CardSpec.WLSDMonitorSetting.SpecifiedExtensions = _CardSpec.WLSDMonitorSetting.IsOnlySpecifiedExtensions
                                                                   ? specifiedExtensionsStrTextBox.Text.Split(',')
                                                                   : new string[] { string.Empty };
            }
            
            if (transferToSureFileRadioButton.IsChecked.Value)
            {
                // Choosing SureFile transfer fails the update whenever the check is not OK. If the
                // user confirms the message, the radio buttons also switch to the specified
                // folder, but false is returned either way.
                if (_SureFile.checkSureFireInstalled() != ComDefines.SureFileCheckOK)
                {
                    MessageBox msgbox = new MessageBox(string.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.SureFileCheckFalseContent, false, ComDefines.MsgKindErr);
                    msgbox.Owner = Window.GetWindow(this);
                    msgbox.ShowDialog();

                    if (msgbox.Result == MessageBoxResult.OK)
                    {
                        transferToSureFileRadioButton.IsChecked = false;
                        saveToSpecifiedFolderRadioButton.IsChecked = true;
                    }
                    return false;
                }
                _CardSpec.WLSDMonitorSetting.IsTransferToSureFile = true;
                // The SureFile import folder becomes the destination, and subfolder structure is
                // never kept for this destination.
                _CardSpec.WLSDMonitorSetting.DestinationFolderPath = _SureFile.ImportFolderPath;
                _CardSpec.WLSDMonitorSetting.IsKeepSubFolderConstruction = false;
            }
            else
            {
                _CardSpec.WLSDMonitorSetting.IsTransferToSureFile = false;
                _CardSpec.WLSDMonitorSetting.DestinationFolderPath = destinationFolderPathTextBox.Text;
                // Subfolder structure can be kept only when subfolders are included; otherwise it
                // is forced to false whatever the checkbox shows.
                _CardSpec.WLSDMonitorSetting.IsKeepSubFolderConstruction = _CardSpec.WLSDMonitorSetting.IsIncludeSubFolder
                                                                           ? isKeepSubFolderConstructionCheckBox.IsChecked.Value
                                                                           : false;
            }
            return true;
        }
    }

    /// <summary>
    /// Combines bound values into a single enabled flag for a multi-binding.
    /// </summary>
    public class IsEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type tergetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns false as soon as any value is a boolean false. Values that are not booleans
            // are skipped, so an empty array or one with no false gives true.
            foreach (var v in values)
            {
                if (v is bool && false == (bool)v) return false;
            }
            return true;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns no values, so bindings that use this converter do not write back to their
            // sources.
            return null;
        }
    }
}
