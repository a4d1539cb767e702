/*
 * Holds two parameter display names as static strings for reuse.
 */
namespace ZalviVio.Constants;

public class ParamNameConstants
{
    public static string LOAD_GROUPS = "Load Groups";
    public static string POINT_LOAD = "Point Load";
}
