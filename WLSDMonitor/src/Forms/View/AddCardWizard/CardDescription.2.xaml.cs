/*
 * Backs a wizard page whose bindings resolve against AddCardMain.CardSpec. When the Department
 * area loads, it is shown or hidden from AddCardMain.CardSettings.IsDevideByDepartment. Keystrokes
 * in the department code box are filtered, and when that box loses focus the description box is
 * filled from CardSettings.ExistDepartment.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;


namespace WLSDMonitor.Forms.View.AddCardWizard
{
    /// <summary>
    /// CardDescription.xaml の相互作用ロジック
    /// </summary>
    public partial class CardDescription : Page
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public CardDescription()
        {
            InitializeComponent();
            this.DataContext = AddCardMain.CardSpec;
        }
        #endregion


        #region Control Events
        private void Department_OnLoad(object sender, RoutedEventArgs e)
        {
            if (AddCardMain.CardSettings.IsDevideByDepartment)
                Department.Visibility = Visibility.Visible;
            else
                Department.Visibility = Visibility.Hidden;
        }

        private void departmentCodeTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // 半角数値以外は入力禁止
            e.Handled = !(new Regex("[0-9]").IsMatch(e.Text));
        }

        private void departmentCodeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            int intDepCode;
            // Empty, non-numeric or too-large text makes TryParse fail, so no lookup is done and
            // the description keeps its previous text.
            if (int.TryParse(((TextBox)sender).Text, out intDepCode))
            {
                departmentDescriptionTextBox.Text = AddCardMain.CardSettings.ExistDepartment(intDepCode);
            }
        }
        #endregion
    }
}
