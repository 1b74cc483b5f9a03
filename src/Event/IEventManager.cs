namespace MIVELIA.DrView.BFW.Mainframe.Core.Event
{
    /// <summary>
    /// 指定されたリフレクション情報によりイベントを呼び出すクラスのインターフェースです。
    /// </summary>
    public interface IEventManager
    {
        /// <summary>
        /// 外部インタフェースにあたります。
        /// 渡されたリフレクション情報により、適切なメソッドを呼び出します。
        /// </summary>
        /// <param name="name">呼び出すメソッドへのパス。</param>
        /// <param name="args">呼び出すメソッドの引数。</param>
        /// <returns>呼び出したメソッドの戻り値。</returns>
        object Invoke(string name, params object[] args);

        /// <summary>
        /// イベントを発生させます。
        /// </summary>
        /// <param name="eventID">発生させるイベントの識別子。</param>
        /// <param name="eventType">イベントの種類（レイヤー、3種類）。</param>
        /// <param name="sender">発生元。通常はmeilleurの場合AssemblyWindows、smartの場合は上位インスタンス。</param>
        /// <param name="args">イベントの引数。</param>
        void RaiseEvent(string eventID, MFEnumeration.EventType eventType, object sender, System.Windows.RoutedEventArgs args);

        /// <summary>
        /// イベントスレッドのイベントキューをクリアします。
        /// 主にログアウト時のForceShutDownの時に使用されます。
        /// </summary>
        void ClearEventQueue();

        /// <summary>
        /// 初期登録したeventRegistryにその他の定義を追加で登録します。
        /// アプリ側でDefinitionに登録されていない個別のイベントを登録する場合はこちらのメソッドを使用します。
        /// </summary>
        /// <param name="eventID">指定するイベントのID (Key)</param>
        /// <param name="actionRegistry">追記をしたい内容</param>
        void AddEventAction(string eventID, Registry actionRegistry);
    }
}
