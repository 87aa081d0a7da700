/*
 * Shows the MacAddress application property, prefixed with "MAC:", by binding the page to itself.
 * The constructor expects that property to be set already.
 */
using System.Windows;
using System.Windows.Controls;

namespace WLSDWriter.Pages {
    public partial class Start : Page {
        public string MacAddress { get; set; }
        public bool ConfirmCard { get; set; }

        public Start() {
            InitializeComponent();

            // MACアドレスを設定
            MacAddress = "MAC:" + Application.Current.Properties["MacAddress"].ToString();

            // バインディング
            DataContext = this;
        }
    }
}
