/*
 * Keeps view data for the view layer as a tree of registries whose keys are stored in upper case,
 * filled from XML template files. A registry built from a template reads the first data element
 * and takes the backup flag from it. It stores one default value per child node and records each
 * value's type in types, so later assignments can be type-checked. Writes go through the
 * two-argument indexer, which updates a value here or creates a child registry and passes the rest
 * of the key down. Each stored change raises PropertyChanged on the static TopRegistry, and
 * backup, restore and relation copying are delegated to ViewDataBackup and ViewDataRelation under
 * this registry's lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Markup;
using System.Xml;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// ビュー部が利用するViewDataレジストリクラス。
    /// ビューデータはビューデータテンプレートファイルより生成される。
    /// </summary>
    public class ViewDataRegistry : Registry, INotifyPropertyChanged
    {
        #region メンバ

        /// <summary>
        /// フォーマットエラー：指定したキーの指すデータの型が違っている。
        /// 第一引数：アイテムキー,　第二引数：ビューデータ定義ファイル名
        /// </summary>
        private const string ERR_MSG_DIFFRENT_DATA_TYPE = "アイテムキー[{0}]の更新データの型が定義されたものと異なっています。[{1}]";

        /// <summary>
        /// 実行エラー：ビューデータの構築に失敗
        /// 第一引数：ビューデータテンプレート名
        /// </summary>
        private const string ERR_MSG_CREATE_VIEWDATA = "ビューデータの構築に失敗しました。[{0}]";

        /// <summary>
        /// 実行エラー：ビューデータテンプレート読み込み時のクラスのインスタンス生成に失敗
        /// 第一引数：キー値
        /// </summary>
        private const string ERR_MSG_XMLNODE_TO_VIEWDATA = "ビューデータテンプレート読み込み時のクラスのインスタンス生成に失敗しました。contentsキー[{0}]";

        /// <summary>
        /// 実行エラー：同一キーのビューデータ定義
        /// 第一引数：キー名
        /// </summary>
        private const string ERR_MSG_DEDFIND_SAME_KEY = "同一キー[{0}]のビューデータが定義されています。";

        /// <summary>
        /// 実行エラー：キーに空文字
        /// </summary>
        private const string ERR_MSG_UNDEFIND_VIEWDATA_KEY = "ビューデータテンプレートのcontentsタグのkey属性に空文字が定義されています。";

        /// <summary>
        /// 実行エラー：クラスに空文字
        /// 第一引数：キー名
        /// </summary>
        private const string ERR_MSG_UNDEFIND_VIEWDATA_CLASS = "ビューデータテンプレートのcontentsのclass属性に空文字が定義されています。contentsキー[{0}]";

        /// <summary>
        /// 実行エラー：ビューデータの設定に失敗
        /// 第一引数：ビューデータレジストリ名（キー値), 第二引数：ビューデータキー
        /// </summary>
        private const string ERR_MSG_VIEWDATA_SET = "ビューデータレジストリ[{0}]のビューデータ[{1}]のデータセットに失敗しました。";

        /// <summary>
        /// 実行エラー：ビューデータテンプレートがない
        /// </summary>
        private const string ERR_MSG_INVALID_FILE = "ビューデータテンプレートファイル名が設定されていません。";

        /// <summary>
        /// XMLタグ名：データ定義ファイルのタグ名
        /// </summary>
        private const string TAG_DATA = "data";
        
        /// <summary>
        /// XMLタグ名：バックアップ対象情報属性
        /// </summary>
        private const string ATTR_BACKUP = "backup";

        /// <summary>
        /// XMLタグ名：キー属性
        /// </summary>
        private const string ATTR_KEY = "key";
        
        /// <summary>
        /// XMLタグ名：クラス属性
        /// </summary>
        private const string ATTR_CLASS = "class";
        
        /// <summary>
        /// XMLタグ名：アセンブリ属性
        /// </summary>
        private const string ATTR_ASSEMBLY = "assembly";

        /// <summary>
        /// 文字列表記：文字列クラス文字列
        /// </summary>
        private const string CLASS_TYPE_STRING = "string";

        /// <summary>
        /// 文字列表記：文字列クラスフルネーム
        /// </summary>
        private const string CLASS_TYPE_SYSTEM_STRING = "System.String";

        /// <summary>
        /// PropertyChanged処理
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 格納データ定義
        /// </summary>
        private Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>
        /// 自身の追加などを行った場合にバックアップ対象属性値を設定する。
        /// trueの場合にバックアップ対象となる。
        /// </summary>
        private bool _backupEnabled = true;

        /// <summary>
        /// 自身が格納するビューデータを定義した定義ファイル。
        /// </summary>
        private string templateFile = "";

        /// <summary>
        /// 自身を識別するキー。
        /// </summary>
        private string myselfKey = "";

        /// <summary>
        /// バインド対象としてフレームワークを通じてWindow/UserControlから参照できるようにするマップ。
        /// </summary>
        private DataMap dataMap = null;

        /// <summary>
        /// バックアップを取り扱うクラス。
        /// </summary>
        private ViewDataBackup backup = null;

        /// <summary>
        /// 自身が格納する連想データを取り扱うクラス。
        /// </summary>
        private ViewDataRelation relation = null;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public ViewDataRegistry()
        {
            // Only this constructor builds a DataMap and forwards its PropertyChanged to the top
            // registry's event; registries made by the protected constructor leave dataMap null.
            dataMap = new DataMap(this);
            dataMap.PropertyChanged += new PropertyChangedEventHandler(dataMap_PropertyChanged);
            backup = new ViewDataBackup(this);
            relation = new ViewDataRelation(this);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="key">キー名</param>
        /// <param name="file">ビューデータファイル名（パス含む）</param>
        protected ViewDataRegistry(string key, string file)
        {
            // Key and file must be set before CreateViewData runs, because it loads templateFile
            // and names it in its error message.
            this.myselfKey = key;
            this.templateFile = file;
            if (file != null)
            {
                // A failure here is wrapped by CreateViewData and leaves the constructor, so no
                // half-built registry is returned to the caller.
                CreateViewData();
            }
            
            // CreateViewData only fills values and types and never uses backup or relation, so
            // creating them after it is safe.
            backup = new ViewDataBackup(this);
            relation = new ViewDataRelation(this);
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// ビューデータの最上位レジストリを取得もしくは設定する。
        /// 通常的に利用される想定でないので、取り扱い厳禁。
        /// フレームワークのStart時のビューデータテンプレートファイル指定時に利用される。
        /// </summary>
        public static ViewDataRegistry TopRegistry { get; set; }

        /// <summary>
        /// 指定したキーの指すデータを取得もしくは格納する。
        /// </summary>
        /// <remarks>設定時は連想キーによるデータ複写処理を行う。
        /// </remarks>
        /// <param name="keyItem">キー値</param>
        /// <returns>キー値が指示しているデータ</returns>
        public override object this[string keyItem]
        {
            get
            {
                // The plain indexer always asks for relation copying; use the two-argument form
                // with false to store a value without copying it to related keys.
                return this[keyItem, true];
            }
            set
            {
                this[keyItem, true] = value;
            }
        }

        /// <summary>
        /// 指定したキーの指すデータを取得もしくは格納する。
        /// </summary>
        /// <remarks>設定時に連想キーによるデータ複写処理を行うか否かを指定できる。
        /// </remarks>
        /// <param name="keyItem">キー値</param>
        /// <param name="isCopy">連想キーによるデータ複写を行うか否か</param>
        /// <returns>キー値が指示しているデータ</returns>
        public object this[string keyItem, bool isCopy]
        {
            get
            {
                // Reads take no lock and use the key exactly as given, while the setter
                // upper-cases it, so reads must use the stored upper-case key.
                return base[keyItem];
            }
            set
            {
                try
                {
                    // The key check, the store and any descent into a child registry all happen
                    // while this registry's writer lock is held.
                    registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
                    string errMsg = CheckBeforeMethod(keyItem, KeyType.Item);
                    if (errMsg != null)
                    {
                        throw new ApplicationException(errMsg);
                    }
                    // 強制的に大文字に対応
                    keyItem = keyItem.ToUpper();
                    // When the key splits into one part, it names a value in this registry;
                    // otherwise items[0] names a child registry and items[1] is passed to it.
                    string[] items = RegistryUtility.SeparateKey(keyItem);

                    string key = items[0];
                    if (items.Length == 1)
                    {
                        UpdateValue(key, value, isCopy);
                    }
                    else
                    {
                        // The child is created only if it is missing; the returned flag tells
                        // newly created children apart from existing ones.
                        bool created = AddNewChildRegistry(key);
                        ViewDataRegistry newRegistry = GetRegistry(key);
                        if (created)
                        {
                            // Children that come into being only because a nested key was assigned
                            // are excluded from backup; existing children keep their setting.
                            newRegistry._backupEnabled = false;
                        }
                        // The child's own setter runs with its own lock and wraps its own errors,
                        // so a deep key gives one nested ApplicationException per level.
                        newRegistry[items[1], isCopy] = value;
                    }
                }
                catch (Exception e)
                {
                    // Every failure, including a type mismatch from UpdateValue or a rejected key,
                    // is rethrown with this registry's key and the item key in the message, and
                    // the original is kept as the inner exception.
                    throw new ApplicationException(string.Format(ERR_MSG_VIEWDATA_SET, myselfKey, keyItem), e);
                }
                finally
                {
                    registryLock.ReleaseWriterLock();
                }
            }
        }

        /// <summary>
        /// 自身をビューデータバックアップ対象レジストリとするか否かを取得もしくは設定する。
        /// </summary>
        public bool BackupEnabled
        {
            get
            {
                try
                {
                    registryLock.AcquireReaderLock(RegistryUtility.TIMEOUT_READ);
                    // The value is read inside try so that finally releases the reader lock even
                    // on return.
                    return _backupEnabled;
                }
                finally
                {
                    registryLock.ReleaseReaderLock();
                }
            }
            set
            {
                try
                {
                    registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
                    _backupEnabled = value;
                }
                finally
                {
                    registryLock.ReleaseWriterLock();
                }
            }
        }

        /// <summary>
        /// フレームワークのバインド対象データを取得する。
        /// </summary>
        public DataMap DataMap
        {
            // The live map object is returned, not a copy.
            get { return dataMap; }
        }

        /// <summary>
        /// ビューデータテンプレートで定義したデータ型のディクショナリを取得する。
        /// </summary>
        public Dictionary<string, Type> Types
        {
            // Callers get the live type dictionary; a change made through it changes the type
            // checks in UpdateValue.
            get { return types; }
        }

        /// <summary>
        /// ビューデータテンプレートのファイル名（フルパス含む）を取得する。
        /// </summary>
        public string TemplateFile
        {
            get { return templateFile; }
        }

        /// <summary>
        /// 自身のキーを取得する。
        /// </summary>
        public string MyselfKey
        {
            get { return myselfKey; }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 更新データの格納処理
        /// </summary>
        /// <param name="key">アイテムキー</param>
        /// <param name="value">格納データ</param>
        /// <param name="isCopy">連想キーによるデータ複写を行うか否か</param>
        private void UpdateValue(string key, object value, bool isCopy)
        {
            // Every key stored through this class is also added to types, so types[key] is
            // expected to exist for any key found here.
            if (ContainsKey(key))
            {
                // Keys from the template carry their declared type; keys first added at runtime
                // carry the object type from RegistryUtility.
                if (RegistryUtility.CheckType(value, types[key]))
                {
                    // This is a reference comparison on object: storing the same instance again
                    // does nothing, but an equal value in a different box, for example a second
                    // boxed 5, counts as a change.
                    if (base[key] != value)
                    {
                        base[key] = value;
                        // Any change notifies through TopRegistry, whichever registry in the tree
                        // holds the key.
                        dataMap_PropertyChanged(this, new PropertyChangedEventArgs("DataMap"));

                        // 連想キー指定ありの場合のコピー処理
                        if (isCopy)
                        {
                            // Copying runs only after the new value is stored, so related keys
                            // receive the value that is now current.
                            relation.CopyToRelations(key, value);
                        }

                        // INotifyPropertyChanged実装の場合に、notify_PropertyChangedを登録
                        if (value is INotifyPropertyChanged)
                        {
                            // Subscribing lets a later change inside the object copy it to its
                            // relations through notify_PropertyChanged.
                            INotifyPropertyChanged npc = (INotifyPropertyChanged)value;
                            npc.PropertyChanged += notify_PropertyChanged;
                        }
                    }
                }
                else
                {
                    throw new ApplicationException(string.Format(ERR_MSG_DIFFRENT_DATA_TYPE, key, templateFile));
                }
            }
            else
            {
                // 新規にデータ追加した場合は、型は不明なのでobject型として登録する。
                base[key] = value;
                // A key added here has no declared type, so it is recorded as object. This branch
                // neither copies to relations nor subscribes to the value.
                types.Add(key, RegistryUtility.CLASS_TYPE_OBJECT);
                dataMap_PropertyChanged(this, new PropertyChangedEventArgs("DataMap"));
            }
        }

        /// <summary>
        /// ビューデータの内容をシリアライズしてレジストリオブジェクトとして返す。
        /// </summary>
        /// <returns>内容をシリアライズしたレジストリオブジェクト</returns>
        public override Registry GetSerializedData()
        {
            try
            {
                registryLock.AcquireReaderLock(RegistryUtility.TIMEOUT_READ);
                // The reader lock is held while ViewDataBackup builds the snapshot.
                return backup.GetSerializedData();
            }
            finally
            {
                registryLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// シリアライズされた内容を逆シリアライズしてビューデータ内に格納する。
        /// </summary>
        /// <param name="serial">内容をシリアライズしたレジストリオブジェクト</param>
        public override void SetSerializedData(Registry serial)
        {
            // Restores without checking, in contrast to CheckSerializedData.
            Restore(serial, false);
        }

        /// <summary>
        /// シリアライズされた内容をチェック付きでビューデータ内に格納する。
        /// </summary>
        /// <param name="serial">内容をシリアライズしたレジストリオブジェクト</param>
        public void CheckSerializedData(Registry serial)
        {
            // Same path as SetSerializedData, but with the check flag set for ViewDataBackup.
            Restore(serial, true);
        }

        /// <summary>
        /// シリアライズされたデータの内容を逆シリアライズしてビューデータへ適用する。
        /// </summary>
        /// <param name="serial">シリアライズデータ</param>
        /// <param name="check">チェックを行うか否か</param>
        internal void Restore(Registry serial, bool check)
        {
            try
            {
                registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
                // The writer lock keeps readers and writers of this registry out while the backup
                // data is applied.
                backup.Restore(serial, check);
            }
            finally
            {
                registryLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// ビューデータレジストリのキー値にセットするファイル名を渡して
        /// ビューデータレジストリの構築を行う。
        /// </summary>
        /// <param name="fileName">ビューデータ定義ファイル名</param>
        public void SetViewDataTemplate(string fileName)
        {
            try
            {
                registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);

                // An empty file name is rejected before any existing child is touched.
                if (RegistryUtility.IsEmptyKey(fileName))
                {
                    throw new ApplicationException(ERR_MSG_INVALID_FILE);
                }

                // The child key is the file name without folder or extension, in upper case; for
                // example, views\Order.xml gives ORDER.
                string key = System.IO.Path.GetFileNameWithoutExtension(fileName).ToUpper();
                ViewDataRegistry old = GetRegistry(key);
                if (old != null)
                {
                    old.IsUpdatable = true;
                    // The old child is removed before the new one is built, so if the new template
                    // fails to load, the key is left with no registry at all.
                    RemoveRegistry(key);
                }

                // Building the registry loads and parses the template immediately through the
                // protected constructor.
                ViewDataRegistry newReg = new ViewDataRegistry(key, fileName);
                AddRegistry(key, newReg);
            }
            finally
            {
                registryLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// ビューデータの構築を行う。
        /// </summary>
        private void CreateViewData()
        {
            try
            {
                registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
                XmlDocument xmlDoc = new XmlDocument();
                // This method is also called from Clear while the writer lock is already held, so
                // it takes the lock a second time on the same thread.
                xmlDoc.Load(templateFile);

                // GetElementsByTagName searches the whole document, and only the first data
                // element is used.
                XmlNodeList dataNodeList = xmlDoc.GetElementsByTagName(TAG_DATA);
                XmlNode dataNode = dataNodeList.Item(0);

                // データ構成定義内容に応じたビューデータの構築を行う。
                XmlAttribute attr = dataNode.Attributes[ATTR_BACKUP];
                // The backup attribute is required and must parse as a boolean such as true or
                // false; if it is missing or invalid, the failure is reported through the catch
                // below.
                _backupEnabled = bool.Parse(attr.Value);

                // Contentsノードを回転させて、ビューデータに格納。
                XmlNodeList nodes = dataNode.ChildNodes;
                for (int index = 0; index < nodes.Count; index++)
                {
                    // Comment nodes are skipped; every other child node is treated as one content
                    // definition and must carry key and class attributes.
                    if (nodes[index].NodeType.Equals(XmlNodeType.Comment))
                    {
                        // Commentタグは処理対象外。
                        continue;
                    }

                    // Nodes are stored in document order, so the first duplicate key stops the
                    // load with an error.
                    CreateXmlNodeToViewData(nodes[index]);
                }
            }
            catch (Exception e)
            {
                // The template path is put in the message and the cause is kept as the inner
                // exception, so errors about the XML, the attributes and the types all surface
                // here.
                throw new ApplicationException(string.Format(ERR_MSG_CREATE_VIEWDATA, templateFile), e);
            }
            finally
            {
                registryLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// XMLノード1件分をビューデータへ格納する。
        /// </summary>
        /// <param name="node">XMLノード構造1件</param>
        private void CreateXmlNodeToViewData(XmlNode node)
        {
            // Key and class are validated first, so nothing is stored for a node that lacks either
            // of them.
            CheckContentsNode(node);

            Hashtable attrList = RegistryUtility.XmlNodeToAttributes(node);
            string key = attrList[ATTR_KEY] as string;
            // Keys are upper-cased, so template keys that differ only in case, such as name and
            // Name, count as duplicates.
            key = key.ToUpper();
            if (ContainsKey(key))
            {
                throw new ApplicationException(string.Format(ERR_MSG_DEDFIND_SAME_KEY, key));
            }
            string className = attrList[ATTR_CLASS] as string;
            // The match is case-sensitive: string and System.String become an empty string typed
            // as string, while a name such as String goes through the type lookup below.
            if (className.Equals(CLASS_TYPE_STRING) || className.Equals(CLASS_TYPE_SYSTEM_STRING))
            {
                base[key] = string.Empty;
                types.Add(key, RegistryUtility.CLASS_TYPE_STRING);
            }
            else
            {
                string assembly = attrList[ATTR_ASSEMBLY] as string;
                // The assembly attribute is optional in the sense that nothing checks it here; a
                // null result from the lookup is turned into an error naming the key.
                Type type = RegistryUtility.GetType(assembly, className);
                if (type == null)
                {
                    throw new ApplicationException(string.Format(ERR_MSG_XMLNODE_TO_VIEWDATA, key));
                }
                // The class needs a public parameterless constructor; an array type starts as an
                // empty array. Its property changes are subscribed so that a nested change also
                // copies the item to its relations.
                object obj = RegistryUtility.CreateInstance(type);
                if (obj is INotifyPropertyChanged)
                {
                    INotifyPropertyChanged npc = (INotifyPropertyChanged)obj;
                    npc.PropertyChanged += notify_PropertyChanged;
                }
                // The value and its type are stored under the same key, which keeps the key sets
                // of the values and types in step.
                base[key] = obj;
                types.Add(key, type);
            }
        }

        /// <summary>
        /// 定義ファイルのConetentsルート直下のノード項目内容についてのチェック。
        /// </summary>
        /// <param name="node">チェック対象ノード</param>
        private void CheckContentsNode(XmlNode node)
        {
            // The attributes are read again in CreateXmlNodeToViewData; this method only checks
            // them and stores nothing.
            Hashtable attrList = RegistryUtility.XmlNodeToAttributes(node);
            string key = attrList[ATTR_KEY] as string;
            // 空文字チェック
            if (RegistryUtility.IsEmptyKey(key))
            {
                // 空文字指定はエラー
                throw new ApplicationException(ERR_MSG_UNDEFIND_VIEWDATA_KEY);
            }
    
            string className = attrList[ATTR_CLASS] as string;
            // 空文字チェック
            if (RegistryUtility.IsEmptyKey(className))
            {
                // 空文字指定はエラー
                throw new ApplicationException(string.Format(ERR_MSG_UNDEFIND_VIEWDATA_CLASS, key));
            }
        }

        /// <summary>
        /// Viewデータの各アイテムのPropetyChangedイベント
        /// </summary>
        /// <param name="sender">イベントを起こしたクラスの情報</param>
        /// <param name="e">コール時のイベント引数情報</param>
        private void notify_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The keys are copied into a list first, so the loop works on a fixed set even if
            // relation copying changes stored values.
            List<string> keys = new List<string>(Keys);
            foreach (string key in keys)
            {
                // The sender's Equals decides the match, so the same object stored under several
                // keys is copied once for each key.
                if (sender.Equals(this[key]))
                {
                    // The value is read back through the indexer, and only its one-argument getter
                    // path is used, so no lock is taken here beyond what the caller holds.
                    relation.CopyToRelations(key, this[key]);
                }
            }
        }

        /// <summary>
        /// 連想キー情報を追加する。
        /// 追加された情報は、CreateRelations()メソッドにより構築される。
        /// </summary>
        /// <param name="key">追加対象キー</param>
        /// <param name="relationList">追加対象キーの関連キーリスト</param>
        /// <param name="triggerKey">関連キーの値を指定しているキー</param>
        public void AddRelation(string key, List<string> relationList, string triggerKey)
        {
            // Only records the relation and takes no lock; it has no effect until CreateRelations
            // or CreateAllRelations builds the relations.
            relation.AddRelation(key, relationList, triggerKey);
        }

        /// <summary>
        /// 対象スキーマ情報の構築を行う。
        /// </summary>
        public void CreateRelations()
        {
            try
            {
                registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
                // The relation work runs under the writer lock so that it does not overlap with
                // value updates on this registry.
                relation.CreateRelations();
            }
            finally
            {
                registryLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// 全スキーマ情報の構築を行う。
        /// </summary>
        public void CreateAllRelations()
        {
            try
            {
                registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
                // Same locking as CreateRelations, but ViewDataRelation is asked to build every
                // relation.
                relation.CreateAllRelations();
            }
            finally
            {
                registryLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// スキーマ情報の作成を指示されたソースを基に作成する。
        /// </summary>
        /// <param name="source">対象ソースキー</param>
        /// <param name="target">対象先キー</param>
        /// <param name="targetType">対象先クラス</param>
        internal void CreateRelationSource(string source, string target, Type targetType)
        {
            try
            {
                registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
                // Internal entry used to create one source-to-target relation under this
                // registry's writer lock.
                relation.CreateRelationSource(source, target, targetType);
            }
            finally
            {
                registryLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// このレジストリのValueもしくは子レジストリのデータを消去する。
        /// </summary>
        public override void Clear()
        {
            try
            {
                registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
                // 子レジストリの値を削除する。
                foreach (ViewDataRegistry child in registries.Values)
                {
                    // Children are cleared first, so the check for empty children below sees their
                    // state after clearing.
                    child.Clear();
                }

                // 自身の値を削除する。
                if (Count > 0)
                {
                    // 初期に定義されたキーはビューデータテンプレートで定義されているので、
                    // Clear時にも再度生成するものとする。
                    types.Clear();
                    ((Dictionary<string, object>)this).Clear();

                    // The cast calls the dictionary's own Clear instead of this override, and the
                    // template is then reloaded, so keys from the template come back with fresh
                    // default values and keys added at runtime are gone.
                    if (!RegistryUtility.IsEmptyKey(templateFile))
                    {
                        CreateViewData();
                    }
                }

                // 値も子レジストリも持たなくなった子レジストリ定義を消去する。
                List<string> keys = new List<string>(registries.Keys);
                // The keys are copied into a list because entries are removed from registries
                // inside the loop.
                foreach (string key in keys)
                {
                    ViewDataRegistry child = registries[key] as ViewDataRegistry;
                    // Children refilled from their own template are kept; children that hold no
                    // values and no child registries after clearing are dropped.
                    if (child.Count == 0 && child.RegistryCount == 0)
                    {
                        registries.Remove(key);
                    }
                }
            }
            finally
            {
                registryLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// 指示されたキー値から自身の階層にあたる子レジストリを取得する。
        /// </summary>
        /// <param name="key">子レジストリのキー値</param>
        /// <returns>指定したキー値が指す子レジストリ</returns>
        public ViewDataRegistry GetRegistry(string key)
        {
            // Returns null both when the key is missing and when the stored child is not a
            // ViewDataRegistry.
            return base.GetRegistry(key) as ViewDataRegistry;
        }

        #endregion

        /// <summary>
        /// 子レジストリの登録を行う。
        /// </summary>
        /// <param name="key">子レジストリのキー値</param>
        /// <returns>追加された場合はTrue、もとから存在した場合はFalse。</returns>
        protected override bool AddNewChildRegistry(string key)
        {
            // The key is upper-cased here as well, so callers that pass mixed case still match the
            // keys stored by the indexer.
            key = key.ToUpper();
            bool result = false;
            if (!registries.ContainsKey(key))
            {
                // A null file makes the child template-less, so it starts with no values and no
                // declared types.
                ViewDataRegistry child = new ViewDataRegistry(key, null);
                // New children take over this registry's updatable setting.
                child.IsUpdatable = _isUpdatable;
                registries.Add(key, child);
                result = true;
            }

            // Returning false for an existing child lets the indexer leave that child's backup
            // setting untouched.
            return result;
        }

        /// <summary>
        /// フレームワークから参照できるデータマップの内容が変わった時に実行される処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">プロパティ情報</param>
        private void dataMap_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The event argument passed in is ignored; the notification always goes out from
            // TopRegistry with the name DataMap, and nothing is sent while TopRegistry is unset or
            // has no subscribers.
            if (TopRegistry != null)
            {
                if (TopRegistry.PropertyChanged != null)
                {
                    TopRegistry.PropertyChanged(TopRegistry, new System.ComponentModel.PropertyChangedEventArgs("DataMap"));
                }
            }
        }
    }
}
