/*
 * Runs each command end to end on Frame, sometimes with extra lines, and reads back what the
 * command made: rebar per column or beam, tag heads, parameter bindings and the shared parameter
 * file, dimensions and detail curves. Run drives one command and returns the text it reports. In
 * the model text, select lines set the selection the command starts with and pick lines answer its
 * picks in order.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using RevitHost;
using Xunit;

namespace Vidu5.Tests
{
    /// <summary>One test for each of the seven commands, on a small model and the example RDCAD files.</summary>
    public class JobTests : JobTest
    {
        [Fact]
        public void ColumnRebarDrawsEveryRowAndCranksFromBelowTheBeamIntoTheColumnAbove()
        {
            var uiapp = ModelFile.Read(Frame + "select name=C1\nselect name=C2");
            Run(uiapp, new DrawColumnRebarCommand());

            // Rebars returns the rebar of the named element in the given style, in the order the
            // command created them.
            var lower = Rebars(uiapp, "C1", RebarStyle.Standard);
            Assert.Equal(6, lower.Count);
            foreach (Rebar bar in lower)
            {
                // Each bar goes straight up to 3100 (500 under the beam at 3600), cranks to 3600,
                // then continues to 4200, which is 600 lap into C2.
                Assert.Equal(new[] { 3100.0, 3600, 4200 }, bar.Curves.Select(c => Mm(c.GetEndPoint(1).Z)));
            }
            // The inner row (row 2, X 35 Y 200 of 300x400) cranks to cover from the face of the 250x350 column.
            Assert.Equal("(-115, 0, 3100)-(-100, 0, 3600)", lower[4].Curves[1].ToString());
            Assert.Equal(3, Rebars(uiapp, "C1", RebarStyle.StirrupTie).Count);
            Rebar tie = Rebars(uiapp, "C1", RebarStyle.StirrupTie)[0];
            // The first tie leg lies at −150 + 25 = −125 and spans Y ±(200 − 25), 50 above the
            // base.
            Assert.Equal("(-125, -175, 50)-(-125, 175, 50)", tie.Curves[0].ToString());
            Assert.Equal(36, tie.BarCount);

            // Nothing stands on C2: its bars run straight to the top plus the lap of 30 x 18 mm.
            var upper = Rebars(uiapp, "C2", RebarStyle.Standard);
            Assert.Equal(4, upper.Count);
            // The bar sits 35 in from C2's faces, at −125 + 35 and −175 + 35. It stops at 7200 +
            // 540.
            Assert.Equal("(-90, -140, 3600)-(-90, -140, 7740)", upper[0].Curves.Single().ToString());
        }

        [Fact]
        public void BeamRebarSpreadsTheSecondSpanGroupsAcrossTheSection()
        {
            var uiapp = ModelFile.Read(Frame + "pick name=B1\npick name=B2");
            // The command prompts for the beams, and its prompt appears in the returned text.
            Assert.Contains("Chọn các đối tượng dầm cần vẽ", Run(uiapp, new DrawBeamRebarCommand()));

            // Only the 20 mm bars are kept, in creation order.
            var bars = Rebars(uiapp, "B2", RebarStyle.Standard).Where(r => r.BarType.Name == "Փ20").ToList();
            // The corner group: 2 bars hooked 200 mm up at both ends, 43 mm from each face of the 300 mm beam.
            Assert.Equal("(3000, -107, 3343)-(3000, -107, 3143)", bars[0].Curves[0].ToString());
            // The array spans 214, which is 2 × 107 between the two corner bars.
            Assert.Equal(new object[] { 2, 214.0 }, new object[] { bars[0].BarCount, Mm(bars[0].ArrayLength) });
            // The middle group of 3: five bars cross its midpoint, so they stand 53.5 mm apart.
            Assert.Equal("(3000, -53.5, 3143)-(7500, -53.5, 3143)", bars[1].Curves.Single().ToString());
            // The three bars span 107, or two gaps of 53.5, centred on the beam.
            Assert.Equal(new object[] { 3, 107.0 }, new object[] { bars[1].BarCount, Mm(bars[1].ArrayLength) });

            Rebar stirrups = Rebars(uiapp, "B2", RebarStyle.StirrupTie).Single();
            // The first stirrup is 50 into the span, spanning ±(150 − 25) at 3100 + 25.
            Assert.Equal("(3050, -125, 3125)-(3050, 125, 3125)", stirrups.Curves[0].ToString());
            // Thirty-one stirrups are spread over 4400, which is 4500 less 50 at each end.
            Assert.Equal(new object[] { 31, 4400.0 }, new object[] { stirrups.BarCount, Mm(stirrups.ArrayLength) });
            // B1 gets three stirrup sets, one for each of the first span's three stirrup records.
            Assert.Equal(3, Rebars(uiapp, "B1", RebarStyle.StirrupTie).Count);
        }

        [Fact]
        public void TagsBeamsColumnsAndWalls()
        {
            // W2 is marked hiden, and the tag types cover framing, columns and walls.
            var uiapp = ModelFile.Read(Frame + @"
wall name=W1 x1=0 y1=6000 x2=6000 y2=6000
wall name=W2 x1=0 y1=0 x2=0 y2=6000 hidden=yes
tagtype name=TD category=""Structural Framing Tags""
tagtype name=TC category=""Structural Column Tags""
tagtype name=TW category=""Wall Tags""");
            Run(uiapp, new cmdTagDoiTuong());

            var heads = All<IndependentTag>(uiapp).ToDictionary(t => t.Tagged.Name, t => t.TagHeadPosition.ToString());
            // 350 mm (3.5 mm at 1:100) off the top edge on the +Y side of B1, whose half width is 110 mm.
            Assert.Equal("(1500, 460, 3600)", heads["B1"]);
            Assert.Equal("(0, 0, 0)", heads["C2"]);
            // The wall head sits 500 off W1's line on the +Y side, 750 past its midpoint.
            Assert.Equal("(3750, 6500, 0)", heads["W1"]);
            // The leader elbow is 500 short of the head in X.
            Assert.Equal("(3250, 6500, 0)", All<IndependentTag>(uiapp).Single(t => t.Tagged.Name == "W1").LeaderElbow.ToString());
            // W2 is not shown in the view, so it gets no tag.
            Assert.Equal(5, heads.Count);
        }

        [Fact]
        public void AddsTheComponentNameParameterForEachSelectedCategory()
        {
            // The selection spans columns, a beam, a wall and a grid.
            var uiapp = ModelFile.Read(Frame + "wall name=W1 x1=0 y1=6000 x2=6000 y2=6000\ngrid name=A x1=0 y1=-1000 x2=0 y2=7000\n"
                + "select name=C1\nselect name=C2\nselect name=B1\nselect name=W1\nselect name=A");
            Run(uiapp, new cmdAddParameter());

            var bindings = uiapp.ActiveUIDocument.Document.ParameterBindings.Items;
            // There is one binding per category, in the order of the selection. The grid's
            // category takes TenCkNoName.
            Assert.Equal(new[] { "TenCkCot", "TenCkDam", "TenCkWall", "TenCkNoName" }, bindings.Keys);
            Assert.Equal("Walls", ((InstanceBinding)bindings["TenCkWall"]).Categories.Items.Single().Name);
            Assert.Equal("Grids", ((InstanceBinding)bindings["TenCkNoName"]).Categories.Items.Single().Name);
            Assert.Contains("PARAM\tTenDanhSoRD\tTenCkNoName\tText", System.IO.File.ReadAllLines("SharedParameterRD.txt"));
            // The file is tab separated and opens with the group line, followed by the parameter
            // lines in the order they were added.
            Assert.Equal(new[] { "GROUP\tTenDanhSoRD", "PARAM\tTenDanhSoRD\tTenCkCot\tText" },
                System.IO.File.ReadAllLines("SharedParameterRD.txt").Take(2));
        }

        [Fact]
        public void DimensionsThePickedPointsAndShowsHowMany()
        {
            var uiapp = ModelFile.Read(Frame + @"
dimensiontype name=D25 textsize=2.5
pick name=C1 x=0 y=-200
pick name=B2 x=4000 y=0
pick name=B1 x=0 y=1500");
            // The returned text counts the three picked elements.
            Assert.Equal("[Tổng số lượng] 3", Run(uiapp, new DimDoiTuongCommand()).Trim());

            Dimension dimension = All<Dimension>(uiapp).Single();
            // The dimension line runs from the first pick point, on C1, to the last, on B1.
            Assert.Equal("(0, -200, 0)-(0, 1500, 0)", dimension.Line.ToString());
            // The references keep pick order, including B2, which lies off the line.
            Assert.Equal(new[] { "C1", "B2", "B1" }, dimension.References.Select(r => uiapp.ActiveUIDocument.Document.GetElement(r).Name));
            Assert.Equal("D25", dimension.DimensionType.Name);
        }

        [Fact]
        public void DimensionsTheGridsOfTheView()
        {
            var uiapp = ModelFile.Read(@"
view type=EngineeringPlan scale=100
grid name=A x1=0 y1=-1000 x2=0 y2=7000
grid name=B x1=3000 y1=-1000 x2=3000 y2=7000
grid name=C x1=7500 y1=-1000 x2=7500 y2=7000
grid name=1 x1=-1000 y1=0 x2=8500 y2=0
grid name=2 x1=-1000 y1=6000 x2=8500 y2=6000
dimensiontype name=D2 textsize=2");
            Run(uiapp, new DimTrucCommand());

            var lines = All<Dimension>(uiapp).Select(d => d.Line.ToString()).ToList();
            // Overall dimensions at both grid ends, then chains 3 x 2 mm x 100 = 600 mm inside them.
            Assert.Equal(new[]
            {
                "(0, -1000, 0)-(3000, -1000, 0)", "(0, 7000, 0)-(3000, 7000, 0)",
                "(0, -400, 0)-(3000, -400, 0)", "(0, 6400, 0)-(3000, 6400, 0)",
                "(-1000, 0, 0)-(-1000, 6000, 0)", "(8500, 0, 0)-(8500, 6000, 0)",
                "(-400, 0, 0)-(-400, 6000, 0)", "(7900, 0, 0)-(7900, 6000, 0)",
            }, lines);
            var doc = uiapp.ActiveUIDocument.Document;
            // The first overall dimension references only the outer grids A and C.
            Assert.Equal(new[] { "A", "C" }, All<Dimension>(uiapp).First().References.Select(r => doc.GetElement(r).Name));
            // The third dimension is the chain through every grid of that direction.
            Assert.Equal(new[] { "A", "B", "C" }, All<Dimension>(uiapp).ElementAt(2).References.Select(r => doc.GetElement(r).Name));
        }

        [Fact]
        public void DrawsTwoDetailLinesAndDimensionsBetweenThem()
        {
            var uiapp = ModelFile.Read("view type=EngineeringPlan scale=100\ndimensiontype name=D textsize=2.5");
            Run(uiapp, new DimTheoMangCommand());

            var curves = All<DetailCurve>(uiapp).ToList();
            // Both lines are drawn in the view, one 2000 long at Y 0 and one 3000 long at Y 2000.
            Assert.Equal(new[] { "(0, 0, 0)-(2000, 0, 0)", "(0, 2000, 0)-(3000, 2000, 0)" }, curves.Select(c => c.GeometryCurve.ToString()));
            Dimension dimension = All<Dimension>(uiapp).Single();
            // The dimension runs between the end points of the two lines.
            Assert.Equal("(2000, 0, 0)-(3000, 2000, 0)", dimension.Line.ToString());
            // The references are the two detail curves, in the order they were drawn.
            Assert.Equal(curves.Select(c => c.Id), dimension.References.Select(r => r.ElementId));
        }
    }
}
