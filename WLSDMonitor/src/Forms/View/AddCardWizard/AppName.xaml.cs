/*
 * Page for the card's app name, bound to the shared spec in AddCardMain; when auto naming is on it
 * fills the name from the MAC address and remembers the choice in the card settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WLSDManagerLib.WLSDCard;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    /// <summary>
    /// AppName.xaml の相互作用ロジック
    /// </summary>
    public partial class AppName : Page
    {
        private WLSDCardSettings _CardSettings;

        public AppName()
        {
            InitializeComponent();

            // Settings are loaded separately here; only IsInitAutoName is read and saved through
            // this copy.
            this._CardSettings = WLSDCardSettings.Load();
            if (this._CardSettings.IsInitAutoName)
            {
                AddCardMain.CardSpec.WLSDMonitorSetting.IsAutoName = true;
            }
            else
            {
                AddCardMain.CardSpec.WLSDMonitorSetting.IsAutoName = false;
            }

            this.DataContext = AddCardMain.CardSpec;
        }

        private void isAutoNameCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            this.setAppName(sender);
        }

        private void isAutoNameCheckBox_Click(object sender, RoutedEventArgs e)
        {
            this.setAppName(sender);

            this._CardSettings.IsInitAutoName = ((CheckBox)sender).IsChecked.Value ? true : false;
            // Saved at once, so the next wizard starts with this choice.
            this._CardSettings.Save();
        }

        private void setAppName(object sender)
        {
            if (((CheckBox)sender).IsChecked.Value)
            {
                AddCardMain.CardSpec.WLSDMonitorSetting.IsAutoName = true;
                // Example: MAC "A1B2C3D4E5F6" gives "wla1b2c3d4e5f6".
                this.APPNAMETextBox.Text = $"wl{AddCardMain.CardSpec.WLSDMonitorSetting.MacAddress.ToLower()}";
            }
            else
            {
                AddCardMain.CardSpec.WLSDMonitorSetting.IsAutoName = false;
                this.APPNAMETextBox.Text = String.Empty;
            }
        }
    }
}
