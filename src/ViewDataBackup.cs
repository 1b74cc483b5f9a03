/*
 * Serializes the items of a ViewDataRegistry tree into a Registry of streams, and restores or only
 * validates view data from such a Registry. GetSerializedData returns an empty Registry when
 * backup is disabled; otherwise it recurses into child view-data registries and turns each item
 * into a stream through SerializeViewData, which replaces null items with a default of the
 * declared type. Restore walks the same shape, requiring every key to exist already and every
 * value to match its declared type; with check set it validates without assigning. Failures in
 * either direction are wrapped in ApplicationException.
 */
using System;
using System.Runtime.Serialization;
using System.IO;
using MIVELIA.DrView.BFW.Mainframe.Core.Properties;
using System.Collections.Generic;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// レジストリをシリアライズ化するクラスです。
    /// 既存のレジストリクラスのラッパークラスです。
    /// </summary>
    internal class ViewDataBackup
    {
        #region インナークラス定義

        #endregion

        #region フィールド定義
        /// <summary>シリアル化Registry</summary>
        private ViewDataRegistry vd = null;
        #endregion

        #region メッセージ

        /// <summary>データ復元エラー（レジストリ不一致）</summary>
        private const string ERR_MSG_DESRIALIZE_REGISTRYKEY = "シリアライズデータに含まれるレジストリキー[{0}]は存在しません。";
        /// <summary>データ復元エラー（アイテム不一致）</summary>
        private const string ERR_MSG_DESRIALIZE_ITEMYKEY = "シリアライズデータに含まれるアイテムキー[{0}]は存在しません。";
        /// <summary>データ復元型不一致エラー</summary>
        private const string ERR_MSG_DESRIALIZE_DIFFRENT_TYPE = "シリアライズデータに含まれるデータ[{0}]はビューデータと型が異なります。シリアライズデータに含まれる型[{1}]、定義されている型[{2}]\nビューデータテンプレート[{3}]";
        /// <summary>データのシリアライズ化に失敗</summary>
        private const string ERR_MSG_GET_SERILIZE_DATA = "データのシリアライズ化に失敗しました。";
        /// <summary>データの復元に失敗</summary>
        private const string ERR_MSG_SET_SERILIZE_DATA = "シリアライズされたデータの復元に失敗しました。";
        /// <summary>データのシリアライズ化に失敗</summary>
        private const string WRN_MSG_SERIALIZE_FAILED = "シリアル化できないデータが含まれていたため無視します。ビューデータテンプレート[{0}]、キー[{1}]";
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        internal ViewDataBackup(ViewDataRegistry vd)
        {
            // The view data is kept by reference; Restore writes into it.
            this.vd = vd;
        }

        #endregion

        #region メソッド定義

        #region パブリック

        #region インターフェース実装

        #endregion

        #region 再定義

        #endregion

        #endregion

        #region プロテクテッド

        #endregion

        #region プライベート

        #endregion

        #region ファイナライザ
        #endregion

        #region 静的宣言

        #endregion

        #region テスト

        #endregion


        #region シリアライズ

        /// <summary>
        /// シリアル化データを取得
        /// </summary>
        internal Registry GetSerializedData()
        {
            try
            {
                Registry ret = new Registry();

                // バックアップを行わない
                if (!vd.BackupEnabled) return ret;

                // レジストリ
                foreach (string key in vd.RegistryKeys)
                {
                    // レジストリ
                    // Every child must be a ViewDataRegistry; any other type fails the cast in
                    // GetRegistry and aborts the backup through the catch below.
                    ViewDataRegistry reg = vd.GetRegistry(key);
                    // A child whose backup has no items and no sub-registries is omitted.
                    Registry serial = reg.GetSerializedData();
                    if (0 < serial.Count || 0 < serial.RegistryCount)
                    {
                        ret.AddRegistry(key, serial);
                    }
                }
                
                // アイテム
                foreach (string key in vd.Keys)
                {
                    // シリアル化処理
                    Stream stream = SerializeViewData(key);
                    // A null stream means the value could not be serialized, and the key is then
                    // left out; RegistryBackup, by contrast, records null items.
                    if (stream != null) ret.Add(key, stream);
                }
                return ret;
            }
            catch (Exception excep)
            {
                // Any failure other than the SerializationException handled in SerializeViewData,
                // such as a default value that cannot be created, aborts the whole backup.
                throw new ApplicationException(ERR_MSG_GET_SERILIZE_DATA, excep);
            }
        }

        /// <summary>
        /// ビューデータのシリアライズ処理
        /// </summary>
        /// <param name="key">ビューデータのアイテムキー</param>
        /// <returns></returns>
        private Stream SerializeViewData(string key)
        {
            //オブジェクトが空の場合、型から新規生成する
            object value = vd[key];
            // A null item is backed up as a default value of its declared type, so a restore
            // yields that default rather than null.
            if (value == null)
            {
                //TypesにはString型、Array型のデータも入っている
                if (vd.Types[key].Equals(RegistryUtility.CLASS_TYPE_STRING))
                {
                    value = string.Empty;
                }
                else
                {
                    // An array type becomes an empty array. Any other declared type without a
                    // parameterless constructor throws here, and that fails the whole backup.
                    value = RegistryUtility.CreateInstance(vd.Types[key]);
                }
            }
            //シリアライズ
            Stream stream = null;
            try
            {
                // Only SerializationException is caught: a warning naming the template file and
                // key is logged and null is returned.
                stream = RegistryUtility.Serialize(value);
            }
            catch (SerializationException excep)
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic[Resources.LOG_EXTEND] = excep;
                string msg = string.Format(WRN_MSG_SERIALIZE_FAILED, vd.TemplateFile, key);
                MFPlatform.WriteLog(MFEnumeration.LogCategory.FrameEventLog, System.Diagnostics.TraceEventType.Warning, msg, dic);
            }
            return stream;
        }

        /// <summary>
        /// シリアル化データからレジストリを復元
        /// </summary>
        /// <param name="serial"></param>
        internal void Restore(Registry serial, bool check)
        {
            try
            {
                // Child registries are restored before items, and every key in the data must
                // already exist in the view data, because nothing is created here.
                foreach (string key in serial.RegistryKeys)
                {
                    ViewDataRegistry data = vd.GetRegistry(key);
                    if (data != null)
                    {
                        // The check flag is passed down, so a validation pass covers the whole
                        // tree.
                        data.Restore(serial.GetRegistry(key), check);
                    }
                    else
                    {
                        throw new ApplicationException(string.Format(ERR_MSG_DESRIALIZE_REGISTRYKEY, key));
                    }
                }
                foreach (string key in serial.Keys)
                {
                    if (!vd.ContainsKey(key))
                    {
                        throw new ApplicationException(string.Format(ERR_MSG_DESRIALIZE_ITEMYKEY, key));
                    }
                    // Deserialization and the type check run in both modes, so a validation pass
                    // catches the same errors as a real restore.
                    object item = RegistryUtility.Deserialize(serial[key] as Stream);
                    // The deserialized value must match the type declared for the key; the message
                    // names the key, both types and the template file.
                    if (!RegistryUtility.CheckType(item, vd.Types[key]))
                    {
                        throw new ApplicationException(string.Format(ERR_MSG_DESRIALIZE_DIFFRENT_TYPE
                                                            , key, item.GetType(), vd.Types[key], vd.TemplateFile));
                    }

                    // データの整合性の確認のみ行う場合はチェック
                    if (!check) vd[key] = item;
                }
            }
            catch (Exception excep)
            {
                // With check false, values are assigned one at a time, so a failure leaves earlier
                // children and items already restored.
                throw new ApplicationException(ERR_MSG_SET_SERILIZE_DATA, excep);
            }
        }
        #endregion

        #endregion
    }
}
