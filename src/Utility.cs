using System;
using System.Collections.Generic;
using System.IO;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// ユーティリティクラス
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// アプリケーション情報キー
        /// </summary>
        public const string REGKEY_APP = "configuration.appsettings";
        /// <summary>
        /// サーバ起動パラメータキー
        /// </summary>
        public const string REGKEY_ARGS = "configuration.arguments";

        /// <summary>
        /// ＫＥＹ・バリュー区切り文字
        /// </summary>
        public const char ARGS_SEPARATOR = '=';
        /// <summary>
        /// 引数の接頭語
        /// </summary>
        public const String ARGS_PREFIX = "-";

        /// <summary>
        /// ディレクトリ区切り文字
        /// </summary>
        public const char CHAR_FOLDER = '\\';

        /// <summary>
        /// メインフレームベースディレクトリ
        /// </summary>
        public static String MainframeBaseDirectory = "";

        /// <summary>
        /// サーバ起動幕パラメータの接頭語
        /// </summary>
        public const String ARGS_APT = "APT";

        /// <summary>
        /// キー文字列区切り文字
        /// </summary>
        public const string STRING_SEPARATOR = ".";


        /// <summary>
        /// キー文字列を生成します。
        /// </summary>
        /// <param name="args">[in]親子関係にあるキー文字列群</param>
        /// <returns>生成されたキー文字列（親から順に「.」で結合したもの）</returns>
        public static string BuildUpKeyString(params string[] args)
        {
            // Joins the parts with "." and skips the separator only while the result is still
            // empty, so ("a", "b", "c") gives "a.b.c"; an empty first part makes the next part
            // start without a leading dot.
            string key = string.Empty;
            for (int idx = 0; idx < args.Length; ++idx)
            {
                if (key.Length > 0)
                {
                    key += STRING_SEPARATOR;
                }
                key += args[idx];
            }
            return key;
        }
        /// <summary>
        /// ファイルインフォのリストを指定されたパス順にソート
        /// </summary>
        /// <param name="sortList">ソートされるファイルリスト</param>
        public static void SortFileList(List<FileInfo> sortList)
        { 
            // ファイルアイテムリストをソート
            sortList.Sort(
                delegate(FileInfo fileInfo1, FileInfo fileInfo2)
                {
                    // Directory depth is the number of segments after splitting on '\\', so
                    // "C:\a\b" counts as 3.
                    string[] src = fileInfo1.DirectoryName.Split(CHAR_FOLDER);
                    string[] dest = fileInfo2.DirectoryName.Split(CHAR_FOLDER);
                    // Files at equal depth are ordered by directory name and then by file name,
                    // both with culture-sensitive string comparison.
                    if (dest.Length == src.Length)
                    {
                        if (fileInfo1.DirectoryName.Equals(fileInfo2.DirectoryName))
                        {
                             return fileInfo1.Name.CompareTo(fileInfo2.Name);
                        }
                        else
                        {
                            return fileInfo1.DirectoryName.CompareTo(fileInfo2.DirectoryName);
                        }
                    }
                    else
                    {
                        // A deeper directory sorts first: depth 4 minus depth 3 gives a positive
                        // result, so the shallower file goes after the deeper one.
                        return dest.Length - src.Length;
                    }
                }
            );
        }

        /// <summary>
        /// 指定パス配下から、検索条件と拡張子が一致するファイルインフォを取得
        /// </summary>
        /// <param name="dirPath">指定パス</param>
        /// <param name="pattern">指定キーワード</param>
        /// <param name="search">指定検索属性</param>
        /// <returns>指定された条件にヒットしたファイルインフォ配列</returns>
        public static FileInfo[] GetFiles(string dirPath, string pattern, SearchOption search)
        {
            FileInfo[] resFileInfo = null;
            List<FileInfo> fileList = new List<FileInfo>();
            DirectoryInfo dirInfo = new DirectoryInfo(dirPath);

            // The extension is checked again because the pattern match can also return longer
            // extensions, so "*.xml" keeps only files whose extension is exactly ".xml", in any
            // letter case, as on Windows the pattern match itself ignores case.
            FileInfo[] extFileInfo = dirInfo.GetFiles(pattern, search);
            // ファイルアイテムリストに格納
            foreach (FileInfo fileInfo in extFileInfo)
            {
                // 拡張子が検索条件のそれと同じならリストに格納
                if (Path.GetExtension(fileInfo.FullName).Equals(Path.GetExtension(pattern), StringComparison.OrdinalIgnoreCase))
                {
                    fileList.Add(fileInfo);
                }
            }
            // 結果配列（戻り値となる配列）にファイル情報を格納
            resFileInfo = new FileInfo[fileList.Count];
            // An empty match gives a zero-length array, never null.
            fileList.CopyTo(resFileInfo);

            // 結果配列を返す
            return resFileInfo;
        }

        #region
        /// <summary>
        /// Serializeを使ったReg => byte[]
        /// </summary>
        /// <param name="reg">シリアライズ前のRegistry</param>
        /// <returns>シリアライズ後のbyte[]</returns>
        public static byte[] SerializeRegistry(Registry reg)
        {
            // Serialization
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            // The graph is written through Registry.GetObjectData, so child registries and items
            // are included; every stored value must itself be serializable or this call throws.
            bf.Serialize(stream, reg);
            return stream.ToArray();
        }
        #endregion

    }
}
