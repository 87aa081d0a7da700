using System.Windows.Controls;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// AddEyeSpecialWizard の 3 ページ目
    /// </summary>
    public partial class Check : Page
    {
        /// <summary>
        /// ネットワーク接続状態
        /// </summary>
        public bool ConnectedToNetwork { get; set; }
        /// <summary>
        /// ワイヤレスアクセスポイント
        /// </summary>
        public bool WirelessAccessPoint { get; set; }
        /// <summary>
        /// sSIDネットワークキー
        /// </summary>
        public bool SSIDNetworkKey { get; set; }

        /// <summary>
        /// AddEyeSpecialWizard の 3 ページ目
        /// </summary>
        public Check()
        {
            InitializeComponent();
            // The page binds to itself so that each checklist check box reads and writes these
            // properties.
            DataContext = this;
        }
    }
}
