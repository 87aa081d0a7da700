/*
 * Lets the user pick or type the network name and enter the network key for the card settings in
 * AddEyeSpecialMain.CardSpec. Construction scans the wireless interfaces through NativeWifi, lists
 * networks seen on accepted channels grouped by band, preselects the connected one, and appends an
 * Update entry that rescans when chosen. The key box shows asterisks while the real text lives in
 * networkKey, and three flags let the TextChanged handler skip changes the code makes itself. The
 * public _CheckSSID and _CheckAppNetworkKey show or clear error markers and return whether input
 * passes; _CheckSSID also stores the name in APPSSID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WLSDManagerLib.WLSDCard;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using WLSDMonitor.Forms.View;

using NativeWifi;
using System.Windows.Controls.Primitives;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// SSID_NetworkKey.xaml の相互作用ロジック
    /// </summary>
    public partial class SSID_NetworkKey : Page
    {
        /// <summary>
        /// SSIDリスト
        /// </summary>
        public static List<SSIDCh> SSIDList { get; set; }
        /// <summary>
        /// Set just before the code removes typed characters from the key box, so the TextChanged
        /// raised by that removal is cleared and skipped instead of being read as a user edit.
        /// </summary>
        private bool _RemoveFlg;
        /// <summary>
        /// Set just before the code writes asterisks or the plain key into the box; the next
        /// TextChanged sees it, clears it and returns without touching networkKey.
        /// </summary>
        private bool _InsertFlg;
        /// <summary>
        /// True while the key is shown in clear text; then the box text is itself the key and is
        /// copied as a whole instead of being tracked change by change.
        /// </summary>
        private bool _ShowFlg;

        public SSID_NetworkKey()
        {
            InitializeComponent();
            // _Init fills the SSID list and restores a stored key, so it has to run after
            // InitializeComponent has created the controls it uses.
            _Init();

            // Bindings on this page resolve against the shared card settings object, not against
            // the page.
            this.DataContext = AddEyeSpecialMain.CardSpec;

        }


        /// <summary>
        /// Manual entry swaps the visible input; _CheckSSID reads SSIDTextBox while this box is
        /// checked and the combo box selection otherwise.
        /// </summary>
        private void ManualSSIDCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SSIDTextBox.Visibility = System.Windows.Visibility.Visible;
            SSIDComboBox.Visibility = System.Windows.Visibility.Hidden;
        }

        private void ManualSSIDCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SSIDTextBox.Visibility = System.Windows.Visibility.Hidden;
            SSIDComboBox.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Shows the real key: the flag makes the handler skip the resulting TextChanged, and
        /// _ShowFlg then makes later edits copy the whole text into the key.
        /// </summary>
        private void ShowNetworkKeyCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            _InsertFlg = true;
            networkKeyTextBox.Text = AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
            _ShowFlg = true;
        }

        /// <summary>
        /// Hides the key again by replacing the text with one asterisk per key character, e.g. a
        /// 10-character key becomes ten asterisks; the flag keeps this assignment from being read
        /// as typing.
        /// </summary>
        private void ShowNetworkKeyCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _InsertFlg = true;
            networkKeyTextBox.Text = new string('*', AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY.Length);
            _InsertFlg = false;
            _ShowFlg = false;
        }

        /// <summary>
        /// Holds the name picked or typed, as last read by _CheckSSID, which is its only writer.
        /// </summary>
        string ssid = string.Empty;
        /// <summary>
        /// Real key while the box shows asterisks; _CheckAppNetworkKey validates this field, not
        /// the box text.
        /// </summary>
        string networkKey = string.Empty;
        /// <summary>
        /// Keeps networkKey in step with the box. In masked mode each TextChange is replayed on
        /// networkKey and any added characters are swapped for asterisks in the box; the result is
        /// then written to APPNETWORKKEY.
        /// </summary>
        private void networkKeyTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Each flag skips one TextChanged and is cleared where it is seen, so the next real
            // edit is processed normally.
            if (_RemoveFlg)
            {
                _RemoveFlg = false;
                return;
            }
            if (_InsertFlg)
            {
                _InsertFlg = false;
                return;
            }
            // In clear-text mode the box holds the key itself, so no masking or replaying is done.
            if (_ShowFlg)
            {
                networkKey = networkKeyTextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = networkKey;
                return;
            }
            int idx = networkKeyTextBox.CaretIndex;
            string txt = string.Empty;

            // A paste or a replaced selection can remove and add text in one change; the removal
            // is applied to networkKey first, then the insertion.
            foreach (TextChange d in e.Changes)
            {
                if (d.RemovedLength > 0)
                {
                    // Removing at least as many characters as the key holds, e.g. selecting all
                    // and deleting, empties the key without calling Remove.
                    if (d.RemovedLength >= networkKey.Length)
                    {
                        networkKey = string.Empty;
                    }
                    else
                    {
                        // The removed run begins at the change offset.
                        networkKey = networkKey.Remove(d.Offset, d.RemovedLength);
                    }
                }
                if (d.AddedLength > 0)
                {
                    // After an insertion the caret sits just past the added text, so subtracting
                    // its length gives the start of the new characters; e.g. caret 4 after typing
                    // one character gives index 3.
                    idx = networkKeyTextBox.CaretIndex - d.AddedLength;
                    if (idx < 0)
                    {
                        idx = 0;
                    }
                    // The box still shows the typed characters at this point, so they are read
                    // from it and inserted into the real key; with key "abc" shown as "***" and
                    // "d" typed at the end, networkKey becomes "abcd".
                    txt = networkKeyTextBox.Text.Substring(idx, d.AddedLength);
                    networkKey = networkKey.Insert(idx, txt);
                    // Two programmatic edits follow, removing the clear characters and inserting
                    // the same number of asterisks; each is preceded by its flag so its own
                    // TextChanged is skipped.
                    _RemoveFlg = true;
                    networkKeyTextBox.Text = networkKeyTextBox.Text.Remove(idx, d.AddedLength);
                    _InsertFlg = true;
                    networkKeyTextBox.Text = networkKeyTextBox.Text.Insert(idx, string.Empty.PadRight(d.AddedLength, '*'));
                    // Replacing Text moves the caret, so it is put back just after the new
                    // asterisks, at 4 in the example above.
                    networkKeyTextBox.CaretIndex = idx + d.AddedLength;

                }
            }
            // After each processed edit the card setting holds the same text as networkKey.
            AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = networkKey;
        }

        /// <summary>
        /// Reads the name from the text box or from the selected combo box item, depending on the
        /// manual check box, shows an error and returns false if it is empty, and otherwise stores
        /// it in APPSSID.
        /// </summary>
        public bool _CheckSSID()
        {
            // Marker and message are cleared first so an earlier failure is not left on screen
            // when this check passes.
            ErrFlgSSID.Visibility = Visibility.Hidden;
            ErrMessSSID.Text = string.Empty;
            ErrMessSSID.Visibility = Visibility.Hidden;

            string message = string.Empty;
            if (ManualSSIDCheckBox.IsChecked.Value)
            {
                ssid = SSIDTextBox.Text;
            }
            else
            {
                // No selection gives an empty name and so the not-empty error.
                SSIDCh select = (SSIDCh)SSIDComboBox.SelectedItem;
                if (select == null)
                {
                    ssid = "";
                }
                else
                {
                    ssid = select.ssidValue;
                }

            }
            // The trailing Update entry is a refresh command, not a network, so choosing it counts
            // as no SSID; the same holds if the typed name equals the Update text.
            if (ssid == Properties.Resources.Update)
            {
                ssid = "";
            }

            if (string.IsNullOrEmpty(ssid))
            {
                message = WLSDManagerLib.Properties.Resources.ValidationRule_NotEmpty;
                ErrFlgSSID.Visibility = Visibility.Visible;
                ErrMessSSID.Text = message;
                ErrMessSSID.Visibility = Visibility.Visible;
                return false;
            }
            AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.APPSSID = ssid;
            return true;
        }
        /// <summary>
        /// Checks networkKey rule by rule and stops at the first failure, showing its message: not
        /// empty, 8 to 63 characters, single-byte in Shift_JIS, and no whitespace. Nothing is
        /// written back here; the key was already stored by the TextChanged handler.
        /// </summary>
        public bool _CheckAppNetworkKey()
        {
            ErrFlgAPPNETWORKKEY.Visibility = Visibility.Hidden;
            ErrMessAPPNETWORKKEY.Text = string.Empty;
            ErrMessAPPNETWORKKEY.Visibility = Visibility.Hidden;

            if (string.IsNullOrEmpty(networkKey))
            {
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = WLSDManagerLib.Properties.Resources.ValidationRule_NotEmpty;
                ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            // Lengths count characters, e.g. "abcdefg" with 7 fails here and "abcdefgh" with 8
            // passes.
            if (networkKey.Length < 8)
            {
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue, 8);
                ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            if (networkKey.Length > 63)
            {
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue, 63);
                ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            // A character that Shift_JIS encodes with two bytes makes the byte count exceed the
            // length, so any full-width character fails here; e.g. a 9-character key holding one
            // such character counts 10 bytes.
            if (Encoding.GetEncoding("Shift_JIS").GetByteCount(networkKey) != networkKey.Length)
            {
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false; ;
            }
            // [^\S] matches any whitespace character, so "abc defgh" is rejected even though its
            // length and encoding pass.
            if (System.Text.RegularExpressions.Regex.IsMatch(networkKey, @"[^\S]"))
            {
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                ErrMessAPPNETWORKKEY.Text = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            return true;
        }

        /// <summary>
        /// SSID設定リストの取得
        /// </summary>
        private void _Init()
        {
            // A failure outside the per-interface scan, such as creating the WlanClient, reaches
            // the outer catch, which leaves an empty SSIDList, no items source on the combo box
            // and the stored key not restored.
            try 
            {
                SSIDComboBox.Items.Clear();
                SSIDCh cntlData = new SSIDCh();

                // SSIDList is static, so rebuilding it here replaces the list seen through the
                // property by every instance of the page.
                SSIDList = new List<SSIDCh>();

                WlanClient client = new WlanClient();
                try
                {
                    // With several interfaces, networks from all of them collect in one list,
                    // while cntlData keeps only the last interface's connection.
                    foreach (WlanClient.WlanInterface wlanIface in client.Interfaces)
                    {
                        wlanIface.Scan();

                        string ssidName = string.Empty;
                        try
                        {
                            // If reading the current connection fails, the name stays empty, and
                            // an empty name later skips the preselection.
                            Wlan.Dot11Ssid ssid = wlanIface.CurrentConnection.wlanAssociationAttributes.dot11Ssid;
                            ssidName = new string(Encoding.ASCII.GetChars(ssid.SSID, 0, (int)ssid.SSIDLength));
                        }
                        catch
                        {
                            ssidName = string.Empty;
                        }

                        int currentChannel = 0;
                        uint centFreq = 0;
                        // Takes the channel of the first BSS entry whose trimmed name equals the
                        // connected one; no match leaves channel 0.
                        foreach (Wlan.WlanBssEntry wlanBssEntry in wlanIface.GetNetworkBssList())
                        {
                            string netName = Encoding.ASCII.GetString(wlanBssEntry.dot11Ssid.SSID).TrimEnd('\0');
                            if (ssidName.Equals(netName))
                            {
                                centFreq = wlanBssEntry.chCenterFrequency;
                                currentChannel = getChannel(centFreq);
                                break;
                            }
                        }

                        // Describes the connected network in the same shape as the list items so
                        // it can be matched against them by channel text and name below.
                        cntlData = new SSIDCh
                        {
                            ssidKey = currentChannel.ToString(),
                            ssidValue = ssidName,
                            ssidDisp = ssidName + "(" + currentChannel.ToString() + "ch)",
                            ssidFreq = _SortFreq(centFreq)
                        };

                        // Each accepted BSS entry becomes its own item, so one network seen on
                        // several access points or interfaces can appear more than once.
                        foreach (Wlan.WlanBssEntry wlanBssEntry in wlanIface.GetNetworkBssList())
                        {
                            // Trailing zero characters are trimmed so names compare and display
                            // without padding.
                            string netName = Encoding.ASCII.GetString(wlanBssEntry.dot11Ssid.SSID);
                            netName = netName.TrimEnd('\0');
                            uint lcentFreq = wlanBssEntry.chCenterFrequency;
                            int channel = getChannel(lcentFreq);
                            // Entries with an empty name are skipped, and only channels 1 to 13
                            // and 36 to 48 are kept; getChannel returns 0 for an unlisted
                            // frequency, so such entries drop out, as do 14, 34 and channels from
                            // 52 up.
                            if (!string.IsNullOrEmpty(netName))
                            {
                                if ((channel >= 1 && channel <= 13) || (channel >= 36 && channel <= 48))
                                {
                                    System.Diagnostics.Debug.WriteLine(string.Format("{0},{1}", netName, channel));
                                    SSIDList.Add(new SSIDCh()
                                    {
                                        ssidKey = channel.ToString(),
                                        ssidValue = netName,
                                        ssidDisp = netName + "(" + channel.ToString() + "ch)",
                                        ssidFreq = _SortFreq(lcentFreq)
                                    });
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // A failure anywhere in the scan discards partial results: the list is emptied
                    // and the connection description blanked, so only the Update entry is shown
                    // and nothing is preselected.
                    cntlData = new SSIDCh()
                    {
                        ssidKey = string.Empty,
                        ssidValue = string.Empty,
                        ssidDisp = string.Empty,
                        ssidFreq = string.Empty,
                    };
                    SSIDList.Clear();
                }

                // Sorts by band label text, then by name; the band labels come from resources, so
                // their order follows those strings.
                SSIDList = SSIDList.OrderBy(l => l.ssidFreq).ThenBy(l => l.ssidValue).ToList();
                // The Update entry takes the band of the last item so it falls into the final
                // group at the end of the list; with an empty list its band is empty.
                SSIDList.Add(new SSIDCh
                {
                    ssidKey = null,
                    ssidValue = Properties.Resources.Update,
                    ssidDisp = Properties.Resources.Update,
                    ssidFreq = SSIDList.Count > 0 ? SSIDList.Last().ssidFreq : string.Empty,
                });
                // Grouping by ssidFreq gives one group per band label in the combo box.
                ListCollectionView llCollection = new ListCollectionView(SSIDList);
                llCollection.GroupDescriptions.Add(new PropertyGroupDescription("ssidFreq"));
                SSIDComboBox.ItemsSource = llCollection;

                // Preselects the connected network only when both its channel text and name are
                // set; e.g. key "6" and name "Office" selects the first item with channel 6 and
                // that name. A channel outside the kept ranges has no matching item, so nothing is
                // selected.
                if (!string.IsNullOrEmpty(cntlData.ssidKey) && !string.IsNullOrEmpty(cntlData.ssidValue))
                {

                    foreach (SSIDCh sp in SSIDComboBox.ItemsSource)
                    {
                        if (cntlData.ssidKey.Equals(sp.ssidKey))
                        {
                            if (cntlData.ssidValue.Equals(sp.ssidValue))
                            {
                                SSIDComboBox.SelectedItem = sp;
                                break;
                            }
                        }
                    }
                }

                // Restores a key already stored in the card settings into networkKey; the flag
                // makes the next TextChanged be skipped instead of replayed as typing.
                if (AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY.Length > 0)
                {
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
        /// Maps a centre frequency value to a channel number, e.g. 2437000 to 6 and 5180000 to 36;
        /// any value not listed returns 0.
        /// </summary>
        private int getChannel(uint centFreq)
        {
            int ch = 0;

            switch (centFreq)
            {
                case 2422000:
                    ch = 3;
                    break;
                case 2427000:
                    ch = 4;
                    break;
                case 2432000:
                    ch = 5;
                    break;
                case 2437000:
                    ch = 6;
                    break;
                case 2442000:
                    ch = 7;
                    break;
                case 2447000:
                    ch = 8;
                    break;
                case 2452000:
                    ch = 9;
                    break;
                case 2457000:
                    ch = 10;
                    break;
                case 2462000:
                    ch = 11;
                    break;
                case 2467000:
                    ch = 12;
                    break;
                case 2472000:
                    ch = 13;
                    break;
                case 2412000:
                    ch = 1;
                    break;
                case 2417000:
                    ch = 2;
                    break;
                case 2484000:
                    ch = 14;
                    break;
                case 5180000:
                    ch = 36;
                    break;
                case 5200000:
                    ch = 40;
                    break;
                case 5220000:
                    ch = 44;
                    break;
                case 5240000:
                    ch = 48;
                    break;
                case 5260000:
                    ch = 52;
                    break;
                case 5280000:
                    ch = 56;
                    break;
                case 5300000:
                    ch = 60;
                    break;
                case 5320000:
                    ch = 64;
                    break;
                case 5500000:
                    ch = 100;
                    break;
                case 5520000:
                    ch = 104;
                    break;
                case 5540000:
                    ch = 108;
                    break;
                case 5560000:
                    ch = 112;
                    break;
                case 5580000:
                    ch = 116;
                    break;
                case 5600000:
                    ch = 120;
                    break;
                case 5620000:
                    ch = 124;
                    break;
                case 5640000:
                    ch = 128;
                    break;
                case 5660000:
                    ch = 132;
                    break;
                case 5680000:
                    ch = 136;
                    break;
                case 5700000:
                    ch = 140;
                    break;
                case 5170000:
                    ch = 34;
                    break;
                case 5190000:
                    ch = 38;
                    break;
                case 5210000:
                    ch = 42;
                    break;
                case 5230000:
                    ch = 46;
                    break;
            }
            return ch;
        }

        /// <summary>
        /// SSID選択イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SSIDComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking the Update entry rescans; picking a network needs no action here because
            // _CheckSSID reads the selection later.
            ComboBox cbox = (ComboBox)sender;
            SSIDCh sp = (SSIDCh)cbox.SelectedItem;
            if (sp == null)
            {
                return;
            }
            if (sp.ssidValue == Properties.Resources.Update)
            {
                _SSIDComboBox_Update();
            }
        }

        /// <summary>
        /// SSID設定リストの取得
        /// </summary>
        private void _SSIDComboBox_Update()
        {
            // Repeats the _Init scan and list building, but without clearing Items first and
            // without restoring the network key; setting the new ItemsSource replaces the old
            // list, including the Update entry that was just picked.
            try
            {
                SSIDCh cntlData = new SSIDCh();

                SSIDList = new List<SSIDCh>();

                WlanClient client = new WlanClient();
                try
                {
                    foreach (WlanClient.WlanInterface wlanIface in client.Interfaces)
                    {
                        wlanIface.Scan();

                        string ssidName = string.Empty;
                        try
                        {
                            Wlan.Dot11Ssid ssid = wlanIface.CurrentConnection.wlanAssociationAttributes.dot11Ssid;
                            ssidName = new string(Encoding.ASCII.GetChars(ssid.SSID, 0, (int)ssid.SSIDLength));
                        }
                        catch
                        {
                            ssidName = string.Empty;
                        }

                        int currentChannel = 0;
                        uint centFreq = 0;
                        foreach (Wlan.WlanBssEntry wlanBssEntry in wlanIface.GetNetworkBssList())
                        {
                            string netName = Encoding.ASCII.GetString(wlanBssEntry.dot11Ssid.SSID).TrimEnd('\0');
                            if (ssidName.Equals(netName))
                            {
                                centFreq = wlanBssEntry.chCenterFrequency;
                                currentChannel = getChannel(centFreq);
                                break;
                            }
                        }

                        cntlData = new SSIDCh
                        {
                            ssidKey = currentChannel.ToString(),
                            ssidValue = ssidName,
                            ssidDisp = ssidName + "(" + currentChannel.ToString() + "ch)",
                            ssidFreq = _SortFreq(centFreq)
                        };

                        foreach (Wlan.WlanBssEntry wlanBssEntry in wlanIface.GetNetworkBssList())
                        {
                            string netName = Encoding.ASCII.GetString(wlanBssEntry.dot11Ssid.SSID);
                            netName = netName.TrimEnd('\0');
                            uint lcentFreq = wlanBssEntry.chCenterFrequency;
                            int channel = getChannel(lcentFreq);
                            if (!string.IsNullOrEmpty(netName))
                            {
                                if ((channel >= 1 && channel <= 13) || (channel >= 36 && channel <= 48))
                                {
                                    System.Diagnostics.Debug.WriteLine(string.Format("{0},{1}", netName, channel));
                                    SSIDList.Add(new SSIDCh()
                                    {
                                        ssidKey = channel.ToString(),
                                        ssidValue = netName,
                                        ssidDisp = netName + "(" + channel.ToString() + "ch)",
                                        ssidFreq = _SortFreq(lcentFreq)
                                    });
                                }
                            }
                        }
                    }
                }
                catch 
                {
                    // As in _Init, a scan failure leaves only the Update entry and no
                    // preselection.
                    cntlData = new SSIDCh()
                    {
                        ssidKey = string.Empty,
                        ssidValue = string.Empty,
                        ssidDisp = string.Empty,
                        ssidFreq = string.Empty,
                    };
                    SSIDList.Clear();
                }

                SSIDList = SSIDList.OrderBy(l => l.ssidFreq).ThenBy(l => l.ssidValue).ToList();
                SSIDList.Add(new SSIDCh
                {
                    ssidKey = null,
                    ssidValue = Properties.Resources.Update,
                    ssidDisp = Properties.Resources.Update,
                    ssidFreq = SSIDList.Count > 0 ? SSIDList.Last().ssidFreq : string.Empty,
                });
                ListCollectionView llCollection = new ListCollectionView(SSIDList);
                llCollection.GroupDescriptions.Add(new PropertyGroupDescription("ssidFreq"));
                SSIDComboBox.ItemsSource = llCollection;

                if (!string.IsNullOrEmpty(cntlData.ssidKey) && !string.IsNullOrEmpty(cntlData.ssidValue))
                {

                    foreach (SSIDCh sp in SSIDComboBox.ItemsSource)
                    {
                        if (cntlData.ssidKey.Equals(sp.ssidKey))
                        {
                            if (cntlData.ssidValue.Equals(sp.ssidValue))
                            {
                                SSIDComboBox.SelectedItem = sp;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // If the failure comes before the new ItemsSource is set, the combo box keeps its
                // previous items while SSIDList becomes empty.
                SSIDList = new List<SSIDCh>();
            }
        }
        /// <summary>
        /// Returns the 2.4 GHz or 5 GHz label from resources for exactly the frequencies getChannel
        /// lists, and an empty string for any other value.
        /// </summary>
        private string _SortFreq(uint freq)
        {
            string frqstr = string.Empty;
            try
            {
                // Matches on the decimal text of the value, e.g. 2437000 gives "2437000" and so
                // the 2.4 GHz label.
                switch (freq.ToString())
                {
                    case "2412000":
                    case "2417000":
                    case "2422000":
                    case "2427000":
                    case "2432000":
                    case "2437000":
                    case "2442000":
                    case "2447000":
                    case "2452000":
                    case "2457000":
                    case "2462000":
                    case "2467000":
                    case "2472000":
                    case "2484000":
                        frqstr = Properties.Resources.SSIDComboBoxContent_2_4GHz;
                        break;
                    case "5170000":
                    case "5180000":
                    case "5190000":
                    case "5200000":
                    case "5210000":
                    case "5220000":
                    case "5230000":
                    case "5240000":
                    case "5260000":
                    case "5280000":
                    case "5300000":
                    case "5320000":
                    case "5500000":
                    case "5520000":
                    case "5540000":
                    case "5560000":
                    case "5580000":
                    case "5600000":
                    case "5620000":
                    case "5640000":
                    case "5660000":
                    case "5680000":
                    case "5700000":
                        frqstr = Properties.Resources.SSIDComboBoxContent_5GHz;
                        break;
                    default:
                        break;
                }
            }
            catch
            {
                frqstr = string.Empty;
            }
            return frqstr;
        }

        /// <summary>
        /// One combo box entry: ssidKey is the channel as text, ssidValue the network name,
        /// ssidDisp the shown text such as "name(6ch)", and ssidFreq the band label used for
        /// sorting and grouping. The Update entry has a null key and the Update text as its name.
        /// </summary>
        public class SSIDCh
        {
            public string ssidKey { get; set; }
            public string ssidValue { get; set; }
            public string ssidDisp { get; set; }
            public string ssidFreq { get; set; }
        }
    }
}
