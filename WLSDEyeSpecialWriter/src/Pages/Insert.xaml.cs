using System.Windows;
using System.Windows.Controls;

namespace WLSDEyeSpecialWriter.Pages
{
	// <summary>
	// 挿入させるページです。
	// </summary>
	public partial class Insert : Page
	{

		// <summary>
		// 挿入する設定ページのコンストラクター。
		// </summary>
		public Insert()
		{
			// Only the XAML layout is loaded; this page keeps no state and has no handlers.
			InitializeComponent();
		}


	}


}
