/*
 * Builds and applies copy relations between view-data entries, where a template's relations
 * element says that one registry key (source) feeds another (target). CreateRelations walks child
 * registries first and then records each pair in the source's registry. CreateAllRelations
 * afterwards expands every source key into the full set of keys reachable through chained links.
 * CopyToRelations uses that expanded set to write an independent copy of a value to every related
 * key through the top registry. Keys are upper-cased throughout, so matching ignores case.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// レジストリのグループの関連を格納するクラスです。Relationタグで定義された関数の解釈もこのクラスの役割です。
    /// </summary>
    internal class ViewDataRelation
    {
        #region Const

        private const string TAG_RELATIONS = "relations";
        private const string ATTR_TARGET = "target";
        private const string ATTR_SOURCE = "source";

        const string ERR_MSG_CREATE_RELATIONS = "リレーション情報の構築に失敗しました。[{0}]";
        const string ERR_MSG_NOT_FOUND_SOURCE_REGISTRY = "参照元ビューデータ[{0}]の参照先ビューデータレジストリ[{1}]が存在しません。";
        const string ERR_MSG_NOT_FOUND_TAGET_VIEWDATA = "参照元ビューデータ[{0}]が存在しません。";
        const string ERR_MSG_NOT_FOUND_SOURCE_VIEWDATA = "参照元ビューデータ[{0}]の参照先[{1}]は存在しません。";
        const string ERR_MSG_READ_RELATION_TAG = "リレーション情報の読込に失敗しました。";
        const string ERR_MSG_CREATE_RELATION_DIFFRENT_TYPE = "ビューデータの参照元[{0}]と参照先[{1}]は型が異なります。参照元の型[{2}]、参照先の型[{3}]";
        const string ERR_MSG_DOUBLE_DIFINITON_RELATION = "参照先[{0}]と参照元[{1}]の関係が二重定義されています。";
        const string WRN_MSG_SERIALIZE_FAILED = "シリアル化できないデータのため、コピーできません。" +
            "ビューデータテンプレート[{0}]、キー[{1}]";

        #endregion Const

        #region member variables
        /// <summary>
        /// 参照対象のビューデータレジストリ
        /// </summary>
        private ViewDataRegistry vd = null;
        /// <summary>
        /// 参照関係を格納するハッシュテーブル
        /// </summary>
        private Dictionary<string, List<string>> relations = new Dictionary<string, List<string>>();

        /// <summary>
        /// リンク付き参照を含む全ての参照関係を格納するハッシュテーブル
        /// </summary>
        private Dictionary<string, List<string>> allRelations = new Dictionary<string, List<string>>();

        #endregion member variables

        #region constractor
        /// <summary>
        /// アプリケーションダイレクト生成を抑制する
        /// </summary>
        internal ViewDataRelation(ViewDataRegistry vd)
        {
            this.vd = vd;
        }

        #endregion constractor

        #region public methods
        /// <summary>
        /// relationsタグ配下の要素を読み込んでリレーションを構築する。
        /// </summary>
        public void CreateRelations()
        {
            try
            {
                //子レジストリのリレーションを構築する
                foreach (string key in vd.RegistryKeys)
                {
                    // Children are processed before this registry's own template, so one call on
                    // the top registry covers the whole registry tree.
                    ViewDataRegistry reg = vd.GetRegistry(key);
                    reg.CreateRelations();
                }

                //テンプレートの指定がない場合は読込まない
                if (RegistryUtility.IsEmptyKey(vd.TemplateFile))
                {
                    return;
                }

                XmlDocument xml = new XmlDocument();
                xml.Load(vd.TemplateFile);

                XmlNodeList relationNodes = xml.GetElementsByTagName(TAG_RELATIONS);
                // Zero relations elements, or more than one, means no relations are read from this
                // template.
                if (relationNodes.Count != 1)
                {
                    return;
                }

                XmlNodeList list = relationNodes.Item(0).ChildNodes;
                for (int i = 0; i < list.Count; i++)
                {
                    //コメントノードは読み飛ばす
                    if (list[i].NodeType.Equals(XmlNodeType.Comment))
                    {
                        continue;
                    }

                    CreateXmlnodeToRelation(list[i]);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing template file or a bad relation node, is
                // rethrown with the template path.
                throw new ApplicationException(string.Format(ERR_MSG_CREATE_RELATIONS, vd.TemplateFile), ex);
            }

        }

        /// <summary>
        /// xmlノードをビューデータの参照関係情報に設定する。
        /// </summary>
        /// <param name="node">変換するxmlノード</param>
        private void CreateXmlnodeToRelation(XmlNode node)
        {
            try
            {
                Hashtable attributes = RegistryUtility.XmlNodeToAttributes(node);
                string target = attributes[ATTR_TARGET] as string;
                // A missing target or source attribute makes ToUpper throw, which surfaces as the
                // read-relation error.
                target = target.ToUpper();
                string source = attributes[ATTR_SOURCE] as string;
                source = source.ToUpper();

                // ターゲットがBFWによって定義されたキーであることを確認する
                if (!vd.ContainsKey(target))
                {
                    throw new ApplicationException(string.Format(ERR_MSG_NOT_FOUND_TAGET_VIEWDATA, target));
                }

                //sourceが右端から1つ目の.なのでsourceを右端の.か、左端の.かで分割
                //     /<- index->/
                //hoge.fuga.bbb.ccc.ddd
                //            <-sourceKey->
                //<-sourceRegKey->
                int index = source.LastIndexOf(RegistryUtility.SEPARATE_CHAR);
                // Splits at the last separator: source "PANEL.SUB.ITEM" gives registry key
                // "PANEL.SUB" and entry key "ITEM". A source with no separator makes Substring
                // fail and throws.
                string sourceRegKey = source.Substring(0, index);
                index = source.LastIndexOf(RegistryUtility.SEPARATE_CHAR) + RegistryUtility.SEPARATE_CHAR.Length;
                // The pair is stored on the source registry, keyed by its entry and pointing at
                // this registry's key plus the target. The target's type is passed along for the
                // type check there.
                string sourceKey = source.Substring(index);

                // source(ACボードプラグインのビューデータ名の名称付きキー)の確認
                ViewDataRegistry sourceReg = ViewDataRegistry.TopRegistry.GetRegistry(sourceRegKey);

                // 参照元レジストリがBFW定義値であることを確認する
                if (sourceReg == null)
                {
                    throw new ApplicationException(string.Format(ERR_MSG_NOT_FOUND_SOURCE_REGISTRY, target, source));
                }
                //ターゲットのvdレジストリのキーとKEYを渡して参照を生成する
                sourceReg.CreateRelationSource(sourceKey, vd.MyselfKey + RegistryUtility.SEPARATE_CHAR + target, vd.Types[target]);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ERR_MSG_READ_RELATION_TAG, ex);
            }
        }

        /// <summary>
        /// ソース(参照元)のキーに対し、ターゲット(参照先)のキーを定義する
        /// </summary>
        /// <param name="source">参照元キー</param>
        /// <param name="target">参照先キー</param>
        internal void CreateRelationSource(string source, string target, Type targetType)
        {
            // Both sides are upper-cased, matching how CreateXmlnodeToRelation builds them.
            source = source.ToUpper();
            target = target.ToUpper();

            //参照元がBFW定義値であることを確認する
            if (!vd.ContainsKey(source))
            {
                throw new ApplicationException(string.Format(ERR_MSG_NOT_FOUND_SOURCE_VIEWDATA, target, source));
            }

            //参照元と参照先のビューデータレジストリの型が同じであることを確認.
            //一本のパラメータで参照されてたら片側エディタを作るとき困る。
            if (vd.Types[source] != targetType)
            {
                // The types must be identical; a target typed as a subclass or interface of the
                // source type is rejected.
                throw new ApplicationException(
                    string.Format(ERR_MSG_CREATE_RELATION_DIFFRENT_TYPE, target, source, targetType, vd.Types[source]));
            }

            //参照元のリスト
            if (!relations.ContainsKey(source))
            {
                // Each source entry maps to a list of full target keys such as "REGB.ITEM2".
                relations.Add(source, new List<string>());
            }

            //参照先を追加
            List<string> targetList = relations[source];
            //ターゲットの二重登録。上記コールで入力制限されるため一致するが念の為実装しておく。
            if (targetList.Contains(target))
            {
                // The same pair defined twice in templates is an error, not a silent duplicate.
                throw new ApplicationException(
                    string.Format(ERR_MSG_DOUBLE_DIFINITON_RELATION, source, target));
            }

            targetList.Add(target);

        }

        /// <summary>
        /// Create the relations possessed by a ViewDataRegistry in the tracing of a link.
        /// All the relation which contains the link as for the relation grouping it is created
        /// notwithstanding the inside of the grouping of xml.
        /// This method uses recursion.
        /// </summary>
        internal void CreateAllRelations()
        {
            // Relations from every registry must already exist, because the walk below reads other
            // registries' relation lists through TopRegistry.
            foreach (string key in vd.RegistryKeys)
            {
                ViewDataRegistry reg = vd.GetRegistry(key);
                reg.CreateAllRelations();
            }

            // Must run once per instance, since Add on allRelations throws for a key already
            // present from an earlier run.
            foreach (string keyItem in relations.Keys)
            {
                // The full key of the starting entry, such as "REGA.X", lets the walk recognise a
                // loop back to its start.
                String triggerKey = vd.MyselfKey + RegistryUtility.SEPARATE_CHAR + keyItem;

                //内部でrelationsを辿って関連するキーのリストを作成する。
                List<string> relationList = new List<string>();
                //内部で自分自身が何回参照されていても参照自体は無限ループけを発生させない。
                AddRelation(keyItem, relationList, triggerKey);

                //リンクを辿ったすべての参照関係をキーに格納する
                allRelations.Add(keyItem, relationList);
            }
        }

        /// <summary>
        /// 参照先がリンクを辿って参照している先のキーを内部のリレーションリストに追加する。
        /// </summary>
        /// <param name="keyItem">リレーションの先があるキー</param>
        /// <param name="relationList">関連する参照キーを格納しているリスト</param>
        internal void AddRelation(string keyItem, List<string> relationList, string triggerKey)
        {
            // Walks depth first. With links REGA.X to REGB.Y, REGB.Y to REGC.Z and REGC.Z back to
            // REGA.X, the list for X becomes [REGB.Y, REGC.Z]. The link back to REGA.X matches the
            // trigger key, which stops the cycle.
            if (relations.ContainsKey(keyItem))
            {

                List<string> links = relations[keyItem];
                foreach (string link in links)
                {
                    // 引き金となった参照からの参照は呼出し元に戻ったことをしるため無限ループになるので処理しない
                    // 以前の参照からの参照は以前の参照による作成内容のため、いまの参照による処理を実行しなくて良い。
                    if (triggerKey.Equals(link) || relationList.Contains(link))
                    {
                        // A key already in the list is skipped, so each reachable key is added
                        // once even when several paths lead to it.
                        continue;
                    }

                    relationList.Add(link);

                    int index = link.LastIndexOf(RegistryUtility.SEPARATE_CHAR);
                    // Links are full keys, split at the last separator into the owning registry
                    // key and the entry key, as in CreateXmlnodeToRelation.
                    string linkRegKey = link.Substring(0, index);
                    // ビューデータレジストリを指定したビューデータレジストリを取得する
                    ViewDataRegistry linkReg = ViewDataRegistry.TopRegistry.GetRegistry(linkRegKey);

                    index = link.LastIndexOf(RegistryUtility.SEPARATE_CHAR) + RegistryUtility.SEPARATE_CHAR.Length;
                    string linkKey = link.Substring(index);
                    // Continues the walk in the registry that owns the linked entry, sharing the
                    // same list and trigger key.
                    linkReg.AddRelation(linkKey, relationList, triggerKey);
                }
            }
        }

        /// <summary>
        /// あるキーを参照しているビューデータのキーに参照値をコピーする。
        /// </summary>
        /// <param name="keyItem"></param>
        /// <param name="value"></param>
        internal void CopyToRelations(string keyItem, object value)
        {
            // Keys with no relations are ignored, so writes to unrelated entries cost only this
            // lookup.
            if (allRelations.ContainsKey(keyItem))
            {
                List<string> relations = allRelations[keyItem];
                for (int i = 0; i < relations.Count; i++)
                {
                    object obj = null;
                    // A fresh copy is made for each target so no two related entries share one
                    // instance. Null stays null, ICloneable uses its own Clone, and anything else
                    // goes through a binary serialize and deserialize round trip.
                    if (value == null)
                    {
                        obj = null;
                    }
                    else if (value is ICloneable)
                    {
                        obj = ((ICloneable)value).Clone();
                    }
                    else
                    {
                        try
                        {
                            //ISerializableが多くの場合あり。
                            obj = RegistryUtility.Deserialize(RegistryUtility.Serialize(value));
                        }
                        catch (Exception sEx)
                        {
                            Dictionary<string, object> exMsg = new Dictionary<string, object>();
                            exMsg[Properties.Resources.LOG_EXTEND] = sEx;
                            string warnMessage = string.Format(WRN_MSG_SERIALIZE_FAILED, vd.TemplateFile, keyItem);
                            MFPlatform.WriteLog(MFEnumeration.LogCategory.FrameEventLog,
                                System.Diagnostics.TraceEventType.Warning, warnMessage, exMsg);
                            // Only this target is skipped after the warning; the remaining targets
                            // still receive copies.
                            continue;
                        }
                    }
                    // Writes by full key through the top registry, so targets in any registry can
                    // be reached.
                    ViewDataRegistry.TopRegistry[relations[i], false] = obj;
                }
            }
        }
        #endregion public methods
    }
}
