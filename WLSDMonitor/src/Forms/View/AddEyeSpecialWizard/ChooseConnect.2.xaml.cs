/*
 * Code-behind for a WPF wizard page; its constructor only loads the page content defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// ChooseConnect.xaml の相互作用ロジック
    /// </summary>
    public partial class ChooseConnect : Page
    {
        public ChooseConnect()
        {
            InitializeComponent();
        }
    }
}
