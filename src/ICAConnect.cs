using System.Collections;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// cAConnectコンポーネントとの接続処理を行うためのインターフェイスです。
    /// </summary>
    public interface ICAConnect
    {
        #region メソッド

        /// <summary>
        /// 同期イベントの送信を行います。
        /// </summary>
        /// <param name="eventId">cAConnect通知イベント名</param>
        /// <param name="level">cAConnect通知レベル</param>
        /// <param name="generator">cAConnect発生源</param>
        /// <param name="message">cAConnect通知メッセージ</param>
        /// <returns>cAConnect戻り値</returns>
        /// 
        /// <remarks>このメソッドは同期通信を行うため、サーバからの結果を
        /// 受信するまで呼び出し元は処理が完了しません。
        /// 呼び出し元がcAConnectの結果通知を待たなければならない場合
        /// （スプラッシュイベントなど）のみ使用してください。
        /// </remarks>
        System.Collections.Hashtable EventSync(string eventId, MFEnumeration.EventLevel level, MFEnumeration.EventGenerator generator, Hashtable message);

        /// <summary>
        /// 非同期イベントの送信を行います。
        /// </summary>
        /// <param name="eventId">cAConnect通知イベント名</param>
        /// <param name="level">cAConnect通知レベル</param>
        /// <param name="generator">cAConnect発生源</param>
        /// <param name="message">cAConnect通知メッセージ</param>
        /// <remarks>このメソッドは非同期通信を行うため、サーバからの通知を
        /// 待たずに呼び出し元に処理が復帰します。
        /// </remarks>
        void EventAsync(string eventId, MFEnumeration.EventLevel level, MFEnumeration.EventGenerator generator, Hashtable message);

        /// <summary>
        /// cAConnectとの接続を開始します。
        /// </summary>
        void Start();

        /// <summary>
        /// cAConnectとの接続を終了します。
        /// </summary>
        void Stop();

        #endregion

    }
}
