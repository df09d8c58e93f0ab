// Stand-in for the Revit API's document, elements, parameters, collectors and transactions
// (Autodesk.Revit.DB): a plain in-memory model, lengths in feet as in Revit. The document keeps a journal
// of what the add-in changed, in millimetres. Revit itself cannot run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        OST_Walls = -2000100, OST_StructuralColumns = -2000101, OST_StructuralFraming = -2000102,
        OST_WallTags = -2000103, OST_StructuralColumnTags = -2000104, OST_StructuralFramingTags = -2000105, OST_Grids = -2000220,
    }
    public enum BuiltInParameter { INVALID = -1, FAMILY_BASE_LEVEL_PARAM = -1001, FAMILY_TOP_LEVEL_PARAM = -1002 }
    public enum BuiltInParameterGroup { PG_TEXT }
    public enum ElementTypeGroup { LinearDimensionType }
    public enum ViewType { FloorPlan, CeilingPlan, Detail, EngineeringPlan, Section }

    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);
        public ElementId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public static bool operator ==(ElementId a, ElementId b) => Equals(a, b);
        public static bool operator !=(ElementId a, ElementId b) => !Equals(a, b);
    }

    public class Document
    {
        internal readonly List<Element> Elements = new List<Element>();
        internal readonly List<string> Journal = new List<string>();
        int nextId = 1;

        internal Document(string pathName)
        {
            PathName = pathName;
            Create = new Creation.Document(this);
            ParameterBindings = new BindingMap(this);
        }
        public string PathName { get; }
        /// <summary>
        /// Always false in this stub, unlike Revit, which gives true for a family document.
        /// </summary>
        public bool IsFamilyDocument => false;
        public View ActiveView { get; internal set; }
        public Settings Settings { get; } = new Settings();
        public BindingMap ParameterBindings { get; }
        public Creation.Document Create { get; }

        public Element GetElement(ElementId id) => Elements.FirstOrDefault(e => e.Id == id);
        public Element GetElement(Reference reference) => GetElement(reference.ElementId);
        /// <summary>
        /// Only this element is removed and only its id returned, unlike Revit, which also deletes
        /// the elements that depend on it and returns all their ids.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId id)
        {
            Element e = GetElement(id);
            Elements.Remove(e);
            Log($"deleted {e.Describe()}");
            return new List<ElementId> { id };
        }
        /// <summary>The first dimension type of the model stands for the default linear one.</summary>
        public ElementId GetDefaultElementTypeId(ElementTypeGroup group) =>
            Elements.OfType<DimensionType>().Select(d => d.Id).FirstOrDefault() ?? ElementId.InvalidElementId;

        /// <summary>Adds an element; with a journal line when the add-in makes it.</summary>
        internal T Add<T>(T element, string journal = null) where T : Element
        {
            element.Id = new ElementId(nextId++);
            element.Document = this;
            Elements.Add(element);
            if (journal != null) Log($"new {element.Describe()} {journal}".TrimEnd());
            return element;
        }
        internal void Log(string line) => Journal.Add(line);
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class Categories
    {
        readonly List<Category> items = new List<Category>
        {
            new Category("Walls", BuiltInCategory.OST_Walls),
            new Category("Structural Columns", BuiltInCategory.OST_StructuralColumns),
            new Category("Structural Framing", BuiltInCategory.OST_StructuralFraming),
            new Category("Wall Tags", BuiltInCategory.OST_WallTags),
            new Category("Structural Column Tags", BuiltInCategory.OST_StructuralColumnTags),
            new Category("Structural Framing Tags", BuiltInCategory.OST_StructuralFramingTags),
            new Category("Grids", BuiltInCategory.OST_Grids),
        };
        public Category get_Item(BuiltInCategory category) => items.FirstOrDefault(c => c.Id.IntegerValue == (int)category);
        public Category get_Item(string name) => items.FirstOrDefault(c => c.Name == name);
    }

    public class Category
    {
        internal Category(string name, BuiltInCategory id) { Name = name; Id = new ElementId((int)id); }
        public string Name { get; }
        public ElementId Id { get; }
    }

    public class Parameter
    {
        internal Parameter(Element owner, string name, object value, BuiltInParameter builtIn)
        {
            Owner = owner; Name = name; Value = value; BuiltIn = builtIn;
        }
        internal readonly Element Owner;
        internal readonly string Name;
        internal readonly BuiltInParameter BuiltIn;
        internal object Value;
        /// <summary>
        /// Every parameter is writable in this stub, unlike Revit, where many parameters are
        /// read-only and give true here.
        /// </summary>
        public bool IsReadOnly => false;
        public double AsDouble() => Value is double d ? d : 0;
        public int AsInteger() => Value is int i ? i : 0;
        public ElementId AsElementId() => Value as ElementId ?? ElementId.InvalidElementId;
        public bool Set(ElementId id)
        {
            Value = id;
            Owner.Document?.Log($"{Owner.Describe()}: {Name} = {Owner.Document.GetElement(id)?.Describe()}");
            return true;
        }
    }

    public class Element
    {
        internal readonly List<Parameter> Parameters = new List<Parameter>();
        internal ElementId TypeId = ElementId.InvalidElementId;
        /// <summary>Not shown in the active view (on another level, say).</summary>
        internal bool Hidden;
        string name = "";

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public Category Category { get; internal set; }
        public Location Location { get; internal set; }
        public string Name
        {
            get => name;
            set
            {
                // Revit refuses a bar or dimension type name that another type of the kind already holds.
                if ((this is Structure.RebarBarType || this is DimensionType) && value != name && Document?.Elements.Any(e => e.GetType() == GetType() && e.Name == value) == true)
                    throw new ArgumentException($"The name \"{value}\" is already in use.");
                if (Document != null && value != name) Document.Log($"{Describe()} renamed \"{value}\"");
                name = value;
            }
        }
        public ElementId GetTypeId() => TypeId;
        public IList<Parameter> GetParameters(string parameterName) => Parameters.Where(p => p.Name == parameterName).ToList();
        public Parameter LookupParameter(string parameterName) => Parameters.FirstOrDefault(p => p.Name == parameterName);
        public Parameter get_Parameter(BuiltInParameter parameterId) => Parameters.FirstOrDefault(p => p.BuiltIn == parameterId);
        /// <summary>
        /// Null for every element except a column or beam here, and the view is ignored, unlike
        /// Revit, which gives a box for any element with geometry, walls included.
        /// </summary>
        public virtual BoundingBoxXYZ get_BoundingBox(View view) => null;
        public virtual GeometryElement get_Geometry(Options options) => null;

        internal Parameter AddParameter(string parameterName, object value, BuiltInParameter builtIn = BuiltInParameter.INVALID)
        {
            var p = new Parameter(this, parameterName, value, builtIn);
            Parameters.Add(p);
            return p;
        }
        /// <summary>The element as the journal names it: its kind and its name, or its id if unnamed.</summary>
        internal string Describe() => $"{GetType().Name} {(name != "" ? "\"" + name + "\"" : "#" + Id.IntegerValue)}";
    }

    public class ElementType : Element { }
    public class FamilySymbol : ElementType { }

    public class Family : Element
    {
        internal readonly List<ElementId> SymbolIds = new List<ElementId>();
        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(SymbolIds);
    }

    /// <summary>A column or beam. Its box spans the levels (column) or follows z Justification (beam).</summary>
    public class FamilyInstance : Element
    {
        internal BoundingBoxXYZ Box;
        public override BoundingBoxXYZ get_BoundingBox(View view) => Box;
    }

    public class Wall : Element { }

    public class Level : Element
    {
        public double Elevation { get; internal set; }
        /// <summary>
        /// The same as Elevation in this stub, unlike Revit, where Elevation is measured from the
        /// level's elevation base and ProjectElevation from the project origin.
        /// </summary>
        public double ProjectElevation => Elevation;
    }

    public class Grid : Element
    {
        internal Line Curve;
        public override GeometryElement get_Geometry(Options options) => new GeometryElement(Curve.WithReference(this));
    }

    public class View : Element
    {
        public ViewType ViewType { get; internal set; }
        public int Scale { get; internal set; }
    }

    public class DimensionType : ElementType { }

    public class Dimension : Element
    {
        DimensionType type;
        public DimensionType DimensionType
        {
            get => type;
            set
            {
                if (type != null && value != type) Document.Log($"{Describe()} type \"{value.Name}\"");
                type = value;
            }
        }
        internal Line Line;
        internal List<Reference> References;
    }

    public class DetailCurve : Element
    {
        internal Line Line;
        public Curve GeometryCurve => Line.WithReference(this);
    }

    public class Location { }
    public class LocationPoint : Location
    {
        public XYZ Point { get; internal set; }
        public double Rotation { get; internal set; }
    }
    public class LocationCurve : Location
    {
        public Curve Curve { get; internal set; }
    }

    public enum TagMode { TM_ADDBY_CATEGORY }
    public enum TagOrientation { Horizontal }
    public enum LeaderEndCondition { Attached, Free }

    public class IndependentTag : Element
    {
        XYZ elbow, head;
        public static IndependentTag Create(Document document, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader,
            TagMode tagMode, TagOrientation tagOrientation, XYZ pnt)
        {
            var tag = new IndependentTag { head = pnt, Tagged = document.GetElement(referenceToTag) };
            if (tag.Tagged.Hidden) throw new ArgumentException($"{tag.Tagged.Describe()} is not shown in the view.");
            return document.Add(tag, $"on {tag.Tagged.Describe()} head {pnt} leader {addLeader}");
        }
        internal Element Tagged;
        public LeaderEndCondition LeaderEndCondition { get; set; }
        public XYZ LeaderElbow
        {
            get => elbow;
            set { elbow = value; Document.Log($"{Describe()} elbow {value}"); }
        }
        public XYZ TagHeadPosition
        {
            get => head;
            set { head = value; Document.Log($"{Describe()} head {value}"); }
        }
    }

    /// <summary>
    /// Does nothing in this stub: changes take effect at once, a transaction disposed without
    /// Commit rolls nothing back, and changing the document with no transaction open does not
    /// throw, unlike Revit, which requires an open transaction for every change.
    /// </summary>
    public class Transaction : IDisposable
    {
        public Transaction(Document document) { }
        public Transaction(Document document, string name) { }
        public void Start() { }
        public void Start(string name) { }
        public void Commit() { }
        public void Dispose() { }
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    /// <summary>Passes elements whose bounding box meets the outline; boxes that only touch count.</summary>
    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        const double Tolerance = 1e-6;
        readonly Outline outline;
        public BoundingBoxIntersectsFilter(Outline outline) { this.outline = outline; }
        internal override bool Passes(Element element)
        {
            BoundingBoxXYZ b = element.get_BoundingBox(null);
            if (b == null) return false;
            XYZ lo = outline.MinimumPoint, hi = outline.MaximumPoint;
            return b.Min.X <= hi.X + Tolerance && b.Max.X >= lo.X - Tolerance
                && b.Min.Y <= hi.Y + Tolerance && b.Max.Y >= lo.Y - Tolerance
                && b.Min.Z <= hi.Z + Tolerance && b.Max.Z >= lo.Z - Tolerance;
        }
    }

    /// <summary>Elements in insertion order, taken when the collector is made; each call narrows it.</summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        IEnumerable<Element> items;
        /// <summary>
        /// Iterating a collector that has no filter works in this stub, unlike Revit, which throws
        /// until a filter such as OfClass or OfCategory has been applied.
        /// </summary>
        public FilteredElementCollector(Document document) { items = document.Elements.ToList(); }
        /// <summary>What the view shows: every element that is not a type, a view or hidden.</summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            // The viewId is ignored, so every view gives the same elements, unlike Revit, which
            // collects only what that view shows.
            items = document.Elements.Where(e => !(e is ElementType) && !(e is View) && !e.Hidden).ToList();
        }
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
        {
            items = document.Elements.Where(e => elementIds.Contains(e.Id)).ToList();
        }
        public FilteredElementCollector OfClass(Type type) { items = items.Where(type.IsInstanceOfType); return this; }
        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            items = items.Where(e => e.Category != null && e.Category.Id.IntegerValue == (int)category);
            return this;
        }
        public FilteredElementCollector WhereElementIsNotElementType() { items = items.Where(e => !(e is ElementType)); return this; }
        public FilteredElementCollector WherePasses(ElementFilter filter) { items = items.Where(filter.Passes); return this; }
        public IList<Element> ToElements() => items.ToList();
        public IEnumerator<Element> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Document
    {
        readonly DB.Document doc;
        internal Document(DB.Document doc) { this.doc = doc; }

        /// <summary>
        /// The view is ignored and the number of references is not checked, unlike Revit, which
        /// needs at least two references to make a dimension.
        /// </summary>
        public Dimension NewDimension(View view, Line line, ReferenceArray references)
        {
            var type = (DimensionType)doc.GetElement(doc.GetDefaultElementTypeId(ElementTypeGroup.LinearDimensionType));
            string refs = string.Join(", ", references.Items.Select(r => doc.GetElement(r).Describe()));
            var dimension = new Dimension { DimensionType = type, Line = line, References = references.Items.ToList() };
            return doc.Add(dimension, $"line {line} refs [{refs}] type \"{type.Name}\"");
        }
        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            var line = (Line)geometryCurve;
            return doc.Add(new DetailCurve { Line = line }, $"line {line}");
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    /// <summary>Only here so that the namespace exists.</summary>
    public class Room : Element { }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>Only here so that the namespace exists.</summary>
    public class Schema { }
}

namespace Autodesk.Revit.DB.Visual
{
    /// <summary>Only here so that the namespace exists.</summary>
    public class Asset { }
}
