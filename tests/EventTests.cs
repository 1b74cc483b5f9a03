/*
 * Tests the event registrar, which reads XML event maps into a registry and checks their aliases,
 * forwards and action paths. It also tests the background worker that runs events. Each test
 * writes its map to the temp folder through the small builders below. The constructor registers
 * Handler under AssemblyTypes so that action paths naming it can resolve, and the base class
 * removes that entry after each test. Worker tests start the worker without a synchronization
 * context and poll with WaitFor, because handlers run on another thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using MIVELIA.DrView.BFW.Mainframe.Core.Event;
using Xunit;

namespace MIVELIA.DrView.BFW.Mainframe.Core.Tests
{
    /// <summary>An action class as a host plug-in would register it under AssemblyTypes.</summary>
    public class Handler
    {
        public Hashtable Run(Hashtable param)
        {
            return param;
        }

        /// <summary>
        /// Text returns a string rather than a Hashtable, and the refusal test expects a map whose
        /// action names this method to be rejected.
        /// </summary>
        public string Text(Hashtable param)
        {
            return null;
        }
    }

    public class EventTests : PlatformTest
    {
        private const string RUN = "MIVELIA.DrView.BFW.Mainframe.Core.Tests.Handler.Run";

        public EventTests()
        {
            // The key is AssemblyTypes plus the full type name. RUN is that same name plus ".Run",
            // giving type and method in one path.
            MFPlatform.SystemRegistry["AssemblyTypes.MIVELIA.DrView.BFW.Mainframe.Core.Tests.Handler"] = typeof(Handler);
        }

        private static string Map(string events)
        {
            return WriteFile("events.xml", "<events>" + events + "</events>");
        }

        /// <summary>
        /// With no arguments this gives an empty action on the Run path. For example,
        /// Action(Forward("B")) yields &lt;action path="...Handler.Run"&gt;&lt;forward id="OK"
        /// event="B"/&gt;&lt;/action&gt;.
        /// </summary>
        private static string Action(string inner = "", string path = RUN)
        {
            return "<action path=\"" + path + "\">" + inner + "</action>";
        }

        private static string Forward(string target)
        {
            return "<forward id=\"OK\" event=\"" + target + "\"/>";
        }

        [Fact]
        public void EventMapStoresActionsParamsForwardsAndAliases()
        {
            EventRegistrar registrar = new EventRegistrar();
            string file = Map("<event id=\"Open\" immediate=\"true\">" + Action("<param key=\"user\" value=\"ref:Patient.Name\"/>" + Forward("Close")) + "</event>"
                + "<event id=\"Close\">" + Action() + "</event><event id=\"Shut\" alias=\"Close\"/>");

            // The illegal-event check runs after loading, because forwards and aliases may name
            // events that appear later in the map.
            registrar.RegistEventMap(file);
            registrar.CheckIllegalEventRegistered();

            // The expected layout puts an event's attributes under its id and the map path under
            // "file". Actions sit under "actions" as a List of registries, with params under
            // "param.<key>" and forwards under "forward.<id>". An alias is stored under
            // "<id>.alias".
            Registry open = registrar.EventRegistry.GetRegistry("Open");
            Assert.Equal("true", open["immediate"]);
            Assert.Equal(file, open["file"]);
            Registry action = Assert.Single((List<Registry>)open["actions"]);
            Assert.Equal(RUN, action["path"]);
            Assert.Equal("ref:Patient.Name", action["param.user"]);
            Assert.Equal("Close", action["forward.OK"]);
            Assert.Equal("Close", registrar.EventRegistry["Shut.alias"]);

            Registry added = new Registry();
            added["path"] = RUN;
            // Adding an action to an unknown id creates that event holding exactly this registry.
            // Adding to the existing Open event is expected to leave Open's actions list at one
            // entry.
            registrar.RegistEventAction("Extra", added);
            registrar.RegistEventAction("Open", new Registry());
            Assert.Same(added, Assert.Single((List<Registry>)registrar.EventRegistry["Extra.actions"]));
            Assert.Single((List<Registry>)open["actions"]);
        }

        [Fact]
        public void EventMapRefusesUnknownActionsAndLoopingAliasesOrForwards()
        {
            // Each map is refused while loading: an unresolvable type, a method with the wrong
            // return type, a self alias, an alias cycle, a forward cycle, and a cycle mixing a
            // forward and an alias.
            string[] maps =
            {
                "<event id=\"A\">" + Action("", "No.Such.Type.Run") + "</event>",
                "<event id=\"A\">" + Action("", "MIVELIA.DrView.BFW.Mainframe.Core.Tests.Handler.Text") + "</event>",
                "<event id=\"A\" alias=\"A\"/>",
                "<event id=\"A\" alias=\"B\"/><event id=\"B\" alias=\"A\"/>",
                "<event id=\"A\">" + Action(Forward("B")) + "</event><event id=\"B\">" + Action(Forward("A")) + "</event>",
                "<event id=\"A\">" + Action(Forward("B")) + "</event><event id=\"B\" alias=\"A\"/>",
            };
            foreach (string map in maps)
            {
                Assert.Throws<ApplicationException>(() => new EventRegistrar().RegistEventMap(Map(map)));
            }
            // A null path and a file that is not well-formed XML are refused as well.
            Assert.Throws<ApplicationException>(() => new EventRegistrar().RegistEventMap(null));
            Assert.Throws<ApplicationException>(() => new EventRegistrar().RegistEventMap(WriteFile("broken.xml", "<events>")));
        }

        [Fact]
        public void AliasesAndForwardsToUnknownEventsAreRefusedAfterLoading()
        {
            // These maps load without error, since a target could still come from a later map.
            // Only the check afterwards refuses the unknown "Nobody".
            foreach (string map in new[] { "<event id=\"A\" alias=\"Nobody\"/>", "<event id=\"A\">" + Action(Forward("Nobody")) + "</event>" })
            {
                EventRegistrar registrar = new EventRegistrar();
                registrar.RegistEventMap(Map(map));
                Assert.Throws<ApplicationException>(() => registrar.CheckIllegalEventRegistered());
            }
        }

        /// <summary>
        /// Builds the minimal event registry the worker reads. In these tests "TRUE" and "true"
        /// count as immediate, while "no", "false" and null do not.
        /// </summary>
        private static Registry EventRegistry(string immediate)
        {
            Registry reg = new Registry();
            reg["immediate"] = immediate;
            return reg;
        }

        /// <summary>
        /// Starts a worker outside xunit's synchronization context, which would otherwise wait for
        /// the worker's never-ending operation before finishing the test.
        /// </summary>
        private static EventBackgroundWorker StartWorker()
        {
            // The current context is saved and restored in finally, so the test thread gets
            // xunit's context back even if the constructor throws.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                return new EventBackgroundWorker();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls up to 250 times at 20 ms, about five seconds, then asserts once more so that a
            // timeout fails the test instead of passing silently.
            for (int i = 0; i < 250 && !condition(); i++) Thread.Sleep(20);
            Assert.True(condition());
        }

        [Fact]
        public void ImmediateEventsRunAtOnceAndOthersRunInOrderOnTheWorker()
        {
            List<string> seen = new List<string>();
            EventBackgroundWorker worker = StartWorker();
            // Each call records its "n" value, with "@worker" appended when it runs on a thread
            // other than the one stored under "thread". The as-int? cast makes a missing entry
            // count as another thread.
            worker.OnForward = (reg, param) => { lock (seen) seen.Add(param["n"] + (Thread.CurrentThread.ManagedThreadId == param["thread"] as int? ? "" : "@worker")); };
            int thread = Thread.CurrentThread.ManagedThreadId;

            // The immediate event runs synchronously on the test thread, so seen already holds
            // "now" without any waiting.
            worker.AddEvent(MFEnumeration.EventType.ViewEvent, EventRegistry("TRUE"), new Hashtable { { "n", "now" }, { "thread", thread } });
            Assert.Equal(new[] { "now" }, seen);
            for (int i = 1; i <= 3; i++)
            {
                worker.AddEvent(MFEnumeration.EventType.SystemEvent, EventRegistry("no"), new Hashtable { { "n", i }, { "thread", thread } });
            }
            WaitFor(() => { lock (seen) return seen.Count == 4; });
            // The three non-immediate system events run on the worker thread, in the order they
            // were added.
            Assert.Equal(new[] { "now", "1@worker", "2@worker", "3@worker" }, seen);
        }

        [Fact]
        public void BusyWorkerDropsNonSystemEventsClearsTheQueueAndLogsHandlerFailures()
        {
            ProbeLogger logger = RegisterLogger();
            List<string> seen = new List<string>();
            ManualResetEvent started = new ManualResetEvent(false);
            ManualResetEvent release = new ManualResetEvent(false);
            EventBackgroundWorker worker = StartWorker();
            worker.OnForward = (reg, param) =>
            {
                string n = (string)param["n"];
                lock (seen) seen.Add(n);
                if (n == "block") { started.Set(); release.WaitOne(5000); }
                if (n == "fail") throw new InvalidOperationException("boom");
            };

            // The "block" handler holds the worker until release is set. While it is busy, the
            // ViewEvent "dropped" is expected to be discarded, and the SystemEvent "cleared" is
            // queued and then removed by ClearQueue. Of the two "after" events, only one is
            // expected to run, so seen ends as block, fail, after.
            worker.AddEvent(MFEnumeration.EventType.ViewEvent, EventRegistry(null), new Hashtable { { "n", "block" } });
            Assert.True(started.WaitOne(5000));
            worker.AddEvent(MFEnumeration.EventType.ViewEvent, EventRegistry(null), new Hashtable { { "n", "dropped" } });
            worker.AddEvent(MFEnumeration.EventType.SystemEvent, EventRegistry(null), new Hashtable { { "n", "cleared" } });
            worker.ClearQueue();
            worker.AddEvent(MFEnumeration.EventType.SystemEvent, EventRegistry(null), new Hashtable { { "n", "fail" } });
            worker.AddEvent(MFEnumeration.EventType.EventLogicEvent, EventRegistry("false"), new Hashtable { { "n", "after" } });
            worker.AddEvent(MFEnumeration.EventType.SystemEvent, EventRegistry(null), new Hashtable { { "n", "after" } });
            release.Set();

            WaitFor(() => { lock (seen) return seen.Contains("after"); });
            Assert.Equal(new[] { "block", "fail", "after" }, seen);
            // The exception from the "fail" handler is expected to be logged as a FrameEventLog
            // error with this message id, and the worker carries on to "after".
            Assert.Contains("FrameEventLog|Error|DRV-BFWUI-41013:", logger.Snapshot());
        }
    }
}
