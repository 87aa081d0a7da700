/*
 * Edits the monitor settings of one card in a dialog bound to the card's monitor settings, and on
 * OK writes them to the card file and to the shared card settings. The constructor loads the
 * shared settings and calls _Init, which binds the form and shows the department section only when
 * the shared settings divide cards by department. OK runs _Update, which pushes the bound controls
 * into the settings and stops on validation errors. Only when it passes is the card saved, added
 * to the shared settings and the dialog closed.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WLSDMonitor.Common;
using WLSDMonitor.Forms.ViewModel;
using WLSDMonitor.Properties;
using WLSDManagerLib.WLSDCard;
using WLSDManagerLib.WLSDCard.Common;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// Property.xaml の相互作用ロジック
    /// </summary>
    public partial class Property : Window
    {
        // CardSpec
        private WLSDCardSpec _CardSpec = null;
        public WLSDCardSpec CardSpec
        {
            get =>
                _CardSpec;
            set =>
                _CardSpec = value;
        }

        // CardSettings
        private WLSDCardSettings _CardSettings = null;

        // SureFile
        private SureFileCheck _SureFile=null;

        public Property(WLSDCardSpec selectedCard)
        {
            this.InitializeComponent();
            this._CardSpec = selectedCard;
            this._CardSettings = WLSDCardSettings.Load();
            this._SureFile = new SureFileCheck();
            this._Init();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (_Update())
            {
                // The card file is written before the card is added to the shared settings; a
                // failed validation above saves neither. Save encrypts the network key in this
                // object, which the card view keeps and may save again: the plain key is put back.
                var key = this._CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
                this._CardSpec.Save();
                this._CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = key;

                // CardSettings
                this._CardSettings.AddCard(this._CardSpec);

                this.Close();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void departmentCodeTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks typed text that contains no digit, so only digit input reaches the department
            // code box.
            e.Handled = !new Regex("[0-9]").IsMatch(e.Text);
        }

        private void departmentCodeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Text that does not parse as an Int32 (empty, or too large) leaves the description
            // and its enabled state as they are; a code of 0 still gets whatever ExistDepartment
            // returns, but its description box is disabled.
            if (Int32.TryParse(((TextBox)sender).Text, out Int32 departmentCode))
            {
                this.departmentDescriptionTextBox.Text = this._CardSettings.ExistDepartment(departmentCode);
                this.departmentDescriptionTextBox.IsEnabled = (departmentCode != 0);
            }
        }

        private void _Init()
        {
            // The description is editable only when a non-zero department code is stored, the same
            // rule the lost-focus handler applies after an edit.
            this.departmentDescriptionTextBox.IsEnabled = (this._CardSpec.WLSDMonitorSetting.DepartmentCode != 0);

            // CardSpec
            this.DataContext = this._CardSpec.WLSDMonitorSetting;

            // Department
            this.Department.Visibility = (this._CardSettings.IsDevideByDepartment ? Visibility.Visible : Visibility.Collapsed);
        }

        private bool _Update()
        {
            // Each binding is pushed to the settings object here so that the validation state read
            // just below is current; only errors on the description and department code boxes stop
            // the save.
            this.cardDescriptionTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.departmentCodeTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.departmentDescriptionTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.isWarnMemoryShortageCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            this.warningThresholdRatioComboBox.GetBindingExpression(ComboBox.SelectedValueProperty).UpdateSource();
            this.waitTimeUntilDisconnectComboBox.GetBindingExpression(ComboBox.SelectedValueProperty).UpdateSource();

            if (Validation.GetHasError(this.cardDescriptionTextBox) ||
                Validation.GetHasError(this.departmentCodeTextBox))
                return false;

            // Department code 0 means no department, so any description left from an earlier code
            // is cleared before the card is saved.
            if (this._CardSpec.WLSDMonitorSetting.DepartmentCode == 0)
                this._CardSpec.WLSDMonitorSetting.DepartmentDescription = String.Empty;

            return true;
        }
    }
}
