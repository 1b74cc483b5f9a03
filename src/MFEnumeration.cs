namespace MIVELIA.DrView.BFW.Mainframe.Core
{
    /// <summary>
    /// 列挙型定義群
    /// </summary>
    public class MFEnumeration
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
		public MFEnumeration()
		{
			
		}

        #region "列挙型定義"

        /// <summary>
        /// イベントの種類
        /// </summary>
        public enum EventType
        {
            /// <summary>
            /// システムイベント
            /// </summary>
            SystemEvent = 0,
            /// <summary>
            /// View イベント
            /// </summary>
            ViewEvent = 1,
            /// <summary>
            /// イベントロジックイベント
            /// </summary>
            EventLogicEvent = 2
        }

        /// <summary>
        /// イベント生成不可
        /// </summary>
        public enum EventGenerator
        {
            /// <summary>
            /// ユーザによるイベント起因
            /// </summary>
            User = 0,
            /// <summary>
            /// システムによるイベント起因
            /// </summary>
            System = 1
        }
        /// <summary>
        /// イベントの優先度
        /// </summary>
        public enum EventLevel
        {
            /// <summary>
            /// 高
            /// </summary>
            High = 0,
            /// <summary>
            /// 中
            /// </summary>
            Middle = 1,
            /// <summary>
            /// 低
            /// </summary>
            Low = 2
        }

        /// <summary>
        /// ログカテゴリ
        /// </summary>
		public enum LogCategory
		{
			/// <summary>
			/// 画面イベントログ
			/// </summary>
			ViewEventLog = 0,
			/// <summary>
			/// エージェントアクセスログ
			/// </summary>
			AgentAccessLog = 1,
			/// <summary>
			/// サーバパートナーシップログ
			/// </summary>
			ServerPartnershipLog = 2,
			/// <summary>
			/// リソースアクセスログ
			/// </summary>
			ResourceAccessLog = 3,
			/// <summary>
			/// 開始停止ログ
			/// </summary>
			StartStopLog = 4,
			/// <summary>
			/// モジュール管理ログ
			/// </summary>
			ModuleManagementLog = 5,
			/// <summary>
			/// 管理ログ
			/// </summary>
			ManagementEventLog = 6,
			/// <summary>
			/// レスポンスログ
			/// </summary>
			ResponseLog = 7,
			/// <summary>
			/// デバッグログ
			/// </summary>
			DebugLog = 8,
			/// <summary>
			/// サーバイベントログ
			/// </summary>
			ServerEventLog = 9,
			/// <summary>
			/// システムインタフェースログ
			/// </summary>
			SystemInterfaceLog = 10,
			/// <summary>
			/// サーバアクセスログ
			/// </summary>
			ServerAccessLog = 11,
			/// <summary>
			/// スレッドプールログ
			/// </summary>
			ThreadPoolLog = 12,
			/// <summary>
			/// コネクションプールログ
			/// </summary>
			ConnectionPoolLog = 13,
			/// <summary>
			/// ＤＢクエリログ
			/// </summary>
			DBQueryLog = 14,
			/// <summary>
			/// Frameworkイベントログ
			/// </summary>
			FrameEventLog = 15,
			/// <summary>
			/// Frameworkモジュールログ
			/// </summary>
			FrameModuleLog = 16
		}
		#endregion
    }
}
