/*
 * Declares an obsolete plug interface with a single OnRegist callback.
 */
using System;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    [Obsolete("PlugはEventへ機能移行するためインターフェースの使用は非推奨です")]
    public interface IEntryPlug
    {
        void OnRegist();
    }
}
