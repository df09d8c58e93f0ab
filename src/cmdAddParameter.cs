/*
 * Adds a shared text parameter, as an instance parameter, to each category found in the current
 * selection. For every distinct category the command makes sure a shared parameter file is open,
 * creating an empty SharedParameterRD.txt beside the project when none is. It then finds or
 * creates the group TenDanhSoRD and a definition named by category, and binds it inside one
 * transaction per category.
 */
using System;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Attributes;

using System.Windows;
using System.IO;


namespace Vidu5
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for the command; CTcmdAddParameter starts its
    /// own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class cmdAddParameter : IExternalCommand
    {
        /// <summary>
        /// Runs CTcmdAddParameter once for each distinct category among the selected elements.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;
            // Each selected element's category id is cast to BuiltInCategory, and Distinct keeps
            // one per category: three walls and a column lead to two calls. An empty selection
            // makes no calls and still returns Succeeded.
            foreach (int cat in uiapp.ActiveUIDocument.Selection.GetElementIds().Select(id => doc.GetElement(id).Category.Id.IntegerValue).Distinct())
            {
                CTcmdAddParameter(uiapp, (BuiltInCategory)cat);
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// Returns through ddan the part of tmbd up to and including its last backslash: X:\p\q.rvt
        /// gives X:\p\. With no backslash, as for an empty path, ddan stays empty.
        /// </summary>
        public static void laytm(string tmbd,ref string ddan)
        {
            string[] tencac = tmbd.Split('\\');
            ddan = "";
            for (int i = 0; i < tencac.Length - 1; i++)
            {
                ddan = ddan + tencac[i] + '\\';
            }
        }
        public static void CTcmdAddParameter(UIApplication uiapp, BuiltInCategory Cat)
        {
            Autodesk.Revit.ApplicationServices.Application app = uiapp.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;

            DefinitionFile DefFile = app.OpenSharedParameterFile();
            if (DefFile == null)
            {
                string ddan = "";
                // PathName is empty for a document that was never saved, and the file is then
                // created relative to the process's current directory.
                string tm = doc.PathName;

                laytm(tm,ref ddan);

                // Creating the writer truncates any existing file of this name; closing it at once
                // leaves the file empty.
                StreamWriter writer = new StreamWriter(ddan + "SharedParameterRD.txt");
               
                writer.Close();

                // This sets the shared parameter file for the whole application, not just this
                // document; the file is then reopened so DefFile refers to it.
                app.SharedParametersFilename = ddan +"SharedParameterRD.txt";
                DefFile = app.OpenSharedParameterFile();
            }

            // ParameterBindings.Insert changes the document, so it runs inside this transaction.
            using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(doc))
            {
                transaction.Start("ThemParameter");

                bool bl = SetNewParameterToInstance(uiapp, DefFile, Cat);

                transaction.Commit();
            }
        }
        /// <summary>
        /// Finds or creates the group TenDanhSoRD and picks the definition name from the category:
        /// TenCkWall, TenCkCot, TenCkDam, or TenCkNoName for any other category. It reuses a
        /// definition of that name or creates it as text, then binds it to that one category as an
        /// instance parameter under PG_TEXT. Returns what ParameterBindings.Insert reports.
        /// </summary>
        public static bool SetNewParameterToInstance(UIApplication uiapp, DefinitionFile myDefinitionFile, BuiltInCategory Doituong)
        {
            Autodesk.Revit.ApplicationServices.Application app = uiapp.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;

            bool IsBinding = false;

            ExternalDefinitionCreationOptions opt = null;
            Autodesk.Revit.DB.Definition def = null;
            ExternalDefinition extDef = null;
            DefinitionGroups myDefinitionGroups = null;
            DefinitionGroup myDefinitionGroup = null;
            bool IsCreate= false;
            bool IsGROUP = false;

            // The loop only records whether the group exists; the group itself is fetched or
            // created below.
            foreach (DefinitionGroup myDefinitionGroup2 in myDefinitionFile.Groups)
            {
                if (myDefinitionGroup2.Name== "TenDanhSoRD")
                {
                    IsGROUP = true;
                }
            }
            if (!IsGROUP)
            {
                myDefinitionGroups = myDefinitionFile.Groups;
                myDefinitionGroup = myDefinitionGroups.Create("TenDanhSoRD");
            }
            else
            {
                myDefinitionGroups = myDefinitionFile.Groups;
                myDefinitionGroup = myDefinitionGroups.get_Item("TenDanhSoRD");
            }

            if (Doituong== BuiltInCategory.OST_Walls)
            {
                 extDef = myDefinitionGroup.Definitions.get_Item("TenCkWall") as ExternalDefinition;

                if (extDef == null)
                {
                    opt = new ExternalDefinitionCreationOptions("TenCkWall", ParameterType.Text);
                    opt.UserModifiable = true;
                    opt.Description = "Tag tên cấu kiện Wall";
                    IsCreate = true;
                }
            }
            else if (Doituong== BuiltInCategory.OST_StructuralColumns)
            {
                extDef = myDefinitionGroup.Definitions.get_Item("TenCkCot") as ExternalDefinition;

                if (extDef == null)
                {
                    opt = new ExternalDefinitionCreationOptions("TenCkCot", ParameterType.Text);
                    opt.UserModifiable = true;
                    opt.Description = "Tag tên cấu kiện cột";
                    IsCreate = true;
                }
            }
            else if (Doituong == BuiltInCategory.OST_StructuralFraming)
            {
                extDef = myDefinitionGroup.Definitions.get_Item("TenCkDam") as ExternalDefinition;

                if (extDef == null)
                {
                    opt = new ExternalDefinitionCreationOptions("TenCkDam", ParameterType.Text);
                    opt.UserModifiable = true;
                    opt.Description = "Tag tên cấu kiện dầm";
                    IsCreate = true;
                }
            }
            else
            {
                extDef = myDefinitionGroup.Definitions.get_Item("TenCkNoName") as ExternalDefinition;

                if (extDef == null)
                {
                    opt = new ExternalDefinitionCreationOptions("TenCkNoName", ParameterType.Text);
                    opt.UserModifiable = true;
                    opt.Description = "Tag tên cấu kiện bất kỳ";
                    IsCreate = true;
                }
            }

            if (IsCreate)
            {
                def = myDefinitionGroup.Definitions.Create(opt);
            }

            // The binding covers only this category.
            Autodesk.Revit.DB.Category myCategory = doc.Settings.Categories.get_Item(Doituong);

            CategorySet myCategorySet = app.Create.NewCategorySet();
            myCategorySet.Insert(myCategory);

            InstanceBinding instanceBinding = app.Create.NewInstanceBinding(myCategorySet);

            if (IsCreate)
            {
                IsBinding = doc.ParameterBindings.Insert(def, instanceBinding, BuiltInParameterGroup.PG_TEXT);
            }
            else
            {
                IsBinding = doc.ParameterBindings.Insert(extDef, instanceBinding, BuiltInParameterGroup.PG_TEXT);
            }

            return IsBinding;
        }
    }
}
