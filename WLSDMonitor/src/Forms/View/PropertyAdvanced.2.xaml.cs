/*
 * Code-behind for a dialog that edits one card's monitor settings. The constructor loads the
 * shared card settings and binds the window to the card's WLSDMonitorSetting, and _Init sets the
 * radio buttons from it. On OK, _Update pushes the bound values into that setting, fills in the
 * mode-dependent fields and checks SureFile, and only then are the card saved and registered.
 * IsEnabledConverter reports false as soon as any bound bool is false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using System.Text.RegularExpressions;

using WLSDMonitor.Common;

using WLSDManagerLib.WLSDCard;

namespace WLSDMonitor.Forms.View {
    /// <summary>
    /// PropertyAdvanced.xaml の相互作用ロジック
    /// </summary>
    public partial class PropertyAdvanced : Window {
        /// <summary>
        /// Card being edited; its WLSDMonitorSetting becomes the DataContext and is changed in
        /// place by _Update.
        /// </summary>
        private WLSDCardSpec _CardSpec;
        /// <summary>
        /// Loaded once per dialog; used for department lookup, the department-panel switch and
        /// registering the card on OK.
        /// </summary>
        private WLSDCardSettings _CardSettings;
        /// <summary>
        /// Checked both by the registry button and again on OK, so a SureFile state that changes
        /// between the two is still caught.
        /// </summary>
        private SureFileCheck _SureFile;

        public WLSDCardSpec CardSpec {
            get { return _CardSpec; }
            set { _CardSpec = value; }
        }

        public PropertyAdvanced(WLSDCardSpec selectedCard) {
            // Must run first, because _Init touches named controls that exist only after the XAML
            // is loaded.
            InitializeComponent();

            _CardSpec = selectedCard;
            _CardSettings = WLSDCardSettings.Load();
            _SureFile = new SureFileCheck();

            _Init();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e) {
            // A false result leaves the window open so the user can correct the input.
            if (_Update()) {
                // Save encrypts the network key in this object, which the card view keeps and may
                // save again: the plain key is put back.
                var key = _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
                _CardSpec.Save();
                _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = key;
                // Registered only after Save, so the card list gets the card as saved.
                _CardSettings.AddCard(_CardSpec);
                Close();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void departmentCodeTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            Regex regex = new Regex("[0-9]");
            // Each typed chunk is rejected unless it contains a digit; a single typed "a" is
            // blocked and "7" passes.
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void departmentCodeTextBox_LostFocus(object sender, RoutedEventArgs e) {
            int code = 0;
            // Empty text, or a number too big for int such as "99999999999", fails the parse and
            // leaves the description untouched.
            if (int.TryParse(((TextBox)sender).Text, out code)) {
                departmentDescriptionTextBox.Text = _CardSettings.ExistDepartment(code);
                // Code 0 stands for no department, so the description box is disabled for it and
                // enabled for any other code.
                departmentDescriptionTextBox.IsEnabled = code != 0;
            }
        }

        private void CheckRegistryButton_Click(object sender, RoutedEventArgs e) {
            string title = string.Empty;
            string message = string.Empty;
            int image = 0;
            // Code 0 selects the success message, 1 and 2 select their own error texts, and any
            // other value selects the generic failure text.
            switch (_SureFile.checkSureFireInstalled()) {
                case 0:
                    title = string.Format(WLSDMonitor.Properties.Resources.InfoMsgTitleContent, CurrentAssembly.Title);
                    message = WLSDMonitor.Properties.Resources.LinkSureFileSuccessMessageContent;
                    image = 0;
                    break;
                case 1:
                    title = string.Format(WLSDMonitor.Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title);
                    message = WLSDMonitor.Properties.Resources.LinkSureFileNotInstalledMessageContent;
                    image = 2;
                    break;
                case 2:
                    title = string.Format(WLSDMonitor.Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title);
                    message = WLSDMonitor.Properties.Resources.LinkSureFileOldMessageContent;
                    image = 2;
                    break;
                default:
                    title = string.Format(WLSDMonitor.Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title);
                    message = WLSDMonitor.Properties.Resources.LinkSureFileFailedMessageContent;
                    image = 2;
                    break;
            }
            MessageBox mbox = new MessageBox(title, message, false, image);
            mbox.Owner = Window.GetWindow(this);
            mbox.ShowDialog();

            // Only code 0 keeps the SureFile option; it also makes sure the import folder exists
            // before files are sent there.
            if (_SureFile.checkSureFireInstalled() == 0) {
                if (!System.IO.Directory.Exists(_SureFile.ImportFolderPath)) {
                    System.IO.Directory.CreateDirectory(_SureFile.ImportFolderPath);
                }
            }
            else {
                // Any other code falls back to saving into the chosen folder.
                transferToSureFileRadioButton.IsChecked = false;
                saveToSpecifiedFolderRadioButton.IsChecked = true;
            }
        }

        private void SaveFolder_Click(object sender, RoutedEventArgs e) {
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.Description = WLSDMonitor.Properties.Resources.SelectFolderContent;
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                destinationFolderPathTextBox.Text = folderDialog.SelectedPath;
            }
        }

        private void _Init() {
            // Matches the rule in the lost-focus handler: department 0 means no description.
            departmentDescriptionTextBox.IsEnabled = _CardSpec.WLSDMonitorSetting.DepartmentCode != 0;

            if (_CardSpec.WLSDMonitorSetting.ActionMode == "DigitalCamera") {
                digitalCameraRadioButton.IsChecked = true;
                otherRadioButton.IsChecked = false;
                // Camera mode has no user folder, so the field is cleared before binding and shows
                // empty.
                _CardSpec.WLSDMonitorSetting.MonitoringFolderPath = string.Empty;
            }
            else {
                digitalCameraRadioButton.IsChecked = false;
                otherRadioButton.IsChecked = true;
            }
            if (_CardSpec.WLSDMonitorSetting.IsTransferToSureFile) {
                transferToSureFileRadioButton.IsChecked = true;
                saveToSpecifiedFolderRadioButton.IsChecked = false;
            }
            else {
                transferToSureFileRadioButton.IsChecked = false;
                saveToSpecifiedFolderRadioButton.IsChecked = true;
            }

            // Set after the adjustments above so the bindings read the adjusted values.
            DataContext = _CardSpec.WLSDMonitorSetting;
            Department.Visibility = _CardSettings.IsDevideByDepartment ? Visibility.Visible : Visibility.Collapsed;
        }

        private bool _Update() {
            // Each control's current value is pushed into its binding source here, before the
            // error check reads Validation.
            BindingExpression cardDescBind = cardDescriptionTextBox.GetBindingExpression(TextBox.TextProperty);
            cardDescBind.UpdateSource();
            BindingExpression depCodeBind = departmentCodeTextBox.GetBindingExpression(TextBox.TextProperty);
            depCodeBind.UpdateSource();
            BindingExpression depDescBind = departmentDescriptionTextBox.GetBindingExpression(TextBox.TextProperty);
            depDescBind.UpdateSource();
            BindingExpression isWarnMemoryBind = isWarnMemoryShortageCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty);
            isWarnMemoryBind.UpdateSource();
            BindingExpression warningThresholdRatioBind = warningThresholdRatioComboBox.GetBindingExpression(ComboBox.SelectedValueProperty);
            warningThresholdRatioBind.UpdateSource();
            BindingExpression waitTimeUntilDisconnectBind = waitTimeUntilDisconnectComboBox.GetBindingExpression(ComboBox.SelectedValueProperty);
            waitTimeUntilDisconnectBind.UpdateSource();
            BindingExpression pollintIntervalBind = pollingIntervalComboBox.GetBindingExpression(ComboBox.SelectedValueProperty);
            pollintIntervalBind.UpdateSource();

            // Only these two text boxes can block saving; the combo boxes and check boxes are not
            // checked for errors.
            if (Validation.GetHasError(cardDescriptionTextBox) || Validation.GetHasError(departmentCodeTextBox)) {
                return false;
            }
            else {
                // Keeps no stale description when no department is chosen.
                if (_CardSpec.WLSDMonitorSetting.DepartmentCode == 0) { _CardSpec.WLSDMonitorSetting.DepartmentDescription = string.Empty; }
                // Camera mode fixes the folder to "DCIM" with subfolders and no extension filter,
                // whatever the hidden controls hold.
                if ((bool)digitalCameraRadioButton.IsChecked) {
                    _CardSpec.WLSDMonitorSetting.ActionMode = "DigitalCamera";
                    _CardSpec.WLSDMonitorSetting.MonitoringFolderPath = "DCIM";
                    _CardSpec.WLSDMonitorSetting.IsIncludeSubFolder = true;
                    _CardSpec.WLSDMonitorSetting.IsOnlySpecifiedExtensions = false;
                    _CardSpec.WLSDMonitorSetting.SpecifiedExtensions = new string[] { string.Empty };
                }
                else {
                    _CardSpec.WLSDMonitorSetting.ActionMode = "Others";
                    // Pushed only in this branch; IsOnlySpecifiedFolder and
                    // IsOnlySpecifiedExtensions must be in the source before the next two lines
                    // read them.
                    BindingExpression isOnlySpecifiedFolderBind = isOnlySpecifiedFolderCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty);
                    isOnlySpecifiedFolderBind.UpdateSource();
                    BindingExpression isIncludeSubFolderBind = isIncludeSubFolderCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty);
                    isIncludeSubFolderBind.UpdateSource();
                    BindingExpression isOnlySpecifiedExtensionsBind = isOnlySpecifiedExtensionsCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty);
                    isOnlySpecifiedExtensionsBind.UpdateSource();

                    _CardSpec.WLSDMonitorSetting.MonitoringFolderPath = _CardSpec.WLSDMonitorSetting.IsOnlySpecifiedFolder ? monitoringFolderPathTextBox.Text : string.Empty;
                    // Split on commas only, with no trimming: "jpg, png" becomes "jpg" and " png".
                    // With the filter off, the array holds one empty string, as in camera mode.
                    _CardSpec.WLSDMonitorSetting.SpecifiedExtensions = _CardSpec.WLSDMonitorSetting.IsOnlySpecifiedExtensions ? specifiedExtensionsStrTextBox.Text.Split(',') : new string[] { string.Empty };
                }

                if ((bool)transferToSureFileRadioButton.IsChecked) {
                    // SureFile is checked again here because the user may pick it without pressing
                    // the check button.
                    if (_SureFile.checkSureFireInstalled() != 0) {
                        MessageBox mbox = new MessageBox(string.Format(WLSDMonitor.Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), WLSDMonitor.Properties.Resources.SureFileCheckFalseContent, false, 2);
                        mbox.Owner = Window.GetWindow(this);
                        mbox.ShowDialog();
                        // Whatever the answer, false is returned so the window stays open; on OK
                        // the choice is also switched to folder saving.
                        if (mbox.Result == MessageBoxResult.OK) {
                            transferToSureFileRadioButton.IsChecked = false;
                            saveToSpecifiedFolderRadioButton.IsChecked = true;
                        }
                        return false;
                    }
                    _CardSpec.WLSDMonitorSetting.IsTransferToSureFile = true;
                    // The destination is taken from SureFile rather than from the folder text box,
                    // and subfolder layout is not kept.
                    _CardSpec.WLSDMonitorSetting.DestinationFolderPath = _SureFile.ImportFolderPath;
                    _CardSpec.WLSDMonitorSetting.IsKeepSubFolderConstruction = false;
                }
                else {
                    _CardSpec.WLSDMonitorSetting.IsTransferToSureFile = false;
                    _CardSpec.WLSDMonitorSetting.DestinationFolderPath = destinationFolderPathTextBox.Text;
                    // Keeping the subfolder layout only counts when subfolders are included;
                    // otherwise it is forced off.
                    _CardSpec.WLSDMonitorSetting.IsKeepSubFolderConstruction = _CardSpec.WLSDMonitorSetting.IsIncludeSubFolder ? (bool)isKeepSubFolderConstructionCheckBox.IsChecked : false;
                }

                return true;
            }
        }
    }

    /// <summary>
    /// Combines several bound values into one enabled flag for the window's controls.
    /// </summary>
    public class IsEnabledConverter : IMultiValueConverter {
        public object Convert(object[] values, Type tergetType, object parameter, System.Globalization.CultureInfo culture) {
            foreach (var value in values) {
                // Values that are not bool are skipped; with no values, or with none false, the
                // result is true.
                if (value is bool && !(bool)value) {
                    return false;
                }
            }
            return true;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            // Nothing is sent back to the sources, so bindings using this converter are read-only
            // in effect.
            return null;
        }
    }
}
