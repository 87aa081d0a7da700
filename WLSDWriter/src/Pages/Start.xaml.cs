/*
 * Start page that shows the "MacAddress" application property and binds to its own properties.
 */
using Microsoft.Win32;
using WLSDManagerLib.WLSDCard;
using System.Windows.Controls;
using System.Windows;


namespace WLSDWriter.Pages {
    /// <summary>
    /// Start.xaml の相互作用ロジック
    /// </summary>
    public partial class Start : Page {
        public Start()  {
            InitializeComponent();
            // ToString throws if the key is missing, so "MacAddress" must be stored before this
            // page is built.
            MacAddress = "MAC:" + Application.Current.Properties["MacAddress"].ToString();
            this.DataContext = this;
        }
        public string MacAddress { get; set; }
        public bool ConfirmCard { get; set; }
    }
}
