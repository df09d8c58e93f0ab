/*
 * Reads a column reinforcement text file from a fixed path into per-column section records, then
 * draws Revit rebar for each selected structural column. VeThepCot drives the run: it parses the
 * file, adds any missing bar types and the cover type, and hands each selected column one section
 * record to VeThepChiTietCot. That method measures the column, looks for a column and beams
 * resting on its top level, compares the two column outlines, assigns cover, then places main bars
 * (one transaction per bar) and ties (one transaction for all). File coordinates are millimetres
 * and Revit values are feet, converted through Util; m_rebarTypes and m_hookTypes are static lists
 * refreshed before lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Windows.Forms;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

using System.IO;
using System.Globalization;
namespace Vidu5
{
    /// <summary>
    /// Every method here is static except GetRebarType. The static lists m_rebarTypes and
    /// m_hookTypes are shared by all calls and hold the result of the latest collector query.
    /// </summary>
    class VeThepCotRDCAD
    {
        #region Khai bao bien
             /// <summary>
             /// Bar diameters in millimetres. CreateRebarBarTypes makes one bar type per value,
             /// named with the prefix character followed by the number. Lookups elsewhere rebuild
             /// that name from a bar's diameter, so a diameter missing here is found only if the
             /// model already has a type of that name.
             /// </summary>
             public static int[] dkthep = new int[]
            {
                6,
                8,
                10,
                12,
                14,
                16,
                18,
                20,
                22,
                25,
                28,
                32,
                36,
                40

            };
        #endregion

        #region Classes
        /// <summary>
        /// One tie from the file: four corner points, each with the row and layer it sits on.
        /// DocTextDLCot reads it as one line plus three.
        /// </summary>
        public class ThongSoChiTietThepDai
        {
            /// <summary>
            /// 0 draws a closed four-sided tie and 1 a single leg between points 0 and 1 (see
            /// BoTriThepDaiCot). The first record of a section is drawn closed whatever this holds.
            /// </summary>
            public int KieuThepDai;
            /// <summary>
            /// Tie diameter in millimetres. It selects the bar type, and DieuChinhToaDoThepCot
            /// halves it with integer division.
            /// </summary>
            public int dkthepDai;
            public int sohieuThepDai;
            /// <summary>
            /// Spacing in millimetres, read with int.Parse. BoTriThepDaiCot uses it as the maximum
            /// spacing for every record after the first.
            /// </summary>
            public double kcThepDai;
            public int[] LayerOrder = new int[4];
            /// <summary>
            /// Row index of each point, on the TTHang scale. DieuChinhToaDoThepCot tests entries 0
            /// and 1 against 1 and SoLopThepH to tell edge-row ties from inner ones.
            /// </summary>
            public int[] ThuTuHang = new int[4];
            /// <summary>
            /// Point offsets in millimetres from the section corner at minus half width and minus
            /// half height. When drawn they are measured along the model X and Y axes.
            /// </summary>
            public double[] PointX = new double[4];
            public double[] PointY = new double[4];
            /// <summary>
            /// A copy with its own points, so a shift made for one column leaves the section's
            /// record, which later columns share, as it was read.
            /// </summary>
            public ThongSoChiTietThepDai BanSao()
            {
                // MemberwiseClone shares every array with the original, so the point arrays are
                // cloned after it. LayerOrder and ThuTuHang stay shared, and DieuChinhToaDoThepCot
                // only reads them.
                ThongSoChiTietThepDai banSao = (ThongSoChiTietThepDai)MemberwiseClone();
                banSao.PointX = (double[])PointX.Clone();
                banSao.PointY = (double[])PointY.Clone();
                return banSao;
            }
        }
        /// <summary>
        /// One main bar of a section, read from a line of six numbers.
        /// </summary>
        public class ThongSoChiTietThepChu
        {
            public int dkthepChu;
            /// <summary>
            /// Millimetres from the section corner, along the width for X and along the height for
            /// Y.
            /// </summary>
            public double CoordinateX;
            public double CoordinateY;
            /// <summary>
            /// Row along the height. XacDinhToaDoThepCotTren places row 1 at Y equal to the cover
            /// and row SoLopThepH at height minus cover.
            /// </summary>
            public int TTHang;
            /// <summary>
            /// Column along the width. Column 1 sits at X equal to the cover and column SoLopThepB
            /// at width minus cover.
            /// </summary>
            public int ColumnIndex;
            /// <summary>
            /// Bar mark. TimTenThanhViTriGoc picks one mark as the reference; for splice types 2
            /// and 3, every bar carrying that mark is cut differently from the rest.
            /// </summary>
            public int BarNumber;
        }
        /// <summary>
        /// Tie settings of a section. The three spacings come from the file's second line and are
        /// the same for every section.
        /// </summary>
        public class ThongSoThepDai
        {
            public double SpacingAtColumnStart;
            public double SpacingAtMiddle;
            public double SpacingAtSplice;
            /// <summary>
            /// Height of the end zones in millimetres for the three-zone layout. DocTextDLCot
            /// leaves it at 0.
            /// </summary>
            public double ChieuCaoNoi;
            /// <summary>
            /// Layout mode for the first tie: Thep2Vung, Thep3Vung, or any other value for one
            /// uniform zone. DocTextDLCot sets BoTriDeu.
            /// </summary>
            public string KieuThepDai = "BoTriDeu";
            public List<ThongSoChiTietThepDai> dsthepdai = new List<ThongSoChiTietThepDai>();
        }
        /// <summary>
        /// Main bar grid of a section and its bars in file order.
        /// </summary>
        public class ThongSoThepChu
        {
            /// <summary>
            /// Number of rows along the height, which is the TTHang of the last row.
            /// </summary>
            public int SoLopThepH;
            /// <summary>
            /// Number of columns along the width, which is the ColumnIndex of the last column.
            /// </summary>
            public int SoLopThepB;
            public List<ThongSoChiTietThepChu> dsthepChu= new List<ThongSoChiTietThepChu>();

        }
        /// <summary>
        /// Everything needed to draw one section into one column. It holds the per-section file
        /// values, the file-wide splice settings copied into each section, and the target column
        /// that VeThepCot sets later.
        /// </summary>
        public class ThongSoDauVaoVeCot
        {
            /// <summary>
            /// Target column. Only VeThepCot fills it, just before drawing.
            /// </summary>
            public FamilyInstance ptcot;
            public int SectionType;
            /// <summary>
            /// Value 1 runs bars through the joint and cranks them into an aligned column above.
            /// Value 2 staggers splices at the floor, and any other value staggers them around
            /// mid-height (see XacDinhToaDoThanhThep).
            /// </summary>
            public int KieuNoiThep;
            /// <summary>
            /// Lap length as a multiple of bar diameter, taken from the first value after
            /// NoiThepCot. VeThepChiTietCot multiplies it by the largest main bar diameter.
            /// </summary>
            public double cdainoi;
            /// <summary>
            /// The file's Kcng value. Multiplied by a bar's diameter in millimetres, it gives the
            /// vertical gap between staggered splices.
            /// </summary>
            public double LapSpacing;
            public double vitrinoi;
            public double ChieuDaiNeoThepMai;
            /// <summary>
            /// Cover in millimetres. It is read with int.Parse, so the file must give a whole
            /// number.
            /// </summary>
            public double CoverThickness;
            public string SectionName;
            /// <summary>
            /// Section width and height in millimetres from the file. XacDinhToaDoThepCotTren uses
            /// them to turn bar coordinates into fractions of the section.
            /// </summary>
            public double BeRongCot;
            public double ChieuCaoCot;
            public ThongSoThepChu ThepChu= new ThongSoThepChu();
            public ThongSoThepDai ThepDai= new ThongSoThepDai();
        }
        /// <summary>
        /// One column named in the file, with its sections in file order. VeThepCot uses only the
        /// first section.
        /// </summary>
        public class DsCotDocText
        {
            public string ColumnName;
            public List<ThongSoDauVaoVeCot> SectionList=new List<ThongSoDauVaoVeCot>();
        }

        /// <summary>
        /// Result of comparing the current column's outline with the column above: per-edge
        /// verdicts and gaps, the deepest beam at the top level, and the upper column's bar
        /// positions.
        /// </summary>
        public class ThongSoKCCacCanh
        {
            /// <summary>
            /// True when any of the four edge pairs is KhongSongSong. In that case bars stop below
            /// the top instead of cranking into the column above.
            /// </summary>
            public bool KQTongHop;
            /// <summary>
            /// Deepest beam height in millimetres at the column's top level. It is -1 when no beam
            /// was found and stays 0 when no column lies above.
            /// </summary>
            public double ChieuCaoDamMax;
            /// <summary>
            /// Indexed by edge pair: 0 is corners 1-2, 1 is 2-3, 2 is 3-4 and 3 is 1-4. KCcanh
            /// holds the gap in millimetres for SongSong pairs and 0 otherwise.
            /// </summary>
            public string[] KQTruongHop=new string[4];
            public double[] KCcanh=new double[4];
            /// <summary>
            /// Bars of the column above in section coordinates. dsToaDoKGCotTren holds their plan
            /// points in model millimetres at the same indexes.
            /// </summary>
            public List<ThongSoChiTietThepChu> dsthepChuCotTren= new List<ThongSoChiTietThepChu>();
            public List<XYZ> dsToaDoKGCotTren = new List<XYZ>();
        }
        #endregion

        #region Ham
        /// <summary>
        /// Lists every level with its two elevations in one task dialog. The numbers are in Revit
        /// internal feet.
        /// </summary>
        static private void Getinfo_Level(Document document)
        {
            StringBuilder levels = new StringBuilder();
            int numberOfLevels = 0;
            // Get all level elements on document
            FilteredElementCollector collector = new FilteredElementCollector(document);
            ICollection<Element> collection = collector.OfClass(typeof(Level)).ToElements();

            // Go though them and collect its properties
            foreach (Element e in collection)
            {
                Level level = e as Level;
                if (null != level) // Just to make sure, that we get level element
                {
                    ++numberOfLevels; // Increase number of level elements
                                      // Collect properties of level elements
                    levels.Append("\nLevel Name: " + level.Name);
                    levels.Append("\n\tElevation: " + level.Elevation);
                    levels.Append("\n\tProject Elevation: " + level.ProjectElevation);
                }
            }

            levels.Append("\n\n There are " + numberOfLevels + " levels in the document!");

            // Show the result
            TaskDialog.Show("Revit", levels.ToString());
        }

        /// <summary>
        /// Makes a bar type for each diameter in dkthep that the model lacks, all inside one
        /// transaction it opens itself. Names already present are skipped, so a rerun adds nothing.
        /// Example: 20 gives a bar diameter of 20 mm and every bend diameter 100 mm.
        /// </summary>
        public static void CreateRebarBarTypes(Document doc)
        {
            RebarBarType rebarType = null;
            // Refreshes m_rebarTypes before the loop. dkthep has no repeated values, so the check
            // never needs to see types made inside the loop.
            GetRebarTypes(doc);
              using (Transaction t = new Transaction(doc, "Tao ĐK thep"))
                {
                    t.Start();

                    for (int i = 0; i < dkthep.Length; i++)
                    {
                        if (m_rebarTypes.Any(r => r.Name == "Փ" + dkthep[i]))
                            continue;
                        rebarType = RebarBarType.Create(doc);
                        rebarType.Name = "Փ" + dkthep[i];

                        rebarType.BarDiameter = Util.MmToFoot(dkthep[i]);
                        // Every bend diameter is five bar diameters. BoTriThepDaiCot later reads
                        // StandardHookBendDiameter back as the bend allowance for single-leg ties.
                        rebarType.MaximumBendRadius =5* rebarType.BarDiameter;
                        rebarType.StirrupTieBendDiameter =5* rebarType.BarDiameter;
                        rebarType.StandardBendDiameter =5* rebarType.BarDiameter;
                        rebarType.StandardHookBendDiameter =5* rebarType.BarDiameter;
                    }
                    t.Commit();
                }
            
        }
        
        /// <summary>
        /// Trims both ends and collapses each run of spaces to one, so Split(' ') yields no empty
        /// tokens from spaces. Example: '  a    b ' trims to 'a    b', becomes 'a  b' after one
        /// pass and 'a b' after the next. Tabs are left as they are. A null input, which is what a
        /// read past the end of the file gives, throws.
        /// </summary>
        public static void xoakhoangtrang (string test, ref string ch)
        {
            string s = test.Trim();
            while (s.IndexOf("  ") >= 0)
            {
                s = s.Replace("  ", " ");
            }
            ch = s;
        }
        /// <summary>
        /// Parses the whole file in one forward pass, so every count line must match the number of
        /// lines after it. Layout: a skipped header; a line of key=value settings; a size count, a
        /// skipped line and that many size lines; a column count. Then, for each column, a TenCot
        /// line, a block per section with its headers, counts, bar lines and tie lines, and three
        /// closing lines. Results are appended to DanhSachCotDocText, which must not be null.
        /// </summary>
        public static void DocTextDLCot(ref List<DsCotDocText> DanhSachCotDocText)
        {
            // FileMode.Open throws FileNotFoundException when the file is absent. The file is closed
            // when the method ends, even when a line fails to parse, and its decimals take a dot.
            using FileStream textFile = new FileStream("D:/COT TEST LAN 5.RDF", FileMode.Open);
            StreamReader reader = new StreamReader(textFile, Encoding.UTF8);
            ThongSoDauVaoVeCot tsvecot = new ThongSoDauVaoVeCot();
            int socau = 0;
            string Data="";
            string[] args = null;
            string[] args2 = null;
            string[] args3 = null;
            // The first line is a header and is not parsed.
            Data = reader.ReadLine();
            socau++;
            // Settings line. Each token is key=value, and keys not tested below are ignored.
            // NoiThepCot carries two comma-separated numbers: the lap multiple, then its position.
            Data = reader.ReadLine();
            socau++;
            xoakhoangtrang(Data, ref Data);
            args = null;
            args = Data.Split(' ');
            double KcDaiDauCot = 0;
            double KcDaiGiuaCot = 0;
            double KcDaiViTriNoi = 0;
            int KieuNoiThep =1;
            double Kcng = 0;
            double cdainoi = 0;
            double vitrinoi = 0;
            double ChieuDaiNeoThepMai = 0;
            if (args != null)
            {
                for (int i = 0; i < args.Count(); i++)
                {
                    args2 = null;
                    args2 = args[i].Split('=');
                    // Keys are matched exactly and case-sensitively. If a key appears twice, its
                    // last value is kept.
                    if (args2[0] == "KCdai1")
                    {
                        KcDaiDauCot = double.Parse(args2[1], CultureInfo.InvariantCulture);
                    }
                    if (args2[0] == "KCdai2")
                    {
                        KcDaiGiuaCot = double.Parse(args2[1], CultureInfo.InvariantCulture);
                    }
                    if (args2[0] == "KCdai3")
                    {
                        KcDaiViTriNoi = double.Parse(args2[1], CultureInfo.InvariantCulture);
                    }
                    if (args2[0] == "KieuNoiThep")
                    {
                        // Integer fields go through int.Parse with the current culture and must
                        // not contain a decimal point.
                        KieuNoiThep = int.Parse(args2[1]);
                    }
                    if (args2[0] == "Kcng")
                    {
                        Kcng = double.Parse(args2[1], CultureInfo.InvariantCulture);
                    }
                    if (args2[0] == "NoiThepCot")
                    {
                        args3 = args2[1].Split(',');
                        cdainoi = double.Parse(args3[0], CultureInfo.InvariantCulture);
                        vitrinoi = double.Parse(args3[1], CultureInfo.InvariantCulture);
                    }
                    if (args2[0] == "Lucm")
                    {
                        ChieuDaiNeoThepMai = double.Parse(args2[1], CultureInfo.InvariantCulture);
                    }

                }
            }
            
            Data = reader.ReadLine();
            socau++;
            xoakhoangtrang(Data, ref Data);
            args = null;
            args = Data.Split('=');
            // Number of sections per column. The size lines it counts are read past without
            // keeping their tokens, and each column later reads this many section blocks.
            int so_ktcot = int.Parse(args[1]);
            // Skipped line between the size count and the size lines.
            Data = reader.ReadLine();
            socau++;
            for (int i1 = 0; i1 < so_ktcot; i1++)
            {
                Data = reader.ReadLine();
                socau++;
                args = null;
                xoakhoangtrang(Data, ref Data);
                args = Data.Split(' ');
            }
            Data = reader.ReadLine();
            socau++;
            xoakhoangtrang(Data, ref Data);
            args = null;
            args = Data.Split('=');
            // Number of column blocks that follow.
            int sl_cot = int.Parse(args[1]);
            for (int i1 = 0; i1 < sl_cot; i1++)
            {
                DsCotDocText dscotall = new DsCotDocText();
                Data = reader.ReadLine();
                socau++;
                xoakhoangtrang(Data, ref Data);
                args = null;
                args = Data.Split(' ');
                if (args != null)
                {
                    for (int i = 0; i < args.Count(); i++)
                    {
                        args2 = null;
                        args2 = args[i].Split('=');
                        // Only TenCot is taken from the column header line. ColumnName stays null
                        // if it is absent.
                        if (args2[0] == "TenCot")
                        {
                            dscotall.ColumnName = args2[1];
                        }
                    }
                }
                ThongSoDauVaoVeCot dscot = null;
                for (int i3 = 0; i3 < so_ktcot; i3++)
                {
                    dscot = new ThongSoDauVaoVeCot();
                    Data = reader.ReadLine();
                    socau++;
                    xoakhoangtrang(Data, ref Data);
                    args = null;
                    args = Data.Split(' ');
                    // The section name is the second space-separated token of its header line.
                    dscot.SectionName = args[1];
                    Data = reader.ReadLine();
                    socau++;
                    xoakhoangtrang(Data, ref Data);
                    args = null;
                    args = Data.Split(' ');
                    if (args != null)
                    {
                        for (int i = 0; i < args.Count(); i++)
                        {
                            args2 = null;
                            args2 = args[i].Split('=');
                            // Section type, then width and height in millimetres. The width and
                            // height later scale bar positions for the column above.
                            if (args2[0] == "KieuMC")
                            {
                                dscot.SectionType = int.Parse(args2[1]);
                            }
                            if (args2[0] == "RongMC")
                            {
                                dscot.BeRongCot = double.Parse(args2[1], CultureInfo.InvariantCulture);
                            }
                            if (args2[0] == "CaoMC")
                            {
                                dscot.ChieuCaoCot = double.Parse(args2[1], CultureInfo.InvariantCulture);
                            }

                        }
                    }
                    Data = reader.ReadLine();
                    socau++;
                    xoakhoangtrang(Data, ref Data);
                    args = null;
                    args = Data.Split(' ');
                    if (args != null)
                    {
                        for (int i = 0; i < args.Count(); i++)
                        {
                            args2 = null;
                            args2 = args[i].Split('=');
                            // Row and column counts of the bar grid. Row 1, column 1 and these
                            // counts mark the edge bars that later get cover-based positions.
                            if (args2[0] == "SoLopThepH")
                            {
                                dscot.ThepChu.SoLopThepH = int.Parse(args2[1]);
                            }
                            if (args2[0] == "SoLopThepB")
                            {
                                dscot.ThepChu.SoLopThepB = int.Parse(args2[1]);
                            }
                            if (args2[0] == "LopBaoVe")
                            {
                                dscot.CoverThickness = int.Parse(args2[1]);
                            }

                        }
                    }

                    Data = reader.ReadLine();
                    socau++;
                    xoakhoangtrang(Data, ref Data);
                    args = null;
                    args = Data.Split('=');
                    // Main bar count. A header line follows and is skipped before the bar lines.
                    int sothepchu = int.Parse(args[1]);
                    Data = reader.ReadLine();
                    socau++;
                    if (sothepchu > 0)
                    {
                        for (int i = 0; i < sothepchu; i++)
                        {
                            ThongSoChiTietThepChu thepChukt = new ThongSoChiTietThepChu();
                            Data = reader.ReadLine();
                            socau++;
                            xoakhoangtrang(Data, ref Data);
                            args = null;
                            args = Data.Split(' ');
                            if (args != null)
                            {
                                // Bar line order: row, column, X, Y, diameter, bar mark.
                                thepChukt.TTHang = int.Parse(args[0]);
                                thepChukt.ColumnIndex = int.Parse(args[1]);
                                thepChukt.CoordinateX = double.Parse(args[2], CultureInfo.InvariantCulture);
                                thepChukt.CoordinateY = double.Parse(args[3], CultureInfo.InvariantCulture);
                                thepChukt.dkthepChu = int.Parse(args[4]);
                                thepChukt.BarNumber = int.Parse(args[5]);
                            }
                            dscot.ThepChu.dsthepChu.Add(thepChukt);
                        }
                    }
                    Data = reader.ReadLine();
                    socau++;
                    xoakhoangtrang(Data, ref Data);
                    args = null;
                    args = Data.Split('=');
                    // Tie count. After a skipped header line, each tie takes four lines.
                    int soThepDai = int.Parse(args[1]);
                    Data = reader.ReadLine();
                    socau++;
                    if (soThepDai > 0)
                    {
                        for (int i = 0; i < soThepDai; i++)
                        {
                            ThongSoChiTietThepDai thepDaikt = new ThongSoChiTietThepDai();
                            Data = reader.ReadLine();
                            socau++;
                            xoakhoangtrang(Data, ref Data);
                            args = null;
                            args = Data.Split(' ');
                            // First tie line: type, layer, row, diameter, mark, spacing, then X
                            // and Y of point 0. The spacing goes through int.Parse, so it must be
                            // a whole number.
                            thepDaikt.KieuThepDai = int.Parse(args[0]);
                            thepDaikt.LayerOrder[0] = int.Parse(args[1]);
                            thepDaikt.ThuTuHang[0] = int.Parse(args[2]);
                            thepDaikt.dkthepDai = int.Parse(args[3]);
                            thepDaikt.sohieuThepDai = int.Parse(args[4]);
                            thepDaikt.kcThepDai = int.Parse(args[5]);
                            thepDaikt.PointX[0] = double.Parse(args[6], CultureInfo.InvariantCulture);
                            thepDaikt.PointY[0] = double.Parse(args[7], CultureInfo.InvariantCulture);
                            // Points 1 to 3 follow on one line each, as layer, row, X, Y.
                            Data = reader.ReadLine();
                            socau++;
                            xoakhoangtrang(Data, ref Data);
                            args = null;
                            args = Data.Split(' ');
                            thepDaikt.LayerOrder[1] = int.Parse(args[0]);
                            thepDaikt.ThuTuHang[1] = int.Parse(args[1]);
                            thepDaikt.PointX[1] = double.Parse(args[2], CultureInfo.InvariantCulture);
                            thepDaikt.PointY[1] = double.Parse(args[3], CultureInfo.InvariantCulture);
                            Data = reader.ReadLine();
                            socau++;
                            xoakhoangtrang(Data, ref Data);
                            args = null;
                            args = Data.Split(' ');
                            thepDaikt.LayerOrder[2] = int.Parse(args[0]);
                            thepDaikt.ThuTuHang[2] = int.Parse(args[1]);
                            thepDaikt.PointX[2] = double.Parse(args[2], CultureInfo.InvariantCulture);
                            thepDaikt.PointY[2] = double.Parse(args[3], CultureInfo.InvariantCulture);
                            Data = reader.ReadLine();
                            socau++;
                            xoakhoangtrang(Data, ref Data);
                            args = null;
                            args = Data.Split(' ');
                            thepDaikt.LayerOrder[3] = int.Parse(args[0]);
                            thepDaikt.ThuTuHang[3] = int.Parse(args[1]);
                            thepDaikt.PointX[3] = double.Parse(args[2], CultureInfo.InvariantCulture);
                            thepDaikt.PointY[3] = double.Parse(args[3], CultureInfo.InvariantCulture);
                            dscot.ThepDai.dsthepdai.Add(thepDaikt);
                        }
                    }

                    // File-wide settings from the second line are copied into every section, so
                    // each section record is complete on its own.
                    dscot.LapSpacing = Kcng;
                    dscot.KieuNoiThep = KieuNoiThep;
                    dscot.vitrinoi = vitrinoi;
                    dscot.cdainoi = cdainoi;
                    dscot.ChieuDaiNeoThepMai = ChieuDaiNeoThepMai;
                    dscot.ThepDai.SpacingAtColumnStart= KcDaiDauCot;
                    dscot.ThepDai.SpacingAtMiddle= KcDaiGiuaCot;
                    dscot.ThepDai.SpacingAtSplice= KcDaiViTriNoi;
                    dscot.ThepDai.KieuThepDai = "BoTriDeu";
                    dscotall.SectionList.Add(dscot);
                }
                // Three lines close each column block and are skipped.
                Data = reader.ReadLine();
                socau++;
                Data = reader.ReadLine();
                socau++;
                Data = reader.ReadLine();
                socau++;
                DanhSachCotDocText.Add(dscotall);
            }
            reader.Close();
        }
        /// <summary>
        /// Returns the first rebar shape, in collector order, whose name contains rebaname, or null
        /// when none does. A longer name that contains the text also matches.
        /// </summary>
        static RebarShape getRebarShape(Document doc, string rebaname)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc)
                    .OfClass(typeof(RebarShape));
            IList<Element> collection = collector.ToElements();
            foreach (Element item in collection)
            {
                RebarShape rebarshape = item as RebarShape;
                if (rebarshape.Name.Contains(rebaname))
                    return rebarshape;
            }
            return null;
        }
        /// <summary>
        /// Same substring lookup for bar types. LayDuongKinhThepChu, CreateRebarBarTypes and
        /// BoTriThepDaiCot match bar types by exact name instead.
        /// </summary>
        RebarBarType GetRebarType(Document doc, string rebaname)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc)
                .OfClass(typeof(RebarBarType));
            IList<Element> collection = collector.ToElements();
            foreach (Element item in collection)
            {
                RebarBarType rebartype = item as RebarBarType;
                if(rebartype.Name.Contains(rebaname))
                    return rebartype;
            }
            return null;
        }
        /// <summary>
        /// Replaces m_hookTypes with every hook type in the model and reports whether there is at
        /// least one. The callers here ignore the result.
        /// </summary>
        static bool GetHookTypes(Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(RebarHookType));

            m_hookTypes = collector.Cast<RebarHookType>().ToList();

            return (0 < m_hookTypes.Count);
        }
        /// <summary>
        /// Replaces m_rebarTypes with every bar type in the model. CreateRebarBarTypes and
        /// LayDuongKinhThepChu call it so that their lookups see the current model.
        /// </summary>
        static bool GetRebarTypes(Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(RebarBarType));

            m_rebarTypes = collector.Cast<RebarBarType>().ToList();

            return (0 < m_rebarTypes.Count);
        }
        /// <summary>
        /// These are snapshots, not live views: they change only when GetRebarTypes or GetHookTypes
        /// runs.
        /// </summary>
        public static List<RebarBarType> m_rebarTypes = new List<RebarBarType>();
        public static List<RebarHookType> m_hookTypes = new List<RebarHookType>();
        /// <summary>
        /// Makes a cover type of the given name and thickness in millimetres, unless one of that
        /// name already exists. It opens its own transaction, so it must be called with none open.
        /// </summary>
        static void TaoLopBaoVe(Document doc, string TenLopBV, double ChieudayLopBV)
        {
            bool daCoLopBV = new FilteredElementCollector(doc).OfClass(typeof(RebarCoverType))
                .Any(item => item.Name == TenLopBV);
            if (daCoLopBV)
                return;
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Tao lop BV: " + TenLopBV);

                // Create the cover type
                RebarCoverType coverType = RebarCoverType.Create(doc, TenLopBV, Util.MmToFoot(ChieudayLopBV));

                transaction.Commit();
            }

        }
        /// <summary>
        /// Sets all three cover parameters of ele to the named cover type, inside its own
        /// transaction. GanLopBaoVe does the same inside the caller's transaction.
        /// </summary>
        static void GanLopBaoVeDocLap(Document doc, Element ele, string TenLopBV)
        {
            FilteredElementCollector collector =
                new FilteredElementCollector(doc).OfClass(typeof(RebarCoverType));

            IList<Element> collection = collector.ToElements();

            RebarCoverType coverType = null;
            // The loop keeps the last cover type with that name. coverType stays null when no type
            // has it, and reading its Id then throws.
            foreach (Element item in collection)
            {

                if (item.Name == TenLopBV)
                {
                    coverType = item as RebarCoverType;
                }
            }
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Gan lop bao ve");
                // LookupParameter finds a parameter by name and returns null when ele has none of
                // that name. Read-only parameters are left unchanged.
                if (!ele.LookupParameter("Rebar Cover - Top Face").IsReadOnly)
                {
                    ele.LookupParameter("Rebar Cover - Top Face").Set(coverType.Id);

                }
                if (!ele.LookupParameter("Rebar Cover - Bottom Face").IsReadOnly)
                {
                    ele.LookupParameter("Rebar Cover - Bottom Face").Set(coverType.Id);
                }
                if (!ele.LookupParameter("Rebar Cover - Other Faces").IsReadOnly)
                {
                    ele.LookupParameter("Rebar Cover - Other Faces").Set(coverType.Id);
                }
                transaction.Commit();
            }

        }
        /// <summary>
        /// Same assignment as GanLopBaoVeDocLap but without a transaction, so the caller must have
        /// one started, as VeThepChiTietCot does.
        /// </summary>
        static void GanLopBaoVe(Document doc, Element ele, string TenLopBV)
        {
            FilteredElementCollector collector =
                new FilteredElementCollector(doc).OfClass(typeof(RebarCoverType));

            IList<Element> collection = collector.ToElements();

            RebarCoverType coverType = null;
            foreach (Element item in collection)
            {

                if (item.Name == TenLopBV)
                {
                    coverType = item as RebarCoverType;
                }
            }
                if (!ele.LookupParameter("Rebar Cover - Top Face").IsReadOnly)
                {
                    ele.LookupParameter("Rebar Cover - Top Face").Set(coverType.Id);

                }
                if (!ele.LookupParameter("Rebar Cover - Bottom Face").IsReadOnly)
                {
                    ele.LookupParameter("Rebar Cover - Bottom Face").Set(coverType.Id);
                }
                if (!ele.LookupParameter("Rebar Cover - Other Faces").IsReadOnly)
                {
                    ele.LookupParameter("Rebar Cover - Other Faces").Set(coverType.Id);
                }

        }
        /// <summary>
        /// Refreshes m_rebarTypes and returns through kieuthep the bar type named with the prefix
        /// and dkthep. When nothing matches, kieuthep keeps the value passed in, which the callers
        /// pass as null. Used for both main bars and ties.
        /// </summary>
        static void LayDuongKinhThepChu(Document doc,int dkthep, ref RebarBarType kieuthep)
        {
            GetRebarTypes(doc);
            foreach (RebarBarType rebarType in m_rebarTypes)
            {
                if (rebarType.Name == "Փ" + dkthep)
                {
                    kieuthep= rebarType;
                    break;
                }

            }
        }
        /// <summary>
        /// Entry point: reads the file, prepares bar and cover types, then draws each selected
        /// structural column. The first column the collector returns gets the first section of the
        /// file's first column; every later one gets the first section of the second column.
        /// Selecting more than one column therefore needs at least two column blocks in the file.
        /// </summary>
        static public void VeThepCot(UIDocument uidoc)
        {

            Document doc = uidoc.Document;
            #region Tao Kieu Dkthep
            List<DsCotDocText> DanhSachCotDocText = new List<DsCotDocText>();
            // The file is read before the model is touched, so a parse failure leaves the model
            // unchanged.
            DocTextDLCot(ref DanhSachCotDocText);
            CreateRebarBarTypes(doc);
            // A 10 mm cover under the name that GanLopBaoVe looks up later. The LopBaoVe value
            // from the file is not used for this type.
            TaoLopBaoVe(doc, "LopBVthepCot", 10);
            #endregion
            ICollection<ElementId> selectedIds = uidoc.Selection.GetElementIds();
            #region Sap xep tu cac cot duoi vao trong list
            // Only selected elements that are structural column instances pass; other selected
            // elements are ignored.
            FilteredElementCollector collectorsatecot = new FilteredElementCollector(doc, selectedIds)
            .WhereElementIsNotElementType().OfCategory(BuiltInCategory.OST_StructuralColumns);
            int dem = 0;
            foreach (FamilyInstance cot in collectorsatecot)
            {
                ThongSoDauVaoVeCot dscot;

                // Later columns share one section record. ptcot is overwritten before each draw,
                // and each draw finishes before the next assignment.
                if (dem == 0)
                {
                    dscot = DanhSachCotDocText[0].SectionList[0];
                    dscot.ptcot = cot;
                }
                else
                {
                    dscot = DanhSachCotDocText[1].SectionList[0];
                    dscot.ptcot = cot;
                }
                VeThepChiTietCot(uidoc, dscot);
                dem++;
            }
            #endregion
        }
        /// <summary>
        /// Classifies two plan edges, Diem1-Diem2 and Diem3-Diem4, as TrungNhau (same line),
        /// SongSong (parallel) or KhongSongSong, using 0.1 tolerances in the points' units. For
        /// SongSong it also returns the distance from Diem3 to the first edge's line; otherwise
        /// that result is 0. Only X and Y are read.
        /// </summary>
        static public void XetViTriTuongQuanToaDoCacCanh(XYZ Diem1, XYZ Diem2, XYZ Diem3, XYZ Diem4, ref string KQTruongHop, ref double KhoangCachHaiDuong)
        {
            KhoangCachHaiDuong = 0;
            // Edge 1 runs parallel to the X axis. The edges agree only if edge 2 does too, and
            // they coincide when both lie at the same Y.
            if ((Math.Abs(Diem2.Y - Diem1.Y)) < 0.1)
            {
                if ((Math.Abs(Diem4.Y - Diem3.Y)) < 0.1)
                {
                    double ChieuDai = Diem1.Y;
                    double ChieuDai2 = Diem3.Y;
                    if (Math.Abs(ChieuDai - ChieuDai2) < 0.1)
                    {
                        KQTruongHop = "TrungNhau";
                    }
                    else
                    {
                        KQTruongHop = "SongSong";
                    }

                }
                else
                {
                    KQTruongHop = "KhongSongSong";
                }
            }
            else
            {
                // Otherwise each edge is written as X = slope * Y + intercept, where slope is
                // dX/dY and the intercept is the X where the line meets Y = 0. Equal slopes mean
                // parallel; equal intercepts as well mean the same line. An edge 2 parallel to X
                // gives a huge or infinite slope and lands in KhongSongSong.
                double HeSocanh1 = (Diem2.X - Diem1.X) / (Diem2.Y - Diem1.Y);
                double HeSoTda1 = Diem1.X - ((Diem2.X - Diem1.X) / (Diem2.Y - Diem1.Y)) * Diem1.Y;
                double HeSocanh2 = (Diem4.X - Diem3.X) / (Diem4.Y - Diem3.Y);
                double HeSoTda2 = Diem3.X - ((Diem4.X - Diem3.X) / (Diem4.Y - Diem3.Y)) * Diem3.Y;
                if (Math.Abs(HeSocanh1-HeSocanh2)<0.1)
                {
                    if (Math.Abs(HeSoTda1 - HeSoTda2) < 0.1)
                    {
                        KQTruongHop = "TrungNhau";
                    }
                    else
                    {
                        KQTruongHop = "SongSong";
                    }
                }
                else
                {
                    KQTruongHop = "KhongSongSong";
                }
            }
            if (KQTruongHop== "SongSong")
            {
                // Heron's formula on the triangle Diem1, Diem2, Diem3: a is the edge length and
                // 2S/a is the height from Diem3. Example: Diem1 (0,0), Diem2 (0,400) and Diem3
                // (50,0) give a 400, b 50, c 403.1, S 10000 and a gap of 50.
                double a = Math.Sqrt((Diem1.X - Diem2.X) * (Diem1.X - Diem2.X) + (Diem1.Y - Diem2.Y) * (Diem1.Y - Diem2.Y));
                double b = Math.Sqrt((Diem1.X - Diem3.X) * (Diem1.X - Diem3.X) + (Diem1.Y - Diem3.Y) * (Diem1.Y - Diem3.Y));
                double c = Math.Sqrt((Diem2.X - Diem3.X) * (Diem2.X - Diem3.X) + (Diem2.Y - Diem3.Y) * (Diem2.Y - Diem3.Y));
                double p = (a+b+c)/2;
                double S = Math.Sqrt(p*(p-a)*(p - b) * (p - c));
                KhoangCachHaiDuong = 2 * S / a;
            }
        }

        /// <summary>
        /// Builds the four plan corners of the current column and of the column above in model
        /// millimetres, each rotated by its column's location rotation. It runs
        /// XetViTriTuongQuanToaDoCacCanh on each matching edge pair. When no pair is KhongSongSong,
        /// it also maps this section's bars onto the column above through XacDinhToaDoThepCotTren.
        /// Results go into ThongSoKhoangCach.
        /// </summary>
        static public void SoSanhCotTrenVaCotDuoi(Document doc, ThongSoDauVaoVeCot tsvecot, FamilyInstance ptcot, FamilyInstance ptcotPhiaTren, ref ThongSoKCCacCanh ThongSoKhoangCach)
        {
            // Lay Thong so cot duoi
            double bcot = Util.FootToMm(doc.GetElement(ptcot.GetTypeId()).GetParameters("b")[0].AsDouble()); //a phuong trung tam qua
            double hcot = Util.FootToMm(doc.GetElement(ptcot.GetTypeId()).GetParameters("h")[0].AsDouble());//b
            LocationPoint columnLocationPoint = ptcot.Location as LocationPoint;
            XYZ origin = columnLocationPoint.Point;
            double GocXoay1 = columnLocationPoint.Rotation;
            // Tao danh sach Diem 4 goc Cot duoi trong he truc toa do thuc
            List<XYZ> diem = new List<XYZ>();

            // XYZ serves here only as a number triple in millimetres. Corners before rotation,
            // relative to the location point, are lower-left, upper-left, upper-right,
            // lower-right; Z is only carried along.
            XYZ Dem1 = new XYZ(Util.FootToMm(origin.X) - bcot / 2, Util.FootToMm(origin.Y) - hcot / 2, Util.FootToMm(origin.Z));
            XYZ Dem2 = new XYZ(Util.FootToMm(origin.X) - bcot / 2, Util.FootToMm(origin.Y) + hcot / 2, Util.FootToMm(origin.Z));
            XYZ Dem3 = new XYZ(Util.FootToMm(origin.X) + bcot / 2, Util.FootToMm(origin.Y) + hcot / 2, Util.FootToMm(origin.Z));
            XYZ Dem4 = new XYZ(Util.FootToMm(origin.X) + bcot / 2, Util.FootToMm(origin.Y) - hcot / 2, Util.FootToMm(origin.Z));
            // Plane rotation about the location point: x' = dx cos r - dy sin r and y' = dx sin r
            // + dy cos r. Example: r of 90 degrees takes the offset (-b/2, -h/2) to (h/2, -b/2).
            XYZ Dem1pt = new XYZ(((Dem1.X - Util.FootToMm(origin.X)) * Math.Cos(GocXoay1) - (Dem1.Y - Util.FootToMm(origin.Y)) * Math.Sin(GocXoay1)) + Util.FootToMm(origin.X), ((Dem1.X - Util.FootToMm(origin.X)) * Math.Sin(GocXoay1) + (Dem1.Y - Util.FootToMm(origin.Y)) * Math.Cos(GocXoay1)) + Util.FootToMm(origin.Y), Dem1.Z);
            XYZ Dem2pt = new XYZ(((Dem2.X - Util.FootToMm(origin.X)) * Math.Cos(GocXoay1) - (Dem2.Y - Util.FootToMm(origin.Y)) * Math.Sin(GocXoay1)) + Util.FootToMm(origin.X), ((Dem2.X - Util.FootToMm(origin.X)) * Math.Sin(GocXoay1) + (Dem2.Y - Util.FootToMm(origin.Y)) * Math.Cos(GocXoay1)) + Util.FootToMm(origin.Y), Dem2.Z);
            XYZ Dem3pt = new XYZ(((Dem3.X - Util.FootToMm(origin.X)) * Math.Cos(GocXoay1) - (Dem3.Y - Util.FootToMm(origin.Y)) * Math.Sin(GocXoay1)) + Util.FootToMm(origin.X), ((Dem3.X - Util.FootToMm(origin.X)) * Math.Sin(GocXoay1) + (Dem3.Y - Util.FootToMm(origin.Y)) * Math.Cos(GocXoay1)) + Util.FootToMm(origin.Y), Dem3.Z);
            XYZ Dem4pt = new XYZ(((Dem4.X - Util.FootToMm(origin.X)) * Math.Cos(GocXoay1) - (Dem4.Y - Util.FootToMm(origin.Y)) * Math.Sin(GocXoay1)) + Util.FootToMm(origin.X), ((Dem4.X - Util.FootToMm(origin.X)) * Math.Sin(GocXoay1) + (Dem4.Y - Util.FootToMm(origin.Y)) * Math.Cos(GocXoay1)) + Util.FootToMm(origin.Y), Dem4.Z);
            diem.Add(Dem1pt);// Diem 1
            diem.Add(Dem2pt);// Diem 2
            diem.Add(Dem3pt);// Diem 3
            diem.Add(Dem4pt);// Diem 4
                             // Lay thong so Cot tren
            double bcot2 = Util.FootToMm(doc.GetElement(ptcotPhiaTren.GetTypeId()).GetParameters("b")[0].AsDouble()); //a phuong trung tam qua
            double hcot2 = Util.FootToMm(doc.GetElement(ptcotPhiaTren.GetTypeId()).GetParameters("h")[0].AsDouble());//b
            LocationPoint columnLocationPoint2 = ptcotPhiaTren.Location as LocationPoint;
            XYZ origin2 = columnLocationPoint2.Point;
            //Lay do cao cot phia tren
            Parameter Level_Bottom2 = ptcotPhiaTren.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
            ElementId levelBottomId2 = Level_Bottom2.AsElementId();
            Level BaseLevel2 = doc.GetElement(levelBottomId2) as Level;
            double BaseOffsetValue2 = BaseLevel2.ProjectElevation;
            origin2 = new XYZ(origin2.X, origin2.Y, (origin2.Z + BaseOffsetValue2));
            double GocXoay = columnLocationPoint2.Rotation;
            // Tao danh sach Diem 4 goc Cot tren truoc xoay

            List<XYZ> diem2 = new List<XYZ>();
            XYZ Dem1dt = new XYZ(Util.FootToMm(origin2.X) - bcot2 / 2, Util.FootToMm(origin2.Y) - hcot2 / 2, Util.FootToMm(origin2.Z));
            XYZ Dem2dt = new XYZ(Util.FootToMm(origin2.X) - bcot2 / 2, Util.FootToMm(origin2.Y) + hcot2 / 2, Util.FootToMm(origin2.Z));
            XYZ Dem3dt = new XYZ(Util.FootToMm(origin2.X) + bcot2 / 2, Util.FootToMm(origin2.Y) + hcot2 / 2, Util.FootToMm(origin2.Z));
            XYZ Dem4dt = new XYZ(Util.FootToMm(origin2.X) + bcot2 / 2, Util.FootToMm(origin2.Y) - hcot2 / 2, Util.FootToMm(origin2.Z));
            XYZ Dem1dtpt = new XYZ(((Dem1dt.X - Util.FootToMm(origin2.X)) * Math.Cos(GocXoay) - (Dem1dt.Y - Util.FootToMm(origin2.Y)) * Math.Sin(GocXoay)) + Util.FootToMm(origin2.X), ((Dem1dt.X - Util.FootToMm(origin2.X)) * Math.Sin(GocXoay) + (Dem1dt.Y - Util.FootToMm(origin2.Y)) * Math.Cos(GocXoay)) + Util.FootToMm(origin2.Y), Dem1dt.Z);
            XYZ Dem2dtpt = new XYZ(((Dem2dt.X - Util.FootToMm(origin2.X)) * Math.Cos(GocXoay) - (Dem2dt.Y - Util.FootToMm(origin2.Y)) * Math.Sin(GocXoay)) + Util.FootToMm(origin2.X), ((Dem2dt.X - Util.FootToMm(origin2.X)) * Math.Sin(GocXoay) + (Dem2dt.Y - Util.FootToMm(origin2.Y)) * Math.Cos(GocXoay)) + Util.FootToMm(origin2.Y), Dem2dt.Z);
            XYZ Dem3dtpt = new XYZ(((Dem3dt.X - Util.FootToMm(origin2.X)) * Math.Cos(GocXoay) - (Dem3dt.Y - Util.FootToMm(origin2.Y)) * Math.Sin(GocXoay)) + Util.FootToMm(origin2.X), ((Dem3dt.X - Util.FootToMm(origin2.X)) * Math.Sin(GocXoay) + (Dem3dt.Y - Util.FootToMm(origin2.Y)) * Math.Cos(GocXoay)) + Util.FootToMm(origin2.Y), Dem4dt.Z);
            XYZ Dem4dtpt = new XYZ(((Dem4dt.X - Util.FootToMm(origin2.X)) * Math.Cos(GocXoay) - (Dem4dt.Y - Util.FootToMm(origin2.Y)) * Math.Sin(GocXoay)) + Util.FootToMm(origin2.X), ((Dem4dt.X - Util.FootToMm(origin2.X)) * Math.Sin(GocXoay) + (Dem4dt.Y - Util.FootToMm(origin2.Y)) * Math.Cos(GocXoay)) + Util.FootToMm(origin2.Y), Dem3dt.Z);
            diem2.Add(Dem1dtpt);
            diem2.Add(Dem2dtpt);
            diem2.Add(Dem3dtpt);
            diem2.Add(Dem4dtpt);

            // XetTruongHop

            XetViTriTuongQuanToaDoCacCanh(Dem1pt, Dem2pt, Dem1dtpt, Dem2dtpt, ref ThongSoKhoangCach.KQTruongHop[0], ref ThongSoKhoangCach.KCcanh[0]);
            XetViTriTuongQuanToaDoCacCanh(Dem2pt, Dem3pt, Dem2dtpt, Dem3dtpt, ref ThongSoKhoangCach.KQTruongHop[1], ref ThongSoKhoangCach.KCcanh[1]);
            XetViTriTuongQuanToaDoCacCanh(Dem3pt, Dem4pt, Dem3dtpt, Dem4dtpt, ref ThongSoKhoangCach.KQTruongHop[2], ref ThongSoKhoangCach.KCcanh[2]);
            XetViTriTuongQuanToaDoCacCanh(Dem1pt, Dem4pt, Dem1dtpt, Dem4dtpt, ref ThongSoKhoangCach.KQTruongHop[3], ref ThongSoKhoangCach.KCcanh[3]);
            // KQTongHop starts false and turns true for any KhongSongSong pair. TrungNhau and
            // SongSong both count as aligned.
            ThongSoKhoangCach.KQTongHop = false;
            if (ThongSoKhoangCach.KQTruongHop[0] == "KhongSongSong")
                ThongSoKhoangCach.KQTongHop = true;
            if (ThongSoKhoangCach.KQTruongHop[1] == "KhongSongSong")
                ThongSoKhoangCach.KQTongHop = true;
            if (ThongSoKhoangCach.KQTruongHop[2] == "KhongSongSong")
                ThongSoKhoangCach.KQTongHop = true;
            if (ThongSoKhoangCach.KQTruongHop[3] == "KhongSongSong")
                ThongSoKhoangCach.KQTongHop = true;
            //Them Lam thep cot tren
            if (!ThongSoKhoangCach.KQTongHop)
            {
                // For misaligned columns the bar mapping is skipped and both lists stay empty;
                // XacDinhToaDoThanhThep does not read them in that case.
                XacDinhToaDoThepCotTren(tsvecot, origin2, bcot2, hcot2, GocXoay, ref ThongSoKhoangCach.dsthepChuCotTren,ref ThongSoKhoangCach.dsToaDoKGCotTren);
            }
        }

        /// <summary>
        /// Returns through origin the location point raised by the base level elevation, in feet,
        /// and through Lcot the top level elevation minus the base level elevation. Column offsets
        /// are not read: a column from a level at 0 to one at 3.6 m gets 3.6 m.
        /// </summary>
        static public void TinhToanChieuDaiCot(Document doc, FamilyInstance ptcot, ref XYZ origin, ref double Lcot)
        {
            LocationPoint columnLocationPoint = ptcot.Location as LocationPoint;
            Parameter Level_Bottom = ptcot.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
            ElementId levelBottomId = Level_Bottom.AsElementId();
            Level BaseLevel = doc.GetElement(levelBottomId) as Level;
            double BaseOffsetValue = BaseLevel.ProjectElevation;
            Parameter Level_Top = ptcot.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
            ElementId levelTopId = Level_Top.AsElementId();
            Level TopLevel = doc.GetElement(levelTopId) as Level;
            double TopOffsetValue = TopLevel.ProjectElevation;
            Lcot = TopOffsetValue - BaseOffsetValue;
            origin = columnLocationPoint.Point;
            origin = new XYZ(origin.X, origin.Y, (origin.Z + BaseOffsetValue));
        }

        /// <summary>
        /// Returns through leveltangtren the level that follows the column's base level in
        /// collector order, matched by name, and through leveltangduoi the base level itself. If
        /// the base level comes last, both are the base level. The order is the collector's; levels
        /// are not sorted by elevation here.
        /// </summary>
        static public void TimLevelTangTren(Document doc, FamilyInstance ptcot, ref Level leveltangtren, ref Level leveltangduoi)
        {
            FilteredElementCollector collectorlevel = new FilteredElementCollector(doc);
            ICollection<Element> collectionlevel = collectorlevel.OfClass(typeof(Level)).ToElements();
            Parameter Level_Bottom = ptcot.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
            ElementId levelBottomId = Level_Bottom.AsElementId();
            Level BaseLevel = doc.GetElement(levelBottomId) as Level;
            int dem = 0;
            bool BienDem = false;
            leveltangtren=BaseLevel;
            leveltangduoi=BaseLevel;
            foreach (Element e in collectionlevel)
            {
                Level level = e as Level;
                if (e.Name==BaseLevel.Name)
                {
                    dem++;
                }
                // dem becomes 1 when the base level is seen, and BienDem turns true on that same
                // pass, so this test succeeds one element later.
                if (dem==1& BienDem==true)
                {
                    leveltangtren = level;
                    break;
                }
                if (dem==1)
                {
                    BienDem=true;
                }

            }
        }

        /// <summary>
        /// Among row 1 bars, returns through SHthanh the mark of the bar with the smallest X; among
        /// equal X values the first wins. With no row 1 bar, SHthanh keeps its passed value.
        /// Example: row 1 bars at X 40 (mark 3) and X 260 (mark 4) give 3.
        /// </summary>
        static public void TimTenThanhViTriGoc(ThongSoDauVaoVeCot tsvecot,ref int SHthanh)
        {
            double ToaDoMau=0;
            int dem = 0;
            for (int i = 0; i < tsvecot.ThepChu.dsthepChu.Count; i++)
            {
                if (tsvecot.ThepChu.dsthepChu[i].TTHang==1)
                {
                    if (dem==0)
                    {
                        ToaDoMau = tsvecot.ThepChu.dsthepChu[i].CoordinateX;
                        SHthanh = tsvecot.ThepChu.dsthepChu[i].BarNumber;
                        dem++;
                    }
                    else
                    {
                        if (ToaDoMau> tsvecot.ThepChu.dsthepChu[i].CoordinateX)
                        {
                            ToaDoMau = tsvecot.ThepChu.dsthepChu[i].CoordinateX;
                            SHthanh = tsvecot.ThepChu.dsthepChu[i].BarNumber;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Copies each bar of the current section into the column above. X and Y are first taken as
        /// fractions of this section's file width and height, then edge bars are pinned to the
        /// cover and inner bars are scaled. The plan points are then built as for the current
        /// column and rotated by the upper column's rotation. Example: X 150 in a 300 mm section
        /// maps to 200 in a 400 mm upper column.
        /// </summary>
        static public void XacDinhToaDoThepCotTren(ThongSoDauVaoVeCot tsvecot, XYZ originCotTren, double BeRongCotTren, double ChieuCaoCotTren, double GocXoayCotTren, ref List<ThongSoChiTietThepChu> dsthepChuCotTren, ref List<XYZ> dsToaDoKGCotTren)
        {
            #region Xac Dinh Toa Do
            //Tính khoảng cách với chiều cao của BeRongCot
            for (int j = 0; j < tsvecot.ThepChu.dsthepChu.Count; j++)
            {
                double a = 0;
                double b = 0;
                // a and b are fractions of the section. A zero width or height in the file makes
                // them infinite or NaN.
                a = tsvecot.ThepChu.dsthepChu[j].CoordinateX / tsvecot.BeRongCot;
                b = tsvecot.ThepChu.dsthepChu[j].CoordinateY / tsvecot.ChieuCaoCot;
                ThongSoChiTietThepChu thepchu = new ThongSoChiTietThepChu();
                // Rows 1 and SoLopThepH take Y at the cover from the near or far face. The column
                // branches below then set X and may replace Y.
                if (tsvecot.ThepChu.dsthepChu[j].TTHang == 1)
                {
                    thepchu.CoordinateX = a * BeRongCotTren;
                    thepchu.CoordinateY = tsvecot.CoverThickness;
                    thepchu.dkthepChu= tsvecot.ThepChu.dsthepChu[j].dkthepChu;
                    thepchu.BarNumber= tsvecot.ThepChu.dsthepChu[j].BarNumber;
                    thepchu.ColumnIndex = tsvecot.ThepChu.dsthepChu[j].ColumnIndex;
                    thepchu.TTHang = tsvecot.ThepChu.dsthepChu[j].TTHang;
                }
                if (tsvecot.ThepChu.dsthepChu[j].TTHang == tsvecot.ThepChu.SoLopThepH)
                {
                    thepchu.CoordinateX = a * BeRongCotTren;
                    thepchu.CoordinateY = ChieuCaoCotTren - tsvecot.CoverThickness;
                    thepchu.dkthepChu = tsvecot.ThepChu.dsthepChu[j].dkthepChu;
                    thepchu.BarNumber = tsvecot.ThepChu.dsthepChu[j].BarNumber;
                    thepchu.ColumnIndex = tsvecot.ThepChu.dsthepChu[j].ColumnIndex;
                    thepchu.TTHang = tsvecot.ThepChu.dsthepChu[j].TTHang;
                }
                // Columns 1 and SoLopThepB take X at the cover. Corner bars keep the Y set above;
                // bars on other rows scale Y.
                if (tsvecot.ThepChu.dsthepChu[j].ColumnIndex == 1)
                {
                    if(tsvecot.ThepChu.dsthepChu[j].TTHang == 1 || tsvecot.ThepChu.dsthepChu[j].TTHang == tsvecot.ThepChu.SoLopThepH)
                    {
                        thepchu.CoordinateX = tsvecot.CoverThickness;
                        thepchu.dkthepChu = tsvecot.ThepChu.dsthepChu[j].dkthepChu;
                        thepchu.BarNumber = tsvecot.ThepChu.dsthepChu[j].BarNumber;
                        thepchu.ColumnIndex = tsvecot.ThepChu.dsthepChu[j].ColumnIndex;
                        thepchu.TTHang = tsvecot.ThepChu.dsthepChu[j].TTHang;
                    }
                    else
                    {
                        thepchu.CoordinateX = tsvecot.CoverThickness;
                        thepchu.CoordinateY = b * ChieuCaoCotTren;
                        thepchu.dkthepChu = tsvecot.ThepChu.dsthepChu[j].dkthepChu;
                        thepchu.BarNumber = tsvecot.ThepChu.dsthepChu[j].BarNumber;
                        thepchu.ColumnIndex = tsvecot.ThepChu.dsthepChu[j].ColumnIndex;
                        thepchu.TTHang = tsvecot.ThepChu.dsthepChu[j].TTHang;
                    }
                }
                else if (tsvecot.ThepChu.dsthepChu[j].ColumnIndex == tsvecot.ThepChu.SoLopThepB)
                {
                    if (tsvecot.ThepChu.dsthepChu[j].TTHang == 1 || tsvecot.ThepChu.dsthepChu[j].TTHang == tsvecot.ThepChu.SoLopThepH)
                    {
                        thepchu.CoordinateX = BeRongCotTren - tsvecot.CoverThickness;
                        thepchu.dkthepChu = tsvecot.ThepChu.dsthepChu[j].dkthepChu;
                        thepchu.BarNumber = tsvecot.ThepChu.dsthepChu[j].BarNumber;
                        thepchu.ColumnIndex = tsvecot.ThepChu.dsthepChu[j].ColumnIndex;
                        thepchu.TTHang = tsvecot.ThepChu.dsthepChu[j].TTHang;
                    }
                    else
                    {
                        thepchu.CoordinateX = BeRongCotTren - tsvecot.CoverThickness;
                        thepchu.CoordinateY = b * ChieuCaoCotTren;
                        thepchu.dkthepChu = tsvecot.ThepChu.dsthepChu[j].dkthepChu;
                        thepchu.BarNumber = tsvecot.ThepChu.dsthepChu[j].BarNumber;
                        thepchu.ColumnIndex = tsvecot.ThepChu.dsthepChu[j].ColumnIndex;
                        thepchu.TTHang = tsvecot.ThepChu.dsthepChu[j].TTHang;
                    }
                }
                else
                {
                    // Bars in neither edge column scale both X and Y, which replaces any edge-row
                    // Y set above with the scaled value.
                    thepchu.CoordinateX = a * BeRongCotTren;
                    thepchu.CoordinateY = b * ChieuCaoCotTren;
                    thepchu.dkthepChu = tsvecot.ThepChu.dsthepChu[j].dkthepChu;
                    thepchu.BarNumber = tsvecot.ThepChu.dsthepChu[j].BarNumber;
                    thepchu.ColumnIndex = tsvecot.ThepChu.dsthepChu[j].ColumnIndex;
                    thepchu.TTHang = tsvecot.ThepChu.dsthepChu[j].TTHang;
                }
                // The list is appended to, so it must start empty for its indexes to match the bar
                // order.
                dsthepChuCotTren.Add(thepchu);
            }
            #endregion

            #region ThanhThepCot Moi
            // Tinh Toa Do Moi
            if (dsthepChuCotTren != null)
            {
                XYZ origincotmoi = new XYZ(Util.FootToMm(originCotTren.X), Util.FootToMm(originCotTren.Y), Util.FootToMm(originCotTren.Z));
                for (int i = 0; i < dsthepChuCotTren.Count; i++)
                {
                    // Offset from the upper column's corner at minus half width and minus half
                    // height, in millimetres, before rotation about its origin.
                    XYZ tddiemtu1 = new XYZ(origincotmoi.X - BeRongCotTren / 2 + dsthepChuCotTren[i].CoordinateX, origincotmoi.Y - ChieuCaoCotTren / 2 + dsthepChuCotTren[i].CoordinateY, Util.FootToMm(originCotTren.Z));
                    XYZ tddiemtu2 = new XYZ(((tddiemtu1.X - origincotmoi.X) * Math.Cos(GocXoayCotTren) - (tddiemtu1.Y - origincotmoi.Y) * Math.Sin(GocXoayCotTren)) + origincotmoi.X, ((tddiemtu1.X - origincotmoi.X) * Math.Sin(GocXoayCotTren) + (tddiemtu1.Y - origincotmoi.Y) * Math.Cos(GocXoayCotTren)) + origincotmoi.Y, tddiemtu1.Z);
                    dsToaDoKGCotTren.Add( tddiemtu2);
                }
            }
            #endregion
        }

        /// <summary>
        /// Computes, in model millimetres, the four points of one main bar for the splice type in
        /// tsvecot.KieuNoiThep. tddiem1 is the bottom and tddiem2 the top of the straight run;
        /// tddiem3 and tddiem4 either equal tddiem2 or form a crank and lap into the column above.
        /// origin, bcot, hcot, Lcot and cdainoi arrive in feet, bar offsets and htangtren in
        /// millimetres. The plan position is the section corner plus the bar's X and Y.
        /// </summary>
        static public void XacDinhToaDoThanhThep(Document doc, 
            FamilyInstance ptcot, XYZ origin, double bcot, double hcot, double lopbv, double Lcot, double cdainoi, 
            ThongSoDauVaoVeCot tsvecot, ThongSoChiTietThepChu dsthepChu, 
            int SHthepGoc, double htangtren , FamilyInstance ptcotPhiaTren, ref ThongSoKCCacCanh ThongSoKhoangCach,
            ref XYZ tddiem1, ref XYZ tddiem2, ref XYZ tddiem3, ref XYZ tddiem4)
        {
            if (tsvecot.KieuNoiThep == 1)
            {
                if (ptcotPhiaTren==null)
                {
                    // With no column above, the bar runs from the column's origin to its top plus
                    // one lap length.
                    double cdainoimm = Util.FootToMm(cdainoi);
                    tddiem1 = new XYZ(Util.FootToMm(origin.X) - Util.FootToMm(0.5 * bcot) + dsthepChu.CoordinateX, Util.FootToMm(origin.Y) - Util.FootToMm(0.5 * hcot) + dsthepChu.CoordinateY, Util.FootToMm(origin.Z));
                    tddiem2 = new XYZ(Util.FootToMm(origin.X) - Util.FootToMm(0.5 * bcot) + dsthepChu.CoordinateX, Util.FootToMm(origin.Y) - Util.FootToMm(0.5 * hcot) + dsthepChu.CoordinateY, Util.FootToMm(origin.Z) + Util.FootToMm(Lcot) + cdainoimm);
                    tddiem3 = tddiem2;
                    tddiem4 = tddiem2;
                }
                else
                {
                    #region Xet Toa do Mop khi ko song song
                    // With an aligned column above, the bar stops one beam depth below the top
                    // (200 mm when no beam was found). It then moves to the matching upper bar at
                    // that column's base and runs up one lap. Example: Lcot 3600 mm and a 500 mm
                    // beam put tddiem2 3100 above the origin.
                    if (!ThongSoKhoangCach.KQTongHop)
                    {
                        double ChieuCaoDamCanBot = 0;
                        if (ThongSoKhoangCach.ChieuCaoDamMax <= 0)
                        {
                            ChieuCaoDamCanBot = 200;
                        }
                        else
                        {
                            ChieuCaoDamCanBot = ThongSoKhoangCach.ChieuCaoDamMax;
                        }
                        double cdainoimm = Util.FootToMm(cdainoi);
                        tddiem1 = new XYZ(Util.FootToMm(origin.X) - Util.FootToMm(0.5 * bcot) + dsthepChu.CoordinateX, Util.FootToMm(origin.Y) - Util.FootToMm(0.5 * hcot) + dsthepChu.CoordinateY, Util.FootToMm(origin.Z));
                        tddiem2 = new XYZ(Util.FootToMm(origin.X) - Util.FootToMm(0.5 * bcot) + dsthepChu.CoordinateX, Util.FootToMm(origin.Y) - Util.FootToMm(0.5 * hcot) + dsthepChu.CoordinateY, Util.FootToMm(origin.Z) + Util.FootToMm(Lcot) - (ChieuCaoDamCanBot));
                        int StToadokgct = 0;
                        // The matching upper bar has the same ColumnIndex and TTHang. With no
                        // match, the first upper bar is used.
                        for (int i = 0; i < ThongSoKhoangCach.dsthepChuCotTren.Count; i++)
                        {
                            if (ThongSoKhoangCach.dsthepChuCotTren[i].ColumnIndex == dsthepChu.ColumnIndex && ThongSoKhoangCach.dsthepChuCotTren[i].TTHang == dsthepChu.TTHang)
                            {
                                StToadokgct = i;
                                break;
                            }
                        }
                        tddiem3 = new XYZ(ThongSoKhoangCach.dsToaDoKGCotTren[StToadokgct].X, ThongSoKhoangCach.dsToaDoKGCotTren[StToadokgct].Y, ThongSoKhoangCach.dsToaDoKGCotTren[StToadokgct].Z);
                        tddiem4 = new XYZ(ThongSoKhoangCach.dsToaDoKGCotTren[StToadokgct].X, ThongSoKhoangCach.dsToaDoKGCotTren[StToadokgct].Y, ThongSoKhoangCach.dsToaDoKGCotTren[StToadokgct].Z + cdainoimm);
                    }
                    #endregion

                    else
                    {
                        // With a misaligned column above there is no crank, and the bar stops one
                        // cover below the top.
                        double cdainoimm = -tsvecot.CoverThickness;
                        tddiem1 = new XYZ(Util.FootToMm(origin.X) - Util.FootToMm(0.5 * bcot) + dsthepChu.CoordinateX, Util.FootToMm(origin.Y) - Util.FootToMm(0.5 * hcot) + dsthepChu.CoordinateY, Util.FootToMm(origin.Z));
                        tddiem2 = new XYZ(Util.FootToMm(origin.X) - Util.FootToMm(0.5 * bcot) + dsthepChu.CoordinateX, Util.FootToMm(origin.Y) - Util.FootToMm(0.5 * hcot) + dsthepChu.CoordinateY, Util.FootToMm(origin.Z) + Util.FootToMm(Lcot) + cdainoimm);
                        tddiem3 = tddiem2;
                        tddiem4 = tddiem2;
                    }
                }
            }
            else if (tsvecot.KieuNoiThep == 2)
            {
                // Splice type 2: the reference bar runs from the origin to one lap above the top.
                // Other bars start lap + LapSpacing * diameter above the origin and end that much
                // above the reference bar's top. Example: lap 600, LapSpacing 10, diameter 20,
                // Lcot 3600 give reference 0 to 4200 and others 800 to 5000. With no column above,
                // both stop one cover below the top.
                if (dsthepChu.BarNumber == SHthepGoc) //SoHieu 1 thanh trai goc
                {
                    double ChieuDaiLuuLai = 0;
                    if (ptcotPhiaTren == null)
                    {
                        ChieuDaiLuuLai = -tsvecot.CoverThickness;
                    }
                    else
                    {
                        ChieuDaiLuuLai = Util.FootToMm(cdainoi);
                    }
                    tddiem1 = new XYZ(Util.FootToMm(origin.X) - Util.FootToMm(0.5 * bcot) + dsthepChu.CoordinateX, Util.FootToMm(origin.Y) - Util.FootToMm(0.5 * hcot) + dsthepChu.CoordinateY, Util.FootToMm(origin.Z));
                    tddiem2 = new XYZ(Util.FootToMm(origin.X) - Util.FootToMm(0.5 * bcot) + dsthepChu.CoordinateX, Util.FootToMm(origin.Y) - Util.FootToMm(0.5 * hcot) + dsthepChu.CoordinateY, Util.FootToMm(origin.Z) + Util.FootToMm(Lcot) + ChieuDaiLuuLai);
                    tddiem3 = tddiem2;
                    tddiem4 = tddiem2;

                }
                else //SoHieu 2 thanh phải goc
                {
                    double ChieuDaiDauNut = 0;
                    if (ptcotPhiaTren == null)
                    {
                        ChieuDaiDauNut = -tsvecot.CoverThickness;
                    }
                    else
                    {
                        ChieuDaiDauNut = 2 * Util.FootToMm(cdainoi) + tsvecot.LapSpacing * dsthepChu.dkthepChu;
                    }
                    tddiem1 = new XYZ(Util.FootToMm(origin.X) - Util.FootToMm(0.5 * bcot) + dsthepChu.CoordinateX, Util.FootToMm(origin.Y) - Util.FootToMm(0.5 * hcot) + dsthepChu.CoordinateY, Util.FootToMm(origin.Z) + Util.FootToMm(cdainoi) + tsvecot.LapSpacing * dsthepChu.dkthepChu);
                    tddiem2 = new XYZ(Util.FootToMm(origin.X) - Util.FootToMm(0.5 * bcot) + dsthepChu.CoordinateX, Util.FootToMm(origin.Y) - Util.FootToMm(0.5 * hcot) + dsthepChu.CoordinateY, Util.FootToMm(origin.Z) + Util.FootToMm(Lcot) + ChieuDaiDauNut);
                    tddiem3 = tddiem2;
                    tddiem4 = tddiem2;
                }
            }
            else
            {
                // Any other splice type places the splices around mid-height, with s = LapSpacing
                // * diameter. The reference bar starts at Lcot/2 - s/2 - lap and, with a column
                // above, ends at top + htangtren/2 - s/2. Other bars start at Lcot/2 + s/2 and end
                // at top + htangtren/2 + s/2 + lap. Example: Lcot and htangtren 3600, lap 600, s
                // 200 give reference 1100 to 5300 and others 1900 to 6100. htangtren is 0 unless
                // the type is 3.
                if (dsthepChu.BarNumber == SHthepGoc) //SoHieu 1 thanh trai goc
                {
                    double ChieuDaiDauNut = 0;
                    if (ptcotPhiaTren == null)
                    {
                        ChieuDaiDauNut = -tsvecot.CoverThickness;
                    }
                    else
                    {
                        ChieuDaiDauNut = htangtren / 2 - tsvecot.LapSpacing * dsthepChu.dkthepChu/2;
                    }
                    tddiem1 = new XYZ(Util.FootToMm(origin.X) - Util.FootToMm(0.5 * bcot) + dsthepChu.CoordinateX, Util.FootToMm(origin.Y) - Util.FootToMm(0.5 * hcot) + dsthepChu.CoordinateY, Util.FootToMm(origin.Z) + Util.FootToMm(Lcot) / 2 - tsvecot.LapSpacing * dsthepChu.dkthepChu / 2 - Util.FootToMm(cdainoi));
                    tddiem2 = new XYZ(Util.FootToMm(origin.X) - Util.FootToMm(0.5 * bcot) + dsthepChu.CoordinateX, Util.FootToMm(origin.Y) - Util.FootToMm(0.5 * hcot) + dsthepChu.CoordinateY, Util.FootToMm(origin.Z) + Util.FootToMm(Lcot) + ChieuDaiDauNut);
                    tddiem3 = tddiem2;
                    tddiem4 = tddiem2;
                }
                else //SoHieu 2 thanh phải goc
                {
                    double ChieuDaiDauNut = 0;
                    if (ptcotPhiaTren == null)
                    {
                        ChieuDaiDauNut = -tsvecot.CoverThickness;
                    }
                    else
                    {
                        ChieuDaiDauNut = htangtren / 2+ tsvecot.LapSpacing * dsthepChu.dkthepChu / 2+Util.FootToMm(cdainoi);
                    }
                    tddiem1 = new XYZ(Util.FootToMm(origin.X) - Util.FootToMm(0.5 * bcot) + dsthepChu.CoordinateX, Util.FootToMm(origin.Y) - Util.FootToMm(0.5 * hcot) + dsthepChu.CoordinateY, Util.FootToMm(origin.Z) + Util.FootToMm(Lcot) / 2 + tsvecot.LapSpacing * dsthepChu.dkthepChu / 2);
                    tddiem2 = new XYZ(Util.FootToMm(origin.X) - Util.FootToMm(0.5 * bcot) + dsthepChu.CoordinateX, Util.FootToMm(origin.Y) - Util.FootToMm(0.5 * hcot) + dsthepChu.CoordinateY, Util.FootToMm(origin.Z) + Util.FootToMm(Lcot) + ChieuDaiDauNut);
                    tddiem3 = tddiem2;
                    tddiem4 = tddiem2;
                }

            }
        }
        /// <summary>
        /// Returns through ToaDoMatPhang the vector (1, y, 0), where y is the Y of the line through
        /// toado1 and toado2 at X = 1. When the two X values differ by less than 0.01 it returns
        /// (1, 0, 0). Example: (0,0) and (2,4) give slope 2, intercept 0 and (1, 2, 0).
        /// </summary>
        public static void XacDinhToaDoMPBoTriThep(XYZ toado1,XYZ toado2, ref XYZ ToaDoMatPhang)
        {
            if (Math.Abs(toado2.X-toado1.X)<0.01)
            {
                ToaDoMatPhang = new XYZ(1, 0, 0);
            }
            else
            {
                double spe= (toado2.Y-toado1.Y)/(toado2.X-toado1.X);
                double sotudalinh = toado1.Y - toado1.X* spe;
                double ToaDoyM = spe * 1 + sotudalinh;
                ToaDoMatPhang = new XYZ(1, ToaDoyM, 0);
            }
                
        }
        /// <summary>
        /// Creates one main bar in the host column from points in model millimetres, converted to
        /// feet. TH1 draws tddiem1 to tddiem2 as one line, TH2 adds tddiem2 to tddiem3, and any
        /// other value draws three lines through all four points. hookType is used for both ends;
        /// the callers here pass null, which gives bars without hooks. A transaction must be open.
        /// </summary>
        static public void VeThepChu(Document doc, 
            FamilyInstance ptcot, XYZ origin, double bcot, double hcot, double lopbv, double Lcot,double cdainoi,
            RebarBarType barTypeTD, RebarHookType hookType, 
            ThongSoDauVaoVeCot tsvecot, ThongSoChiTietThepChu dsthepChu,
            XYZ tddiem1, XYZ tddiem2, XYZ tddiem3, XYZ tddiem4, string THthepChu)
        {
            if (THthepChu == "TH1")
            {
                XYZ normal = new XYZ(1, 1, 0);
                XYZ pointsTV1 = new XYZ(Util.MmToFoot(tddiem1.X),Util.MmToFoot(tddiem1.Y),Util.MmToFoot(tddiem1.Z));
                XYZ pointsTV2 = new XYZ(Util.MmToFoot(tddiem2.X),Util.MmToFoot(tddiem2.Y),Util.MmToFoot(tddiem2.Z));
                Line curves1 = Line.CreateBound(pointsTV1, pointsTV2);
                IList<Curve> Thep1Curves = new List<Curve>();
                Thep1Curves.Add(curves1);

                // With the last two arguments true, Revit matches the curves to an existing shape
                // if it can, and makes a new shape otherwise.
                Rebar rebarTV1 = Rebar.CreateFromCurves(doc, RebarStyle.Standard, barTypeTD, hookType, hookType, ptcot, normal,
                    Thep1Curves, RebarHookOrientation.Right, RebarHookOrientation.Left, true, true);
                // A fixed number of 1 keeps a single bar, with hcot in feet given as the array
                // length.
                rebarTV1.GetShapeDrivenAccessor().SetLayoutAsFixedNumber(1, hcot, true, true, true);
                
            }
            else if (THthepChu == "TH2")
            {
                XYZ normal2 = new XYZ(1, 1, 0);
                XYZ pointsTV1 = new XYZ(Util.MmToFoot(tddiem1.X), Util.MmToFoot(tddiem1.Y), Util.MmToFoot(tddiem1.Z));
                XYZ pointsTV2 = new XYZ(Util.MmToFoot(tddiem2.X), Util.MmToFoot(tddiem2.Y), Util.MmToFoot(tddiem2.Z));
                XYZ pointsTV3 = new XYZ(Util.MmToFoot(tddiem3.X), Util.MmToFoot(tddiem3.Y), Util.MmToFoot(tddiem3.Z));
                Line curves1 = Line.CreateBound(pointsTV1, pointsTV2);
                Line curves2 = Line.CreateBound(pointsTV2, pointsTV3);
                IList<Curve> Thep1Curves = new List<Curve>();
                Thep1Curves.Add(curves1);
                Thep1Curves.Add(curves2);
                Rebar rebarTV2 = Rebar.CreateFromCurves(doc, RebarStyle.Standard, barTypeTD, hookType, hookType, ptcot, normal2,
                Thep1Curves, RebarHookOrientation.Right, RebarHookOrientation.Left, true, true);
                rebarTV2.GetShapeDrivenAccessor().SetLayoutAsFixedNumber(1, hcot, true, true, true);
            }
            else
            {
                // Line.CreateBound rejects points closer than Revit's short-curve tolerance. So
                // tddiem3 must differ from tddiem2, which the callers check, and tddiem4 from
                // tddiem3, which the lap length provides.
                XYZ pointsTV1 = new XYZ(Util.MmToFoot(tddiem1.X), Util.MmToFoot(tddiem1.Y), Util.MmToFoot(tddiem1.Z));
                XYZ pointsTV2 = new XYZ(Util.MmToFoot(tddiem2.X), Util.MmToFoot(tddiem2.Y), Util.MmToFoot(tddiem2.Z));
                XYZ pointsTV3 = new XYZ(Util.MmToFoot(tddiem3.X), Util.MmToFoot(tddiem3.Y), Util.MmToFoot(tddiem3.Z));
                XYZ pointsTV4 = new XYZ(Util.MmToFoot(tddiem4.X), Util.MmToFoot(tddiem4.Y), Util.MmToFoot(tddiem4.Z));
                // Coordinates are rounded to six decimal places of a foot, about 0.0003 mm, before
                // the lines are built.
                pointsTV1 = new XYZ(Math.Round(pointsTV1.X, 6), Math.Round(pointsTV1.Y, 6), Math.Round(pointsTV1.Z, 6));
                pointsTV2 = new XYZ(Math.Round(pointsTV2.X, 6), Math.Round(pointsTV2.Y, 6), Math.Round(pointsTV2.Z, 6));
                pointsTV3 = new XYZ(Math.Round(pointsTV3.X, 6), Math.Round(pointsTV3.Y, 6), Math.Round(pointsTV3.Z, 6));
                pointsTV4 = new XYZ(Math.Round(pointsTV4.X, 6), Math.Round(pointsTV4.Y, 6), Math.Round(pointsTV4.Z, 6));
                Line curves1 = Line.CreateBound(pointsTV1, pointsTV2);
                Line curves2 = Line.CreateBound(pointsTV2, pointsTV3);
                Line curves3 = Line.CreateBound(pointsTV3, pointsTV4);
                IList<Curve> ThepChuCurves = new List<Curve>();
                ThepChuCurves.Add(curves1);
                ThepChuCurves.Add(curves2);
                ThepChuCurves.Add(curves3);
                XYZ normaltd = new XYZ(0, 1, 0);
                // Rebar.CreateFromCurves needs every curve in one plane with the given normal. A
                // vertical bar whose crank keeps X fixed lies in a plane with normal along X; any
                // other crank lies in the plane whose normal is square to the crank in plan.
                if (Math.Abs(tddiem3.X-tddiem2.X)<0.1)
                {
                     normaltd = new XYZ(1, 0, 0);
                }
                else
                {
                     normaltd = new XYZ(tddiem3.Y - tddiem2.Y, tddiem2.X - tddiem3.X, 0);
                }
                Rebar rebartd = Rebar.CreateFromCurves(doc, RebarStyle.Standard, barTypeTD, hookType, hookType, ptcot, normaltd,
                ThepChuCurves, RebarHookOrientation.Right, RebarHookOrientation.Left, true, true);
                // Single layout: one bar and no array.
                rebartd.GetShapeDrivenAccessor().SetLayoutAsSingle();
            }
        }
        /// <summary>
        /// Places main bars on row 1 and row SoLopThepH only, and only when there are at least two
        /// bar columns. TH3 (with crank) is used when the bar cranks into the column above, TH1 otherwise.
        /// </summary>
        static public void BoTriThepCotPhuongB(Document doc, FamilyInstance ptcot, XYZ origin, double bcot, double hcot, double lopbv, double Lcot,double cdainoi, ThongSoDauVaoVeCot tsvecot, FamilyInstance ptcotPhiaTren, ref ThongSoKCCacCanh ThongSoKhoangCach)
        {

            if (tsvecot.ThepChu.SoLopThepB>=2)
            {

                
                #region Bo Tri Thep Theo chieu cot
                // The reference mark is found once per section. XacDinhToaDoThanhThep compares
                // each bar's mark against it for splice types 2 and 3.
                int SHthanh = 0;
                TimTenThanhViTriGoc(tsvecot, ref SHthanh);//Tim ra thanh so sanh
                Level leveltd = null;
                Level leveltren = null;
                // Only splice type 3 needs the next level; its height above the base level becomes
                // htangtren.
                if (tsvecot.KieuNoiThep == 3)
                {
                    TimLevelTangTren(doc, ptcot, ref  leveltren, ref  leveltd);
                }
                // Tao kieu bo tri thep

                for (int i = 0; i < tsvecot.ThepChu.dsthepChu.Count; i++)
                {

                        if (tsvecot.ThepChu.dsthepChu[i].TTHang == 1 || tsvecot.ThepChu.dsthepChu[i].TTHang == tsvecot.ThepChu.SoLopThepH)
                        {
                        RebarBarType kieuthep=null;
                        LayDuongKinhThepChu(doc, tsvecot.ThepChu.dsthepChu[i].dkthepChu,ref kieuthep);
                            // m_hookTypes is refreshed, but hookType below stays null, so the bars
                            // are drawn without hooks.
                            GetHookTypes(doc);
                            RebarHookType hookType=null;
                        ThongSoChiTietThepChu dsthepChub = tsvecot.ThepChu.dsthepChu[i];
                        XYZ normal = new XYZ(1, 1, 0);
                        XYZ tddiem1 = new XYZ();
                        XYZ tddiem2 = new XYZ();
                        XYZ tddiem3 = new XYZ();
                        XYZ tddiem4 = new XYZ();
                        double htangtren = 0;
                        if (tsvecot.KieuNoiThep == 3)
                        {
                            htangtren = Util.FootToMm(leveltren.ProjectElevation) - Util.FootToMm(leveltd.ProjectElevation);
                        }
                        // ThongSoKhoangCach is passed by ref but only read, and the same instance
                        // serves every bar.
                        XacDinhToaDoThanhThep(doc,ptcot, origin,bcot,hcot,lopbv,Lcot,cdainoi,tsvecot,dsthepChub,SHthanh, htangtren, ptcotPhiaTren, ref ThongSoKhoangCach,ref tddiem1, ref tddiem2 ,ref tddiem3,ref tddiem4);
                        string TruongHopThep = "TH1";
                        // A third point that differs from the second means a crank, and only the
                        // aligned column-above case produces one.
                        if (ptcotPhiaTren!= null && !tddiem3.IsAlmostEqualTo(tddiem2))
                        {
                            TruongHopThep = "TH3";
                        }
                        else
                        {
                            TruongHopThep = "TH1";
                        }
                        // Each bar commits on its own, so bars placed before a failure stay in the
                        // model.
                        using (Transaction Ttxn = new Transaction(doc))
                        {
                            Ttxn.Start("Ve thanh thep thu" + i);
                            VeThepChu(doc,ptcot, origin, bcot, hcot, lopbv, Lcot, cdainoi,
                                kieuthep, hookType, tsvecot, dsthepChub,
                                 tddiem1,  tddiem2,  tddiem3,  tddiem4,  TruongHopThep);
                            Ttxn.Commit();
                        }

                    }
                }
                #endregion
            }
        }        
        /// <summary>
        /// Draws the inner-row bars, those on neither row 1 nor row SoLopThepH, with the same steps
        /// as BoTriThepCotPhuongB. It needs more than two rows, since two rows leave no inner row.
        /// </summary>
        static public void BoTriThepCotPhuongH(Document doc, FamilyInstance ptcot, XYZ origin, double bcot, double hcot, double lopbv, double Lcot, double cdainoi, ThongSoDauVaoVeCot tsvecot, FamilyInstance ptcotPhiaTren, ref ThongSoKCCacCanh ThongSoKhoangCach)
        {
            if (tsvecot.ThepChu.SoLopThepH>2)
            {

                #region Bo Tri Thep Theo chieu cot
                int SHthanh = 0;
                TimTenThanhViTriGoc(tsvecot, ref SHthanh);//Tim ra thanh so sanh
                Level leveltd = null;
                Level leveltren = null;
                if (tsvecot.KieuNoiThep == 3)
                {
                    TimLevelTangTren(doc, ptcot, ref leveltren, ref leveltd);
                }
                // Tao kieu bo tri thep

                for (int i = 0; i < tsvecot.ThepChu.dsthepChu.Count; i++)
                {
                    // Edge-row bars are the ones BoTriThepCotPhuongB places, so they are passed
                    // over here.
                    if (tsvecot.ThepChu.dsthepChu[i].TTHang == 1 ||tsvecot.ThepChu.dsthepChu[i].TTHang == tsvecot.ThepChu.SoLopThepH )
                    {

                    }
                        else
                    {
                        RebarBarType kieuthep = null;
                        LayDuongKinhThepChu(doc, tsvecot.ThepChu.dsthepChu[i].dkthepChu, ref kieuthep);
                        GetHookTypes(doc);
                        RebarHookType hookType = null;
                        ThongSoChiTietThepChu dsthepChuh = tsvecot.ThepChu.dsthepChu[i];
                        XYZ tddiem1 = new XYZ();
                        XYZ tddiem2 = new XYZ();
                        XYZ tddiem3 = new XYZ();
                        XYZ tddiem4 = new XYZ();
                        double htangtren = 0;
                        if (tsvecot.KieuNoiThep == 3)
                        {
                            htangtren = Util.FootToMm(leveltren.ProjectElevation) - Util.FootToMm(leveltd.ProjectElevation);
                        }
                        XacDinhToaDoThanhThep(doc, ptcot, origin, bcot, hcot, lopbv, Lcot, cdainoi, tsvecot, dsthepChuh, SHthanh, htangtren, ptcotPhiaTren, ref ThongSoKhoangCach,ref tddiem1,ref tddiem2,ref tddiem3,ref tddiem4);
                        string TruongHopThep = "TH1";
                        // As in BoTriThepCotPhuongB, only a cranked bar gets the three-line form.
                        if (ptcotPhiaTren != null && !tddiem3.IsAlmostEqualTo(tddiem2))
                        {
                            TruongHopThep = "TH3";
                        }
                        else
                        {
                            TruongHopThep = "TH1";
                        }
                        using (Transaction Ttxn = new Transaction(doc))
                        {
                            Ttxn.Start("Ve thanh thep thu" + i);
                            VeThepChu(doc, ptcot, origin, bcot, hcot, lopbv, Lcot, cdainoi,
                                kieuthep, hookType, tsvecot, dsthepChuh,
                                 tddiem1,  tddiem2,  tddiem3,  tddiem4,  TruongHopThep);
                            Ttxn.Commit();
                        }

                    }
                }
                #endregion
            }
        }
        /// <summary>
        /// Creates a single-leg tie from points 0 and 1 at height tdgoc millimetres and gives it
        /// the first shape whose name contains M_01. It repeats the tie upward at no more than
        /// kcdai millimetres over cdaibotridai millimetres. origin, bcot and hcot are in feet; tie
        /// points are millimetre offsets from the section corner. A shape with that name must
        /// exist, since reading the Id of a null shape throws.
        /// </summary>
        static public void DrawSingleTie(Document doc, FamilyInstance ptcot, 
            XYZ origin, double bcot, double hcot, double lopbv, double Lcot,double cdainoi,
            RebarBarType barTypeCDai, RebarHookType hookType, ThongSoChiTietThepDai dsthepdai, 
            XYZ normal, double tdgoc, double cdaibotridai, double kcdai)
        {
            IList<Curve> ThepCDcurves = new List<Curve>();
            XYZ tdCD1 = new XYZ(origin.X - 0.5 * bcot + Util.MmToFoot(dsthepdai.PointX[0]), origin.Y - 0.5 * hcot + Util.MmToFoot(dsthepdai.PointY[0]), Util.MmToFoot((tdgoc)));
            XYZ tdCD2 = new XYZ(origin.X - 0.5 * bcot + Util.MmToFoot(dsthepdai.PointX[1]), origin.Y - 0.5 * hcot + Util.MmToFoot(dsthepdai.PointY[1]), Util.MmToFoot((tdgoc)));
            ThepCDcurves.Add(Line.CreateBound(tdCD1, tdCD2));
            Rebar CDRebar1 = Rebar.CreateFromCurves(doc, RebarStyle.StirrupTie, barTypeCDai, hookType, hookType, ptcot,
            normal, ThepCDcurves, RebarHookOrientation.Left, RebarHookOrientation.Right, true, true);
            RebarShape rsh = getRebarShape(doc, "M_01");
            CDRebar1.LookupParameter("Shape").Set(rsh.Id);
            // Spacing and length go from millimetres to feet. With the normal (0,0,1) and bars on
            // the normal side, the set spreads upward from the first tie.
            CDRebar1.GetShapeDrivenAccessor().SetLayoutAsMaximumSpacing(Util.MmToFoot(kcdai), Util.MmToFoot(cdaibotridai), true, true, true);
        }
        /// <summary>
        /// Closed tie through points 0, 1, 2, 3 and back to 0, laid out as in DrawSingleTie. It
        /// needs a shape whose name contains M_T1.
        /// </summary>
        static public void VeDaiVuong(Document doc, FamilyInstance ptcot,
            XYZ origin, double bcot, double hcot, double lopbv, double Lcot, double cdainoi,
            RebarBarType barTypeCDai, RebarHookType hookType, ThongSoChiTietThepDai dsthepdai,
            XYZ normal, double tdgoc, double cdaibotridai, double kcdai)
        {
            IList<Curve> ThepCDcurves = new List<Curve>();
             XYZ tdCD1 = new XYZ(origin.X - 0.5 * bcot + Util.MmToFoot(dsthepdai.PointX[0]), origin.Y - 0.5 * hcot + Util.MmToFoot(dsthepdai.PointY[0]), Util.MmToFoot((tdgoc)));
             XYZ tdCD2 = new XYZ(origin.X - 0.5 * bcot + Util.MmToFoot(dsthepdai.PointX[1]), origin.Y - 0.5 * hcot + Util.MmToFoot(dsthepdai.PointY[1]), Util.MmToFoot((tdgoc)));
             XYZ tdCD3 = new XYZ(origin.X - 0.5 * bcot + Util.MmToFoot(dsthepdai.PointX[2]), origin.Y - 0.5 * hcot + Util.MmToFoot(dsthepdai.PointY[2]), Util.MmToFoot((tdgoc)));
             XYZ tdCD4 = new XYZ(origin.X - 0.5 * bcot + Util.MmToFoot(dsthepdai.PointX[3]), origin.Y - 0.5 * hcot + Util.MmToFoot(dsthepdai.PointY[3]), Util.MmToFoot((tdgoc)));
            ThepCDcurves.Add(Line.CreateBound(tdCD1, tdCD2));
            ThepCDcurves.Add(Line.CreateBound(tdCD2, tdCD3));
            ThepCDcurves.Add(Line.CreateBound(tdCD3, tdCD4));
            ThepCDcurves.Add(Line.CreateBound(tdCD4, tdCD1));
            Rebar CDRebar1 = Rebar.CreateFromCurves(doc, RebarStyle.StirrupTie, barTypeCDai, hookType, hookType, ptcot,
            normal, ThepCDcurves, RebarHookOrientation.Left, RebarHookOrientation.Right, true, true);
            RebarShape rsh = getRebarShape(doc, "M_T1");
            CDRebar1.LookupParameter("Shape").Set(rsh.Id);
            CDRebar1.GetShapeDrivenAccessor().SetLayoutAsMaximumSpacing(Util.MmToFoot(kcdai), Util.MmToFoot(cdaibotridai), true, true, true);
        }
        /// <summary>
        /// Spreads the opposite tie corners (0 with 2, 1 with 3) apart so the tie legs pass outside
        /// the main bars. KieuThepDai 0 (closed tie): ties whose first point is in an inner row
        /// move X apart by 15 mm per side, then Y apart by dkmax per side. Ties on row 1 or
        /// SoLopThepH move Y apart by 15 mm, but only when the lower Y is above the cover, then X
        /// apart by dkmax. Example: inner-row tie with X0 = 100, X2 = 250, Y0 = 300, Y2 = 150 and
        /// dkmax 20 ends at X 85 and 265, Y 320 and 130. Any other KieuThepDai is treated as a
        /// single leg, handled in the else branch. dsthepdai itself is shifted; BoTriThepDaiCot hands
        /// it a copy of the section's record.
        /// </summary>
        static public void DieuChinhToaDoThepCot(ThongSoDauVaoVeCot tsvecot, ref ThongSoChiTietThepDai dsthepdai,int dkmax,double KhoangCachUon)
        {
            if (dsthepdai.KieuThepDai == 0)
            {
                if (!(dsthepdai.ThuTuHang[0] == 1 || dsthepdai.ThuTuHang[0] == tsvecot.ThepChu.SoLopThepH))
                {
                    if (dsthepdai.PointX[0] > dsthepdai.PointX[2])
                    {

                        dsthepdai.PointX[0] = dsthepdai.PointX[0] + 15;
                        dsthepdai.PointX[2] = dsthepdai.PointX[2] - 15;
                    }
                    else
                    {
                        dsthepdai.PointX[0] = dsthepdai.PointX[0] - 15;
                        dsthepdai.PointX[2] = dsthepdai.PointX[2] + 15;

                    }
                    if (dsthepdai.PointX[1] > dsthepdai.PointX[3])
                    {

                        dsthepdai.PointX[1] = dsthepdai.PointX[1] + 15;
                        dsthepdai.PointX[3] = dsthepdai.PointX[3] - 15;
                    }
                    else
                    {
                        dsthepdai.PointX[1] = dsthepdai.PointX[1] - 15;
                        dsthepdai.PointX[3] = dsthepdai.PointX[3] + 15;

                    }
                }
                     if(dsthepdai.ThuTuHang[0] == 1 || dsthepdai.ThuTuHang[0] == tsvecot.ThepChu.SoLopThepH)
                     {
                            if (dsthepdai.PointY[0] > dsthepdai.PointY[2])
                            {
                                // The 1-3 pair moves only inside this guard, so neither pair moves
                                // in Y when the lower Y is at or below the cover.
                                if (dsthepdai.PointY[2] > tsvecot.CoverThickness)
                                {

                                    dsthepdai.PointY[0] = dsthepdai.PointY[0] + 15;
                                    dsthepdai.PointY[2] = dsthepdai.PointY[2] - 15;
                                    if (dsthepdai.PointY[1] > dsthepdai.PointY[3])
                                    {

                                        dsthepdai.PointY[1] = dsthepdai.PointY[1] + 15;
                                        dsthepdai.PointY[3] = dsthepdai.PointY[3] - 15;
                                    }
                                    else
                                    {
                                        dsthepdai.PointY[1] = dsthepdai.PointY[1] - 15;
                                        dsthepdai.PointY[3] = dsthepdai.PointY[3] + 15;

                                    }
                                }

                            }
                            else
                            {
                                if (dsthepdai.PointY[0] > tsvecot.CoverThickness)
                                {
                                    dsthepdai.PointY[0] = dsthepdai.PointY[0] - 15;
                                    dsthepdai.PointY[2] = dsthepdai.PointY[2] + 15;
                                    if (dsthepdai.PointY[1] > dsthepdai.PointY[3])
                                    {

                                        dsthepdai.PointY[1] = dsthepdai.PointY[1] + 15;
                                        dsthepdai.PointY[3] = dsthepdai.PointY[3] - 15;
                                    }
                                    else
                                    {
                                        dsthepdai.PointY[1] = dsthepdai.PointY[1] - 15;
                                        dsthepdai.PointY[3] = dsthepdai.PointY[3] + 15;

                                    }
                                }

                            }
                        }
                if (!(dsthepdai.ThuTuHang[0] == 1 || dsthepdai.ThuTuHang[0] == tsvecot.ThepChu.SoLopThepH))
                {
                    if (dsthepdai.PointY[0] > dsthepdai.PointY[2])
                    {


                        dsthepdai.PointY[0] = dsthepdai.PointY[0] + dkmax;
                        dsthepdai.PointY[2] = dsthepdai.PointY[2] - dkmax;
                    }
                    else
                    {
                        dsthepdai.PointY[0] = dsthepdai.PointY[0] - dkmax;
                        dsthepdai.PointY[2] = dsthepdai.PointY[2] + dkmax;

                    }
                    if (dsthepdai.PointY[1] > dsthepdai.PointY[3])
                    {

                        dsthepdai.PointY[1] = dsthepdai.PointY[1] + dkmax;
                        dsthepdai.PointY[3] = dsthepdai.PointY[3] - dkmax;
                    }
                    else
                    {
                        dsthepdai.PointY[1] = dsthepdai.PointY[1] - dkmax;
                        dsthepdai.PointY[3] = dsthepdai.PointY[3] + dkmax;

                    }
                
                }
                if (dsthepdai.ThuTuHang[0] == 1 || dsthepdai.ThuTuHang[0] == tsvecot.ThepChu.SoLopThepH)
                {

                            if (dsthepdai.PointX[0] > dsthepdai.PointX[2])
                            {


                                dsthepdai.PointX[0] = dsthepdai.PointX[0] + dkmax;
                                dsthepdai.PointX[2] = dsthepdai.PointX[2] - dkmax;
                            }
                            else
                            {
                                dsthepdai.PointX[0] = dsthepdai.PointX[0] - dkmax;
                                dsthepdai.PointX[2] = dsthepdai.PointX[2] + dkmax;

                            }
                            if (dsthepdai.PointX[1] > dsthepdai.PointX[3])
                            {

                                dsthepdai.PointX[1] = dsthepdai.PointX[1] + dkmax;
                                dsthepdai.PointX[3] = dsthepdai.PointX[3] - dkmax;
                            }
                            else
                            {
                                dsthepdai.PointX[1] = dsthepdai.PointX[1] - dkmax;
                                dsthepdai.PointX[3] = dsthepdai.PointX[3] + dkmax;

                            }
                

                }
            }
            else
            {
                // Single leg: KSSChieuCao is true when the leg spans the height from row 1 to row
                // SoLopThepH, in either order. Otherwise it spans the width.
                bool KSSChieuCao = false;
                if (dsthepdai.ThuTuHang[0] == 1 && dsthepdai.ThuTuHang[1] == tsvecot.ThepChu.SoLopThepH)
                {
                    KSSChieuCao = true;
                }
                if (dsthepdai.ThuTuHang[0] == tsvecot.ThepChu.SoLopThepH && dsthepdai.ThuTuHang[1] == 1)
                {
                    KSSChieuCao = true;
                }
                if(!KSSChieuCao)
                {
                    if (dsthepdai.PointX[0] < dsthepdai.PointX[1])
                    {
                        // If the end is not already at the cover, both ends snap to the cover
                        // faces across the full width. Each end then moves out by half the tie
                        // diameter. Example: cover 30, width 300 and diameter 8 turn X 30 and 270
                        // into 26 and 274.
                        if (!(dsthepdai.PointX[0] == tsvecot.CoverThickness))
                        {
                            dsthepdai.PointX[0] = tsvecot.CoverThickness;
                            dsthepdai.PointX[1] = tsvecot.BeRongCot- tsvecot.CoverThickness;
                        }
                        
                        dsthepdai.PointX[0] = dsthepdai.PointX[0] - dsthepdai.dkthepDai / 2;
                        dsthepdai.PointX[1] = dsthepdai.PointX[1] + dsthepdai.dkthepDai / 2;
                    }
                    else
                    {
                        if (!(dsthepdai.PointX[1] == tsvecot.CoverThickness))
                        {
                            dsthepdai.PointX[1] = tsvecot.CoverThickness;
                            dsthepdai.PointX[0] = tsvecot.BeRongCot - tsvecot.CoverThickness;
                        }
                        dsthepdai.PointX[1] = dsthepdai.PointX[1] - dsthepdai.dkthepDai / 2;
                        dsthepdai.PointX[0] = dsthepdai.PointX[0] + dsthepdai.dkthepDai / 2;
                    }
                    // Both ends rise by half the bend allowance plus half dkmax minus half the tie
                    // diameter. dkmax and dkthepDai are ints, so their halves drop any remainder.
                    // Example: KhoangCachUon 40, dkmax 25 and diameter 8 give 20 + 12 - 4 = 28.
                    dsthepdai.PointY[0] = dsthepdai.PointY[0] + KhoangCachUon / 2 + dkmax / 2 - dsthepdai.dkthepDai / 2;
                    dsthepdai.PointY[1] = dsthepdai.PointY[1] + KhoangCachUon / 2 + dkmax / 2 - dsthepdai.dkthepDai / 2;
                }
                else
                {
                    // Same steps along Y for a leg that spans the height, using the section's file
                    // height in place of its width. X then moves by the same allowance.
                    if (dsthepdai.PointY[0] < dsthepdai.PointY[1])
                    {
                        if (!(dsthepdai.PointY[0] == tsvecot.CoverThickness))
                        {
                            dsthepdai.PointY[0] = tsvecot.CoverThickness;
                            dsthepdai.PointY[1] = tsvecot.ChieuCaoCot - tsvecot.CoverThickness;
                        }

                        dsthepdai.PointY[0] = dsthepdai.PointY[0] - dsthepdai.dkthepDai / 2;
                        dsthepdai.PointY[1] = dsthepdai.PointY[1] + dsthepdai.dkthepDai / 2;
                    }
                    else
                    {
                        if (!(dsthepdai.PointY[1] == tsvecot.CoverThickness))
                        {
                            dsthepdai.PointY[1] = tsvecot.CoverThickness;
                            dsthepdai.PointY[0] = tsvecot.ChieuCaoCot - tsvecot.CoverThickness;
                        }
                        dsthepdai.PointY[1] = dsthepdai.PointY[1] - dsthepdai.dkthepDai / 2;
                        dsthepdai.PointY[0] = dsthepdai.PointY[0] + dsthepdai.dkthepDai / 2;
                    }

                    dsthepdai.PointX[0] = dsthepdai.PointX[0] + KhoangCachUon / 2 + dkmax / 2 - dsthepdai.dkthepDai / 2;
                    dsthepdai.PointX[1] = dsthepdai.PointX[1] + KhoangCachUon / 2 + dkmax / 2 - dsthepdai.dkthepDai / 2;
                }
            }
        }
        /// <summary>
        /// Draws every tie of a section while the caller holds one transaction open. The first
        /// record is an outer closed tie laid out by ThepDai.KieuThepDai. Each later record of type
        /// 0 or 1 is a closed tie or single leg over the full height at its own spacing, after
        /// DieuChinhToaDoThepCot shifts a copy; other types are not drawn. dkmax is the largest
        /// main bar diameter in millimetres.
        /// </summary>
        static public void BoTriThepDaiCot(Document doc, FamilyInstance ptcot, XYZ origin, double bcot, double hcot, double lopbv, double Lcot, double cdainoi, ThongSoDauVaoVeCot tsvecot, int dkmax)
        {

            // The section spacings go to feet here and back to millimetres where they are used, so
            // kcdai below is the file value in millimetres.
            double KcDaiViTriNoi = Util.MmToFoot(tsvecot.ThepDai.SpacingAtSplice);
            double KcDaiGiuaCot = Util.MmToFoot(tsvecot.ThepDai.SpacingAtMiddle);
            #region Bo Tri Thep Doc  
            for (int i = 0; i < tsvecot.ThepDai.dsthepdai.Count; i++)
            {
                if (i==0)
                {
                    RebarBarType barTypeCDai=null;
                    LayDuongKinhThepChu(doc, tsvecot.ThepDai.dsthepdai[i].dkthepDai, ref barTypeCDai);
                    GetHookTypes(doc);
                    RebarHookType hookType = null;
                    XYZ normal = new XYZ(0, 0, 1);
                    if (tsvecot.ThepDai.KieuThepDai=="Thep2Vung")
                    {
                        double tdgoc = Util.FootToMm(origin.Z) + 50; //Cao do thanh duoi cung
                        // Two-zone mode lays ties from 50 mm above the origin over one lap length,
                        // at the splice spacing.
                        double cdaibotridai = Util.FootToMm(cdainoi);//Tinh chieu dai bo tri toan bo thep
                        double kcdai = Util.FootToMm(KcDaiViTriNoi); //Khoang cac giua cac thep duoc set bao nhieu
                        ThongSoChiTietThepDai dsthepdai = tsvecot.ThepDai.dsthepdai[i];
                        VeDaiVuong(doc, ptcot, origin, bcot, hcot, lopbv,  Lcot,  cdainoi, barTypeCDai,  hookType,dsthepdai, normal, tdgoc,  cdaibotridai,  kcdai);
                        tdgoc = Util.FootToMm(origin.Z) + 50; //Cao do thanh duoi cung
                        cdaibotridai = Util.FootToMm(cdainoi);//Tinh chieu dai bo tri toan bo thep
                        kcdai = Util.FootToMm(KcDaiViTriNoi); //Khoang cac giua cac thep duoc set bao nhieu
                        VeDaiVuong(doc, ptcot, origin, bcot, hcot, lopbv, Lcot, cdainoi, barTypeCDai, hookType, dsthepdai, normal, tdgoc, cdaibotridai, kcdai);
                    }
                    else if (tsvecot.ThepDai.KieuThepDai == "Thep3Vung")
                    {
                        // Three-zone mode: end zones ChieuCaoNoi high at the splice spacing and a
                        // middle zone at the middle spacing, each trimmed by 50 mm at both ends.
                        // Example: Lcot 3600 and ChieuCaoNoi 900 give ties from 50 to 850, 950 to
                        // 2650 and 2750 to 3550.
                        double tdgoc = Util.FootToMm(origin.Z) + 50; //Cao do thanh duoi cung
                        double cdaibotridai = tsvecot.ThepDai.ChieuCaoNoi-100;//Tinh chieu dai bo tri toan bo thep
                        double kcdai = Util.FootToMm(KcDaiViTriNoi); //Khoang cac giua cac thep duoc set bao nhieu
                        ThongSoChiTietThepDai dsthepdai = tsvecot.ThepDai.dsthepdai[i];
                        VeDaiVuong(doc, ptcot, origin, bcot, hcot, lopbv, Lcot, cdainoi, barTypeCDai, hookType, dsthepdai, normal, tdgoc, cdaibotridai, kcdai);
                        tdgoc = Util.FootToMm(origin.Z)+ tsvecot.ThepDai.ChieuCaoNoi + 50;
                        cdaibotridai = Util.FootToMm(Lcot)- 2 * tsvecot.ThepDai.ChieuCaoNoi-100;
                        kcdai = Util.FootToMm(KcDaiGiuaCot);
                        VeDaiVuong(doc, ptcot, origin, bcot, hcot, lopbv, Lcot, cdainoi, barTypeCDai, hookType, dsthepdai, normal, tdgoc, cdaibotridai, kcdai);
                        tdgoc = Util.FootToMm(origin.Z) +(Util.FootToMm(Lcot)- tsvecot.ThepDai.ChieuCaoNoi) + 50;
                        cdaibotridai = tsvecot.ThepDai.ChieuCaoNoi-100;
                        kcdai = Util.FootToMm(KcDaiViTriNoi);
                        VeDaiVuong(doc, ptcot, origin, bcot, hcot, lopbv, Lcot, cdainoi, barTypeCDai, hookType, dsthepdai, normal, tdgoc, cdaibotridai, kcdai);
                    }
                    else
                    {
                        // Uniform mode, the one the reader sets: one zone from 50 mm above the
                        // origin to 50 mm below the top, at the splice spacing.
                        double tdgoc = Util.FootToMm(origin.Z) + 50; //Cao do thanh duoi cung
                        double cdaibotridai = Util.FootToMm(Lcot)-100;//Tinh chieu dai bo tri toan bo thep
                        double kcdai = Util.FootToMm(KcDaiViTriNoi); //Khoang cac giua cac thep duoc set bao nhieu
                        ThongSoChiTietThepDai dsthepdai = tsvecot.ThepDai.dsthepdai[i];
                        VeDaiVuong(doc, ptcot, origin, bcot, hcot, lopbv, Lcot, cdainoi, barTypeCDai, hookType, dsthepdai, normal, tdgoc, cdaibotridai, kcdai);
                    }
                }
                else
                {
                    RebarBarType barTypeCDai = null;
                    LayDuongKinhThepChu(doc, tsvecot.ThepDai.dsthepdai[i].dkthepDai, ref barTypeCDai);
                    GetHookTypes(doc);
                    RebarHookType hookType = null;
                    XYZ normal = new XYZ(0, 0, 1);
                    if (tsvecot.ThepDai.dsthepdai[i].KieuThepDai == 0)//BO TRI THEP UON
                    {
                        //Chieu dai bo tri thép
                        ThongSoChiTietThepDai dsthepdai = tsvecot.ThepDai.dsthepdai[i].BanSao();
                        double KhoangCachUon = 0;
                        // A closed inner tie gets no bend allowance; its corners move only by
                        // fixed amounts and by dkmax.
                        DieuChinhToaDoThepCot(tsvecot, ref dsthepdai, dkmax, KhoangCachUon);
                        double tdgoc = Util.FootToMm(origin.Z) + 50; //Cao do thanh duoi cung
                        double cdaibotridai = Util.FootToMm(Lcot)-100;//Tinh chieu dai bo tri toan bo thep
                        double kcdai = tsvecot.ThepDai.dsthepdai[i].kcThepDai; //Khoang cac giua cac thep duoc set bao nhieu
                        VeDaiVuong(doc, ptcot, origin, bcot, hcot, lopbv, Lcot, cdainoi, barTypeCDai, hookType, dsthepdai, normal, tdgoc, cdaibotridai, kcdai);
                    }
                    if (tsvecot.ThepDai.dsthepdai[i].KieuThepDai == 1)//BO TRI THEP LAP
                    {
                        //Chieu dai bo tri thép
                        ThongSoChiTietThepDai dsthepdai = tsvecot.ThepDai.dsthepdai[i].BanSao();
                        double KhoangCachUon = 0;
                        // The bend allowance is the hook bend diameter of the tie's bar type in
                        // millimetres, which is five diameters for types made by
                        // CreateRebarBarTypes. It stays 0 when no type has the name.
                        FilteredElementCollector collector = new FilteredElementCollector(doc).OfClass(typeof(RebarBarType));
                        foreach (Element item in collector)
                        {
                            RebarBarType rebarType = item as RebarBarType;
                            if (rebarType.Name == "Փ" + dsthepdai.dkthepDai)
                            {
                                KhoangCachUon = Util.FootToMm(rebarType.StandardHookBendDiameter);
                            }
                        }
                        DieuChinhToaDoThepCot(tsvecot, ref dsthepdai, dkmax, KhoangCachUon);
                        double tdgoc = Util.FootToMm(origin.Z) + 50; //Cao do thanh duoi cung
                        double cdaibotridai = Util.FootToMm(Lcot) - 100;//Tinh chieu dai bo tri toan bo thep
                        double kcdai = tsvecot.ThepDai.dsthepdai[i].kcThepDai; //Khoang cac giua cac thep duoc set bao nhieu
                        // Needs the transaction that VeThepChiTietCot opens around this method.
                        DrawSingleTie(doc, ptcot, origin, bcot, hcot, lopbv, Lcot, cdainoi, barTypeCDai, hookType, dsthepdai, normal, tdgoc, cdaibotridai, kcdai);
                    }
                                   
                 
                    #endregion
                }
            }
        }
        /// <summary>
        /// Returns through ptcotPhiaTren a column whose bounding box meets this column's box in the
        /// active view and whose base level has the name of this column's top level. With several
        /// matches the last in collector order wins; with none, the ref keeps its passed value.
        /// Through ChieuCaoDamMax it returns the largest type parameter h, in millimetres, among
        /// beams meeting the same box whose Reference Level has that name, or -1 when none does.
        /// </summary>
        static public void TimRaCotPhiaTrenCotHienTai(Document doc, FamilyInstance ptcot, ref FamilyInstance ptcotPhiaTren, ref double ChieuCaoDamMax)
        {

            #region LocElement
            // TimRa BoundingBox Outline Giao

            BoundingBoxXYZ bb = ptcot.get_BoundingBox(doc.ActiveView);
            // The box is taken in the active view, so the search depends on which view is current.
            XYZ max = bb.Max;
            XYZ min = bb.Min;
            Outline outline = new Outline(min, max);
            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(outline);

            FilteredElementCollector collector = new FilteredElementCollector(doc).WhereElementIsNotElementType()
            .OfCategory(BuiltInCategory.OST_StructuralColumns)
            .WherePasses(filter);
            Parameter Level_Top = ptcot.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
            ElementId levelTopId = Level_Top.AsElementId();
            Level TopLevel = doc.GetElement(levelTopId) as Level;

            foreach (Element e in collector)
            {
                FamilyInstance cot = e as FamilyInstance;
                if (cot.Id!= ptcot.Id)
                {
                    Parameter Level_Bottom = cot.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                    ElementId levelBottomId = Level_Bottom.AsElementId();
                    Level BaseLevel = doc.GetElement(levelBottomId) as Level;
                    // Levels are compared by name, not by element id.
                    if (BaseLevel.Name == TopLevel.Name)
                    {
                        ptcotPhiaTren = cot;
                    }
                }

            }

            // TIm Ra Dam Co Chieu cao lon nhat nam trong BoundingBox Outline Giao

            FilteredElementCollector collector2 = new FilteredElementCollector(doc).WhereElementIsNotElementType()
            .OfCategory(BuiltInCategory.OST_StructuralFraming)
            .WherePasses(filter);
            double chieuCaoDamMax = -1;
            foreach (Element e in collector2)
            {

                Element eleType = doc.GetElement(e.GetTypeId());
                // Every beam that meets the box must have a Reference Level parameter and a type
                // parameter named h, or reading them throws.
                Parameter LuaChon = e.LookupParameter("Reference Level");
                ElementId levelLC = LuaChon.AsElementId();
                Level viTri = doc.GetElement(levelLC) as Level;
                if (viTri.Name == TopLevel.Name)
                {
                    if (chieuCaoDamMax == -1)
                    {
                        chieuCaoDamMax = Util.FootToMm(eleType.LookupParameter("h").AsDouble());
                    }
                    else
                    {
                        if (chieuCaoDamMax < Util.FootToMm(eleType.LookupParameter("h").AsDouble()))
                        {
                            chieuCaoDamMax = Util.FootToMm(eleType.LookupParameter("h").AsDouble());
                        }
                    }
                }
            }
            ChieuCaoDamMax = chieuCaoDamMax;

            #endregion
        }
        /// <summary>
        /// Draws main bars and ties for one column from one section record, in this order: measure
        /// the column, look for the column and beams above, compare outlines, set cover, draw main
        /// bars, draw ties. Cover and ties each run in a transaction opened here; main bars open
        /// their own.
        /// </summary>
        static public void VeThepChiTietCot(UIDocument uidoc,  ThongSoDauVaoVeCot tsvecot)
        {
            Document doc = uidoc.Document;
            FamilyInstance ptcot = tsvecot.ptcot;
            #region Khai bao bien
            // Largest main bar diameter in millimetres, 0 when there are no bars. It scales the
            // lap multiple into a length (30 times 20 mm gives 600 mm) and is passed on as dkmax.
            int CotDkThepTo = 0;
            if (tsvecot.ThepChu.dsthepChu.Count > 0)
            {

                for (int i = 0; i < tsvecot.ThepChu.dsthepChu.Count; i++)
                {
                    if (tsvecot.ThepChu.dsthepChu[i].dkthepChu > CotDkThepTo)
                    {
                        CotDkThepTo = tsvecot.ThepChu.dsthepChu[i].dkthepChu;
                    }
                }
            }
            // Đổi Giá trị Mm Sang Foot
            double cdainoi = Util.MmToFoot(tsvecot.cdainoi*CotDkThepTo);
            double lopbv = Util.MmToFoot(tsvecot.CoverThickness);
            //max hcot va bcot luc  dau
            double bcot = doc.GetElement(ptcot.GetTypeId()).GetParameters("b")[0].AsDouble();
            // bcot above and hcot here are the type's b and h in feet, taken from the first
            // parameter of each name.
            double hcot = doc.GetElement(ptcot.GetTypeId()).GetParameters("h")[0].AsDouble();
            XYZ origin = new XYZ(0, 0, 0);
            double Lcot = 0;
            TinhToanChieuDaiCot(doc, ptcot, ref origin, ref Lcot);
            FamilyInstance ptcotPhiaTren = null;
            double ChieuCaoDamMax = 0;
            // ptcotPhiaTren stays null when no column sits on the top level, which selects the
            // no-column-above cases downstream.
            TimRaCotPhiaTrenCotHienTai(doc, ptcot, ref ptcotPhiaTren, ref ChieuCaoDamMax);
            ThongSoKCCacCanh ThongSoKhoangCach = new ThongSoKCCacCanh();
            // Xet cac truong hop tren
            if (ptcotPhiaTren!=null)
            {
                SoSanhCotTrenVaCotDuoi(doc, tsvecot, ptcot, ptcotPhiaTren, ref ThongSoKhoangCach);
                // Stored after the comparison. When no column lies above it stays 0 and is not
                // read.
                ThongSoKhoangCach.ChieuCaoDamMax = ChieuCaoDamMax;
            }
            using (Transaction t = new Transaction(doc))
            {
                t.Start("Gan lop bao ve cot");
                GanLopBaoVe(doc, ptcot, "LopBVthepCot");
                t.Commit();
            }
            // Left outside any transaction because BoTriThepCotPhuongB and BoTriThepCotPhuongH open
            // one per bar, and Revit will not start a transaction while another is open.
            BoTriThepCotPhuongB(doc, ptcot, origin, bcot, hcot, lopbv, Lcot, cdainoi, tsvecot, ptcotPhiaTren, ref ThongSoKhoangCach);
            // Runs after BoTriThepCotPhuongB with the same ThongSoKhoangCach; both only read it.
            BoTriThepCotPhuongH(doc, ptcot, origin, bcot, hcot, lopbv, Lcot, cdainoi, tsvecot, ptcotPhiaTren, ref ThongSoKhoangCach);
            using (Transaction t = new Transaction(doc))
            {
            t.Start("ve thep cot");
            BoTriThepDaiCot(doc, ptcot, origin, bcot, hcot, lopbv, Lcot, cdainoi, tsvecot, CotDkThepTo);
            t.Commit();
            }
            #endregion
        }
        #endregion
    }
}
