/*
 * Checks the placement rules of the tagging command, the shared parameter command and the grid
 * dimension routine against small models that ModelFile.Read builds from a text description. Each
 * test builds a model, then either calls a static routine directly or runs a command through the
 * inherited Run helper. It then reads the result back through All<T> or the document's Journal.
 * Frame is a base model inherited from JobTest; tests append lines to it, or replace text in it,
 * to change the view type or the selection.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using RevitHost;
using Xunit;

namespace Vidu5.Tests
{
    /// <summary>The rules that the tag, shared parameter and dimension jobs rest on.</summary>
    public class AnnotationRuleTests : JobTest
    {
        [Fact]
        public void PlacesTheBeamTagOffTheSameSideWhicheverWayTheBeamRuns()
        {
            // Four beams on L2 run the same two lines each way: Back is drawn from +X to the
            // origin, Y runs up the Y axis, and Up and Down are the two diagonals of a 3000 by
            // 4000 box, drawn in opposite senses.
            var uiapp = ModelFile.Read(@"
view type=EngineeringPlan scale=100
level name=L2 elevation=3600
beam name=Back b=220 h=500 x1=6000 y1=0 x2=0 y2=0 level=L2 zjustification=0
beam name=Y b=220 h=500 x1=0 y1=0 x2=0 y2=6000 level=L2 zjustification=0
beam name=Up b=220 h=500 x1=0 y1=0 x2=3000 y2=4000 level=L2 zjustification=0
beam name=Down b=220 h=500 x1=0 y1=4000 x2=3000 y2=0 level=L2 zjustification=0
tagtype name=TD category=""Structural Framing Tags""");
            cmdTagDoiTuong.TagCauKien(uiapp.ActiveUIDocument, true, true, true);

            // Heads come back in model order, so the list reads Back, Y, Up, Down. The offset is
            // 110 half width plus 350, which is 460. For Up, the midpoint is (1500, 2000), the
            // direction is (0.6, 0.8) and the normal is (-0.8, 0.6); 460 along that normal gives
            // (1132, 2276). Down has direction (0.6, -0.8), so its normal is (0.8, 0.6), which
            // lands at (1868, 2276). Both heads end up on the +Y side.
            var heads = All<IndependentTag>(uiapp).Select(t => t.TagHeadPosition.ToString());
            // 350 mm off the top edge: +Y for a horizontal beam, -X for a vertical one, square to a sloped one.
            Assert.Equal(new[] { "(3000, 460, 3600)", "(-460, 3000, 3600)", "(1132, 2276, 3600)", "(1868, 2276, 3600)" }, heads);
        }

        [Fact]
        public void TagsASlantedColumnAtItsMiddleAndACurvedBeamOffItsChord()
        {
            var uiapp = ModelFile.Read(Frame + "tagtype name=TD category=\"Structural Framing Tags\"\ntagtype name=TC category=\"Structural Column Tags\"");
            FamilyInstance Element(string name) => All<FamilyInstance>(uiapp).Single(e => e.Name == name);
            // The column becomes a line sloping from (0, 0, 3600) to (1000, 0, 7200), whose
            // midpoint is the (500, 0, 5400) asserted below.
            Element("C2").Location = new LocationCurve { Curve = Line.CreateBound(Point(0, 0, 3600), Point(1000, 0, 7200)) };
            // The arc goes from (3000, 0) to (7500, 0) through (5250, 1000), so it bulges 1000
            // toward +Y. The tag is still placed from the chord midpoint (5250, 0), not from the
            // top of the arc.
            Element("B2").Location = new LocationCurve { Curve = Arc.Create(Point(3000, 0, 3600), Point(7500, 0, 3600), Point(5250, 1000, 3600)) };
            cmdTagDoiTuong.TagCauKien(uiapp.ActiveUIDocument, true, true, false);

            // ToDictionary throws on a repeated key, so this also requires each element to carry
            // at most one tag.
            var heads = All<IndependentTag>(uiapp).ToDictionary(t => t.Tagged.Name, t => t.TagHeadPosition.ToString());
            Assert.Equal("(500, 0, 5400)", heads["C2"]);
            // 350 mm off the top edge of the 300 mm beam, on the +Y side of the chord from (3000, 0) to (7500, 0).
            Assert.Equal("(5250, 500, 3600)", heads["B2"]);
        }

        [Fact]
        public void TagsOnlyOnAStructuralPlan()
        {
            // The same frame and tag type are used, but the view is a FloorPlan instead of an
            // EngineeringPlan.
            var uiapp = ModelFile.Read(Frame.Replace("EngineeringPlan", "FloorPlan") + "tagtype name=TD category=\"Structural Framing Tags\"");
            // Run returns the text the command reports. The command refuses the view with this
            // message.
            Assert.Equal("[Thông báo] Không thể sử dụng trong view hiện tại", Run(uiapp, new cmdTagDoiTuong()).Trim());
            Assert.Empty(All<IndependentTag>(uiapp));
        }

        [Fact]
        public void ReusesTheGroupAndDefinitionsOfTheSharedParameterFile()
        {
            var first = ModelFile.Read(Frame + "select name=C1");
            Run(first, new cmdAddParameter());
            Run(first, new cmdAddParameter());
            Assert.Equal(3, first.ActiveUIDocument.Document.Journal.Count);

            // Another model, with the same shared parameter file already set, binds the definition it finds.
            var second = ModelFile.Read(Frame + "select name=C2\nselect name=B1");
            // Pointing the second application at the file the first one wrote makes the command
            // find TenCkCot already defined there. So the journal below binds TenCkCot without a
            // new definition, and only TenCkDam gets a fresh ExternalDefinition.
            second.Application.SharedParametersFilename = first.Application.SharedParametersFilename;
            Run(second, new cmdAddParameter());
            Assert.Equal(new[]
            {
                "new InstanceBinding \"TenCkCot\" to [Structural Columns] in PG_TEXT",
                "new ExternalDefinition \"TenCkDam\" (Text) in group \"TenDanhSoRD\"",
                "new InstanceBinding \"TenCkDam\" to [Structural Framing] in PG_TEXT",
            }, second.ActiveUIDocument.Document.Journal);
            // After all three runs the file holds three lines: one group line and the two
            // parameter lines. The group and the TenCkCot definition were reused, not written
            // again.
            Assert.Equal(3, File.ReadAllLines("SharedParameterRD.txt").Length);
        }

        [Fact]
        public void DimensionsOnlyADirectionThatHasTwoGrids()
        {
            var uiapp = ModelFile.Read(@"
view type=EngineeringPlan scale=100
grid name=A x1=0 y1=-1000 x2=0 y2=7000
grid name=B x1=3000 y1=-1000 x2=3000 y2=7000
grid name=1 x1=-1000 y1=0 x2=8500 y2=0
dimensiontype name=D textsize=2.5
dimensiontype name=D35 textsize=3.5");
            DimDoiTuong.TaoDuongDimTruc(uiapp.ActiveUIDocument, "D35");

            var dimensions = All<Dimension>(uiapp).ToList();
            // There are four dimensions, all between A and B. Grid 1 alone yields none.
            Assert.Equal(4, dimensions.Count);
            Assert.All(dimensions, d => Assert.Equal(new[] { "A", "B" }, d.References.Select(r => uiapp.ActiveUIDocument.Document.GetElement(r).Name)));
            // The named type is given to each dimension; the default type keeps its name.
            Assert.All(dimensions, d => Assert.Equal("D35", d.DimensionType.Name));
            // No extra dimension type is created by the routine; the two types of the model
            // remain, in model order.
            Assert.Equal(new[] { "D", "D35" }, All<DimensionType>(uiapp).Select(t => t.Name));
        }
    }
}
