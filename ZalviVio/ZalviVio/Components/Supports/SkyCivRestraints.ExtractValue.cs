using Grasshopper.Kernel.Types;

namespace ZalviVio.Components.Supports
{
    public partial class SkyCivRestraints
    {
        /// <summary>
        /// One restraint letter from a Tx..Rz input: text gives its first letter (F, R or S), a
        /// boolean or a number gives "F" when true or non-zero; an unwired input is released ("R").
        /// </summary>
        private static string ExtractValue(GH_ObjectWrapper wrapper)
        {
            switch (wrapper.Value)
            {
                case GH_String text when text.Value.Length > 0: return text.Value.Substring(0, 1).ToUpper();
                case GH_Boolean flag: return flag.Value ? "F" : "R";
                case GH_Number number: return number.Value != 0 ? "F" : "R";
                case GH_Integer number: return number.Value != 0 ? "F" : "R";
                default: return "R";
            }
        }
    }
}
