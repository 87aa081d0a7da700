/*
 * Shows an informational dialog whose title gets the product name appended, and closes when OK is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using WLSDMonitor.Common;
using WLSDManagerLib.WLSD;
using System.Windows.Media.Media3D;

namespace WLSDMonitor.Forms.View
{
    public partial class DoubleBootInfo : Window
    {

        public DoubleBootInfo()
        {
            InitializeComponent();

            // For example, a XAML title "Notice" becomes "Notice - " followed by
            // CurrentAssembly.Product.
            Title = string.Format("{0} - {1}", Title,CurrentAssembly.Product);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


    }
}
