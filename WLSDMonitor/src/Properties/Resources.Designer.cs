namespace WLSDMonitor.Properties {
    
    
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラス。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder というツールが ResGen
    // または Visual Studio のようなツールを使って .resx ファイルから自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスによって使用されるキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WLSDMonitor.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべてのリソース検索の
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   System.Drawing.Icon 型のローカライズされたリソースを検索します。
        /// </summary>
        public static global::System.Drawing.Icon _32x32 {
            get {
                object obj = ResourceManager.GetObject("32x32", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static string AddCardWizardDescriptionContent_AppName {
            get {
                return ResourceManager.GetString("AddCardWizardDescriptionContent_AppName", resourceCulture);
            }
        }
        
        public static string AddCardWizardDescriptionContent_CardDescription {
            get {
                return ResourceManager.GetString("AddCardWizardDescriptionContent_CardDescription", resourceCulture);
            }
        }
        
        public static string AddCardWizardDescriptionContent_CardDescription_Simple {
            get {
                return ResourceManager.GetString("AddCardWizardDescriptionContent_CardDescription_Simple", resourceCulture);
            }
        }
        
        public static string AddCardWizardDescriptionContent_Check {
            get {
                return ResourceManager.GetString("AddCardWizardDescriptionContent_Check", resourceCulture);
            }
        }
        
        public static string AddCardWizardDescriptionContent_DNSServer {
            get {
                return ResourceManager.GetString("AddCardWizardDescriptionContent_DNSServer", resourceCulture);
            }
        }
        
        public static string AddCardWizardDescriptionContent_Insert {
            get {
                return ResourceManager.GetString("AddCardWizardDescriptionContent_Insert", resourceCulture);
            }
        }
        
        public static string AddCardWizardDescriptionContent_IPAddress {
            get {
                return ResourceManager.GetString("AddCardWizardDescriptionContent_IPAddress", resourceCulture);
            }
        }
        
        public static string AddCardWizardDescriptionContent_MacAddress {
            get {
                return ResourceManager.GetString("AddCardWizardDescriptionContent_MacAddress", resourceCulture);
            }
        }
        
        public static string AddCardWizardDescriptionContent_MacAddressResult_Failed {
            get {
                return ResourceManager.GetString("AddCardWizardDescriptionContent_MacAddressResult_Failed", resourceCulture);
            }
        }
        
        public static string AddCardWizardDescriptionContent_MacAddressResult_Success {
            get {
                return ResourceManager.GetString("AddCardWizardDescriptionContent_MacAddressResult_Success", resourceCulture);
            }
        }
        
        public static string AddCardWizardDescriptionContent_SelectDrive {
            get {
                return ResourceManager.GetString("AddCardWizardDescriptionContent_SelectDrive", resourceCulture);
            }
        }
        
        public static string AddCardWizardDescriptionContent_SSID_NetworkKey {
            get {
                return ResourceManager.GetString("AddCardWizardDescriptionContent_SSID_NetworkKey", resourceCulture);
            }
        }
        
        public static string AddCardWizardDescriptionContent_Start {
            get {
                return ResourceManager.GetString("AddCardWizardDescriptionContent_Start", resourceCulture);
            }
        }

        public static string AddCardWizardDescriptionContent_Start_DispAdvanceMode {
            get {
                return ResourceManager.GetString("AddCardWizardDescriptionContent_Start_DispAdvanceMode", resourceCulture);
            }
        }
        
        public static string AddCardWizardOutlineContent_AppName {
            get {
                return ResourceManager.GetString("AddCardWizardOutlineContent_AppName", resourceCulture);
            }
        }
        
        public static string AddCardWizardOutlineContent_CardDescription {
            get {
                return ResourceManager.GetString("AddCardWizardOutlineContent_CardDescription", resourceCulture);
            }
        }
        
        public static string AddCardWizardOutlineContent_CardDescription_Simple {
            get {
                return ResourceManager.GetString("AddCardWizardOutlineContent_CardDescription_Simple", resourceCulture);
            }
        }
        
        public static string AddCardWizardOutlineContent_Check {
            get {
                return ResourceManager.GetString("AddCardWizardOutlineContent_Check", resourceCulture);
            }
        }
        
        public static string AddCardWizardOutlineContent_DNSServer {
            get {
                return ResourceManager.GetString("AddCardWizardOutlineContent_DNSServer", resourceCulture);
            }
        }
        
        public static string AddCardWizardOutlineContent_Insert {
            get {
                return ResourceManager.GetString("AddCardWizardOutlineContent_Insert", resourceCulture);
            }
        }
        
        public static string AddCardWizardOutlineContent_IPAddress {
            get {
                return ResourceManager.GetString("AddCardWizardOutlineContent_IPAddress", resourceCulture);
            }
        }
        
        public static string AddCardWizardOutlineContent_MacAddress {
            get {
                return ResourceManager.GetString("AddCardWizardOutlineContent_MacAddress", resourceCulture);
            }
        }
        
        public static string AddCardWizardOutlineContent_MacAddressResult {
            get {
                return ResourceManager.GetString("AddCardWizardOutlineContent_MacAddressResult", resourceCulture);
            }
        }
        
        public static string AddCardWizardOutlineContent_SelectDrive {
            get {
                return ResourceManager.GetString("AddCardWizardOutlineContent_SelectDrive", resourceCulture);
            }
        }
        
        public static string AddCardWizardOutlineContent_SSID_NetworkKey {
            get {
                return ResourceManager.GetString("AddCardWizardOutlineContent_SSID_NetworkKey", resourceCulture);
            }
        }
        
        public static string AddCardWizardOutlineContent_Start {
            get {
                return ResourceManager.GetString("AddCardWizardOutlineContent_Start", resourceCulture);
            }
        }
        
        public static string AddCardWizardSSIDPictureContent {
            get {
                return ResourceManager.GetString("AddCardWizardSSIDPictureContent", resourceCulture);
            }
        }
        
        public static string AddCardWizardSSIDPictureGuide {
            get {
                return ResourceManager.GetString("AddCardWizardSSIDPictureGuide", resourceCulture);
            }
        }

        public static string AddEyeSpecialLabelContent {
            get {
                return ResourceManager.GetString("AddEyeSpecialLabelContent", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialTitleLabelContent {
            get {
                return ResourceManager.GetString("AddEyeSpecialTitleLabelContent", resourceCulture);
            }
        }

        public static string AddEyeSpecialWizardDescriptionContent_AppName {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardDescriptionContent_AppName", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialWizardDescriptionContent_Check {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardDescriptionContent_Check", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialWizardDescriptionContent_ChooseConnect {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardDescriptionContent_ChooseConnect", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialWizardDescriptionContent_HttpSelected {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardDescriptionContent_HttpSelected", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialWizardDescriptionContent_MacAddress {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardDescriptionContent_MacAddress", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialWizardDescriptionContent_MachineDescription {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardDescriptionContent_MachineDescription", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialWizardDescriptionContent_Start {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardDescriptionContent_Start", resourceCulture);
            }
        }

        public static string AddEyeSpecialWizardDescriptionContent_Start_DispAdvanceMode {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardDescriptionContent_Start_DispAdvanceMode", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialWizardOutlineContent_AppName {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardOutlineContent_AppName", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialWizardOutlineContent_Check {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardOutlineContent_Check", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialWizardOutlineContent_ChooseConnect {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardOutlineContent_ChooseConnect", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialWizardOutlineContent_HttpSelected {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardOutlineContent_HttpSelected", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialWizardOutlineContent_MacAddress {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardOutlineContent_MacAddress", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialWizardOutlineContent_MachineDescription {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardOutlineContent_MachineDescription", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialWizardOutlineContent_MachineDescription_Simple {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardOutlineContent_MachineDescription_Simple", resourceCulture);
            }
        }
        
        public static string AddEyeSpecialWizardOutlineContent_Start {
            get {
                return ResourceManager.GetString("AddEyeSpecialWizardOutlineContent_Start", resourceCulture);
            }
        }
        
        public static string AddWLSDCardLabelContent {
            get {
                return ResourceManager.GetString("AddWLSDCardLabelContent", resourceCulture);
            }
        }
        
        public static string AddWLSDCardTitleLabelContent {
            get {
                return ResourceManager.GetString("AddWLSDCardTitleLabelContent", resourceCulture);
            }
        }

        public static string AdvancedModeRadioButtonContent {
            get {
                return ResourceManager.GetString("AdvancedModeRadioButtonContent", resourceCulture);
            }
        }
        
        public static string AllDepartmentTextBlockContent {
            get {
                return ResourceManager.GetString("AllDepartmentTextBlockContent", resourceCulture);
            }
        }
        
        public static string AlternateDNSServerLabelContent {
            get {
                return ResourceManager.GetString("AlternateDNSServerLabelContent", resourceCulture);
            }
        }
        
        public static string AppConfigurationErrorContent {
            get {
                return ResourceManager.GetString("AppConfigurationErrorContent", resourceCulture);
            }
        }
        
        public static string AppInfoErrContent {
            get {
                return ResourceManager.GetString("AppInfoErrContent", resourceCulture);
            }
        }
        
        public static string AutoMacAddressCheckBoxContent {
            get {
                return ResourceManager.GetString("AutoMacAddressCheckBoxContent", resourceCulture);
            }
        }
        
        public static string CancelButtonContent {
            get {
                return ResourceManager.GetString("CancelButtonContent", resourceCulture);
            }
		}
        
        public static string Capacity {
            get {
                return ResourceManager.GetString("Capacity", resourceCulture);
            }
        }
        
        public static string CardDescriptionLabelContent {
            get {
                return ResourceManager.GetString("CardDescriptionLabelContent", resourceCulture);
            }
        }
        
        public static string CardNotWritingErrContent {
            get {
                return ResourceManager.GetString("CardNotWritingErrContent", resourceCulture);
            }
        }
        
        public static string CertConfirmBody {
            get {
                return ResourceManager.GetString("CertConfirmBody", resourceCulture);
            }
        }
        
        public static string CertUnhandledBody {
            get {
                return ResourceManager.GetString("CertUnhandledBody", resourceCulture);
            }
        }
        
        public static string ChangeReceptionErrContent {
            get {
                return ResourceManager.GetString("ChangeReceptionErrContent", resourceCulture);
            }
        }
        
        public static string ChangeToolTipContent {
            get {
                return ResourceManager.GetString("ChangeToolTipContent", resourceCulture);
            }
        }
        
        public static string ChannelErrContent {
            get {
                return ResourceManager.GetString("ChannelErrContent", resourceCulture);
            }
        }
        
        public static string ChannelErrEyeSpecialContent {
            get {
                return ResourceManager.GetString("ChannelErrEyeSpecialContent", resourceCulture);
            }
        }
        
        public static string CheckNewMacAddressErrContent {
            get {
                return ResourceManager.GetString("CheckNewMacAddressErrContent", resourceCulture);
            }
        }
        
        public static string CheckRegistryButtonContent {
            get {
                return ResourceManager.GetString("CheckRegistryButtonContent", resourceCulture);
            }
        }
        
        public static string CloseDetailLabelContent {
            get {
                return ResourceManager.GetString("CloseDetailLabelContent", resourceCulture);
            }
        }
        
        public static string CommitButtonContent {
            get {
                return ResourceManager.GetString("CommitButtonContent", resourceCulture);
            }
        }
        
        public static string CompleteAddCardWizardTextBlockContent {
            get {
                return ResourceManager.GetString("CompleteAddCardWizardTextBlockContent", resourceCulture);
            }
        }
        
        public static string CompleteAddEyeSpecialWizardTextBlockContent {
            get {
                return ResourceManager.GetString("CompleteAddEyeSpecialWizardTextBlockContent", resourceCulture);
            }
        }
        
        public static string ConfirmationCheckToolTipContent {
            get {
                return ResourceManager.GetString("ConfirmationCheckToolTipContent", resourceCulture);
            }
        }
        
        public static string ConnectedToNetworkCheckBoxContent {
            get {
                return ResourceManager.GetString("ConnectedToNetworkCheckBoxContent", resourceCulture);
            }
        }
        
        public static string ConnectStatusConnectingContent {
            get {
                return ResourceManager.GetString("ConnectStatusConnectingContent", resourceCulture);
            }
        }
        
        public static string ConnectStatusDisconnectedContent {
            get {
                return ResourceManager.GetString("ConnectStatusDisconnectedContent", resourceCulture);
            }
        }
        
        public static string ConnectStatusIdlingContent {
            get {
                return ResourceManager.GetString("ConnectStatusIdlingContent", resourceCulture);
            }
        }
        
        public static string ConnectStatusSearchingContent {
            get {
                return ResourceManager.GetString("ConnectStatusSearchingContent", resourceCulture);
            }
        }
        
        public static string ConnectStatusStoppedContent {
            get {
                return ResourceManager.GetString("ConnectStatusStoppedContent", resourceCulture);
            }
        }
        
        public static string ConnectStatusStoppingContent {
            get {
                return ResourceManager.GetString("ConnectStatusStoppingContent", resourceCulture);
            }
        }
        
        public static string ConnectStatusTransferringContent {
            get {
                return ResourceManager.GetString("ConnectStatusTransferringContent", resourceCulture);
            }
        }
        
        public static string ConnectStatusWaitingContent {
            get {
                return ResourceManager.GetString("ConnectStatusWaitingContent", resourceCulture);
            }
        }
        
        public static string CreateToolTipContent {
            get {
                return ResourceManager.GetString("CreateToolTipContent", resourceCulture);
            }
        }
        
        public static string DefaultGatewayLabelContent {
            get {
                return ResourceManager.GetString("DefaultGatewayLabelContent", resourceCulture);
            }
        }
        
        public static string DeleteMessageContent {
            get {
                return ResourceManager.GetString("DeleteMessageContent", resourceCulture);
            }
        }
        
        public static string DeleteTitleContent {
            get {
                return ResourceManager.GetString("DeleteTitleContent", resourceCulture);
            }
        }
        
        public static string DeleteToolTipContent {
            get {
                return ResourceManager.GetString("DeleteToolTipContent", resourceCulture);
            }
        }
        
        public static string DepartmentCodeCommentLabelContent {
            get {
                return ResourceManager.GetString("DepartmentCodeCommentLabelContent", resourceCulture);
            }
        }
        
        public static string DepartmentCodeDescriptionLabelContent {
            get {
                return ResourceManager.GetString("DepartmentCodeDescriptionLabelContent", resourceCulture);
            }
        }
        
        public static string DepartmentCodeLabelContent {
            get {
                return ResourceManager.GetString("DepartmentCodeLabelContent", resourceCulture);
            }
        }
        
        public static string DepartmentDescriptionLabelContent {
            get {
                return ResourceManager.GetString("DepartmentDescriptionLabelContent", resourceCulture);
            }
        }
        
        public static string DestinationFolderLabelContent {
            get {
                return ResourceManager.GetString("DestinationFolderLabelContent", resourceCulture);
            }
        }
        
        public static string DestinationFolderPathErrContent {
            get {
                return ResourceManager.GetString("DestinationFolderPathErrContent", resourceCulture);
            }
        }
        
        public static string DeviceLabelContent {
            get {
                return ResourceManager.GetString("DeviceLabelContent", resourceCulture);
            }
        }
        
        public static string DHCPEnabledNORadioButtonContent {
            get {
                return ResourceManager.GetString("DHCPEnabledNORadioButtonContent", resourceCulture);
            }
        }
        
        public static string DHCPEnabledYESRadioButtonContent {
            get {
                return ResourceManager.GetString("DHCPEnabledYESRadioButtonContent", resourceCulture);
            }
        }
        
        public static string DigitalCameraRadioButtonContent {
            get {
                return ResourceManager.GetString("DigitalCameraRadioButtonContent", resourceCulture);
            }
        }
        
        public static string DisableEncryptionRadioButton {
            get {
                return ResourceManager.GetString("DisableEncryptionRadioButton", resourceCulture);
            }
        }
        
        public static string DNSEnabledNORadioButtonContent {
            get {
                return ResourceManager.GetString("DNSEnabledNORadioButtonContent", resourceCulture);
            }
        }
        
        public static string DNSEnabledYESRadioButtonContent {
            get {
                return ResourceManager.GetString("DNSEnabledYESRadioButtonContent", resourceCulture);
            }
        }
        
        public static string DriveLabelContent {
            get {
                return ResourceManager.GetString("DriveLabelContent", resourceCulture);
            }
        }
        
        public static string EmptyLabelContent {
            get {
                return ResourceManager.GetString("EmptyLabelContent", resourceCulture);
            }
        }
        
        public static string EnableEncryptionRadioButton {
            get {
                return ResourceManager.GetString("EnableEncryptionRadioButton", resourceCulture);
            }
        }
        
        public static string EquipmentDescriptionLabelContent {
            get {
                return ResourceManager.GetString("EquipmentDescriptionLabelContent", resourceCulture);
            }
        }
        
        public static string EquipmentType_Card {
            get {
                return ResourceManager.GetString("EquipmentType_Card", resourceCulture);
            }
        }
        
        public static string EquipmentType_EyeSpecial {
            get {
                return ResourceManager.GetString("EquipmentType_EyeSpecial", resourceCulture);
            }
        }
        
        public static string ErrMsgTitleContent {
            get {
                return ResourceManager.GetString("ErrMsgTitleContent", resourceCulture);
            }
        }
        
        public static string ExampleLabelContent {
            get {
                return ResourceManager.GetString("ExampleLabelContent", resourceCulture);
            }
        }
        
        public static string EyeSpecialDescriptionLabelContent {
            get {
                return ResourceManager.GetString("EyeSpecialDescriptionLabelContent", resourceCulture);
            }
        }
        
        public static string FilterLabelContent {
            get {
                return ResourceManager.GetString("FilterLabelContent", resourceCulture);
            }
        }
        
        public static string HigherVersionErrorContent1 {
            get {
                return ResourceManager.GetString("HigherVersionErrorContent1", resourceCulture);
            }
        }
        
        public static string HigherVersionErrorContent2 {
            get {
                return ResourceManager.GetString("HigherVersionErrorContent2", resourceCulture);
            }
        }
        
        public static string HigherVersionErrorLink {
            get {
                return ResourceManager.GetString("HigherVersionErrorLink", resourceCulture);
            }
        }
        
        public static string HigherVersionErrorTitle {
            get {
                return ResourceManager.GetString("HigherVersionErrorTitle", resourceCulture);
            }
        }
        
        public static string Hint_IsOnlySpecifiedExtensionsCheckBox {
            get {
                return ResourceManager.GetString("Hint_IsOnlySpecifiedExtensionsCheckBox", resourceCulture);
            }
        }
        
        public static string Hint_IsOnlySpecifiedFolderCheckBox {
            get {
                return ResourceManager.GetString("Hint_IsOnlySpecifiedFolderCheckBox", resourceCulture);
            }
        }
        
        public static string Hint_MacAddressLabel {
            get {
                return ResourceManager.GetString("Hint_MacAddressLabel", resourceCulture);
            }
        }
        
        public static string Hint_NetBIOS_BonjourNameLabel {
            get {
                return ResourceManager.GetString("Hint_NetBIOS_BonjourNameLabel", resourceCulture);
            }
        }
        
        public static string Hint_NetworkKeyLabel {
            get {
                return ResourceManager.GetString("Hint_NetworkKeyLabel", resourceCulture);
            }
        }
        
        public static string Hint_SSIDLabel {
            get {
                return ResourceManager.GetString("Hint_SSIDLabel", resourceCulture);
            }
        }
        
        public static string HomeToolTipContent {
            get {
                return ResourceManager.GetString("HomeToolTipContent", resourceCulture);
            }
        }
        
        public static string Image_AddEyeSpecialWizard_1 {
            get {
                return ResourceManager.GetString("Image_AddEyeSpecialWizard_1", resourceCulture);
            }
        }
        
        public static string InfoMsgTitleContent {
            get {
                return ResourceManager.GetString("InfoMsgTitleContent", resourceCulture);
            }
        }
        
        public static string IPAddressLabelContent {
            get {
                return ResourceManager.GetString("IPAddressLabelContent", resourceCulture);
            }
        }
        
        public static string IsAutoNameCheckBoxContent {
            get {
                return ResourceManager.GetString("IsAutoNameCheckBoxContent", resourceCulture);
            }
        }
        
        public static string IsDevideByDepartmentCheckBoxContent {
            get {
                return ResourceManager.GetString("IsDevideByDepartmentCheckBoxContent", resourceCulture);
            }
        }
        
        public static string IsEncryptedCommunicationCheckBoxContent {
            get {
                return ResourceManager.GetString("IsEncryptedCommunicationCheckBoxContent", resourceCulture);
            }
        }
        
        public static string IsHttpsUseCheckBoxContent {
            get {
                return ResourceManager.GetString("IsHttpsUseCheckBoxContent", resourceCulture);
            }
        }
        
        public static string IsIncludeSubFolderCheckBoxContent {
            get {
                return ResourceManager.GetString("IsIncludeSubFolderCheckBoxContent", resourceCulture);
            }
        }
        
        public static string IsInitialStartCheckBoxContent {
            get {
                return ResourceManager.GetString("IsInitialStartCheckBoxContent", resourceCulture);
            }
        }
        
        public static string IsKeepSubFolderConstructionLabelContent {
            get {
                return ResourceManager.GetString("IsKeepSubFolderConstructionLabelContent", resourceCulture);
            }
        }
        
        public static string IsOnlySpecifiedExtensionsCheckBoxContent {
            get {
                return ResourceManager.GetString("IsOnlySpecifiedExtensionsCheckBoxContent", resourceCulture);
            }
        }
        
        public static string IsOnlySpecifiedFolderCheckBoxContent {
            get {
                return ResourceManager.GetString("IsOnlySpecifiedFolderCheckBoxContent", resourceCulture);
            }
        }
        
        public static string IsWarnMemoryShortageCheckBoxContent {
            get {
                return ResourceManager.GetString("IsWarnMemoryShortageCheckBoxContent", resourceCulture);
            }
        }
        
        public static string LinkSureFileFailedMessageContent {
            get {
                return ResourceManager.GetString("LinkSureFileFailedMessageContent", resourceCulture);
            }
        }
        
        public static string LinkSureFileNotInstalledMessageContent {
            get {
                return ResourceManager.GetString("LinkSureFileNotInstalledMessageContent", resourceCulture);
            }
        }
        
        public static string LinkSureFileOldMessageContent {
            get {
                return ResourceManager.GetString("LinkSureFileOldMessageContent", resourceCulture);
            }
        }
        
        public static string LinkSureFileSuccessMessageContent {
            get {
                return ResourceManager.GetString("LinkSureFileSuccessMessageContent", resourceCulture);
            }
        }
        
        public static string MacAddressLabelContent {
            get {
                return ResourceManager.GetString("MacAddressLabelContent", resourceCulture);
            }
        }
        
        public static string ManualFileName {
            get {
                return ResourceManager.GetString("ManualFileName", resourceCulture);
            }
        }
        
        public static string ManualSSIDCheckBoxContent {
            get {
                return ResourceManager.GetString("ManualSSIDCheckBoxContent", resourceCulture);
            }
        }
        
        public static string ManualToolTipContent {
            get {
                return ResourceManager.GetString("ManualToolTipContent", resourceCulture);
            }
        }
        
        public static string MenuExitContent {
            get {
                return ResourceManager.GetString("MenuExitContent", resourceCulture);
            }
        }
        
        public static string MenuHelpContent {
            get {
                return ResourceManager.GetString("MenuHelpContent", resourceCulture);
            }
        }
        
        public static string MenuOpenContent {
            get {
                return ResourceManager.GetString("MenuOpenContent", resourceCulture);
            }
        }
        
        public static string MenuUpdateCheckContent {
            get {
                return ResourceManager.GetString("MenuUpdateCheckContent", resourceCulture);
            }
        }
        
        public static string Message_DoubleBoot {
            get {
                return ResourceManager.GetString("Message_DoubleBoot", resourceCulture);
            }
        }
        
        public static string NBBCheckBoxContent {
            get {
                return ResourceManager.GetString("NBBCheckBoxContent", resourceCulture);
            }
        }
        
        public static string NBBLabelContent {
            get {
                return ResourceManager.GetString("NBBLabelContent", resourceCulture);
            }
        }
        
        public static string NetBIOS_BonjourNameLabelContent {
            get {
                return ResourceManager.GetString("NetBIOS_BonjourNameLabelContent", resourceCulture);
            }
        }
        
        public static string NetworkConnectionLabelContent {
            get {
                return ResourceManager.GetString("NetworkConnectionLabelContent", resourceCulture);
            }
        }
        
        public static string NetworkKeyLabelContent {
            get {
                return ResourceManager.GetString("NetworkKeyLabelContent", resourceCulture);
            }
        }
        
        public static string NextButtonContent {
            get {
                return ResourceManager.GetString("NextButtonContent", resourceCulture);
            }
        }
        
        public static string NextButtonContent_complete {
            get {
                return ResourceManager.GetString("NextButtonContent_complete", resourceCulture);
            }
        }
        
        public static string OtherRadioButtonContent {
            get {
                return ResourceManager.GetString("OtherRadioButtonContent", resourceCulture);
            }
        }
        
        public static string PollingIntervalLabelContent {
            get {
                return ResourceManager.GetString("PollingIntervalLabelContent", resourceCulture);
            }
        }
        
        public static string PreferedDNSServerLabelContent {
            get {
                return ResourceManager.GetString("PreferedDNSServerLabelContent", resourceCulture);
            }
        }
        
        public static string PropertyTitleContent {
            get {
                return ResourceManager.GetString("PropertyTitleContent", resourceCulture);
            }
        }
        
        public static string PropertyToolTipContent {
            get {
                return ResourceManager.GetString("PropertyToolTipContent", resourceCulture);
            }
        }
        
        public static string ReadSettingFileRadioButtonContent {
            get {
                return ResourceManager.GetString("ReadSettingFileRadioButtonContent", resourceCulture);
            }
        }
        
        public static string Reason_NameMismatch {
            get {
                return ResourceManager.GetString("Reason_NameMismatch", resourceCulture);
            }
        }
        
        public static string Reason_NotTimeValid {
            get {
                return ResourceManager.GetString("Reason_NotTimeValid", resourceCulture);
            }
        }
        
        public static string Reason_UntrustedRoot {
            get {
                return ResourceManager.GetString("Reason_UntrustedRoot", resourceCulture);
            }
        }
        
        public static string RouterWPSRadioButtonContent {
            get {
                return ResourceManager.GetString("RouterWPSRadioButtonContent", resourceCulture);
            }
        }
        
        public static string SaveToSpecifiedFolderRadioButtonContent {
            get {
                return ResourceManager.GetString("SaveToSpecifiedFolderRadioButtonContent", resourceCulture);
            }
        }
        
        public static string Seconds {
            get {
                return ResourceManager.GetString("Seconds", resourceCulture);
            }
        }
        
        public static string SelectDriveErrorTextBlockText {
            get {
                return ResourceManager.GetString("SelectDriveErrorTextBlockText", resourceCulture);
            }
        }
        
        public static string SelectFolderContent {
            get {
                return ResourceManager.GetString("SelectFolderContent", resourceCulture);
            }
        }
        
        public static string SettingLabelContent {
            get {
                return ResourceManager.GetString("SettingLabelContent", resourceCulture);
            }
        }
        
        public static string SettingMacAddressTitleContent {
            get {
                return ResourceManager.GetString("SettingMacAddressTitleContent", resourceCulture);
            }
        }
        
        public static string SettingToolTipContent {
            get {
                return ResourceManager.GetString("SettingToolTipContent", resourceCulture);
            }
        }
        
        public static string ShowDetailLabelContent {
            get {
                return ResourceManager.GetString("ShowDetailLabelContent", resourceCulture);
            }
        }
        
        public static string ShowNetworkKeyCheckBoxContent {
            get {
                return ResourceManager.GetString("ShowNetworkKeyCheckBoxContent", resourceCulture);
            }
        }
        
        public static string SimpleModeRadioButtonContent {
            get {
                return ResourceManager.GetString("SimpleModeRadioButtonContent", resourceCulture);
            }
        }
        
        public static string SSIDComboBoxContent_2_4GHz {
            get {
                return ResourceManager.GetString("SSIDComboBoxContent_2_4GHz", resourceCulture);
            }
        }
        
        public static string SSIDComboBoxContent_5GHz {
            get {
                return ResourceManager.GetString("SSIDComboBoxContent_5GHz", resourceCulture);
            }
        }
        
        public static string SSIDComboBoxContent_Stealth {
            get {
                return ResourceManager.GetString("SSIDComboBoxContent_Stealth", resourceCulture);
            }
        }
        
        public static string SSIDNetworkKeyCheckBoxContent {
            get {
                return ResourceManager.GetString("SSIDNetworkKeyCheckBoxContent", resourceCulture);
            }
        }
        
        public static string SubnetMaskLabelContent {
            get {
                return ResourceManager.GetString("SubnetMaskLabelContent", resourceCulture);
            }
        }
        
        public static string SureFileCheckFalseContent {
            get {
                return ResourceManager.GetString("SureFileCheckFalseContent", resourceCulture);
            }
        }
        
        public static string SureFileCheckTrueContent {
            get {
                return ResourceManager.GetString("SureFileCheckTrueContent", resourceCulture);
            }
        }
        
        public static string SwitchToolTipContent {
            get {
                return ResourceManager.GetString("SwitchToolTipContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon TasktrayIcon32x32_Err {
            get {
                object obj = ResourceManager.GetObject("TasktrayIcon32x32_Err", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon TasktrayIcon32x32_Warning {
            get {
                object obj = ResourceManager.GetObject("TasktrayIcon32x32_Warning", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon TasktrayIcon32x32_Wi_Fi_Blue_1of3 {
            get {
                object obj = ResourceManager.GetObject("TasktrayIcon32x32_Wi_Fi_Blue_1of3", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon TasktrayIcon32x32_Wi_Fi_Blue_2of3 {
            get {
                object obj = ResourceManager.GetObject("TasktrayIcon32x32_Wi_Fi_Blue_2of3", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon TasktrayIcon32x32_Wi_Fi_Blue_3of3 {
            get {
                object obj = ResourceManager.GetObject("TasktrayIcon32x32_Wi_Fi_Blue_3of3", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon TasktrayIcon32x32_Wi_Fi_Blue_All {
            get {
                object obj = ResourceManager.GetObject("TasktrayIcon32x32_Wi_Fi_Blue_All", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon TasktrayIcon32x32_Wi_Fi_Gray {
            get {
                object obj = ResourceManager.GetObject("TasktrayIcon32x32_Wi_Fi_Gray", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        public static string ToolTip_Capacity {
            get {
                return ResourceManager.GetString("ToolTip_Capacity", resourceCulture);
            }
        }
        
        public static string ToolTip_IpAddress {
            get {
                return ResourceManager.GetString("ToolTip_IpAddress", resourceCulture);
            }
        }
        
        public static string ToolTip_LastReceiveDttm {
            get {
                return ResourceManager.GetString("ToolTip_LastReceiveDttm", resourceCulture);
            }
        }
        
        public static string ToolTip_MacAddress {
            get {
                return ResourceManager.GetString("ToolTip_MacAddress", resourceCulture);
            }
        }
        
        public static string ToolTip_Mode {
            get {
                return ResourceManager.GetString("ToolTip_Mode", resourceCulture);
            }
        }
        
        public static string ToolTip_RSSI {
            get {
                return ResourceManager.GetString("ToolTip_RSSI", resourceCulture);
            }
        }
        
        public static string ToolTip_Ssid {
            get {
                return ResourceManager.GetString("ToolTip_Ssid", resourceCulture);
            }
        }
        
        public static string TransferToSureFileRadioButtonContent {
            get {
                return ResourceManager.GetString("TransferToSureFileRadioButtonContent", resourceCulture);
            }
        }
        
        public static string UnmountTextBlockContent {
            get {
                return ResourceManager.GetString("UnmountTextBlockContent", resourceCulture);
            }
        }
        
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        public static string UpdateCheckCurAppHighestVersionMessage1 {
            get {
                return ResourceManager.GetString("UpdateCheckCurAppHighestVersionMessage1", resourceCulture);
            }
        }
        
        public static string UpdateCheckCurAppHighestVersionMessage2 {
            get {
                return ResourceManager.GetString("UpdateCheckCurAppHighestVersionMessage2", resourceCulture);
            }
        }
        
        public static string UpdateCheckNewReleaseMessage1 {
            get {
                return ResourceManager.GetString("UpdateCheckNewReleaseMessage1", resourceCulture);
            }
        }
        
        public static string UpdateCheckNewReleaseMessage2 {
            get {
                return ResourceManager.GetString("UpdateCheckNewReleaseMessage2", resourceCulture);
            }
        }
        
        public static string UpdateDriveLabelContent {
            get {
                return ResourceManager.GetString("UpdateDriveLabelContent", resourceCulture);
            }
        }
        
        public static string VersionLabelContent {
            get {
                return ResourceManager.GetString("VersionLabelContent", resourceCulture);
            }
        }
        
        public static string VersionToolTipContent {
            get {
                return ResourceManager.GetString("VersionToolTipContent", resourceCulture);
            }
        }
        
        public static string WaitTimeUntilDisconnectLabelContent {
            get {
                return ResourceManager.GetString("WaitTimeUntilDisconnectLabelContent", resourceCulture);
            }
        }
        
        public static string WarnFreeSpaceNotMsgContent {
            get {
                return ResourceManager.GetString("WarnFreeSpaceNotMsgContent", resourceCulture);
            }
        }
        
        public static string WarnFreeSpaceNotTitleContent {
            get {
                return ResourceManager.GetString("WarnFreeSpaceNotTitleContent", resourceCulture);
            }
        }
        
        public static string WirelessAccessPointCheckBoxContent {
            get {
                return ResourceManager.GetString("WirelessAccessPointCheckBoxContent", resourceCulture);
            }
        }
        
        public static string WLSDCardManagementLabelContent {
            get {
                return ResourceManager.GetString("WLSDCardManagementLabelContent", resourceCulture);
            }
        }
        
        public static string WLSDWriterExeErrContent {
            get {
                return ResourceManager.GetString("WLSDWriterExeErrContent", resourceCulture);
            }
        }
        
        public static string WriteProtectedErrorTextBlockText {
            get {
                return ResourceManager.GetString("WriteProtectedErrorTextBlockText", resourceCulture);
            }
        }
    }
}
