/*
 * Sets up the machine description wizard page bound to the shared CardSpec. The bottom text is
 * hidden in connect mode. The department field is shown only when the card settings divide by
 * department. Department code input is limited to digits, and on leaving that box its description
 * is looked up from the code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// MachineDescription.xaml の相互作用ロジック
    /// </summary>
    public partial class MachineDescription : Page
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MachineDescription()
        {
            InitializeComponent();

            this.DataContext = AddEyeSpecialMain.CardSpec;

            // The bottom text is visible only when ConnectMode is false.
            if (AddEyeSpecialMain.ConnectMode)
            {
                bottomText.Visibility = Visibility.Hidden;
            }
            else
            {
                bottomText.Visibility = Visibility.Visible;
            }
        }
        
        #region イベント

        /// <summary>
        /// ページ読み込みイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Department_OnLoad(object sender, RoutedEventArgs e)
        {
            // 部門コードの表示
            if (AddEyeSpecialMain.CardSettings.IsDevideByDepartment)
                Department.Visibility = Visibility.Visible;
            else
                Department.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// PreviewTextInputイベント
        /// POINT : 半角数字のみ入力可能とする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void departmentCodeTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text with no ASCII digit is marked handled and so never reaches the department
            // code box.
            e.Handled = !new Regex("[0-9]").IsMatch(e.Text);
        }

        /// <summary>
        /// LostFocusイベント
        /// POINT : 部門説明を部門コードから逆引きして表示させる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void departmentCodeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            int iCode;
            // Only a code that parses as an int triggers the lookup; for empty or unparsable text
            // the description box keeps its previous text. Otherwise the box shows whatever
            // ExistDepartment returns for that code.
            if(int.TryParse(((TextBox)sender).Text, out iCode))
            {
                // 部門説明を部門コードから逆引きして表示させる
                departmentDescriptionTextBox.Text = AddEyeSpecialMain.CardSettings.ExistDepartment(iCode);
            }

        }

        #endregion
    }
}
