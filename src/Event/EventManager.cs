/*
 * Routes named events to methods found by reflection. RaiseEvent turns the sender and arguments
 * into a parameter map, looks up the event definition (following aliases) and queues it on the
 * worker, which calls back DoProcForward. DoProcForward runs each action of the event in turn: it
 * copies the map, applies the action's param settings, calls Invoke on the action's path and, when
 * the result is a Hashtable whose "Result" value names a forward step, runs that step's event with
 * the result as its map. Invoke resolves namespace, class and method, reusing target instances
 * from a shared list of at most eight, most recently used first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MFEnumeration = MIVELIA.DrView.BFW.Mainframe.Core.MFEnumeration;
using MIVELIA.DrView.BFW.Mainframe.Core.Properties;
using System.Windows;

namespace MIVELIA.DrView.BFW.Mainframe.Core.Event
{
    /// <summary>
    /// Eventマネージャクラスは、Eventのイベントアクションのメイン処理を行います。
    /// </summary>
    public class EventManager : IEventManager
    {
        #region メンバ
        /// <summary>
        /// 実体リストの最大保持数。
        /// </summary>
        private const int MAX_INSTANCELIST = 8;

        /// <summary>
        /// フレームワークeventの第一引数で使用するDictionaryのKey。
        /// </summary>
        private const string KEY_SENDER = "sender";
        /// <summary>
        /// フレームワークeventの第二引数引数で使用するDictionaryのKey。
        /// </summary>
        private const string KEY_ARGS = "args";

        /// <summary>
        /// パラメータ要素のKeyの型を返すためのKey。
        /// </summary>
        private const string KEY_RESULT = "Result";

        /// <summary>
        /// イベント発生時にイベントを受け取るクラスの参照であることを示す記号。
        /// </summary>
        private const string PREFIX_REFERENCE = "ref:";

        /// <summary>
        /// イベント発生時にイベントを受け取るクラスのディープコピーであることを示す記号（上書き）。
        /// </summary>
        private const string PREFIX_OVERWRITE = "copy_overwrite:";
        /// <summary>
        /// イベント発生時にイベントを受け取るクラスのディープコピーであることを示す記号（同名のView/Dataがある場合はそちらをそのまま使用）。
        /// </summary>
        private const string PREFIX_ORIGINAL = "copy_original:";

        /// <summary>
        /// 名前空間、クラス、メソッドのコレクション。
        /// </summary>
        private System.Collections.ArrayList instanceList = null;

        /// <summary>
        /// バックグラウンドスレッド実行クラス。
        /// </summary>
        private EventBackgroundWorker worker = new EventBackgroundWorker();

        /// <summary>
        /// イベント登録クラス。
        /// </summary>
        private EventRegistrar registrar = new EventRegistrar();
        #endregion

        #region コンストラクタ
        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        public EventManager()
        {
            // The list is shared by every Invoke call. The synchronized wrapper guards single
            // calls, and the remove-then-insert sequence in GetClassType is also guarded by the
            // SyncRoot lock in DoInvoke. The initial capacity matches the cap that GetClassType
            // enforces.
            instanceList = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(EventManager.MAX_INSTANCELIST));

            // The worker hands each queued registry and parameter map back through this delegate,
            // so event actions run in DoProcForward.
            worker.OnForward = new ProcForwardEventHandler(DoProcForward);
        }
        #endregion

        #region IEventManager メンバ

        /// <summary>
        /// イベントスレッドのイベントキューをクリアします。
        /// 主にログアウト時のForceShutDownの時に使用されます。
        /// </summary>
        public void ClearEventQueue()
        {
            // Delegates entirely to the worker, which owns the queue that Forward fills.
            worker.ClearQueue();
        }

        /// <summary>
        /// イベントを発生させます。
        /// </summary>
        /// <param name="eventID">発生させるイベントの識別子。</param>
        /// <param name="eventType">イベントの種類（レイヤー）。</param>
        /// <param name="sender">発生元。通常はmeilleurは小要素（MainWindow, AssemblyWindowなど）、SystemSmartは上位インスタンス（IChannelProcessなど）。</param>
        /// <param name="args">イベントの引数。BFWRoutedEventArgsでカバー。</param>
        public void RaiseEvent(string eventID, MFEnumeration.EventType eventType, object sender, RoutedEventArgs args)
        {
            // nullチェック
            if (!EventManagerUtil.IsNotNullArgs(eventID, sender, args))
            {
                // Builds a text description of all four inputs for the message. string.Format
                // writes a null value as empty text.
                string paramInfo = string.Format("eventID={0}, class={1}, sender={2}, args={3}", eventID, eventType.ToString(), sender, args);
                throw new ApplicationException(Resources.MF_EXCEPTION_MSG + MFPlatform.GetMessage("DRV-BFWUI-99000", paramInfo));
            }

            // The argument check above is outside this try, so its exception is not wrapped a
            // second time. Failures below are wrapped with the original as the inner exception.
            try
            {
                // キャスト可能なargsに変換する
                BFWRoutedEventArgs deliveryArgs = CastToBFWRoutedEventArgs(sender, args);

                // Only the parameter map is forwarded. The sender reaches handlers only as the
                // "sender" entry that CastToBFWRoutedEventArgs adds for non-BFW arguments.
                Forward(eventID, eventType, deliveryArgs.paramMap);
            }
            catch (Exception ex)
            {
                // ハンドルされなかったexceptionはapplicationに任せる
                throw new ApplicationException(Resources.MF_EXCEPTION_MSG, ex);
            }
        }

        /// <summary>
        /// BFWRoutedEventArgsへキャストを試みます。
        /// 足りない情報は補完し、コンバータ処理を実施します。
        /// </summary>
        /// <param name="sender">EventManagerInvokeのパラメータ。</param>
        /// <param name="args">EventManagerInvokeのパラメータ。</param>
        /// <returns></returns>
        private BFWRoutedEventArgs CastToBFWRoutedEventArgs(object sender, RoutedEventArgs args)
        {
            // Converts any RoutedEventArgs into a BFWRoutedEventArgs whose paramMap is what gets
            // forwarded.
            BFWRoutedEventArgs deliveryArgs = null;

            // 渡された引数がBFWRoutedEventArgsでない場合は新規にDictionaryを作成し、入れる
            if (args is BFWRoutedEventArgs)
            {
                // The existing paramMap is used unchanged, and sender is not added to it.
                deliveryArgs = (BFWRoutedEventArgs)args;
            }
            else
            {
                // For example, a plain RoutedEventArgs e from a sender s becomes a map {"sender":
                // s, "args": e}.
                deliveryArgs = new BFWRoutedEventArgs();
                deliveryArgs.paramMap.Add(KEY_SENDER, sender);
                deliveryArgs.paramMap.Add(KEY_ARGS, args);
            }
            return deliveryArgs;
        }

        /// <summary>
        /// eventの静的登録定義ファイルのパスを渡して、eventの静的定義を読み込んで登録をします。
        /// </summary>
        /// <param name="filePath"></param>
        public void RegistEventMap(string filePath)
        {
            // Delegates to the registrar, which holds the event definitions read by
            // GetEventRegistry and GetEvent.
            registrar.RegistEventMap(filePath);
        }

        /// <summary>
        /// 不正にeventが登録されていないかどうかを検査します。
        /// 特定の.dllの中でEvent属性を定義していないか、Event属性で発生させるRaiseEventID属性が
        /// イベント定義(eventMap)で使用されていないかどうかを検査します。
        /// <para>もし不正という判断ができた場合はApplicationException(MF_EXCEPTION_MSG)が発生します。</para>
        /// </summary>
        public void CheckIllegalEventRegistered()
        {
            // Delegates to the registrar. Any exception it raises passes straight to the caller.
            registrar.CheckIllegalEventRegistered();
        }

        /// <summary>
        /// 外部インタフェースにあたります。
        /// 渡されたリフレクション情報により、適切なメソッドを呼び出します。
        /// </summary>
        /// <param name="name">呼び出すメソッドへのパス。</param>
        /// <param name="args">呼び出すメソッドの引数。</param>
        /// <returns>呼び出したメソッドの戻り値。</returns>
        public object Invoke(string name, params object[] args)
        {
            // チェック
            if (!EventManagerUtil.IsNotNullArgs(name, args))
            {
                // Builds a description of both inputs for the message. The args array is formatted
                // by its ToString.
                string paramInfo = string.Format("name={0}, args={1}", name, args);
                throw new ApplicationException(Resources.MF_EXCEPTION_MSG + MFPlatform.GetMessage("DRV-BFWUI-99000", paramInfo));
            }
            // Logs by message ID with the path before the call. The matching log after the call is
            // written only when the call succeeds, because failures are rethrown.
            MFPlatform.WriteLogId(MFEnumeration.LogCategory.FrameEventLog, System.Diagnostics.TraceEventType.Information, "DRV-BFWUI-42000", null, name);
            object result = null;
            try
            {
                // The resulting array is indexed by NameTypes: namespace, class, method.
                String[] nameType = EventManagerUtil.SeparateNameType(name);
                result = DoInvoke(nameType, args);
            }
            catch (Exception ex)
            {
                // ハンドルされなかったexceptionはapplicationに任せる
                throw new ApplicationException(Resources.MF_EXCEPTION_MSG, ex);
            }
            MFPlatform.WriteLogId(MFEnumeration.LogCategory.FrameEventLog, System.Diagnostics.TraceEventType.Information, "DRV-BFWUI-42001", null, name);
            return result;
        }

        /// <summary>
        /// 外部インタフェースにあたります。
        /// 渡されたリフレクション情報により、適切なメソッドを呼び出します。
        /// </summary>
        /// <param name="nameType">呼び出すメソッドへのパス。</param>
        /// <param name="args">呼び出すメソッドの引数。</param>
        /// <returns>呼び出したメソッドの戻り値。</returns>
        private object DoInvoke(String[] nameType, params object[] args)
        {
            object result = null;
            System.Reflection.MethodInfo method = null;

            Type classType = null;
            Object instance = null;
            try
            {
                // インスタンスを生成し、Typeを得る
                // The instance is read from the front of the list under the list's lock, so another
                // thread cannot reorder the list between GetClassType and this read.
                lock (instanceList.SyncRoot)
                {
                    // GetClassType always leaves the resolved instance at index 0, which is why
                    // index 0 is read next under the same lock.
                    classType = GetClassType(nameType);
                    instance = instanceList[0];
                }
            }
            catch (Exception ex)
            {
                // Passes the failure up to Invoke, which wraps it in an ApplicationException.
                throw ex;
            }

            // Classの型を得る
            try
            {
                // 引数の型を得る
                Type[] types = EventManagerUtil.GetTypes(args);
                // 該当するメソッドのメソッド情報を取得する。
                method = classType.GetMethod(nameType[(int)(EventManager.NameTypes.Method)], types);
            }
            catch (Exception ex)
            {
                // Reports the namespace and class key together with the method name. Errors from
                // the argument type lookup or from GetMethod end up here.
                throw new Exception(MFPlatform.GetMessage("DRV-BFWUI-42004", Utility.BuildUpKeyString(nameType[(int)(EventManager.NameTypes.NameSpace)], nameType[(int)(EventManager.NameTypes.Class)]), nameType[(int)(EventManager.NameTypes.Method)]), ex);
            }
            // メソッドを実行する。
            try
            {
                // The target is the cached instance. When called from DoProcForward, args holds
                // the single parameter Hashtable, so the target method is matched by that one
                // argument type.
                result = method.Invoke(instance, args);
            }
            catch (Exception ex)
            {
                // Method実行中に発生したException。
                throw new Exception(MFPlatform.GetMessage("DRV-BFWUI-42003", Utility.BuildUpKeyString(nameType[(int)(EventManager.NameTypes.NameSpace)], nameType[(int)(EventManager.NameTypes.Class)]), nameType[(int)(EventManager.NameTypes.Method)], ex.Message), ex);
            }

            return result;
        }


        /// <summary>
        /// 渡された情報よりタイプを得ます。
        /// インスタンスは利用中のものがあればそれを利用します。
        /// </summary>
        /// <param name="nameType"></param>
        /// <returns></returns>
        private System.Type GetClassType(String[] nameType)
        {
            // Besides returning the type, this leaves the instance at the front of instanceList.
            Type result = null;
            // Classの情報を得る
            Object instance = GetClassInstance(nameType);
            // Classがインスタンス化されていない場合はインスタンスを生成し、リストに格納する。
            if (instance == null)
            {
                // IEventKeyの型をMAF_APP_EVENTMAPより取得する。
                result = MFPlatform.SystemRegistry[Utility.BuildUpKeyString(Resources.SYS_REGKEY_ASSEMBLYTYPES, nameType[(int)(EventManager.NameTypes.NameSpace)], nameType[(int)(EventManager.NameTypes.Class)])] as Type;
                // The type comes from the system registry under a key built from the
                // assembly-types prefix, the namespace and the class. When no type is registered
                // there, the call fails below.
                if (result != null)
                {
                    // インスタンスを生成する。
                    instance = Activator.CreateInstance(result);
                    // Logs the creation of a new instance by type name.
                    MFPlatform.WriteLogId(MFEnumeration.LogCategory.FrameEventLog, System.Diagnostics.TraceEventType.Information, "DRV-BFWUI-42005", null, result.Name);

                    // 生成したインスタンスを格納する。
                    // MAX_INSTANCELIST件以上になったら末尾のインスタンスを消す
                    if (MAX_INSTANCELIST <= instanceList.Count)
                    {
                        // The front of the list holds the most recently used instance, so the tail
                        // is the least recently used one. For example, with eight cached instances
                        // a ninth class removes index 7, and the insert below brings the count
                        // back to eight.
                        instanceList.RemoveAt(instanceList.Count - 1);
                    }
                }
                else
                {
                    // Thrown when no type is registered for the namespace and class.
                    throw new Exception(MFPlatform.GetMessage("DRV-BFWUI-42002", Utility.BuildUpKeyString(nameType[(int)(EventManager.NameTypes.NameSpace)], nameType[(int)(EventManager.NameTypes.Class)])));
                }
            }
            else
            {
                // A cached instance supplies its own type, so the registry lookup is skipped.
                result = instance.GetType();
            }
            // インスタンス生成後はリストの先頭に移動する。
            instanceList.Insert(0, instance);

            return result;
        }

        /// <summary>
        /// 渡された情報よりインスタンスを得ます。
        /// </summary>
        /// <param name="nameType">終点の名前空間名とクラス名のArray</param>
        /// <returns>該当クラスのインスタンス</returns>
        private Object GetClassInstance(String[] nameType)
        {
            // 保持しているインスタンスで該当するインスタンスがあればそれを返す。
            for (int i = 0; i < instanceList.Count; i++)
            {
                // Scans from the most recently used instance to the oldest.
                Object instance = instanceList[i];
                // An instance matches only when its ToString equals the key built from the
                // namespace and class.
                if (instance.ToString() == Utility.BuildUpKeyString(nameType[(int)(EventManager.NameTypes.NameSpace)], nameType[(int)(EventManager.NameTypes.Class)]))
                {
                    // Removed here so GetClassType can reinsert it at the front.
                    instanceList.RemoveAt(i);
                    return instance;
                }
            }
            // A null result tells GetClassType to create and register a new instance.
            return null;
        }


        /// <summary>
        /// Forwardを実行します。
        /// </summary>
        /// <param name="eventID">発行イベント名</param>
        /// <param name="eventType">イベントのスレッド種別</param>
        /// <param name="paramMap">Eventの引数</param>
        private void Forward(string eventID, MFEnumeration.EventType eventType, Hashtable paramMap)
        {
            // イベントから紐付いている情報を取得
            Registry registry = GetEventRegistry(eventID);
            // Event IDs that are unknown after alias resolution are dropped without queuing
            // anything.
            if (registry != null)
            {
                // eventType is passed through to the worker along with the registry and map.
                worker.AddEvent(eventType, registry, paramMap);
            }
        }

        /// <summary>
        /// Forward実処理。
        /// </summary>
        /// <param name="individualEventRegistry">個別のイベントへのRegistry物理パス。</param>
        /// <param name="paramMap">個別のイベントに発行するパラメータ。</param>
        /// <remarks>
        /// あくまで内部メソッドなのでエラー処理は行わない。
        /// Invokeメソッドで実施されたエラーは呼び出し元で吸収・出力を行う。
        /// </remarks>
        public void DoProcForward(Registry individualEventRegistry, Hashtable paramMap)
        {
            // individualEventRegistryの内容を設定する。
            List<Registry> actionList = individualEventRegistry[EventRegistrar.KEY_ACTIONS] as List<Registry>;

            // 個別Event呼び出し
            foreach (Registry action in actionList)
            {
                // イベント自体のパラメータを別途コピーしておく
                Hashtable paramMapCopy = paramMap.Clone() as Hashtable;

                // 「param」要素を処理する。
                Hashtable paramMapNew = CreateParameter(action, paramMapCopy);

                //method実行
                String path = action[EventRegistrar.KEY_PATH].ToString();
                // Each action gets its own clone of the event map, so one action's param settings
                // do not leak into the next. Hashtable.Clone is shallow, though, so the values
                // themselves are shared. The map is passed as a single argument. A Hashtable
                // result then drives RecursiveCallForward.
                object resultInvokeHash = Invoke(path, paramMapNew);
                // 階層進行
                RecursiveCallForward(action, resultInvokeHash as Hashtable);
            }
        }

        /// <summary>
        /// パラメータを作成する
        /// </summary>
        /// <param name="individualEventRegistry"></param>
        /// <param name="paramMap"></param>
        private Hashtable CreateParameter(Registry individualEventRegistry, Hashtable paramMap)
        {
            // 引数
            Registry paramRegistry = individualEventRegistry.GetRegistry(EventRegistrar.KEY_PARAM);

            // Without a param element, the map is returned unchanged.
            if (paramRegistry != null)
            {
                // 最下層から取得するための変数（親子構造になっているので下に下がるに連れて上書きしていく）
                Dictionary<string, string> paramMapList = new Dictionary<string, string>();

                // 再下層のRegistryが存在した場合は最下層を探す
                if (0 < paramRegistry.RegistryCount)
                {
                    // Entries from the deepest level are collected first.
                    paramMapList = EventManagerUtil.GetBottomMostRegistry(paramRegistry);
                }

                // 引数が最下層しか登録されていない場合は以下を実行
                foreach (KeyValuePair<String, Object> list in paramRegistry)
                {
                    // 最下層のRegistryに値を設定
                    paramMapList.Add(list.Key, list.Value.ToString());
                }

                // 一番深い部分から順に値設定 (親の値は上書きしない)
                foreach (KeyValuePair<string, string> paramMapBase in paramMapList)
                {
                    // Entries are applied in dictionary order. Because this level's own entries
                    // are added with Dictionary.Add, a key that also appears at the deepest level
                    // makes Add throw before this loop runs.
                    SetupParameter(paramMapBase, paramMap);
                }
            }
            // Returns the same Hashtable it was given, modified in place.
            return paramMap;
        }

        /// <summary>
        ///  引数を要素の参照元ごとの処理を行う
        /// </summary>
        /// <param name="paramMapBase">引数</param>
        private Hashtable SetupParameter(KeyValuePair<string, string> paramMapBase, Hashtable paramMap)
        {
            // Parameterを設定
            Hashtable root = paramMap;
            // Keys are stored upper-cased, so a param "userId" lands under "USERID". A value
            // starting with "ref:" stores the live object from ViewDataRegistry; for example,
            // "ref:X" stores ViewDataRegistry["X"].
            if (paramMapBase.Value.StartsWith(EventManager.PREFIX_REFERENCE))
            {
                // The rest of the value after the prefix is the ViewDataRegistry key.
                string viewModelname = paramMapBase.Value.Substring(EventManager.PREFIX_REFERENCE.Length);
                root[paramMapBase.Key.ToUpper()] = MFPlatform.ViewDataRegistry[viewModelname];
            }
            else if (paramMapBase.Value.StartsWith(EventManager.PREFIX_OVERWRITE))
            {
                // copy_overwrite always replaces any existing value with a fresh deep copy.
                string viewModelname = paramMapBase.Value.Substring(EventManager.PREFIX_OVERWRITE.Length);
                root[paramMapBase.Key.ToUpper()] = DeepCopyViewdata(viewModelname); 
            }
            else if (paramMapBase.Value.StartsWith(EventManager.PREFIX_ORIGINAL))
            {
                string viewModelname = paramMapBase.Value.Substring(EventManager.PREFIX_ORIGINAL.Length);
                // copy_original keeps a value already in the map, such as one from the previous
                // step's result, and copies only when the key is absent.
                if (!root.ContainsKey(paramMapBase.Key.ToUpper()))
                {
                    root[paramMapBase.Key.ToUpper()] = DeepCopyViewdata(viewModelname);
                }
            }
            else
            {
                // Any other value is stored as a literal string.
                root[paramMapBase.Key.ToUpper()] = paramMapBase.Value;
            }

            // CreateParameter ignores this return value and relies on the in-place change.
            return paramMap;
        }

        /// <summary>
        /// ViewModelからinstanceを取得してディープコピーする
        /// </summary>
        /// <param name="key">View/Data名</param>
        /// <returns>ViewModel</returns>
        private object DeepCopyViewdata(string key)
        {
            // When the key is missing or its value is null, the method returns null, and that null
            // is stored as the parameter.
            object viewModel = MFPlatform.ViewDataRegistry[key];
            object newInstance = null;
            if (viewModel != null)
            {
                // 戻り値格納hashMapにキーが設定されているときのみ
                    // 該当のViewModelを戻り値格納hashMapから取得
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                using (System.IO.MemoryStream mstreamSrc = new System.IO.MemoryStream())
                {
                    // BinaryFormatter needs the whole object graph to be serializable; otherwise
                    // Serialize throws.
                    bf.Serialize(mstreamSrc, viewModel);

                    // The bytes go into a second stream positioned at 0, because after Serialize
                    // the source stream's position is at its end.
                    using (System.IO.MemoryStream mstreamDest = new System.IO.MemoryStream(mstreamSrc.ToArray()))
                    {
                        newInstance = bf.Deserialize(mstreamDest);
                    }
                }
            }

            // The copy shares no references with the registry's object.
            return newInstance;
        }

        /// <summary>
        /// method実行結果記載にNextStepがあれば事後処理記載を更に実行する。
        /// </summary>
        /// <param name="individualEventRegistry"></param>
        /// <param name="resultInvokeHash"></param>
        private void RecursiveCallForward(Registry individualEventRegistry, Hashtable resultInvokeHash)
        {
            // A null or non-Hashtable result ends the chain here.
            if (resultInvokeHash != null)
            {
                // 次のStep
                Registry nextEvent = individualEventRegistry.GetRegistry(EventRegistrar.KEY_FORWARD);

                // Without a forward element, nothing follows this action.
                if (nextEvent != null)
                {
                    // resultInvokeHash["Result"]の値を参照する。
                    if (resultInvokeHash[KEY_RESULT] != null)
                    {
                        // 次のStepの名前
                        string resultString = resultInvokeHash[KEY_RESULT].ToString();

                        // resultInvokeHash["Result"]の値がnextEventの値に存在するかを確認する。
                        object nextEventID = nextEvent[resultString];
                        // For example, a result {"Result": "OK"} with a forward entry "OK" →
                        // "EventB" runs EventB's actions, with the result map as their parameters.
                        if (nextEventID != null)
                        {
                            // Goes through alias resolution like Forward does.
                            Registry individualEventRegistryNext = GetEventRegistry(nextEventID.ToString());

                            // 次のStepを実行
                            if (individualEventRegistryNext != null)
                            {
                                // Runs at once on the current thread instead of queuing on the
                                // worker, so each step of a chain nests one level deeper.
                                DoProcForward(individualEventRegistryNext, resultInvokeHash);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 渡されたイベントIDのイベントレジストリを取得します。
        /// </summary>
        /// <param name="eventID">イベントID。</param>
        /// <returns>イベントがあればそのイベントレジストリを、なければnullを返します。</returns>
        private Registry GetEventRegistry(string eventID)
        {
            // イベント情報の取得
            // 呼び出されたイベントの情報を取得
            Registry eventResult = registrar.EventRegistry.GetRegistry(eventID);
            // Aliases are resolved recursively until an entry without an alias is reached.
            if (eventResult != null)
            {
                // alias、要するに別なイベントが指定された場合の処理
                // 指定された別イベントを取得する
                string alias = eventResult[EventRegistrar.KEY_ALIAS] as string;
                if (alias != null)
                {
                    // The aliased event's own definition, actions included, replaces this one.
                    return GetEventRegistry(alias);
                }

            }
            // Returns null when the event ID is unknown.
            return eventResult;
        }

        /// <summary>
        /// 渡されたEvent IDを持つレジストリを取得します。
        /// </summary>
        /// <param name="eventID">検索対象のイベントID。</param>
        /// <returns>対象イベントのレジストリ、もしくは存在しなければnull。</returns>
        public Registry GetEvent(string eventID)
        {
            // A null ID returns null before the lookup.
            if (eventID == null)
            {
                return null;
            }
            // Unlike GetEventRegistry, this does not follow aliases and returns the raw
            // definition.
            Registry eventResult = registrar.EventRegistry.GetRegistry(eventID);
            return eventResult;
        }

        /// <summary>
        /// 初期登録したeventRegistryにその他の定義を追加で登録します。
        /// アプリ側でDefinitionに登録されていない個別のイベントを登録する場合はこちらのメソッドを使用します。
        /// </summary>
        /// <param name="eventID">指定するイベントのID (Key)</param>
        /// <param name="actionRegistry">追記をしたい内容</param>
        public void AddEventAction(string eventID, Registry actionRegistry)
        {
            // Delegates to the registrar. Later RaiseEvent calls then see the added action through
            // GetEventRegistry.
            registrar.RegistEventAction(eventID, actionRegistry);
        }

        #endregion

        #region 各クラスの列挙型情報

        /// <summary>
        /// Invoke名前空間区分
        /// </summary>
        private enum NameTypes
        {
            /// <summary>
            /// 名前空間名
            /// </summary>
            NameSpace = 0,
            /// <summary>
            /// クラス名
            /// </summary>
            Class,
            /// <summary>
            /// メソッド名
            /// </summary>
            Method,
        }
        #endregion
    }
}
