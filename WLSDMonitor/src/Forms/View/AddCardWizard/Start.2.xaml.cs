/*
 * Start page of the add-card wizard; after loading its markup it shows the mode panel only when
 * StartupOptionState.DispAdvancedMode() returns true, and collapses it otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using WLSDManagerLib.WLSDCard;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    /// <summary>
    /// Start.xaml の相互作用ロジック
    /// </summary>
    public partial class Start : Page
    {
        public Start()
        {
            InitializeComponent();
            this.ModePanel.Visibility = StartupOptionState.DispAdvancedMode() ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
