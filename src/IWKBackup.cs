using System.Collections;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// バックアップ機能を実装するためのインターフェースです。
    /// </summary>
    public interface IWKBackup
    {
        /// <summary>
        /// 更新ログデータを退避します。
        /// </summary>
        void Backup();

        /// <summary>
        /// 退避データを削除します。
        /// </summary>
        void Clean();

        /// <summary>
        /// バックアップを復元します。
        /// </summary>
        /// <param name="backupobj">復元情報</param>
        void Restore(Hashtable backupobj);

        /// <summary>
        /// BackupManagerを開始します。
        /// BackupManagerはDB更新履歴ファイルを退避、復元します。
        /// </summary>
        void Start();

        /// <summary>
        /// BackupManagerを終了します。
        /// フレームワークは空データを退避し、プロセスを終了します。
        /// </summary>
        void Stop();
    }
}
