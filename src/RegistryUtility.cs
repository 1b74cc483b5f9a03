/*
 * Provides static helpers for registry code: key checks and splitting, binary deep copy through a
 * stream, XML attribute extraction, type compatibility checks, default instance creation and type
 * resolution by assembly and class name. Type resolution tries four sources in order: assemblies
 * already loaded in the current domain, Assembly.Load by name, names recorded from referenced
 * assemblies, and finally loading the assembly as a file. The referenced-assembly map is static
 * and is filled by RegistReferencedAssembly, so that lookup only finds what earlier calls
 * recorded.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Xml;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// レジストリで使用する主な共通ユーティリティメソッドを提供する
    /// </summary>
    public static class RegistryUtility
    {
        #region UsefulMemberVariable

        #region Const
        public const string CLASS_NAME_DATAMAP = "DataMap";
        /// <summary>
        /// システムレジストリのデフォルトタイムアウト値（ミリ秒）
        /// </summary>
        public const int TIMEOUT_WRITE = 1000;
        /// <summary>
        /// システムレジストリのデフォルトタイムアウト値（ミリ秒）
        /// </summary>
        public const int TIMEOUT_READ = 500;
        /// <summary>
        /// レジストリキー文字列の連結を表す文字列
        /// </summary>
        public const string SEPARATE_CHAR = ".";
        /// <summary>
        /// 起動引数の設定用文字列分割文字
        /// </summary>
        const char SPLIT_CHAR = ',';
        /// <summary>
        /// プラグインファイル拡張子
        /// </summary>
        const string TARGET_DLL = ".dll";
        #endregion Const

        #region ReadOnly

        public static Type CLASS_TYPE_OBJECT = typeof(object);
        public static Type CLASS_TYPE_STRING = typeof(string);

        #endregion ReadOnly

        #region Private
        /// <summary>
        /// Serializeで使用する為の変数化
        /// </summary>
        static BinaryFormatter binFormat = new BinaryFormatter();
        /// <summary>
        /// 依存性アセンブリ一覧格納コレクション
        /// </summary>
        private static Dictionary<string, string> refAssemblies = new Dictionary<string, string>();
        #endregion Private

        #endregion UsefulMemberVariable

        #region Public Method

        #region Utilityメソッド
        /// <summary>
        /// 指定されたキーが空文字または参照を持たないことを確認する
        /// </summary>
        /// <param name="key">確認対象キー</param>
        /// <returns>true:空文字または参照を持たない、false:未定義</returns>
        public static bool IsEmptyKey(string key)
        {
            // Null and "" both count as empty; whitespace such as " " does not.
            if (key == null || key.Length == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 指定されたキーをキー文字と拡張キー文字に分離する
        /// </summary>
        /// <param name="key">キー文字列</param>
        /// <returns>キー文字列の配列</returns>
        public static string[] SeparateKey(string key)
        {
            if (key == null)
            {
                return null;
            }

            string[] keys = null;

            // Splits at the first separator only: "A.B.C" gives ["A", "B.C"], "A" gives ["A"], and
            // "A." gives ["A", ""].
            int index = key.IndexOf(SEPARATE_CHAR);
            if (index == -1)
            {
                keys = new string[1];
                keys[0] = key;
            }
            else
            {
                keys = new string[2];
                keys[0] = key.Substring(0, index);
                keys[1] = key.Substring(index + SEPARATE_CHAR.Length, key.Length - (index + SEPARATE_CHAR.Length));
            }

            return keys;
        }

        /// <summary>
        /// 指定されたオブジェクトをＢｉｎａｒｙで出力ストリームに複写する
        /// </summary>
        /// <param name="source">複写対象オブジェクト</param>
        /// <returns>出力ストリーム</returns>
        public static Stream Serialize(object source)
        {
            //serialize objects
            MemoryStream mStream = new MemoryStream();
            binFormat.Serialize(mStream, source);
            // The stream is returned positioned at its end. Deserialize seeks back to the start,
            // so the pair works without rewinding in between.
            return mStream;
        }

        /// <summary>
        /// 指定された入力ストリームをＢｉｎａｒｙでオブジェクトに復元する
        /// </summary>
        /// <param name="source">入力ストリーム</param>
        /// <returns>復元結果</returns>
        public static object Deserialize(Stream source)
        {
            // Requires a seekable stream, since it always reads from the beginning.
            source.Seek(0, SeekOrigin.Begin);
            object target = binFormat.Deserialize(source);
            return target;
        }

        public static Hashtable XmlNodeToAttributes(XmlNode node)
        {
            XmlAttributeCollection attrs = node.Attributes;
            Hashtable hashData = new Hashtable();
            // Attribute names are unique within an XML element, so Add cannot collide here.
            foreach (XmlAttribute attr in attrs)
            {
                hashData.Add(attr.Name, attr.Value);
            }
            return hashData;
        }

        /// <summary>
        /// 指定された登録対象オブジェクトが自身の型と同一の型であるかどうかを確認する
        /// </summary>
        /// <param name="updater">登録対象オブジェクト</param>
        /// <param name="comp">自身の型</param>
        /// <returns>真偽</returns>
        public static bool CheckType(object updater, Type comp)
        {
            // Null is accepted for any type, and a declared type of object accepts any value.
            // Otherwise the runtime type must match exactly: a derived-class instance checked
            // against its base type returns false.
            if (updater == null)
            {
                return true;
            }
            else if (comp.Equals(CLASS_TYPE_OBJECT))
            {
                return true;
            }
            else if (updater.GetType().Equals(comp))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 指定された型の初期値を生成する。配列型は空の配列、それ以外は引数なしコンストラクタで生成する。
        /// </summary>
        /// <param name="type">生成する型</param>
        /// <returns>生成したオブジェクト</returns>
        public static object CreateInstance(Type type)
        {
            // Arrays become zero-length arrays, e.g. typeof(int[]) yields new int[0]; other types
            // need a public parameterless constructor.
            return type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type);
        }

        /// <summary>
        /// アセンブリ名とクラス名から型を取得する。
        /// </summary>
        /// <param name="asm">アセンブリ名</param>
        /// <param name="cls">クラス名</param>
        /// <returns>型</returns>
        public static Type GetType(string asm, string cls)
        {
            Type cont = null;

            // With no assembly name, the class name must resolve through Type.GetType, which needs
            // an assembly-qualified name unless the type lives in the calling assembly or
            // mscorlib.
            if (IsEmptyKey(asm))
            {
                //型とクラス名のみ
                cont = Type.GetType(cls);
            }
            else
            {
                #region from Current AppDomain
                // Loaded assemblies are checked first, so an assembly already in the domain is
                // used before any new load is attempted.
                cont = GetTypeFromCurrentDomain(asm, cls);
                #endregion from Current AppDomain

                #region from full name
                if (cont == null)
                {
                    cont = GetTypeFromFullName(asm, cls);
                }
                #endregion from full name

                #region from referenced plugins
                if (cont == null)
                {
                    cont = GetTypeReferencedPlugin(asm, cls);
                }
                #endregion from referenced plugins

                #region from loading file
                // Last resort: unlike the earlier steps, this load is not wrapped in a try, so a
                // missing or unreadable file throws to the caller.
                if (cont == null)
                {
                    //アセンブリとクラス名
                    Assembly f = Assembly.LoadFrom(asm);
                    // Assembly.GetType returns null when the class is absent, so the method can
                    // still return null after all four steps.
                    cont = f.GetType(cls);
                }
                #endregion from loading file
            }

            return cont;
        }

        #region GetType()補助

        private static Type GetTypeFromFullName(string asm, string cls)
        {
            Type cont = null;
            try
            {
                // Failure to load, including a bad name format, yields null so GetType can try the
                // next source.
                Assembly a = Assembly.Load(asm);
                if (a != null)
                {
                    cont = a.GetType(cls);
                }
            }
            catch
            {
                return null;
            }
            return cont;
        }

        /// <summary>
        /// アプリケーションドメインから指定されたアセンブリと名称で検索し、合致したクラスを返却する
        /// </summary>
        /// <param name="asm"></param>
        /// <param name="cls"></param>
        /// <returns></returns>
        private static Type GetTypeFromCurrentDomain(string asm, string cls)
        {
            Type cont = null;
            try
            {
                Assembly[] assemblyArray = System.AppDomain.CurrentDomain.GetAssemblies();
                // Comparison is by simple name, ignoring case, after SplitFileName strips any
                // trailing details, folder and .dll extension.
                string searchAsmName = SplitFileName(asm).ToUpper();
                foreach (Assembly assembly in assemblyArray)
                {
                    AssemblyName assemblyName = assembly.GetName();
                    // Every matching assembly is queried, and the result from the last one is
                    // kept.
                    if (assemblyName.Name.ToUpper().Equals(searchAsmName))
                    {
                        cont = assembly.GetType(cls);
                    }
                }
            }
            catch
            {
                return null;
            }
            return cont;
        }

        /// <summary>
        /// ダイアログプラグイン内のAssemblyの型情報を取得する。
        /// </summary>
        /// <param name="asm"></param>
        /// <param name="cls"></param>
        /// <returns></returns>
        private static Type GetTypeReferencedPlugin(string asm, string cls)
        {
            Type cont = null;

            try
            {
                string asmfilename = SplitFileName(asm).ToUpper();
                // Only names stored by RegistReferencedAssembly are found here; the stored full
                // name is then loaded.
                if (refAssemblies.ContainsKey(asmfilename))
                {
                    Assembly a = Assembly.Load(refAssemblies[asmfilename]);
                    if (a != null)
                    {
                        cont = a.GetType(cls);
                    }
                }
            }
            catch
            {
                return null;
            }
            return cont;
        }

        private static string SplitFileName(string file)
        {
            //Assembly名取得できない場合はアセンブリファイル名を対象とする
            string[] sFile = file.Split(SPLIT_CHAR);
            // For "Plugin.A, Culture=neutral" only the part before the comma is kept, giving
            // "Plugin.A"; for "lib\Plugin.A.dll" the folder and extension are removed, also giving
            // "Plugin.A".
            string str = sFile[0].Trim();
            //拡張子が.dllの場合は取り除く
            str = Path.GetFileName(str);
            if (str.ToUpper().EndsWith(TARGET_DLL.ToUpper()))
            {
                str = Path.GetFileNameWithoutExtension(str);
            }
            return str;
        }

        public static void RegistReferencedAssembly(Assembly targetAss)
        {
            AssemblyName[] asmnms = targetAss.GetReferencedAssemblies();
            foreach (AssemblyName asm in asmnms)
            {
                // Keys are upper-cased simple names. A repeated name overwrites the earlier full
                // name, so the most recently registered reference wins.
                if (refAssemblies.ContainsKey(asm.Name.ToUpper()))
                {
                    refAssemblies[asm.Name.ToUpper()] = asm.FullName;
                }
                else
                {
                    refAssemblies.Add(asm.Name.ToUpper(), asm.FullName);
                }
            }
        }
        #endregion GetType()補助


        #endregion Utilityメソッド

        #endregion
    }
}
