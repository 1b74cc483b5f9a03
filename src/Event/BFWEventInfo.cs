/*
 * Carries the details of one raised event as a plain mutable record: an identifier, an event class
 * from MFEnumeration.EventType, the sender, the routed event arguments and an optional action. It
 * has no behaviour of its own, and every value can be set through a constructor or later through
 * its property.
 */
using System;
using System.Windows;


namespace MIVELIA.DrView.BFW.Mainframe.Core.Event
{
	/// <summary>
	/// イベント情報
	/// </summary>
	public class BFWEventInfo
	{
        private String _eventID = null;
        /// <summary>
        /// A default-constructed instance reports EventLogicEvent until EventClass is set.
        /// </summary>
        private MFEnumeration.EventType _eventClass = MFEnumeration.EventType.EventLogicEvent;
        private Object _sender = null;
        private RoutedEventArgs _eventArgs = null;
        /// <summary>
        /// Stays null unless it is given to the five-argument constructor or assigned through
        /// ExitAction; the four-argument constructor passes null here.
        /// </summary>
        private Action _exitAction = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BFWEventInfo()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="eventID"></param>
		/// <param name="eventClass"></param>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		public BFWEventInfo(string eventID, MFEnumeration.EventType eventClass, object sender, RoutedEventArgs eventArgs):
			this(eventID, eventClass, sender, eventArgs, null)
		{
		}
        /// <summary>
        /// Stores each argument as given without checks, so null identifiers, senders and arguments
        /// are all accepted.
        /// </summary>
        public BFWEventInfo(string eventID, MFEnumeration.EventType eventClass, object sender, RoutedEventArgs eventArgs, Action exitAction)
        {
            this._eventID = eventID;
            this._eventClass = eventClass;
            this._sender = sender;
            this._eventArgs = eventArgs;
            this._exitAction = exitAction;
        }


		/// <summary>
		/// イベントID
		/// </summary>
		public string EventID
		{
			get
			{
				return _eventID;
			}
			set
			{
				_eventID = value;
			}
		}
		/// <summary>
		/// イベント区分
		/// </summary>
		public MFEnumeration.EventType EventClass
		{
			get
			{
				return _eventClass;
			}
			set
			{
				_eventClass = value;
			}
		}
		/// <summary>
		/// 送信者情報
		/// </summary>
		public object Sender
		{
			get
			{
				return _sender;
			}
			set
			{
				_sender = value;
			}
		}
		/// <summary>
		/// イベント引数情報
		/// </summary>
		public RoutedEventArgs EventArgs
		{
			get
			{
				return _eventArgs;
			}
			set
			{
				_eventArgs = value;
			}
		}
		/// <summary>
		/// 終了後イベント
        /// </summary>
		public Action ExitAction
		{
			get
			{
				return this._exitAction;
			}
			set
			{
				this._exitAction = value;
			}
		}

	}
}
