/*
 * Builds the list of monitored cards and the department filter above it. At construction, _Init
 * loads the card settings into a static field and makes sure the spec folder and settings file
 * exist. It then creates one ViewModel.CardInfo per configured card and fills the department combo
 * box. Changing the combo box selection installs a filter on the list's default collection view.
 * On unload, the selected department is kept in Application.Current.Properties and restored by the
 * next load, so a recreated list keeps its filter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using WLSDManagerLib.Equipment.Log;
using WLSDManagerLib.WLSDCard;
using WLSDMonitor.Common;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// CardList.xaml の相互作用ロジック
    /// </summary>
    public partial class CardList : UserControl
    {
        /// <summary>
        /// Key under which the selected Department is kept in Application.Current.Properties from
        /// an unload to the next _LoadDepartmentList.
        /// </summary>
        private const string FILTER_STORAGE_KEY = "DEPARTMENT_FILTER";
        /// <summary>
        /// Static, so each new CardList overwrites it in _Init. DepartmentPanel_Loaded reads it to
        /// decide whether the department row is shown.
        /// </summary>
        private static WLSDCardSettings _CardSettings;

        public List<ViewModel.CardInfo> CardInfoList { get; set; }

        public List<Department> DepartmentList { get; set; }

        public CardList()
        {
            InitializeComponent();

            this.Unloaded += UserControl_Unloaded;

            _Init();
        }

        /// <summary>
        /// Unloaded can fire whenever the control leaves the visual tree, so the filter is saved
        /// and every card view model is shut down each time that happens.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // アプリケーション終了時にフィルター
            Application.Current.Properties[FILTER_STORAGE_KEY] = departmentFilterComboBox.SelectedItem;

            //各カード情報の終了処理呼び出し
            foreach (ViewModel.CardInfo vm in CardInfoList)
            {
                vm.UnLoadCardInfo();
            }
        }

        /// <summary>
        /// 担当者設定有無判定処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DepartmentPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // With no settings, or with department division off, the panel is collapsed and its
            // grid row set to height 0 so no blank band remains. With division on, the row gets a
            // fixed height of 30.
            if (_CardSettings == null)
            {
                DepartmentPanel.Visibility = Visibility.Collapsed;
                DepartmentRow.Height = new GridLength(0);
                return;
            }

            if (_CardSettings.IsDevideByDepartment == true)
            {
                DepartmentPanel.Visibility = Visibility.Visible;
                DepartmentRow.Height = new GridLength(30);
            }
            else
            {
                DepartmentPanel.Visibility = Visibility.Collapsed;
                DepartmentRow.Height = new GridLength(0);
            }
        }


        private void departmentFilterComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected = ((ComboBox)sender).SelectedItem as Department;
            ICollectionView view = CollectionViewSource.GetDefaultView(CardInfoList);
            // The entry with Code 0 stands for all departments and clears the filter. Any other
            // entry keeps only cards whose department code and description both match, so two
            // departments sharing a code stay apart.
            if (selected.Code == 0)
            {
                view.Filter = null;
                return;
            }
            view.Filter = o =>
            {
                var d = (ViewModel.CardInfo)o;
                return d.CardSpec.WLSDMonitorSetting.DepartmentCode == selected.Code &&
                    d.CardSpec.WLSDMonitorSetting.DepartmentDescription == selected.Description;
            };
        }

        private void _Init()
        {
            // _CreateStrageDir runs before _LoadCards, which reloads the settings and reads spec
            // files from that folder. _LoadDepartmentList comes last because setting SelectedIndex
            // raises SelectionChanged, which filters the already filled CardInfoList.
            _CardSettings = WLSDCardSettings.Load();
            //ディレクトリの存在チェック
            _CreateStrageDir();
            //カード情報読み込み
            _LoadCards();
            //担当者リスト読み込み
            _LoadDepartmentList();
        }


        private void _LoadCards()
        {
            WLSDCardSettings settings = WLSDCardSettings.Load();
            var cardList = settings.CardList;

            CardInfoList = new List<ViewModel.CardInfo>();

            //最初だけログライターの初期化をする。
            WLSDManagerLib.Equipment.Log.LogWriter.Init(string.Empty, WLSDDefine.MonitorLogFolder, string.Empty, WLSDManagerLib.Equipment.Log.LogWriter.OutputTerm.Daily, settings.LogLevel);

            // The counter is reset and then raised before each spec load, so while the nth card is
            // processed it holds n (1 for the first card).
            WLSDCardSpec.logCounter = 0;

            foreach (Card card in cardList)
            {
                WLSDCardSpec.logCounter++;
                // Each spec file sits in CardSpecFolder under the documents folder and is named by
                // the card's MAC address plus .xml.
                WLSDCardSpec cardSpec = WLSDCardSpec.Load(WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\" + card.MacAddress + ".xml");

                //詳細監視ログ出力処理呼出し
                cardSpec.MonitorSettingLog(card);

                RegistryKey regKey = null;

                // For a card that transfers to the external integration, the destination folder is
                // taken from the DefImp value under that program's registry configuration key. The
                // spec is saved only when the registry path differs from the stored one.
                if (cardSpec.WLSDMonitorSetting.IsTransferToSureFile == true)
                {
                    regKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\GARRELIX\\SureFileIntegrate");
                    if (regKey != null)
                    {
                        regKey = regKey.OpenSubKey("APP");
                        regKey = regKey.OpenSubKey("CONFIG");
                        var tmpPath = (string)regKey.GetValue("DefImp");
                        //レジストリの保存先が変更されていた場合は更新する。
                        if (!tmpPath.Equals(cardSpec.WLSDMonitorSetting.DestinationFolderPath))
                        {
                            cardSpec.WLSDMonitorSetting.DestinationFolderPath = tmpPath;
                            // Save encrypts the network key in this object, which the card view
                            // keeps and may save again: the plain key is put back.
                            var key = cardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
                            cardSpec.Save();
                            cardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = key;
                        }
                    }
                }



                var viewModel = new ViewModel.CardInfo();
                viewModel.UpdateCardSpec(cardSpec);

                //再起動する機器が存在する場合はVMを再作成して、再起動メッセージ表示を行う。
                if (card.IsConnecting && viewModel.Reboot() == false)
                {
                    // When a connecting card's Reboot returns false, the new view model is
                    // replaced by the one stored in Application.Current.Properties under the
                    // card's MAC address. The lines below then update that stored instance.
                    viewModel = (ViewModel.CardInfo)Application.Current.Properties[card.MacAddress];
                }

                // Equipment_Type "1" selects the EyeSpecial description and meter image. Any other
                // value, null included, falls back to the card description and image.
                if (cardSpec.WLSDMonitorSetting.Equipment_Type == "1")
                {
                    viewModel.CardSpec.WLSDMonitorSetting.EquipmentDescription = Properties.Resources.EquipmentType_EyeSpecial;
                    viewModel.UpdateWLSDMeter("/WLSDMonitor;component/Resources/WLSD EyeSpecial Meter_non_active.png");
                }
                else
                {
                    viewModel.CardSpec.WLSDMonitorSetting.EquipmentDescription = Properties.Resources.EquipmentType_Card;
                    viewModel.UpdateWLSDMeter("/WLSDMonitor;component/Resources/WLSD Meter_non_active.png");
                }

                viewModel.IsWrite = card.IsWritten;
                // The flag is true whenever a destination path is set; whether the folder exists
                // is not checked here.
                viewModel.IsCorrectDestinationFolderPath = !string.IsNullOrEmpty(cardSpec.WLSDMonitorSetting.DestinationFolderPath);
                CardInfoList.Add(viewModel);
            }

            cardListBox.ItemsSource = CardInfoList;

            if (CardInfoList.Count == 0)
            {
                cardListBox.Visibility = Visibility.Collapsed;
                emptyLabel.Visibility = Visibility.Visible;
            }
            else
            {
                cardListBox.Visibility = Visibility.Visible;
                emptyLabel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 担当者リスト読込
        /// </summary>
        private void _LoadDepartmentList()
        {
            WLSDCardSettings settings = WLSDCardSettings.Load();

            DepartmentList = settings.DepartmentList;

            // Any stored department with Code 0 is removed and a fresh all-departments entry is
            // inserted at index 0. The first entry is therefore always a Code 0 entry carrying the
            // current resource text.
            var allDepartment = DepartmentList.FindIndex(d => d.Code == 0);

            if (allDepartment >= 0)
            {
                DepartmentList.RemoveAt(allDepartment);
            }

            var all = new Department() { Code = 0, Description = Properties.Resources.AllDepartmentTextBlockContent };
            DepartmentList.Insert(0, all);

            departmentFilterComboBox.ItemsSource = DepartmentList;

            // The saved selection is matched by code and description rather than by reference,
            // because the list comes from a fresh settings load. With nothing saved or no match,
            // index 0 (all departments) is selected.
            var selected = (Department)Application.Current.Properties[FILTER_STORAGE_KEY];

            int index = 0;

            if (selected != null)
            {
                index = index = DepartmentList.FindIndex(d => d.Code == selected.Code && d.Description == selected.Description);

                if (index < 0)
                {
                    index = 0;
                }
            }

            departmentFilterComboBox.SelectedIndex = index;
        }

        private void _CreateStrageDir()
        {
            var rootDir = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\";
            if (!Directory.Exists(rootDir))
            {
                Directory.CreateDirectory(rootDir);
            }

            // When WLSDMonitor.xml is absent from the spec folder, a default WLSDCardSettings is
            // saved.
            if (!File.Exists(rootDir + "WLSDMonitor.xml"))
            {
                WLSDCardSettings settings = new WLSDCardSettings();
                settings.Save();
            }
        }
    }
}
