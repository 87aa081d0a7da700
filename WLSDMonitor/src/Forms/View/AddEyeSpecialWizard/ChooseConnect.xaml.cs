/*
 * Code-behind for the ChooseConnect wizard page; the constructor only loads the page's
 * XAML-defined layout.
 */
namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    using System.Windows.Controls;

    /// <summary>
    /// ChooseConnect.xaml
    /// </summary>
    public partial class ChooseConnect : Page
    {
        #region Ctor

        public ChooseConnect()
        {
            InitializeComponent();
        }

        #endregion // Ctor
    }
}
