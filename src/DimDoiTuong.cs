/*
 * Adds dimensions to the active Revit view in three ways: along points the user picks on elements,
 * across the grids visible in the view, and between two detail lines it draws itself. The picking
 * and grid paths build a ReferenceArray and a pair of points and hand both to create_Dimensions,
 * which opens one transaction per dimension, so those paths must be called with no transaction
 * open. TaoDuongDim creates its dimension without a transaction and leaves that to the caller.
 * Lengths written as literals are multiplied by the shared factor tyle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Attributes;


namespace Vidu5
{
    class DimDoiTuong
    {
        /// <summary>
        /// Factor applied to literal lengths; for example 2.5 * tyle is about 0.0082 and 2000 *
        /// tyle about 6.56 in the model's internal length units.
        /// </summary>
        private static double tyle = 3.2808398950131233e-3;
        /// <summary>
        /// Builds one dimension over every picked reference, kept in pick order, and then reports
        /// how many there were. It needs no open transaction because create_Dimensions opens its
        /// own.
        /// </summary>
        public static void TaoDuongDimDoiTuongDuocChon(UIDocument uidoc,string TenKieuChu)
        {
            Document doc = uidoc.Document;

            // Pick points on the elements to dimension.
            IList<Reference> refElements = uidoc.Selection.PickObjects(ObjectType.PointOnElement, "Chọn đối tượng");

            ReferenceArray lines = new ReferenceArray();
            for(int i=0; i < refElements.Count; i++)
            {
                 lines.Append(refElements[i]);
            }

            // The dimension line lies on X = 0 and spans the Y values of the first and last picks;
            // if those Y values are equal the two points coincide and Line.CreateBound rejects
            // them.
            XYZ p1 = new XYZ(0, refElements[0].GlobalPoint.Y, 0);
            XYZ p2 = new XYZ(0, refElements[refElements.Count-1].GlobalPoint.Y, 0);

            create_Dimensions(doc, p1,p2, lines, TenKieuChu);

            // The result dialog: how many picked references the new dimension holds.
            TaskDialog.Show("Tổng số lượng", refElements.Count.ToString());
        }
        /// <summary>
        /// Dimensions the grids shown in the active view, treating grids that run along Y and grids
        /// that run along X separately. For each set it draws two overall dimensions between its
        /// first and last grid, one at each end of the grids. It also draws two chain dimensions
        /// through all of the set's grids, each set khoang in from one end toward the middle of the
        /// grids.
        /// </summary>
        public static void TaoDuongDimTruc(UIDocument uidoc, string TenKieuChu)
        {
            Document doc = uidoc.Document;
            // Default text height, replaced by the Text Size of the first dimension type named
            // TenKieuChu if one exists.
            double textsize = 2.5*tyle;

            IList<Element> dimensionTypes = new FilteredElementCollector(doc).OfClass(typeof(DimensionType)).ToElements();
            foreach (Element e in dimensionTypes)
            {
                DimensionType dt = e as DimensionType;
                if (dt.Name == TenKieuChu)
                {
                    textsize = dt.LookupParameter("Text Size").AsDouble();
                    break;
                }
            }

            View vie= doc.ActiveView;
            double f = vie.Scale;
            // Gap between the overall and chain dimensions: three text heights times the view
            // scale, e.g. 0.0082 * 3 * 100 ≈ 2.46 at scale 100.
            double khoang = 3 * textsize * f;


            FilteredElementCollector col = new FilteredElementCollector(doc,doc.ActiveView.Id).OfClass(typeof(Grid));
            ReferenceArray arr_Hline = new ReferenceArray();
            ReferenceArray arr_Dline = new ReferenceArray();

            List<XYZ> arrX1 = new List<XYZ>();
            List<XYZ> arrY1 = new List<XYZ>();

            List<XYZ> arrX2 = new List<XYZ>();
            List<XYZ> arrY2 = new List<XYZ>();

            double S1 = 1;
            double S2 = 1;

            foreach (Element gridElement in col)
            {
                // ComputeReferences makes lin.Reference usable in a dimension; passing the view
                // returns each grid's geometry as drawn in that view.
                Options opt = new Options();
                opt.ComputeReferences = true;
                opt.IncludeNonVisibleObjects = true;
                opt.View = doc.ActiveView;
                foreach (GeometryObject gob in gridElement.get_Geometry(opt))
                {
                    if (gob is Line)
                    {
                        Line lin = gob as Line;
                        XYZ p1 = lin.GetEndPoint(0);
                        XYZ p2 = lin.GetEndPoint(1);

                        // A grid whose ends share X within 0.01 runs along Y and its reference
                        // joins arr_Hline. Sloped grids match neither test and are skipped.
                        if (Math.Abs(p1.X-p2.X)<0.01)
                        {
                            arr_Hline.Append(lin.Reference);

                            // arrX1 takes the first such grid's start point, then that point
                            // projected onto the second grid, giving a segment square to the grids
                            // at their start ends; later grids leave it unchanged. S1 becomes -1
                            // when the first grid's start lies above its end.
                            if (arrX1.Count<2)
                            {
                                if (arrX1.Count == 0)
                                {
                                    arrX1.Add(lin.GetEndPoint(0));
                                    if (p1.Y>p2.Y)
                                    {
                                        S1 = -1;
                                    }
                                }
                                else
                                {
                                    // Unbinding the line lets the projection land on the grid's
                                    // full extension instead of being clamped to its ends.
                                    lin.MakeUnbound();
                                    arrX1.Add(lin.Project(arrX1[0]).XYZPoint);
                                }
                            }
                            // arrY1 repeats this at the grids' end points, for the dimensions at
                            // the opposite end.
                            if (arrY1.Count < 2)
                            {
                                if (arrY1.Count == 0)
                                {
                                    arrY1.Add(lin.GetEndPoint(1));
                                }
                                else
                                {
                                    lin.MakeUnbound();
                                    arrY1.Add(lin.Project(arrY1[0]).XYZPoint);
                                }
                            }
                        }


                        else if (Math.Abs(p1.Y - p2.Y) < 0.01)
                        {
                            // Grids running along X (ends share Y within 0.01) fill arr_Dline,
                            // arrX2 and arrY2 the same way, with S2 set when the first grid's
                            // start lies to the right of its end.
                            arr_Dline.Append(lin.Reference);

                            if (arrX2.Count < 2)
                            {
                                if (arrX2.Count == 0)
                                {
                                    arrX2.Add(lin.GetEndPoint(0));
                                    if (p1.X > p2.X)
                                    {
                                        S2 = -1;
                                    }
                                }
                                else
                                {
                                    lin.MakeUnbound();
                                    arrX2.Add(lin.Project(arrX2[0]).XYZPoint);
                                }
                            }

                            if (arrY2.Count < 2)
                            {
                                if (arrY2.Count == 0)
                                {
                                    arrY2.Add(lin.GetEndPoint(1));
                                }
                                else
                                {

                                    lin.MakeUnbound();
                                    arrY2.Add(lin.Project(arrY2[0]).XYZPoint);
                                }
                            }
                        }
                    }
                }
            }


            // Runs only when at least two Y-running grids were found. hor holds the first and last
            // grid in collector order; S1 only decides which end's overall dimension is created
            // first.
            if (arrX1.Count==2)
            {
                ReferenceArray hor = new ReferenceArray();
                hor.Append(arr_Hline[0]);
                hor.Append(arr_Hline[arr_Hline.Size-1]);
                if (S1==-1)
                {
                    create_Dimensions(doc, arrY1[0], arrY1[1], hor, TenKieuChu);
                    create_Dimensions(doc, arrX1[0], arrX1[1], hor, TenKieuChu);
                }
                else
                {
                    create_Dimensions(doc, arrX1[0], arrX1[1], hor, TenKieuChu);
                    create_Dimensions(doc, arrY1[0], arrY1[1], hor, TenKieuChu);
                }

                // The start-side chain line moves khoang toward the grids' ends: with S1 = 1 the
                // starts are lower, so Y grows, and with S1 = -1 it shrinks. Only the first grid's
                // direction sets S1.
                XYZ pp1 = new XYZ(arrX1[0].X, arrX1[0].Y+S1*khoang, arrX1[0].Z);
                XYZ pp2 = new XYZ(arrX1[1].X, arrX1[1].Y + S1 * khoang, arrX1[1].Z);
                create_Dimensions(doc, pp1, pp2, arr_Hline, TenKieuChu);

                // The end-side chain line moves the opposite way, again toward the middle of the
                // grids.
                XYZ wp1 = new XYZ(arrY1[0].X, arrY1[0].Y - S1 * khoang, arrY1[0].Z);
                XYZ wp2 = new XYZ(arrY1[1].X, arrY1[1].Y - S1 * khoang, arrY1[1].Z);
                create_Dimensions(doc, wp1, wp2, arr_Hline, TenKieuChu);
            }

            // Same layout for X-running grids, with the offsets applied to X.
            if (arrX2.Count == 2)
            {
                ReferenceArray ver = new ReferenceArray();
                ver.Append(arr_Dline[0]);
                ver.Append(arr_Dline[arr_Dline.Size - 1]);
                if (S2 == -1)
                {
                    create_Dimensions(doc, arrY2[0], arrY2[1], ver, TenKieuChu);
                    create_Dimensions(doc, arrX2[0], arrX2[1], ver, TenKieuChu);
                }
                else
                {
                    create_Dimensions(doc, arrX2[0], arrX2[1], ver, TenKieuChu);
                    create_Dimensions(doc, arrY2[0], arrY2[1], ver, TenKieuChu);
                }

                XYZ pp1 = new XYZ(arrX2[0].X + S2 * khoang, arrX2[0].Y, arrX2[0].Z);
                XYZ pp2 = new XYZ(arrX2[1].X + S2 * khoang, arrX2[1].Y, arrX2[1].Z);
                create_Dimensions(doc, pp1, pp2, arr_Dline, TenKieuChu);

                XYZ wp1 = new XYZ(arrY2[0].X- S2 * khoang, arrY2[0].Y , arrY2[0].Z);
                XYZ wp2 = new XYZ(arrY2[1].X - S2 * khoang, arrY2[1].Y , arrY2[1].Z);
                create_Dimensions(doc, wp1, wp2, arr_Dline, TenKieuChu);
            }
        }
        /// <summary>
        /// Each dimension gets its own transaction, so the caller must not have one open. An
        /// exception before Commit rolls back only this dimension. The dimension takes the first
        /// dimension type named TenKieuChu, and keeps the default type when none is.
        /// </summary>
        private static  void create_Dimensions(Document doc,XYZ p1,XYZ p2 ,ReferenceArray Refsar,string TenKieuChu)
        {
            // The line sets the dimension's position and direction, so p1 and p2 must be distinct
            // points.
            Line line = Line.CreateBound(p1, p2);
            using (Transaction t = new Transaction(doc))
            {
                t.Start("Add New Dimension");
                var dimension = doc.Create.NewDimension(doc.ActiveView, line, Refsar);
                dimension.DimensionType = new FilteredElementCollector(doc).OfClass(typeof(DimensionType)).Cast<DimensionType>().FirstOrDefault(dt => dt.Name == TenKieuChu) ?? dimension.DimensionType;
                t.Commit();
            }
        }
        /// <summary>
        /// Dimensions the two end references of line in the active view. It opens no transaction,
        /// so the caller must have one open, and it returns false in every case.
        /// </summary>
        public static bool TaoDuongDim(Document doc,Line line)
        {
            bool f = false;

            ReferenceArray ra = new ReferenceArray();
            ra.Append(line.GetEndPointReference(0));
            ra.Append(line.GetEndPointReference(1));

            var dimension = doc.Create.NewDimension(doc.ActiveView, line, ra);

            return f;
        }
       
        /// <summary>
        /// Draws two detail lines along X, pt1–pt2 at Y = 0 and pt3–pt4 at Y = 2000 * tyle, and
        /// dimensions the gap between them. The lines are committed in their own transaction before
        /// their geometry references are read for the dimension's transaction. Returns false in
        /// every case.
        /// </summary>
        public static bool DimDoiTuongTheoMang(Document doc,Autodesk.Revit.ApplicationServices.Application app)
        {
            bool f = false;

            XYZ pt1 = new XYZ(0, 0, 0);
            XYZ pt2 = new XYZ(2000*tyle, 0, 0);
            XYZ pt3 = new XYZ(0, 2000 * tyle, 0);
            XYZ pt4 = new XYZ(3000 * tyle, 2000 * tyle, 0);

            Curve hor = Line.CreateBound(pt1, pt2);
            Curve ver= Line.CreateBound(pt3, pt4);

            DetailCurve d1 = null;
            DetailCurve d2 = null;
            using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(doc))
            {
                transaction.Start("Add DetailCurve");
                d1 = doc.Create.NewDetailCurve(doc.ActiveView, hor);
                d2 = doc.Create.NewDetailCurve(doc.ActiveView, ver);
                transaction.Commit();
            }

            // The dimension line joins the right end of the first detail line to the right end of
            // the second, so it touches both.
            Line cut = Line.CreateBound(pt2, pt4);

            ReferenceArray ra = new ReferenceArray();
            ra.Append(d1.GeometryCurve.Reference);
            ra.Append(d2.GeometryCurve.Reference);


            using (Transaction t = new Transaction(doc))
            {
                t.Start("Add New Dimension");
                var dimension = doc.Create.NewDimension(doc.ActiveView, cut, ra);
                t.Commit();
            }
            return f;
        }

    }
}
