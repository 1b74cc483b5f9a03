/*
 * Shared test support. It turns off parallel test runs, because every test writes the static
 * SystemRegistry. It provides a logger module that records its calls, and a base class whose
 * constructor creates a per-process temp folder. The base class's Dispose removes the Modules and
 * AssemblyTypes branches, so registrations made by one test do not reach the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MIVELIA.DrView.BFW.Mainframe.Core.Tests
{
    /// <summary>
    /// A logger module as the host would register it; records every call.
    /// </summary>
    public class ProbeLogger : IMFLogger
    {
        public readonly List<string> Lines = new List<string>();

        public void WriteLog(MFEnumeration.LogCategory category, TraceEventType level, string message, Dictionary<string, object> exMessage)
        {
            // Each call becomes "category|level|message". The lock guards the list because the
            // event worker may log from its own thread while a test takes a Snapshot.
            lock (Lines) Lines.Add(category + "|" + level + "|" + message);
        }

        public void WriteLogId(MFEnumeration.LogCategory category, TraceEventType level, string messageId, Dictionary<string, object> exMessage, params string[] args)
        {
            WriteLog(category, level, GetMessage(messageId, args), exMessage);
        }

        public void WriteLogId(MFEnumeration.LogCategory category, TraceEventType level, Hashtable eventMessage, string messageId, Dictionary<string, object> exMessage, params string[] args)
        {
            WriteLog(category, level, "event " + GetMessage(messageId, args), exMessage);
        }

        public string GetMessage(string messageId, params string[] args)
        {
            // GetMessage("ID-1", "a", "b") returns "ID-1:a,b", and with no arguments it returns
            // "ID-1:".
            return messageId + ":" + string.Join(",", args);
        }

        public string[] Snapshot()
        {
            // The copy is taken under the lock, so assertions see a fixed list that later writes
            // cannot change.
            lock (Lines) return Lines.ToArray();
        }
    }

    /// <summary>
    /// Registers host modules in the static SystemRegistry and removes them again.
    /// </summary>
    public abstract class PlatformTest : IDisposable
    {
        /// <summary>
        /// The process id in the folder name keeps separate runs apart. Files in it are overwritten
        /// by name and never deleted here.
        /// </summary>
        protected static readonly string TempDir = Path.Combine(Path.GetTempPath(), "mfcore-tests-" + Process.GetCurrentProcess().Id);

        protected PlatformTest()
        {
            Directory.CreateDirectory(TempDir);
        }

        protected static ProbeLogger RegisterLogger()
        {
            ProbeLogger logger = new ProbeLogger();
            MFPlatform.SystemRegistry["Modules.Logger"] = logger;
            return logger;
        }

        protected static string WriteFile(string name, string text)
        {
            string path = Path.Combine(TempDir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Removing the two branches, rather than clearing SystemRegistry, leaves configuration
        /// values in place for the next test.
        /// </summary>
        public virtual void Dispose()
        {
            MFPlatform.SystemRegistry.RemoveRegistry("Modules");
            MFPlatform.SystemRegistry.RemoveRegistry("AssemblyTypes");
        }
    }
}
