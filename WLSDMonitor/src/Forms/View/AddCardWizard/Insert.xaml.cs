using System.Windows;
using System.Windows.Controls;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    /// <summary>
    /// Interaction logic for Insert.xaml
    /// </summary>
    public partial class Insert : Page
    {
        public Insert()
        {
            // This page sets no DataContext, unlike the other wizard pages.
            InitializeComponent();
        }
    }
}
