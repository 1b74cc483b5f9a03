/*
 * Runs the host side of the platform as a console program. It loads configuration into the static
 * system registry and returns exit code 1 if that fails. It then registers a console logger, loads
 * two view-data templates and links them, and writes patient values. Finally it backs the view
 * data up to bytes, clears it and restores it, printing each stage so a caller can check the
 * output and exit code.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MIVELIA.DrView.BFW.Mainframe.Core;

namespace Example
{
    /// <summary>
    /// Does the host program's part: configuration, a logger module, two view-data templates
    /// joined by a relation, and a backup and restore of the view data.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            try
            {
                // Both configuration steps run before any configuration key is read below. The
                // tests expect a malformed command-line argument to surface here as an
                // ApplicationException, printed to stderr.
                MFPlatform.ConfigurationRegistry();
                MFPlatform.ConfigurationEnvironment();
            }
            catch (ApplicationException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
            Console.WriteLine("Pattern file: " + MFPlatform.SystemRegistry["configuration.APT"]);

            // The logger is registered before the first WriteLog so that the start message reaches
            // the console.
            MFPlatform.SystemRegistry["Modules.Logger"] = new ConsoleLogger();
            MFPlatform.WriteLog(MFEnumeration.LogCategory.StartStopLog, System.Diagnostics.TraceEventType.Information, "Example started.", null);

            ViewDataRegistry viewData = MFPlatform.ViewDataRegistry;
            viewData.SetViewDataTemplate(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Patient.xml"));
            viewData.SetViewDataTemplate(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Chart.xml"));
            // Relations are built only after both templates are loaded, and CreateRelations comes
            // before CreateAllRelations, the same order the view-data tests use.
            viewData.CreateRelations();
            viewData.CreateAllRelations();

            // NAME comes from a command-line argument such as -NAME=value. The Chart line then
            // shows that value carried across the relation.
            viewData["Patient.Name"] = MFPlatform.SystemRegistry["configuration.arguments.NAME"];
            viewData["Patient.Age"] = 42;
            Console.WriteLine("Chart.PatientName: " + viewData["Chart.PatientName"]);

            // The backup bytes are taken before Clear, which resets the items to template
            // defaults. Deserializing them with BinaryFormatter and passing them to
            // SetSerializedData should bring the original values back in the last line.
            byte[] bytes = Utility.SerializeRegistry(viewData.GetSerializedData());
            viewData.Clear();
            Console.WriteLine("After Clear: Patient.Name=[{0}] Patient.Age={1}", viewData["Patient.Name"], viewData["Patient.Age"]);

            Registry restored = (Registry)new BinaryFormatter().Deserialize(new MemoryStream(bytes));
            viewData.SetSerializedData(restored);
            Console.WriteLine("Restored: Patient.Name=[{0}] Patient.Age={1} Chart.PatientName=[{2}]",
                viewData["Patient.Name"], viewData["Patient.Age"], viewData["Chart.PatientName"]);
            return 0;
        }
    }
}
