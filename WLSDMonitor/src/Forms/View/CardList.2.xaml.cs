/*
 * Builds the device list screen. Construction loads the card settings into a static field and
 * makes sure the spec folder and settings file exist. It then builds one view model per registered
 * card from that card's spec XML, and fills the department filter with an "all" entry at index 0.
 * The department combo box filters the default collection view of CardInfoList by department code
 * and description. The chosen department is kept in application properties when the control
 * unloads, so a later instance restores the same filter. Unloading also tells every card view
 * model to unload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

using WLSDManagerLib.Equipment;
using WLSDManagerLib.Equipment.Managed;
using WLSDManagerLib.WLSDCard;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// 機器情報一覧画面クラス
    /// </summary>
    public partial class CardList : UserControl
    {
        /// <summary>
        /// Key in Application.Current.Properties under which the selected Department outlives this
        /// control instance.
        /// </summary>
        private const string FILTER_STORAGE_KEY = "DEPARTMENT_FILTER";

        /// <summary>
        /// 機器情報一覧
        /// </summary>
        public List<WLSDMonitor.Forms.ViewModel.CardInfo> CardInfoList { get; set; }

        /// <summary>
        /// 部門区分情報一覧
        /// </summary>
        public List<Department> DepartmentList { get; set; }


        /// <summary>
        /// Static, so all instances share the most recent load. _Init sets it, and
        /// DepartmentPanel_Loaded reads it; while it is null, the department panel stays hidden.
        /// </summary>
        private static WLSDCardSettings _CardSettings = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CardList()
        {
            this.InitializeComponent();
            this.Unloaded += this.UserControl_Unloaded;
            // _Init loads the cards before the department list, because selecting a department
            // runs a filter over CardInfoList.
            this._Init();
        }


        /// <summary>
        /// 当画面Unloaded時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // フィルタ値を保存
            System.Windows.Application.Current.Properties[FILTER_STORAGE_KEY] = this.departmentFilterComboBox.SelectedItem;

            // CardInfoList is built during construction by _LoadCards, so every shown card is
            // unloaded here.
            foreach (WLSDMonitor.Forms.ViewModel.CardInfo cardInfo in this.CardInfoList) 
            {
                cardInfo.UnLoadCardInfo();
            }
        }

        /// <summary>
        /// 部門区分リスト表示処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DepartmentPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // 表示状態を調整
            if (_CardSettings == null)
            {
                // The panel is hidden and its grid row set to zero height, so it takes no room.
                this.DepartmentPanel.Visibility = System.Windows.Visibility.Hidden;
                this.DepartmentRow.Height = new GridLength(0);
            }
            else
            {
                if (_CardSettings.IsDevideByDepartment)
                {
                    this.DepartmentPanel.Visibility = System.Windows.Visibility.Visible;
                    // When settings divide devices by department, the row gets a fixed 30-pixel
                    // height to show the filter.
                    this.DepartmentRow.Height = new GridLength(30);
                }
                else
                {
                    this.DepartmentPanel.Visibility = System.Windows.Visibility.Hidden;
                    this.DepartmentRow.Height = new GridLength(0);
                }
            }
        }

        /// <summary>
        /// 部門区分リスト選択変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void departmentFilterComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Department selected = ((System.Windows.Controls.ComboBox)sender).SelectedItem as Department;

            // cardListBox uses CardInfoList as ItemsSource, so a filter on this default view
            // applies to the list box.
            ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(this.CardInfoList);
            
            //「すべて」の場合はフィルタをかけない
            if (selected.Code == 0)
            {
                // Code 0 is the "all" entry that _LoadDepartmentList puts at index 0; clearing the
                // filter shows every card.
                view.Filter = null;
            }
            else
            {
                //設定された部門区分に一致する情報を表示
                view.Filter = o =>
                    {
                        var cardInfo = (WLSDMonitor.Forms.ViewModel.CardInfo)o;
                        // Both code and description must match, so two departments sharing a code
                        // but with different descriptions stay apart.
                        return cardInfo.CardSpec.WLSDMonitorSetting.DepartmentCode == selected.Code &&
                        cardInfo.CardSpec.WLSDMonitorSetting.DepartmentDescription == selected.Description;
                    };
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void _Init()
        {
            // カード設定の読み込み
            _CardSettings = WLSDCardSettings.Load();

            // 保存先フォルダ作成
            _CreateStrageDir();

            // カードのロード
            this._LoadCards();

            // 部門区分のロード
            this._LoadDepartmentList();
        }

        /// <summary>
        /// Builds CardInfoList from the card entries in the settings file, and toggles between the
        /// list box and the empty label.
        /// </summary>
        private void _LoadCards()
        {
            var wlsdCardSettings = WLSDCardSettings.Load();
            List<Card> cardList = wlsdCardSettings.CardList;

            // 機材情報初期化
            this.CardInfoList = new List<WLSDMonitor.Forms.ViewModel.CardInfo>();

            foreach (Card card in cardList)
            {
                // カードスペックの取得
                string specFilePath = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\" + card.MacAddress + ".xml";

                // Each card's spec is read from CurrentDocFolder\CardSpecFolder\<MAC>.xml, the
                // folder that _CreateStrageDir makes sure exists.
                var cardSpec = WLSDCardSpec.Load(specFilePath);

                Microsoft.Win32.RegistryKey key;
                // With the transfer flag set, the destination folder follows the DefImp value read
                // from a current-user registry key.
                if (cardSpec.WLSDMonitorSetting.IsTransferToSureFile)
                {
                    key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\GARRELIX\SureFile");
                    if (key != null)
                    {
                        key = key.OpenSubKey(@"APP");
                        key = key.OpenSubKey(@"CONFIG");
                        var defImp = (string)key.GetValue(@"DefImp");
                        // The spec is saved only when the registry value differs, so matching
                        // cards cause no write.
                        if (!defImp.Equals(cardSpec.WLSDMonitorSetting.DestinationFolderPath))
                        {
                            cardSpec.WLSDMonitorSetting.DestinationFolderPath = defImp;
                            // Save encrypts the network key in this object, which the card view
                            // keeps and may save again: the plain key is put back.
                            var networkKey = cardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
                            cardSpec.Save();
                            cardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = networkKey;
                        }
                    }
                }

                var cardInfo = new WLSDMonitor.Forms.ViewModel.CardInfo();
                cardInfo.UpdateCardSpec(cardSpec);
                if (card.IsConnecting)
                {
                    // For a card that is connecting, Reboot returning false means the view model
                    // stored in application properties under the card's MAC address is used
                    // instead of the new one.
                    if (!cardInfo.Reboot())
                    {
                        cardInfo = (WLSDMonitor.Forms.ViewModel.CardInfo)Application.Current.Properties[card.MacAddress];
                    }
                }

                // 機器種別ごとに読み込むイメージを変更
                if (cardSpec.WLSDMonitorSetting.Equipment_Type == "1")
                {
                    // Equipment type "1" selects its own description and meter image; any other
                    // value gets the card description and image.
                    cardInfo.CardSpec.WLSDMonitorSetting.EquipmentDescription = Properties.Resources.EquipmentType_EyeSpecial;
                    cardInfo.UpdateWLSDMeter(@"/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_non_active.png");
                }
                else
                {
                    cardInfo.CardSpec.WLSDMonitorSetting.EquipmentDescription = Properties.Resources.EquipmentType_Card;
                    cardInfo.UpdateWLSDMeter(@"/WLSDMonitor;component/Resources/WLSD Meter_non_active.png");
                }
                cardInfo.IsWrite = card.IsWritten;
                // True whenever a destination path is set; whether the folder exists is not
                // checked here.
                cardInfo.IsCorrectDestinationFolderPath = !string.IsNullOrEmpty(cardSpec.WLSDMonitorSetting.DestinationFolderPath);
                this.CardInfoList.Add(cardInfo);
            }
            this.cardListBox.ItemsSource = this.CardInfoList;
            // With no cards, the list box is collapsed and the empty label shown in its place.
            if (this.CardInfoList.Count == 0)
            {
                this.cardListBox.Visibility = System.Windows.Visibility.Collapsed;
                this.emptyLabel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.cardListBox.Visibility = System.Windows.Visibility.Visible;
                this.emptyLabel.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Fills the filter combo box and restores the earlier selection.
        /// </summary>
        private void _LoadDepartmentList()
        {
            var wlsdCardSettings = WLSDCardSettings.Load();
            this.DepartmentList = wlsdCardSettings.DepartmentList;
            // Any stored entry with code 0 is removed, so the only code-0 entry is the "all" entry
            // added next.
            int index = this.DepartmentList.FindIndex(d => d.Code == 0);
            if (index >= 0)
            {
                this.DepartmentList.RemoveAt(index);
            }
            Department allDepartment = new Department() { Code = 0, Description = Properties.Resources.AllDepartmentTextBlockContent };
            this.DepartmentList.Insert(0, allDepartment);

            this.departmentFilterComboBox.ItemsSource = this.DepartmentList;

            var selected = (Department)System.Windows.Application.Current.Properties[FILTER_STORAGE_KEY];
            int selectedIndex = 0;
            if (selected != null)
            {
                // The saved department is matched by code and description, not by reference. If
                // nothing matches, for example because the department was deleted, the selection
                // falls back to index 0, "all".
                selectedIndex = selectedIndex = this.DepartmentList.FindIndex(d => d.Code == selected.Code && d.Description == selected.Description);
                if (selectedIndex < 0)
                {
                    selectedIndex = 0;
                }
            }

            // Setting the index selects an entry, which applies that department's filter to the
            // list.
            this.departmentFilterComboBox.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// 機器情報格納フォルダ作成
        /// </summary>
        private void _CreateStrageDir()
        {
            // フォルダの存在確認
            string specFileDirPath = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\";
            // Creates the spec folder that _LoadCards reads from, if it is missing.
            if (!System.IO.Directory.Exists(specFileDirPath))
            {
                System.IO.Directory.CreateDirectory(specFileDirPath);
            }

            // 既存設定ファイルがあるかチェック
            string settingFile = specFileDirPath + "WLSDMonitor.xml";
            // If WLSDMonitor.xml is missing from that folder, a default settings object is saved.
            if (!File.Exists(settingFile))
            {
                WLSDCardSettings cardSettings = new WLSDCardSettings();
                cardSettings.Save();
            }
        }
    }
}
