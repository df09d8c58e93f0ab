namespace Vidu5
{
    /// <summary>
    /// Converts lengths between Revit's internal feet and millimetres, since 1 ft = 304.8 mm.
    /// </summary>
    static class Util
    {
        public static double FootToMm(double foot)
        {
            return foot * 304.8;
        }
        public static double MmToFoot(double mm)
        {
            return mm / 304.8;
        }
    }
}
