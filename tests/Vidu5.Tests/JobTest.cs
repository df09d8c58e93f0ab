using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;

// The add-in keeps its rebar and tag type lists in static fields, and the RDCAD readers open fixed paths in
// the working directory: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Vidu5.Tests
{
    /// <summary>
    /// Runs each test in a fresh working directory, where the RDCAD readers find their fixed paths, and
    /// runs commands on models read by the host's model reader, as the host does.
    /// </summary>
    public abstract class JobTest : IDisposable
    {
        protected const string ColumnFile = "D:/COT TEST LAN 5.RDF";
        protected const string BeamFile = "G:/TEST REVIT-DAM/RDCAD DAM 2.RDF";
        /// <summary>Two storeys: C2 (smaller) stands on C1, which carries the 500 mm beam B1.</summary>
        protected const string Frame = @"
view type=EngineeringPlan scale=100
level name=L1 elevation=0
level name=L2 elevation=3600
level name=L3 elevation=7200
column name=C1 b=300 h=400 x=0 y=0 base=L1 top=L2
column name=C2 b=250 h=350 x=0 y=0 base=L2 top=L3
beam name=B1 b=220 h=500 x1=0 y1=0 x2=3000 y2=0 level=L2 zjustification=0
beam name=B2 b=300 h=500 x1=3000 y1=0 x2=7500 y2=0 level=L2 zjustification=0
rebarshape name=M_T1
rebarshape name=M_01
";
        readonly string home = Directory.GetCurrentDirectory();
        readonly string dir = Path.Combine(Path.GetTempPath(), "vidu5-" + Guid.NewGuid().ToString("N"));

        protected JobTest()
        {
            Directory.CreateDirectory(Path.Combine(dir, "D:"));
            Directory.CreateDirectory(Path.Combine(dir, "G:/TEST REVIT-DAM"));
            Directory.SetCurrentDirectory(dir);
            File.WriteAllText(ColumnFile, Example("COT.RDF"));
            File.WriteAllText(BeamFile, Example("DAM.RDF"));
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(home);
            Directory.Delete(dir, true);
        }

        protected static string Example(string name) =>
            File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example", name));

        /// <summary>Runs the command as the host does and gives what its dialogs printed.</summary>
        protected static string Run(UIApplication uiapp, IExternalCommand command)
        {
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Assert.Equal(Result.Succeeded, Program.Run(uiapp, command));
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        protected static IEnumerable<T> All<T>(UIApplication uiapp) => uiapp.ActiveUIDocument.Document.Elements.OfType<T>();

        protected static List<Rebar> Rebars(UIApplication uiapp, string host, RebarStyle style) =>
            All<Rebar>(uiapp).Where(r => r.Host.Name == host && r.Style == style).ToList();

        protected static double Mm(double feet) => Math.Round(feet * 304.8, 1);

        protected static XYZ Point(double x, double y, double z) => new XYZ(x / 304.8, y / 304.8, z / 304.8);
    }
}
