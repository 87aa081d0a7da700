/*
 * Backs the wizard's machine description page, bound to the shared AddEyeSpecialMain.CardSpec. It
 * hides the bottom text in connect mode and shows the department area only when the card settings
 * divide by department. It also limits the department code box to digit keystrokes, and when focus
 * leaves that box it looks up the code and fills in the department description.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Page = System.Windows.Controls.Page;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// MachineDescription.xaml の相互作用ロジック
    /// </summary>
    public partial class MachineDescription : Page
    {
        public MachineDescription()
        {
            InitializeComponent();
            this.DataContext = AddEyeSpecialMain.CardSpec;

            if (AddEyeSpecialMain.ConnectMode)
            {
                bottomText.Visibility = Visibility.Hidden;
            }
            else
            {
                bottomText.Visibility = Visibility.Visible;
            }
        }

        private void Department_OnLoad(object sender, RoutedEventArgs e)
        {
            if (AddEyeSpecialMain.CardSettings.IsDevideByDepartment)
            {
                Department.Visibility = Visibility.Visible;
            }
            else
            {
                Department.Visibility = Visibility.Hidden;
            }
        }

        private void departmentCodeTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[0-9]");
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void departmentCodeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            int code;
            // Text that does not parse as an int, such as an empty box, leaves the description
            // unchanged. Otherwise the description is replaced with whatever ExistDepartment
            // returns for that code.
            if (int.TryParse(textBox.Text, out code))
            {
                departmentDescriptionTextBox.Text = AddEyeSpecialMain.CardSettings.ExistDepartment(code);
            }
        }
    }
}
