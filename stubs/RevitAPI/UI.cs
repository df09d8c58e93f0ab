// Stand-in for the Revit UI API (RevitAPIUI.dll: Autodesk.Revit.UI, .UI.Selection, .UI.Events and
// Autodesk.Revit.Attributes): the host hands the add-in the model's selection and picks, and dialogs print
// "[title] text". Revit itself cannot run here.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public class ElementSet { }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        internal ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        internal UIApplication(ApplicationServices.Application application, UIDocument document)
        {
            Application = application;
            ActiveUIDocument = document;
            application.Journal = document.Document.Journal;
        }
        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; }
    }

    public class UIDocument
    {
        internal UIDocument(Document document) { Document = document; Selection = new Selection.Selection(document); }
        public Document Document { get; }
        public Selection.Selection Selection { get; }
        public View ActiveView => Document.ActiveView;
        public void RefreshActiveView() { }
    }

    public static class TaskDialog
    {
        public static void Show(string title, string mainInstruction) => Console.WriteLine($"[{title}] {mainInstruction}");
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element, PointOnElement }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class Selection
    {
        readonly Document doc;
        /// <summary>The model's selection and picks, in order, as the host reads them.</summary>
        internal readonly List<ElementId> Ids = new List<ElementId>();
        internal readonly List<Reference> Picks = new List<Reference>();
        internal Selection(Document doc) { this.doc = doc; }

        public ICollection<ElementId> GetElementIds() => Ids.ToList();
        /// <summary>The picks whose element the filter allows.</summary>
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter) =>
            Picks.Select(r => doc.GetElement(r)).Where(selectionFilter.AllowElement).Select(e => new Reference(e)).ToList();
        /// <summary>The picks that carry a point.</summary>
        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt) =>
            Picks.Where(r => r.GlobalPoint != null).ToList();
    }
}

namespace Autodesk.Revit.UI.Events
{
    /// <summary>Only here so that the namespace exists.</summary>
    public class IdlingEventArgs : EventArgs { }
}
