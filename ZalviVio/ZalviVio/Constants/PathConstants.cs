/*
 * Holds fixed paths to database folders and a JSON config file, each given both under a parent
 * plug-in folder and under the current directory.
 */
namespace ZalviVio.Constants;

public class PathConstants
{
    public static readonly string DB_PATH = @"..\Plug-ins\SkyCiv\db\";
    public static readonly string LOCAL_DB_PATH = @".\db\";
    public static readonly string CONFIG_JSON_PATH = @"..\Plug-ins\SkyCiv\Config\SkyCivGHPlugin.json";
    public static readonly string LOCAL_JSON_PATH = @".\Config\SkyCivGHPlugin.json";
    /// <summary>
    /// The {0} slot has to be filled by a format call before this path is usable.
    /// </summary>
    public static readonly string MODEL_OUTPUT_JSON_PATH =
        @"C:\Users\{0}\AppData\Local\Programs\skyciv-desktop\skyciv_localhost\grasshopper\";

    public static readonly string SECTION_PROPERTIES_DB_PATH =
        @"..\Plug-ins\SkyCiv\db\sectionproperties\";
}
