/*
 * Sets up the wizard's MAC address page. When the wizard allows an automatic MAC address, the
 * checkbox for it is shown; otherwise the text box is enabled for manual entry and the checkbox is
 * cleared and hidden. The page binds to the shared card spec.
 */
namespace WLSDMonitor.Forms.View.AddCardWizard
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// MacAddress.xaml の相互作用ロジック
    /// </summary>
    public partial class MacAddress : Page
    {
        /// <summary>
        /// センサー登録ウィザード、MAC-Addressページのコンストラクタ
        /// </summary>
        public MacAddress()
        {
            this.InitializeComponent();

            if (AddCardMain.AutoMacAddress)
            {
                this.autoMacAddressCheckBox.Visibility = Visibility.Visible;
            }
            else
            {
                this.macAddressTextBox.IsEnabled = true;
                this.autoMacAddressCheckBox.IsChecked = false;
                this.autoMacAddressCheckBox.Visibility = Visibility.Hidden;
            }

            this.DataContext = AddCardMain.CardSpec;
        }
    }
}
