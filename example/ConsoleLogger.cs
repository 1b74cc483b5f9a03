/*
 * Implements the logger module interface by printing calls to standard output. Both id-based
 * overloads build their text with GetMessage and pass it to WriteLog, so each call ends in one
 * console line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using MIVELIA.DrView.BFW.Mainframe.Core;

namespace Example
{
    /// <summary>
    /// The host program's logger module: writes every log call to the console.
    /// </summary>
    public class ConsoleLogger : IMFLogger
    {
        public void WriteLog(MFEnumeration.LogCategory category, TraceEventType level, string message, Dictionary<string, object> exMessage)
        {
            // Only category, level and message are printed; the dictionary is ignored. For
            // example, StartStopLog, Information and "Example started." print
            // "[StartStopLog/Information] Example started.".
            Console.WriteLine("[{0}/{1}] {2}", category, level, message);
        }

        public void WriteLogId(MFEnumeration.LogCategory category, TraceEventType level, string messageId, Dictionary<string, object> exMessage, params string[] args)
        {
            WriteLog(category, level, GetMessage(messageId, args), exMessage);
        }

        public void WriteLogId(MFEnumeration.LogCategory category, TraceEventType level, Hashtable eventMessage, string messageId, Dictionary<string, object> exMessage, params string[] args)
        {
            WriteLog(category, level, GetMessage(messageId, args), exMessage);
        }

        public string GetMessage(string messageId, params string[] args)
        {
            // GetMessage("ID", "a", "b") returns "ID a, b". With no arguments the join is empty,
            // so "ID" is returned with a trailing space.
            return messageId + " " + string.Join(", ", args);
        }
    }
}
