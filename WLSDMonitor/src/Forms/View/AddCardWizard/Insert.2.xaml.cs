/*
 * Initializes a wizard page that only loads its XAML-defined content and sets no data context in
 * code.
 */
using System.Windows.Controls;
using System.Windows;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    public partial class Insert : Page 
    {

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public Insert()
        {
            InitializeComponent();
        }
        #endregion

    }
}
