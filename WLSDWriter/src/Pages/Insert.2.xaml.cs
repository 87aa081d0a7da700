/*
 * Code-behind for a WPF page whose constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace WLSDWriter.Pages {
    public partial class Insert : Page {
        public Insert() {
            InitializeComponent();
        }
    }
}
