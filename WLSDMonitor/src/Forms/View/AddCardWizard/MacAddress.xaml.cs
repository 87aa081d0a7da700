/*
 * Sets up the MAC address wizard page. When AddCardMain.AutoMacAddress is set, the
 * automatic-address check box is shown; otherwise that check box is unchecked and hidden and the
 * address text box is enabled for manual entry. The page binds to the shared CardSpec.
 */
using System.Windows;
using System.Windows.Controls;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    public partial class MacAddress
    {
        public MacAddress()
        {
            InitializeComponent();

            if (AddCardMain.AutoMacAddress)
            {
                autoMacAddressCheckBox.Visibility = Visibility.Visible;
            }
            else
            {
                macAddressTextBox.IsEnabled = true;
                autoMacAddressCheckBox.IsChecked = false;
                autoMacAddressCheckBox.Visibility = Visibility.Hidden;
            }
            this.DataContext = AddCardMain.CardSpec;
        }
    }
}
