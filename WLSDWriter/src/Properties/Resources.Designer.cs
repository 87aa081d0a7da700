namespace WLSDWriter.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WLSDWriter.Properties.Resources", typeof(Resources).Assembly);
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
        ///   空き に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Capacity {
            get {
                return ResourceManager.GetString("Capacity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   完了 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CommitButtonContent {
            get {
                return ResourceManager.GetString("CommitButtonContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   書き込みが完了しました。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CompleteTextBlockContent {
            get {
                return ResourceManager.GetString("CompleteTextBlockContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SDカードをパソコンに挿入してください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DescriptionContent_Insert {
            get {
                return ResourceManager.GetString("DescriptionContent_Insert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   書き込み先のドライブを選択してください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DescriptionContent_SelectDrive {
            get {
                return ResourceManager.GetString("DescriptionContent_SelectDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   書き込むカードのMACアドレスを確認してください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DescriptionContent_Start {
            get {
                return ResourceManager.GetString("DescriptionContent_Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   カードに設定を書き込んでいます。しばらくお待ちください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DescriptionContent_Writing {
            get {
                return ResourceManager.GetString("DescriptionContent_Writing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「次へ」を押すと書き込みを開始します。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DescriptionContent_WritingStart {
            get {
                return ResourceManager.GetString("DescriptionContent_WritingStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} - エラー に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ErrMsgTitleContent {
            get {
                return ResourceManager.GetString("ErrMsgTitleContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   書き込みに失敗しました。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ErrorTextBlockContent {
            get {
                return ResourceManager.GetString("ErrorTextBlockContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ドライブの選択 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string OutlineContent_SelectDrive {
            get {
                return ResourceManager.GetString("OutlineContent_SelectDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   カードへの設定の書き込み に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string OutlineContent_Start {
            get {
                return ResourceManager.GetString("OutlineContent_Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   書き込み中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string OutlineContent_Writing {
            get {
                return ResourceManager.GetString("OutlineContent_Writing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   書き込みの開始 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string OutlineContent_WritingStart {
            get {
                return ResourceManager.GetString("OutlineContent_WritingStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ドライブを選択してください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SelectDriveErrorTextBlockText {
            get {
                return ResourceManager.GetString("SelectDriveErrorTextBlockText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   起動パラメーター(設定ファイル)が指定されていません。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string StartNotParameterContent {
            get {
                return ResourceManager.GetString("StartNotParameterContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   最新の情報に更新 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   選択したドライブに書き込めません。書き込み禁止を解除してください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string WriteProtectedErrorTextBlockText {
            get {
                return ResourceManager.GetString("WriteProtectedErrorTextBlockText", resourceCulture);
            }
        }
    }
}
