/*
 * Returns null for every shape and profile name passed in.
 */
namespace cs_section_mapper.factory
{
    public class DimsFactory
    {
        public static string GetDimsInstance(string mappedShape, string profileName)
        {
            return null;
        }
    }
}
