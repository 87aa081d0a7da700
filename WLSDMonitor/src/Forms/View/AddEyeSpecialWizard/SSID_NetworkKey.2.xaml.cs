/*
 * Fills a combo box with wireless networks found by a NativeWifi scan, grouped by band label, with
 * a trailing rescan entry, and preselects the network the PC is connected to. The network key box
 * shows one '*' per character, while the typed characters are collected in networkKey and copied
 * to APPNETWORKKEY in AddEyeSpecialMain.CardSpec. Three flags let the TextChanged handler skip the
 * events raised by the page's own assignments to the key box, so those are not read as typing.
 * _CheckSSID and _CheckAppNetworkKey validate the inputs and show or hide error markers, and
 * _CheckSSID also stores the SSID. The scan runs from the constructor and again whenever the
 * rescan entry is chosen, each time replacing the static SSIDList.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NativeWifi;
using WLSDMonitor.Properties;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// AddEyeSpecialWizard 5/5ページ目
    /// SSID / ネットワークキーを入力する画面で使用しています
    /// </summary>
    public partial class SSID_NetworkKey : Page
    {
        /// <summary>
        /// ネットワーク接続先SSIDリスト
        /// </summary>
        public static List<SSIDCh> SSIDList { get; set; }

        /// <summary>
        /// 削除フラグ
        /// </summary>
        private bool _RemoveFlg = false;         //削除フラグ
        /// <summary>
        /// 挿入フラグ
        /// </summary>
        private bool _InsertFlg = false;        //挿入フラグ
        /// <summary>
        /// ShowNetworkKeyCheckBox.checkの時文字を確認するチェックフラグ
        /// </summary>
        private bool _ShowFlg = false;        //ShowNetworkKeyCheckBox.checkの時文字を確認するチェックフラグ

        /// <summary>
        /// ネットワーク設定格納用グローバル変数
        /// </summary>
        private string ssid = string.Empty;
        /// <summary> networkkey
        /// ネットワーク設定格納用グローバル変数
        /// </summary>
        private string networkKey = string.Empty;

        /// <summary>
        /// 初期化
        /// </summary>
        public SSID_NetworkKey()
        {
            // InitializeComponent must come before _Init, which fills the named controls and reads
            // the stored key from CardSpec.
            InitializeComponent();
            _Init();
            // The page's bindings resolve against the same CardSpec object that the handlers and
            // checks write to.
            DataContext = AddEyeSpecialMain.CardSpec;
        }

        /// <summary>
        /// SSIDリストにある「手入力」が押下されたら
        /// テキストボックスを表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ManualSSIDCheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only visibility changes; both the typed SSID and the combo selection are kept, and
            // _CheckSSID picks its source from ManualSSIDCheckBox.IsChecked.
            SSIDTextBox.Visibility = System.Windows.Visibility.Visible;
            SSIDComboBox.Visibility = System.Windows.Visibility.Hidden;
        }


        /// <summary>
        /// SSIDリストのコンボボックスにする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ManualSSIDCheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            SSIDTextBox.Visibility = System.Windows.Visibility.Hidden;
            SSIDComboBox.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// ネットワークキーの内容をチェックをいれると確認が出来る
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowNetworkKeyCheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting Text below raises TextChanged; this flag makes the handler skip that event
            // so the plain key is not treated as typing.
            _InsertFlg = true;
            // The text box holds the real key while it is shown, so the handler copies it straight
            // into networkKey.
            networkKeyTextBox.Text = AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
            _ShowFlg = true;
        }

        /// <summary>
        /// ShowNetworkKeyCheckBoxのチェックをはずすと*が表示されるようになる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowNetworkKeyCheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // The flag makes the handler skip the TextChanged raised by replacing the text with
            // one '*' per key character.
            _InsertFlg = true;
            // The mask length follows the stored key, e.g. a 10-character key shows "**********".
            networkKeyTextBox.Text = new string('*', AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY.Length);
            // Clearing the flag here as well means the next edit is handled even if the assignment
            // above raised no TextChanged, e.g. when the box already showed the same mask.
            _InsertFlg = false;
            // With _ShowFlg cleared, later edits go through the masking branch again, which keeps
            // networkKey in step with the '*' text.
            _ShowFlg = false;
        }

        /// <summary>
        /// ネットワークキーにタイプした際の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void networkKeyTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            //ユーザーがテキストを削除した場合、networkKeyTextBox.TextChange()が再度呼ばれた場合削除
            if (_RemoveFlg)
            {
                // This is the nested event raised by the handler's own removal of the plain
                // characters, so nothing is recorded.
                _RemoveFlg = false;

            }
            else if (_InsertFlg)    //ユーザーがテキストを挿入した場合、networkKeyTextBox.TextChange()が再度呼ばれた場合削除
            {
                // Reached for the nested event from the '*' insertion and for the show and hide
                // handlers' assignments; that text is a mask or the stored key, so it is not
                // parsed.
                _InsertFlg = false;
            }
            else if (_ShowFlg)  //ユーザーがShowNetworkKeyCheckBox.checkした場合、一時的に表示
            {
                networkKey = networkKeyTextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = networkKey;
            }
            else
            {
                int begin = networkKeyTextBox.CaretIndex;
                string inserted = string.Empty;
                //データを挿入する場合は、remove → insert の順で処理する
                foreach (TextChange tc in e.Changes)
                {
                    // Typing over a selection arrives as one change with both lengths set, e.g.
                    // key "abcdefgh" with offsets 2 to 4 selected and 'z' typed: the removal
                    // leaves "abfgh", then the caret is 3, begin is 2 and the insert gives
                    // "abzfgh".
                    if (tc.RemovedLength > 0)
                    {
                        // A removal as long as the stored key or longer clears the whole key.
                        if (tc.RemovedLength < networkKey.Length)
                        {                                      
                            // Offset is a position in the masked text, which has one '*' per key
                            // character, so it indexes networkKey directly.
                            networkKey = networkKey.Remove(tc.Offset, tc.RemovedLength);
                        }
                        else
                        {
                            networkKey = string.Empty;
                        }
                    }
                    if (tc.AddedLength > 0)
                    {
                        // The caret sits after the added text, e.g. typing one character at the
                        // end of "***" puts the caret at 4, so begin is 3.
                        begin = networkKeyTextBox.CaretIndex - tc.AddedLength;
                        if (begin < 0)
                        {
                            begin = 0;
                        }
                        // Only here does the box still hold the typed plain characters, so they
                        // are read before being masked.
                        inserted = networkKeyTextBox.Text.Substring(begin, tc.AddedLength);
                        networkKey = networkKey.Insert(begin, inserted);
                        // Set just before each assignment so that the nested TextChanged is the
                        // one that gets skipped.
                        _RemoveFlg = true;
                        // Removing the plain characters and inserting the same number of '*' keeps
                        // the box length equal to networkKey.Length.
                        networkKeyTextBox.Text = networkKeyTextBox.Text.Remove(begin, tc.AddedLength);
                        _InsertFlg = true;
                        networkKeyTextBox.Text = networkKeyTextBox.Text.Insert(begin, string.Empty.PadRight(tc.AddedLength, '*'));
                        // Replacing Text moves the caret, so it is put back after the inserted '*'
                        // characters.
                        networkKeyTextBox.CaretIndex = begin + tc.AddedLength;
                    }
                }
                // Stores the key on each edit so the card settings always hold the unmasked value.
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = networkKey;
            }
        }

        /// <summary>
        /// SSIDの入力チェック
        /// </summary>
        /// <returns></returns>
        public bool _CheckSSID()
        {
            // Markers and the message from an earlier failed check are hidden first, so a passing
            // check leaves none shown.
            ErrFlgSSID.Visibility = System.Windows.Visibility.Hidden;
            ErrMessSSID.Text = string.Empty;
            ErrMessSSID.Visibility = System.Windows.Visibility.Hidden;

            string errMessage = string.Empty;
            // When checked, the typed SSID is taken as it is; otherwise the selected item's
            // ssidValue is used, and no selection counts as empty.
            bool IsChk = ManualSSIDCheckBox.IsChecked.Value;
            if (IsChk)
            {
                ssid = SSIDTextBox.Text;
            }
            else
            {
                SSIDCh sid = (SSIDCh)SSIDComboBox.SelectedItem;
                if (sid == null) { ssid = ""; } else { ssid = sid.ssidValue; }                    
            }

            // The last list entry is the rescan item, not a network, so choosing it counts as no
            // SSID.
            if (ssid == WLSDMonitor.Properties.Resources.Update)
            {
                ssid = "";
            }


            // Only null or empty is rejected, so an SSID made of spaces passes and is stored.
            if (string.IsNullOrEmpty(ssid))
            {
                errMessage = WLSDManagerLib.Properties.Resources.ValidationRule_NotEmpty;
                ErrFlgSSID.Visibility = System.Windows.Visibility.Visible;
                ErrMessSSID.Text = errMessage;
                ErrMessSSID.Visibility = System.Windows.Visibility.Visible;
                return false;
            }
            else
            {
                // The SSID is written to the config only when it passes; on failure the previously
                // stored APPSSID stays.
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.APPSSID = ssid;

                return true;
            }
        }

        /// <summary>
        /// ネットワークキーの入力チェック
        /// </summary>
        /// <returns></returns>
        public bool _CheckAppNetworkKey()
        {
            // The checks run in the order empty, under 8, over 63, two-byte characters, white
            // space, and only the first failure is shown. They read networkKey, not the masked
            // text in the box.
            ErrFlgAPPNETWORKKEY.Visibility = System.Windows.Visibility.Hidden;
            ErrMessAPPNETWORKKEY.Text = string.Empty;
            ErrMessAPPNETWORKKEY.Visibility = System.Windows.Visibility.Hidden;

            //必須
            if (string.IsNullOrEmpty(networkKey))
            {
                ErrFlgAPPNETWORKKEY.Visibility = System.Windows.Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = WLSDManagerLib.Properties.Resources.ValidationRule_NotEmpty;
                ErrMessAPPNETWORKKEY.Visibility = System.Windows.Visibility.Visible;
                return false;
            }
            //	8文字未満
            if (networkKey.Length < 8)
            {
                // E.g. a 7-character key fails here, and the message is built with the limit 8.
                ErrFlgAPPNETWORKKEY.Visibility = System.Windows.Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue, 8);
                ErrMessAPPNETWORKKEY.Visibility = System.Windows.Visibility.Visible;
                return false;
            }
            //	63文字超過
            if (networkKey.Length > 63)
            {
                ErrFlgAPPNETWORKKEY.Visibility = System.Windows.Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue, 63);
                ErrMessAPPNETWORKKEY.Visibility = System.Windows.Visibility.Visible;
                return false;
            }

            //	ネットワークキーに2バイト文字
            var enc = Encoding.GetEncoding("Shift_JIS");
            // Shift_JIS encodes ASCII letters, digits and symbols in one byte and full-width
            // characters such as "あ" in two, so "abcdefgあ" has 8 characters but 9 bytes and is
            // rejected. Half-width katakana also take one byte, so this comparison does not reject
            // them.
            var bytes = enc.GetByteCount(networkKey.ToString());
            if (bytes != networkKey.Length)
            {
                ErrFlgAPPNETWORKKEY.Visibility = System.Windows.Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                ErrMessAPPNETWORKKEY.Visibility = System.Windows.Visibility.Visible;
                return false;
            }

            //	ネットワークキーに空白文字
            if(Regex.IsMatch(networkKey, @"[^\S]"))
            {
                // [^\S] matches any white-space character, so a single space or tab anywhere in
                // the key fails the check.
                ErrFlgAPPNETWORKKEY.Visibility = System.Windows.Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                ErrMessAPPNETWORKKEY.Visibility = System.Windows.Visibility.Visible;
                return false;
            }

            // A passing key is not written here, because the text handler has already stored it in
            // APPNETWORKKEY.
            return true;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void _Init()
        {
            // An exception outside the inner scan try, e.g. from creating WlanClient, ends in the
            // outer catch with SSIDList empty and no ItemsSource set, so the combo box is left
            // without even the rescan entry.
            try
            {
                // WPF cannot set ItemsSource while Items holds entries, so any items the combo box
                // already has are removed first.
                SSIDComboBox.Items.Clear();

                //現在接続してるSSID
                SSIDCh nowssid = new SSIDCh();

                SSIDList = new List<SSIDCh>();

                //無線LANのスキャン結果を取得
                WlanClient client = new WlanClient();
                
                // A failed scan ends here. The list is
                // then cleared, so only the rescan entry is left.
                try
                {
                    // With several interfaces, nowssid ends up describing the last one, while
                    // every interface adds its networks to the same SSIDList.
                    foreach (WlanClient.WlanInterface wlanIface in client.Interfaces)
                    {
                        wlanIface.Scan();

                        string ssid = string.Empty;
                        try
                        {
                            // The SSID buffer is fixed size, so only SSIDLength bytes are decoded.
                            Wlan.Dot11Ssid dot11Ssid = wlanIface.CurrentConnection.wlanAssociationAttributes.dot11Ssid;
                            ssid = new string(Encoding.ASCII.GetChars(dot11Ssid.SSID, 0, (int)dot11Ssid.SSIDLength));
                        }
                        catch
                        {
                            // An interface that is not connected has no current connection.
                        }
                        // Channel and frequency stay 0 when no BSS entry carries the current SSID.
                        int now_ch = 0;
                        uint now_freq = 0;

                        Wlan.WlanBssEntry[] bssEntryList = wlanIface.GetNetworkBssList();
                        foreach (var item in bssEntryList)
                        {
                            // BSS entries carry the SSID in a zero-padded buffer, so the trailing
                            // '\0' characters are trimmed before comparing.
                            if (!ssid.Equals(Encoding.ASCII.GetString(item.dot11Ssid.SSID).TrimEnd('\0')))
                            {
                                continue;
                            }

                            // When there is no current connection ssid is empty, so the first
                            // entry with an empty SSID, if any, sets these values; the preselect
                            // step ignores that case because ssidValue is then empty.
                            now_freq = item.chCenterFrequency;
                            now_ch = getChannel(now_freq);
                            break;
                        }
                        // ssidKey is the channel as text, "0" when unknown, so it is never empty;
                        // the preselect step below therefore also needs a list entry on the same
                        // channel.
                        nowssid = new SSIDCh()
                        {
                            ssidKey = now_ch.ToString(),
                            ssidValue = ssid,
                            ssidDisp = ssid + "(" + now_ch.ToString() + "ch)",
                            ssidFreq = _SortFreq(now_freq)
                        };

                        // The BSS list is fetched again instead of reusing bssEntryList. Each
                        // entry becomes its own item, so an SSID seen from several access points
                        // or on several bands is listed once per entry.
                        Wlan.WlanBssEntry[] data = wlanIface.GetNetworkBssList();
                        foreach (var item in data)
                        {
                            // The whole fixed buffer is decoded as ASCII, which turns any byte
                            // above 0x7F into '?', so such SSIDs are shown and stored with '?'
                            // characters.
                            string xssid = Encoding.ASCII.GetString(item.dot11Ssid.SSID);
                            //見えない文字を削除
                            xssid = xssid.TrimEnd('\0');

                            uint xfreq = item.chCenterFrequency;
                            int xch = getChannel(xfreq);

                            if (string.IsNullOrEmpty(xssid))
                            {
                                continue;
                            }
                            // Only channels 1-13 and 36-48 are listed; other channels, and
                            // frequencies getChannel does not know (channel 0), are left out.
                            if ((1 <= xch && xch <= 13) || (36 <= xch && xch <= 48))
                            {
                                SSIDList.Add(new SSIDCh() { ssidKey = xch.ToString(), ssidValue = xssid, ssidDisp = xssid + "(" + xch.ToString() + "ch)", ssidFreq = _SortFreq(xfreq) });
                            }
                        }
                    }
                }
                catch
                {
                    // With the current connection blanked, nothing is preselected below.
                    nowssid = new SSIDCh()
                    {
                        ssidKey = string.Empty,
                        ssidValue = string.Empty,
                        ssidDisp = string.Empty,
                        ssidFreq = string.Empty
                    };
                    SSIDList.Clear();
                }

                // Sorting by band label and then by name keeps each band's entries together for
                // the grouping below.
                SSIDList = SSIDList.OrderBy(l => l.ssidFreq).ThenBy(l => l.ssidValue).ToList();
                // The rescan entry is added last and takes the band of the last entry, so it shows
                // at the end of the final group instead of in a group of its own.
                SSIDList.Add(new SSIDCh()
                {
                    ssidKey = null,
                    ssidValue = WLSDMonitor.Properties.Resources.Update,
                    ssidDisp = WLSDMonitor.Properties.Resources.Update,
                    ssidFreq = SSIDList.Count > 0 ? SSIDList.Last().ssidFreq : string.Empty,
                });

                // The view wraps SSIDList itself, and grouping on ssidFreq gives one group per
                // band label in list order.
                System.Windows.Data.ListCollectionView view = new System.Windows.Data.ListCollectionView(SSIDList);
                view.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("ssidFreq"));
                SSIDComboBox.ItemsSource = view;

                //現在接続中のSSIDがリストにあれば選択
                if (!string.IsNullOrEmpty(nowssid.ssidKey) && !string.IsNullOrEmpty(nowssid.ssidValue))
                {
                    // Enumerating ItemsSource walks the view's SSIDCh items, and the first one
                    // matching both channel and SSID is selected. That raises SelectionChanged,
                    // which does nothing for a network entry.
                    foreach (SSIDCh item in SSIDComboBox.ItemsSource)
                    {
                        if (nowssid.ssidKey.Equals(item.ssidKey) && nowssid.ssidValue.Equals(item.ssidValue))
                        {
                            SSIDComboBox.SelectedItem = item;
                            break;
                        }
                    }
                }

                // 設定済みのネットワークキーを保持する
                if (AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY.Length > 0)
                {
                    // Loading the stored key lets _CheckAppNetworkKey and later edits start from
                    // it; _InsertFlg makes the key box's next TextChanged be skipped instead of
                    // parsed as typing.
                    networkKey = AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
                    _InsertFlg = true;
                }
            }
            catch (Exception)
            {
                SSIDList = new List<SSIDCh>();
            }
        }

        /// <summary>
        /// Maps a center frequency in kHz to its Wi-Fi channel, e.g. 2437000 gives 6 and 5180000
        /// gives 36. Any other value gives 0.
        /// </summary>
        private int getChannel(UInt32 centFreq)
        {
            // Apart from 2484000 (channel 14), the 2.4 GHz cases follow (freq − 2407000) / 5000,
            // e.g. 2412000 gives 1, and the 5 GHz cases follow (freq − 5000000) / 5000, e.g.
            // 5170000 gives 34.
            switch (centFreq)
            {
                case 2412000: return 1;
                case 2417000: return 2;
                case 2422000: return 3;
                case 2427000: return 4;
                case 2432000: return 5;
                case 2437000: return 6;
                case 2442000: return 7;
                case 2447000: return 8;
                case 2452000: return 9;
                case 2457000: return 10;
                case 2462000: return 11;
                case 2467000: return 12;
                case 2472000: return 13;
                // Channel 14 and every 5 GHz channel above 48 map to a number but are left out of
                // the list, which keeps only 1 to 13 and 36 to 48.
                case 2484000: return 14;
                case 5170000: return 34;
                case 5180000: return 36;
                case 5190000: return 38;
                case 5200000: return 40;
                case 5210000: return 42;
                case 5220000: return 44;
                case 5230000: return 46;
                case 5240000: return 48;
                case 5260000: return 52;
                case 5280000: return 56;
                case 5300000: return 60;
                case 5320000: return 64;
                case 5500000: return 100;
                case 5520000: return 104;
                case 5540000: return 108;
                case 5560000: return 112;
                case 5580000: return 116;
                case 5600000: return 120;
                case 5620000: return 124;
                case 5640000: return 128;
                case 5660000: return 132;
                case 5680000: return 136;
                case 5700000: return 140;
            }
            // Callers treat 0 as an unknown frequency, and BSS entries on such a frequency are not
            // listed.
            return 0;
        }

        private void SSIDComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The sender is the SSID combo box, whose items are SSIDCh objects from the grouped
            // view.
            SSIDCh selected = (SSIDCh)((ComboBox)sender).SelectedItem;

            // A cleared selection arrives here as null and needs no action.
            if (selected == null)
            {
                return;
            }

            // Choosing the rescan entry scans again and rebuilds the list.
            if (selected.ssidValue == WLSDMonitor.Properties.Resources.Update)
            {
                // _SSIDComboBox_Update builds a new list and view and reselects the current
                // network if it is found.
                _SSIDComboBox_Update();
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <returns></returns>
        private void _SSIDComboBox_Update()
        {
            // Repeats _Init's scan and list building, but leaves Items alone and does not reload
            // the stored network key. A failure before the scan resets SSIDList, while the combo
            // box keeps its previous view.
            try
            {
                //現在接続してるSSID
                SSIDCh nowssid = new SSIDCh();

                SSIDList = new List<SSIDCh>();

                //無線LANのスキャン結果を取得
                WlanClient client = new WlanClient();
                
                // A failed scan ends here. The list is
                // cleared, so only the rescan entry is left.
                try
                {
                    foreach (WlanClient.WlanInterface wlanIface in client.Interfaces)
                    {
                        wlanIface.Scan();

                        string ssid = string.Empty;
                        try
                        {
                            Wlan.Dot11Ssid dot11Ssid = wlanIface.CurrentConnection.wlanAssociationAttributes.dot11Ssid;
                            ssid = new string(Encoding.ASCII.GetChars(dot11Ssid.SSID, 0, (int)dot11Ssid.SSIDLength));
                        }
                        catch
                        {
                            // An interface that is not connected has no current connection.
                        }
                        int now_ch = 0;
                        uint now_freq = 0;

                        Wlan.WlanBssEntry[] bssEntryList = wlanIface.GetNetworkBssList();
                        foreach (var item in bssEntryList)
                        {
                            if (!ssid.Equals(Encoding.ASCII.GetString(item.dot11Ssid.SSID).TrimEnd('\0')))
                            {
                                continue;
                            }

                            now_freq = item.chCenterFrequency;
                            now_ch = getChannel(now_freq);
                            break;
                        }
                        nowssid = new SSIDCh()
                        {
                            ssidKey = now_ch.ToString(),
                            ssidValue = ssid,
                            ssidDisp = ssid + "(" + now_ch.ToString() + "ch)",
                            ssidFreq = _SortFreq(now_freq)
                        };

                        Wlan.WlanBssEntry[] data = wlanIface.GetNetworkBssList();
                        foreach (var item in data)
                        {
                            string xssid = Encoding.ASCII.GetString(item.dot11Ssid.SSID);
                            //見えない文字を削除
                            xssid = xssid.TrimEnd('\0');

                            uint xfreq = item.chCenterFrequency;
                            int xch = getChannel(xfreq);

                            if (string.IsNullOrEmpty(xssid))
                            {
                                continue;
                            }
                            if ((1 <= xch && xch <= 13) || (36 <= xch && xch <= 48))
                            {
                                SSIDList.Add(new SSIDCh() { ssidKey = xch.ToString(), ssidValue = xssid, ssidDisp = xssid + "(" + xch.ToString() + "ch)", ssidFreq = _SortFreq(xfreq) });
                            }
                        }
                    }
                }
                catch
                {
                    nowssid = new SSIDCh()
                    {
                        ssidKey = string.Empty,
                        ssidValue = string.Empty,
                        ssidDisp = string.Empty,
                        ssidFreq = string.Empty
                    };
                    SSIDList.Clear();
                }

                // The same ordering as in _Init, so the rescan entry again ends the last band
                // group.
                SSIDList = SSIDList.OrderBy(l => l.ssidFreq).ThenBy(l => l.ssidValue).ToList();
                SSIDList.Add(new SSIDCh()
                {
                    ssidKey = null,
                    ssidValue = WLSDMonitor.Properties.Resources.Update,
                    ssidDisp = WLSDMonitor.Properties.Resources.Update,
                    ssidFreq = SSIDList.Count > 0 ? SSIDList.Last().ssidFreq : string.Empty,
                });

                System.Windows.Data.ListCollectionView view = new System.Windows.Data.ListCollectionView(SSIDList);
                view.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("ssidFreq"));
                SSIDComboBox.ItemsSource = view;


                //現在接続中のSSIDがリストにあれば選択
                if (!string.IsNullOrEmpty(nowssid.ssidKey) && !string.IsNullOrEmpty(nowssid.ssidValue))
                {
                    foreach (SSIDCh item in SSIDComboBox.ItemsSource)
                    {
                        if (nowssid.ssidKey.Equals(item.ssidKey) && nowssid.ssidValue.Equals(item.ssidValue))
                        {
                            SSIDComboBox.SelectedItem = item;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                SSIDList = new List<SSIDCh>();
            }
        }

        /// <summary>
        /// 周波数を周波数帯のラベル文字列に置換するメソッド
        /// </summary>
        /// <param name="freq"></param>
        /// <returns></returns>
        private string _SortFreq(uint freq)
        {
            // Frequencies in neither list, including 0, give an empty label. Every listed
            // channel's frequency is covered, so the empty label only appears for a current
            // connection with no frequency, or for the rescan entry when the list is empty.
            string disp_str = string.Empty;

            try
            {
                // The cases cover the same frequencies that getChannel knows, so any frequency
                // that has a channel also has a band label.
                switch (freq)
                {
                    case 2412000:
                    case 2417000:
                    case 2422000:
                    case 2427000:
                    case 2432000:
                    case 2437000:
                    case 2442000:
                    case 2447000:
                    case 2452000:
                    case 2457000:
                    case 2462000:
                    case 2467000:
                    case 2472000:
                    case 2484000:
                        disp_str = WLSDMonitor.Properties.Resources.SSIDComboBoxContent_2_4GHz;
                        break;
                    case 5170000:
                    case 5180000:
                    case 5190000:
                    case 5200000:
                    case 5210000:
                    case 5220000:
                    case 5230000:
                    case 5240000:
                    case 5260000:
                    case 5280000:
                    case 5300000:
                    case 5320000:
                    case 5500000:
                    case 5520000:
                    case 5540000:
                    case 5560000:
                    case 5580000:
                    case 5600000:
                    case 5620000:
                    case 5640000:
                    case 5660000:
                    case 5680000:
                    case 5700000:
                        disp_str = WLSDMonitor.Properties.Resources.SSIDComboBoxContent_5GHz;
                        break;
                }
            }
            catch
            {
                disp_str = string.Empty;
            }

            return disp_str;
        }

        /// <summary>
        /// SSIDリストの項目
        /// </summary>
        public class SSIDCh
        {
            /// <summary>
            /// チャンネル番号
            /// </summary>
            public string ssidKey { get; set; }
            /// <summary>
            /// SSID
            /// </summary>
            public string ssidValue { get; set; }
            /// <summary>
            /// 表示文字列
            /// </summary>
            public string ssidDisp { get; set; }
            /// <summary>
            /// 周波数帯(グループ名)
            /// </summary>
            public string ssidFreq { get; set; }
        }

    }
}
