/*
 * Window with a single close button; the constructor appends the product name to the title set in
 * XAML, so a title "X" becomes "X - <product>".
 */
using System.Windows;
using WLSDMonitor.Common;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// DoubleBootInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class DoubleBootInfo : Window
    {
        public DoubleBootInfo()
        {
            InitializeComponent();
            this.Title = string.Format("{0} - {1}", this.Title, CurrentAssembly.Product);

        }

        /// <summary>
        /// 閉じるボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
