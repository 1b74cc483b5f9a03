/*
 * Tests the platform's static entry points against host modules stored in SystemRegistry: logging,
 * the broker's sync and async events, and InvokeLater through the controller module. ProbeBroker
 * records its last call and throws for the id "fail". ProbeController answers calls on the
 * controller interface through a RealProxy. Two tests start the built example under mono with
 * command-line arguments and read back its exit code, stdout and stderr.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Xunit;

namespace MIVELIA.DrView.BFW.Mainframe.Core.Tests
{
    public class PlatformTests : PlatformTest
    {
        private class ProbeBroker : ICAConnect
        {
            /// <summary>
            /// Holds the last call, as "sync:id:level:generator" or "async:id".
            /// </summary>
            public string Received;

            public Hashtable EventSync(string eventId, MFEnumeration.EventLevel level, MFEnumeration.EventGenerator generator, Hashtable message)
            {
                // The "fail" check comes first, so a call with a null message and this id throws
                // before message is read.
                if (eventId == "fail") throw new InvalidOperationException("down");
                Received = "sync:" + eventId + ":" + level + ":" + generator;
                // The reply echoes the "ask" entry, so the test can see that the message reached
                // the broker.
                return new Hashtable { { "reply", message["ask"] } };
            }

            public void EventAsync(string eventId, MFEnumeration.EventLevel level, MFEnumeration.EventGenerator generator, Hashtable message)
            {
                if (eventId == "fail") throw new InvalidOperationException("down");
                Received = "async:" + eventId;
            }

            public void Start() { }

            public void Stop() { }
        }

        /// <summary>A main-frame controller whose InvokeLater runs the delegate and returns its result.</summary>
        private class ProbeController : RealProxy
        {
            public ProbeController() : base(typeof(IMainFrameController)) { }

            /// <summary>
            /// Every call on the proxy lands here. The first argument is run as a delegate and the
            /// reply is "&lt;method name&gt;:&lt;result&gt;", so InvokeLater(() =&gt; "ran") yields
            /// "InvokeLater:ran".
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                object result = ((Delegate)call.Args[0]).DynamicInvoke();
                return new ReturnMessage(call.MethodName + ":" + result, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>The built example, beside this test assembly's own output folder.</summary>
        internal static string ExamplePath()
        {
            // TrimEnd removes a trailing separator so that the DirectoryInfo names the output
            // folder itself.
            DirectoryInfo output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            // Goes up four levels from <root>/tests/bin/<config>/<target>, then rebuilds the last
            // two folder names under example, giving
            // <root>/example/bin/<config>/<target>/Example.exe.
            return Path.Combine(output.Parent.Parent.Parent.Parent.FullName, "example", "bin", output.Parent.Name, output.Name, "Example.exe");
        }

        /// <summary>Runs the built example under mono and returns its exit code, stdout and stderr.</summary>
        internal static string[] RunExample(string args)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + ExamplePath() + "\" " + args);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                // Stderr is read asynchronously while stdout is read to the end, so a full pipe on
                // either stream cannot stall the child before WaitForExit.
                System.Threading.Tasks.Task<string> stderr = process.StandardError.ReadToEndAsync();
                string stdout = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return new[] { process.ExitCode.ToString(), stdout, stderr.Result };
            }
        }

        [Fact]
        public void CommandLineArgumentsReachTheRegistryAndPatternFileArgumentWins()
        {
            // -APT must override the app-settings default for the pattern file. -NAME must flow
            // into Patient.Name, across the relation into Chart.PatientName, and through the
            // backup and restore.
            string[] run = RunExample("-APT=other.xml -NAME=Sato");

            Assert.Equal("0", run[0]);
            Assert.Contains("Pattern file: other.xml", run[1]);
            Assert.Contains("Chart.PatientName: Sato", run[1]);
            Assert.Contains("Restored: Patient.Name=[Sato] Patient.Age=42 Chart.PatientName=[Sato]", run[1]);
        }

        [Fact]
        public void AppSettingsDefaultIsUsedAndMalformedArgumentsStopStartup()
        {
            Assert.Contains("Pattern file: default.xml", RunExample("")[1]);
            // The bad arguments are one without a leading dash, an empty value, an empty key and a
            // second equals sign. Each must end startup with exit code 1 and an error naming the
            // argument in brackets.
            foreach (string bad in new[] { "oops", "-NAME=", "-=x", "-A=b=c" })
            {
                string[] run = RunExample(bad);
                Assert.Equal("1", run[0]);
                Assert.Contains("[MFException]", run[2]);
                Assert.Contains("[" + bad + "]", run[2]);
            }
        }

        [Fact]
        public void CommonLibrariesIsAppendedToThePrivatePath()
        {
            // ConfigurationEnvironment is run again after the key is set, so the private bin path
            // is expected to end with the added folder.
            MFPlatform.SystemRegistry["configuration.appsettings.commonLibraries"] = "plugins";
            MFPlatform.ConfigurationEnvironment();
            Assert.EndsWith("plugins", AppDomain.CurrentDomain.SetupInformation.PrivateBinPath);
        }

        [Fact]
        public void CallsReachTheModulesTheHostRegistered()
        {
            ProbeLogger logger = RegisterLogger();
            ProbeBroker broker = new ProbeBroker();
            MFPlatform.SystemRegistry["Modules.CAConnect"] = broker;

            MFPlatform.WriteLog(MFEnumeration.LogCategory.DebugLog, TraceEventType.Information, "hello", null);
            MFPlatform.WriteLogId(MFEnumeration.LogCategory.DebugLog, TraceEventType.Error, "ID-1", null, "a", "b");
            MFPlatform.WriteLogId(MFEnumeration.LogCategory.ViewEventLog, TraceEventType.Warning, new Hashtable(), "ID-2", null, "c");
            // The expected lines follow ProbeLogger's formats: the id and arguments are joined
            // with ":" and ",", and the event overload puts "event " in front.
            Assert.Equal(new[] { "DebugLog|Information|hello", "DebugLog|Error|ID-1:a,b", "ViewEventLog|Warning|event ID-2:c" }, logger.Snapshot());
            Assert.Equal("ID-3:x", MFPlatform.GetMessage("ID-3", "x"));

            Hashtable reply = MFPlatform.EventSync("ev", MFEnumeration.EventLevel.High, MFEnumeration.EventGenerator.User, new Hashtable { { "ask", 5 } });
            Assert.Equal(5, reply["reply"]);
            Assert.Equal("sync:ev:High:User", broker.Received);
            MFPlatform.EventAsync("ev2", MFEnumeration.EventLevel.Low, MFEnumeration.EventGenerator.System, new Hashtable());
            Assert.Equal("async:ev2", broker.Received);

            // Registering the transparent proxy as the controller module routes InvokeLater's call
            // through ProbeController.Invoke.
            MFPlatform.SystemRegistry["Modules.MFCtrl"] = new ProbeController().GetTransparentProxy();
            Assert.Equal("InvokeLater:ran", MFPlatform.InvokeLater(new Func<string>(() => "ran")));
        }

        [Fact]
        public void WithoutModulesCallsDoNothingAndBrokerFailuresComeBackWrapped()
        {
            // With no modules registered, logging does nothing, GetMessage yields "", and
            // EventSync and InvokeLater return null.
            MFPlatform.WriteLog(MFEnumeration.LogCategory.DebugLog, TraceEventType.Information, "nobody", null);
            Assert.Equal("", MFPlatform.GetMessage("ID"));
            Assert.Null(MFPlatform.EventSync("ev", MFEnumeration.EventLevel.High, MFEnumeration.EventGenerator.User, null));
            Assert.Null(MFPlatform.InvokeLater(new Action(() => { })));

            MFPlatform.SystemRegistry["Modules.CAConnect"] = new ProbeBroker();
            // A broker exception is expected to come back wrapped in an ApplicationException with
            // message "[MFException]", with the original kept as InnerException. EventAsync is
            // expected to do the same.
            ApplicationException ex = Assert.Throws<ApplicationException>(
                () => MFPlatform.EventSync("fail", MFEnumeration.EventLevel.High, MFEnumeration.EventGenerator.User, null));
            Assert.Equal("[MFException]", ex.Message);
            Assert.IsType<InvalidOperationException>(ex.InnerException);
            Assert.Throws<ApplicationException>(
                () => MFPlatform.EventAsync("fail", MFEnumeration.EventLevel.High, MFEnumeration.EventGenerator.User, null));
        }
    }
}
