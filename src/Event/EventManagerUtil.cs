/*
 * Provides static helpers for the event code: splitting a dotted action path into an assembly
 * part, a type name and a method name, checking argument lists for nulls, collecting argument
 * types, and flattening the innermost levels of a Registry tree into dotted keys with string
 * values.
 */
using System;
using System.Collections.Generic;

namespace MIVELIA.DrView.BFW.Mainframe.Core.Event
{
    /// <summary>
    /// イベント関連のクラスで使用するユーティリティメソッドを定義するクラスです。
    /// </summary>
    internal class EventManagerUtil
    {
        #region メソッド

        #region String操作系

        /// <summary>
        /// 文字列を名前達に分解するメソッドです。
        /// </summary>
        /// <param name="fullName">分解する文字列（パス。PROGIDのような"XXXXXXX.YYYYY.ZZZZZ"、や"MMM.NNN.OOO.AAAAA.BBBBB"を想定）</param>
        /// <returns>分解した文字列に配列</returns>
        internal static string[] SeparateNameType(string fullName)
        {
            // String.Split keeps empty entries, so doubled or trailing dots produce empty segments
            // that count toward the length.
            string[] pathSet = fullName.Split(new char[] { '.' });
            if (pathSet.Length < 3)
            {
                // With fewer than three segments there is no type and method to name, so three
                // empty strings are returned instead of an exception; a null fullName still throws
                // at Split.
                return new string[] { string.Empty, string.Empty, string.Empty };
            }

            System.Text.StringBuilder asmName = new System.Text.StringBuilder();
            // All segments except the last two are rejoined with dots: for "A.B.C.D.E" the loop
            // runs i = 0..2 and builds "A.B.C", so the result is {"A.B.C", "D", "E"}; for "X.Y.Z"
            // it is {"X", "Y", "Z"}.
            for (int i = 0; pathSet.Length - 3 >= i; i++)
            {
                asmName.Append(pathSet[i]);
                if (i < pathSet.Length - 3)
                    asmName.Append(".");
            }

            return new string[] { asmName.ToString(), pathSet[pathSet.Length - 2], pathSet[pathSet.Length - 1] };

        }

        #endregion

        #region 認証系


        /// <summary>
        /// 指定したメソッドパラメータにNullが含まれていないことを調べるメソッドです。
        /// </summary>
        /// <param name="args">確認するメソッドパラメータ</param>
        /// <returns>確認したメソッドパラメータにNullが含まれていた場合、False</returns>
        internal static bool IsNotNullArgs(params object[] args)
        {
            // Returns false at the first null element; an empty argument list yields true.
            bool ret = true;
            foreach (object obj in args)
            {
                if (obj == null)
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// パラメータの型の配列を取得
        /// </summary>
        /// <param name="args">確認するメソッドパラメータ</param>
        /// <returns>メソッドパラメータの型配列</returns>
        internal static System.Type[] GetTypes(object[] args)
        {
            // パラメータから型を取得
            System.Type[] types = new System.Type[args.Length];
            int count = 0;
            foreach (object obj in args)
            {
                // A null element throws here, so nulls must be ruled out before calling, for
                // example with IsNotNullArgs.
                types[count] = obj.GetType();
                count++;
            }
            return types;
        }

        /// <summary>
        /// 指定したレジストリの中で最も深い階層にあるレジストリをキーで返します。
        /// </summary>
        /// <param name="target">探索するレジストリ</param>
        /// <returns>最も深い階層にあるレジストリキーの配列</returns>
        internal static Dictionary<string, string> GetBottomMostRegistry(Registry target)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            // A registry with no child registries is a leaf: its own items are copied, each value
            // converted with ToString.
            if (target.RegistryCount <= 0)
            {
                foreach (KeyValuePair<string, object> pair in target)
                {
                    ret.Add(pair.Key, pair.Value.ToString());
                }
            }
            else
            {
                // Once child registries exist, only their flattened results are returned and this
                // level's own items are left out; keys get the child key as prefix, so a child "a"
                // whose child "b" holds x=1 yields "a.b.x" = "1".
                foreach (string rKeyString in target.RegistryKeys)
                {
                    Registry tmpReg = target.GetRegistry(rKeyString);
                    Dictionary<string, string> retTmp = EventManagerUtil.GetBottomMostRegistry(tmpReg);
                    foreach (string keyString in retTmp.Keys)
                    {
                        ret.Add(rKeyString + "." + keyString, retTmp[keyString]);
                    }
                }
            }
            return ret;
        }
        #endregion

        #endregion
    }
}
