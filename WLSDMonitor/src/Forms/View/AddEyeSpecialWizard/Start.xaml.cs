/*
 * Wizard start page whose constructor shows ModePanel only when
 * StartupOptionState.DispAdvancedMode() returns true and otherwise collapses it so it takes no
 * space.
 */
using WLSDManagerLib.WLSDCard;

using System.Windows;
using System.Windows.Controls;

using WLSDMonitor.Forms.View;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// Start.xaml の相互作用ロジック
    /// </summary>
    public partial class Start : Page
    {
        public Start()
        {
            InitializeComponent();

            ModePanel.Visibility = StartupOptionState.DispAdvancedMode() ? Visibility.Visible : Visibility.Collapsed ;
        }

    }
}
