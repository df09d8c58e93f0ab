/*
 * Reads one beam layout from a space-separated key=value text input, matches it to structural
 * framing picked in Revit, and places longitudinal bars, side bars and square stirrups in those
 * beams. VeDamRDCAD runs the steps in order: CreateRebarBarTypes adds bar types named by diameter,
 * DocDuLieuDamRDCAD parses the text into ThongSoDVDam objects, LayDoiTuongRevit collects the
 * picked beams, NhanDangRDcadRevit works out every position in millimetres, and VeThepDam converts
 * them to internal units and creates Rebar elements. The static lists m_rebarTypes and m_hookTypes
 * are shared caches, and each lookup refills them before reading. Only the first parsed beam is
 * drawn, and the first sorted Revit beam's direction decides how the whole run is handled.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Visual;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using Document = Autodesk.Revit.DB.Document;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Point = Autodesk.Revit.DB.Point;
#endregion
namespace Vidu5
{
    /// <summary>
    /// Per-run data travels in the nested classes passed between the parse, layout and drawing
    /// methods; the only static state is the two type caches and the diameter table.
    /// </summary>
    class VeThepDamRDCAD
    {
        //xoa cac dau cach
        static void xoakhoangtrang(string test, ref string ch)
        {
            // Trim removes leading and trailing whitespace. The loop then replaces each double
            // space with one until none is left, e.g. "a    b" becomes "a  b" and then "a b". The
            // parser relies on this so that Split(' ') gives one token per field with no empty
            // entries. Tabs are not collapsed. A null line, which ReadLine returns at the end of
            // the input, throws NullReferenceException here.
            string str = test.Trim();
            while (str.IndexOf("  ") > -1)
            {
                str = str.Replace("  ", " ");
            }

            // Callers pass the same variable as test and ch. This works because test has already
            // been read before ch is overwritten.
            ch = str;
        }
        //Lay kieu cot thep chu
        private  static RebarShape getRebarShape(Document doc, string rebaname)
        {
            // Scans every RebarShape in the document in collector order and returns the first one
            // whose name contains rebaname anywhere. A longer name that includes the text
            // therefore also matches. Returns null when no name matches.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(RebarShape));
            IList<Element> elems = collector.ToElements();
            foreach (Element e in elems)
            {
                RebarShape shape = e as RebarShape;
                if (shape.Name.Contains(rebaname))
                    return shape;
            }
            return null;
        }
        //Tạo đường kính thép
        public static List<RebarBarType> m_rebarTypes = new List<RebarBarType>();
        /// <summary>
        /// GetRebarTypes and GetHookTypes replace these caches wholesale, so any read must come
        /// after a refresh in the same call chain. No other code adds to or removes from them.
        /// </summary>
        public static List<RebarHookType> m_hookTypes = new List<RebarHookType>();

        /// <summary>
        /// One bar type is created for each entry, named "Փ" followed by the number, e.g. 25 gives
        /// "Փ25". LayDuongKinhThepChu finds types by the same pattern, so an input diameter that is
        /// neither listed here nor already in the model gets no bar type.
        /// </summary>
        public static int[] dkthep = new int[] { 6, 8, 10, 12, 14, 16, 18, 20, 22, 25, 28, 32, 36, 40 };
        /// <summary>
        /// Adds one bar type for each of the diameters in dkthep that has none yet. Each bend and
        /// hook diameter is 5 times the bar diameter; example: 20 mm gives 100 mm.
        /// </summary>
        public static void CreateRebarBarTypes(Document doc)
        {
            RebarBarType rebar = null;
            // Refreshes m_rebarTypes so the name check below sees the types already in the model.
            // On a second run every name already exists and no type is created.
            GetRebarTypes(doc);
            using (Transaction trans = new Transaction(doc, "Tao ĐK thep"))
            {
                // One transaction wraps all new types, so they all appear together on Commit.
                trans.Start();

                for (int i = 0; i < dkthep.Length; i++)
                {
                    // The name comparison is exact. An existing type named "Փ20" stops a second
                    // "Փ20" from being created, but a differently named type of the same diameter
                    // does not.
                    if (m_rebarTypes.Any(r => r.Name == "Փ" + dkthep[i]))
                        continue;
                    rebar = RebarBarType.Create(doc);

                    rebar.Name = "Փ" + dkthep[i];
                    // The diameter is passed through Util.MmToFoot before being stored. The bend
                    // values below are multiples of this stored value, so they share its units.
                    rebar.BarDiameter = Util.MmToFoot(dkthep[i]);
                    // MaximumBendRadius also gets five stored diameters, the same value as the
                    // three bend diameters.
                    rebar.MaximumBendRadius = 5 * rebar.BarDiameter;
                    rebar.StirrupTieBendDiameter = 5 * rebar.BarDiameter;
                    rebar.StandardBendDiameter = 5 * rebar.BarDiameter;
                    rebar.StandardHookBendDiameter = 5 * rebar.BarDiameter;



                }
                trans.Commit();


            }
        }
        //lay hook type
        static bool GetHookTypes(Document doc)
        {
            FilteredElementCollector collector
              = new FilteredElementCollector(doc);
            collector.OfClass(typeof(RebarHookType));
            // Replaces the cache with every RebarHookType in the document. The result is true when
            // at least one exists.
            m_hookTypes = collector.Cast<RebarHookType>().ToList();
            return m_hookTypes.Count == 0 ? false : true;
        }

        //Lay rebartypes
        static bool GetRebarTypes(Document doc)
        {
            FilteredElementCollector collector
              = new FilteredElementCollector(doc);
            collector.OfClass(typeof(RebarBarType));
            // Replaces the cache with every RebarBarType in the document, including those made by
            // CreateRebarBarTypes once its transaction has committed.
            m_rebarTypes = collector.Cast<RebarBarType>().ToList();
            return m_rebarTypes.Count == 0 ? false : true;
        }

        //Lay duong kinh thep chu
        private static void LayDuongKinhThepChu(Document doc, int dkthep, ref RebarBarType kieuthep)
        {
            // Refreshes the cache on every call, then takes the first type named exactly "Փ" plus
            // dkthep, e.g. 18 matches "Փ18". When no name matches, kieuthep keeps the value the
            // caller passed in, and every caller passes null.
            GetRebarTypes(doc);

            foreach (RebarBarType rebar in m_rebarTypes)
            {
                if (rebar.Name == "Փ" + dkthep)
                {

                    kieuthep = rebar;
                    break;
                }
            }

        }
        //Doc du lieu dam tu RDCAD
        public class ThongSoThepDam
        {
            /// <summary>
            /// Counts read from the count lines of one beam's steel section. Each count drives the
            /// loop that fills the matching list, so after parsing SoThepDuoi equals
            /// DLThepDuoi.Count, and likewise for the other three.
            /// </summary>
            public int SoThepDuoi;
            public int SoThepTren;
            public int SoThepDai;
            public int SoThepCauTao;
            public List<DuLieuThep> DLThepTren = new List<DuLieuThep>();
            public List<DuLieuThep> DLThepDuoi = new List<DuLieuThep>();
            public List<DuLieuThepDai> DLThepDai = new List<DuLieuThepDai>();
            public List<DuLieuThepCautao> DLThepCauTao = new List<DuLieuThepCautao>();
        }
        /// <summary>
        /// One longitudinal bar record, filled from a top or bottom bar line. Its fields follow the
        /// token order 0 to 14.
        /// </summary>
        public class DuLieuThep
        {
            public int Shape;
            public int Layer;
            /// <summary>
            /// Placement across the section, as used by TinhViTriThepChu: 1 puts the bar at the
            /// side, 2 puts it one bar gap in from the side, and 3 puts it at mid-width. Any other
            /// value leaves the section position at zero.
            /// </summary>
            public int Position;
            /// <summary>
            /// Count times BarsPerGroup is the number of bars the record stands for, e.g. 2 groups
            /// of 2 give 4. Layer totals and Rebar layouts both use this product.
            /// </summary>
            public int Count;
            public int Diameter;
            public int BarsPerGroup;
            /// <summary>
            /// Name of the span where the bar starts, compared with ThongSoNhipRDCAD.SpanName.
            /// Position1Coordinate is the offset from that span's start. TD2_Truc and
            /// Position2Coordinate give the bar's end the same way.
            /// </summary>
            public int TD1_Truc;
            public double Position1Coordinate;
            public int TD2_Truc;
            public double Position2Coordinate;
            /// <summary>
            /// As TinhToaDoThanh and VeThepDocDam read it: 1 is straight, 2 has a vertical leg of
            /// Hook1Length at the start, 3 has a leg of Hook2Length at the end, and 4 has both
            /// legs.
            /// </summary>
            public int BarKind;
            public string LengthType;

            public double Hook1Length;
            public double Hook2Length;
            public double Bend1Radius;
            public double Bend2Radius;
            public double Angle;
        }
        /// <summary>
        /// One stirrup zone. NhanDangRDcadRevit attaches it to the span named Span1Name, and
        /// VeThepDaiDam measures both Span1Coordinate and Span2Coordinate from that span's start.
        /// </summary>
        public class DuLieuThepDai
        {
            public int Shape;
            public int Diameter;
            public double Spacing;
            public int Span1Name;
            public double Span1Coordinate;
            public int Span2Name;
            public double Span2Coordinate;
            public int Kind;
        }
        /// <summary>
        /// One side-bar record: Count bars per side, spread over the beam height, running from
        /// Span1Coordinate in span Span1Name to Span2Coordinate in span Span2Name.
        /// </summary>
        public class DuLieuThepCautao
        {
            public int Shape;
            public int Diameter;
            public int Count;
            public int Span1Name;
            public double Span1Coordinate;
            public int Span2Name;
            public double Span2Coordinate;
            public string LengthType;


        }
        /// <summary>
        /// One secondary beam crossing a span, filled from one line of that span's secondary-beam
        /// block.
        /// </summary>
        public class ThongSoDamPhu
        {
            public int SecondaryBeamName;
            public double OffsetX;
            public double OffsetY;
            public double Width;//be rong
            public double Height;//chieu cao
            public double DKGiaCuong;//duong kinh thep gia cuong


            public double KCGiaCuong;//khoang cach thep gia cuong
            public int SoThanhTrai;
            public int SoThanhPhai;


        }
        /// <summary>
        /// One span. index is its name in the input, and SpanLength sets where the next span starts
        /// when NhanDangRDcadRevit lays the spans end to end.
        /// </summary>
        public class ThongSoNhip
        {
            public int index;

            public int SoLuong_DamPhu;
            public double SpanLength;
            public double CMD;
            public double Width;//be rong nhip
            public double Height;//chieu cao nhip
            public int SoNhanhTDP;//so nhanh thep day phu
            public int DuongKinhTDP;//duong kinh thep day phu
            public double KhoangCachTDP;//khoang cach thet day phu
            public List<ThongSoDamPhu> SecondaryBeams = new List<ThongSoDamPhu>();
        }
        /// <summary>
        /// Values from one support line. SupportType is taken from the whole part of SupportLength.
        /// </summary>
        public class ThongSoGoi
        {
            public double SupportLength;
            public string Name1;
            public string Name2;
            public double Spacing1;
            public double Spacing2;
            public double Gap1;
            public double Gap2;
            public double LechTrucTrai;
            public double LechTrucPhai;
            public double Cover1;
            public double Cover2;
            public int SupportType;
            public string BarTypeCode;


        }
        /// <summary>
        /// One beam from the input. SpanCount and SupportCount come from their count lines and
        /// bound the loops that fill Spans and Supports. The parser adds exactly one ThongSoThepDam
        /// to TSThep.
        /// </summary>
        public class ThongSoDVDam
        {
            public string BeamName;
            public int SpanCount;
            public int SoLuong;
            public int SupportCount;
            public int BeamType;
            public double BeamElevation;
            public double ChieuDayBV;
            public double KhoangCachLTD;
            public double StirrupSpacing;
            public int StirrupDiameter;

            public List<ThongSoThepDam> TSThep = new List<ThongSoThepDam>();
            public List<ThongSoNhip> Spans = new List<ThongSoNhip>();
            public List<ThongSoGoi> Supports = new List<ThongSoGoi>();




        }
        /// <summary>
        /// Reads the input line by line. Each record line is cleaned, split on single spaces, and
        /// each token is split at '='. Fields are taken by token position, not by key, so the token
        /// order must match exactly. For each beam the input holds: a skipped line, a header, the
        /// span count and spans (each with its secondary beams and a flag line), the support count
        /// and supports, a skipped line, then counts and lines for bottom bars, top bars, stirrups
        /// and side bars, and finally seven trailing lines. Beams are appended to dsDamDocRDCAD,
        /// which is not cleared first.
        /// </summary>
        public static void DocDuLieuDamRDCAD(ref List<ThongSoDVDam> dsDamDocRDCAD)
        {
            ////Khoi tao ham doc file
            // Closed when the method ends, even when a line fails to parse.
            using FileStream fsDamRDCAD = new FileStream(@"G:/TEST REVIT-DAM/RDCAD DAM 2.RDF", FileMode.Open);
            // Numbers are parsed with the invariant culture, so values such as 3000.0 read the
            // same whatever the user's decimal mark.
            StreamReader streamDamRDCAD = new StreamReader(fsDamRDCAD, Encoding.UTF8);
        string tDamRDCAD = "";
            string[] spDamRDCAD = null;
            string[] ID = null;
            string[] element = null;
            // The first token of the first line must read key=count. The integer after its first
            // '=' is the number of beams, e.g. a token ending in "=2" gives two passes of the loop
            // below.
            tDamRDCAD = streamDamRDCAD.ReadLine();
            xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
            spDamRDCAD = tDamRDCAD.Split(' ');
            int SoLuongDam = 0;
            // String.Split never returns null, so this guard and the similar ones below always
            // enter. A line with too few tokens throws IndexOutOfRangeException, and a non-numeric
            // field throws FormatException; either one ends the whole read.
            if (spDamRDCAD != null)
            {
                ID = spDamRDCAD[0].Split('=');
                // int.Parse uses the current culture and accepts whole numbers only, so a count
                // written as 2.0 fails.
                SoLuongDam = int.Parse(ID[1]);
            }

            for (int i = 0; i < SoLuongDam; i++)
            {
                ThongSoDVDam dvDam = new ThongSoDVDam();

                // The first of these two lines is discarded unread; the second is the beam header.
                tDamRDCAD = streamDamRDCAD.ReadLine();
                tDamRDCAD = streamDamRDCAD.ReadLine();

                xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                spDamRDCAD = tDamRDCAD.Split(' ');
                if (spDamRDCAD != null)
                {

                    // Header tokens 0, 1, 3, 5 and 8 are read, and tokens 2, 4, 6 and 7 are
                    // skipped. BeamName is the raw text after the first '=' of token 0.
                    ID = spDamRDCAD[0].Split('=');
                    dvDam.BeamName = ID[1];
                    ID = spDamRDCAD[1].Split('=');
                    dvDam.SoLuong = int.Parse(ID[1]);
                    ID = spDamRDCAD[3].Split('=');
                    dvDam.BeamElevation = double.Parse(ID[1], CultureInfo.InvariantCulture);
                    ID = spDamRDCAD[5].Split('=');
                    dvDam.ChieuDayBV = double.Parse(ID[1], CultureInfo.InvariantCulture);
                    ID = spDamRDCAD[8].Split('=');
                    // Token 8 carries two comma-separated values after '=', e.g. "=8,150" gives
                    // StirrupDiameter 8 and StirrupSpacing 150.
                    element = ID[1].Split(',');
                    dvDam.StirrupDiameter = int.Parse(element[0]);

                    dvDam.StirrupSpacing = double.Parse(element[1], CultureInfo.InvariantCulture);
                }

                tDamRDCAD = streamDamRDCAD.ReadLine();
                xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                spDamRDCAD = tDamRDCAD.Split(' ');
                if (spDamRDCAD != null)
                {

                    ID = spDamRDCAD[0].Split('=');
                    // Zero here means no span lines follow and the span loop is skipped.
                    dvDam.SpanCount = int.Parse(ID[1]);
                }


                for (int j = 0; j < dvDam.SpanCount; j++)
                {
                    ThongSoNhip dvNhip = new ThongSoNhip();
                    tDamRDCAD = streamDamRDCAD.ReadLine();
                    xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                    spDamRDCAD = tDamRDCAD.Split(' ');
                    if (spDamRDCAD != null)
                    {
                        // Token 1 of a span line is a bare integer with no '=', and it becomes the
                        // span's name. Tokens 0 and 3 are not read.
                        dvNhip.index = int.Parse(spDamRDCAD[1]);
                        ID = spDamRDCAD[2].Split('=');//=1=3000.0
                        dvNhip.SpanLength = double.Parse(ID[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[4].Split('=');//b=0,h=0
                        // Width and height are the first two comma-separated parts of token 4,
                        // after its first '='.
                        element = ID[1].Split(',');
                        dvNhip.Width = double.Parse(element[0], CultureInfo.InvariantCulture);
                        dvNhip.Height = double.Parse(element[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[5].Split('=');//TDP=2,18,150
                        element = ID[1].Split(',');
                        // Token 5 carries three comma parts: count, diameter and spacing, e.g.
                        // "=4,16,200" gives 4, 16 and 200. The spacing goes through int.Parse, so
                        // a decimal value such as 200.5 throws FormatException.
                        dvNhip.SoNhanhTDP = int.Parse(element[0]);
                        dvNhip.DuongKinhTDP = int.Parse(element[1]);
                        dvNhip.KhoangCachTDP = int.Parse(element[2]);
                    }

                    tDamRDCAD = streamDamRDCAD.ReadLine();
                    xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                    spDamRDCAD = tDamRDCAD.Split(' ');
                    if (spDamRDCAD != null)
                    {

                        ID = spDamRDCAD[0].Split('=');
                        // Number of secondary-beam lines that follow for this span; zero skips the
                        // loop.
                        dvNhip.SoLuong_DamPhu = int.Parse(ID[1]);
                    }

                    for (int k = 0; k < dvNhip.SoLuong_DamPhu; k++)
                    {
                        ThongSoDamPhu dvDamPhu = new ThongSoDamPhu();
                        tDamRDCAD = streamDamRDCAD.ReadLine();
                        xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                        spDamRDCAD = tDamRDCAD.Split(' ');
                        if (spDamRDCAD != null)
                        {
                            // Token 0 is not read, so SecondaryBeamName stays 0. Tokens 1 and 2
                            // give the two offsets.
                            ID = spDamRDCAD[1].Split('=');
                            dvDamPhu.OffsetX = double.Parse(ID[1], CultureInfo.InvariantCulture);
                            ID = spDamRDCAD[2].Split('=');
                            dvDamPhu.OffsetY = double.Parse(ID[1], CultureInfo.InvariantCulture);
                            ID = spDamRDCAD[3].Split('=');
                            element = ID[1].Split(',');
                            dvDamPhu.Width = double.Parse(element[0], CultureInfo.InvariantCulture);
                            dvDamPhu.Height = double.Parse(element[1], CultureInfo.InvariantCulture);
                            ID = spDamRDCAD[4].Split('=');
                            element = ID[1].Split(',');
                            // Token 4 holds four comma parts in order: left count, right count,
                            // DKGiaCuong and KCGiaCuong.
                            dvDamPhu.SoThanhTrai = int.Parse(element[0]);
                            dvDamPhu.SoThanhPhai = int.Parse(element[1]);
                            dvDamPhu.DKGiaCuong = double.Parse(element[2], CultureInfo.InvariantCulture);
                            dvDamPhu.KCGiaCuong = double.Parse(element[3], CultureInfo.InvariantCulture);
                        }
                        dvNhip.SecondaryBeams.Add(dvDamPhu);
                    }
                    tDamRDCAD = streamDamRDCAD.ReadLine();
                    //Doc gia tri 
                    xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                    spDamRDCAD = tDamRDCAD.Split(' ');
                    // Each span ends with a line whose first token carries a number. Any non-zero
                    // value makes the parser discard exactly two more lines: 1 and 5 both skip
                    // two, and 0 skips none.
                    ID = spDamRDCAD[0].Split('=');
                    if (int.Parse(ID[1]) != 0)
                    {
                        tDamRDCAD = streamDamRDCAD.ReadLine();
                        tDamRDCAD = streamDamRDCAD.ReadLine();

                    }
                    // The span is stored after its secondary beams, so Spans keeps the input
                    // order. NhanDangRDcadRevit relies on that order when it lays the spans end to
                    // end.
                    dvDam.Spans.Add(dvNhip);
                }

                //Doc du lieu goi
                tDamRDCAD = streamDamRDCAD.ReadLine();
                xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                spDamRDCAD = tDamRDCAD.Split(' ');
                if (spDamRDCAD != null)
                {

                    ID = spDamRDCAD[0].Split('=');
                    // Number of support lines that follow; zero skips the loop.
                    dvDam.SupportCount = int.Parse(ID[1]);
                }

                for (int j = 0; j < dvDam.SupportCount; j++)
                {
                    ThongSoGoi dvGoi = new ThongSoGoi();
                    tDamRDCAD = streamDamRDCAD.ReadLine();
                    xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                    spDamRDCAD = tDamRDCAD.Split(' ');
                    if (spDamRDCAD != null)
                    {
                        ID = spDamRDCAD[0].Split('=');
                        // Tokens 0 to 6 are all read in a fixed order. Tokens 1, 2, 4, 5 and 6
                        // each carry a comma pair that is split into two matching fields, and
                        // token 3 is kept whole as BarTypeCode.
                        dvGoi.SupportLength = double.Parse(ID[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[1].Split('=');
                        element = ID[1].Split(',');
                        dvGoi.Name1 = element[0];
                        dvGoi.Name2 = element[1];
                        ID = spDamRDCAD[2].Split('=');
                        element = ID[1].Split(',');
                        dvGoi.Spacing1 = double.Parse(element[0], CultureInfo.InvariantCulture);
                        dvGoi.Spacing2 = double.Parse(element[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[3].Split('=');
                        dvGoi.BarTypeCode = ID[1];

                        ID = spDamRDCAD[4].Split('=');
                        element = ID[1].Split(',');
                        dvGoi.Gap1 = double.Parse(element[0], CultureInfo.InvariantCulture);
                        dvGoi.Gap2 = double.Parse(element[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[5].Split('=');
                        element = ID[1].Split(',');
                        dvGoi.LechTrucTrai = double.Parse(element[0], CultureInfo.InvariantCulture);
                        dvGoi.LechTrucPhai = double.Parse(element[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[6].Split('=');
                        element = ID[1].Split(',');
                        dvGoi.Cover1 = double.Parse(element[0], CultureInfo.InvariantCulture);
                        dvGoi.Cover2 = double.Parse(element[1], CultureInfo.InvariantCulture);
                        // The line has no type field of its own: the type is the whole part of the
                        // length, which may hold decimals.
                        ID = spDamRDCAD[0].Split('=');
                        dvGoi.SupportType = (int)double.Parse(ID[1], CultureInfo.InvariantCulture);
                    }


                    dvDam.Supports.Add(dvGoi);
                }


                //Doc du lieu thep dam
                tDamRDCAD = streamDamRDCAD.ReadLine();
                ThongSoThepDam tsthepdam = new ThongSoThepDam();
                tDamRDCAD = streamDamRDCAD.ReadLine();
                xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                spDamRDCAD = tDamRDCAD.Split(' ');
                if (spDamRDCAD != null)
                {

                    ID = spDamRDCAD[0].Split('=');
                    tsthepdam.SoThepDuoi = int.Parse(ID[1]);
                }
                // Each bottom-bar line needs at least 15 tokens, which are read by position into
                // the DuLieuThep fields.
                for (int j = 0; j < tsthepdam.SoThepDuoi; j++)
                {
                    DuLieuThep duLieuThep = new DuLieuThep();
                    tDamRDCAD = streamDamRDCAD.ReadLine();
                    xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                    spDamRDCAD = tDamRDCAD.Split(' ');
                    if (spDamRDCAD != null)
                    {
                        ID = spDamRDCAD[0].Split('=');
                        duLieuThep.Shape = int.Parse(ID[1]);
                        ID = spDamRDCAD[1].Split('=');
                        duLieuThep.Layer = int.Parse(ID[1]);
                        ID = spDamRDCAD[2].Split('=');
                        duLieuThep.Position = int.Parse(ID[1]);
                        ID = spDamRDCAD[3].Split('=');
                        duLieuThep.Count = int.Parse(ID[1]);
                        ID = spDamRDCAD[4].Split('=');
                        duLieuThep.Diameter = int.Parse(ID[1]);
                        ID = spDamRDCAD[5].Split('=');
                        duLieuThep.BarsPerGroup = int.Parse(ID[1]);
                        ID = spDamRDCAD[6].Split('=');
                        // Tokens 6 and 7 each hold "span,offset" after '=', e.g. "=2,250.0" gives
                        // TD1_Truc 2 and Position1Coordinate 250.
                        element = ID[1].Split(',');
                        duLieuThep.TD1_Truc = int.Parse(element[0]);
                        duLieuThep.Position1Coordinate = double.Parse(element[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[7].Split('=');
                        element = ID[1].Split(',');
                        duLieuThep.TD2_Truc = int.Parse(element[0]);
                        duLieuThep.Position2Coordinate = double.Parse(element[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[8].Split('=');
                        duLieuThep.BarKind = int.Parse(ID[1]);//Kieu thanh thep
                        ID = spDamRDCAD[9].Split('=');
                        duLieuThep.LengthType = ID[1];//Loai thep
                        ID = spDamRDCAD[10].Split('=');
                        duLieuThep.Hook1Length = double.Parse(ID[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[11].Split('=');
                        duLieuThep.Bend1Radius = double.Parse(ID[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[12].Split('=');
                        duLieuThep.Hook2Length = double.Parse(ID[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[13].Split('=');
                        duLieuThep.Bend2Radius = double.Parse(ID[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[14].Split('=');
                        duLieuThep.Angle = double.Parse(ID[1], CultureInfo.InvariantCulture);
                    }
                    tsthepdam.DLThepDuoi.Add(duLieuThep);
                }

                tDamRDCAD = streamDamRDCAD.ReadLine();
                xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                spDamRDCAD = tDamRDCAD.Split(' ');
                if (spDamRDCAD != null)
                {

                    ID = spDamRDCAD[0].Split('=');
                    tsthepdam.SoThepTren = int.Parse(ID[1]);
                }

                // Top-bar lines use the same token layout as bottom bars, except that token 14 is
                // not read. Angle therefore stays 0 for top bars, and 14 tokens are enough.
                for (int j = 0; j < tsthepdam.SoThepTren; j++)
                {
                    DuLieuThep duLieuThep = new DuLieuThep();
                    tDamRDCAD = streamDamRDCAD.ReadLine();
                    xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                    spDamRDCAD = tDamRDCAD.Split(' ');
                    if (spDamRDCAD != null)
                    {
                        ID = spDamRDCAD[0].Split('=');
                        duLieuThep.Shape = int.Parse(ID[1]);
                        ID = spDamRDCAD[1].Split('=');
                        duLieuThep.Layer = int.Parse(ID[1]);
                        ID = spDamRDCAD[2].Split('=');
                        duLieuThep.Position = int.Parse(ID[1]);
                        ID = spDamRDCAD[3].Split('=');
                        duLieuThep.Count = int.Parse(ID[1]);
                        ID = spDamRDCAD[4].Split('=');
                        duLieuThep.Diameter = int.Parse(ID[1]);
                        ID = spDamRDCAD[5].Split('=');
                        duLieuThep.BarsPerGroup = int.Parse(ID[1]);
                        ID = spDamRDCAD[6].Split('=');
                        element = ID[1].Split(',');
                        duLieuThep.TD1_Truc = int.Parse(element[0]);
                        duLieuThep.Position1Coordinate = double.Parse(element[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[7].Split('=');
                        element = ID[1].Split(',');
                        duLieuThep.TD2_Truc = int.Parse(element[0]);
                        duLieuThep.Position2Coordinate = double.Parse(element[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[8].Split('=');
                        duLieuThep.BarKind = int.Parse(ID[1]);//Kieu thanh thep
                        ID = spDamRDCAD[9].Split('=');
                        duLieuThep.LengthType = ID[1];//Loai thep
                        ID = spDamRDCAD[10].Split('=');
                        duLieuThep.Hook1Length = double.Parse(ID[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[11].Split('=');
                        duLieuThep.Bend1Radius = double.Parse(ID[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[12].Split('=');
                        duLieuThep.Hook2Length = double.Parse(ID[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[13].Split('=');
                        duLieuThep.Bend2Radius = double.Parse(ID[1], CultureInfo.InvariantCulture);


                    }
                    tsthepdam.DLThepTren.Add(duLieuThep);
                }

                tDamRDCAD = streamDamRDCAD.ReadLine();
                xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                spDamRDCAD = tDamRDCAD.Split(' ');
                if (spDamRDCAD != null)
                {

                    ID = spDamRDCAD[0].Split('=');
                    tsthepdam.SoThepDai = int.Parse(ID[1]);
                }

                // Stirrup tokens: 0 shape, 1 spacing, 2 diameter, 3 and 4 "span,offset" pairs for
                // the two ends, 5 kind. Spacing comes before diameter here, unlike the class's
                // field order.
                for (int j = 0; j < tsthepdam.SoThepDai; j++)
                {
                    DuLieuThepDai duLieuThepDai = new DuLieuThepDai();
                    tDamRDCAD = streamDamRDCAD.ReadLine();
                    xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                    spDamRDCAD = tDamRDCAD.Split(' ');
                    if (spDamRDCAD != null)
                    {
                        ID = spDamRDCAD[0].Split('=');
                        duLieuThepDai.Shape = int.Parse(ID[1]);
                        ID = spDamRDCAD[1].Split('=');
                        duLieuThepDai.Spacing = double.Parse(ID[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[2].Split('=');
                        duLieuThepDai.Diameter = int.Parse(ID[1]);
                        ID = spDamRDCAD[3].Split('=');
                        element = ID[1].Split(',');
                        duLieuThepDai.Span1Name = int.Parse(element[0]);
                        duLieuThepDai.Span1Coordinate = double.Parse(element[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[4].Split('=');
                        element = ID[1].Split(',');
                        duLieuThepDai.Span2Name = int.Parse(element[0]);
                        duLieuThepDai.Span2Coordinate = double.Parse(element[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[5].Split('=');
                        duLieuThepDai.Kind = int.Parse(ID[1]);
                    }
                    tsthepdam.DLThepDai.Add(duLieuThepDai);
                }
                tDamRDCAD = streamDamRDCAD.ReadLine();
                xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                spDamRDCAD = tDamRDCAD.Split(' ');
                if (spDamRDCAD != null)
                {

                    ID = spDamRDCAD[0].Split('=');
                    tsthepdam.SoThepCauTao = int.Parse(ID[1]);
                }


                // Side-bar tokens: 0 shape, 1 count, 2 diameter, 3 and 4 "span,offset" pairs, and
                // 5 a length type kept as text.
                for (int j = 0; j < tsthepdam.SoThepCauTao; j++)
                {
                    DuLieuThepCautao duLieuThepct = new DuLieuThepCautao();
                    tDamRDCAD = streamDamRDCAD.ReadLine();
                    xoakhoangtrang(tDamRDCAD, ref tDamRDCAD);
                    spDamRDCAD = tDamRDCAD.Split(' ');
                    if (spDamRDCAD != null)
                    {
                        ID = spDamRDCAD[0].Split('=');
                        duLieuThepct.Shape = int.Parse(ID[1]);
                        ID = spDamRDCAD[1].Split('=');
                        duLieuThepct.Count = int.Parse(ID[1]);
                        ID = spDamRDCAD[2].Split('=');
                        duLieuThepct.Diameter = int.Parse(ID[1]);
                        ID = spDamRDCAD[3].Split('=');
                        element = ID[1].Split(',');
                        duLieuThepct.Span1Name = int.Parse(element[0]);
                        duLieuThepct.Span1Coordinate = double.Parse(element[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[4].Split('=');
                        element = ID[1].Split(',');
                        duLieuThepct.Span2Name = int.Parse(element[0]);
                        duLieuThepct.Span2Coordinate = double.Parse(element[1], CultureInfo.InvariantCulture);
                        ID = spDamRDCAD[5].Split('=');
                        duLieuThepct.LengthType = ID[1];
                    }
                    tsthepdam.DLThepCauTao.Add(duLieuThepct);
                }

                // Seven lines after the side bars are discarded. Together with the two lines read
                // at the top of the next pass, this fixed count keeps the reader aligned on the
                // next beam's header.
                tDamRDCAD = streamDamRDCAD.ReadLine();
                tDamRDCAD = streamDamRDCAD.ReadLine();
                tDamRDCAD = streamDamRDCAD.ReadLine();
                tDamRDCAD = streamDamRDCAD.ReadLine();
                tDamRDCAD = streamDamRDCAD.ReadLine();
                tDamRDCAD = streamDamRDCAD.ReadLine();
                tDamRDCAD = streamDamRDCAD.ReadLine();

                // Exactly one steel set is stored per beam, and NhanDangRDcadRevit reads it as
                // TSThep[0].
                dvDam.TSThep.Add(tsthepdam);


                dsDamDocRDCAD.Add(dvDam);

            }

            //Dong file
            streamDamRDCAD.Close();
        }
        //Ve dam 
        public static void VeDamRDCAD(UIDocument uidoc)
        {
            // The order matters. Bar types exist before any lookup. The input is parsed before the
            // user is asked to pick, so a parse failure ends the command before any selection.
            // Positions are computed before anything is drawn.
            Document doc = uidoc.Document;
            // Runs its own transaction and commits it before the drawing transactions start, so
            // LayDuongKinhThepChu can find the new types.
            CreateRebarBarTypes(doc);


            //Doc du lieu dam tu file
            List<ThongSoDVDam> dsDamDocRDCAD = new List<ThongSoDVDam>();
            DocDuLieuDamRDCAD(ref dsDamDocRDCAD);

            // Shared container: NhanDangRDcadRevit fills its beam and span lists, and VeThepDam
            // reads them back.
            ThongSoToaDoDamCotRevit dsToaDoDamCotRevit = new ThongSoToaDoDamCotRevit();

            IList<FamilyInstance> DsDamRevit = new List<FamilyInstance>();
            IList<FamilyInstance> DsCotRevit = new List<FamilyInstance>();

            //Chọn dầm
            LayDoiTuongRevit(uidoc, DsDamRevit);


            // Only the first parsed beam is used. An input with zero beams makes this index throw
            // ArgumentOutOfRangeException.
            ThongSoDVDam dvDam = dsDamDocRDCAD[0];
            //Nhan dang dam tu doi tuong dc chon
            NhanDangRDcadRevit(uidoc, dsToaDoDamCotRevit, dvDam, DsDamRevit);
            VeThepDam(uidoc, dsToaDoDamCotRevit, dvDam, DsDamRevit);
        }
        private static void LayDoiTuongRevit(UIDocument uidoc, IList<FamilyInstance> DsDamRevit)
        {
            Document doc = uidoc.Document;


            uidoc.RefreshActiveView();
            // The dialog must be closed before PickObjects starts. The filter limits picking to
            // structural framing. Cancelling the pick throws OperationCanceledException, which
            // ends the command before anything is drawn.
            TaskDialog.Show("Thông báo", "Chọn các đối tượng dầm cần vẽ");

            Selection sel = uidoc.Selection;
            IList<Reference> references
            = uidoc.Selection.PickObjects(ObjectType.Element,new BeamSelectionFilter());


            foreach (Reference reference in references)
            {
                Element element = doc.GetElement(reference);

                // Repeats the filter's category test. Beams reach DsDamRevit in the order Revit
                // returns the picks, and NhanDangRDcadRevit sorts them later.
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                {

                    FamilyInstance fbeam = element as FamilyInstance;
                    DsDamRevit.Add(fbeam);

                }
            }


            uidoc.RefreshActiveView();
        }

        //Nhan dang nhip va thep RDCAD tren cac dam Revit duoc chon
        public static void NhanDangRDcadRevit(UIDocument uidoc, ThongSoToaDoDamCotRevit dsToaDoDamCotRevit, ThongSoDVDam DamRDCAD, IList<FamilyInstance> DsDamRevit)
        {
            // Computes positions in millimetres from the picked beams and the parsed beam. It
            // finds each beam's box and direction, sorts the beams along the run, lays the spans
            // end to end from 0, assigns spans to beams and stirrup zones to spans, and groups
            // bars into layers per beam. It then computes the along-beam and section coordinates
            // for every bar. Results are stored in dsToaDoDamCotRevit and in the BeamCoordinates
            // objects for VeThepDam.
            Document doc = uidoc.Document;
            // dsDam is the container's own list, so each Add below fills
            // dsToaDoDamCotRevit.DsToaDoDamRevit.
            List<BeamCoordinates> dsDam = dsToaDoDamCotRevit.DsToaDoDamRevit;

            //Lay toa do cac dam duoc chon
            foreach (FamilyInstance fbeam in DsDamRevit)
            {
                BeamCoordinates damRevit = new BeamCoordinates();
                LayToaDoDamRevit(uidoc, fbeam, damRevit);
                dsDam.Add(damRevit);
            }

            //Sap xep dam theo chieu di dam
            for (int i = 0; i < dsDam.Count - 1; i++)
            {
                // Exchange sort: for each i, any later beam whose start centre has a smaller X
                // (smaller Y for "Thang Dung") is swapped into slot i, so the list ends in
                // ascending order. For example, start X values 6000, 0, 3000 become 0, 3000, 6000.
                // The direction is read from dsDam[0] on every pass, and that slot can change
                // during the first pass. A direction other than the four names leaves the order as
                // picked.
                string kieuDiDam = dsDam[0].BeamDirection;
                if (kieuDiDam == "Nam Ngang" || kieuDiDam == "Xien Tren Xuong" || kieuDiDam == "Xien Duoi Len")
                {
                    for (int j = i + 1; j < dsDam.Count; j++)
                    {
                        if (dsDam[i].ToaDoDiemTamDau.X > dsDam[j].ToaDoDiemTamDau.X)
                        {
                            BeamCoordinates tam = dsDam[i];
                            dsDam[i] = dsDam[j];
                            dsDam[j] = tam;
                        }
                    }
                }
                if (dsDam[0].BeamDirection == "Thang Dung")
                {
                    for (int j = i + 1; j < dsDam.Count; j++)
                    {
                        if (dsDam[i].ToaDoDiemTamDau.Y > dsDam[j].ToaDoDiemTamDau.Y)
                        {
                            BeamCoordinates tam = dsDam[i];
                            dsDam[i] = dsDam[j];
                            dsDam[j] = tam;
                        }
                    }
                }
            }

            //Toa do cac nhip RDCAD
            double toaDoNhip = 0;
            // Spans are laid end to end from 0 in input order. For example, lengths 3000 and 4500
            // place the first span from 0 to 3000 and the second from 3000 to 7500.
            for (int j = 0; j < DamRDCAD.SpanCount; j++)
            {
                ThongSoNhipRDCAD nhip = new ThongSoNhipRDCAD();
                nhip.SpanName = DamRDCAD.Spans[j].index;
                nhip.StartPosition = toaDoNhip;
                nhip.EndPosition = toaDoNhip + DamRDCAD.Spans[j].SpanLength;
                toaDoNhip += DamRDCAD.Spans[j].SpanLength;
                dsToaDoDamCotRevit.dsNhipRDCAD.Add(nhip);
            }

            //Toa do tuong doi cua dam so voi dam dau tien
            double x0 = dsDam[0].ToaDoDiemTamDau.X;
            double y0 = dsDam[0].ToaDoDiemTamDau.Y;
            foreach (BeamCoordinates dam in dsDam)
            {
                // Horizontal and vertical beams use the signed X or Y difference, and sloped beams
                // use the straight-line distance, which is never negative. For example, beams from
                // X 0 to 3000 and from 3000 to 7500 get relative ranges 0–3000 and 3000–7500,
                // matching the spans.
                if (dam.BeamDirection == "Nam Ngang")
                {
                    dam.ToaDoTuongDoiDau = dam.ToaDoDiemTamDau.X - x0;
                    dam.ToaDoTuongDoiCuoi = dam.ToaDoDiemTamCuoi.X - x0;
                }
                if (dam.BeamDirection == "Thang Dung")
                {
                    dam.ToaDoTuongDoiDau = dam.ToaDoDiemTamDau.Y - y0;
                    dam.ToaDoTuongDoiCuoi = dam.ToaDoDiemTamCuoi.Y - y0;
                }
                if (dam.BeamDirection == "Xien Tren Xuong" || dam.BeamDirection == "Xien Duoi Len")
                {
                    dam.ToaDoTuongDoiDau = Math.Sqrt((dam.ToaDoDiemTamDau.X - x0) * (dam.ToaDoDiemTamDau.X - x0) + (dam.ToaDoDiemTamDau.Y - y0) * (dam.ToaDoDiemTamDau.Y - y0));
                    dam.ToaDoTuongDoiCuoi = Math.Sqrt((dam.ToaDoDiemTamCuoi.X - x0) * (dam.ToaDoDiemTamCuoi.X - x0) + (dam.ToaDoDiemTamCuoi.Y - y0) * (dam.ToaDoDiemTamCuoi.Y - y0));
                }
            }

            //Gan nhip cho tung dam
            foreach (BeamCoordinates dam in dsDam)
            {
                foreach (ThongSoNhipRDCAD nhip in dsToaDoDamCotRevit.dsNhipRDCAD)
                {
                    // A span goes to a beam when it lies within the beam's range, with 10 mm of
                    // slack at each end. For a beam from 0 to 3000, span 0–3000 passes (10 > 0 and
                    // 2990 < 3000), while span 3000–7500 fails because 7490 is not below 3000. A
                    // beam can take several spans, and a span can match no beam.
                    if (nhip.StartPosition + 10 > dam.ToaDoTuongDoiDau && nhip.EndPosition - 10 < dam.ToaDoTuongDoiCuoi)
                    {
                        dam.SpanNames.Add(nhip.SpanName);
                    }
                }
            }

            // Only the first steel set is used, which is the one the parser stores for each beam.
            ThongSoThepDam thepDam = DamRDCAD.TSThep[0];

            //Gan thep dai cho tung nhip
            foreach (ThongSoNhipRDCAD nhip in dsToaDoDamCotRevit.dsNhipRDCAD)
            {
                foreach (DuLieuThepDai dai in thepDam.DLThepDai)
                {
                    // A stirrup zone is attached only to the span named in Span1Name. Its two
                    // positions are copied unchanged, and both are measured from that span's
                    // start.
                    if (dai.Span1Name == nhip.SpanName)
                    {
                        ThongSoCotDai cotDai = new ThongSoCotDai();
                        cotDai.Shape = dai.Shape;
                        cotDai.Spacing = dai.Spacing;
                        cotDai.Diameter = dai.Diameter;
                        cotDai.Position1 = dai.Span1Coordinate;
                        cotDai.Position2 = dai.Span2Coordinate;
                        cotDai.Kind = dai.Kind;
                        nhip.TsThepDai.Add(cotDai);
                    }
                }
            }

            //Chia thep chu theo lop va thep cau tao cho tung dam
            foreach (BeamCoordinates dam in dsDam)
            {
                foreach (DuLieuThep thep in thepDam.DLThepTren)
                {
                    // A bar goes to every beam that holds the span where the bar starts
                    // (TD1_Truc); the span where it ends does not affect the choice.
                    if (dam.SpanNames.Contains(thep.TD1_Truc))
                    {
                        ThemThepVaoLop(dam.ThongSoThepTren, thep);
                    }
                }
                foreach (DuLieuThep thep in thepDam.DLThepDuoi)
                {
                    if (dam.SpanNames.Contains(thep.TD1_Truc))
                    {
                        ThemThepVaoLop(dam.ThongSoThepDuoi, thep);
                    }
                }
                foreach (DuLieuThepCautao thepCT in thepDam.DLThepCauTao)
                {
                    if (dam.SpanNames.Contains(thepCT.Span1Name))
                    {
                        // SoLuong counts matching side-bar records, not bars. Each match
                        // overwrites ThongSoThepCauTao, so with two matching records the second
                        // one's values are the ones drawn.
                        dam.ThongSoThepCauTao.SoLuong = dam.ThongSoThepCauTao.SoLuong + 1;
                        dam.ThongSoThepCauTao.ThongSoThepCauTao = thepCT;
                    }
                }
            }

            //Toa do doc dam cua cac thanh thep
            foreach (BeamCoordinates dam in dsDam)
            {
                foreach (ThongSoChiTietLop lop in dam.ThongSoThepTren)
                {
                    foreach (DuLieuThep thep in lop.TSChiTietThanh)
                    {
                        // -1 for top bars makes their end legs point down (negative Y in
                        // TinhToaDoThanh), and 1 for bottom bars makes them point up.
                        lop.TSToaDoThanh.Add(TinhToaDoThanh(dsToaDoDamCotRevit.dsNhipRDCAD, thep, -1));
                    }
                }
                foreach (ThongSoChiTietLop lop in dam.ThongSoThepDuoi)
                {
                    foreach (DuLieuThep thep in lop.TSChiTietThanh)
                    {
                        lop.TSToaDoThanh.Add(TinhToaDoThanh(dsToaDoDamCotRevit.dsNhipRDCAD, thep, 1));
                    }
                }
                if (dam.ThongSoThepCauTao.SoLuong > 0)
                {
                    DuLieuThepCautao thepCT = dam.ThongSoThepCauTao.ThongSoThepCauTao;
                    ThongSoToaDoThepChuPhang toaDoCT = dam.ThongSoThepCauTao.TSToaDoThepCauTao;
                    foreach (ThongSoNhipRDCAD nhip in dsToaDoDamCotRevit.dsNhipRDCAD)
                    {
                        if (nhip.SpanName == thepCT.Span1Name)
                        {
                            // Side bars are straight. Points 0 and 1 share the start position,
                            // points 2 and 3 share the end, and all sit at height offset 0. For
                            // example, span 1 starting at 0 with Span1Coordinate 100 gives X 100
                            // for points 0 and 1.
                            toaDoCT.XCoordinates[1] = nhip.StartPosition + thepCT.Span1Coordinate;
                            toaDoCT.YCoordinates[1] = 0;
                            toaDoCT.XCoordinates[0] = toaDoCT.XCoordinates[1];
                            toaDoCT.YCoordinates[0] = toaDoCT.YCoordinates[1];
                        }
                        if (nhip.SpanName == thepCT.Span2Name)
                        {
                            toaDoCT.XCoordinates[2] = nhip.StartPosition + thepCT.Span2Coordinate;
                            toaDoCT.YCoordinates[2] = 0;
                            toaDoCT.XCoordinates[3] = toaDoCT.XCoordinates[2];
                            toaDoCT.YCoordinates[3] = toaDoCT.YCoordinates[2];
                        }
                    }
                }
            }

            //Vi tri cac thanh thep trong mat cat dam
            foreach (BeamCoordinates dam in dsDam)
            {
                // Every beam uses a fixed allowance of 8 for the stirrup and 50 for the clear gap
                // between layers, whatever StirrupDiameter the input gives.
                int dkDai = 8;
                double kcLop = 50;
                TinhViTriThepChu(dam, dam.ThongSoThepTren, true, DamRDCAD.ChieuDayBV, dkDai, kcLop);
                TinhViTriThepChu(dam, dam.ThongSoThepDuoi, false, DamRDCAD.ChieuDayBV, dkDai, kcLop);

                if (dam.ThongSoThepCauTao.SoLuong > 0)
                {
                    DuLieuThepCautao thepCT = dam.ThongSoThepCauTao.ThongSoThepCauTao;
                    ThongSoToaDoThepChuPhang toaDoCT = dam.ThongSoThepCauTao.TSToaDoThepCauTao;
                    // Side bars split the height left after ChieuDayBV and the stirrup allowance
                    // at both faces into Count+1 equal steps. Example: height 600, ChieuDayBV 25,
                    // Count 2 leave 600 − 66 = 534, a step of 178, and bars at 33 + 178 = 211 and
                    // 33 + 356 = 389 above the bottom.
                    double chieuCaoBoTri = dam.ChieuCao - 2 * (DamRDCAD.ChieuDayBV + dkDai);
                    double kcThepCT = chieuCaoBoTri / (thepCT.Count + 1);
                    for (int j = 0; j < thepCT.Count; j++)
                    {
                        // X is ChieuDayBV + 8 + d/2 from the beam side, e.g. ChieuDayBV 25 and d
                        // 12 give 39.
                        toaDoCT.ToaDoThepCtX.Add(DamRDCAD.ChieuDayBV + dkDai + thepCT.Diameter / 2.0);
                        toaDoCT.ToaDoThepCtY.Add(DamRDCAD.ChieuDayBV + dkDai + (j + 1) * kcThepCT);
                    }
                    // Distance from the side bar at one face to its twin at the other. For
                    // example, width 300, ChieuDayBV 25 and d 12 give 300 − 2·39 = 222.
                    // VeThepChuDam draws two bars this far apart at each height.
                    toaDoCT.KCbotri = dam.BeRong - 2 * (DamRDCAD.ChieuDayBV + dkDai + thepCT.Diameter / 2.0);
                }
            }
        }

        //Them thanh thep vao lop cung so hieu, tao lop moi neu chua co
        private static void ThemThepVaoLop(List<ThongSoChiTietLop> dsLop, DuLieuThep thep)
        {
            // Adds the bar to the first layer with the same number and raises that layer's total
            // by Count × BarsPerGroup; otherwise appends a new layer. Layers stay in order of
            // first appearance, not sorted by number, and TinhViTriThepChu uses the list index as
            // the depth. So records with layers 2 then 1 put layer 2 outermost.
            foreach (ThongSoChiTietLop lop in dsLop)
            {
                if (lop.LayerNumber == thep.Layer)
                {
                    lop.TSChiTietThanh.Add(thep);
                    lop.TongSoThanhLop = lop.TongSoThanhLop + thep.Count * thep.BarsPerGroup;
                    return;
                }
            }
            ThongSoChiTietLop lopMoi = new ThongSoChiTietLop();
            lopMoi.LayerNumber = thep.Layer;
            lopMoi.TongSoThanhLop = thep.Count * thep.BarsPerGroup;
            lopMoi.TSChiTietThanh.Add(thep);
            dsLop.Add(lopMoi);
        }

        //Tinh toa do doc dam cua thanh thep, huongNeo = -1 voi thep tren, 1 voi thep duoi
        private static ThongSoToaDoThepChuPhang TinhToaDoThanh(List<ThongSoNhipRDCAD> dsNhip, DuLieuThep thep, double huongNeo)
        {
            // Builds the bar's four-point profile along the run. Point 1 is the start, point 2 the
            // end, and points 0 and 3 the tips of optional end legs; X is in run millimetres and Y
            // is the leg's offset up or down. Example: a bottom bar of kind 4 from span 1 (start
            // 0) at offset 250 to span 2 (start 3000) at offset 2750, with 300 legs, gets X = 250,
            // 250, 5750, 5750 and Y = 300, 0, 0, 300.
            ThongSoToaDoThepChuPhang toaDo = new ThongSoToaDoThepChuPhang();
            toaDo.KieuThanhThep = thep.BarKind;
            toaDo.SoHieuThanh = thep.Shape;
            toaDo.ThongSoThep = thep;
            foreach (ThongSoNhipRDCAD nhip in dsNhip)
            {
                // If no span has the named start or end, the matching points keep their default of
                // 0.
                if (nhip.SpanName == thep.TD1_Truc)
                {
                    toaDo.XCoordinates[1] = nhip.StartPosition + thep.Position1Coordinate;
                    toaDo.XCoordinates[0] = toaDo.XCoordinates[1];
                    toaDo.YCoordinates[1] = 0;
                    // Kinds 1 and 3 have no start leg; kinds 2 and 4 get a start leg of
                    // Hook1Length times huongNeo.
                    if (toaDo.KieuThanhThep == 1 || toaDo.KieuThanhThep == 3)
                    {
                        toaDo.YCoordinates[0] = 0;
                    }
                    if (toaDo.KieuThanhThep == 2 || toaDo.KieuThanhThep == 4)
                    {
                        toaDo.YCoordinates[0] = huongNeo * thep.Hook1Length;
                    }
                }
                if (nhip.SpanName == thep.TD2_Truc)
                {
                    toaDo.XCoordinates[2] = nhip.StartPosition + thep.Position2Coordinate;
                    toaDo.XCoordinates[3] = toaDo.XCoordinates[2];
                    toaDo.YCoordinates[2] = 0;
                    // Kinds 1 and 2 have no end leg; kinds 3 and 4 get an end leg of Hook2Length
                    // times huongNeo.
                    if (toaDo.KieuThanhThep == 1 || toaDo.KieuThanhThep == 2)
                    {
                        toaDo.YCoordinates[3] = 0;
                    }
                    if (toaDo.KieuThanhThep == 3 || toaDo.KieuThanhThep == 4)
                    {
                        toaDo.YCoordinates[3] = huongNeo * thep.Hook2Length;
                    }
                }
            }
            return toaDo;
        }

        //Tinh vi tri thanh thep chu trong mat cat dam
        private static void TinhViTriThepChu(BeamCoordinates dam, List<ThongSoChiTietLop> dsLop, bool laThepTren, double chieuDayBV, int dkDai, double kcLop)
        {
            // The layer index lop sets the depth from the face: each deeper layer moves in by the
            // clear gap kcLop plus one bar diameter.
            for (int lop = 0; lop < dsLop.Count; lop++)
            {
                List<ThongSoToaDoThepChuPhang> dsThanh = dsLop[lop].TSToaDoThanh;
                foreach (ThongSoToaDoThepChuPhang toaDo in dsThanh)
                {
                    int dk = toaDo.ThongSoThep.Diameter;
                    // Height is measured from the beam bottom. Example: height 500, ChieuDayBV 25,
                    // stirrup 8, d 20 put a top bar in layer 1 at 500 − 25 − 8 − 10 − 70 = 387,
                    // and a bottom bar in layer 0 at 25 + 8 + 10 = 43.
                    double toaDoY = laThepTren
                        ? dam.ChieuCao - chieuDayBV - dkDai - dk / 2.0 - lop * (kcLop + dk)
                        : chieuDayBV + dkDai + dk / 2.0 + lop * (kcLop + dk);

                    if (toaDo.ThongSoThep.Position == 1)
                    {
                        // Position 1 places the first bar at the side, and KCbotri spans the full
                        // width between the two side bar centres. For example, width 300,
                        // ChieuDayBV 25 and d 20 give X 43 and KCbotri 300 − 50 − 16 − 20 = 214.
                        toaDo.toadoX = chieuDayBV + dkDai + dk / 2.0;
                        toaDo.toadoY = toaDoY;
                        toaDo.KCbotri = dam.BeRong - 2 * chieuDayBV - 2 * dkDai - dk;
                    }
                    if (toaDo.ThongSoThep.Position == 2)
                    {
                        // Position 2 counts every bar in the same layer whose span strictly
                        // contains this bar's midpoint, including itself, and uses 4 when there
                        // are none. The width is split into soThanh − 1 equal gaps, and the bar
                        // starts one gap in from the side. Example: width 300, ChieuDayBV 25, d 20
                        // and soThanh 4 give a gap of 214/3 ≈ 71.33 and X ≈ 114.33.
                        int soThanh = 0;
                        double diemXet = (toaDo.XCoordinates[1] + toaDo.XCoordinates[2]) / 2;
                        foreach (ThongSoToaDoThepChuPhang thanh in dsThanh)
                        {
                            if (thanh.XCoordinates[1] < diemXet && diemXet < thanh.XCoordinates[2])
                            {
                                soThanh += thanh.ThongSoThep.BarsPerGroup * thanh.ThongSoThep.Count;
                            }
                        }
                        if (soThanh == 0) soThanh = 4;
                        double beRongBoTri = dam.BeRong - 2 * (chieuDayBV + dkDai) - dk;
                        double kcThanh = beRongBoTri / (soThanh - 1);
                        toaDo.toadoX = chieuDayBV + dkDai + dk / 2.0 + kcThanh;
                        toaDo.toadoY = toaDoY;
                        // Covers soThanh − 3 gaps, so the group ends one gap short of the far side
                        // bar position; with soThanh 4 this is one gap, ≈ 71.33.
                        toaDo.KCbotri = kcThanh * (soThanh - 3);
                    }
                    if (toaDo.ThongSoThep.Position == 3)
                    {
                        // Position 3 places one bar at mid-width; KCbotri 0 makes VeThepDocDam
                        // place a single bar.
                        toaDo.toadoX = dam.BeRong / 2;
                        toaDo.toadoY = toaDoY;
                        toaDo.KCbotri = 0;
                    }
                }
            }
        }

        //Khai bao ham doi tuong dam
        public class ThongSoChiTietThepCauTao
        {
            /// <summary>
            /// SoLuong is the number of matching side-bar records; the record and its coordinates
            /// are those of the last match.
            /// </summary>
            public int SoLuong;
            public DuLieuThepCautao ThongSoThepCauTao = new DuLieuThepCautao();
            public ThongSoToaDoThepChuPhang TSToaDoThepCauTao = new ThongSoToaDoThepChuPhang();
        }
        public class ThongSoChiTietLop
        {
            public int LayerNumber;
            public int TongSoThanhLop;
            /// <summary>
            /// TSChiTietThanh and TSToaDoThanh run in parallel: entry n of TSToaDoThanh is built
            /// from entry n of TSChiTietThanh. TongSoThanhLop sums Count × BarsPerGroup over the
            /// layer's records.
            /// </summary>
            public List<DuLieuThep> TSChiTietThanh = new List<DuLieuThep>();
            public List<ThongSoToaDoThepChuPhang> TSToaDoThanh = new List<ThongSoToaDoThepChuPhang>();



        }
        public class ThongSoToaDoThepChuPhang
        {
            public int SoHieuThanh;
            public int KieuThanhThep;
            /// <summary>
            /// Four profile points along the run: index 1 is the start, 2 the end, and 0 and 3 the
            /// leg tips. YCoordinates are vertical offsets from the bar's own height.
            /// </summary>
            public double[] XCoordinates = new double[4];
            public double[] YCoordinates = new double[4];
            /// <summary>
            /// Spread distance passed to the Rebar layout; 0 means a single bar.
            /// </summary>
            public double KCbotri;
            public DuLieuThep ThongSoThep = new DuLieuThep();

            //Toa do thep trong thanh thep chu phang

            public List<double> ToaDoThepCtX = new List<double>();
            /// <summary>
            /// Only side bars use these lists, with one section position per bar height.
            /// </summary>
            public List<double> ToaDoThepCtY = new List<double>();
            /// <summary>
            /// Section position measured from the beam's side face and bottom face, in millimetres.
            /// </summary>
            public double toadoX;
            public double toadoY;

        }
        public class BeamCoordinates
        {
            /// <summary>
            /// All coordinates here are in millimetres. After LayToaDoDamRevit, ToaDoDiemTamDau is
            /// the end with the smaller X (smaller Y on a tie), and ToaDoTuongDoiDau and
            /// ToaDoTuongDoiCuoi are the ends measured from the run's origin.
            /// </summary>
            public FamilyInstance DoiTuongDam;
            public double BeRong;
            public double ChieuCao;
            public XYZ ToaDoDiemTamDau;
            public XYZ ToaDoDiemTamCuoi;

            public string BeamDirection;
            public double ToaDoTuongDoiDau;
            public double ToaDoTuongDoiCuoi;
            /// <summary>
            /// Box corners in order: 0 and 1 are at the bottom on the two sides, 2 is above 1, and
            /// 3 is above 0.
            /// </summary>
            public XYZ[] ToaDoDinhDau = new XYZ[4];
            public XYZ[] ToaDoDinhCuoi = new XYZ[4];
            /// <summary>
            /// Names of the spans this beam covers, filled in NhanDangRDcadRevit and used by
            /// VeThepDaiDam.
            /// </summary>
            public List<int> SpanNames = new List<int>();

            //1 dam se chua nhieu lop thep
            public List<ThongSoChiTietLop> ThongSoThepTren = new List<ThongSoChiTietLop>();
            public List<ThongSoChiTietLop> ThongSoThepDuoi = new List<ThongSoChiTietLop>();

            //Them thep cau tao
            public ThongSoChiTietThepCauTao ThongSoThepCauTao = new ThongSoChiTietThepCauTao();

        }
        public class ThongSoCotDai
        {
            public int Shape;
            public double Spacing;
            public int Diameter;
            public double Position1;
            public double Position2;
            public int Kind;
        }

        public class ThongSoNhipRDCAD
        {
            public int SpanName;   //ten nhip trong rdcad
            /// <summary>
            /// Start and end of the span along the run, counted from 0 at the first span's start.
            /// </summary>
            public double StartPosition;
            public double EndPosition;
            /// <summary>
            /// Stirrup zones attached by Span1Name; VeThepDaiDam draws them for each beam that
            /// holds this span.
            /// </summary>
            public List<ThongSoCotDai> TsThepDai = new List<ThongSoCotDai>();
        }


        public class ThongSoToaDoDamCotRevit
        {
            /// <summary>
            /// Sorted beams; index 0 supplies the origin and direction for the whole run.
            /// </summary>
            public List<BeamCoordinates> DsToaDoDamRevit = new List<BeamCoordinates>();
            public List<ThongSoNhipRDCAD> dsNhipRDCAD = new List<ThongSoNhipRDCAD>();
        }

        //Hàm lọc đối tượng chọn
        public class BeamSelectionFilter : Autodesk.Revit.UI.Selection.ISelectionFilter
        {
            /// <summary>
            /// Lets only structural framing be picked; AllowReference returning false blocks
            /// picking faces or edges.
            /// </summary>
            public bool AllowElement(Element elem)
            {
                if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                    return true;

                return false;
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
        }
        //Xac dinh kieu di dam
        private static void TimKieuDiDam(XYZ DiemDau, XYZ DiemCuoi, ref string TruongHop)
        {
            //Ep kieu ve kieu milimet
            DiemDau = new XYZ(Util.FootToMm(DiemDau.X), Util.FootToMm(DiemDau.Y), Util.FootToMm(DiemDau.Z));

            DiemCuoi = new XYZ(Util.FootToMm(DiemCuoi.X), Util.FootToMm(DiemCuoi.Y), Util.FootToMm(DiemCuoi.Z));
            // Y is tested first, so a beam with equal end Y is "Nam Ngang" even if X also matches.
            // Equal X then gives "Thang Dung". Otherwise the slope name depends on whether the
            // start Y is above the end Y. The 0.1 tolerance applies after the FootToMm conversion.
            // Example: (0,0) to (5000,3) has neither difference below 0.1, and 0 < 3, so the
            // result is "Xien Duoi Len".
            if (Math.Abs(DiemDau.Y - DiemCuoi.Y) < 0.1)
            {
                TruongHop = "Nam Ngang";
            }
            else
            {
                if (Math.Abs(DiemDau.X - DiemCuoi.X) < 0.1)
                {
                    TruongHop = "Thang Dung";
                }
                else
                {
                    if (DiemDau.Y > DiemCuoi.Y)
                    {
                        TruongHop = "Xien Tren Xuong";
                    }
                    else
                    {
                        TruongHop = "Xien Duoi Len";
                    }
                }
            }


        }

        //Ham thay doi toa do
        private static void ThayDoiToaDo(XYZ TD1, XYZ TD2, ref XYZ DiemDau, ref XYZ DiemCuoi)
        {
            // Puts the point with the smaller X first. On equal X the smaller Y goes first, and
            // when both coordinates match TD2 comes first. For example, (5,1) and (2,9) give
            // DiemDau (2,9). The outputs are the same objects as the inputs.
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

        //Lay toa do dam tu doi tuong revit
        public static void LayToaDoDamRevit(UIDocument uidoc, FamilyInstance DoiTuong, BeamCoordinates damRevit)
        {
            // Reads width "b" and height "h" from the first parameters with those names on the
            // beam's type. It then builds the two end boxes from the location line, orders the
            // ends, and stores everything in millimetres. The location curve must be a Line;
            // otherwise the cast gives null.
            Document doc = uidoc.Document;
            if (DoiTuong.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
            {


                double rongdam = (doc.GetElement(DoiTuong.GetTypeId())).GetParameters("b").First().AsDouble();

                double caodam = (doc.GetElement(DoiTuong.GetTypeId())).GetParameters("h").First().AsDouble();

                Parameter parameterdam = DoiTuong.LookupParameter("Length");//Lay do dai tong cua dam
                double distancedam = parameterdam.AsDouble();

                Location location = DoiTuong.Location;
                LocationCurve locationcurve = location as LocationCurve;
                Curve currdam = locationcurve.Curve;
                Line line = currdam as Line;
                // yDir = Z × direction is the horizontal perpendicular to the beam; a line running
                // toward +X gives yDir pointing toward +Y.
                XYZ directiondam = line.Direction;
                XYZ normaldam = new XYZ(0, 0, 1);
                XYZ yDir = normaldam.CrossProduct(directiondam);

                XYZ startPointMarkerdam = line.GetEndPoint(0);
                XYZ endPointMarkerdam = line.GetEndPoint(1);

                XYZ newstartPointMarkerdam = new XYZ(Util.FootToMm(startPointMarkerdam.X), Util.FootToMm(startPointMarkerdam.Y), Util.FootToMm(startPointMarkerdam.Z));
                XYZ newendPointMarkerdam = new XYZ(Util.FootToMm(endPointMarkerdam.X), Util.FootToMm(endPointMarkerdam.Y), Util.FootToMm(endPointMarkerdam.Z));

                //Độ lệch với dầm thanh phụ
                Parameter dochenh = DoiTuong.LookupParameter("z Justification");
                // The "z Justification" integer sets heso, the fraction of the height that lies
                // below the location line: 0 gives 1, 1 and 2 give 0.5, and 3 gives 0. Any other
                // value leaves heso at 0.
                int LayViTriDam = dochenh.AsInteger();

                double heso = 0;
                switch (LayViTriDam)
                {
                    case 0: //Dam top
                        heso = 1;
                        break;

                    case 1: //Dam center
                    case 2: //Dam optics
                        heso = 0.5;
                        break;

                    case 3: //Danm bottom
                        heso = 0;
                        break;

                }




                // Corner 0 lies half a width toward −yDir and heso × h below the line's start; the
                // list then goes across, up, and back. With heso 1 the box hangs a full height
                // below the line, so the line runs along the top face.
                XYZ diemdau = startPointMarkerdam - yDir * rongdam / 2 - normaldam * caodam * heso;
                XYZ newdiemdau = new XYZ(Util.FootToMm(diemdau.X), Util.FootToMm(diemdau.Y), Util.FootToMm(diemdau.Z));
                List<XYZ> dinhdau = new List<XYZ> {
                diemdau,
                diemdau + yDir * rongdam,
                diemdau + yDir * rongdam+ normaldam * caodam,
                diemdau + normaldam * caodam
            };






                XYZ diemcuoi = endPointMarkerdam - yDir * rongdam / 2 - normaldam * caodam * heso;
                List<XYZ> dinhcuoi = new List<XYZ> {
                diemcuoi,
                diemcuoi + yDir * rongdam,
                diemcuoi + yDir * rongdam+ normaldam * caodam,
                diemcuoi + normaldam * caodam

            };

                //Xac dinh toa do
                XYZ TD1 = dinhdau[2];
                // The top corners (index 2) at the two ends decide which end comes first. TD1
                // differs from dinhdau[2] only when ThayDoiToaDo put the end corner first.
                XYZ TD2 = dinhcuoi[2];
                ThayDoiToaDo(dinhdau[2], dinhcuoi[2], ref TD1, ref TD2);

                // From here on every stored value is in millimetres.
                damRevit.BeRong = Util.FootToMm(rongdam);
                damRevit.ChieuCao = Util.FootToMm(caodam);
                damRevit.DoiTuongDam = DoiTuong;
                //TH2: dam có toa do diem cuoi cao hon la tiep tuc lay 2 diem này
                if (TD1 != dinhdau[2])//Khi ma 1 = 2 thi la phan biet start va end
                {
                    // When the ends are swapped, the start and end centres and the two corner sets
                    // trade places. ToaDoDiemTamDau and ToaDoDinhDau therefore always belong to
                    // the end with the smaller X (smaller Y on a tie).
                    damRevit.ToaDoDiemTamCuoi = new XYZ(Util.FootToMm(startPointMarkerdam.X), Util.FootToMm(startPointMarkerdam.Y), Util.FootToMm(startPointMarkerdam.Z));

                    damRevit.ToaDoDiemTamDau = new XYZ(Util.FootToMm(endPointMarkerdam.X), Util.FootToMm(endPointMarkerdam.Y), Util.FootToMm(endPointMarkerdam.Z));

                    //Đổi chỗ 2 điểm để phục vụ xác định thép chủ sao cho 1 thép cho thép revit, thép trên . thép dưới


                    damRevit.ToaDoDinhCuoi[0] = new XYZ(Util.FootToMm(dinhdau[0].X), Util.FootToMm(dinhdau[0].Y), Util.FootToMm(dinhdau[0].Z));
                    damRevit.ToaDoDinhCuoi[1] = new XYZ(Util.FootToMm(dinhdau[1].X), Util.FootToMm(dinhdau[1].Y), Util.FootToMm(dinhdau[1].Z));
                    damRevit.ToaDoDinhCuoi[2] = new XYZ(Util.FootToMm(dinhdau[2].X), Util.FootToMm(dinhdau[2].Y), Util.FootToMm(dinhdau[2].Z));
                    damRevit.ToaDoDinhCuoi[3] = new XYZ(Util.FootToMm(dinhdau[3].X), Util.FootToMm(dinhdau[3].Y), Util.FootToMm(dinhdau[3].Z));


                    damRevit.ToaDoDinhDau[0] = new XYZ(Util.FootToMm(dinhcuoi[0].X), Util.FootToMm(dinhcuoi[0].Y), Util.FootToMm(dinhcuoi[0].Z));
                    damRevit.ToaDoDinhDau[1] = new XYZ(Util.FootToMm(dinhcuoi[1].X), Util.FootToMm(dinhcuoi[1].Y), Util.FootToMm(dinhcuoi[1].Z));
                    damRevit.ToaDoDinhDau[2] = new XYZ(Util.FootToMm(dinhcuoi[2].X), Util.FootToMm(dinhcuoi[2].Y), Util.FootToMm(dinhcuoi[2].Z));
                    damRevit.ToaDoDinhDau[3] = new XYZ(Util.FootToMm(dinhcuoi[3].X), Util.FootToMm(dinhcuoi[3].Y), Util.FootToMm(dinhcuoi[3].Z));

                }
                else
                {
                    damRevit.ToaDoDiemTamDau = new XYZ(Util.FootToMm(startPointMarkerdam.X), Util.FootToMm(startPointMarkerdam.Y), Util.FootToMm(startPointMarkerdam.Z));
                    damRevit.ToaDoDiemTamCuoi = new XYZ(Util.FootToMm(endPointMarkerdam.X), Util.FootToMm(endPointMarkerdam.Y), Util.FootToMm(endPointMarkerdam.Z));

                    damRevit.ToaDoDinhDau[0] = new XYZ(Util.FootToMm(dinhdau[0].X), Util.FootToMm(dinhdau[0].Y), Util.FootToMm(dinhdau[0].Z));
                    damRevit.ToaDoDinhDau[1] = new XYZ(Util.FootToMm(dinhdau[1].X), Util.FootToMm(dinhdau[1].Y), Util.FootToMm(dinhdau[1].Z));
                    damRevit.ToaDoDinhDau[2] = new XYZ(Util.FootToMm(dinhdau[2].X), Util.FootToMm(dinhdau[2].Y), Util.FootToMm(dinhdau[2].Z));
                    damRevit.ToaDoDinhDau[3] = new XYZ(Util.FootToMm(dinhdau[3].X), Util.FootToMm(dinhdau[3].Y), Util.FootToMm(dinhdau[3].Z));


                    damRevit.ToaDoDinhCuoi[0] = new XYZ(Util.FootToMm(dinhcuoi[0].X), Util.FootToMm(dinhcuoi[0].Y), Util.FootToMm(dinhcuoi[0].Z));
                    damRevit.ToaDoDinhCuoi[1] = new XYZ(Util.FootToMm(dinhcuoi[1].X), Util.FootToMm(dinhcuoi[1].Y), Util.FootToMm(dinhcuoi[1].Z));
                    damRevit.ToaDoDinhCuoi[2] = new XYZ(Util.FootToMm(dinhcuoi[2].X), Util.FootToMm(dinhcuoi[2].Y), Util.FootToMm(dinhcuoi[2].Z));
                    damRevit.ToaDoDinhCuoi[3] = new XYZ(Util.FootToMm(dinhcuoi[3].X), Util.FootToMm(dinhcuoi[3].Y), Util.FootToMm(dinhcuoi[3].Z));

                }


                //Lay kieu cua dam,
                TimKieuDiDam(TD1, TD2, ref damRevit.BeamDirection);

            }

        }
        public static void LayToaDoCotRevit(UIDocument uidoc, FamilyInstance DoiTuong, BeamCoordinates damRevit)
        {

            // For a structural column, builds the four corners of a b × h rectangle around the
            // location point in millimetres. Each corner is then turned by Rotation about that
            // point using the standard 2D rotation. Example: with Rotation 90°, b 400 and h 300,
            // the bottom-left offset (−200, −150) becomes (150, −200).
            Document doc = uidoc.Document;
            if (DoiTuong.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
            {

                double rongdam = Util.FootToMm(doc.GetElement(DoiTuong.GetTypeId()).GetParameters("b").First().AsDouble());

                double caodam = Util.FootToMm(doc.GetElement(DoiTuong.GetTypeId()).GetParameters("h").First().AsDouble());

                //Xac dinh vi tri cot va goc cung
                Autodesk.Revit.DB.LocationPoint location = DoiTuong.Location as Autodesk.Revit.DB.LocationPoint;
                XYZ LocationPoint = location.Point;
                double Rotation = location.Rotation;
                List<XYZ> DinhCot = new List<XYZ>();
                //Tim toa do cac diem
                XYZ diembottomleft = new XYZ(Util.FootToMm(LocationPoint.X) - rongdam / 2, Util.FootToMm(LocationPoint.Y) - caodam / 2, Util.FootToMm(LocationPoint.Z));
                XYZ newdiembottomleft = new XYZ(Math.Cos(Rotation) * (diembottomleft.X - Util.FootToMm(LocationPoint.X)) - Math.Sin(Rotation) * (diembottomleft.Y - Util.FootToMm(LocationPoint.Y)) + Util.FootToMm(LocationPoint.X), Math.Sin(Rotation) * (diembottomleft.X - Util.FootToMm(LocationPoint.X)) + Math.Cos(Rotation) * (diembottomleft.Y - Util.FootToMm(LocationPoint.Y)) + Util.FootToMm(LocationPoint.Y), diembottomleft.Z);
                XYZ diemtopleft = new XYZ(Util.FootToMm(LocationPoint.X) - rongdam / 2, Util.FootToMm(LocationPoint.Y) + caodam / 2, Util.FootToMm(LocationPoint.Z));
                XYZ newdiemtopleft = new XYZ(Math.Cos(Rotation) * (diemtopleft.X - Util.FootToMm(LocationPoint.X)) - Math.Sin(Rotation) * (diemtopleft.Y - Util.FootToMm(LocationPoint.Y)) + Util.FootToMm(LocationPoint.X), Math.Sin(Rotation) * (diemtopleft.X - Util.FootToMm(LocationPoint.X)) + Math.Cos(Rotation) * (diemtopleft.Y - Util.FootToMm(LocationPoint.Y)) + Util.FootToMm(LocationPoint.Y), diemtopleft.Z);







                XYZ diemtopright = new XYZ(Util.FootToMm(LocationPoint.X) + rongdam / 2, Util.FootToMm(LocationPoint.Y) + caodam / 2, Util.FootToMm(LocationPoint.Z));
                XYZ newdiemtopright = new XYZ(Math.Cos(Rotation) * (diemtopright.X - Util.FootToMm(LocationPoint.X)) - Math.Sin(Rotation) * (diemtopright.Y - Util.FootToMm(LocationPoint.Y)) + Util.FootToMm(LocationPoint.X), Math.Sin(Rotation) * (diemtopright.X - Util.FootToMm(LocationPoint.X)) + Math.Cos(Rotation) * (diemtopright.Y - Util.FootToMm(LocationPoint.Y)) + Util.FootToMm(LocationPoint.Y), diemtopright.Z);







                XYZ diembottomright = new XYZ(Util.FootToMm(LocationPoint.X) + rongdam / 2, Util.FootToMm(LocationPoint.Y) - caodam / 2, Util.FootToMm(LocationPoint.Z));
                XYZ newdiembottomright = new XYZ(Math.Cos(Rotation) * (diembottomright.X - Util.FootToMm(LocationPoint.X)) - Math.Sin(Rotation) * (diembottomright.Y - Util.FootToMm(LocationPoint.Y)) + Util.FootToMm(LocationPoint.X), Math.Sin(Rotation) * (diembottomright.X - Util.FootToMm(LocationPoint.X)) + Math.Cos(Rotation) * (diembottomright.Y - Util.FootToMm(LocationPoint.Y)) + Util.FootToMm(LocationPoint.Y), diembottomright.Z);







                DinhCot.Add(newdiembottomleft);
                DinhCot.Add(newdiemtopleft);
                DinhCot.Add(newdiemtopright);
                DinhCot.Add(newdiembottomright);



            }
        }

        //Ve dam
        public static void VeThepDam(UIDocument uidoc, ThongSoToaDoDamCotRevit dsToaDoDamCotRevit, ThongSoDVDam DamRDCAD, IList<FamilyInstance> DsDamRevit)
        {

            // Main bars are drawn before stirrups. Every Rebar is created in its own transaction,
            // so bars already committed stay in place when a later one throws.
            VeThepChuDam(uidoc, dsToaDoDamCotRevit, DamRDCAD, DsDamRevit);
            //THep dai
            VeThepDaiDam(uidoc, dsToaDoDamCotRevit, DamRDCAD, DsDamRevit);



        }


        //Ve thep chu dam


        public static void VeThepChuDam(UIDocument uidoc, ThongSoToaDoDamCotRevit dsToaDoDamCotRevit, ThongSoDVDam DamRDCAD, IList<FamilyInstance> DsDamRevit)
        {
            Document doc = uidoc.Document;
            // For each beam, every top layer, bottom layer and side-bar set becomes Rebar
            // elements. Points are assembled in millimetres and converted to internal units in
            // VeThepDocDam.
            for (int i = 0; i < dsToaDoDamCotRevit.DsToaDoDamRevit.Count; i++)
            {
                // The run's origin is always the first sorted beam's start centre, because the
                // profile X values are measured from that origin.
                XYZ TamDamDau = dsToaDoDamCotRevit.DsToaDoDamRevit[0].ToaDoDiemTamDau;
                // A run along Y has its points built as for a run along X and then turned onto Y,
                // with its bar groups spread across X.
                bool thangDung = dsToaDoDamCotRevit.DsToaDoDamRevit[0].BeamDirection == "Thang Dung";



                //Ve cac lop thep tren

                for (int lop = 0; lop < dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren.Count; lop++)
                {
                    for (int vt = 0; vt < dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren[lop].TSToaDoThanh.Count; vt++)
                    {
                        RebarBarType barTypeTD = null;

                        // Looks up the bar type by the record's diameter for every bar, refreshing
                        // the cache each time. hookType stays null, so the Rebar gets no hooks.
                        LayDuongKinhThepChu(doc, dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren[lop].TSToaDoThanh[vt].ThongSoThep.Diameter, ref barTypeTD);
                        GetHookTypes(doc);
                        RebarHookType hookType = null;
                        //Ve thép rev tư các tọa độ lưu file

                        XYZ tddiem1 = new XYZ(TamDamDau.X + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren[lop].TSToaDoThanh[vt].XCoordinates[1], dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDiemTamDau.Y - dsToaDoDamCotRevit.DsToaDoDamRevit[i].BeRong / 2 + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren[lop].TSToaDoThanh[vt].toadoX, dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDinhDau[0].Z + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren[lop].TSToaDoThanh[vt].toadoY);
                        XYZ tddiem2 = new XYZ(TamDamDau.X + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren[lop].TSToaDoThanh[vt].XCoordinates[2], dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDiemTamDau.Y - dsToaDoDamCotRevit.DsToaDoDamRevit[i].BeRong / 2 + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren[lop].TSToaDoThanh[vt].toadoX, dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDinhDau[0].Z + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren[lop].TSToaDoThanh[vt].toadoY);

                        // Only "Thang Dung" runs are turned; sloped runs are laid along X like
                        // horizontal ones.
                        if (thangDung)
                        {
                            tddiem1 = DoiSangPhuongY(tddiem1, TamDamDau, dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDiemTamDau);
                            tddiem2 = DoiSangPhuongY(tddiem2, TamDamDau, dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDiemTamDau);
                        }
                        // Leg tips sit straight above or below their bar ends, offset by the
                        // profile's Y values. For example, a bottom bar with a 300 leg has tddiem3
                        // 300 above tddiem1.
                        XYZ tddiem3 = new XYZ(tddiem1.X, tddiem1.Y, tddiem1.Z + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren[lop].TSToaDoThanh[vt].YCoordinates[0]);
                        XYZ tddiem4 = new XYZ(tddiem2.X, tddiem2.Y, tddiem2.Z + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren[lop].TSToaDoThanh[vt].YCoordinates[3]);


                        int kieuthanhthep = dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren[lop].TSToaDoThanh[vt].KieuThanhThep;
                        FamilyInstance ptDam = dsToaDoDamCotRevit.DsToaDoDamRevit[i].DoiTuongDam;
                        // The bars lie in the vertical plane along the run, so the plane normal is
                        // Y for a run along X and X for a run along Y.
                        XYZ normaltd1 = thangDung ? new XYZ(1, 0, 0) : new XYZ(0, 1, 0);
                        // For example, Count 2 and BarsPerGroup 2 give 4 bars spread over KCbotri.
                        int sothanh = dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren[lop].TSToaDoThanh[vt].ThongSoThep.BarsPerGroup * dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren[lop].TSToaDoThanh[vt].ThongSoThep.Count;
                        double KCbotri = dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepTren[lop].TSToaDoThanh[vt].KCbotri;


                        //We dam
                        using (Transaction trans = new Transaction(doc))
                        {
                            trans.Start("Vẽ thép dọc dầm");
                            // The arguments are passed shifted: tddiem3, tddiem1, tddiem2 and
                            // tddiem4 become VeThepDocDam's points 1 to 4. There they run start
                            // leg tip, start, end, end leg tip.
                            VeThepDocDam(doc, ptDam, normaltd1, barTypeTD, hookType, kieuthanhthep, tddiem3, tddiem1, tddiem2, tddiem4, sothanh, KCbotri);
                            trans.Commit();
                        }
                    }
                }
                //Ve thep duoi dam
                for (int lop = 0; lop < dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi.Count; lop++)
                {
                    for (int vt = 0; vt < dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi[lop].TSToaDoThanh.Count; vt++)
                    {
                        RebarBarType barTypeTD = null;
                        LayDuongKinhThepChu(doc, dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi[lop].TSToaDoThanh[vt].ThongSoThep.Diameter, ref barTypeTD);
                        GetHookTypes(doc);
                        RebarHookType hookType = null;
                        // Built the same way as the top bars, using the bottom layer's section
                        // positions.
                        XYZ tddiem1 = new XYZ(TamDamDau.X + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi[lop].TSToaDoThanh[vt].XCoordinates[1], dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDiemTamDau.Y - dsToaDoDamCotRevit.DsToaDoDamRevit[i].BeRong / 2 + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi[lop].TSToaDoThanh[vt].toadoX, dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDinhDau[0].Z + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi[lop].TSToaDoThanh[vt].toadoY);
                        XYZ tddiem2 = new XYZ(TamDamDau.X + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi[lop].TSToaDoThanh[vt].XCoordinates[2], dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDiemTamDau.Y - dsToaDoDamCotRevit.DsToaDoDamRevit[i].BeRong / 2 + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi[lop].TSToaDoThanh[vt].toadoX, dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDinhDau[0].Z + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi[lop].TSToaDoThanh[vt].toadoY);
                        if (thangDung)
                        {
                            tddiem1 = DoiSangPhuongY(tddiem1, TamDamDau, dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDiemTamDau);
                            tddiem2 = DoiSangPhuongY(tddiem2, TamDamDau, dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDiemTamDau);
                        }
                        XYZ tddiem3 = new XYZ(tddiem1.X, tddiem1.Y, tddiem1.Z + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi[lop].TSToaDoThanh[vt].YCoordinates[0]);
                        XYZ tddiem4 = new XYZ(tddiem2.X, tddiem2.Y, tddiem2.Z + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi[lop].TSToaDoThanh[vt].YCoordinates[3]);
                        int kieuthanhthep = dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi[lop].TSToaDoThanh[vt].KieuThanhThep;
                        FamilyInstance ptDam = dsToaDoDamCotRevit.DsToaDoDamRevit[i].DoiTuongDam;
                        XYZ normaltd1 = thangDung ? new XYZ(1, 0, 0) : new XYZ(0, 1, 0);
                        int sothanh = dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi[lop].TSToaDoThanh[vt].ThongSoThep.BarsPerGroup * dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi[lop].TSToaDoThanh[vt].ThongSoThep.Count;

                        double KCbotri = dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepDuoi[lop].TSToaDoThanh[vt].KCbotri;

                        //We dam
                        using (Transaction tran = new Transaction(doc))
                        {
                            tran.Start("Vẽ thép dọc dầm");
                            VeThepDocDam(doc, ptDam, normaltd1, barTypeTD, hookType, kieuthanhthep, tddiem3, tddiem1, tddiem2, tddiem4, sothanh, KCbotri);
                            tran.Commit();
                        }
                    }
                }
                //Ve thep cau tao

                if (dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepCauTao.SoLuong > 0)
                {
                    // Side bars use one bar type, from the diameter of the last matching record.
                    // For each height in ToaDoThepCtX/Y there is one straight kind-1 bar, laid out
                    // as 2 bars KCbotri apart, one near each side face.
                    RebarBarType barTypeTD = null;
                    LayDuongKinhThepChu(doc, dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepCauTao.ThongSoThepCauTao.Diameter, ref barTypeTD);
                    GetHookTypes(doc);
                    RebarHookType hookType = null;
                    //Ve thep ct
                    for (int j = 0; j < dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepCauTao.TSToaDoThepCauTao.ToaDoThepCtX.Count; j++)
                    {
                        XYZ tddiem1 = new XYZ(TamDamDau.X + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepCauTao.TSToaDoThepCauTao.XCoordinates[1], dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDiemTamDau.Y - dsToaDoDamCotRevit.DsToaDoDamRevit[i].BeRong / 2 + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepCauTao.TSToaDoThepCauTao.ToaDoThepCtX[j], dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDinhDau[0].Z + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepCauTao.TSToaDoThepCauTao.ToaDoThepCtY[j]);
                        XYZ tddiem2 = new XYZ(TamDamDau.X + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepCauTao.TSToaDoThepCauTao.XCoordinates[2], dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDiemTamDau.Y - dsToaDoDamCotRevit.DsToaDoDamRevit[i].BeRong / 2 + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepCauTao.TSToaDoThepCauTao.ToaDoThepCtX[j], dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDinhDau[0].Z + dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepCauTao.TSToaDoThepCauTao.ToaDoThepCtY[j]);

                        if (thangDung)
                        {
                            tddiem1 = DoiSangPhuongY(tddiem1, TamDamDau, dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDiemTamDau);
                            tddiem2 = DoiSangPhuongY(tddiem2, TamDamDau, dsToaDoDamCotRevit.DsToaDoDamRevit[i].ToaDoDiemTamDau);
                        }
                        XYZ tddiem3 = new XYZ(tddiem1.X, tddiem1.Y, tddiem1.Z);
                        XYZ tddiem4 = new XYZ(tddiem2.X, tddiem2.Y, tddiem2.Z);

                        int kieuthanhthep = 1;
                        FamilyInstance ptDam = dsToaDoDamCotRevit.DsToaDoDamRevit[i].DoiTuongDam;
                        XYZ normaltd1 = thangDung ? new XYZ(1, 0, 0) : new XYZ(0, 1, 0);
                        int sothanh = 2;
                        double KCbotri = dsToaDoDamCotRevit.DsToaDoDamRevit[i].ThongSoThepCauTao.TSToaDoThepCauTao.KCbotri;
                        //We dam
                        using (Transaction trans = new Transaction(doc))
                        {
                            trans.Start("Vẽ thép dọc dầm");
                            VeThepDocDam(doc, ptDam, normaltd1, barTypeTD, hookType, kieuthanhthep, tddiem3, tddiem1, tddiem2, tddiem4, sothanh, KCbotri);
                            trans.Commit();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Turns a bar point built for a run along X onto a run along Y: the along-beam offset
        /// from TamDamDau goes on Y, the across-beam offset from the beam's centre TamDam on X.
        /// Example: (TamDamDau.X + 3000, TamDam.Y - 69) becomes (TamDam.X - 69, TamDamDau.Y + 3000).
        /// </summary>
        static XYZ DoiSangPhuongY(XYZ diem, XYZ TamDamDau, XYZ TamDam)
        {
            return new XYZ(TamDam.X + diem.Y - TamDam.Y, TamDamDau.Y + diem.X - TamDamDau.X, diem.Z);
        }

        public static void VeThepDaiDam(UIDocument uidoc, ThongSoToaDoDamCotRevit dsToaDoDamCotRevit, ThongSoDVDam DamRDCAD, IList<FamilyInstance> DsDamRevit)
        {

            // For each beam and each span it covers, draws every stirrup zone attached to that
            // span, with one transaction per zone. The run's direction and origin come from the
            // first sorted beam.
            Document doc = uidoc.Document;
            for (int i = 0; i < dsToaDoDamCotRevit.DsToaDoDamRevit.Count; i++)
            {
                XYZ TamDamDau = dsToaDoDamCotRevit.DsToaDoDamRevit[0].ToaDoDiemTamDau;
                for (int j = 0; j < dsToaDoDamCotRevit.DsToaDoDamRevit[i].SpanNames.Count; j++)
                {
                    for (int n = 0; n < dsToaDoDamCotRevit.dsNhipRDCAD.Count; n++)
                    {
                        if (dsToaDoDamCotRevit.DsToaDoDamRevit[i].SpanNames[j] == dsToaDoDamCotRevit.dsNhipRDCAD[n].SpanName)
                        {
                            for (int k = 0; k < dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai.Count; k++)
                            {

                                using (Transaction tran = new Transaction(doc))
                                {
                                    tran.Start("Vẽ thép đai dầm");
                                    //Set kiểu cốt chủ và kiểu móc.
                                    //Lấy đường kính cốt đai chuyển thành cốt theo kiểu Revit
                                    Autodesk.Revit.DB.Structure.RebarBarType barTypeCDai = null;
                                    VeThepDamRDCAD.LayDuongKinhThepChu(doc, dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Diameter, ref barTypeCDai);
                                    GetHookTypes(doc);
                                    RebarHookType hookType = null;

                                    // Only "Nam Ngang" and "Thang Dung" have branches; for sloped
                                    // runs the transaction commits with no stirrup placed.
                                    if (dsToaDoDamCotRevit.DsToaDoDamRevit[0].BeamDirection == "Nam Ngang")
                                    {
                                        // The stirrup plane runs across the beam, so its normal
                                        // points along the run: X here, and Y for a run along Y.
                                        XYZ normal = new XYZ(1, 0, 0);
                                        // Before the trims below, the zone starts at origin + span
                                        // start + Position1 along the run, and its length is
                                        // Position2 − Position1, both in millimetres.
                                        double ToaDoBatDau = TamDamDau.X + dsToaDoDamCotRevit.dsNhipRDCAD[n].StartPosition;
                                        double cdaibotridai = dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position2 - dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1;
                                        double kcdai = dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Spacing;
                                        double ToaDoBatDauThepDai = ToaDoBatDau + dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1;
                                        // Trims keep stirrups clear of the zone ends. A single
                                        // zone starts 50 in and loses 100, so 0–3000 gives start
                                        // 50 and length 2900. With several zones, the first starts
                                        // 50 in and loses 50, the second starts one spacing in and
                                        // loses two spacings, and later zones keep their start and
                                        // lose 50. Example: zones 0–750, 750–2250 and 2250–3000
                                        // with spacings 100, 200, 100 give starts 50, 950, 2250
                                        // and lengths 700, 1100, 700.
                                        if (dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai.Count == 1)
                                        {

                                            cdaibotridai = dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position2 - dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1 - 100;
                                            ToaDoBatDauThepDai = ToaDoBatDau + dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1 + 50;
                                        }
                                        else
                                        {
                                            if (k == 0)
                                            {

                                                ToaDoBatDauThepDai = ToaDoBatDau + dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1 + 50;
                                                cdaibotridai = dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position2 - dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1 - 50;
                                            }
                                            else
                                            {
                                                if (k == 1)
                                                {
                                                    cdaibotridai = dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position2 - dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1 - 2 * kcdai;
                                                    ToaDoBatDauThepDai = ToaDoBatDau + dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1 + kcdai;
                                                }
                                                else
                                                {
                                                    cdaibotridai = dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position2 - dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1 - 50;
                                                }

                                            }
                                        }

                                        VeDaiVuong(doc, dsToaDoDamCotRevit.DsToaDoDamRevit[i].DoiTuongDam, dsToaDoDamCotRevit, dsToaDoDamCotRevit.DsToaDoDamRevit[i], DamRDCAD, barTypeCDai, hookType, normal, ToaDoBatDauThepDai, cdaibotridai, kcdai);




                                    }
                                    if (dsToaDoDamCotRevit.DsToaDoDamRevit[0].BeamDirection == "Thang Dung")
                                    {
                                        XYZ normal = new XYZ(0, 1, 0);
                                        // Same trims as the horizontal branch, measured along Y.
                                        double ToaDoBatDau = TamDamDau.Y + dsToaDoDamCotRevit.dsNhipRDCAD[n].StartPosition;
                                        double cdaibotridai = dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position2 - dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1;
                                        double kcdai = dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Spacing;
                                        double ToaDoBatDauThepDai = ToaDoBatDau + dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1;
                                        if (dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai.Count == 1)
                                        {

                                            cdaibotridai = dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position2 - dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1 - 100;
                                            ToaDoBatDauThepDai = ToaDoBatDau + dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1 + 50;
                                        }
                                        else
                                        {
                                            if (k == 0)
                                            {

                                                cdaibotridai = dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position2 - dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1 - 50;
                                                ToaDoBatDauThepDai = ToaDoBatDau + dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1 + 50;
                                            }
                                            else
                                            {
                                                if (k == 1)
                                                {
                                                    cdaibotridai = dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position2 - dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1 - 2 * kcdai;
                                                    ToaDoBatDauThepDai = ToaDoBatDau + dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1 + kcdai;
                                                }
                                                else
                                                {
                                                    cdaibotridai = dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position2 - dsToaDoDamCotRevit.dsNhipRDCAD[n].TsThepDai[k].Position1 - 50;
                                                }

                                            }
                                        }
                                        VeDaiVuong(doc, dsToaDoDamCotRevit.DsToaDoDamRevit[i].DoiTuongDam, dsToaDoDamCotRevit, dsToaDoDamCotRevit.DsToaDoDamRevit[i], DamRDCAD, barTypeCDai, hookType, normal, ToaDoBatDauThepDai, cdaibotridai, kcdai);

                                    }

                                    tran.Commit();
                                }


                            }

                        }
                    }
                }
            }
        }


        //Ve dai vuong
        public static void VeDaiVuong(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.FamilyInstance ptDam, ThongSoToaDoDamCotRevit dsToaDoDamCotRevit, BeamCoordinates DsToaDoDamRevit, ThongSoDVDam DamRDCAD, Autodesk.Revit.DB.Structure.RebarBarType barTypeCDai, RebarHookType hookType, XYZ normal, double ToaDoBatDau, double cdaibotridai, double kcdai)
        {


            //Xac dinh toa do de ve thep dai vuong
            IList<Curve> curves = new List<Curve>();
            // Builds a closed loop of four lines through the box corners at the start end, each
            // corner moved by ChieuDayBV in both section directions, at the given run position. It
            // then creates the stirrup, sets its shape, and spreads it along the zone. The signs
            // move the corners inward when the location line points toward +X (or toward +Y for a
            // vertical run).
            XYZ TD1 = new XYZ(0, 0, 0);
            XYZ TD2 = new XYZ(0, 0, 0);
            XYZ TD3 = new XYZ(0, 0, 0);
            XYZ TD4 = new XYZ(0, 0, 0);
            if (DsToaDoDamRevit.BeamDirection == "Nam Ngang")
            {
                TD1 = new XYZ(Util.MmToFoot(ToaDoBatDau), Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[0].Y + DamRDCAD.ChieuDayBV), Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[0].Z + DamRDCAD.ChieuDayBV));
                TD2 = new XYZ(Util.MmToFoot(ToaDoBatDau), Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[1].Y - DamRDCAD.ChieuDayBV), Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[1].Z + DamRDCAD.ChieuDayBV));
                TD3 = new XYZ(Util.MmToFoot(ToaDoBatDau), Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[2].Y - DamRDCAD.ChieuDayBV), Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[2].Z - DamRDCAD.ChieuDayBV));
                TD4 = new XYZ(Util.MmToFoot(ToaDoBatDau), Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[3].Y + DamRDCAD.ChieuDayBV), Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[3].Z - DamRDCAD.ChieuDayBV));
            }
            if (DsToaDoDamRevit.BeamDirection == "Thang Dung")
            {
                TD1 = new XYZ(Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[0].X - DamRDCAD.ChieuDayBV), Util.MmToFoot(ToaDoBatDau), Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[0].Z + DamRDCAD.ChieuDayBV));
                TD2 = new XYZ(Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[1].X + DamRDCAD.ChieuDayBV), Util.MmToFoot(ToaDoBatDau), Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[1].Z + DamRDCAD.ChieuDayBV));
                TD3 = new XYZ(Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[2].X + DamRDCAD.ChieuDayBV), Util.MmToFoot(ToaDoBatDau), Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[2].Z - DamRDCAD.ChieuDayBV));
                TD4 = new XYZ(Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[3].X - DamRDCAD.ChieuDayBV), Util.MmToFoot(ToaDoBatDau), Util.MmToFoot(DsToaDoDamRevit.ToaDoDinhDau[3].Z - DamRDCAD.ChieuDayBV));
            }
            // The four lines run TD1→TD2→TD3→TD4 and back to TD1, which closes the loop.
            Line line1 = Line.CreateBound(TD1, TD2);
            Line line2 = Line.CreateBound(TD2, TD3);
            Line line3 = Line.CreateBound(TD3, TD4);
            Line line4 = Line.CreateBound(TD4, TD1);

            curves.Add(line1);
            curves.Add(line2);
            curves.Add(line3);
            curves.Add(line4);

            // Uses the StirrupTie style with no hooks, hosted in ptDam. The two final true values
            // let Revit reuse a matching shape or create a new one.
            Rebar rebardai = Rebar.CreateFromCurves(doc, RebarStyle.StirrupTie,
         barTypeCDai, hookType, hookType,
         ptDam, normal, curves, RebarHookOrientation.Left, RebarHookOrientation.Right, true, true);

            // The shape is found by a name containing "M_T1". If the model has none, rebarShape is
            // null and the next line throws NullReferenceException.
            RebarShape rebarShape = getRebarShape(doc, "M_T1");




            rebardai.LookupParameter("Shape").Set(rebarShape.Id);
            // Places bars no farther apart than kcdai over the length cdaibotridai, including both
            // end bars. For example, spacing 100 over 2900 gives 30 stirrups.
            rebardai.GetShapeDrivenAccessor().SetLayoutAsMaximumSpacing(Util.MmToFoot(kcdai), Util.MmToFoot(cdaibotridai), true, true, true);
        }

        //Ve thep doc
        public static void VeThepDocDam(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.FamilyInstance ptDam, XYZ normaltd1, Autodesk.Revit.DB.Structure.RebarBarType barTypeTD, RebarHookType hookType, int kieuthanhthep, XYZ tddiem1, XYZ tddiem2, XYZ tddiem3, XYZ tddiem4, int sothanh, double KCbotri)
        {
            // The points run start leg tip (tddiem1), start (tddiem2), end (tddiem3), end leg tip
            // (tddiem4). The kind picks which segments form the bar, and each chosen point is
            // converted to internal units first.
            if (kieuthanhthep == 1)
            {
                //Kieu thep thang
                //Doi ve don vi feet
                XYZ tddiemrev2 = new XYZ(Util.MmToFoot(tddiem2.X), Util.MmToFoot(tddiem2.Y), Util.MmToFoot(tddiem2.Z));
                XYZ tddiemrev3 = new XYZ(Util.MmToFoot(tddiem3.X), Util.MmToFoot(tddiem3.Y), Util.MmToFoot(tddiem3.Z));
                //Ve thep tu diem 2 den diem 3
                Line line = Line.CreateBound(tddiemrev2, tddiemrev3);
                IList<Curve> curves1 = new List<Curve>();
                curves1.Add(line);
                // Kind 1 is a single straight segment from start to end; the leg tips are ignored.
                Rebar rebartd = Rebar.CreateFromCurves(doc, RebarStyle.Standard,
                barTypeTD, hookType, hookType,
                ptDam, normaltd1, curves1, RebarHookOrientation.Right, RebarHookOrientation.Left, true, true);
                // KCbotri 0 gives one bar. Otherwise sothanh bars are spread evenly over KCbotri
                // on the normal side, first and last included; for example, 4 bars over 214 are
                // about 71.33 apart.
                if (KCbotri == 0)
                {
                    rebartd.GetShapeDrivenAccessor().SetLayoutAsSingle();
                }
                else
                {
                    rebartd.GetShapeDrivenAccessor().SetLayoutAsFixedNumber(sothanh, Util.MmToFoot(KCbotri), true, true, true);
                }
            }
            // Kind 2 adds the start leg: from the tip to the start, then from the start to the
            // end. A zero leg length makes the first segment degenerate, and Line.CreateBound
            // throws for it.
            if (kieuthanhthep == 2)
            {
                //Kieu thep neo thang
                //Doi ve don vi feet
                XYZ tddiemrev1 = new XYZ(Util.MmToFoot(tddiem1.X), Util.MmToFoot(tddiem1.Y), Util.MmToFoot(tddiem1.Z));
                XYZ tddiemrev2 = new XYZ(Util.MmToFoot(tddiem2.X), Util.MmToFoot(tddiem2.Y), Util.MmToFoot(tddiem2.Z));
                XYZ tddiemrev3 = new XYZ(Util.MmToFoot(tddiem3.X), Util.MmToFoot(tddiem3.Y), Util.MmToFoot(tddiem3.Z));
                //Ve thep tu diem 1 den diem 3
                Line line1 = Line.CreateBound(tddiemrev1, tddiemrev2);
                Line line2 = Line.CreateBound(tddiemrev2, tddiemrev3);
                IList<Curve> curves1 = new List<Curve>();
                curves1.Add(line1);
                curves1.Add(line2);


                Rebar rebartd = Rebar.CreateFromCurves(doc, RebarStyle.Standard,
                barTypeTD, hookType, hookType,
                ptDam, normaltd1, curves1, RebarHookOrientation.Right, RebarHookOrientation.Left, true, true);
                if (KCbotri == 0)
                {
                    rebartd.GetShapeDrivenAccessor().SetLayoutAsSingle();
                }
                else
                {
                    rebartd.GetShapeDrivenAccessor().SetLayoutAsFixedNumber(sothanh, Util.MmToFoot(KCbotri), true, true, true);
                }
            }
            // Kind 3 runs from start to end, then from the end to the end leg tip.
            if (kieuthanhthep == 3)
            {
                //Ve thep kep
                //Doi ve don vi feet
                XYZ tddiemrev2 = new XYZ(Util.MmToFoot(tddiem2.X), Util.MmToFoot(tddiem2.Y), Util.MmToFoot(tddiem2.Z));
                XYZ tddiemrev3 = new XYZ(Util.MmToFoot(tddiem3.X), Util.MmToFoot(tddiem3.Y), Util.MmToFoot(tddiem3.Z));
                XYZ tddiemrev4 = new XYZ(Util.MmToFoot(tddiem4.X), Util.MmToFoot(tddiem4.Y), Util.MmToFoot(tddiem4.Z));
                //Ve thep tu diem 2 den diem 4
                Line line1 = Line.CreateBound(tddiemrev2, tddiemrev3);
                Line line2 = Line.CreateBound(tddiemrev3, tddiemrev4);
                IList<Curve> curves1 = new List<Curve>();
                curves1.Add(line1);
                curves1.Add(line2);
                Rebar rebartd = Rebar.CreateFromCurves(doc, RebarStyle.Standard,
                barTypeTD, hookType, hookType,
                ptDam, normaltd1, curves1, RebarHookOrientation.Right, RebarHookOrientation.Left, true, true);
                if (KCbotri == 0)
                {
                    rebartd.GetShapeDrivenAccessor().SetLayoutAsSingle();
                }
                else
                {
                    rebartd.GetShapeDrivenAccessor().SetLayoutAsFixedNumber(sothanh, Util.MmToFoot(KCbotri), true, true, true);
                }
            }
            // Kind 4 has three segments: start tip, start, end, end tip. Both legs must have a
            // non-zero length.
            if (kieuthanhthep == 4)
            {
                //Kieu thep kep neo
                //Doi ve don vi feet
                XYZ tddiemrev1 = new XYZ(Util.MmToFoot(tddiem1.X), Util.MmToFoot(tddiem1.Y), Util.MmToFoot(tddiem1.Z));
                XYZ tddiemrev2 = new XYZ(Util.MmToFoot(tddiem2.X), Util.MmToFoot(tddiem2.Y), Util.MmToFoot(tddiem2.Z));
                XYZ tddiemrev3 = new XYZ(Util.MmToFoot(tddiem3.X), Util.MmToFoot(tddiem3.Y), Util.MmToFoot(tddiem3.Z));
                XYZ tddiemrev4 = new XYZ(Util.MmToFoot(tddiem4.X), Util.MmToFoot(tddiem4.Y), Util.MmToFoot(tddiem4.Z));


                //Ve thep tu diem 1 den diem 4
                Line line1 = Line.CreateBound(tddiemrev1, tddiemrev2);
                Line line2 = Line.CreateBound(tddiemrev2, tddiemrev3);
                Line line3 = Line.CreateBound(tddiemrev3, tddiemrev4);
                IList<Curve> curves1 = new List<Curve>();
                curves1.Add(line1);
                curves1.Add(line2);
                curves1.Add(line3);
                Rebar rebartd = Rebar.CreateFromCurves(doc, RebarStyle.Standard,
                barTypeTD, hookType, hookType,
                ptDam, normaltd1, curves1, RebarHookOrientation.Right, RebarHookOrientation.Left, true, true);
                if (KCbotri == 0)
                {
                    rebartd.GetShapeDrivenAccessor().SetLayoutAsSingle();
                }
                else
                {
                    rebartd.GetShapeDrivenAccessor().SetLayoutAsFixedNumber(sothanh, Util.MmToFoot(KCbotri), true, true, true);
                }
            }
        }
    }
}
