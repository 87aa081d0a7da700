using System.Windows.Controls;
using System.Windows;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// AddEyeSpecialWizard の 1 ページ目
    /// </summary>
    public partial class Start : Page
    {
        /// <summary>
        /// AddEyeSpecialWizard の 1 ページ目
        /// </summary>
        public Start()
        {
            InitializeComponent();
            // The mode choice is shown only when advanced mode may be displayed; otherwise it is
            // collapsed and takes no space.
            ModePanel.Visibility = (WLSDManagerLib.WLSDCard.StartupOptionState.DispAdvancedMode()) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
