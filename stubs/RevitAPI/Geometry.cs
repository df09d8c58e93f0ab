// Stand-in for the Revit API's geometry (Autodesk.Revit.DB): points, lines, references and boxes with real
// math, lengths in feet as in Revit. Revit itself cannot run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.Revit.Exceptions;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() : this(0, 0, 0) { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static XYZ BasisZ => new XYZ(0, 0, 1);
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(XYZ a, double k) => new XYZ(a.X * k, a.Y * k, a.Z * k);
        public static XYZ operator /(XYZ a, double k) => new XYZ(a.X / k, a.Y / k, a.Z / k);
        public bool IsAlmostEqualTo(XYZ o) => (this - o).Length < 1e-9;
        internal double Dot(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        internal double Length => Math.Sqrt(Dot(this));
        /// <summary>The point in millimetres, as the journal writes it: (x, y, z).</summary>
        public override string ToString() => $"({Mm(X)}, {Mm(Y)}, {Mm(Z)})";
        internal static string Mm(double feet) => Math.Round(feet * 304.8, 1).ToString(CultureInfo.InvariantCulture);
    }

    public class GeometryObject { }

    public class Point : GeometryObject { }

    public abstract class Curve : GeometryObject
    {
        public Reference Reference { get; internal set; }
        public abstract XYZ GetEndPoint(int index);
        public abstract XYZ Evaluate(double parameter, bool normalized);
    }

    public class Line : Curve
    {
        XYZ p0, p1;
        bool bound = true;
        /// <summary>Revit's short-curve tolerance in feet (about 0.8 mm).</summary>
        internal const double ShortCurveTolerance = 0.00256;

        public static Line CreateBound(XYZ end0, XYZ end1)
        {
            if ((end1 - end0).Length < ShortCurveTolerance)
                throw new ArgumentsInconsistentException("Curve length is too small for Revit's tolerance.");
            return new Line { p0 = end0, p1 = end1 };
        }
        public XYZ Direction => (p1 - p0) / (p1 - p0).Length;
        public override XYZ GetEndPoint(int index) => index == 0 ? p0 : p1;
        public override XYZ Evaluate(double parameter, bool normalized) =>
            normalized ? p0 + (p1 - p0) * parameter : p0 + Direction * parameter;
        /// <summary>
        /// Only clears the flag that Project reads, so GetEndPoint still returns both ends here,
        /// unlike Revit, where asking an unbound line for an end point throws.
        /// </summary>
        public void MakeUnbound() { bound = false; }
        public IntersectionResult Project(XYZ point)
        {
            double t = (point - p0).Dot(Direction);
            if (bound) t = Math.Max(0, Math.Min((p1 - p0).Length, t));
            return new IntersectionResult { XYZPoint = p0 + Direction * t };
        }
        /// <summary>
        /// Both ends give the same reference, the line's own, unlike Revit, which gives a separate
        /// reference for each end point.
        /// </summary>
        public Reference GetEndPointReference(int index) => Reference;
        /// <summary>A fresh copy of this line that refers to the given element.</summary>
        internal Line WithReference(Element owner) => new Line { p0 = p0, p1 = p1, Reference = new Reference(owner) };
        public override string ToString() => $"{p0}-{p1}";
    }

    /// <summary>A circular arc from end0 through pointOnArc to end1.</summary>
    public class Arc : Curve
    {
        XYZ centre, u, v;
        double radius, sweep;

        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end1 - end0, b = pointOnArc - end0, n = a.CrossProduct(b);
            XYZ centre = end0 + (b.CrossProduct(n) * a.Dot(a) + n.CrossProduct(a) * b.Dot(b)) / (2 * n.Dot(n));
            double radius = (end0 - centre).Length;
            XYZ u = (end0 - centre) / radius, v = u.CrossProduct(n) / n.Length;
            double sweep = Math.Atan2((end1 - centre).Dot(v), (end1 - centre).Dot(u));
            return new Arc { centre = centre, u = u, v = v, radius = radius, sweep = sweep < 0 ? sweep + 2 * Math.PI : sweep };
        }
        public override XYZ GetEndPoint(int index) => Evaluate(index, true);
        /// <summary>The point at an angle from end0, or at that share of the sweep when normalized.</summary>
        public override XYZ Evaluate(double parameter, bool normalized)
        {
            double angle = normalized ? parameter * sweep : parameter;
            return centre + u * (radius * Math.Cos(angle)) + v * (radius * Math.Sin(angle));
        }
    }

    public class IntersectionResult
    {
        public XYZ XYZPoint { get; internal set; }
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        /// <summary>A pick on an element at a point, as the host hands it over.</summary>
        internal Reference(Element element, XYZ globalPoint) : this(element) { GlobalPoint = globalPoint; }
        public ElementId ElementId { get; }
        public XYZ GlobalPoint { get; }
    }

    public class ReferenceArray
    {
        internal readonly List<Reference> Items = new List<Reference>();
        public void Append(Reference reference) => Items.Add(reference);
        public Reference this[int index] => Items[index];
        public int Size => Items.Count;
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public View View { get; set; }
    }

    public class GeometryElement : IEnumerable<GeometryObject>
    {
        readonly List<GeometryObject> items;
        internal GeometryElement(params GeometryObject[] objects) { items = new List<GeometryObject>(objects); }
        public IEnumerator<GeometryObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
        public XYZ MinimumPoint { get; }
        public XYZ MaximumPoint { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class ArgumentsInconsistentException : ArgumentException
    {
        public ArgumentsInconsistentException(string message) : base(message) { }
    }
}
