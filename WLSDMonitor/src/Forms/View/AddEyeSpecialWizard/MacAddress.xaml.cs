/*
 * Shows the wizard's MAC address page, bound to the shared card spec. The text box is enabled for
 * typing only when AddEyeSpecialMain.AutoMacAddress is false; otherwise it keeps the state
 * declared in markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Page = System.Windows.Controls.Page;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// MacAddress.xaml の相互作用ロジック
    /// </summary>
    public partial class MacAddress : Page
    {
        public MacAddress()
        {
            InitializeComponent();
            if (!AddEyeSpecialMain.AutoMacAddress)
            {
                macAddressTextBox.IsEnabled = true;
            }
            this.DataContext = AddEyeSpecialMain.CardSpec;
        }
    }
}
