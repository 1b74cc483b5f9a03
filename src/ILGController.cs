using System.Collections;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// ログイン・ログアウト時の処理
    /// </summary>
    public interface ILGController
    {
        /// <summary>
        /// 既にログイン済みかを確認
        /// </summary>
        Hashtable CheckAlreadyLogin();

        /// <summary>
        /// ログイン処理
        /// </summary>
        /// <param name="userId">利用者ID</param>
        /// <param name="password">パスワード</param>
        Hashtable Login(string userId, string password);

        /// <summary>
        /// ログアウト処理
        /// </summary>
        Hashtable Logout();
    }
}
