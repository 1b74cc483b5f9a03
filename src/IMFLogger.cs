using System.Collections.Generic;
using System.Diagnostics;
using MIVELIA.DrView.BFW.Mainframe.Core;
using System.Collections;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// ログを操作するためのインタフェースです。
    /// </summary>
    public interface IMFLogger
    {
        #region メソッド
        /// <summary>
        /// ログを出力します。
        /// </summary>
        /// <param name="category">ログ出力種別（共通API、イベント、初期化、一般業務、cAConnect、システムスマート。デバッグ）</param>
        /// <param name="level">ログ出力レベル</param>
        /// <param name="message">ログメッセージ</param>
        /// <param name="exMessage">Key:パラメータ名 Value:パラメータの値</param>
        void WriteLog(MFEnumeration.LogCategory category, TraceEventType level, string message, Dictionary<string, object> exMessage);

        /// <summary>
        /// メッセージIDよりメッセージ文字列を取得し、ログを出力します。
        /// 引数指定をすることでメッセージ文字列を取得するとログメッセージに引数値を補完することもできます。
        /// </summary>
        /// <example>
        /// exMessageで指定したデータ：
        /// "ServerID", "192.168.58.1"
        /// "ChannelNo", "105"
        /// 
        /// メッセージ定義：
        /// "DRV-SS-00205","サーバ～クライアント間で通信エラーを検出しました。[サーバ：{0}][ch:{1}]"
        /// 
        /// 引数の補完
        /// サーバ：192.168.58.1
        /// ch:105
        /// </example>
        /// <param name="category">ログ出力種別（共通API、イベント、初期化、一般業務、 cAConnect、システムスマート。デバッグ）</param>
        /// <param name="level">ログ出力レベル</param>
        /// <param name="messageId">ログメッセージID</param>
        /// <param name="exMessage">Key:パラメータ名 Value:パラメータの値</param>
        /// <param name="args">メッセージ文字列に出力される引数</param>
        void WriteLogId(MFEnumeration.LogCategory category, TraceEventType level, string messageId, Dictionary<string, object> exMessage, params string[] args);

        /// <summary>
        /// メッセージIDよりメッセージ文字列を取得し、ログを出力します。
        /// 引数指定をすることでメッセージ文字列を取得するとログメッセージに引数値を補完することもできます。
        /// </summary>
        /// <param name="category">ログ出力種別（共通API、イベント、初期化、一般業務、 cAConnect、システムスマート。デバッグ）</param>
        /// <param name="level">ログ出力レベル</param>
        /// <param name="eventMessage">EventId、SendChannel、ReceiveChannel等のパラメータ</param>
        /// <param name="messageId">ログメッセージID</param>
        /// <param name="exMessage">Key:パラメータ名 Value:パラメータの値</param>
        /// <param name="args">メッセージ文字列に出力される引数</param>
        void WriteLogId(MFEnumeration.LogCategory category, TraceEventType level, Hashtable eventMessage, string messageId, Dictionary<string, object> exMessage, params string[] args);

        /// <summary>
        /// メッセージIDよりメッセージ文字列を取得します。
        /// </summary>
        /// <param name="messageId">MessageID</param>
        /// <param name="args">メッセージ文字列に出力される引数</param>
        /// <returns>メッセージ文字列</returns>
        string GetMessage(string messageId, params string[] args);
        #endregion
    }
}
