/*
 * Applies a visual theme by loading every XAML file in a theme folder into ResourceDictionary
 * objects and merging them into a target dictionary. ChangeCurrentTheme validates the ID and
 * folder. SetTheme removes the previously merged dictionaries, loads the new ones and records them
 * as current, and restores the previous set if a file fails. Before parsing, ReplacePath rewrites
 * a placeholder to the file's own folder so theme files can refer to resources beside them. The
 * instance tracks which dictionaries it merged, so the next change removes exactly those.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Xml;
using System.Windows.Markup;
using System.Collections.ObjectModel;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// テーマ管理を行うクラスです。
    /// </summary>
    public class ThemeUtil
    {
        #region contants

        #region drv Error Message

        private const string NOT_EXIST_MSG = "指定のテーマフォルダが存在しません。";

        #endregion

        private const string THEME_FOLDER = "\\Theme";

        private const string PATTERN_XAML = "*.xaml";

        private const string DEFAULT_THEME = "default";

        /// <summary>
        /// アプリケーション相対パス指定
        /// </summary>
        private const string RESOURCES_FOLDER = "\\Resources";

        /// <summary>
        /// テーマ参照先置換文字列
        /// </summary>
        private const string RELATIVE_PATH = "$IMGDIR$";
        #endregion

        #region variables

        private string currentThemeID = null;

        /// <summary>
        /// Starts as a private empty dictionary, so themes applied before SetTargetResources is
        /// called never reach the resources passed in later.
        /// </summary>
        private ResourceDictionary targetResources = null;

        /// <summary>
        /// Holds exactly the dictionaries this instance merged for the current theme; SetTheme
        /// removes these and no others.
        /// </summary>
        private Collection<ResourceDictionary> currentThemeRDs = null;

        #endregion

        #region constractors

        public ThemeUtil()
        {
            targetResources = new ResourceDictionary();
            currentThemeRDs = new Collection<ResourceDictionary>();
        }

        #endregion

        #region methods

        /// <summary>
        /// テーマを定義するResourceDictionaryを読み込むResourceDictionaryを指定します。
        /// 既にテーマが適用されている場合は先に適用済みのテーマをクリアします。
        /// </summary>
        /// <param name="target">適用先のResourceDictionary</param>
        public void SetTargetResources(ResourceDictionary target)
        {
            // A null target is ignored and the current state is kept. A new target resets tracking
            // without removing dictionaries from the old one.
            if (target != null)
            {
                targetResources = target;
                currentThemeRDs = new Collection<ResourceDictionary>();
                currentThemeID = null;
            }
        }

        /// <summary>
        /// テーマを指定したテーマに変更します。
        /// 引数に指定したテーマフォルダ
        /// </summary>
        /// <param name="themeID"></param>
        public void ChangeCurrentTheme(string themeID)
        {
            // A null or empty ID throws before any logging or file access.
            if (themeID == null || themeID.Length <= 0)
            {
                // A null ID formats as empty text, so the message argument reads name= in both
                // cases.
                string args = string.Format("name={0}", themeID);
                throw new ApplicationException(Properties.Resources.MF_EXCEPTION_MSG
                    + MFPlatform.GetMessage("DRV-BFWUI-99000", args));
            }

            MFPlatform.WriteLogId(MFEnumeration.LogCategory.DebugLog,
                System.Diagnostics.TraceEventType.Information, "DRV-BFWUI-07000", null, themeID);

            //テーマフォルダ直下にある*.xamlが取得対象となる
            DirectoryInfo newTheme = new DirectoryInfo(Utility.MainframeBaseDirectory + THEME_FOLDER + Utility.CHAR_FOLDER + themeID);
            // The folder is the mainframe base directory, then Theme, then the ID, joined with the
            // folder separator constant, so ID dark maps to the Theme folder's dark subfolder. A
            // missing folder throws with the not-found text.
            if (newTheme.Exists)
            {
                try
                {
                    SetTheme(newTheme);
                }
                catch (Exception ex)
                {
                    // Load failures are wrapped with the theme ID and the inner message; SetTheme
                    // has already rolled back by this point.
                    throw new ApplicationException(Properties.Resources.MF_EXCEPTION_MSG
                        + MFPlatform.GetMessage("DRV-BFWUI-07002", themeID, ex.Message), ex);
                }
            }
            else
            {
                throw new ApplicationException(Properties.Resources.MF_EXCEPTION_MSG
                    + MFPlatform.GetMessage("DRV-BFWUI-07002", themeID, NOT_EXIST_MSG));
            }
            MFPlatform.WriteLogId(MFEnumeration.LogCategory.DebugLog, System.Diagnostics.TraceEventType.Information,
                "DRV-BFWUI-07001", null);
        }


        #region private

        /// <summary>
        /// テーマの変更を実装します。
        /// </summary>
        /// <param name="themeDir">変更対象のテーマのディレクトリ</param>
        private void SetTheme(DirectoryInfo themeDir)
        {
            Collection<ResourceDictionary> stopThemeRDs = new Collection<ResourceDictionary>();

            //現在のテーマをクリア
            foreach (ResourceDictionary rd in currentThemeRDs)
            {
                // The old dictionaries are removed before any new file is read, which is why a
                // failure below must put them back.
                targetResources.MergedDictionaries.Remove(rd);
            }

            //テーマのxmlファイルを列挙し、.NET化する
            FileInfo[] fileInfoList = Utility.GetFiles(themeDir.FullName, PATTERN_XAML, SearchOption.TopDirectoryOnly);
            foreach (FileInfo xamlFileName in fileInfoList)
            {
                try
                {
                    int mergedCount = targetResources.MergedDictionaries.Count;
                    ApplyTheme(xamlFileName);
                    // Only a dictionary that ApplyTheme appended is recorded; a file that yields no
                    // ResourceDictionary adds nothing.
                    if (mergedCount < targetResources.MergedDictionaries.Count)
                    {
                        stopThemeRDs.Add(targetResources.MergedDictionaries[targetResources.MergedDictionaries.Count - 1]);
                    }
                }
                catch (Exception ex)
                {
                    //途中で失敗した場合はロールバックする
                    try
                    {
                        // Rollback errors are only logged, so the original load failure is the one
                        // rethrown.
                        RollbackTheme(stopThemeRDs);
                    }
                    catch (Exception rollbackEx)
                    {
                        Dictionary<string, object> exMsg = new Dictionary<string, object>();
                        exMsg[Properties.Resources.LOG_EXTEND] = rollbackEx;
                        MFPlatform.WriteLog(MFEnumeration.LogCategory.FrameEventLog,
                            System.Diagnostics.TraceEventType.Error, Properties.Resources.MF_EXCEPTION_MSG, exMsg);
                    }
                    throw new ApplicationException(
                        MFPlatform.GetMessage("DRV-BFWUI-07005", new string[] { xamlFileName.FullName }), ex);
                }
            }
            // The theme ID and the tracked list change only after every file has loaded; on
            // failure both keep their old values.
            currentThemeID = themeDir.Name;
            currentThemeRDs = stopThemeRDs;
        }

        /// <summary>
        /// 指定したテーマファイルを反映します。
        /// </summary>
        /// <param name="themeXamlFile">Xamlファイル名</param>
        private void ApplyTheme(FileInfo themeXamlFile)
        {
            //テーマファイル(xml:resorce dictionary形式)を.NET形式(ResourceDictionary)に置き換える
            string themeXaml = ReplacePath(themeXamlFile.FullName);

            TextReader tr = new StringReader(themeXaml);
            // A file whose root is not a ResourceDictionary is parsed but not merged, and SetTheme
            // then records nothing for it.
            ResourceDictionary tempRd = XamlReader.Load(System.Xml.XmlReader.Create(tr)) as ResourceDictionary;
            if (tempRd != null)
            {
                targetResources.MergedDictionaries.Add(tempRd);
            }
        }

        /// <summary>
        /// 指定したテーマを取り除き、以前のテーマを戻します。
        /// </summary>
        /// <param name="stopThemeRDs">取り除くテーマリソース</param>
        private void RollbackTheme(Collection<ResourceDictionary> stopThemeRDs)
        {
            foreach (ResourceDictionary rd in stopThemeRDs)
            {
                targetResources.MergedDictionaries.Remove(rd);
            }

            // Previous dictionaries are re-added at the end of the merged list, after any
            // dictionaries merged by other code, so their lookup precedence can differ from
            // before.
            foreach (ResourceDictionary rd in currentThemeRDs)
            {
                targetResources.MergedDictionaries.Add(rd);
            }
        }

        public string GetCurrentThemeID()
        {
            MFPlatform.WriteLogId(MFEnumeration.LogCategory.DebugLog, System.Diagnostics.TraceEventType.Information,
                "DRV-BFWUI-07003", null);
            MFPlatform.WriteLogId(MFEnumeration.LogCategory.DebugLog, System.Diagnostics.TraceEventType.Information,
                "DRV-BFWUI-07004", null);

            // Null until a theme has loaded successfully, and null again after SetTargetResources
            // resets it.
            return currentThemeID;
        }

        /// <summary>
        /// 指定したテーマファイルを読み込み、参照先置換文字列をファイルのディレクトリに置き換えます。
        /// </summary>
        /// <param name="file">Xamlファイル名</param>
        /// <returns>置換後のテーマファイルの内容</returns>
        private string ReplacePath(string file)
        {
            string dir_path = Path.GetDirectoryName(file);
            string resource_dic;
            using (StreamReader sr = new StreamReader(file, System.Text.Encoding.Default))
            {
                resource_dic = sr.ReadToEnd();
            }
            // Every $IMGDIR$ becomes the file's folder: in C:\App\Theme\dark\base.xaml,
            // $IMGDIR$\bg.png becomes C:\App\Theme\dark\bg.png.
            resource_dic = resource_dic.Replace(RELATIVE_PATH, dir_path);
            return resource_dic;
        }
        #endregion private

        #endregion methods

    }
}
