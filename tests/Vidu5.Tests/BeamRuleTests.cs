/*
 * Checks the beam rebar job in four parts: reading the example beam file, matching its spans to
 * beams picked in a model, finding a beam's direction and corners, and the rebar that
 * DrawBeamRebarCommand creates. The static routines of VeThepDamRDCAD are imported with using
 * static and called directly. The readers take no path; the tests write BeamFile or ColumnFile
 * from JobTest when they need different content. Expected coordinates are mostly cover plus
 * stirrup diameter plus half a bar diameter, measured from a face, and several are traced in the
 * comments below.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;
using static Vidu5.VeThepDamRDCAD;

namespace Vidu5.Tests
{
    /// <summary>The rules that the beam rebar job rests on.</summary>
    public class BeamRuleTests : JobTest
    {
        /// <summary>
        /// DocDuLieuDamRDCAD fills the list passed by ref. Single throws unless the file holds
        /// exactly one beam.
        /// </summary>
        static ThongSoDVDam ReadBeam()
        {
            var beams = new List<ThongSoDVDam>();
            DocDuLieuDamRDCAD(ref beams);
            return beams.Single();
        }

        [Fact]
        public void ReadsTheRdcadBeamFile()
        {
            ThongSoDVDam beam = ReadBeam();
            Assert.Equal(new object[] { "D1", 3600.0, 25.0, 8, 150.0 },
                new object[] { beam.BeamName, beam.BeamElevation, beam.ChieuDayBV, beam.StirrupDiameter, beam.StirrupSpacing });
            // The two spans are 3000 and 4500 long and 220 and 300 wide, which matches B1 and B2
            // of Frame at 0..3000 and 3000..7500.
            Assert.Equal(new[] { 3000.0, 4500 }, beam.Spans.Select(s => s.SpanLength));
            Assert.Equal(new[] { 220.0, 300 }, beam.Spans.Select(s => s.Width));
            ThongSoDamPhu secondary = beam.Spans[1].SecondaryBeams.Single();
            Assert.Equal(new object[] { 2000.0, 200.0, 300.0, 3, 8.0, 50.0 },
                new object[] { secondary.OffsetX, secondary.Width, secondary.Height, secondary.SoThanhPhai, secondary.DKGiaCuong, secondary.KCGiaCuong });
            Assert.Equal(new object[] { 3, "B", 150.0 }, new object[] { beam.Supports.Count, beam.Supports[1].Name1, beam.Supports[1].LechTrucTrai });

            // TSThep holds one entry, and its lists keep file order, so [1] and [2] select the
            // second bottom-bar record and the third stirrup record.
            ThongSoThepDam bars = beam.TSThep.Single();
            DuLieuThep corner = bars.DLThepDuoi[1];
            Assert.Equal(new object[] { 1, 1, 20, 2, 2, 0.0, 2, 4500.0, 4, 200.0, 200.0 },
                new object[] { corner.Layer, corner.Position, corner.Diameter, corner.BarsPerGroup, corner.TD1_Truc, corner.Position1Coordinate,
                    corner.TD2_Truc, corner.Position2Coordinate, corner.BarKind, corner.Hook1Length, corner.Hook2Length });
            Assert.Equal(2, bars.DLThepTren.Count);
            DuLieuThepDai stirrup = bars.DLThepDai[2];
            Assert.Equal(new object[] { 100.0, 1, 2200.0, 3000.0, 1 },
                new object[] { stirrup.Spacing, stirrup.Span1Name, stirrup.Span1Coordinate, stirrup.Span2Coordinate, stirrup.Kind });
            DuLieuThepCautao side = bars.DLThepCauTao.Single();
            Assert.Equal(new object[] { 2, 12, 1, 2, 4500.0 }, new object[] { side.Count, side.Diameter, side.Span1Name, side.Span2Name, side.Span2Coordinate });
        }

        [Fact]
        public void AssignsSpansAndBarsToThePickedBeams()
        {
            ThongSoDVDam beam = ReadBeam();
            DuLieuThep endHooked = beam.TSThep[0].DLThepDuoi[0];
            endHooked.BarKind = 3;
            endHooked.Hook2Length = 150;
            UIApplication uiapp = ModelFile.Read(Frame);
            // The beams are picked in reverse order, B2 before B1, so the sorting along the run is
            // what puts B1 first.
            var picked = new List<FamilyInstance> { All<FamilyInstance>(uiapp).Single(e => e.Name == "B2"), All<FamilyInstance>(uiapp).Single(e => e.Name == "B1") };
            var result = new ThongSoToaDoDamCotRevit();
            NhanDangRDcadRevit(uiapp.ActiveUIDocument, result, beam, picked);

            // Sorted along the run, each beam takes the spans that lie within it.
            Assert.Equal(new[] { "B1", "B2" }, result.DsToaDoDamRevit.Select(b => b.DoiTuongDam.Name));
            BeamCoordinates b1 = result.DsToaDoDamRevit[0], b2 = result.DsToaDoDamRevit[1];
            Assert.Equal(new[] { 1 }, b1.SpanNames);
            Assert.Equal(new[] { 2 }, b2.SpanNames);
            // The first span carries three stirrup records and the second one.
            Assert.Equal(new[] { 3, 1 }, result.dsNhipRDCAD.Select(n => n.TsThepDai.Count));

            // Hooks by bar kind: top bars hook down, bottom bars up.
            string Path(ThongSoToaDoThepChuPhang t) => string.Join(" ", t.XCoordinates.Zip(t.YCoordinates, (x, y) => $"{x},{y}"));
            Assert.Equal("0,-300 0,0 7500,0 7500,-300", Path(b1.ThongSoThepTren[0].TSToaDoThanh[0]));
            // The last two points coincide at 4500, so this group hooks down only at its start.
            Assert.Equal("3000,-300 3000,0 4500,0 4500,0", Path(b2.ThongSoThepTren[0].TSToaDoThanh[0]));
            Assert.Equal("0,0 0,0 3000,0 3000,150", Path(b1.ThongSoThepDuoi[0].TSToaDoThanh[0]));

            // Across the section: layers from the stirrup inward, the single Position 3 bar at mid width.
            ThongSoToaDoThepChuPhang topCorner = b1.ThongSoThepTren[0].TSToaDoThanh[0];
            // 42 is 25 cover plus 8 stirrup plus half the bar. 458 is 500 less that same inset.
            // KCbotri 136 is 220 less twice 42, the distance between the two corner bars.
            Assert.Equal(new[] { 42.0, 458, 136 }, new[] { topCorner.toadoX, topCorner.toadoY, topCorner.KCbotri }.Select(v => Math.Round(v, 6)));
            ThongSoToaDoThepChuPhang single = b2.ThongSoThepTren[0].TSToaDoThanh[0];
            // A lone Position 3 bar sits at 150, half of B2's 300 width, and KCbotri is 0 because
            // there is nothing to space.
            Assert.Equal(new[] { 150.0, 459, 0 }, new[] { single.toadoX, single.toadoY, single.KCbotri }.Select(v => Math.Round(v, 6)));
            // For a bottom bar, Y is measured up from the bottom face: 25 + 8 + 8 = 41, which fits
            // the 16 mm bar drawn at z 3141 in the Y-run test.
            Assert.Equal(41, b1.ThongSoThepDuoi[0].TSToaDoThanh[0].toadoY, 6);

            // Side bars: two heights sharing what lies between the stirrup legs, one at each face.
            ThongSoToaDoThepChuPhang side = b1.ThongSoThepCauTao.TSToaDoThepCauTao;
            // The stirrup legs' inner faces lie at 33 and 467, leaving 434 between them. Two bars
            // split that into three gaps of 144.67, giving 177.67 and 322.33.
            Assert.Equal(new[] { 177.67, 322.33 }, side.ToaDoThepCtY.Select(y => Math.Round(y, 2)));
            // X is 25 + 8 + 6 for the 12 mm side bar, and the spacing 142 is 220 − 2 × 39.
            Assert.Equal(new[] { 39.0, 142 }, new[] { side.ToaDoThepCtX[0], side.KCbotri });
        }

        [Fact]
        public void BothReadersTakeADecimalPointUnderACommaCulture()
        {
            // The spans and supports get fractional values, written with a decimal point.
            File.WriteAllText(BeamFile, Example("DAM.RDF").Replace("L=3000 ", "L=3000.5 ").Replace("L=300 Ten=A", "L=300.5 Ten=A"));
            File.WriteAllText(ColumnFile, Example("COT.RDF").Replace("KCdai1=100", "KCdai1=100.5"));
            CultureInfo culture = CultureInfo.CurrentCulture;
            // vi-VN uses a comma as its decimal separator, so a reader that parsed with the
            // current culture would misread 3000.5. The finally block restores the culture for the
            // other tests.
            CultureInfo.CurrentCulture = new CultureInfo("vi-VN");
            try
            {
                ThongSoDVDam beam = ReadBeam();
                Assert.Equal(new[] { 3000.5, 300.5 }, new[] { beam.Spans[0].SpanLength, beam.Supports[0].SupportLength });
                var columns = new List<VeThepCotRDCAD.DsCotDocText>();
                VeThepCotRDCAD.DocTextDLCot(ref columns);
                Assert.Equal(100.5, columns[0].SectionList[0].ThepDai.SpacingAtColumnStart);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FindsTheBeamDirectionAndItsStartWhicheverWayItWasDrawn()
        {
            UIApplication uiapp = ModelFile.Read(@"
level name=L2 elevation=3600
beam name=X b=220 h=500 x1=0 y1=0 x2=3000 y2=0 level=L2 zjustification=0
beam name=Back b=220 h=500 x1=3000 y1=0 x2=0 y2=0 level=L2 zjustification=3
beam name=Y b=220 h=500 x1=0 y1=0 x2=0 y2=3000 level=L2 zjustification=1
beam name=Up b=220 h=500 x1=0 y1=0 x2=3000 y2=4000 level=L2 zjustification=0
beam name=Down b=220 h=500 x1=0 y1=4000 x2=3000 y2=0 level=L2 zjustification=0");
            // LayToaDoDamRevit fills a fresh BeamCoordinates for each beam.
            var beams = All<FamilyInstance>(uiapp).ToDictionary(b => b.Name, b =>
            {
                var c = new BeamCoordinates();
                LayToaDoDamRevit(uiapp.ActiveUIDocument, b, c);
                return c;
            });
            // X and Back give the same direction name even though they are drawn opposite ways.
            Assert.Equal(new[] { "Nam Ngang", "Nam Ngang", "Thang Dung", "Xien Duoi Len", "Xien Tren Xuong" }, beams.Values.Select(b => b.BeamDirection));
            // Bottom-left corner at the start: a top-justified beam hangs below its line, a bottom one stands on it.
            Assert.Equal("(0, -110, 3100)", Point(beams["X"].ToaDoDinhDau[0]));
            // Back is drawn from 3000 to 0, but its start centre is reported at the 0 end. Its
            // start corner is on the +Y side at (0, 110), while X's is at (0, −110).
            Assert.Equal("(0, 0, 3600)", Point(beams["Back"].ToaDoDiemTamDau));
            Assert.Equal("(0, 110, 3600)", Point(beams["Back"].ToaDoDinhDau[0]));
            // zjustification 1 puts the beam line at mid depth, 3600 − 250 = 3350. For a run along
            // Y, the corner offset of 110 moves to +X.
            Assert.Equal("(110, 0, 3350)", Point(beams["Y"].ToaDoDinhDau[0]));
        }

        [Fact]
        public void LaysTheBarsOfARunAlongYOnY()
        {
            UIApplication uiapp = ModelFile.Read(@"
level name=L1 elevation=0
level name=L2 elevation=3600
column name=C1 b=300 h=400 x=0 y=0 base=L1 top=L2
beam name=B1 b=220 h=500 x1=0 y1=0 x2=0 y2=3000 level=L2 zjustification=0
beam name=B2 b=300 h=500 x1=0 y1=3000 x2=0 y2=7500 level=L2 zjustification=0
rebarshape name=M_T1
pick name=B2
pick name=B1");
            // B2 is picked before B1, yet the bars below run from Y 0 onward.
            Run(uiapp, new DrawBeamRebarCommand());

            // Along Y from the run's start, across X from each beam's centre, each group spread across X.
            List<string> journal = uiapp.ActiveUIDocument.Document.Journal;
            // This is B1's bottom bar. X is −110 + 25 + 8 + 8 = −69 and z is 3100 + 41, and it
            // runs the 3000 length of B1.
            Assert.Contains(journal, l => l.EndsWith("\"Փ16\" Standard normal (1, 0, 0) curves (-69, 0, 3141)-(-69, 3000, 3141)"));
            // This is B2's 20 mm corner bar. X is −150 + 25 + 8 + 10 = −107 and z is 3143; it is
            // hooked up 200 at both ends, at 3000 and 7500.
            Assert.Contains(journal, l => l.EndsWith("\"Փ20\" Standard normal (1, 0, 0) curves (-107, 3000, 3343)-(-107, 3000, 3143) (-107, 3000, 3143)-(-107, 7500, 3143) (-107, 7500, 3143)-(-107, 7500, 3343)"));
            // The side bar runs the whole 7500 at z 3100 + 177.7, with X −110 + 39 = −71 taken
            // from B1.
            Assert.Contains(journal, l => l.EndsWith("\"Փ12\" Standard normal (1, 0, 0) curves (-71, 0, 3277.7)-(-71, 7500, 3277.7)"));
        }

        [Fact]
        public void MakesEachBarTypeOnceWhenTheColumnJobRanFirst()
        {
            UIApplication uiapp = ModelFile.Read(Frame + "select name=C1\npick name=B1\npick name=B2");
            Run(uiapp, new DrawColumnRebarCommand());
            Run(uiapp, new DrawBeamRebarCommand());

            // Fourteen is the total after both jobs, so the beam job adds no bar type whose name
            // the column job already created.
            Assert.Equal(14, All<Autodesk.Revit.DB.Structure.RebarBarType>(uiapp).Count());
        }

        /// <summary>A point in mm as the journal writes one.</summary>
        static string Point(XYZ mm) => $"({Math.Round(mm.X, 1)}, {Math.Round(mm.Y, 1)}, {Math.Round(mm.Z, 1)})";
    }
}
