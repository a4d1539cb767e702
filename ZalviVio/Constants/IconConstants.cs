/*
 * Grasshopper subcategory names and one analysis label. Components pass these strings as their
 * subcategory, as Line2Beam does with GEOMETRY_SUBCATEGORY_NAME. The leading and trailing spaces
 * are part of each name, so changing them puts a component in a different group.
 */
namespace Constants
{
    public class IconConstants
    {
        public IconConstants()
        {
        }
        public static string GEOMETRY_SUBCATEGORY_NAME = "      Model  ";
        public static string LOADS_SUBCATEGORY_NAME = "     Loads";
        public static string SECTIONS_SUBCATEGORY_NAME = "   Sections";
        public static string SUPPORTS_SUBCATEGORY_NAME = "    Supports";
        public static string OUTPUT_SUBCATEGORY_NAME = "  Output";
        public static string SETTINGS_SUBCATEGORY_NAME = " Settings";
        public static string MATERIALS_SUBCATEGORY_NAME = "   Materials";
        public static string LOAD_COMBOS_SUBCATEGORY_NAME = "   Load Combos";
        public static string MOMENTS_SUBCATEGORY_NAME = " Moments";
        public static string MESH_SUBCATEGORY_NAME = " Meshing";
        public static string ANALYSIS = "Analysis";

    }
}
