// Stand-in for the Revit API's rebar classes (Autodesk.Revit.DB.Structure): they record in the document
// what they are given and work out the bar count of a layout. Revit itself cannot run here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public enum RebarStyle { Standard, StirrupTie }
    public enum RebarHookOrientation { Left, Right }

    public class RebarBarType : ElementType
    {
        public static RebarBarType Create(Document doc) => doc.Add(new RebarBarType(), "");
        public double BarDiameter { get; set; }
        public double MaximumBendRadius { get; set; }
        public double StirrupTieBendDiameter { get; set; }
        public double StandardBendDiameter { get; set; }
        public double StandardHookBendDiameter { get; set; }
    }

    public class RebarHookType : ElementType { }
    public class RebarShape : ElementType { }

    public class RebarCoverType : ElementType
    {
        public static RebarCoverType Create(Document doc, string name, double coverDistance)
        {
            var cover = new RebarCoverType { CoverDistance = coverDistance };
            cover.Name = name;
            return doc.Add(cover, $"cover {XYZ.Mm(coverDistance)}");
        }
        public double CoverDistance { get; private set; }
    }

    public class Rebar : Element
    {
        internal Element Host;
        internal RebarBarType BarType;
        internal RebarStyle Style;
        internal List<Curve> Curves;
        /// <summary>Single, FixedNumber or MaximumSpacing, with the bar count and the array length in feet.</summary>
        internal string Layout;
        internal int BarCount;
        internal double ArrayLength;

        public static Rebar CreateFromCurves(Document doc, RebarStyle style, RebarBarType barType, RebarHookType startHook,
            RebarHookType endHook, Element host, XYZ norm, IList<Curve> curves, RebarHookOrientation startHookOrient,
            RebarHookOrientation endHookOrient, bool useExistingShapeIfPossible, bool createNewShape)
        {
            // Revit refuses curves that do not lie in one plane square to the normal.
            XYZ origin = curves[0].GetEndPoint(0), unit = norm / norm.Length;
            if (curves.Any(c => Math.Abs((c.GetEndPoint(0) - origin).Dot(unit)) > 1e-6 || Math.Abs((c.GetEndPoint(1) - origin).Dot(unit)) > 1e-6))
                throw new ArgumentException("The curves do not lie in the plane of the normal.");
            var rebar = new Rebar { Host = host, BarType = barType, Style = style, Curves = curves.ToList() };
            rebar.AddParameter("Shape", ElementId.InvalidElementId);
            return doc.Add(rebar, $"host {host.Describe()} type \"{barType?.Name}\" {style} normal ({norm.X}, {norm.Y}, {norm.Z}) "
                + "curves " + string.Join(" ", curves));
        }
        public RebarShapeDrivenAccessor GetShapeDrivenAccessor() => new RebarShapeDrivenAccessor(this);
    }

    public class RebarShapeDrivenAccessor
    {
        readonly Rebar rebar;
        internal RebarShapeDrivenAccessor(Rebar rebar) { this.rebar = rebar; }

        public void SetLayoutAsSingle() => Set("Single", 1, 0);
        public void SetLayoutAsFixedNumber(int numberOfBarPositions, double arrayLength, bool barsOnNormalSide,
            bool includeFirstBar, bool includeLastBar) => Set("FixedNumber", numberOfBarPositions, arrayLength);
        /// <summary>As many bars as keep the spacing at most the one given, both ends included.</summary>
        public void SetLayoutAsMaximumSpacing(double spacing, double arrayLength, bool barsOnNormalSide,
            bool includeFirstBar, bool includeLastBar) =>
            Set("MaximumSpacing", (int)Math.Ceiling(arrayLength / spacing - 1e-9) + 1, arrayLength);

        void Set(string layout, int count, double length)
        {
            rebar.Layout = layout;
            rebar.BarCount = count;
            rebar.ArrayLength = length;
            rebar.Document.Log($"{rebar.Describe()} layout {layout} {count} bars over {XYZ.Mm(length)}");
        }
    }
}
