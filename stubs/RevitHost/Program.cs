// Stand-in for Revit the program: `mono RevitHost.exe MODEL COMMAND...` reads Vidu5.addin beside it, opens
// MODEL, runs each named command in order on the same document and prints its Result and the journal lines
// it added. Revit itself cannot run here.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono RevitHost.exe MODEL COMMAND...");
                return 2;
            }
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            var addins = XDocument.Load(Path.Combine(dir, "Vidu5.addin")).Root.Elements("AddIn").ToList();
            UIApplication uiapp = ModelFile.Open(args[0]);
            var journal = uiapp.ActiveUIDocument.Document.Journal;
            int failed = 0;
            foreach (string name in args.Skip(1))
            {
                XElement addin = addins.FirstOrDefault(a => ((string)a.Element("FullClassName")).Split('.').Last() == name);
                if (addin == null)
                {
                    Console.Error.WriteLine($"no command {name} in Vidu5.addin");
                    return 2;
                }
                Assembly assembly = Assembly.LoadFrom(Path.Combine(dir, (string)addin.Element("Assembly")));
                var command = (IExternalCommand)assembly.CreateInstance((string)addin.Element("FullClassName"));
                Console.WriteLine($"== {name}");
                int before = journal.Count;
                Result result;
                try
                {
                    result = Run(uiapp, command);
                }
                catch (Exception e)
                {
                    // Revit ends a command that throws and reports it as failed.
                    result = Result.Failed;
                    Console.WriteLine($"error: {e.GetType().Name}: {e.Message}");
                }
                if (result != Result.Succeeded) failed++;
                Console.WriteLine($"Result: {result}");
                foreach (string line in journal.Skip(before)) Console.WriteLine("  " + line);
            }
            return failed == 0 ? 0 : 1;
        }

        /// <summary>Runs one command on the model, as Revit does when the user starts it.</summary>
        public static Result Run(UIApplication uiapp, IExternalCommand command)
        {
            string message = "";
            return command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
        }
    }
}
