namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// NextEdgesのSEをシャットダウンするクラスのインターフェイス
    /// </summary>
    public interface ISEObserver
    {
        /// <summary>
        /// 現在の状態を返す
        /// </summary>
        /// <returns>ロック状態</returns>
        bool IsLocked();

        /// <summary>
        /// 指定された状態を設定する
        /// </summary>
        /// <param name="isLockState">ロック状態</param>
        void SetLockStatus(bool isLockState);

        /// <summary>
        /// 状態読み取りスレッドを開始する
        /// </summary>
        void Start();

        /// <summary>
        /// 状態読み取りスレッドを停止する
        /// </summary>
        void Stop();
    }
}
