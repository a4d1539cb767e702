/*
 * Holds unit label strings as static fields shared across the program; instances carry no state.
 */
namespace CalvaDor.Constant
{
    public class UnitConstants
    {
        public static string UNIT_KN = "kN";
        public static string UNIT_KN_M = "kN-m";
        public static string UNIT_MM = "mm";
        public static string UNIT_RAD = "rad";

        public UnitConstants()
        {
        }
    }
}
