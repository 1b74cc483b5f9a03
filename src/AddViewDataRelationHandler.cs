using System;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>ビューデータリレーションデリゲート
    /// ビューデータテンプレートのリレーション定義を設定します。
    /// </summary>
    /// <param name="source">参照先ビュー情報</param>
    /// <param name="target">参照元ビュー情報</param>
    public delegate void AddViewDataRelationHandler(String source, String target);
}
