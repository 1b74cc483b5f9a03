namespace MIVELIA.DrView.BFW.Mainframe.Core.Event
{
    /// <summary>
    /// イベントルーティングを行うデリゲートです。
    /// </summary>
    /// <param name="individualEventRegistry">個別のイベントへのRegistry物理パス。</param>
    /// <param name="paramMap">個別のイベントに発行するパラメータ。</param>
    public delegate void ProcForwardEventHandler(Registry individualEventRegistry, System.Collections.Hashtable paramMap);
}
