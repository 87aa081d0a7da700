/*
 * Page whose code only builds its XAML-defined content and holds no logic.
 */
namespace WLSDWriter.Pages {
    /// <summary>
    /// Insert.xaml の相互作用ロジック
    /// </summary>
    public partial class Insert : System.Windows.Controls.Page {
        public Insert() {
            InitializeComponent();
        }
    }
}
