namespace WLSDManagerLib.Properties {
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
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WLSDManagerLib.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   すべてについて、現在のスレッドの CurrentUICulture プロパティをオーバーライドします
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
        ///   「チェックしてください。」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ValidationRule_Check {
            get {
                return ResourceManager.GetString("ValidationRule_Check", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「{0}文字にしてください。」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ValidationRule_Digit {
            get {
                return ResourceManager.GetString("ValidationRule_Digit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「{0}未満で入力してください。」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ValidationRule_MaxValue {
            get {
                return ResourceManager.GetString("ValidationRule_MaxValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「{0}文字以下で入力してください。」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ValidationRule_MaxValue_Digit {
            get {
                return ResourceManager.GetString("ValidationRule_MaxValue_Digit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「{0}以上で入力してください。」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ValidationRule_MinValue {
            get {
                return ResourceManager.GetString("ValidationRule_MinValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「{0}文字以上で入力してください。」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ValidationRule_MinValue_Digit {
            get {
                return ResourceManager.GetString("ValidationRule_MinValue_Digit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「入力してください。」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ValidationRule_NotEmpty {
            get {
                return ResourceManager.GetString("ValidationRule_NotEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ASCII文字を入力してください。」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ValidationRule_OnlyEng {
            get {
                return ResourceManager.GetString("ValidationRule_OnlyEng", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「半角英数または半角記号(一部を除く）を入力してください。」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ValidationRule_OnlyEngSym {
            get {
                return ResourceManager.GetString("ValidationRule_OnlyEngSym", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「半角数字と半角英字の小文字(a～f)、半角英字の大文字(A～F)を入力してください。」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ValidationRule_OnlyHexadecimal {
            get {
                return ResourceManager.GetString("ValidationRule_OnlyHexadecimal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「半角数字を入力してください。」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ValidationRule_OnlyNum {
            get {
                return ResourceManager.GetString("ValidationRule_OnlyNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「半角数字と半角英字の大文字小文字を入力してください。」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ValidationRule_SSID {
            get {
                return ResourceManager.GetString("ValidationRule_SSID", resourceCulture);
            }
        }
    }
}
