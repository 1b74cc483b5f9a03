/*
 * Converts a Registry into a matching Registry whose items are serialized streams, and writes such
 * data back. GetSerializedData recurses into child registries through their own GetSerializedData
 * and keeps only non-empty results, then serializes each item with RegistryUtility, logging and
 * skipping values that cannot be serialized. SetSerializedData deserializes the items of the given
 * data into the wrapped registry and does not visit its child registries.
 */
using System;
using System.Runtime.Serialization;
using System.IO;
using MIVELIA.DrView.BFW.Mainframe.Core.Properties;

namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// レジストリをシリアライズ化するクラスです。
    /// 既存のレジストリクラスのラッパークラスです。
    /// </summary>
    public class RegistryBackup
    {
        #region インナークラス定義

        #endregion

        #region フィールド定義

        /// <summary>シリアル化Registry</summary>
        protected Registry registry = null;

        #endregion

        #region メッセージ
        /// <summary>データのシリアライズ化に失敗</summary>
        private const string ERR_MSG_GET_SERILIZE_DATA = "データのシリアライズ化に失敗しました。";
        /// <summary>データの復元に失敗</summary>
        private const string ERR_MSG_SET_SERILIZE_DATA = "シリアライズされたデータの復元に失敗しました。";
        /// <summary>データのシリアライズ化に失敗</summary>
        private const string WRN_MSG_SERIALIZE_FAILED = "シリアル化できないデータが含まれていたため無視します。キー[{0}]";
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        internal RegistryBackup(Registry registry)
        {
            // The registry is kept by reference; SetSerializedData writes into it directly.
            this.registry = registry;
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
        /// <returns></returns>
        internal Registry GetSerializedData()
        {
            Registry ret = new Registry();
            foreach (string key in registry.RegistryKeys)
            {
                Registry reg = registry.GetRegistry(key);
                Registry serial = reg.GetSerializedData();
                // A child whose serialized form has neither items nor sub-registries is left out
                // of the result.
                if (0 < serial.Count || 0 < serial.RegistryCount)
                {
                    ret.AddRegistry(key, serial);
                }
            }
            foreach (string key in registry.Keys)
            {
                Stream stream = null;

                // A null item keeps a null stream and is still added, so restoring gives null for
                // that key again.
                if (registry[key] != null)
                {
                    try
                    {
                        // Only SerializationException is handled: the exception goes into the
                        // warning log and the key is omitted. Other exceptions propagate to the
                        // caller.
                        stream = RegistryUtility.Serialize(registry[key]);
                    }
                    catch (SerializationException excep)
                    {
                        System.Collections.Generic.Dictionary<string, object> dic = new System.Collections.Generic.Dictionary<string, object>();
                        dic[Resources.LOG_EXTEND] = excep;
                        string msg = string.Format(WRN_MSG_SERIALIZE_FAILED, key);
                        MFPlatform.WriteLog(MFEnumeration.LogCategory.FrameEventLog, System.Diagnostics.TraceEventType.Warning, msg, dic);
                        continue;
                    }
                }
                ret.Add(key, stream);
            }
            return ret;
        }

        /// <summary>
        /// シリアル化データからレジストリを復元
        /// </summary>
        /// <param name="serial"></param>
        internal void SetSerializedData(Registry serial)
        {
            foreach (string key in serial.Keys)
            {
                object obj = null;
                // A null stream restores as null, mirroring how GetSerializedData records null
                // items.
                if (serial[key] != null)
                {
                    try
                    {
                        obj = RegistryUtility.Deserialize(serial[key] as Stream);
                    }
                    catch (Exception excep)
                    {
                        // The first failing item stops the restore; items already written stay
                        // changed, and keys not present in serial are left untouched.
                        throw new ApplicationException(ERR_MSG_SET_SERILIZE_DATA, excep);
                    }
                }
                registry[key] = obj;
            }
        }

        #endregion

        #endregion
    }
}
