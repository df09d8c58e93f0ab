using System;                     // Import class chứa các class dữ liệu cơ bản.
using System.Collections.Generic; // Import class dùng cho tập hợp.
using System.Linq;                // Kiểu dữ liệu dạng truy vấn
using System.Text;                // Import class dùng cho việc mã hóa và giải mã.
using System.Threading.Tasks;     // Import class dùng cho việc lập trình bất đồng bộ và lập trình song song.
using System.Windows.Forms;

using Autodesk.Revit.ApplicationServices;         // Import class dùng để tương tác với ứng dụng Revit.
using Autodesk.Revit.Attributes;                  // Import class dùng để thiết lập thuộc tính cho những command Revit.
using Autodesk.Revit.DB;                          // Truy xuất đến những tài nguyên như CSDL, Element, Family, ...
using Autodesk.Revit.DB.Architecture;             // Truy xuất đến những đối tượng phần kiến trúc.
using Autodesk.Revit.DB.Structure;                // Truy xuất đến những đối tượng phần kết cấu.
using Autodesk.Revit.Exceptions;                  // Import các Exception trong Revit.
using Autodesk.Revit.UI;                          // Import class dùng để tương tác đến giao diện người dùng.
using Autodesk.Revit.UI.Events;                   // Import class dùng cho sự kiện ghi nhật ký trong chương trình.
using Autodesk.Revit.UI.Selection;                // Import class dùng để thao tác trên các đối tượng.

namespace Vidu5
{
    [Transaction(TransactionMode.Manual)]
    public class cmdTagDoiTuong : IExternalCommand
    {
        // Ghi chú dầm, cột và vách trên mặt bằng kết cấu hiện tại.
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TagCauKien(commandData.Application.ActiveUIDocument, true, true, true);
            return Result.Succeeded;
        }

        #region Declaration
        // Các kiểu tag đàm
        public static List<FamilySymbolWrapper> m_categoryTagTypesBeam = new List<FamilySymbolWrapper>();
        //Các kiểu tag cột
        public static List<FamilySymbolWrapper> m_categoryTagTypesColumn = new List<FamilySymbolWrapper>();
        //Các kiểu tag tường
        public static List<FamilySymbolWrapper> m_categoryTagTypesWall = new List<FamilySymbolWrapper>();

        /// <summary>
        /// Revit stores lengths in feet and 1 ft = 304.8 mm, so this is 1 mm in feet.
        /// </summary>
        static double tileFootMM = 1 / 304.8; // convert 1 mm into feet unit
        #endregion

        #region Method

        /// <summary>
        /// Orders two points by X, with ties broken by Y. For (5,1),(2,3) DiemDau becomes (2,3). If
        /// both coordinates are equal, TD2 comes first.
        /// </summary>
        static void ThayDoiToaDo(XYZ TD1, XYZ TD2, ref XYZ DiemDau, ref XYZ DiemCuoi)
        {
            if (TD1.X <= TD2.X)
            {
                if (TD1.X < TD2.X)
                {
                    DiemDau = TD1;
                    DiemCuoi = TD2;
                }
                else
                {
                    if (TD1.Y < TD2.Y)
                    {
                        DiemDau = TD1;
                        DiemCuoi = TD2;
                    }
                    else
                    {
                        DiemDau = TD2;
                        DiemCuoi = TD1;
                    }
                }
            }
            else
            {
                DiemDau = TD2;
                DiemCuoi = TD1;
            }
        }
        /// <summary>
        /// Places the text point chieucao away from the midpoint. A horizontal line offsets in +Y,
        /// a vertical one in −X, and a sloped one perpendicular to the line. For (0,4)→(3,0): L=5,
        /// Cos=0.8, Sin=0.6, giving (1.5+0.8h, 2+0.6h).
        /// </summary>
        static void TinhToanToaDoViTriDatTextBeam(XYZ DiemDau, XYZ DiemCuoi, double chieucao, ref XYZ ViTriDatText)
        {
            // Exact double equality, so only exactly horizontal or vertical lines take the first
            // two branches.
            if (DiemDau.Y == DiemCuoi.Y) // cùng Y
            {
                Curve m_baseCurve = Line.CreateBound(DiemDau, DiemCuoi);
                XYZ pnt_mid = m_baseCurve.Evaluate(0.5, true);
                ViTriDatText = new XYZ(pnt_mid.X, pnt_mid.Y + chieucao, pnt_mid.Z);
            }
            else if (DiemDau.X == DiemCuoi.X) // cùng X
            {
                Curve m_baseCurve = Line.CreateBound(DiemDau, DiemCuoi);
                XYZ pnt_mid = m_baseCurve.Evaluate(0.5, true);
                ViTriDatText = new XYZ(pnt_mid.X - chieucao, pnt_mid.Y, pnt_mid.Z);
            }
            else
            {
                if (DiemDau.Y > DiemCuoi.Y) // theo chiều giảm dần của Y
                {
                    Curve m_baseCurve = Line.CreateBound(DiemDau, DiemCuoi);
                    XYZ pnt_mid = m_baseCurve.Evaluate(0.5, true);

                    // Plan length only, with Z ignored. It cannot be zero here because both X and
                    // Y differ.
                    double DoDai = Math.Sqrt((DiemCuoi.X - DiemDau.X) * (DiemCuoi.X - DiemDau.X) + (DiemCuoi.Y - DiemDau.Y) * (DiemCuoi.Y - DiemDau.Y)); // DoDai

                    double Cos = Math.Abs((DiemCuoi.Y - DiemDau.Y) / DoDai);
                    double Sin = Math.Abs((DiemCuoi.X - DiemDau.X) / DoDai);

                    ViTriDatText = new XYZ(pnt_mid.X + chieucao * Cos, pnt_mid.Y + chieucao * Sin, pnt_mid.Z);
                }
                else // theo chiều tăng dần của Y
                {
                    Curve m_baseCurve = Line.CreateBound(DiemDau, DiemCuoi);
                    XYZ pnt_mid = m_baseCurve.Evaluate(0.5, true);

                    double DoDai = Math.Sqrt((DiemCuoi.X - DiemDau.X) * (DiemCuoi.X - DiemDau.X) + (DiemCuoi.Y - DiemDau.Y) * (DiemCuoi.Y - DiemDau.Y)); // DoDai

                    double Cos = Math.Abs((DiemCuoi.Y - DiemDau.Y) / DoDai);
                    double Sin = Math.Abs((DiemCuoi.X - DiemDau.X) / DoDai);

                    ViTriDatText = new XYZ(pnt_mid.X - chieucao * Cos, pnt_mid.Y + chieucao * Sin, pnt_mid.Z);
                }
            }
        }

        /// <summary>
        /// Sorts every tag symbol in the project into the three static lists, emptied first so that
        /// they hold this document's symbols only.
        /// </summary>
        static void LayDuLieuCacKieuTag(UIDocument uidoc)
        {
            // Tag phần tử

            Document doc = uidoc.Document;
            m_categoryTagTypesBeam.Clear();
            m_categoryTagTypesColumn.Clear();
            m_categoryTagTypesWall.Clear();

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IList<Element> families = collector.OfClass(typeof(Family)).ToElements();
            foreach (Family family in families)
            {
                if (family != null && family.GetFamilySymbolIds() != null)
                {
                    List<FamilySymbol> elems = new List<FamilySymbol>();
                    foreach (ElementId Id in family.GetFamilySymbolIds())
                    {
                        elems.Add((FamilySymbol)doc.GetElement(Id));
                    }
                    foreach (FamilySymbol elem in elems)
                    {
                        try
                        {
                            if (elem != null)
                            {
                                // Matches category names as these exact English strings. Any other
                                // category is ignored.
                                switch (elem.Category.Name)
                                {
                                    case "Structural Framing Tags":
                                        m_categoryTagTypesBeam.Add(new FamilySymbolWrapper(elem));
                                        break;
                                    case "Structural Column Tags":
                                        m_categoryTagTypesColumn.Add(new FamilySymbolWrapper(elem));
                                        break;
                                    case "Wall Tags":
                                        m_categoryTagTypesWall.Add(new FamilySymbolWrapper(elem));
                                        break;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception, for example a symbol without a category, skips only
                            // that symbol.
                            continue;
                        }
                    }
                }
            }
        }
        public static void TagCauKien(UIDocument uidoc, bool tagDam, bool tagCot, bool tagVach)
        {
            // trên mặt bằng kết cấu tầng trệt 
            // Ghi chú cho dầm, cột, vách
            Document doc = uidoc.Document;
            bool CheckFamily = false;
            if (doc.IsFamilyDocument) { CheckFamily = true; }
            Autodesk.Revit.DB.View view = uidoc.ActiveView;
            switch (view.ViewType)
            {
                case ViewType.FloorPlan:
                    CheckFamily = true;
                    break;
                case ViewType.CeilingPlan:
                    CheckFamily = true;
                    break;
                case ViewType.Detail:
                    CheckFamily = true;
                    break;
            }
            // Tagging runs only on a structural plan in a project document. Every other view gets
            // the message below.
            if (CheckFamily == false && view.ViewType == ViewType.EngineeringPlan)
            {
                // Must run before the tag calls, because they check that their list is not empty.
                LayDuLieuCacKieuTag(uidoc);
                if (tagDam == true)
                {
                    TagBeam(uidoc);
                }
                if (tagCot == true)
                {
                    TagColumn(uidoc);
                }
                if (tagVach == true)
                {
                    TagWall(uidoc);
                }
            }
            else
            {
                // Trường hợp không tag dầm ở trên mặt bằng này do view hiện tại không phải mặt bằng kết cấu
                TaskDialog.Show("Thông báo", "Không thể sử dụng trong view hiện tại");
            }
        }

        // TAG Column
        public static void TagColumn(UIDocument uidoc)
        {
            Document doc = uidoc.Document;
            // Only columns visible in the active view.
            FilteredElementCollector collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            IList<Element> so_tham_chieu = collector.WhereElementIsNotElementType().OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns).ToElements();
            if (so_tham_chieu.Count > 0)
            {
                if (m_categoryTagTypesColumn.Count > 0)
                {
                    List<FamilyInstance> m_FamilyInstanceList = new List<FamilyInstance>();
                    foreach (Element element in so_tham_chieu)
                    {
                        FamilyInstance m_column = element as FamilyInstance;
                        m_FamilyInstanceList.Add(m_column);
                    }
                    if (m_FamilyInstanceList.Count > 0)
                    {
                        CreateTagColumn(uidoc, m_FamilyInstanceList, false);
                    }
                }
                else
                {
                    TaskDialog.Show("Thông báo", "Chưa có dữ liệu kiểu Tag cột");
                }
            }
        }
        public static void CreateTagColumn(UIDocument uidoc, List<FamilyInstance> m_columnList, bool leader)
        {
            Document doc = uidoc.Document;
            // TM_ADDBY_CATEGORY takes the tag type from the element's category. The lists only
            // confirm that at least one such type exists.
            TagMode tagMode = TagMode.TM_ADDBY_CATEGORY;
            TagOrientation tagOrientation = TagOrientation.Horizontal;
            foreach (FamilyInstance m_column in m_columnList)
            {
                LocationPoint m_colum_Location = m_column.Location as LocationPoint;
                // A slanted column has a location curve instead; its tag goes at the curve's middle.
                XYZ xyz_mid_column = m_colum_Location != null ? m_colum_Location.Point : (m_column.Location as LocationCurve).Curve.Evaluate(0.5, true);
                // Each tag gets its own transaction, so tags created before a failure stay
                // committed; a failure rolls back its own.
                using Transaction transaction = new Transaction(doc);
                transaction.Start("Create new tag");
                Reference re = new Reference(m_column);
                // Horizontal tag at the column's location point. TagColumn passes no leader.
                IndependentTag itag = IndependentTag.Create(doc, doc.ActiveView.Id, re, leader, tagMode, tagOrientation, xyz_mid_column);
                transaction.Commit();
            }
        }

        // TAG Beam
        public static void TagBeam(UIDocument uidoc)
        {
            Document doc = uidoc.Document;
            FilteredElementCollector collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            IList<Element> so_tham_chieu = collector.WhereElementIsNotElementType().OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming).ToElements();
            if (so_tham_chieu.Count > 0)
            {
                if (m_categoryTagTypesBeam.Count > 0)
                {
                    List<FamilyInstance> m_FamilyInstanceList = new List<FamilyInstance>();
                    foreach (Element element in so_tham_chieu)
                    {
                        FamilyInstance m_beam = element as FamilyInstance;
                        m_FamilyInstanceList.Add(m_beam);
                    }
                    if (m_FamilyInstanceList.Count > 0)
                    {
                        CreateTagBeam(uidoc, m_FamilyInstanceList, false);
                    }
                }
                else
                {
                    TaskDialog.Show("Thông báo", "Chưa có dữ liệu kiểu Tag dầm");
                }
            }
        }
        public static void CreateTagBeam(UIDocument uidoc, List<FamilyInstance> m_beamList, bool leader)
        {
            Document doc = uidoc.Document;
            TagMode tagMode = TagMode.TM_ADDBY_CATEGORY;
            TagOrientation tagOrientation = TagOrientation.Horizontal;
            foreach (FamilyInstance m_beam in m_beamList)
            {
                // The beam type must have parameters named "b" and "h"; the first match is used.
                // Values are in feet.
                double m_beam_width = doc.GetElement(m_beam.GetTypeId()).GetParameters("b")[0].AsDouble();
                double m_beam_height = doc.GetElement(m_beam.GetTypeId()).GetParameters("h")[0].AsDouble();
                Parameter m_beam_length = m_beam.LookupParameter("Length");
                double beam_length = m_beam_length.AsDouble();

                // Vector chỉ hướng của dầm
                Location m_curve = m_beam.Location;
                LocationCurve m_curve_liste = m_curve as LocationCurve;
                Curve m_kietdoan = m_curve_liste.Curve;
                // The direction and endpoints below come from a straight line: a curved beam's
                // chord between its end points.
                Line m_beam_kietdoan = m_kietdoan as Line ?? Line.CreateBound(m_kietdoan.GetEndPoint(0), m_kietdoan.GetEndPoint(1));
                XYZ xyz_beam_kietdoan = m_beam_kietdoan.Direction;
                // Vector chỉ hướng của Pháp tuyến x Vector chỉ  hướng dầm = Vector chỉ hướng Pháp tuyến mặt dầm
                XYZ xyz_beam_z_axis = XYZ.BasisZ;
                // Z × beam direction gives the horizontal normal, the direction turned 90°
                // counterclockwise in plan. For example, direction (1,0,0) gives normal (0,1,0).
                XYZ xyz_beam_norm = xyz_beam_z_axis.CrossProduct(xyz_beam_kietdoan);
                // Điểm đầu, điểm cuối dầm
                XYZ beamstart = m_beam_kietdoan.GetEndPoint(0);
                XYZ beamend = m_beam_kietdoan.GetEndPoint(1);

                // Tìm căn cứ z Justification
                Parameter ZJus = m_beam.LookupParameter("z Justification");
                int beID = ZJus.AsInteger();
                double korec = 0;
                // korec is the share of h that lies below the location line. For h = 0.6 ft and
                // korec 0.5, the bottom is 0.3 ft below it. Values outside 0–3 keep korec at 0.
                switch (beID)
                {
                    case 0:
                        korec = 1.0;
                        break;
                    case 1:
                    case 2:
                        korec = 0.5;
                        break;
                    case 3:
                        korec = 0.0;
                        break;
                }

                // Tìm 4 Diểm đỉnh của dầm ở đây mà z của dầm tính từ z đầm
                List<XYZ> list_xyz_start = new List<XYZ>
                    {
                        // điểm 1 dầm
                        (beamstart - xyz_beam_norm * m_beam_width /2 - xyz_beam_z_axis * m_beam_height * korec),
                        // điểm 2 dầm
                        (beamstart - xyz_beam_norm * m_beam_width /2 - xyz_beam_z_axis * m_beam_height * korec + xyz_beam_norm * m_beam_width),
                        // điểm 3 dầm
                        (beamstart - xyz_beam_norm * m_beam_width /2 - xyz_beam_z_axis * m_beam_height * korec + xyz_beam_norm * m_beam_width + xyz_beam_z_axis * m_beam_height),
                        // điểm 4 dầm
                        (beamstart - xyz_beam_norm * m_beam_width /2 - xyz_beam_z_axis * m_beam_height * korec + xyz_beam_z_axis * m_beam_height)
                    };
                // End-face corners are in the same order as list_xyz_start, so index k at both
                // ends lies on the same long edge. Order: 0 bottom −normal, 1 bottom +normal, 2
                // top +normal, 3 top −normal.
                List<XYZ> list_xyz_end = new List<XYZ>
                    {
                        // điểm 1 dầm
                        (beamend - xyz_beam_norm * m_beam_width /2 - xyz_beam_z_axis * m_beam_height * korec),
                        // điểm 2 dầm
                        (beamend - xyz_beam_norm * m_beam_width /2 - xyz_beam_z_axis * m_beam_height * korec + xyz_beam_norm * m_beam_width),
                        // điểm 3 dầm
                        (beamend - xyz_beam_norm * m_beam_width /2 - xyz_beam_z_axis * m_beam_height * korec + xyz_beam_norm * m_beam_width + xyz_beam_z_axis * m_beam_height),
                        // điểm 4 dầm
                        (beamend - xyz_beam_norm * m_beam_width /2 - xyz_beam_z_axis * m_beam_height * korec + xyz_beam_z_axis * m_beam_height)
                    };


                // VỊ trí đặt Tag dầm
                Curve m_baseCurve2 = Line.CreateBound(list_xyz_start[2], list_xyz_end[2]);
                // Edge 2 is the top edge on the side the normal points to. If ordering by X swaps
                // its ends, the beam was drawn toward smaller X and the normal points the other
                // way, so edge 3 is used instead. This keeps the tag on the same side in plan
                // whichever way the beam was drawn.
                XYZ DiemDau = list_xyz_start[2];
                XYZ DiemCuoi = list_xyz_end[2];
                ThayDoiToaDo(list_xyz_start[2], list_xyz_end[2], ref DiemDau, ref DiemCuoi);
                if (DiemDau != list_xyz_start[2])
                {
                    ThayDoiToaDo(list_xyz_start[3], list_xyz_end[3], ref DiemDau, ref DiemCuoi);
                }
                XYZ xyz_beam_mid = m_baseCurve2.Evaluate(0.5, true);
                Autodesk.Revit.DB.View view = doc.ActiveView;
                double Scaleview = view.Scale;

                // The offset is 3.5 mm on paper times the view scale, in feet. At scale 100 this
                // is 350 mm ≈ 1.148 ft. xyz_beam_mid is replaced by the result.
                TinhToanToaDoViTriDatTextBeam(DiemDau, DiemCuoi, 3.5 * Scaleview * tileFootMM, ref xyz_beam_mid);

                using Transaction transaction = new Transaction(doc);
                transaction.Start("Create new tag");
                Reference re = new Reference(m_beam);
                IndependentTag itag = IndependentTag.Create(doc, doc.ActiveView.Id, re, leader, tagMode, tagOrientation, xyz_beam_mid);
                transaction.Commit();
            }
        }

        // TAG Wall
        public static void TagWall(UIDocument uidoc)
        {
            Document doc = uidoc.Document;
            // Only walls visible in the active view, where the tags are created.
            FilteredElementCollector collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            ICollection<Element> walls = collector.OfClass(typeof(Wall)).ToElements();
            if (walls.Count > 0)
            {
                if (m_categoryTagTypesWall.Count > 0)
                {
                    List<Wall> m_wallList = new List<Wall>();
                    foreach (Wall wall in walls)
                    {
                        m_wallList.Add(wall);
                    }
                    if (m_wallList.Count > 0)
                    {
                        CreateTagWall(uidoc, m_wallList);
                    }
                }
                else
                {
                    TaskDialog.Show("Thông báo", "Chưa có dữ liệu kiểu Tag Wall");
                }
            }
        }
        public static void CreateTagWall(UIDocument uidoc, List<Wall> ds_wall)
        {
            Document doc = uidoc.Document;
            foreach (Wall wall in ds_wall)
            {
                TagMode tagMode = TagMode.TM_ADDBY_CATEGORY;
                TagOrientation tagOrientation = TagOrientation.Horizontal;
                LocationCurve m_wallCurve = wall.Location as LocationCurve;
                XYZ start = m_wallCurve.Curve.GetEndPoint(0);
                XYZ end = m_wallCurve.Curve.GetEndPoint(1);
                XYZ midwall = m_wallCurve.Curve.Evaluate(0.5, true);
                Reference re = new Reference(wall);
                using Transaction transaction = new Transaction(doc);
                transaction.Start("Create new tag");
                IndependentTag itag = IndependentTag.Create(doc, doc.ActiveView.Id, re, true, tagMode, tagOrientation, midwall);
                XYZ DiemDau = new XYZ(0, 0, 0);
                XYZ DiemCuoi = new XYZ(0, 0, 0);
                double Chieu = 1;
                ThayDoiToaDo(start, end, ref DiemDau, ref DiemCuoi);
                // Chieu is −1 when the ordered wall rises in Y, which puts elbow and head toward
                // −X.
                if (DiemCuoi.Y > DiemDau.Y)
                {
                    Chieu = -1;
                }
                // Set before moving the elbow and head. The tag is created with a leader (the true
                // passed to IndependentTag.Create) so that these two points can be set.
                itag.LeaderEndCondition = LeaderEndCondition.Free;
                // Fixed model offsets that do not depend on view scale. The elbow is 250 mm along
                // ±X and 500 mm along +Y; the head is 750 mm along ±X. 250 mm ≈ 0.820 ft.
                XYZ diadiem = midwall + new XYZ(Chieu * 25 * 10 * tileFootMM, 50 * 10 * tileFootMM, 0);
                itag.LeaderElbow = diadiem;
                XYZ diadiem2 = midwall + new XYZ(Chieu * 75 * 10 * tileFootMM, 50 * 10 * tileFootMM, 0);
                itag.TagHeadPosition = diadiem2;
                transaction.Commit();
            }
        }
    }
    #endregion
}
