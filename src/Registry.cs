/*
 * Keeps a tree of named values. Each Registry holds its own items in the inherited dictionary and
 * its child Registry objects in a separate map, and keys are upper-cased on the way in. A key that
 * splits into more than one part is passed down one level per call: this level takes the first
 * part as a child name and hands the rest to that child's own method. The indexer and the registry
 * methods take this instance's reader or writer lock, so a nested call holds the parent's lock
 * while the child takes its own. Add, set, remove and clear calls are refused while the updatable
 * flag is off. Custom serialization writes items and children under prefixed names together with
 * key lists, and a backup helper serves the snapshot calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
	/// <summary>
	/// 情報を保持するDictionaryのサブクラスです。<br/>
	/// 子となるRegistryクラスを生成し、KeyとなるString値をキーに情報を管理します。<br/>
	/// <br/>
	/// 単体データの取得、更新は、これまでのDictinariyと同様の操作が可能です。<br/>
	/// </summary>
	[Serializable]
    public class Registry : Dictionary<string, object>, ISerializable
    {
		#region "定数"

		/// <summary>
		/// 子のレジストリキーを保持する情報のヘッダ文字列
		/// </summary> 
		private const string INFO_REG_HEAD = "REG_";
		/// <summary>
		/// データアイテムを保持する情報のヘッダ文字列
		/// </summary> 
		private const string INFO_ITEM_HEAD = "ITEM_";
		/// <summary>
		/// キー配列を識別する文字列
		/// </summary> 
		private const string INFO_ITEMS_KEYS = "ITEMS_KEYS";
		/// <summary>
		/// 子のレジストリキーの配列を識別する文字列
		/// </summary> 
		private const string INFO_REGISTRIES_KEYS = "REGISTRIES_KEYS";

		/// <summary>
		/// レジストリキー不正時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_INVALID_REGISTRYKEY = "レジストリキーが不正です。[{0}]";
		/// <summary>
		/// アイテムキー不正時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_INVALID_ITEMKEY = "アイテムキーが不正です。[{0}]";
		/// <summary>
		/// レジストリ更新時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_UNUPDATABLE_ITEM = "指定されたデータは更新できません。[{0}]";
		/// <summary>
		/// レジストリ更新時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_ITEM_SET = "データの更新に失敗しました。[{0}]";
		/// <summary>
		/// レジストリ更新時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_ITEM_GET = "データの取得に失敗しました。[{0}]";
		/// <summary>
		/// プロパティ変更不可時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_ISUPDATABLE_SET = "更新可能プロパティの設定に失敗しました。";
		/// <summary>
		/// プロパティ取得不可時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_ISUPDATABLE_GET = "更新可能プロパティの取得に失敗しました。";
		/// <summary>
		/// 更新不可時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_UNUPDATABLE_REGISTRY = "指定されたレジストリは更新できません。[{0}]";
		/// <summary>
		/// ヌル追加時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_NULL_REGISTRY = "追加しようとしたレジストリはnullです。[{0}]";
		/// <summary>
		/// 重複キー登録時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_CONTAINS_REGISTRY = "同名のレジストリが既に存在します。[{0}]";
		/// <summary>
		/// レジストリ追加失敗時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_ADD_REGISTRY = "レジストリの追加に失敗しました。[{0}]";
		/// <summary>
		/// レジストリ削除失敗時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_REMOVE_REGISTRY = "レジストリの削除に失敗しました。[{0}]";
		/// <summary>
		/// レジストリ取得失敗時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_GET_REGISTRY = "レジストリの取得に失敗しました。[{0}]";
		/// <summary>
		/// 重複キー登録時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_CONTAINS_ITEM = "同名のデータが既に存在します。[{0}]";
		/// <summary>
		/// データ追加失敗時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_ADD_ITEM = "データの追加に失敗しました。[{0}]";
		/// <summary>
		/// データ削除失敗時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_REMOVE_ITEM = "データの削除に失敗しました。[{0}]";
		/// <summary>
		/// クリア失敗時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_CLEAR = "レジストリのクリアに失敗しました。";
		/// <summary>
		/// シリアライズ失敗時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_REGISTRY_TO_SERIALIZE = "レジストリのシリアライズ化に失敗しました。";
		/// <summary>
		/// デシリアライズ失敗時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_SERIALIZE_TO_REGISTRY = "シリアライズデータからレジストリへの変換に失敗しました。";
		/// <summary>
		/// デシリアライズ不正時のエラーメッセージ
		/// </summary>
		protected const string ERR_MSG_DESIRIALIZE_REGISTRY = "デシリアル化しようとしたレジストリはnullです。";
		#endregion



		/// <summary>
		/// 子のレジストリ
		/// </summary>
		protected Dictionary<string, Registry> registries = new Dictionary<string, Registry>();
		/// <summary>
		/// Setter,Getterで切り替える
		/// </summary>
		protected bool _isUpdatable = true;
		/// <summary>
		/// レジストリロック
		/// </summary>
		protected ReaderWriterLock registryLock = new ReaderWriterLock();

		/// <summary>
		/// バックアップ用のレジストリクラス
		/// </summary>
		protected RegistryBackup bakup = null;


        /// <summary>
        /// コンストラクタ
        /// </summary>
		public Registry()
			: base()
		{
			// Each instance hands itself to its own backup helper here, and the snapshot methods
			// near the end of the class call through that helper.
			bakup = new RegistryBackup(this);
		}


        #region "継承・オーバライドのメソッド"

        /// <summary>
		/// 指定されたキーに紐づく値を取得するか、値を設定します。
		/// </summary>
		/// <param name="keyItem">取得、設定対象のキー値</param>
		/// <returns>指定されたキーに紐づく値</returns>
		public virtual new Object this[string keyItem]
		{
			// A missing key yields null rather than the dictionary's KeyNotFoundException, at
			// every level: an empty key, an absent item and an absent child all return null.
			get
			{ 
				// Waits at most 500 ms; on timeout the call throws before the try, so no lock
				// that was never taken is released.
				registryLock.AcquireReaderLock(RegistryUtility.TIMEOUT_READ);
				try
				{
					if (RegistryUtility.IsEmptyKey(keyItem))
					{
						return null;
					}
					// Stored keys are upper-case, so "app" and "APP" read the same entry.
					keyItem = keyItem.ToUpper();
                    // 深さ１ならItemから取得、深さ２以上なら次のレジストリへ
					string[] parsedKeyItem = RegistryUtility.SeparateKey(keyItem);
					// A one-part key names an item at this level; otherwise the first part names a
					// child and the second part goes to that child's indexer, which splits it
					// again.
					if (parsedKeyItem.Length == 1)
					{
						if (!ContainsKey(parsedKeyItem[0]))
						{
							return null;
						}
						return base[parsedKeyItem[0]];
					}
					if (!registries.ContainsKey(parsedKeyItem[0]))
					{
						return null;
					}
					// The child's own indexer runs here, so the child's reader lock is taken while
					// this instance's reader lock is still held.
					return registries[parsedKeyItem[0]][parsedKeyItem[1]];
				}
				finally
				{
					registryLock.ReleaseReaderLock();
				}
			}
			// Unlike the getter, a bad key or a read-only registry throws. Every failure,
			// including the validation message raised below, reaches the caller wrapped in an
			// ApplicationException built from ERR_MSG_ITEM_SET.
			set
			{
				try
				{
					registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
					// キーの妥当性を確認
					string errMsg = CheckBeforeMethod(keyItem, KeyType.Item);
					if (errMsg != null)
					{
						throw new ApplicationException(errMsg);
					}
				    keyItem = keyItem.ToUpper();
					// 深さ１ならItemを更新、深さ２以上なら次のレジストリへ
					String[] parsedKeyItem = RegistryUtility.SeparateKey(keyItem);
					if (parsedKeyItem.Length == 1)
					{
						// Assigning through the base indexer adds or overwrites, so the setter
						// accepts an existing key, unlike Add.
						base[parsedKeyItem[0]] = value;
                        return;
                    }
					// A missing intermediate child is created on demand, so setting a two-part key
					// on an empty registry builds the child first, and that child copies this
					// level's updatable flag.
					AddNewChildRegistry(parsedKeyItem[0]);
					registries[parsedKeyItem[0]][parsedKeyItem[1]] = value;
				}
				catch (Exception e)
				{
					throw new ApplicationException(string.Format(ERR_MSG_ITEM_SET, keyItem), e);
				}
				finally
				{
					registryLock.ReleaseWriterLock();
				}
			}
		}

		/// <summary>
		/// キーと値を指定して要素を追加します。<br/>
		/// 更新不可時、レジストリ、データキーに空文字を渡した時は例外を発生させます。
		/// </summary>
		/// <param name="keyItem">追加するデータのキー</param>
		/// <param name="item">追加するデータ</param>
		public void Add(string keyItem, Object item)
		{
            // Routes keys the same way as the setter, but an existing item key raises an error
            // instead of being overwritten. That duplicate error and any other failure come back
            // wrapped in ERR_MSG_ADD_ITEM.
            try
            {
                registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
                // キーの妥当性を確認
                string errMsg = CheckBeforeMethod(keyItem, KeyType.Item);
                if (errMsg != null)
                {
                    throw new ApplicationException(errMsg);
                }
                keyItem = keyItem.ToUpper();
                // 深さ１ならItemを追加、深さ２以上なら次のレジストリへ
                String[] parsedKeyItem = RegistryUtility.SeparateKey(keyItem);
                if (parsedKeyItem.Length == 1)
                {
                    // 既に登録されているキーなら例外
                    if (ContainsKey(parsedKeyItem[0]))
                    {
                        throw new ApplicationException(string.Format(ERR_MSG_CONTAINS_ITEM, keyItem));
                    }
                    base.Add(parsedKeyItem[0], item);
                    return;
                }
                AddNewChildRegistry(parsedKeyItem[0]);
                // The child's Add applies the same duplicate check at its own level.
                registries[parsedKeyItem[0]].Add(parsedKeyItem[1], item);
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format(ERR_MSG_ADD_ITEM, keyItem), e);
            }
            finally
            {
                registryLock.ReleaseLock();
            }
		}

		/// <summary>
		/// キーと値を指定して要素を削除します。	<br/>
		/// 更新不可時、レジストリ、データキーに空文字を渡した時は例外を発生させます。
		/// </summary>
		/// <param name="keyItem">データアイテムを特定するキー</param>
		/// <returns>削除結果</returns>
		public bool Remove(string keyItem)
		{
			// There is no catch here, so errors reach the caller unwrapped. The read-only check
			// comes before the empty-key check, so a read-only registry throws even for an empty
			// key, while an updatable one returns false.
			try
			{
				registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
				if (!_isUpdatable)
				{
					throw new ApplicationException(
						string.Format(ERR_MSG_UNUPDATABLE_ITEM, keyItem));
				}
				if (RegistryUtility.IsEmptyKey(keyItem))
				{
					return false;
				}
                keyItem = keyItem.ToUpper();
                // 深さ１ならItemを削除、深さ２以上なら次のレジストリへ
				String[] parsedKeyItem = RegistryUtility.SeparateKey(keyItem);
				if (parsedKeyItem.Length == 1)
				{
					// The base Remove returns false for an absent item rather than throwing.
					return base.Remove(keyItem);
				}
				if (!registries.ContainsKey(parsedKeyItem[0]))
				{
					// A missing child means there is nothing to remove, so this returns false
					// without creating the child as the write paths do.
					return false;
				}
				// The nested call checks the child's own updatable flag, which may differ from
				// this one once either flag has been changed.
				return registries[parsedKeyItem[0]].Remove(parsedKeyItem[1]);
			}
			finally
			{
				registryLock.ReleaseLock();
			}
		}

		/// <summary>
		/// Registryからすべての要素を削除します。
		/// </summary>
		public virtual new void Clear()
		{
            // Only the map of children is emptied here. The child objects keep their contents, so
            // anyone holding a reference to a child still sees its data. A read-only error is not
            // wrapped.
            try
            {
                registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
                // A registry that is not updatable refuses to be cleared, as other writes do.
                if (!_isUpdatable)
                {
                    throw new ApplicationException(ERR_MSG_CLEAR);
                }
                registries.Clear();
                base.Clear();
            }
            finally
            {
                registryLock.ReleaseWriterLock();
            }
		}

		#endregion


		#region "プロパティ"

		/// <summary>
		/// Registryへの書き込みの許可を示す値を取得、設定します。
		/// </summary>
		public bool IsUpdatable
		{
			get
			{
				try
				{
					registryLock.AcquireReaderLock(RegistryUtility.TIMEOUT_READ);
					return _isUpdatable;
				}
				finally
				{
					registryLock.ReleaseReaderLock();
				}
			}
			// Changing the flag affects this level only. Children already created keep the flag
			// they copied when they were made, so a nested write follows the child's own flag.
			set
			{
				try
				{
					registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
					this._isUpdatable = value;
				}
				finally
				{
					registryLock.ReleaseWriterLock();
				}
			}
		}

		/// <summary>
		/// 子のRegistryのキー
		/// </summary>
		public Dictionary<string, Registry>.KeyCollection RegistryKeys
		{
			get
			{
				try
				{
					registryLock.AcquireReaderLock(RegistryUtility.TIMEOUT_READ);
					// The returned collection is a view of the children map, so it reflects adds
					// and removes made after the lock is released.
					return registries.Keys;
				}
				finally
				{
					registryLock.ReleaseReaderLock();
				}
			}
		}
		/// <summary>
		/// 子のRegistryの数
		/// </summary>
		public int RegistryCount
		{
			get
			{
				try
				{
					registryLock.AcquireReaderLock(RegistryUtility.TIMEOUT_READ);
					return registries.Count;
				}
				finally
				{
					registryLock.ReleaseReaderLock();
				}
			}
		}


		#endregion

		#region "レジストリ操作メソッド"

		/// <summary>
		/// 子のレジストリを追加します。
		/// </summary>
		/// <param name="key">レジストリキー</param>
		/// <param name="child">追加するレジストリ</param>
		public virtual void AddRegistry(string key, Registry child)
		{
            // Attaches a Registry built by the caller. An invalid key, a read-only registry, a
            // null child or a duplicate name at the final level all raise, each wrapped in
            // ERR_MSG_ADD_REGISTRY. The attached child keeps its own updatable flag instead of
            // copying this one.
            try
            {
                registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
                // キーの妥当性を確認
                string errMsg = CheckBeforeMethod(key, KeyType.Registry);
                if (errMsg != null)
                {
                    throw new ApplicationException(errMsg);
                }
                key = key.ToUpper();
                if (child == null)
                {
                    throw new ApplicationException(string.Format(ERR_MSG_NULL_REGISTRY, key));
                }
                // 深さ１なら読めるレジストリに追加、深さ２以上は必要なレジストリを作ってから追加
                String[] parsedKey = RegistryUtility.SeparateKey(key);
                if (parsedKey.Length == 1)
                {
                    if (registries.ContainsKey(parsedKey[0]))
                    {
                        throw new ApplicationException(string.Format(ERR_MSG_CONTAINS_REGISTRY, key));
                    }
                    registries.Add(parsedKey[0], child);
                    return;
                }
                AddNewChildRegistry(parsedKey[0]);
                // Intermediate children are created as needed, and then the child's AddRegistry
                // repeats these checks on the remaining key.
                registries[parsedKey[0]].AddRegistry(parsedKey[1], child);
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format(ERR_MSG_ADD_REGISTRY, key), e);
            }
            finally
            {
                registryLock.ReleaseWriterLock();
            }
		}

		/// <summary>
		/// 指定したKeyのレジストリを削除します。
		/// </summary>
		/// <param name="key">レジストリキー</param>
		/// <returns>削除の成否</returns>
		public bool RemoveRegistry(string key)
		{
			// Removes a whole subtree and gives false for a missing key at any level. As in
			// Remove, the read-only check comes first, and errors are not wrapped.
			try
			{
				registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
                if (!_isUpdatable)
                {
                    throw new ApplicationException(string.Format(ERR_MSG_UNUPDATABLE_REGISTRY, key));
                }
                if (RegistryUtility.IsEmptyKey(key))
                {
                    return false;
                }
                key = key.ToUpper();
                // 深さ１なら削除、深さ２以上なら孫から削除
                string[] parsedKey = RegistryUtility.SeparateKey(key);
				// The child map is checked before the key depth, so a one-part key that names only
				// an item, not a child, returns false.
				if (registries.ContainsKey(parsedKey[0]))
				{
					if (parsedKey.Length == 1)
					{
						return registries.Remove(parsedKey[0]);
					}
					return registries[parsedKey[0]].RemoveRegistry(parsedKey[1]);
				}
				return false;
			}
			finally
			{
				registryLock.ReleaseWriterLock();
			}

		}
		/// <summary>
		/// 指定したKeyのレジストリを取得します。
		/// </summary>
		/// <param name="key">レジストリキー</param>
		/// <returns>指定したレジストリ</returns>
		public Registry GetRegistry(string key)
		{
			// Returns the child object itself, not a copy, so changes made through it show in this
			// tree. An empty or absent key gives null.
			try
			{
				registryLock.AcquireReaderLock(RegistryUtility.TIMEOUT_READ);
				if (RegistryUtility.IsEmptyKey(key))
				{
					return null;
				}
                key = key.ToUpper();
                // 深さ１なら読めるレジストリを返す、深さ２以上なら子から
				String[] parsedKey = RegistryUtility.SeparateKey(key);
				if (registries.ContainsKey(parsedKey[0]))
				{
					if (parsedKey.Length == 1)
					{
						return registries[parsedKey[0]];
					}
					return registries[parsedKey[0]].GetRegistry(parsedKey[1]);
				}
				return null;
			}
			finally
			{
				registryLock.ReleaseReaderLock();
			}
		}
		#endregion



		#region "チェックメソッド"
		/// <summary>
		/// 種類
		/// </summary>
		protected enum KeyType
		{
			/// <summary>
			/// レジストリ
			/// </summary>
			Registry,
			/// <summary>
			/// アイテム
			/// </summary>
			Item
		}
		/// <summary>
		/// キー不正や更新不可で処理が失敗しないかを事前にチェックし、
		/// 不正の場合はエラーメッセージを返します。
		/// </summary>
		/// <param name="key"></param>
		/// <param name="type"></param>
		/// <returns>エラーの場合にメッセージを返す</returns>
		protected string CheckBeforeMethod(string key, KeyType type)
		{
			// Callers already hold the writer lock, so the flag is read directly. The checks run
			// in this order: read-only, then the whole key through IsEmptyKey, then the part
			// before the first dot. A key starting with a dot is tested through its empty first
			// part. Messages show the key as passed, before upper-casing.
			if (!_isUpdatable)
			{
				if (type == KeyType.Registry)
				{
					return string.Format(ERR_MSG_UNUPDATABLE_REGISTRY, key);
				}
				return string.Format(ERR_MSG_UNUPDATABLE_ITEM, key);
			}
			// 単階層でemptyキー、多階層で最左キーがemptyの時は不正
			if (RegistryUtility.IsEmptyKey(key))
			{
				if (type == KeyType.Registry)
				{
					return string.Format(ERR_MSG_INVALID_REGISTRYKEY, key);
				}
				return string.Format(ERR_MSG_INVALID_ITEMKEY, key);
			}
			string[] splittedKeys = key.Split(new string[]{"."}, StringSplitOptions.None);
			if (RegistryUtility.IsEmptyKey(splittedKeys[0]))
			{
				if (type == KeyType.Registry)
				{
					return string.Format(ERR_MSG_INVALID_REGISTRYKEY, key);
				}
				return string.Format(ERR_MSG_INVALID_ITEMKEY, key);
			}
            return null;
		}
		#endregion




		#region "内部メソッド"

		/// <summary>
		/// 自身の子となるレジストリを作成し、保持します。
		/// 作成した場合はtrueを返す。
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		protected virtual bool AddNewChildRegistry(string key)
		{
			// Upper-cases again so that a raw key works here too; the callers in this class
			// already pass upper-cased parts.
			key = key.ToUpper();
			bool created = false;
			// An existing child is reused unchanged, so its updatable flag is not resynced with
			// this level's flag.
			if (!registries.ContainsKey(key))
			{
				Registry child = new Registry();
				// 保持してるレジストリの書き込み状態に追随
				child.IsUpdatable = _isUpdatable;
				// The child is stored under the upper-cased key so that the later lookups by the
				// callers find it.
				registries.Add(key, child);
				created = true;
			}
			return created;
		}

		#region "シリアライズ"
	
	    /// <summary>
	    /// シリアライズが要求されたら呼び出されるメソッド
	    /// </summary>
		/// <param name="info">シリアライズ化する情報</param>
		/// <param name="context">シリアライズ先コンテキスト</param>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
    	public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Runs without taking the lock. Each child is written as a nested Registry under
			// "REG_" plus its key, and each item under "ITEM_" plus its key, with two key lists so
			// the constructor below can find them. For a child "APP" and an item "NAME" the
			// entries are REG_APP, ITEM_NAME, REGISTRIES_KEYS and ITEMS_KEYS. The updatable flag
			// is not written, and item values must themselves be serializable for the formatter.
			try
			{
				List<string> registryKeys = new List<String>();
				foreach (string registryKey in registries.Keys)
				{
					registryKeys.Add(registryKey);
					info.AddValue(INFO_REG_HEAD +  registryKey, registries[registryKey], typeof(Registry));
				}	
				info.AddValue(INFO_REGISTRIES_KEYS, registryKeys, typeof(List<string>));

				List<string> itemKeys = new List<string>();
				foreach (string itemKey in this.Keys)
				{
					itemKeys.Add(itemKey);
					info.AddValue(INFO_ITEM_HEAD +  itemKey, base[itemKey], RegistryUtility.CLASS_TYPE_OBJECT);
				}	
				info.AddValue(INFO_ITEMS_KEYS, itemKeys, typeof(List<string>));
			}
			catch (Exception e)
			{
				throw new ApplicationException(ERR_MSG_REGISTRY_TO_SERIALIZE, e);
			}
		}
        
	    /// <summary>
	    /// DeSerializeが要求されたら呼び出されるメソッド
	    /// </summary>
		/// <param name="info">DeSerialize化する情報</param>
		/// <param name="context">DeSerialize元コンテキスト</param>
		public Registry(SerializationInfo info, StreamingContext context)
		{
			// Items are restored before children, and keys are used as stored, already
			// upper-cased. The backup helper is created here as in the default constructor.
			bakup = new RegistryBackup(this);
			try
			{
				// Items go back in through base.Add, which skips the key checks. The updatable
				// flag is not stored, so a restored registry and its children start updatable from
				// the field initializer.
				List<string> itemKeys = info.GetValue(INFO_ITEMS_KEYS, typeof(List<string>)) as List<string>;
				for (int i = 0; i < itemKeys.Count; i++)
				{
					base.Add(itemKeys[i], info.GetValue(INFO_ITEM_HEAD + itemKeys[i], RegistryUtility.CLASS_TYPE_OBJECT));
				}

				List<string> registryKeys = info.GetValue(INFO_REGISTRIES_KEYS, typeof(List<string>)) as List<string>;
				for (int i = 0; i < registryKeys.Count; i++)
				{
					// Each child entry was written as a Registry, so the formatter rebuilds it
					// through this same constructor, level by level.
					registries.Add(registryKeys[i], info.GetValue(INFO_REG_HEAD + registryKeys[i], RegistryUtility.CLASS_TYPE_OBJECT) as Registry);
				}
			}
			catch (Exception e)
			{
				// Any failure while reading, such as a missing key list, is wrapped in one
				// ApplicationException.
				throw new ApplicationException(ERR_MSG_SERIALIZE_TO_REGISTRY, e);
			}
		}

		/// <summary>
		/// 今日時点の情報をRegistry化して返します。
		/// </summary>
		/// <returns></returns>
		public virtual Registry GetSerializedData()
		{
			try
			{
				registryLock.AcquireReaderLock(RegistryUtility.TIMEOUT_READ);

				// Only this instance's reader lock is held while the backup helper builds its
				// result.
				return bakup.GetSerializedData();
			}
			finally
			{
				registryLock.ReleaseReaderLock();
			}
		}
        
		/// <summary>
		/// 今日時点の情報をRegistry化に更新します。<br/>
		/// この時点で保持しているレジストリーインスタンスは更新できないバージョン
		/// </summary>
		/// <param name="serial">更新するRegistry情報</param>
		public virtual void SetSerializedData(Registry serial)
		{
			// The null check runs before the lock is taken. Children named in the source are
			// filled recursively, depth first, before this level's data is handed to the backup
			// helper. The nested GetRegistry takes a reader lock while the writer lock is held,
			// which ReaderWriterLock allows for the thread that owns the writer lock.
			if (serial == null)
			{
				throw new ApplicationException(ERR_MSG_DESIRIALIZE_REGISTRY);
			}
			try
			{
				registryLock.AcquireWriterLock(RegistryUtility.TIMEOUT_WRITE);
				foreach(String key in serial.RegistryKeys)
				{
					// A child created here copies this level's updatable flag; an existing child
					// is reused.
					AddNewChildRegistry(key);
					Registry child = GetRegistry(key);
					child.SetSerializedData(serial.GetRegistry(key));
				}
				// The helper gets the source registry only after every child has been filled.
				bakup.SetSerializedData(serial);
			}
			finally
			{
				registryLock.ReleaseWriterLock();
			}
		}

		#endregion


		#endregion
	}
}
