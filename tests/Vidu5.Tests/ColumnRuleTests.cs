/*
 * Checks the column rebar job. It covers reading the example column file, comparing the edges of
 * two sections, the bar end heights for each splice mode, how ties are spread around the main
 * bars, and finding the column above. It also runs DrawColumnRebarCommand end to end. The routines
 * of VeThepCotRDCAD are called directly through using static. Where they take model lengths, these
 * are passed in feet (mm / 304.8), while results are checked in mm, either directly or through Mm.
 * Section sides are 300 by 400 with cover 25 throughout, so a bar 35 in from a face sits at −115
 * or −165 from the centre.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using RevitHost;
using Xunit;
using static Vidu5.VeThepCotRDCAD;

namespace Vidu5.Tests
{
    /// <summary>The rules that the column rebar job rests on.</summary>
    public class ColumnRuleTests : JobTest
    {
        [Fact]
        public void ReadsTheRdcadColumnFile()
        {
            var columns = new List<DsCotDocText>();
            DocTextDLCot(ref columns);

            Assert.Equal(new[] { "C1", "C2" }, columns.Select(c => c.ColumnName));
            // C1 has a single section in the file.
            ThongSoDauVaoVeCot c1 = columns[0].SectionList.Single();
            Assert.Equal(new object[] { "MC1", 300.0, 400.0, 3, 2, 25.0 },
                new object[] { c1.SectionName, c1.BeRongCot, c1.ChieuCaoCot, c1.ThepChu.SoLopThepH, c1.ThepChu.SoLopThepB, c1.CoverThickness });
            Assert.Equal(new object[] { 1, 30.0, 100.0, 200.0, "BoTriDeu" },
                new object[] { c1.KieuNoiThep, c1.cdainoi, c1.ThepDai.SpacingAtColumnStart, c1.ThepDai.SpacingAtMiddle, c1.ThepDai.KieuThepDai });
            // The third main bar record is on row 2, which is the inner row the end-to-end test
            // cranks at X 35, Y 200.
            ThongSoChiTietThepChu bar = c1.ThepChu.dsthepChu[2];
            Assert.Equal(new object[] { 2, 1, 35.0, 200.0, 16, 3 },
                new object[] { bar.TTHang, bar.ColumnIndex, bar.CoordinateX, bar.CoordinateY, bar.dkthepChu, bar.BarNumber });
            ThongSoChiTietThepDai leg = c1.ThepDai.dsthepdai[1];
            Assert.Equal(new object[] { 1, 8, 150.0, 2, 265.0 },
                new object[] { leg.KieuThepDai, leg.dkthepDai, leg.kcThepDai, leg.ThuTuHang[1], leg.PointX[1] });
            // C2's section has four main bars, which matches the four straight bars drawn for C2
            // in JobTests.
            Assert.Equal(4, columns[1].SectionList.Single().ThepChu.dsthepChu.Count);
        }

        [Fact]
        public void ComparesTheEdgesOfTwoSections()
        {
            // The result starts as null and the distance as −1, so the asserts see only what the
            // routine sets through its ref arguments.
            string Case(XYZ a, XYZ b, XYZ c, XYZ d, out double distance)
            {
                string result = null;
                distance = -1;
                XetViTriTuongQuanToaDoCacCanh(a, b, c, d, ref result, ref distance);
                return result;
            }
            var o = new XYZ(0, 0, 0);
            // Both edges lie on x = 0 and overlap, so the result is TrungNhau at distance 0.
            Assert.Equal("TrungNhau", Case(o, new XYZ(0, 400, 0), new XYZ(0, 50, 0), new XYZ(0, 300, 0), out double d));
            Assert.Equal(0, d);
            // The edges are parallel along Y, 50 apart.
            Assert.Equal("SongSong", Case(o, new XYZ(0, 400, 0), new XYZ(50, 0, 0), new XYZ(50, 350, 0), out d));
            Assert.Equal(50, d, 6);
            // The edges are parallel along X, 25 apart.
            Assert.Equal("SongSong", Case(o, new XYZ(300, 0, 0), new XYZ(0, 25, 0), new XYZ(250, 25, 0), out d));
            Assert.Equal(25, d, 6);
            // The edges share the origin but one is diagonal, so they do not count as parallel.
            Assert.Equal("KhongSongSong", Case(o, new XYZ(0, 400, 0), o, new XYZ(400, 400, 0), out d));
            Assert.Equal("KhongSongSong", Case(o, new XYZ(300, 0, 0), o, new XYZ(0, 400, 0), out d));
        }

        [Fact]
        public void BarEndHeightsFollowTheSpliceMode()
        {
            // A 300x400 column 3600 mm high, lap 600 mm, stagger 10 d, storey above 3000 mm, cover 25.
            var column = new ThongSoDauVaoVeCot { CoverThickness = 25, LapSpacing = 10 };
            // A bare FamilyInstance stands for "a column exists above". The cases compare it with
            // null.
            var above = new FamilyInstance();
            var cases = new (int mode, int barNumber, FamilyInstance above, double start, double top)[]
            {
                (1, 1, null, 0, 4200),
                (1, 1, above, 0, 3575),   // sections not parallel: stop one cover below the top
                (2, 1, null, 0, 3575),
                (2, 1, above, 0, 4200),
                (2, 2, null, 800, 3575),
                (2, 2, above, 800, 5000),
                (3, 1, null, 1100, 3575),
                (3, 1, above, 1100, 5000),
                (3, 2, above, 1900, 5800),
            };
            // Rounding to 6 places absorbs the feet to mm round trip.
            double Round(double mm) => Math.Round(mm, 6);
            foreach (var c in cases)
            {
                column.KieuNoiThep = c.mode;
                // The bar is 35 in from two faces. In a 300 × 400 section centred at the origin
                // that gives (−115, −165), which every case asserts for p1.
                var bar = new ThongSoChiTietThepChu { CoordinateX = 35, CoordinateY = 35, dkthepChu = 20, BarNumber = c.barNumber };
                // KQTongHop is set to true on the sides the routine receives by ref.
                var sides = new ThongSoKCCacCanh { KQTongHop = true };
                XYZ p1 = null, p2 = null, p3 = null, p4 = null;
                // The arguments are a 300 × 400 section, cover 25, height 3600 and lap 600, in
                // feet, and 3000 for the storey above. In every case, bar number 2 starts 800
                // above bar number 1 (600 lap plus 10 × 20 stagger) and ends 800 higher when a
                // column is above.
                XacDinhToaDoThanhThep(null, null, new XYZ(0, 0, 0), 300 / 304.8, 400 / 304.8, 25 / 304.8, 3600 / 304.8, 600 / 304.8,
                    column, bar, 1, 3000, c.above, ref sides, ref p1, ref p2, ref p3, ref p4);
                Assert.Equal((c.mode, c.barNumber, c.above != null, -115.0, -165.0, c.start, c.top),
                    (c.mode, c.barNumber, c.above != null, Round(p1.X), Round(p1.Y), Round(p1.Z), Round(p2.Z)));
                // The routine returns p4 as the same object as p2, which the assert checks.
                Assert.Same(p2, p4);
            }
        }

        [Fact]
        public void BarsThatDoNotCrankAreDrawnStraightUnderTheColumnAbove()
        {
            // Only the splice mode in the example file changes, from 1 to 2.
            File.WriteAllText(ColumnFile, Example("COT.RDF").Replace("KieuNoiThep=1", "KieuNoiThep=2"));
            var uiapp = ModelFile.Read(Frame + "select name=C1");
            Run(uiapp, new DrawColumnRebarCommand());

            // Mode 2: bars numbered like the row-1 corner bar run from the base to the lap above the top,
            // the others (the inner row too) one lap higher.
            Assert.Equal(new[] { "0-4200", "600-4800", "0-4200", "600-4800", "600-4800", "600-4800" },
                Rebars(uiapp, "C1", RebarStyle.Standard).Select(r => $"{Mm(r.Curves.Single().GetEndPoint(0).Z)}-{Mm(r.Curves.Single().GetEndPoint(1).Z)}"));
        }

        [Fact]
        public void ColumnsThatShareASectionGetTheSameTies()
        {
            // C2 and C3 both take the second file column, given a single leg on row 1 here.
            File.WriteAllText(ColumnFile, Example("COT.RDF").Replace("SoThepDai=1", "SoThepDai=2")
                .Replace("1 1 225 25", "1 1 225 25\n1 1 1 8 5 150 35 35\n1 1 215 35\n0 0 0 0\n0 0 0 0"));
            // C3 copies C2's 250 × 350 size and L2 to L3 storey, but stands at X 3000.
            var uiapp = ModelFile.Read(Frame + "column name=C3 b=250 h=350 x=3000 y=0 base=L2 top=L3\nselect name=C1\nselect name=C2\nselect name=C3");
            Run(uiapp, new DrawColumnRebarCommand());

            // Leg takes the single curve of the last tie drawn for the column.
            Curve Leg(string column) => Rebars(uiapp, column, RebarStyle.StirrupTie).Last().Curves.Single();
            Assert.Equal("(-104, -115, 3650)-(104, -115, 3650)", Leg("C2").ToString());
            // The leg is the same 208 mm at the same height 3650 (L2 plus 50), only shifted 3000
            // in X. So the shared section's ties were laid out once and placed at each column.
            Assert.Equal("(2896, -115, 3650)-(3104, -115, 3650)", Leg("C3").ToString());
        }

        [Fact]
        public void SpreadsTiesAroundTheMainBars()
        {
            var column = new ThongSoDauVaoVeCot { CoverThickness = 25, BeRongCot = 300, ChieuCaoCot = 400 };
            // With three rows along H, row 3 is the last row, which the along-Y case runs to.
            column.ThepChu.SoLopThepH = 3;
            // Tie builds a tie from the given kind, rows and points, then lets the routine move
            // its points for a 20 mm largest main bar and the given bend value.
            ThongSoChiTietThepDai Tie(int kind, int row0, int row1, double[] x, double[] y, double bend)
            {
                var tie = new ThongSoChiTietThepDai { KieuThepDai = kind, dkthepDai = 8, PointX = x, PointY = y };
                tie.ThuTuHang[0] = row0;
                tie.ThuTuHang[1] = row1;
                // The tie is passed by ref, and its PointX and PointY arrays are moved in place.
                DieuChinhToaDoThepCot(column, ref tie, 20, bend);
                return tie;
            }
            // Closed tie on an inner row: X apart by 15 mm a side, Y apart by the largest bar.
            var inner = Tie(0, 2, 2, new double[] { 100, 100, 250, 250 }, new double[] { 300, 150, 150, 300 }, 0);
            // The X values move out by 15: 100 to 85 and 250 to 265. The Y values move out by 20:
            // 150 to 130 and 300 to 320.
            Assert.Equal(new double[] { 85, 85, 265, 265, 320, 130, 130, 320 }, inner.PointX.Concat(inner.PointY));
            // Closed tie on the outer rows: Y apart by 15 mm a side, X apart by the largest bar.
            var outer = Tie(0, 1, 3, new double[] { 35, 35, 265, 265 }, new double[] { 35, 365, 365, 35 }, 0);
            // The X values move out by 20: 35 to 15 and 265 to 285. The Y values move out by 15:
            // 35 to 20 and 365 to 380.
            Assert.Equal(new double[] { 15, 15, 285, 285, 20, 380, 380, 20 }, outer.PointX.Concat(outer.PointY));
            // Single leg across a row: from cover to cover widened by half the tie, moved by 40/2 + 20/2 - 8/2.
            var across = Tie(1, 2, 2, new double[] { 35, 265, 0, 0 }, new double[] { 200, 200, 0, 0 }, 40);
            // The ends go to 25 − 4 = 21 and 300 − 25 + 4 = 279. Y moves from 200 by 20 + 10 − 4 =
            // 26, to 226.
            Assert.Equal(new double[] { 21, 279, 226, 226 }, new[] { across.PointX[0], across.PointX[1], across.PointY[0], across.PointY[1] });
            // Single leg from row 1 to the last row: along Y instead.
            var along = Tie(1, 3, 1, new double[] { 150, 150, 0, 0 }, new double[] { 365, 35, 0, 0 }, 40);
            // The ends go to 400 − 25 + 4 = 379 and 25 − 4 = 21. X moves from 150 by 26, to 176.
            Assert.Equal(new double[] { 176, 176, 379, 21 }, new[] { along.PointX[0], along.PointX[1], along.PointY[0], along.PointY[1] });
        }

        [Fact]
        public void FindsTheColumnAboveAndTheDeepestBeamAtTheTopInMillimetres()
        {
            // B3 is 400 deep at L2, starting at C1's top and running to +Y. B4 is 700 deep at L3,
            // starting at C2's top and running to −Y.
            var uiapp = ModelFile.Read(Frame + "beam name=B3 b=220 h=400 x1=0 y1=0 x2=0 y2=5000 level=L2 zjustification=0\n"
                + "beam name=B4 b=220 h=700 x1=0 y1=0 x2=0 y2=-5000 level=L3 zjustification=0");
            Document doc = uiapp.ActiveUIDocument.Document;
            FamilyInstance Column(string name) => All<FamilyInstance>(uiapp).Single(e => e.Name == name);

            FamilyInstance above = null;
            double depth = 0;
            TimRaCotPhiaTrenCotHienTai(doc, Column("C1"), ref above, ref depth);
            // C2 stands on C1. At L2 the depth found is 500, which is more than the 400 of the
            // added B3.
            Assert.Equal(("C2", 500.0), (above.Name, Math.Round(depth, 6)));

            // The ref argument is reset so that the null below comes from the routine.
            above = null;
            TimRaCotPhiaTrenCotHienTai(doc, Column("C2"), ref above, ref depth);
            // Nothing stands on C2, and the only beam at its top is B4 at 700.
            Assert.Equal((null, 700.0), (above, Math.Round(depth, 6)));
            // The text replace takes every beam line out of the frame's description.
            uiapp = ModelFile.Read(Frame.Replace("beam ", "#"));
            TimRaCotPhiaTrenCotHienTai(uiapp.ActiveUIDocument.Document, All<FamilyInstance>(uiapp).First(), ref above, ref depth);
            // When no beam reaches the top of the column, the depth comes back as −1.
            Assert.Equal(-1, depth);
        }
    }
}
