using System.Collections.Generic;
using System.Drawing;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// 指定したフォルダを監視するインタフェースです。
    /// </summary>
    public interface IFSWatcher
    {
        #region メソッド

        /// <summary>
        /// FileSystemWatcherを開始します。
        /// </summary>
        void Start();

        /// <summary>
        /// FileSystemWatcherを再起動します。
        /// </summary>
        void Restart();

        /// <summary>
        /// FileSystemWatcherを終了します。
        /// </summary>
        void Stop();
        #endregion

        /// <summary>
        /// 指定フォルダ配下の画像イメージを返します。
        /// </summary>
        /// <param name="folderPath">対象フォルダパス</param>
        /// <returns>配下イメージ</returns>
        List<Image> GetImageList(string folderPath);
    }
}
