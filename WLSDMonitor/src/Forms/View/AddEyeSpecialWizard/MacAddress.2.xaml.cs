/*
 * Sets up the MAC address wizard page bound to the shared CardSpec, with the address box enabled
 * only when AutoMacAddress is false.
 */
using System.Windows;
using System.Windows.Controls;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// MacAddress.xaml の相互作用ロジック
    /// </summary>
    public partial class MacAddress : Page
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MacAddress()
        {
            InitializeComponent();

            // When AutoMacAddress is true the empty statement leaves the box's enabled state as
            // the page markup sets it.
            if (AddEyeSpecialMain.AutoMacAddress)
                ;
            else
                macAddressTextBox.IsEnabled = true;

            this.DataContext = AddEyeSpecialMain.CardSpec;
        }
    }
}
