/*
 * Exposes three bool properties, one for each check, as binding sources for the page's XAML.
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
		public bool ConnectedToNetwork { get; set; }
		public bool WirelessAccessPoint { get; set; }
		public bool SSIDNetworkKey { get; set; }
		public Check()
		{
			InitializeComponent();
			// Binding paths in the XAML resolve against the page itself.
			DataContext = this;
		}
	}
}
