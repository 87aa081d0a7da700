/*
 * Side navigation strip. Each item click moves the pointer element to that item's row in column 0,
 * then raises the matching public event for the host window. Home, Setting, Manual and Version use
 * rows 0, 9, 10 and 11. The On... methods are virtual so a subclass can intercept them, and each
 * skips raising when no handler is attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WLSDMonitor.Properties;

namespace WLSDMonitor.Forms.View
{
    public partial class SideMenu : System.Windows.Controls.UserControl
    {
        // home イベントハンドラ追加
        public event System.EventHandler HomeClicked;
        // setting イベントハンドラ追加
        public event System.EventHandler SettingClicked;
        // manual イベントハンドラ追加
        public event System.EventHandler ManualClicked;
        // version イベントハンドラ追加
        public event System.EventHandler VersionClicked;

        public SideMenu()
        {
            InitializeComponent();
            // Starts with the pointer on the Home row, matching the card list the main window
            // shows first.
            Grid.SetRow(pointer, 0);
            Grid.SetColumn(pointer, 0);
        }


        private void Home_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid.SetRow(pointer, 0);
            Grid.SetColumn(pointer, 0);

            // The pointer moves before the event is raised, so it already marks the new item while
            // the host swaps its content.
            OnHomeClicked(e);
        }

        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Rows 1 to 8 are skipped; Setting sits at row 9.
            Grid.SetRow(pointer, 9);
            Grid.SetColumn(pointer, 0);

            OnSettingClicked(e);
        }

        private void Manual_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid.SetRow(pointer, 10);
            Grid.SetColumn(pointer, 0);

            OnManualClicked(e);
        }

        // version
        private void Version_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid.SetRow(pointer, 11);
            Grid.SetColumn(pointer, 0);

            OnVersionClicked(e);
        }

        // イベントハンドラの追加
        protected virtual void OnHomeClicked(System.EventArgs e)
        {
            if (HomeClicked != null)
            {
                HomeClicked(this, e);
            }
        }

        // イベントハンドラの追加
        protected virtual void OnSettingClicked(System.EventArgs e)
        {
            if (SettingClicked != null)
            {
                SettingClicked(this, e);
            }
        }

        protected virtual void OnManualClicked(System.EventArgs e)
        {
            if (ManualClicked != null)
            {
                ManualClicked(this, e);
            }
        }

        // versionのイベントハンドラ追加
        protected virtual void OnVersionClicked(System.EventArgs e)
        {
            if (VersionClicked != null)
            {
                VersionClicked(this, e);
            }
        }

    }
}
