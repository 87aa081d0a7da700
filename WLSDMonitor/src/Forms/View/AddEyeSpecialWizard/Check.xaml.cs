using WLSDManagerLib.WLSDCard;

using System.Windows;
using System.Windows.Controls;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// Check.xaml の相互作用ロジック
    /// </summary>
    public partial class Check : Page
    {
        public bool ConnectedToNetwork { get; set; } = false;
        public bool WirelessAccessPoint { get; set; } = false;
        public bool SSIDNetworkKey { get; set; } = false;
        public Check()
        {
            InitializeComponent();
            // The page is its own DataContext; the check boxes write to their properties when
            // Next updates the bindings.
            this.DataContext = this;
        }
    }
}
