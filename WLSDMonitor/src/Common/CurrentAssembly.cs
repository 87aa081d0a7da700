/*
 * Exposes the running assembly's version numbers and descriptive attributes as static properties.
 * Every version getter reads the cached asm field, and the three version strings are built from
 * those number getters, so all of them follow whatever asm holds. The attribute getters look their
 * attribute up again on each call, and App uses Product as the name of its single-instance mutex.
 */
using System;
using System.Reflection;

namespace WLSDMonitor.Common
{
    /// <summary>
    /// アプリケーションのアセンブリ情報を提供する静的クラス
    /// </summary>
    public static class CurrentAssembly
    {
        #region PublicProperty

        /// <summary>
        /// アプリケーションのバージョンを表す文字列を取得します。
        /// </summary>
        public static string VersionStr
        {
            get
            {
                return Major.ToString() + "." + Minor.ToString() + "." + Build.ToString() + "." + Revision.ToString();
            }
        }

        /// <summary>
        /// アプリケーションのバージョンを表す中バージョン文字を取得します。
        /// </summary>
        public static string VersionMiddleStr
        {
            get
            {
                // Leaves out the revision; UpdateCheck compares the same three parts when looking
                // for newer releases.
                return Major.ToString() + "." + Minor.ToString() + "." + Build.ToString();
            }
        }

        /// <summary>
        /// アプリケーションバージョンのメジャーとマイナーを取得します。
        /// </summary>
        public static string VersionShortStr
        {
            get
            {
                return Major.ToString() + "." + Minor.ToString();
            }
        }

        /// <summary>
        /// アプリケーションのメジャーバージョンを取得します。
        /// </summary>
        public static int Major
        {
            get
            {
                // GetName runs on each read, so every number comes from a fresh AssemblyName of
                // the same cached assembly.
                return asm.GetName().Version.Major;
            }
        }

        /// <summary>
        /// アプリケーションのマイナーバージョンを取得します。
        /// </summary>
        public static int Minor
        {
            get
            {
                return asm.GetName().Version.Minor;
            }
        }

        /// <summary>
        /// アプリケーションのビルドバージョンを取得します。
        /// </summary>
        public static int Build
        {
            get
            {
                return asm.GetName().Version.Build;
            }
        }

        /// <summary>
        /// アプリケーションのリビジョンバージョンを取得します
        /// </summary>
        public static int Revision
        {
            get
            {
                return asm.GetName().Version.Revision;
            }
        }

        /// <summary>
        /// アプリケーションのタイトル情報を取得します。
        /// </summary>
        public static string Title
        {
            get
            {
                // GetCustomAttribute returns null when the assembly carries no such attribute, and
                // reading Title from it then throws NullReferenceException; the same holds for
                // each attribute getter below.
                return ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute))).Title;
            }
        }

        /// <summary>
        /// アプリケーションの説明情報を取得します。
        /// </summary>
        public static string Description
        {
            get
            {
                return ((AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyDescriptionAttribute))).Description;
            }
        }

        /// <summary>
        /// アプリケーションの構成情報を取得します。
        /// </summary>
        public static string Configuration
        {
            get
            {
                return ((AssemblyConfigurationAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyConfigurationAttribute))).Configuration;
            }
        }

        /// <summary>
        /// アプリケーションの会社情報を取得します。
        /// </summary>
        public static string Company
        {
            get
            {
                return ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute))).Company;
            }
        }

        /// <summary>
        /// アプリケーションの製品情報を取得します。
        /// </summary>
        public static string Product
        {
            get
            {
                // App names its single-instance mutex with this value, so changing the product
                // attribute changes which running copies count as the same application.
                return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute))).Product;
            }
        }

        /// <summary>
        /// アプリケーションの著作権情報を所得します。
        /// </summary>
        public static string Copyright
        {
            get
            {
                return ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute))).Copyright;
            }
        }

        /// <summary>
        /// アプリケーションの商標情報を取得します。
        /// </summary>
        public static string Trademark
        {
            get
            {
                return ((AssemblyTrademarkAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTrademarkAttribute))).Trademark;
            }
        }

        /// <summary>
        /// アプリケーションの文化圏情報を取得します。
        /// </summary>
        public static string Culture
        {
            get
            {
                return ((AssemblyCultureAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCultureAttribute))).Culture;
            }
        }
        #endregion


        #region PrivatePrivate
        /// <summary>
        /// アプリケーションのアセンブリ情報
        /// </summary>
        static Assembly asm = Assembly.GetExecutingAssembly();
        #endregion
    }
}
