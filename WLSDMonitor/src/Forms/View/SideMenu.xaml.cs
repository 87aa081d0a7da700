/*
 * Side navigation control that moves a marker element to the grid cell of the clicked item and
 * then raises the matching event for the host window to switch pages. Home is row 0, settings row
 * 9, manual row 10 and version row 11, all in column 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// SideMenu.xaml の相互作用ロジック
    /// </summary>
    public partial class SideMenu : UserControl
    {
        public SideMenu()
        {
            InitializeComponent();
            // The marker starts on the home row, matching the card list page the main window shows
            // first.
            Grid.SetRow(this.pointer, 0);
            Grid.SetColumn(this.pointer, 0);

        }

        public event EventHandler HomeClicked;
        public event EventHandler SettingClicked;
        public event EventHandler ManualClicked;
        public event EventHandler VersionClicked;

        #region Mouse Event
        /// <summary>
        /// ホームボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Home_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid.SetRow(this.pointer, 0);
            Grid.SetColumn(this.pointer, 0);
            OnHomeClicked(e);
            
        }

        /// <summary>
        /// 設定ボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The row numbers must match the rows of the items in the XAML grid, or the marker
            // sits beside the wrong item.
            Grid.SetRow(this.pointer, 9);
            Grid.SetColumn(this.pointer, 0);

            OnSettingClicked(e);
        }

        /// <summary>
        /// マニュアルボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Manual_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid.SetRow(this.pointer, 10);
            Grid.SetColumn(this.pointer, 0);

            OnManualClicked(e);
        }

        /// <summary>
        /// バージョン情報ボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Version_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid.SetRow(this.pointer, 11);
            Grid.SetColumn(this.pointer, 0);

            OnVersionClicked(e);
        }
        #endregion

        #region Event
        /// <summary>
        /// The mouse event arguments are passed on as plain EventArgs; each raiser does nothing
        /// when no handler is attached, and being virtual they can be overridden to change how the
        /// event is raised.
        /// </summary>
        protected virtual void OnHomeClicked(EventArgs e)
        {
            if (HomeClicked != null)
                HomeClicked(this, e);
        }
        protected virtual void OnSettingClicked(EventArgs e)
        {
            SettingClicked?.Invoke(this, e);
        }
        protected virtual void OnManualClicked(EventArgs e)
        {
            this.ManualClicked?.Invoke(this, e);
        }
        protected virtual void OnVersionClicked(EventArgs e)
        {
            this.VersionClicked?.Invoke(this, e);
        }
        #endregion
    }
}
