/*
 * Dispatches event requests to the OnForward handler, either at once on the caller's thread or
 * through a synchronized queue drained by a background worker that starts in the constructor.
 * AddEvent chooses the route from the IMMEDIATE registry value and the busy flag. DoWork polls the
 * queue, forwards one event per pass and logs any handler exception so the loop keeps running.
 * Besides the queue, the busy flag is the only state the two threads share.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Threading;

namespace MIVELIA.DrView.BFW.Mainframe.Core.Event
{
    /// <summary>
    /// Pairs an event definition registry with its parameters so both travel through the queue as
    /// one item.
    /// </summary>
    class EventInfo
    {
        public Registry registry;
        public Hashtable paramMap;
    }

    /// <summary>
    /// プラグインFWのイベントスレッドクラスです。
    /// </summary>
    public class EventBackgroundWorker
    {
        #region member variables

        private const string REGKEY_IMMEDIATE = "IMMEDIATE";

        BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Set by DoWork while a queued event is being forwarded; during that time AddEvent reads
        /// it to drop non-system events.
        /// </summary>
        private bool isBusy = false;

        /// <summary>
        /// Queue thread synchronouse
        /// </summary>
        private Queue safetyEventQueue = null;
        #endregion member variables

        #region public methods

        //データ処理へのイベントハンドラ
        public ProcForwardEventHandler OnForward = null;

        /// <summary>
        ///  EventBackgroundWorkerクラスのコンストラクタです。
        /// </summary>
        public EventBackgroundWorker()
        {
            safetyEventQueue = System.Collections.Queue.Synchronized(new System.Collections.Queue());
            // エラー通知スレッドを初期化する.
            worker.DoWork += new DoWorkEventHandler(DoWork);
            // スレッドを開始する
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// イベント要求をキューに追加します。
        /// </summary>
        /// <param name="eventType">イベント種別</param>
        /// <param name="reg">イベント定義のレジストリ</param>
        /// <param name="paramMap">イベントパラメータ</param>
        public void AddEvent(MFEnumeration.EventType eventType, Registry reg, Hashtable paramMap)
        {
            bool isImmediate = false;
            try
            {
                // A missing value gives null, which makes bool.Parse throw, so any absent or
                // non-boolean setting falls back to false.
                isImmediate = bool.Parse(reg[REGKEY_IMMEDIATE] as string);
            }
            catch (Exception)
            {
                //設定値としてbool値以外が入っている場合はfalseとして扱う
                isImmediate = false;
            }

            if (isImmediate)
            {
                //画面最背面の可視数設定など、HISTの最後に反映させたいときはQueueを経由しない直接コールする
                OnForward(reg, paramMap);
            }
            else
            {
                //処理中の場合、SystemEvent以外の場合は何もしない。
                //これによりフレームワークイベントのキューを優先することで動作を安定させる。
                if (isBusy && eventType != MFEnumeration.EventType.SystemEvent)
                {
                    // The event is dropped, not deferred: it is never queued for later.
                    return;
                }
                EventInfo info = new EventInfo();
                info.registry = reg;
                info.paramMap = paramMap;
                safetyEventQueue.Enqueue(info);
            }
        }

        /// <summary>
        /// 登録エラーメッセージの通知実装
        /// </summary>
        /// <param name="sender">処理対象先のオブジェクト</param>
        /// <param name="e">バックグラウンドパラメータ</param>
        public void DoWork(object sender, DoWorkEventArgs e)
        {
            while (!worker.CancellationPending)
            {
                // The 100 ms pause runs before every check, so a queue of 10 events needs at least
                // one second to drain.
                Thread.Sleep(100);

                if (safetyEventQueue.Count > 0)
                {
                    isBusy = true;
                    // Only one item is taken per pass; the rest wait for the next 100 ms cycle.
                    EventInfo info = safetyEventQueue.Dequeue() as EventInfo;
                    try
                    {
                        OnForward(info.registry, info.paramMap);
                    }
                    catch (Exception forwardEx)
                    {
                        Dictionary<string, object> exMsg = new Dictionary<string, object>();
                        exMsg[Properties.Resources.LOG_EXTEND] = forwardEx;
                        MFPlatform.WriteLogId
                            (
                                MFEnumeration.LogCategory.FrameEventLog, 
                                System.Diagnostics.TraceEventType.Error, "DRV-BFWUI-41013", exMsg
                            );
                    }
                    // Reset after the catch as well, so a failing handler does not leave AddEvent
                    // dropping events.
                    isBusy = false;
                }
            }
        }

        /// <summary>
        /// キューに溜まったイベント要求をすべて破棄します。
        /// </summary>
        public void ClearQueue()
        {
            // Removes only waiting items; an event that DoWork has already dequeued still
            // finishes.
            safetyEventQueue.Clear();
        }

        #endregion public methods
    }
}
