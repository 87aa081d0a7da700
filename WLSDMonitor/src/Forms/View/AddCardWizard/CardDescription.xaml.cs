/*
 * Backs a wizard page bound to the shared AddCardMain.CardSpec. The department section is shown
 * only when AddCardMain.CardSettings.IsDevideByDepartment is true. Leaving the code box puts the
 * string ExistDepartment returns for the parsed code into the description box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    /// <summary>
    /// Interaction logic for CardDescription.xaml
    /// </summary>
    public partial class CardDescription : Page
    {
        public CardDescription()
        {
            InitializeComponent();
            this.DataContext = AddCardMain.CardSpec;
        }
        private void Department_OnLoad(object sender, RoutedEventArgs e)
        {
            if (AddCardMain.CardSettings.IsDevideByDepartment)
                Department.Visibility = Visibility.Visible;
            else
                Department.Visibility = Visibility.Collapsed;

        }

        private void departmentCodeTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[0-9]");
            // Setting Handled to true cancels the typed text, so text with no digit anywhere in it
            // is blocked.
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void departmentCodeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            int intCode;
            if (int.TryParse(((TextBox)sender).Text, out intCode))
            {
                // A non-numeric or empty code skips this lookup and leaves the description
                // unchanged.
                departmentDescriptionTextBox.Text = AddCardMain.CardSettings.ExistDepartment(intCode);
            }
        }

    }
}
