/*
 * Holds the process-wide system, user and view-data registries and offers static entry points
 * built on them. Startup code fills the system registry from the application config and command
 * line, resolves the drive specification file name and extends the assembly probing path. Logging,
 * message lookup, broker events and UI-thread invocation each fetch their service object from the
 * system registry under the modules key at call time. When that service is not registered they do
 * nothing, or return null or an empty string, so these calls only take effect after the services
 * are stored there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections;
using System.Configuration;
using MIVELIA.DrView.BFW.Mainframe.Core.Properties;
using static MIVELIA.DrView.BFW.Mainframe.Core.MFEnumeration;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    public class MFPlatform
    {
        #region ErrorMessage
        private const string ERR_MSG_ABSENCE_APPSETTINGS = "アプリケーション構成情報がありません。";
        private const string ERR_MSG_INVALID_ARGS = "起動引数が不正です。";
        #endregion ErrorMessage

        private const string COMMONLIBRARIES = "commonLibraries";
        private const string PATTERN_DLL = "*.dll";
        private const string TARGET_DLL = ".dll";
        private const string PLUGIN_REGEX = "^[a-zA-Z0-9_]+$";
        private const string CLASS_ENTRYPLUG = "EntryPlug";

        static Registry _systemRegistry;
        static Registry _userRegistry;
        static ViewDataRegistry _viewDataRegistry;

        #region Registry
        #region static constructor
        /// <summary>
        /// Runs before the first member access, so ViewDataRegistry.TopRegistry points at the
        /// shared view-data registry before any relation code reads it.
        /// </summary>
        static MFPlatform()
        {
            _systemRegistry = new Registry();
            _userRegistry = new Registry();
            _viewDataRegistry = new ViewDataRegistry();

            ViewDataRegistry.TopRegistry = _viewDataRegistry;
        }
        #endregion

        /// <summary>
        /// システムレジストリプロパティ
        /// </summary>
        public static Registry SystemRegistry
        {
            get { return _systemRegistry; }
        }

        /// <summary>
        /// ユーザーレジストリプロパティ
        /// </summary>
        public static Registry UserRegistry
        {
            get { return _userRegistry; }
        }

        /// <summary>
        /// ビューデータレジストリプロパティ
        /// </summary>
        public static ViewDataRegistry ViewDataRegistry
        {
            get { return _viewDataRegistry; }
        }
        #endregion

        #region Configuration
        /// <summary>
        /// アプリケーション構成ファイルをレジストリへ登録する
        /// </summary>
        public static void ConfigurationRegistry()
        {
            //アプリケーション構成ファイルの取得
            ConfigureAppSettings();

            //起動引数の取得
            ConfigureArguments();

            //アプリケーション構成ファイルのCONFIGURATIONキーから起動引数のAPTキー優先で取得する。
            string driveSpecFile = SystemRegistry[Utility.BuildUpKeyString(Utility.REGKEY_ARGS, Utility.ARGS_APT)] as string;
            // Config settings are loaded before arguments, and the argument value wins. When an
            // APT argument is present, it is the value stored under the configuration key. Only
            // when no APT argument was given is the config default used, and if neither exists
            // null is stored.
            if (driveSpecFile == null)
            {
                driveSpecFile = SystemRegistry[Utility.BuildUpKeyString(Utility.REGKEY_APP, Resources.DEFAULT_APT)] as string;
            }
            // Later readers find the chosen file name under the CONFIGURATION and APT_NAME key
            // rather than under either source key.
            SystemRegistry[Utility.BuildUpKeyString(Resources.CONFIGURATION, Resources.APT_NAME)] = driveSpecFile;
        }

        /// <summary>
        /// アプリケーション構成ファイルからシステムレジストリへ構成情報を登録する
        /// </summary>
        private static void ConfigureAppSettings()
        {
            // Values are read from this configuration object while the key list comes from
            // ConfigurationManager.AppSettings; both reflect the executable's config file.
            Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // An empty appSettings section stops startup with an exception instead of running with
            // no settings.
            if (System.Configuration.ConfigurationManager.AppSettings.Keys.Count <= 0)
            {
                //not found application settings. throws exception
                throw new ApplicationException(Resources.MF_EXCEPTION_MSG + ERR_MSG_ABSENCE_APPSETTINGS);
            }

            string registryKey;
            foreach (string appKey in ConfigurationManager.AppSettings.AllKeys)
            {
                registryKey = Utility.BuildUpKeyString(Utility.REGKEY_APP, appKey);
                // Each setting lands under the app prefix, so an appSettings key k becomes the
                // registry key built from REGKEY_APP and k.
                SystemRegistry[registryKey] = config.AppSettings.Settings[appKey].Value;
            }
        }

        /// <summary>
        /// 起動引数をレジストリへ登録する
        /// </summary>
        private static void ConfigureArguments()
        {
            //起動引数
            //-KEY=VALUE（キーと値は任意の文字列）の形式で任意に複数記載可能
            string[] args = System.Environment.GetCommandLineArgs();
            // Index 0 is the executable path, so parsing starts at 1.
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i].StartsWith(Utility.ARGS_PREFIX))
                {
                    string arg = args[i];
                    string[] onePair = arg.Substring(Utility.ARGS_PREFIX.Length).Split(Utility.ARGS_SEPARATOR);
                    // For the -KEY=VALUE form, the text after the prefix must split into exactly
                    // two non-empty parts. -A=B stores B under the ARGS-prefixed key A, while -A=,
                    // -=B and -A=B=C all throw.
                    if (onePair.Length == 2 && onePair[0].Length > 0 && onePair[1].Length > 0)
                    {
                        string registryKey = Utility.BuildUpKeyString(Utility.REGKEY_ARGS, onePair[0]);
                        SystemRegistry[registryKey] = onePair[1];
                        // Skips the throw below, which otherwise rejects every argument that lacks
                        // the prefix.
                        continue;
                    }
                    else
                    {
                        throw new ApplicationException(Resources.MF_EXCEPTION_MSG + ERR_MSG_INVALID_ARGS + "[" + arg + "]");
                    }
                }
                throw new ApplicationException(Resources.MF_EXCEPTION_MSG + ERR_MSG_INVALID_ARGS + "[" + args[i] + "]");
            }
        }

        /// <summary>
        /// アプリケーション実行環境を設定する
        /// <para>アセンブリをロードする際のプライベートパスへ自動登録対象のプラグイン格納パスを組込む</para>
        /// </summary>
        public static void ConfigurationEnvironment()
        {
            string autoRegistDir = SystemRegistry[
                Utility.BuildUpKeyString(Resources.CONFIGURATION_APPSETTINGS, COMMONLIBRARIES)] as string;
            // Nothing is added when the setting is absent or empty.
            if (autoRegistDir != null && autoRegistDir != string.Empty)
            {
                string currentDir = System.AppDomain.CurrentDomain.BaseDirectory;
                // The setting is concatenated to BaseDirectory as is, so it must be a relative
                // path whose form fits directly after the base directory string.
                string autoRegistPath = currentDir + autoRegistDir;
                System.AppDomain.CurrentDomain.AppendPrivatePath(autoRegistPath);
            }
        }
        #endregion

        #region Platform,PlugIn
        /// <summary>
        /// ログをログ出力へ送信する
        /// </summary>
        /// <param name="category">ログ分類</param>
        /// <param name="level">ログレベル</param>
        /// <param name="message">メッセージ</param>
        /// <param name="exMessage">ログ出力用拡張メッセージ</param>
        public static void WriteLog(LogCategory category, TraceEventType level, string message,
            Dictionary<string, object> exMessage)
        {
            //ロガーを呼出す
            IMFLogger logger =
                SystemRegistry[Utility.BuildUpKeyString(Resources.SYS_REGKEY_MODULES,
                    Resources.SYS_REGKEY_LOGGER)] as IMFLogger;
            // With no logger registered, the message is dropped silently.
            if (logger != null)
            {
                logger.WriteLog(category, level, message, exMessage);
            }
        }

        /// <summary>
        /// メッセージIDによってログをログ出力へ送信する
        /// </summary>
        /// <param name="category">ログ分類</param>
        /// <param name="level">ログレベル</param>
        /// <param name="messageId">メッセージを指定するメッセージコード</param>
        /// <param name="exMessage">ログ出力用拡張メッセージ</param>
        /// <param name="args">メッセージに挿入するパラメータ</param>
        public static void WriteLogId(LogCategory category, TraceEventType level, string messageId,
            Dictionary<string, object> exMessage, params string[] args)
        {
            //ロガーを呼出す
            IMFLogger logger =
                SystemRegistry[Utility.BuildUpKeyString(Resources.SYS_REGKEY_MODULES,
                    Resources.SYS_REGKEY_LOGGER)] as IMFLogger;
            // Same lookup as WriteLog; the message ID and args are passed through for the logger
            // to resolve.
            if (logger != null)
            {
                logger.WriteLogId(category, level, messageId, exMessage, args);
            }
        }

        /// <summary>
        /// メッセージIDによってログをログ出力へ送信する
        /// </summary>
        /// <param name="category">ログ分類</param>
        /// <param name="level">ログレベル</param>
        /// <param name="eventMessage">イベントメッセージ</param>
        /// <param name="messageId">メッセージを指定するメッセージコード</param>
        /// <param name="exMessage">ログ出力用拡張メッセージ</param>
        /// <param name="args">メッセージに挿入するパラメータ</param>
        public static void WriteLogId(LogCategory category, TraceEventType level, Hashtable eventMessage, string messageId,
            Dictionary<string, object> exMessage, params string[] args)
        {
            //ロガーを呼出す
            IMFLogger logger =
                SystemRegistry[Utility.BuildUpKeyString(Resources.SYS_REGKEY_MODULES,
                    Resources.SYS_REGKEY_LOGGER)] as IMFLogger;
            // Variant that carries the event message table through to the logger alongside the ID.
            if (logger != null)
            {
                logger.WriteLogId(category, level, eventMessage, messageId, exMessage, args);
            }
        }

        /// <summary>
        /// メッセージIDに該当するメッセージをリソースから取得し、パラメータを補ってメッセージを組立てる
        /// </summary>
        /// <param name="messageId">メッセージコード</param>
        /// <param name="args">メッセージに挿入するパラメータ</param>
        /// <returns>取得したメッセージ</returns>
        public static string GetMessage(string messageId, params string[] args)
        {
            string messageStr = string.Empty;

            IMFLogger logger =
                SystemRegistry[Utility.BuildUpKeyString(Resources.SYS_REGKEY_MODULES,
                    Resources.SYS_REGKEY_LOGGER)] as IMFLogger;

            // Callers such as exception builders get an empty string when no logger is registered,
            // so their text loses the message part.
            if (logger != null)
            {
                messageStr = logger.GetMessage(messageId, args);
            }

            return messageStr;
        }

        /// <summary>
        /// ContentAreaブローカーへイベントを送信して同期で第三者の処理を待機する
        /// </summary>
        /// <param name="eventId">イベントID</param>
        /// <param name="level">イベントレベル</param>
        /// <param name="generator">イベント発生表</param>
        /// <param name="message">通知メッセージ</param>
        /// <returns>通知メッセージ</returns>
        public static Hashtable EventSync(string eventId, EventLevel level, EventGenerator generator, Hashtable message)
        {
            Hashtable retMessage = null;

            ICAConnect caConnect =
                SystemRegistry[Utility.BuildUpKeyString(Resources.SYS_REGKEY_MODULES,
                    Resources.SYS_REGKEY_CACONNECT)] as ICAConnect;

            // Without a registered broker connector no event is sent and null is returned. Any
            // exception from the connector is wrapped in an ApplicationException with the
            // framework prefix message and the original as inner exception.
            if (caConnect != null)
            {
                try
                {
                    retMessage = caConnect.EventSync(eventId, level, generator, message);
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(Resources.MF_EXCEPTION_MSG, ex);
                }
            }

            return retMessage;
        }

        /// <summary>
        /// ContentAreaブローカーへイベントを送信して非同期で第三者の処理をコールする
        /// </summary>
        /// <param name="eventId">イベントID</param>
        /// <param name="level">イベントレベル</param>
        /// <param name="generator">イベント発生表</param>
        /// <param name="message">通知メッセージ</param>
        public static void EventAsync(string eventId, EventLevel level, EventGenerator generator, Hashtable message)
        {
            ICAConnect caConnect =
                SystemRegistry[Utility.BuildUpKeyString(Resources.SYS_REGKEY_MODULES,
                    Resources.SYS_REGKEY_CACONNECT)] as ICAConnect;

            // Same lookup and wrapping as EventSync; an unregistered connector makes the call a
            // no-op.
            if (caConnect != null)
            {
                try
                {
                    caConnect.EventAsync(eventId, level, generator, message);
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(Resources.MF_EXCEPTION_MSG, ex);
                }
            }
        }

        /// <summary>
        /// UIスレッドの処理をコールする。UIスレッドに待機処理を登録して戻り値を即座に返す。
        /// <para>戻り値として空オブジェクトを返す。</para>
        /// </summary>
        /// <param name="proc">デリゲート</param>
        /// <returns>空オブジェクト</returns>
        public static object InvokeLater(Delegate proc)
        {
            IMainFrameController mfCtrl = SystemRegistry[Utility.BuildUpKeyString(
                Resources.SYS_REGKEY_MODULES, Resources.SYS_REGKEY_MFCTRL)] as IMainFrameController;

            object retObj = null;
            // Returns whatever the controller returns, or null when no main frame controller is
            // registered.
            if (mfCtrl != null)
            {
                retObj = mfCtrl.InvokeLater(proc);
            }

            return retObj;
        }
        #endregion
    }

}
