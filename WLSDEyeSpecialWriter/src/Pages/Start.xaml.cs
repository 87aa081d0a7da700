/*
 * Shows the card's MAC address, read from the application-wide "MacAddress" property and prefixed
 * with "MAC:", and binds the page to itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace WLSDEyeSpecialWriter.Pages
{
	// <summary>
	// 書き込みを開始させるページです。
	// </summary>
	public partial class Start : Page
	{

		// <summary>
		// 書き込みを開始させるページのコンストラクター。
		// </summary>
		public Start()
		{
			InitializeComponent();
			MacAddress = "MAC:" + Application.Current.Properties["MacAddress"].ToString();
			DataContext = this;
		}

		public string MacAddress { get; set; }
		public bool ConfirmCard { get; set; }

	}


}
