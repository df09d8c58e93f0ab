using Autodesk.Revit.DB;

namespace Vidu5
{
    /// <summary>
    /// One tag type in the tag type lists of cmdTagDoiTuong.
    /// </summary>
    public class FamilySymbolWrapper
    {
        public FamilySymbolWrapper(FamilySymbol familySymbol)
        {
            FamilySymbol = familySymbol;
        }
        public FamilySymbol FamilySymbol { get; }
    }
}
