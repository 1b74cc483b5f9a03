/*
 * Reads event map XML files into one Registry keyed by event id and validates the links between
 * events. RegistEventMap loads a file and passes each event element to AnalyzeEventNode, which
 * stores the alias, the immediate flag, a list of action registries and the source file under that
 * id. Each action path must resolve to a registered type with a public Hashtable-to-Hashtable
 * method, and alias and forward targets are checked for reference cycles against events already
 * loaded. RegistEventAction appends actions from other sources, and after loading,
 * CheckIllegalEventRegistered confirms that every alias and forward target exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.IO;
using System.Reflection;
using MIVELIA.DrView.BFW.Mainframe.Core.Properties;

namespace MIVELIA.DrView.BFW.Mainframe.Core.Event
{
    /// <summary>
    /// Event登録を管理するクラスです。
    /// </summary>
    internal class EventRegistrar
    {
        #region フィールド

        #region KEY

        /// <summary>event の Xmlのキー値です。</summary>
        internal const string KEY_EVENT = "event";
        /// <summary>actions の Xmlのキー値です。</summary>
        internal const string KEY_ACTIONS = "actions";
        /// <summary>alias の Xmlのキー値です。</summary>
        internal const string KEY_ALIAS = "alias";
        /// <summary>immediate の Xmlのキー値です。</summary>
        internal const string KEY_IMMEDIATE = "immediate";
        /// <summary>forward の Xmlのキー値です。</summary>
        internal const string KEY_FORWARD = "forward";
        /// <summary>param の Xmlのキー値です。</summary>
        internal const string KEY_PARAM = "param";
        /// <summary>id の Xmlのキー値です。</summary>
        internal const string KEY_ID = "id";
        /// <summary>path の Xmlのキー値です。</summary>
        internal const string KEY_PATH = "path";
        /// <summary>key の Xmlのキー値です。</summary>
        internal const string KEY_KEY = "key";
        /// <summary>value の Xmlのキー値です。</summary>
        internal const string KEY_VALUE = "value";
        /// <summary>file の Xmlのキー値です。</summary>
        internal const string KEY_FILE = "file";

        #endregion

        #region KEY

        /// <summary>イベント情報マップを格納するレジストリです。</summary>
        private Registry eventRegistry = new Registry();

        #endregion

        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        internal EventRegistrar()
        {
        }
        #endregion

        #region プロパティ
        #region インターフェース実装

        #endregion

        #region インターフェース公開

        /// <summary>
        /// イベント管理レジストリを取得するプロパティです。
        /// </summary>
        internal Registry EventRegistry
        {
            get { return eventRegistry; }
        }

        #endregion
        #endregion

        #region メソッド

        #region インターフェース実装

        /// <summary>
        /// イベントマップファイルをレジストリに格納するメソッドです。
        /// </summary>
        /// <param name="filePath">イベント情報が記載されているXml File の Path</param>
        internal void RegistEventMap(string filePath)
        {
            // A null path reaches IsNotNullArgs as one null element, so it returns false and
            // loading stops before any XML is read.
            if (!EventManagerUtil.IsNotNullArgs(filePath))
            {
                string message = string.Format("filePath={0}", filePath);
                throw new ApplicationException(Resources.MF_EXCEPTION_MSG + MFPlatform.GetMessage("DRV-BFWUI-99000", message));
            }

            MFPlatform.WriteLogId(MFEnumeration.LogCategory.DebugLog, TraceEventType.Information, "DRV-BFWUI-41000", null, filePath);

            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the file refers
            // to.
            doc.XmlResolver = null;

            try
            {
                doc.Load(filePath);
            }
            catch (Exception excep)
            {
                // A missing or malformed file becomes an ApplicationException whose message
                // carries the path and whose inner exception is the load error.
                throw new ApplicationException(Resources.MF_EXCEPTION_MSG + MFPlatform.GetMessage("DRV-BFWUI-41008", new string[] { filePath }), excep);
            }

            // GetElementsByTagName matches event elements at any depth, in document order.
            XmlNodeList nodeList = doc.GetElementsByTagName(KEY_EVENT);
            foreach (XmlNode node in nodeList)
            {
                // The first event that fails aborts the rest of the file; events processed before
                // it stay in the registry.
                try
                {
                    AnalyzeEventNode(filePath, node);
                }
                catch (Exception excep)
                {
                    throw new ApplicationException(Resources.MF_EXCEPTION_MSG, excep);
                }
            }
            MFPlatform.WriteLogId(MFEnumeration.LogCategory.DebugLog, TraceEventType.Information, "DRV-BFWUI-41001", null);
        }

        /// <summary>
        /// XmlのEventノードを解析するメソッドです。
        /// </summary>
        /// <param name="filePath">イベント情報が記載されているXml File の Path</param>
        /// <param name="eventNode">Event ノード</param>
        private void AnalyzeEventNode(string filePath, XmlNode eventNode)
        {
            // Entries are written in the order alias, immediate, actions, source file; the alias
            // and forward error messages later read the file entry of the event they refer to.
            RegistAliasEventRegistry(filePath, eventNode);
            //IMMEDIATE を格納
            XmlAttribute immediateAttribute = eventNode.Attributes[KEY_IMMEDIATE];
            if (immediateAttribute != null)
            {
                // The attribute text is stored as given, without parsing.
                eventRegistry[Utility.BuildUpKeyString(eventNode.Attributes[KEY_ID].Value, KEY_IMMEDIATE)] = immediateAttribute.Value;
            }
            RegistActionEventRegistry(filePath, eventNode);
            //イベントが記載されているファイルの情報を格納
            eventRegistry[Utility.BuildUpKeyString(eventNode.Attributes[KEY_ID].Value, KEY_FILE)] = filePath;
        }

        /// <summary>
        /// Actionタグをレジストリに格納するメソッドです。
        /// </summary>
        /// <param name="filePath">イベント情報が記載されているXml File の Path</param>
        /// <param name="eventNode">event タグの記載された XMLNode</param>
        private void RegistActionEventRegistry(string filePath, XmlNode eventNode)
        {
            XmlNodeList actionNodes = eventNode.ChildNodes;
            //ACTION を格納
            eventRegistry[Utility.BuildUpKeyString(eventNode.Attributes[KEY_ID].Value, KEY_ACTIONS)] = new List<Registry>();
            foreach (XmlNode actionNode in actionNodes)
            {
                // Only comment nodes are skipped; every other child is treated as an action and
                // must carry a path attribute.
                if (actionNode.NodeType.Equals(XmlNodeType.Comment)) continue;
                //クラス情報あった場合、その情報をすべてレジストリに格納する
                bool check = GetClassTypeMethod(actionNode.Attributes[KEY_PATH].Value);
                // A path that does not resolve to a valid handler aborts the event with a message
                // naming the file, event id and path.
                if (check)
                {
                    RegistEventRegistry(eventNode.Attributes[KEY_ID].Value, actionNode, filePath);
                }
                else
                {
                    throw new Exception(MFPlatform.GetMessage("DRV-BFWUI-41009", new string[] { filePath, eventNode.Attributes[KEY_ID].Value, actionNode.Attributes[KEY_PATH].Value }));
                }
            }
        }

        /// <summary>
        /// Alias情報をレジストリに格納するメソッドです。
        /// </summary>
        /// <param name="filePath">イベント情報が記載されているXml File の Path</param>
        /// <param name="eventNode">event タグの記載された XMLNode</param>
        private void RegistAliasEventRegistry(string filePath, XmlNode eventNode)
        {
            XmlAttribute aliasAttribute = eventNode.Attributes[KEY_ALIAS];
            //ALIAS を格納
            if (aliasAttribute != null)
            {
                // Rejects an alias that names the event itself or leads back to it through aliases
                // or forwards of events already registered; the message includes the file of the
                // aliased event.
                if (!IsNotCrossReference(eventNode.Attributes[KEY_ID].Value, aliasAttribute.Value))
                {
                    string fileName = eventRegistry[Utility.BuildUpKeyString(aliasAttribute.Value, EventRegistrar.KEY_FILE)] as string;
                    string[] messageValue = new string[] { filePath, eventNode.Attributes[KEY_ID].Value, aliasAttribute.Value, fileName };
                    throw new Exception(Resources.MF_EXCEPTION_MSG + MFPlatform.GetMessage("DRV-BFWUI-41011", messageValue));
                }
                eventRegistry[Utility.BuildUpKeyString(eventNode.Attributes[KEY_ID].Value, KEY_ALIAS)] = aliasAttribute.Value;
            }
        }

        /// <summary>
        /// マップファイルに記載されているアクションをレジストリに格納するメソッドです。
        /// </summary>
        /// <param name="eventIdName"></param>
        /// <param name="actionNode"></param>
        /// <param name="filePath"></param>
        private void RegistEventRegistry(string eventIdName, XmlNode actionNode, string filePath)
        {
            Registry actionReg = new Registry();
            if (actionNode.Attributes[KEY_PATH].Value != null)
            {
                actionReg[KEY_PATH] = actionNode.Attributes[KEY_PATH].Value;
            }
            foreach (XmlNode childNode in actionNode.ChildNodes)
            {
                // Only child elements named forward or param are read; other children of an action
                // are ignored.
                if (childNode.Name.Equals(KEY_FORWARD))
                {
                    // Same rule as for aliases: the forward target may not be this event, nor lead
                    // back to it.
                    if (!IsNotCrossReference(eventIdName, childNode.Attributes[KEY_EVENT].Value))
                    {
                        string fileName = eventRegistry[Utility.BuildUpKeyString(childNode.Attributes[KEY_EVENT].Value, EventRegistrar.KEY_FILE)] as string;
                        string[] messageValue = new string[] { filePath, eventIdName, childNode.Attributes[KEY_EVENT].Value, fileName };
                        throw new Exception(Resources.MF_EXCEPTION_MSG + MFPlatform.GetMessage("DRV-BFWUI-41010", messageValue));
                    }
                    // Stored under a key built from forward and the forward id, which CheckForward
                    // and CheckAliasForward read back as the action's forward sub-registry; a
                    // repeated forward id keeps the last target.
                    actionReg[Utility.BuildUpKeyString(KEY_FORWARD, childNode.Attributes[KEY_ID].Value)] = childNode.Attributes[KEY_EVENT].Value;
                }
                if (childNode.Name.Equals(KEY_PARAM))
                {
                    // Params are stored the same way under param plus the key attribute; a
                    // repeated key keeps the last value.
                    actionReg[Utility.BuildUpKeyString(KEY_PARAM, childNode.Attributes[KEY_KEY].Value)] = childNode.Attributes[KEY_VALUE].Value;
                }
            }
            // The list was created for this event in RegistActionEventRegistry; actions are
            // appended in document order.
            List<Registry> actionList = eventRegistry[Utility.BuildUpKeyString(eventIdName, KEY_ACTIONS)] as List<Registry>;
            actionList.Add(actionReg);
        }

        /// <summary>
        /// パスが指定した型であるか調べるメソッドです。
        /// </summary>
        /// <param name="path">調べる文字列</param>
        /// <returns>true:指定した型,false:指定した型でない</returns>
        private bool GetClassTypeMethod(string path)
        {
            // For "Asm.Sub.MyType.Run" this gives assembly part "Asm.Sub", type name "MyType" and
            // method name "Run".
            string[] name = EventManagerUtil.SeparateNameType(path);
            // アセンブリに定義されているか判定
            Type mType = MFPlatform.SystemRegistry[Utility.BuildUpKeyString(Resources.SYS_REGKEY_ASSEMBLYTYPES, name[0], name[1])] as Type;
            if (mType == null)
            {
                return false;
            }

            //特定の名前のメソッドが特定の位置にあるか調べる
            MethodInfo eventMngMethod = mType.GetMethod(name[2], new Type[] { typeof(Hashtable) });
            if (eventMngMethod == null || eventMngMethod.ReturnType != typeof(Hashtable))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 指定したイベントIDが処理起動関係をクロスリファレンスしていないことを調べるメソッドです。
        /// </summary>
        /// <param name="eventID">確認するイベントID(元)</param>
        /// <param name="refEvent">確認するイベントID(先)</param>
        /// <returns>確認したイベントIDが処理起動関係の場合true</returns>
        private bool IsNotCrossReference(string eventID, string refEvent)
        {
            // An event that refers to itself counts as a cycle straight away.
            if (eventID.Equals(refEvent)) return false;
            // A target not registered yet passes here; whether it exists at all is checked by
            // CheckIllegalEventRegistered.
            Registry individualEventRegistry = eventRegistry.GetRegistry(refEvent);
            //指定のEventIDが存在した場合エイリアスおよび処理起動関係のチェックを行う
            if (individualEventRegistry != null)
            {
                // Follows the target's forwards first, then its alias, recursively. Example: A has
                // alias B; when B is loaded with a forward to A, CheckAlias on A finds alias "B"
                // equal to the event id and the load fails.
                if (!CheckForward(eventID, individualEventRegistry) || !CheckAlias(eventID, individualEventRegistry))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 指定したEventIDのなかからALIASのクロスリファレンスチェックを行います。
        /// </summary>
        /// <param name="eventID">確認するイベントID</param>
        /// <param name="individualEventRegistry">指定のイベントIDがもつレジストリ</param>
        /// <returns>true:クロスリファレンスされていない、false:されている</returns>
        private bool CheckAlias(string eventID, Registry individualEventRegistry)
        {
            //エイリアスのチェック
            string aliasValue = individualEventRegistry[EventRegistrar.KEY_ALIAS] as string;
            // Walks the alias chain: an alias equal to the event id is a cycle, otherwise the
            // aliased event is checked in turn.
            if (aliasValue != null)
            {
                if (eventID.Equals(aliasValue))
                {
                    return false;
                }
                return IsNotCrossReference(eventID, aliasValue);
            }
            return true;
        }

        /// <summary>
        /// 指定したEventIDのなかからFORWARDのクロスリファレンスチェックを行います。
        /// </summary>
        /// <param name="eventID">確認するイベントID</param>
        /// <param name="individualEventRegistry">指定したイベントIDがもつレジストリ</param>
        /// <returns>true:クロスリファレンスされていない、false:されている</returns>
        private bool CheckForward(string eventID, Registry individualEventRegistry)
        {
            //アクションのチェック
            List<Registry> actionList = individualEventRegistry[EventRegistrar.KEY_ACTIONS] as List<Registry>;
            // Each forward value of each action of the target is compared with the event id and
            // then followed recursively.
            foreach (Registry actionRegistry in actionList)
            {
                Registry forwardRegistry = actionRegistry.GetRegistry(EventRegistrar.KEY_FORWARD);
                if (forwardRegistry != null)
                {
                    foreach (string value in forwardRegistry.Values)
                    {
                        if (eventID.Equals(value)) return false;
                        if (!IsNotCrossReference(eventID, value)) return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// イベントのアクションをレジストリに格納するメソッドです。
        /// </summary>
        /// <param name="eventIdName">イベントのキー</param>
        /// <param name="actionRegistry">イベントアクション情報のレジストリ</param>
        internal void RegistEventAction(string eventIdName, Registry actionRegistry)
        {
            //アクションファイルに格納されているアクションはアクションレジストリにpath が格納されていない
            if (actionRegistry[KEY_PATH] == null || !GetClassTypeMethod((string)actionRegistry[KEY_PATH]))
            {
                // Unlike map loading, an action with no path or with a path that does not resolve
                // is dropped without an error.
                return;
            }

            //アクションはアクションファイルが記載されているので、Key として記載されていない
            List<Registry> actionList = eventRegistry[Utility.BuildUpKeyString(eventIdName, KEY_ACTIONS)] as List<Registry>;
            // Creates the actions list when the id has none yet, so actions can be attached to ids
            // that no map file defined.
            if (actionList == null)
            {
                actionList = new List<Registry>();
                eventRegistry[Utility.BuildUpKeyString(eventIdName, KEY_ACTIONS)] = actionList;
            }
            // The caller's registry object itself is stored, so later changes to it show up in the
            // event.
            actionList.Add(actionRegistry);
        }

        /// <summary>
        /// 不正時に読み込まれたイベントIDがないかチェックします。
        /// </summary>
        internal void CheckIllegalEventRegistered()
        {
            // Targets defined in any loaded file count as present, so this check is meaningful
            // once all maps are in.
            try
            {
                //  Eventのレベルが深い場合を想定してListから検査するように修正
                foreach (string eventID in EventRegistry.RegistryKeys)
                {
                    // A new list per top-level key collects that key and every nested key whose
                    // level holds items.
                    List<string> eventList = new List<string>();
                    //check event registry
                    StoreEventID(eventID, eventList);

                    foreach (string evt in eventList)
                    {
                        // Each collected key is resolved again from the root; keys that resolve to
                        // no registry are skipped.
                        Registry individualEventRegistry = EventRegistry.GetRegistry(evt);
                        if (individualEventRegistry == null)
                        {
                            continue;
                        }
                        //check Alias Forward
                        CheckAliasForward(evt, individualEventRegistry);
                    }
                }
            }
            catch (Exception excep)
            {
                // The first missing target ends the check, wrapped with the framework exception
                // prefix.
                throw new ApplicationException(Resources.MF_EXCEPTION_MSG, excep);
            }
        }

        /// <summary>
        /// EventIDをリストに格納するメソッドです。Event情報を格納するレジストリを分析し、処理起動の上限が深いことを考慮して使用してください。
        /// </summary>
        /// <param name="eventID">探索するイベントID</param>
        /// <param name="eventList">評価するリスト</param>
        private void StoreEventID(string eventID, List<string> eventList)
        {
            Registry reg = EventRegistry.GetRegistry(eventID);
            if (reg != null)
            {
                // Only levels holding items are listed; a level with nothing but child registries
                // just leads the search deeper.
                if (reg.Count != 0)
                {
                    eventList.Add(eventID);
                }
                if (reg.RegistryCount != 0)
                {
                    foreach (string val in reg.RegistryKeys)
                    {
                        // Child keys are combined with the parent key so they resolve from the
                        // root: for a level grp with no items and children x and y that hold
                        // items, the list gets the keys built from grp and x and from grp and y.
                        StoreEventID(Utility.BuildUpKeyString(eventID, val), eventList);
                    }
                }
            }
        }

        /// <summary>
        /// ALIAS、FORWARDで指定したEventIDが存在するかまどうか調査するメソッドです。
        /// </summary>
        /// <param name="eventID">調査するイベントID</param>
        /// <param name="individualEventRegistry">イベント情報を格納したレジストリ</param>
        /// <exception cref="Exception">起動できないイベントID</exception>
        private void CheckAliasForward(string eventID, Registry individualEventRegistry)
        {
            // The defining file of the checked event is used only in the error messages.
            string fileName = individualEventRegistry[EventRegistrar.KEY_FILE] as string;
            //エイリアスのチェック
            string aliasValue = individualEventRegistry[EventRegistrar.KEY_ALIAS] as string;
            if (aliasValue != null)
            {
                Registry individualAliasEventRegistry = EventRegistry.GetRegistry(aliasValue);
                if (individualAliasEventRegistry == null)
                {
                    // An alias naming an id that has no registry is reported with the event id,
                    // alias and file.
                    throw new Exception(MFPlatform.GetMessage("DRV-BFWUI-41012", eventID, aliasValue, fileName));
                }
            }
            //アクションのチェック
            List<Registry> actionList = individualEventRegistry[EventRegistrar.KEY_ACTIONS] as List<Registry>;
            // Each forward target of each action must itself resolve to a registry, otherwise the
            // check fails with message 41014.
            foreach (Registry actionRegistry in actionList)
            {
                Registry forwardRegistry = actionRegistry.GetRegistry(EventRegistrar.KEY_FORWARD);
                if (forwardRegistry != null)
                {
                    foreach (string value in forwardRegistry.Values)
                    {
                        Registry individualForwardEventRegistry = EventRegistry.GetRegistry(value);
                        if (individualForwardEventRegistry == null)
                        {
                            throw new Exception(MFPlatform.GetMessage("DRV-BFWUI-41014", eventID, value, fileName));
                        }
                    }
                }
            }
        }

        #endregion

        #region インターフェース公開

        #endregion

        #region 再定義

        #endregion

        #region イベントハンドラ

        #endregion

        #endregion

        #region プロテクテッド

        #endregion

        #region プライベート

        #endregion
    }
}
