/*
 * Routed event arguments that carry a hashtable of parameters with the event. The constructor
 * starts the table empty, but the setter can replace it, even with null, so readers cannot count
 * on a table.
 */
using System.Windows;
using System.Collections;

namespace MIVELIA.DrView.BFW.Mainframe.Core.Event
{
    /// <summary>
    /// FW基底ルーテッドイベントクラス
    /// </summary>
    public class BFWRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// イベントパラメータ情報
        /// </summary>
        private Hashtable _paramMap = null;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BFWRoutedEventArgs()
            : base()
        {
            paramMap = new Hashtable();
        }
        /// <summary>
        /// 伝播してきたイベントパラメータ情報
        /// </summary>
        public Hashtable paramMap
        {	
             get { return _paramMap; }
             set { _paramMap = value; }
		}

    }
}
