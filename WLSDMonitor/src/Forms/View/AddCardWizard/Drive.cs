/*
 * Pairs a drive's DriveInfo with a small icon and the text shown for it in a list.
 */
namespace WLSDMonitor.Forms.View.AddCardWizard
{
    public class Drive
    {
        public System.IO.DriveInfo Info { get; set; }

        public System.Windows.Media.ImageSource Icon { get; set; }

        public string Text { get; set; }
    }
}
