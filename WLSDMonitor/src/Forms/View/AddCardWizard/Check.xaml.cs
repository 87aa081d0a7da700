/*
 * Code-behind for a wizard page that exposes three boolean flags and binds the page to itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    /// <summary>
    /// Check.xaml の相互作用ロジック
    /// </summary>
    public partial class Check : Page
    {
        /// <summary>ネットワーク接続可否フラグ</summary>
        public bool ConnectedToNetwork
        {
            get;
            set;
        }

        public bool WirelessAccessPoint
        {
            get;
            set;
        }

        public bool SSIDNetworkKey
        {
            get;
            set;
        }

        public Check()
        {
            InitializeComponent();
            // Setting the page as its own DataContext lets the XAML bind directly to
            // ConnectedToNetwork, WirelessAccessPoint and SSIDNetworkKey.
            this.DataContext = this;
        }
    }
}
