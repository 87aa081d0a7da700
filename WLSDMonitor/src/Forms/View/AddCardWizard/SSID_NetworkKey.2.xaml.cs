/*
 * Wizard page where the user picks the card's SSID, either from a scanned list or typed by hand,
 * and enters its network key; both are written into AddCardMain.CardSpec's CONFIG. The list is
 * built by scanning each Wi-Fi interface with NativeWifi and keeping named networks on known 2.4
 * GHz channels. Those entries are sorted, an Update entry that rescans when chosen is appended,
 * and the currently connected network is preselected. The key box shows asterisks while the real
 * key is kept in networkKey, and the flag fields tell the TextChanged handler which text changes
 * come from the code itself. _CheckSSID and _CheckAppNetworkKey are public checks that show errors
 * on the page and return false on the first rule broken.
 */
using NativeWifi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WLSDManagerLib;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    /// <summary>
    /// SSID_NetworkKey.xaml の相互作用ロジック
    /// </summary>
    public partial class SSID_NetworkKey : Page
    {
        public Dictionary<String, String> ssidsDic { get; set; }
        public Dictionary<String, String> connectingDic { get; set; }
        /// <summary>
        /// Shared by all instances of the page; each scan replaces it with a new list, which the
        /// combo box then shows through a ListCollectionView.
        /// </summary>
        public static List<SSIDCh> SSIDList { get; set; }
        /// <summary>
        /// One combo box entry: ssidKey is the channel number as text, ssidValue the SSID and
        /// ssidDisp the shown text. For example, SSID Office on 2437000 gives "6", "Office" and
        /// "Office(6ch)". The Update entry has a null key and the Update resource text as both
        /// value and display.
        /// </summary>
        public class SSIDCh
        {
            public String ssidKey { get; set; }
            public String ssidValue { get; set; }
            public String ssidDisp { get; set; }
        }

        private string ssid = String.Empty;
        /// <summary>
        /// The real key being entered; the text box holds only asterisks unless the key is shown,
        /// so validation reads this field rather than the box.
        /// </summary>
        private string networkKey = String.Empty;
        /// <summary>
        /// Set just before the code removes typed characters from the text box, so the TextChanged
        /// that follows is ignored and the flag is cleared.
        /// </summary>
        private bool _RemoveFlg = false;
        /// <summary>
        /// Same role as _RemoveFlg for code that writes new text into the box, either asterisks or
        /// the revealed key; the next TextChanged clears it.
        /// </summary>
        private bool _InsertFlg = false;
        /// <summary>
        /// True while the key is shown in plain text; TextChanged then copies the box text straight
        /// into networkKey and the config.
        /// </summary>
        private bool _ShowFlg = false;

        public SSID_NetworkKey()
        {
            // The controls must exist before _Init fills the combo box and reads the saved key;
            // the DataContext is set only afterwards.
            InitializeComponent();
            _Init();
            DataContext = AddCardMain.CardSpec;
        }

        private void ManualSSIDCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.SSIDTextBox.Visibility = Visibility.Visible;
            this.SSIDComboBox.Visibility = Visibility.Hidden;
        }

        private void ManualSSIDCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.SSIDTextBox.Visibility = Visibility.Hidden;
            this.SSIDComboBox.Visibility = Visibility.Visible;
        }

        private void ShowNetworkKeyCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The assignment below raises TextChanged, which this flag makes the handler skip.
            // _ShowFlg is set only after it, so the revealed key is not copied back as input.
            _InsertFlg = true;
            this.networkKeyTextBox.Text = AddCardMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
            _ShowFlg = true;
        }

        private void ShowNetworkKeyCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _InsertFlg = true;
            // Masks again with one asterisk per key character, so a 10-character key becomes 10
            // asterisks; the flag suppresses the handling of this change.
            this.networkKeyTextBox.Text = new String('*', AddCardMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY.Length);
            _InsertFlg = false;
            _ShowFlg = false;
        }

        private void networkKeyTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Branches run in priority order. Changes made by the code itself are consumed first,
            // each flag being cleared by the change it guards; then comes plain-text mode, then
            // masked typing.
            if (_RemoveFlg)
            {
                _RemoveFlg = false;
            }
            else if (_InsertFlg)
            {
                _InsertFlg = false;
            }
            else if (_ShowFlg)
            {
                this.networkKey = this.networkKeyTextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = networkKey;
            }
            // 入力時
            else
            {
                // Masked typing: each change is applied to networkKey at the same position, and
                // typed characters in the box are swapped for asterisks.
                int iStart = this.networkKeyTextBox.CaretIndex;
                String inputText = String.Empty;

                foreach (TextChange textchange in e.Changes)
                {
                    //Delete
                    if (textchange.RemovedLength > 0)
                    {
                        // A removal as long as the key, such as select all and delete, clears it.
                        // Otherwise the same span is cut from the real key, since the box and the
                        // key have equal length.
                        if (textchange.RemovedLength >= networkKey.Length)
                            networkKey = String.Empty;
                        else
                            networkKey = networkKey.Remove(textchange.Offset, textchange.RemovedLength);

                    }

                    //Add
                    if (textchange.AddedLength > 0)
                    {
                        // After typing, the caret sits just past the new text, so its start is the
                        // caret minus the added length. Example: key abc shown as ***, typing d at
                        // the end gives caret 4, start 3 and key abcd.
                        iStart = networkKeyTextBox.CaretIndex - textchange.AddedLength;
                        if (iStart < 0) iStart = 0;

                        inputText = networkKeyTextBox.Text.Substring(iStart, textchange.AddedLength);
                        networkKey = networkKey.Insert(iStart, inputText);

                        // Both assignments below raise TextChanged inside this handler. Each flag
                        // is set right before its edit, so the nested call only clears it. In the
                        // example the box goes from ***d to *** to ****.
                        _RemoveFlg = true;
                        networkKeyTextBox.Text = networkKeyTextBox.Text.Remove(iStart, textchange.AddedLength);
                        _InsertFlg = true;
                        networkKeyTextBox.Text = networkKeyTextBox.Text.Insert(iStart, String.Empty.PadRight(textchange.AddedLength, '*'));

                        // Replacing Text moves the caret, so it is put back just after the
                        // inserted asterisks.
                        networkKeyTextBox.CaretIndex = iStart + textchange.AddedLength;
                    }
                }

                // Stored after all changes, so the config holds the real key and not the masked
                // text.
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = networkKey;
            }
        }

        /// <summary>
        /// Validates the SSID and shows or clears its error marks; on success it writes the SSID to
        /// APPSSID. Returns false when the SSID is empty.
        /// </summary>
        public bool _CheckSSID()
        {
            this.ErrFlgSSID.Visibility = Visibility.Hidden;
            this.ErrMessSSID.Text = String.Empty;
            this.ErrMessSSID.Visibility = Visibility.Hidden;

            String ErrMessage = String.Empty;
            bool isManualSSIDCheckBox = ManualSSIDCheckBox.IsChecked.Value;
            if (isManualSSIDCheckBox)
            {
                ssid = this.SSIDTextBox.Text;
            }
            else
            {
                // No selection, for example when nothing was preselected, counts as an empty SSID.
                SSIDCh selectedSSIDCh = (SSIDCh)(this.SSIDComboBox.SelectedItem);
                this.ssid = selectedSSIDCh == null ? "" : selectedSSIDCh.ssidValue;
            }
            // The Update entry is not an SSID, so choosing it fails as empty.
            if (ssid == Properties.Resources.Update)
            {
                ssid = "";
            }


            if (String.IsNullOrEmpty(ssid))
            {
                ErrMessage = WLSDManagerLib.Properties.Resources.ValidationRule_NotEmpty;
                this.ErrFlgSSID.Visibility = Visibility.Visible;
                this.ErrMessSSID.Text = ErrMessage;
                this.ErrMessSSID.Visibility = Visibility.Visible;
                return false;
            }

            AddCardMain.CardSpec.WLSDCardSetting.CONFIG.APPSSID = ssid;
            
            return true;
        }

        /// <summary>
        /// Checks networkKey, the real key, in this order: not empty, 8 to 63 characters, one
        /// Shift_JIS byte per character, no whitespace. The first failing rule shows its message
        /// and returns false. Nothing is written to the config here, since TextChanged already
        /// stores the key.
        /// </summary>
        public bool _CheckAppNetworkKey()
        {
            this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Hidden;
            this.ErrMessAPPNETWORKKEY.Text = String.Empty;
            this.ErrMessAPPNETWORKKEY.Visibility = Visibility.Hidden;

            if (String.IsNullOrEmpty(networkKey))
            {
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                this.ErrMessAPPNETWORKKEY.Text = WLSDManagerLib.Properties.Resources.ValidationRule_NotEmpty;
                this.ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            if (networkKey.Length < 8)
            {
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                this.ErrMessAPPNETWORKKEY.Text = String.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue, 8);
                this.ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            if (networkKey.Length > 63)
            {
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                this.ErrMessAPPNETWORKKEY.Text = String.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue, 63);
                this.ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            // A byte count equal to the character count means every character is single-byte in
            // Shift_JIS, so full-width characters such as kanji fail here.
            var sjisEnc = System.Text.Encoding.GetEncoding("Shift_JIS");
            var count = sjisEnc.GetByteCount(networkKey);
            if (count != networkKey.Length)
            {
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                this.ErrMessAPPNETWORKKEY.Text = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                this.ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            // [^\S] matches any whitespace character, so keys containing spaces or tabs are
            // rejected.
            if (System.Text.RegularExpressions.Regex.IsMatch(networkKey, @"[^\S]"))
            {
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                this.ErrMessAPPNETWORKKEY.Text = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                this.ErrMessAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills the SSID combo box from a Wi-Fi scan, preselects the connected network and loads
        /// any saved network key into networkKey.
        /// </summary>
        private void _Init() 
        {
            try
            {
                // Holds the connected network of the last interface seen. With no interfaces its
                // key stays null, so nothing is preselected.
                var setSSID = new SSIDCh();
                SSIDList = new List<SSIDCh>();

                //Wi-Fi情報を取得する
                WlanClient wlan1 = new WlanClient();

                try
                {
                    foreach (WlanClient.WlanInterface wlanIface in wlan1.Interfaces)
                    {
                        wlanIface.Scan();

                        //現在の接続状態を取得
                        // The connected SSID is cut to SSIDLength, while scanned entries below are
                        // trimmed of trailing NULs, so both compare in the same form.
                        // When the interface is not connected, it stays empty and nothing is preselected.
                        string networkSsid = String.Empty;
                        try
                        {
                            Wlan.Dot11Ssid ssid2 = wlanIface.CurrentConnection.wlanAssociationAttributes.dot11Ssid;
                            networkSsid = new string(System.Text.Encoding.ASCII.GetChars(ssid2.SSID, 0, (int)ssid2.SSIDLength));
                        }
                        catch
                        {
                        }
                        int intChannel = 0;
                        // Finds the channel of the first BSS entry whose SSID matches the
                        // connected one. When none matches, the channel stays 0 and the
                        // preselection below finds nothing, since listed entries never have
                        // channel 0.
                        Wlan.WlanBssEntry[] networks = wlanIface.GetNetworkBssList();
                        foreach (Wlan.WlanBssEntry network in networks)
                        {
                            if (!networkSsid.Equals(System.Text.Encoding.ASCII.GetString(network.dot11Ssid.SSID).TrimEnd((char)0)))
                            {
                                continue;
                            }
                            intChannel = getChannel(network.chCenterFrequency);
                            break;
                        }
                        setSSID = new SSIDCh { ssidKey = intChannel.ToString(), ssidValue = networkSsid, ssidDisp = networkSsid + "(" + intChannel.ToString() + "ch)" };

                        Wlan.WlanBssEntry[] Btnetworks = wlanIface.GetNetworkBssList();
                        // Each BSS entry with a name and a known channel is added, so an SSID
                        // heard from several access points appears once per entry.
                        foreach (Wlan.WlanBssEntry Btnetwork in Btnetworks)
                        {
                            // SSID
                            String strSsid = System.Text.Encoding.ASCII.GetString(Btnetwork.dot11Ssid.SSID);

                            // 最後尾の(0x00)を削除する
                            strSsid = strSsid.TrimEnd((char)0);

                            // Channel
                            uint intCentFreq = Btnetwork.chCenterFrequency;
                            int intChannel2 = getChannel(intCentFreq);
                            if (String.IsNullOrEmpty(strSsid))
                            {
                                continue;
                            }
                            if (intChannel2 != 0)
                            {
                                SSIDList.Add(new SSIDCh { ssidKey = intChannel2.ToString(), ssidValue = strSsid, ssidDisp = strSsid + "(" + intChannel2.ToString() + "ch)" });
                            }
                        }
                    }
                }
                catch
                {
                    // Any WLAN failure drops the partial list and the preselection; the combo box
                    // then holds only the Update entry.
                    setSSID = new SSIDCh { ssidKey = String.Empty, ssidValue = String.Empty, ssidDisp = String.Empty };
                    SSIDList.Clear();
                }

                // Sorted by SSID, with the Update entry appended afterwards so it always stays
                // last.
                SSIDList = SSIDList.OrderBy(l => l.ssidValue).ToList();
                SSIDList.Add(new SSIDCh { ssidKey = null, ssidValue = Properties.Resources.Update, ssidDisp = Properties.Resources.Update });

                ListCollectionView list = new ListCollectionView(SSIDList);
                this.SSIDComboBox.ItemsSource = list;

                // An unconnected interface gives key "0" and an empty value, which skips this
                // search. A match needs both the channel and the SSID to be equal.
                if (!String.IsNullOrEmpty(setSSID.ssidKey) && !String.IsNullOrEmpty(setSSID.ssidValue))
                {
                    foreach (SSIDCh chenl in this.SSIDComboBox.ItemsSource)
                    {
                        if (setSSID.ssidKey.Equals(chenl.ssidKey) && setSSID.ssidValue.Equals(chenl.ssidValue))
                        {
                            this.SSIDComboBox.SelectedItem = chenl;
                            break;
                        }
                    }
                }
                // A key saved earlier becomes the real key here. _InsertFlg makes the next
                // TextChanged skip instead of treating that text as typed input.
                if (AddCardMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY.Length > 0)
                {
                    networkKey = AddCardMain.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
                    _InsertFlg = true;
                }
            }
            catch (Exception)
            {
                SSIDList = new List<SSIDCh>();
            }
        }

        /// <summary>
        /// Maps a 2.4 GHz center frequency in kHz, as NativeWifi reports it, to channels 1 to 14;
        /// for example, 2437000 gives 6. Any other value returns 0, which keeps that network out of
        /// the list.
        /// </summary>
        private int getChannel(uint centFreq)
        {
            int intChannel = 0;

            switch (centFreq)
            {
                case 2412000:
                    intChannel = 1;
                    break;
                case 2417000:
                    intChannel = 2;
                    break;
                case 2422000:
                    intChannel = 3;
                    break;
                case 2427000:
                    intChannel = 4;
                    break;
                case 2432000:
                    intChannel = 5;
                    break;
                case 2437000:
                    intChannel = 6;
                    break;
                case 2442000:
                    intChannel = 7;
                    break;
                case 2447000:
                    intChannel = 8;
                    break;
                case 2452000:
                    intChannel = 9;
                    break;
                case 2457000:
                    intChannel = 10;
                    break;
                case 2462000:
                    intChannel = 11;
                    break;
                case 2467000:
                    intChannel = 12;
                    break;
                case 2472000:
                    intChannel = 13;
                    break;
                case 2484000:
                    intChannel = 14;
                    break;
            }
            return intChannel;
        }

        /// <summary>
        /// Reacts only to the Update entry, which triggers a rescan; it returns at once when
        /// nothing is selected.
        /// </summary>
        private void SSIDComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SSIDCh currentSSIDCh = (SSIDCh)((ComboBox)sender).SelectedItem;
            if (currentSSIDCh == null)
            {
                return;
            }

            if (currentSSIDCh.ssidValue == Properties.Resources.Update)
            {
                _SSIDComboBox_Update();
                return;
            }
        }

        /// <summary>
        /// Repeats the scan, sorting and preselection of _Init to rebuild the combo box, but leaves
        /// networkKey and the flags untouched.
        /// </summary>
        private void _SSIDComboBox_Update() 
        {
            try
            {
                var setSSID = new SSIDCh();
                SSIDList = new List<SSIDCh>();

                //Wi-Fi情報を取得する
                WlanClient wlan1 = new WlanClient();

                try
                {
                    foreach (WlanClient.WlanInterface wlanIface in wlan1.Interfaces)
                    {
                        wlanIface.Scan();

                        //現在の接続状態を取得
                        string networkSsid = String.Empty;
                        try
                        {
                            Wlan.Dot11Ssid ssid2 = wlanIface.CurrentConnection.wlanAssociationAttributes.dot11Ssid;
                            networkSsid = new string(System.Text.Encoding.ASCII.GetChars(ssid2.SSID, 0, (int)ssid2.SSIDLength));
                        }
                        catch
                        {
                        }
                        int intChannel = 0;
                        Wlan.WlanBssEntry[] networks = wlanIface.GetNetworkBssList();
                        foreach (Wlan.WlanBssEntry network in networks)
                        {
                            // Compared the same way as in _Init; the first matching entry decides
                            // the channel used for preselection.
                            if (!networkSsid.Equals(System.Text.Encoding.ASCII.GetString(network.dot11Ssid.SSID).TrimEnd((char)0)))
                            {
                                continue;
                            }
                            intChannel = getChannel(network.chCenterFrequency);
                            break;
                        }
                        setSSID = new SSIDCh { ssidKey = intChannel.ToString(), ssidValue = networkSsid, ssidDisp = networkSsid + "(" + intChannel.ToString() + "ch)" };

                        Wlan.WlanBssEntry[] Btnetworks = wlanIface.GetNetworkBssList();
                        foreach (Wlan.WlanBssEntry Btnetwork in Btnetworks)
                        {
                            // SSID
                            String strSsid = System.Text.Encoding.ASCII.GetString(Btnetwork.dot11Ssid.SSID);

                            // 最後尾の(0x00)を削除する
                            strSsid = strSsid.TrimEnd((char)0);

                            // Channel
                            uint intCentFreq = Btnetwork.chCenterFrequency;
                            int intChannel2 = getChannel(intCentFreq);

                            if (String.IsNullOrEmpty(strSsid))
                            {
                                continue;
                            }

                            if (intChannel2 != 0)
                            {
                                SSIDList.Add(new SSIDCh { ssidKey = intChannel2.ToString(), ssidValue = strSsid, ssidDisp = strSsid + "(" + intChannel2.ToString() + "ch)" });
                            }
                        }
                    }
                }
                catch
                {
                    setSSID = new SSIDCh { ssidKey = String.Empty, ssidValue=String.Empty, ssidDisp=String.Empty };
                    SSIDList.Clear();
                }

                SSIDList = SSIDList.OrderBy(l => l.ssidValue).ToList();
                SSIDList.Add(new SSIDCh { ssidKey = null, ssidValue = Properties.Resources.Update, ssidDisp = Properties.Resources.Update });

                ListCollectionView list = new ListCollectionView(SSIDList);
                this.SSIDComboBox.ItemsSource = list;

                if (!String.IsNullOrEmpty(setSSID.ssidKey) && !String.IsNullOrEmpty(setSSID.ssidValue))
                {
                    foreach (SSIDCh chenl in this.SSIDComboBox.ItemsSource)
                    {
                        if (setSSID.ssidKey.Equals(chenl.ssidKey) && setSSID.ssidValue.Equals(chenl.ssidValue))
                        {
                            this.SSIDComboBox.SelectedItem = chenl;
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
    }
}
