/*
 * Wizard page whose code-behind only builds the page's XAML-defined content through
 * InitializeComponent in its constructor, adding no logic of its own here.
 */
using WLSDManagerLib.WLSDCard;

using System.Windows;
using System.Windows.Controls;

using WLSDMonitor.Forms.View;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// EncryptedCommunicationSettings.xaml の相互作用ロジック
    /// </summary>
    public partial class EncryptedCommunicationSettings : Page
    {
        private WLSDCardSettings _CardSettings;

        public EncryptedCommunicationSettings()
        {
            InitializeComponent();
        }

    }
}
