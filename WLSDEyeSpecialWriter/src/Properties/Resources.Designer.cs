namespace WLSDEyeSpecialWriter.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WLSDEyeSpecialWriter.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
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
        ///   (アイコン) に類似した型 System.Drawing.Icon のローカライズされたリソースを検索します。
        /// </summary>
        public static global::System.Drawing.Icon _32x32 {
            get {
                object obj = ResourceManager.GetObject("32x32", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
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
        
        public static string CommitButtonContent {
            get {
                return ResourceManager.GetString("CommitButtonContent", resourceCulture);
            }
        }
        
        public static string CompleteTextBlockContent {
            get {
                return ResourceManager.GetString("CompleteTextBlockContent", resourceCulture);
            }
        }
        
        public static string ConfirmCardCheckBoxContent {
            get {
                return ResourceManager.GetString("ConfirmCardCheckBoxContent", resourceCulture);
            }
        }
        
        public static string DescriptionContent_Insert {
            get {
                return ResourceManager.GetString("DescriptionContent_Insert", resourceCulture);
            }
        }
        
        public static string DescriptionContent_SelectDrive {
            get {
                return ResourceManager.GetString("DescriptionContent_SelectDrive", resourceCulture);
            }
        }
        
        public static string DescriptionContent_SelectDriveError {
            get {
                return ResourceManager.GetString("DescriptionContent_SelectDriveError", resourceCulture);
            }
        }
        
        public static string DescriptionContent_Start {
            get {
                return ResourceManager.GetString("DescriptionContent_Start", resourceCulture);
            }
        }
        
        public static string DescriptionContent_Writing {
            get {
                return ResourceManager.GetString("DescriptionContent_Writing", resourceCulture);
            }
        }
        
        public static string DescriptionContent_WritingStart {
            get {
                return ResourceManager.GetString("DescriptionContent_WritingStart", resourceCulture);
            }
        }
        
        public static string DriveErrorTextBlockText {
            get {
                return ResourceManager.GetString("DriveErrorTextBlockText", resourceCulture);
            }
        }
        
        public static string DriveLabelContent {
            get {
                return ResourceManager.GetString("DriveLabelContent", resourceCulture);
            }
        }
        
        public static string ErrMsgTitleContent {
            get {
                return ResourceManager.GetString("ErrMsgTitleContent", resourceCulture);
            }
        }
        
        public static string ErrorTextBlockContent {
            get {
                return ResourceManager.GetString("ErrorTextBlockContent", resourceCulture);
            }
        }
        
        public static string Image_MacAddress {
            get {
                return ResourceManager.GetString("Image_MacAddress", resourceCulture);
            }
        }
        
        public static string InfoMsgTitleContent {
            get {
                return ResourceManager.GetString("InfoMsgTitleContent", resourceCulture);
            }
        }
        
        public static string NextButtonContent {
            get {
                return ResourceManager.GetString("NextButtonContent", resourceCulture);
            }
        }
        
        public static string OutlineContent_Insert {
            get {
                return ResourceManager.GetString("OutlineContent_Insert", resourceCulture);
            }
        }
        
        public static string OutlineContent_SelectDrive {
            get {
                return ResourceManager.GetString("OutlineContent_SelectDrive", resourceCulture);
            }
        }
        
        public static string OutlineContent_Start {
            get {
                return ResourceManager.GetString("OutlineContent_Start", resourceCulture);
            }
        }
        
        public static string OutlineContent_Writing {
            get {
                return ResourceManager.GetString("OutlineContent_Writing", resourceCulture);
            }
        }
        
        public static string OutlineContent_WritingStart {
            get {
                return ResourceManager.GetString("OutlineContent_WritingStart", resourceCulture);
            }
        }
        
        public static string SelectDriveErrorTextBlockText {
            get {
                return ResourceManager.GetString("SelectDriveErrorTextBlockText", resourceCulture);
            }
        }
        
        public static string StartNotParameterContent {
            get {
                return ResourceManager.GetString("StartNotParameterContent", resourceCulture);
            }
        }
        
        public static string TitleContent {
            get {
                return ResourceManager.GetString("TitleContent", resourceCulture);
            }
        }
        
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        public static string WriteProtectedErrorTextBlockText {
            get {
                return ResourceManager.GetString("WriteProtectedErrorTextBlockText", resourceCulture);
            }
        }
    }
}
