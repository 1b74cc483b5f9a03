namespace MIVELIA.DrView.BFW.Mainframe.Core.Properties {
    using System;
    
    
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder によって自動的に生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MIVELIA.DrView.BFW.Mainframe.Core.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   このリソース クラスを使用して、すべての厳密な型のリソース参照に対し、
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
        ///   MainframeというApplicationFolder を一時的に保存する格納場所。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string APPLICATION_FOLDER {
            get {
                return ResourceManager.GetString("APPLICATION_FOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アプリケーションパターン名[{0}]が設定されていません。ファイル名[{1}]。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string APT_NAME {
            get {
                return ResourceManager.GetString("APT_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   BACKUP_INTERVAL の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string BACKUP_INTERVAL {
            get {
                return ResourceManager.GetString("BACKUP_INTERVAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   会話・拡張言語・組込みビジネスロジック処理・コントロールで用いる共通ライブラリの一時格納場所。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string COMMON_LIBRARIES {
            get {
                return ResourceManager.GetString("COMMON_LIBRARIES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   /configuration を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string CONFIGURATION {
            get {
                return ResourceManager.GetString("CONFIGURATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   /appSettings を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string CONFIGURATION_APPSETTINGS {
            get {
                return ResourceManager.GetString("CONFIGURATION_APPSETTINGS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アプリケーションパターン定義ファイルデフォルト名。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string DEFAULT_APT {
            get {
                return ResourceManager.GetString("DEFAULT_APT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Filename is [{0}]
        ///IOException message is [{1}]の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string FOLDER_INFOMATION {
            get {
                return ResourceManager.GetString("FOLDER_INFOMATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Extend data.の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string LOG_EXTEND {
            get {
                return ResourceManager.GetString("LOG_EXTEND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   [MFException]。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string MF_EXCEPTION_MSG {
            get {
                return ResourceManager.GetString("MF_EXCEPTION_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ScreenLockInterval を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SCREEN_LOCK_INTERVAL {
            get {
                return ResourceManager.GetString("SCREEN_LOCK_INTERVAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ServerType を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SERVER_TYPE {
            get {
                return ResourceManager.GetString("SERVER_TYPE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Agent を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_AGENT {
            get {
                return ResourceManager.GetString("SYS_REGKEY_AGENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   AssemblyTypes を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_ASSEMBLYTYPES {
            get {
                return ResourceManager.GetString("SYS_REGKEY_ASSEMBLYTYPES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Backup を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_BACKUP {
            get {
                return ResourceManager.GetString("SYS_REGKEY_BACKUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   BackUpData を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_BACKUPDATA {
            get {
                return ResourceManager.GetString("SYS_REGKEY_BACKUPDATA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CAConnect を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_CACONNECT {
            get {
                return ResourceManager.GetString("SYS_REGKEY_CACONNECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DlgMng を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_DLGMNG {
            get {
                return ResourceManager.GetString("SYS_REGKEY_DLGMNG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   EventMng を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_EVENTMNG {
            get {
                return ResourceManager.GetString("SYS_REGKEY_EVENTMNG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   FSWatcher を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_FSWATCHER {
            get {
                return ResourceManager.GetString("SYS_REGKEY_FSWATCHER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Logger を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_LOGGER {
            get {
                return ResourceManager.GetString("SYS_REGKEY_LOGGER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Login を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_LOGIN {
            get {
                return ResourceManager.GetString("SYS_REGKEY_LOGIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MFCtrl を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_MFCTRL {
            get {
                return ResourceManager.GetString("SYS_REGKEY_MFCTRL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Modules を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_MODULES {
            get {
                return ResourceManager.GetString("SYS_REGKEY_MODULES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PanelLayout を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_PANELLAYOUT {
            get {
                return ResourceManager.GetString("SYS_REGKEY_PANELLAYOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PanelMng を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_PANELMNG {
            get {
                return ResourceManager.GetString("SYS_REGKEY_PANELMNG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SubEventOberver を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string SYS_REGKEY_SEOBSERVER {
            get {
                return ResourceManager.GetString("SYS_REGKEY_SEOBSERVER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   User/PanelLayout を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string USER_REGKEY_PANELLAYOUT {
            get {
                return ResourceManager.GetString("USER_REGKEY_PANELLAYOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   User/Perspective を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string USER_REGKEY_PERSPECTIVE {
            get {
                return ResourceManager.GetString("USER_REGKEY_PERSPECTIVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   User/ThemeId を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string USER_REGKEY_THEMEID {
            get {
                return ResourceManager.GetString("USER_REGKEY_THEMEID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   User/UserId を検索します。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string USER_REGKEY_USERID {
            get {
                return ResourceManager.GetString("USER_REGKEY_USERID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   XMLスキーマ格納ディレクトリ。の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string XML_SCHEMA_FOLDER {
            get {
                return ResourceManager.GetString("XML_SCHEMA_FOLDER", resourceCulture);
            }
        }
    }
}
