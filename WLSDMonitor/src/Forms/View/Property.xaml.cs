/*
 * Dialog that edits one card's monitor settings through WPF bindings and saves them on OK. The
 * constructor keeps the given card spec, loads the shared card settings and decides whether the
 * encrypted-communication box is shown. _Init then binds the controls to the card's
 * WLSDMonitorSetting and shows the department group only in department mode. On OK, _Update pushes
 * the bound control values into those settings and checks validation. Only when that passes is the
 * card saved, its plain network key put back, and the card added to the card settings before the
 * window closes.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using WLSDManagerLib.WLSDCard;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// Property.xaml の相互作用ロジック
    /// </summary>
    public partial class Property : Window
    {
        /// <summary>
        /// Card being edited; its WLSDMonitorSetting becomes the DataContext in _Init.
        /// </summary>
        WLSDCardSpec _CardSpec;
        /// <summary>
        /// Card list loaded fresh from storage. It is used for the department lookup, the
        /// department-mode flag and AddCard on OK.
        /// </summary>
        WLSDCardSettings _CardSettings;
        Common.SureFileCheck _SureFile;

        #region プロパティ
        /// <summary>
        /// WLSDCard仕様オブジェクト
        /// </summary>
        public WLSDCardSpec CardSpec
        {
            get { return _CardSpec; }
            set { _CardSpec = value; }
        }

        #endregion プロパティ

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="selectedCard">選択行</param>
        public Property(WLSDCardSpec selectedCard)
        {
            InitializeComponent();

            _CardSpec = selectedCard;
            _CardSettings = WLSDCardSettings.Load();
            _SureFile = new Common.SureFileCheck();

            // 設定読み込み
            if ((_CardSpec.WLSDMonitorSetting.Equipment_Type == "1")
                && (StartupOptionState.DispIsEncryptedCommunication()))
            {
                //通信暗号化の設定追加
                IsEncryptedCommunicationCheckBox.Visibility = Visibility.Visible;
            }
            else
            {

                // Collapsed rather than Hidden, so any other card type, or a disabled startup
                // option, leaves no gap where the box would be.
                IsEncryptedCommunicationCheckBox.Visibility = Visibility.Collapsed;
            }
            // _Init runs after the visibility choice and sets the DataContext, so bindings resolve
            // against the card's monitor settings only from here on.
            _Init();
        }

        #endregion コンストラクタ

        #region イベント処理

        ///<summary>
        ///「OK」が左クリックされた場合の処理
        ///</summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // _Update returns false when the description or department code has a validation
            // error; nothing is saved and the window stays open for correction.
            if (_Update())
            {
                // 該当設定保存
                // Save encrypts the network key in this object, which the card view keeps and may
                // save again: the plain key is put back, as the writers do.
                var key = _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
                _CardSpec.Save();
                _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = key;
                _CardSettings.AddCard(_CardSpec);
                Close();
            }

            // Runs on both paths, after Close on success and also when validation failed.
            _CardSpec.PropertyStatus();
        }

        ///<summary>
        ///「Cancel」が左クリックされた場合の処理
        ///</summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        ///<summary>
        ///「部門コード」数値入力チェック処理
        ///</summary>
        private void departmentCodeTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Setting Handled cancels the input, so a typed character reaches the box only if it
            // is a digit 0-9.
            e.Handled = !new Regex("[0-9]").IsMatch(e.Text);
        }

        ///<summary>
        ///「部門コード」フォーカスが失われたした処理
        ///</summary>
        private void departmentCodeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            int deptCode = 0;
            // Text that is empty or not an int leaves the description untouched. For example, "12"
            // fills the description from ExistDepartment and enables it, while "0" fills it from
            // ExistDepartment(0) and disables it.
            if (int.TryParse(((TextBox)sender).Text, out deptCode))
            {
                departmentDescriptionTextBox.Text = _CardSettings.ExistDepartment(deptCode);
                departmentDescriptionTextBox.IsEnabled = deptCode != 0;
            }
        }

        #endregion イベント処理

        #region プライベートメソッド

        #region 初期表示メソッド
        ///<summary>
        ///コントロールの初期表示
        ///</summary>
        private void _Init()
        {
            // 「部門コード」「部門名称」の利用可「不可」判断
            //部門コード未設定（設定ファイル破損）の場合、不可。
            departmentDescriptionTextBox.IsEnabled = _CardSpec.WLSDMonitorSetting.DepartmentCode != 0;
            this.DataContext = _CardSpec.WLSDMonitorSetting;

            // 部門管理モードに応じて、「部門」グループボックスの表示「非表示」
            Department.Visibility = _CardSettings.IsDevideByDepartment ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion 初期表示メソッド

        #region 入力チェックメソッド
        /// <summary>
        /// Pushes the values of all seven bound controls into the source, but only the description
        /// and department code boxes are checked for errors.
        /// </summary>
        private bool _Update()
        {
            // UIバインディングのバインディンググループに入力　設定
            cardDescriptionTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            departmentCodeTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            departmentDescriptionTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            isWarnMemoryShortageCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            warningThresholdRatioComboBox.GetBindingExpression(ComboBox.SelectedValueProperty).UpdateSource();
            waitTimeUntilDisconnectComboBox.GetBindingExpression(ComboBox.SelectedValueProperty).UpdateSource();
            // The encryption box is pushed even when collapsed, so its bound value is written back
            // for every card type.
            IsEncryptedCommunicationCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();

            // エラー場合は、以降の処理しない
            if (cardDescriptionTextBox.GetValue(Validation.HasErrorProperty).Equals(true) || departmentCodeTextBox.GetValue(Validation.HasErrorProperty).Equals(true))
            {
                return false;
            }
            // 入力OKの場合
            else
            {
                // 部門コード0は無効値で、部門名称も引き継がないように制御
                if (_CardSpec.WLSDMonitorSetting.DepartmentCode == 0)
                {
                    // Without this, a description would be saved for an invalid department; for
                    // example, code 0 with description "Sales" saves an empty description.
                    _CardSpec.WLSDMonitorSetting.DepartmentDescription = string.Empty;
                }
                return true;
            }
        }

        #endregion 入力チェックメソッド
        #endregion プライベートメソッド

    }
}
