/*
 * Start page of the card wizard; its constructor builds the XAML and shows ModePanel only when
 * StartupOptionState.DispAdvancedMode() returns true, otherwise collapsing it.
 */
using System.Windows;
using System.Windows.Controls;
using WLSDManagerLib.WLSDCard;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    /// <summary>
    /// Start.xaml „ÅÆÁõ∏‰∫í‰ΩúÁî®„É≠„Ç∏„ÉÉ„ÇØ
    /// </summary>
    public partial class Start : Page
    {
        public Start()
        {
            InitializeComponent();
            ModePanel.Visibility = StartupOptionState.DispAdvancedMode() ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
