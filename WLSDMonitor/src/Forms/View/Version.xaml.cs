/*
 * Code-behind for a version page that only loads its XAML.
 */
using System.Windows.Controls;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// Version.xaml の相互作用ロジック
    /// </summary>
    public partial class Version : UserControl
    {
        public Version()
        {
            InitializeComponent();
        }
    }
}
