// Stand-in for Revit opening a model: reads the host's plain model file into the Revit API stand-in.
// One item a line, "#" starts a comment, key=value tokens (values with spaces in double quotes), lengths
// in mm turned into feet, angles in degrees. Any element may carry hidden=yes: not shown in the active view.
// Revit itself cannot run here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class ModelFile
    {
        static readonly Regex Token = new Regex("(\\w+)=(\"[^\"]*\"|\\S+)|(\\S+)");

        public static UIApplication Open(string path) => Read(File.ReadAllText(path), path);

        public static UIApplication Read(string text, string pathName = "")
        {
            var doc = new Document(pathName);
            var uidoc = new UIDocument(doc);
            var byName = new Dictionary<string, Element>();
            var types = new Dictionary<string, FamilySymbol>();
            string[] lines = text.Split('\n');
            for (int n = 0; n < lines.Length; n++)
            {
                string line = Regex.Replace(lines[n], "#[^\"]*$", "").Trim();
                if (line == "") continue;
                var item = new Item(line, n + 1);
                Element e = null;
                switch (item.Kind)
                {
                    case "view":
                        e = doc.ActiveView = new View
                        {
                            ViewType = (ViewType)Enum.Parse(typeof(ViewType), item.Text("type")),
                            Scale = (int)item.Number("scale"),
                        };
                        break;
                    case "level":
                        e = new Level { Elevation = item.Length("elevation") };
                        break;
                    case "grid":
                        e = new Grid
                        {
                            Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Grids),
                            Curve = Line.CreateBound(item.Point("x1", "y1", 0), item.Point("x2", "y2", 0)),
                        };
                        break;
                    case "column":
                    {
                        var baseLevel = (Level)byName[item.Text("base")];
                        var topLevel = (Level)byName[item.Text("top")];
                        double b = item.Length("b"), h = item.Length("h"), angle = (item.Has("rotation") ? item.Number("rotation") : 0) * Math.PI / 180;
                        XYZ centre = item.Point("x", "y", 0);
                        // The plan box of the turned rectangle, from the base level up to the top level.
                        double dx = Math.Abs(b / 2 * Math.Cos(angle)) + Math.Abs(h / 2 * Math.Sin(angle));
                        double dy = Math.Abs(b / 2 * Math.Sin(angle)) + Math.Abs(h / 2 * Math.Cos(angle));
                        var column = new FamilyInstance
                        {
                            Location = new LocationPoint { Point = centre, Rotation = angle },
                            Box = new BoundingBoxXYZ
                            {
                                Min = new XYZ(centre.X - dx, centre.Y - dy, baseLevel.Elevation),
                                Max = new XYZ(centre.X + dx, centre.Y + dy, topLevel.Elevation),
                            },
                        };
                        column.AddParameter("Base Level", baseLevel.Id, BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                        column.AddParameter("Top Level", topLevel.Id, BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
                        foreach (string face in new[] { "Top Face", "Bottom Face", "Other Faces" })
                            column.AddParameter("Rebar Cover - " + face, ElementId.InvalidElementId);
                        e = Instance(doc, types, column, BuiltInCategory.OST_StructuralColumns, b, h);
                        break;
                    }
                    case "beam":
                    {
                        var level = (Level)byName[item.Text("level")];
                        double b = item.Length("b"), h = item.Length("h");
                        int justification = (int)item.Number("zjustification");
                        Line axis = Line.CreateBound(item.Point("x1", "y1", level.Elevation), item.Point("x2", "y2", level.Elevation));
                        XYZ side = XYZ.BasisZ.CrossProduct(axis.Direction) * (b / 2);
                        var corners = new[] { axis.GetEndPoint(0) + side, axis.GetEndPoint(0) - side, axis.GetEndPoint(1) + side, axis.GetEndPoint(1) - side };
                        // The share of h below the location line: 0 top, 1 and 2 centre, 3 bottom.
                        double below = justification == 0 ? 1 : justification == 3 ? 0 : 0.5;
                        var beam = new FamilyInstance
                        {
                            Location = new LocationCurve { Curve = axis },
                            Box = new BoundingBoxXYZ
                            {
                                Min = new XYZ(corners.Min(p => p.X), corners.Min(p => p.Y), level.Elevation - below * h),
                                Max = new XYZ(corners.Max(p => p.X), corners.Max(p => p.Y), level.Elevation + (1 - below) * h),
                            },
                        };
                        beam.AddParameter("Length", (axis.GetEndPoint(1) - axis.GetEndPoint(0)).Length);
                        beam.AddParameter("z Justification", justification);
                        beam.AddParameter("Reference Level", level.Id);
                        e = Instance(doc, types, beam, BuiltInCategory.OST_StructuralFraming, b, h);
                        break;
                    }
                    case "wall":
                        e = new Wall
                        {
                            Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Walls),
                            Location = new LocationCurve { Curve = Line.CreateBound(item.Point("x1", "y1", 0), item.Point("x2", "y2", 0)) },
                        };
                        break;
                    case "tagtype":
                    {
                        var symbol = new FamilySymbol { Category = doc.Settings.Categories.get_Item(item.Text("category")) };
                        symbol.Name = item.Text("name");
                        var family = new Family();
                        family.Name = item.Text("name");
                        family.SymbolIds.Add(doc.Add(symbol).Id);
                        e = family;
                        break;
                    }
                    case "dimensiontype":
                        e = new DimensionType();
                        e.AddParameter("Text Size", item.Length("textsize"));
                        break;
                    case "rebarshape":
                        e = new RebarShape();
                        break;
                    case "select":
                        uidoc.Selection.Ids.Add(byName[item.Text("name")].Id);
                        continue;
                    case "pick":
                        Element picked = byName[item.Text("name")];
                        uidoc.Selection.Picks.Add(item.Has("x") ? new Reference(picked, item.Point("x", "y", item.Length("z", 0))) : new Reference(picked));
                        continue;
                    default:
                        throw new FormatException($"line {n + 1}: unknown item \"{item.Kind}\"");
                }
                if (item.Has("name")) e.Name = item.Text("name");
                e.Hidden = item.Has("hidden") && item.Text("hidden") == "yes";
                if (e.Id.IntegerValue < 0) doc.Add(e);
                byName[e.Name] = e;
            }
            return new UIApplication(new Application(), uidoc);
        }

        /// <summary>Gives a column or beam its category and its type: one type for each b and h of a category.</summary>
        static FamilyInstance Instance(Document doc, Dictionary<string, FamilySymbol> types, FamilyInstance instance, BuiltInCategory category, double b, double h)
        {
            instance.Category = doc.Settings.Categories.get_Item(category);
            string key = $"{category} {b} {h}";
            if (!types.TryGetValue(key, out FamilySymbol type))
            {
                type = types[key] = new FamilySymbol { Category = instance.Category };
                type.Name = $"{Math.Round(b * 304.8)}x{Math.Round(h * 304.8)}";
                type.AddParameter("b", b);
                type.AddParameter("h", h);
                doc.Add(type);
            }
            instance.TypeId = type.Id;
            return instance;
        }

        /// <summary>One line of the model file: its kind and its key=value tokens.</summary>
        class Item
        {
            readonly Dictionary<string, string> values = new Dictionary<string, string>();
            readonly int line;
            public readonly string Kind;

            public Item(string text, int line)
            {
                this.line = line;
                foreach (Match m in Token.Matches(text))
                {
                    if (m.Groups[3].Success && Kind == null) Kind = m.Groups[3].Value;
                    else if (m.Groups[1].Success) values[m.Groups[1].Value] = m.Groups[2].Value.Trim('"');
                    else throw new FormatException($"line {line}: \"{m.Value}\" is not key=value");
                }
            }
            public bool Has(string key) => values.ContainsKey(key);
            public string Text(string key) =>
                values.TryGetValue(key, out string v) ? v : throw new FormatException($"line {line}: {Kind} needs {key}=");
            public double Number(string key) => double.Parse(Text(key), CultureInfo.InvariantCulture);
            public double Length(string key) => Number(key) / 304.8;
            public double Length(string key, double otherwise) => Has(key) ? Length(key) : otherwise;
            public XYZ Point(string x, string y, double z) => new XYZ(Length(x), Length(y), z);
        }
    }
}
